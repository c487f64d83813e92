// Stand-in of the msgpack library's MsgPack.ObjectPacker: objects as MessagePack maps of all their instance fields by name, read back without running constructors.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using MessagePack;

namespace MsgPack
{
	public class ObjectPacker
	{
		// Extension type of a value whose type is not the declared one (an object field, a derived class): [type name, value].
		const sbyte TYPED_VALUE = 100;

		static readonly ConcurrentDictionary<Type, KeyValuePair<string, FieldInfo>[]> s_fields = new ConcurrentDictionary<Type, KeyValuePair<string, FieldInfo>[]>();

		public byte[] Pack(object o)
		{
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, o, o == null ? typeof(object) : o.GetType(), 0);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		public T Unpack<T>(byte[] buf)
		{
			var reader = new MessagePackReader(buf);
			return (T)Read(ref reader, typeof(T));
		}

		static void Write(ref MessagePackWriter w, object v, Type declared, int depth)
		{
			if (++depth > 64) {
				throw new InvalidOperationException("nested too deep (a reference cycle?) at " + declared);
			}
			if (v == null) {
				w.WriteNil();
				return;
			}
			Type t = v.GetType();
			if (t != declared && t != Nullable.GetUnderlyingType(declared)) {
				var buffer = new ArrayBufferWriter<byte>();
				var inner = new MessagePackWriter(buffer);
				inner.Write(t.FullName + ", " + t.Assembly.GetName().Name);
				Write(ref inner, v, t, depth);
				inner.Flush();
				w.WriteExtensionFormatHeader(new ExtensionHeader(TYPED_VALUE, (uint)buffer.WrittenCount));
				w.WriteRaw(buffer.WrittenSpan);
				return;
			}
			switch (Type.GetTypeCode(t)) {	// an enum gives the code of its underlying type
			case TypeCode.Boolean: w.Write((bool)v); return;
			case TypeCode.Char: w.Write((char)v); return;
			case TypeCode.SByte:
			case TypeCode.Int16:
			case TypeCode.Int32:
			case TypeCode.Int64: w.Write(Convert.ToInt64(v)); return;
			case TypeCode.Byte:
			case TypeCode.UInt16:
			case TypeCode.UInt32:
			case TypeCode.UInt64: w.Write(Convert.ToUInt64(v)); return;
			case TypeCode.Single: w.Write((float)v); return;
			case TypeCode.Double: w.Write((double)v); return;
			case TypeCode.Decimal: w.Write(((decimal)v).ToString(CultureInfo.InvariantCulture)); return;
			case TypeCode.String: w.Write((string)v); return;
			case TypeCode.DateTime: w.Write(((DateTime)v).ToBinary()); return;
			}
			if (t == typeof(byte[])) {
				w.Write((byte[])v);
			} else if (t.IsArray) {
				if (t.GetArrayRank() != 1) {
					throw new NotSupportedException("multi-dimensional array " + t);
				}
				var a = (Array)v;
				Type elem = t.GetElementType();
				w.WriteArrayHeader(a.Length);
				foreach (object e in a) {
					Write(ref w, e, elem, depth);
				}
			} else if (v is IDictionary d) {
				Type[] args = GenericArgs(t, typeof(IDictionary<,>));
				w.WriteMapHeader(d.Count);
				foreach (DictionaryEntry e in d) {
					Write(ref w, e.Key, args[0], depth);
					Write(ref w, e.Value, args[1], depth);
				}
			} else if (v is IList l) {
				Type elem = GenericArgs(t, typeof(IList<>))[0];
				w.WriteArrayHeader(l.Count);
				foreach (object e in l) {
					Write(ref w, e, elem, depth);
				}
			} else {
				var fields = Fields(t);
				w.WriteMapHeader(fields.Length);
				foreach (var f in fields) {
					w.Write(f.Key);
					Write(ref w, f.Value.GetValue(v), f.Value.FieldType, depth);
				}
			}
		}

		static object Read(ref MessagePackReader r, Type declared)
		{
			Type t = Nullable.GetUnderlyingType(declared) ?? declared;
			if (r.TryReadNil()) {
				return declared.IsValueType && t == declared ? Activator.CreateInstance(declared) : null;
			}
			if (r.NextMessagePackType == MessagePackType.Extension) {
				ExtensionHeader header = r.ReadExtensionFormatHeader();
				if (header.TypeCode != TYPED_VALUE) {
					throw new MessagePackSerializationException("unknown extension " + header.TypeCode);
				}
				return Read(ref r, Type.GetType(r.ReadString(), true));
			}
			if (t.IsEnum) {
				return Enum.ToObject(t, r.ReadInt64());
			}
			switch (Type.GetTypeCode(t)) {
			case TypeCode.Boolean: return r.ReadBoolean();
			case TypeCode.Char: return r.ReadChar();
			case TypeCode.SByte: return r.ReadSByte();
			case TypeCode.Byte: return r.ReadByte();
			case TypeCode.Int16: return r.ReadInt16();
			case TypeCode.UInt16: return r.ReadUInt16();
			case TypeCode.Int32: return r.ReadInt32();
			case TypeCode.UInt32: return r.ReadUInt32();
			case TypeCode.Int64: return r.ReadInt64();
			case TypeCode.UInt64: return r.ReadUInt64();
			case TypeCode.Single: return r.ReadSingle();
			case TypeCode.Double: return r.ReadDouble();
			case TypeCode.Decimal: return decimal.Parse(r.ReadString(), CultureInfo.InvariantCulture);
			case TypeCode.String: return r.ReadString();
			case TypeCode.DateTime: return DateTime.FromBinary(r.ReadInt64());
			}
			if (t == typeof(object)) {
				return ReadPlain(ref r);
			}
			if (t == typeof(byte[])) {
				return r.ReadBytes()?.ToArray();
			}
			if (t.IsArray) {
				Type elem = t.GetElementType();
				int n = r.ReadArrayHeader();
				Array a = Array.CreateInstance(elem, n);
				for (int i = 0; i < n; i++) {
					a.SetValue(Read(ref r, elem), i);
				}
				return a;
			}
			if (typeof(IDictionary).IsAssignableFrom(t)) {
				Type[] args = GenericArgs(t, typeof(IDictionary<,>));
				var d = (IDictionary)Activator.CreateInstance(t);
				int n = r.ReadMapHeader();
				for (int i = 0; i < n; i++) {
					object key = Read(ref r, args[0]);
					d[key] = Read(ref r, args[1]);
				}
				return d;
			}
			if (typeof(IList).IsAssignableFrom(t)) {
				Type elem = GenericArgs(t, typeof(IList<>))[0];
				var l = (IList)Activator.CreateInstance(t);
				int n = r.ReadArrayHeader();
				for (int i = 0; i < n; i++) {
					l.Add(Read(ref r, elem));
				}
				return l;
			}
			object o = RuntimeHelpers.GetUninitializedObject(t);
			var fields = Fields(t);
			int count = r.ReadMapHeader();
			for (int i = 0; i < count; i++) {
				string name = r.ReadString();
				FieldInfo field = null;
				foreach (var f in fields) {
					if (f.Key == name) {
						field = f.Value;
						break;
					}
				}
				if (field == null) {
					r.Skip();
				} else {
					field.SetValue(o, Read(ref r, field.FieldType));
				}
			}
			return o;
		}

		// A value written without its type: long, double, string, bool, byte[], object[], Dictionary<object, object>.
		static object ReadPlain(ref MessagePackReader r)
		{
			switch (r.NextMessagePackType) {
			case MessagePackType.Integer: return r.ReadInt64();
			case MessagePackType.Float: return r.ReadDouble();
			case MessagePackType.String: return r.ReadString();
			case MessagePackType.Boolean: return r.ReadBoolean();
			case MessagePackType.Binary: return r.ReadBytes()?.ToArray();
			case MessagePackType.Array: return Read(ref r, typeof(object[]));
			case MessagePackType.Map: return Read(ref r, typeof(Dictionary<object, object>));
			}
			throw new MessagePackSerializationException("unexpected " + r.NextMessagePackType);
		}

		// The type arguments of the generic collection interface t implements (object when it has none).
		static Type[] GenericArgs(Type t, Type generic)
		{
			foreach (Type i in t.GetInterfaces()) {
				if (i.IsGenericType && i.GetGenericTypeDefinition() == generic) {
					return i.GetGenericArguments();
				}
			}
			return new[] { typeof(object), typeof(object) };
		}

		// Every instance field of t and its base classes, public or not, but delegates; keyed by name
		// (an auto-property's backing field by the property's name; a base field whose name is taken by "Base.name").
		static KeyValuePair<string, FieldInfo>[] Fields(Type t)
		{
			return s_fields.GetOrAdd(t, type => {
				var list = new List<KeyValuePair<string, FieldInfo>>();
				var names = new HashSet<string>();
				for (Type c = type; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType) {
					foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsPointer) {
							continue;
						}
						string name = f.Name;
						if (name.StartsWith("<") && name.EndsWith(">k__BackingField")) {
							name = name.Substring(1, name.Length - 17);
						}
						if (!names.Add(name)) {
							name = c.Name + "." + name;
							names.Add(name);
						}
						list.Add(new KeyValuePair<string, FieldInfo>(name, f));
					}
				}
				return list.ToArray();
			});
		}
	}
}
