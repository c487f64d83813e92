// Stand-in of the Unity engine: serialization rules and Instantiate (deep clone of a GameObject tree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_Stubs = typeof(Object).Assembly;

		// the serialized fields of a type: public or [SerializeField] ones (for the stand-ins' own types
		// every instance field), never [NonSerialized], static, readonly or delegates; engine internals excluded
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out FieldInfo[] fs)) return fs;
				var l = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
					&& t != typeof(Component) && t != typeof(Object) && t != typeof(Transform); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsPointer) continue;
						if (t.Assembly == s_Stubs || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) l.Add(f);
					}
				}
				return s_Fields[type] = l.ToArray();
			}
		}

		internal static bool IsGameField(FieldInfo f) { return f.DeclaringType.Assembly != s_Stubs; }

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !t.IsAbstract
				&& (t.IsDefined(typeof(SerializableAttribute), false)) && !typeof(Delegate).IsAssignableFrom(t);
		}

		internal static object NewInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		static readonly object Skip = new object();

		static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
		{
			// A null stays null in the clone; Unity's serializer instead gives a null field of a
			// [Serializable] class type a new instance.
			if (v == null) return null;
			if (v is Delegate || depth > 10) return Skip;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (v is Object o) return o != null && map.TryGetValue(o, out Object m) ? m : v;
			if (t.IsValueType) return v;
			if (v is Array a)
			{
				Type et = t.GetElementType();
				Array n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), et, map, depth + 1);
					if (e == Skip) return Skip;
					n.SetValue(e, i);
				}
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				var n = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v)
				{
					object e = CopyValue(x, et, map, depth + 1);
					if (e == Skip) return Skip;
					n.Add(e);
				}
				return n;
			}
			if (IsSerializableClass(t))
			{
				object n = NewInstance(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return Skip;
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
			{
				object v = CopyValue(f.GetValue(src), f.FieldType, map, depth);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		internal static Object Instantiate(Object original)
		{
			GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
			if (srcRoot == null)
			{
				Object copy = (Object)NewInstance(original.GetType());
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance as IEqualityComparer<Object>);
			var pairs = new List<(Component src, Component dst)>();
			GameObject root = CloneObject(srcRoot, null, map, pairs);
			foreach (var (src, dst) in pairs)
			{
				CopyFields(src, dst, map);
				if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
			}
			root.name = srcRoot.name + "(Clone)";
			foreach (Transform t in Engine.Subtree(root.m_Transform))
			{
				t.m_GameObject.m_InScene = true;
				Engine.Register(t.m_GameObject);
			}
			Engine.Refresh(root);
			return map[original];
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name, false) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag };
			map[src] = go;
			Transform st = src.m_Transform;
			if (st is RectTransform srt)
			{
				var rt = (RectTransform)Engine.Create(go, typeof(RectTransform));
				Engine.ReplaceTransform(go, rt);
				CopyFields(srt, rt, map);
			}
			Transform dt = go.m_Transform;
			map[st] = dt;
			dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
			if (parent != null) { dt.m_Parent = parent; parent.m_Children.Add(dt); }
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = Engine.Create(go, c.GetType());
				go.m_Components.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in st.m_Children) CloneObject(child.m_GameObject, dt, map, pairs);
			return go;
		}
	}
}
