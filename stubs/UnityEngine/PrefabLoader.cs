// Stand-in of the Unity engine: reads the placeholder prefab format (see README.md, "Placeholder prefabs").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class PrefabLoader
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static Dictionary<string, Type> s_Types;
		static int s_AssemblyCount;

		// builds the prefab as a template outside the live scene (Instantiate clones it)
		public static GameObject Parse(string text, string name)
		{
			bool prev = Engine.s_BuildingTemplate;
			Engine.s_BuildingTemplate = true;
			try { return Build(text, name); }
			finally { Engine.s_BuildingTemplate = prev; }
		}

		static GameObject Build(string text, string name)
		{
			GameObject root = null;
			var stack = new List<(int indent, GameObject go)>();
			var fields = new List<(GameObject go, string path, string value, int line)>();
			string[] lines = text.Replace("\r", "").Split('\n');
			for (int n = 0; n < lines.Length; n++)
			{
				string raw = lines[n].TrimEnd(), line = raw.TrimStart();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				int indent = raw.Length - line.Length;
				while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
				GameObject owner = stack.Count > 0 ? stack[stack.Count - 1].go : null;
				try
				{
					if (line.StartsWith("@") || line.Contains('='))
					{
						if (owner == null) throw new FormatException("a value line before any object");
						if (line.StartsWith("@")) AddEvent(owner, line.Substring(1));
						else { int eq = line.IndexOf('='); fields.Add((owner, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim(), n + 1)); }
						continue;
					}
					if (owner == null && root != null) throw new FormatException("a second root object");
					GameObject go = NewObject(line, owner);
					root ??= go;
					stack.Add((indent, go));
				}
				catch (Exception e) when (!(e is PrefabException)) { throw new PrefabException(name, n + 1, e); }
			}
			if (root == null) root = new GameObject(name, false);
			if (name != null) root.name = name;
			foreach (var f in fields)
			{
				try { SetField(f.go, root, f.path, f.value); }
				catch (Exception e) { throw new PrefabException(name, f.line, e); }
			}
			var done = new HashSet<Component>();
			foreach (Transform t in new List<Transform>(Engine.Subtree(root.transform)))
				foreach (Component c in t.gameObject.m_Components.ToArray()) Fill(c, 0, done);
			return root;
		}

		sealed class PrefabException : Exception
		{
			public PrefabException(string prefab, int line, Exception inner) : base("prefab " + prefab + " line " + line + ": " + inner.Message, inner) { }
		}

		// "[-]Name [: [-]Component, ...]" ('-' marks an inactive object or a disabled component)
		static GameObject NewObject(string line, GameObject parent)
		{
			int colon = line.IndexOf(':');
			string head = (colon < 0 ? line : line.Substring(0, colon)).Trim();
			bool inactive = head.StartsWith("-");
			var go = new GameObject(inactive ? head.Substring(1).Trim() : head, false) { m_ActiveSelf = !inactive };
			if (parent != null) { go.m_Transform.m_Parent = parent.m_Transform; parent.m_Transform.m_Children.Add(go.m_Transform); }
			if (colon >= 0)
				foreach (string part in line.Substring(colon + 1).Split(','))
				{
					string tn = part.Trim();
					if (tn.Length == 0) continue;
					bool off = tn.StartsWith("-");
					if (off) tn = tn.Substring(1).Trim();
					Component c = Engine.AddComponent(go, FindType(tn) ?? throw new FormatException("unknown component " + tn));
					if (off && c is Behaviour b) b.m_Enabled = false;
				}
			return go;
		}

		// component types by short or full name, over every loaded assembly
		internal static Type FindType(string name)
		{
			Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			if (s_Types == null || s_Types.TryGetValue(name, out Type known) == false && asms.Length != s_AssemblyCount)
			{
				s_AssemblyCount = asms.Length;
				var d = new Dictionary<string, Type>();
				foreach (Assembly a in asms)
				{
					if (a.IsDynamic) continue;
					Type[] ts;
					try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
					foreach (Type t in ts)
					{
						if (t == null || t.IsGenericTypeDefinition || !typeof(Component).IsAssignableFrom(t)) continue;
						d[t.FullName.Replace('+', '.')] = t;
						if (!d.TryGetValue(t.Name, out Type old) || old.Namespace != null && t.Namespace == null) d[t.Name] = t;
					}
				}
				s_Types = d;
			}
			return s_Types.TryGetValue(name, out Type r) ? r : null;
		}

		// "@Param[=Value] -> Message[(arg)]", "@enable -> Message", "@play Clip -> Message"
		static void AddEvent(GameObject go, string spec)
		{
			int arrow = spec.IndexOf("->");
			if (arrow < 0) throw new FormatException("an event line needs '->'");
			string left = spec.Substring(0, arrow).Trim(), right = spec.Substring(arrow + 2).Trim();
			var e = new AnimEvent();
			int eq = left.IndexOf('=');
			e.Param = (eq < 0 ? left : left.Substring(0, eq)).Trim();
			e.Value = eq < 0 ? null : left.Substring(eq + 1).Trim();
			int open = right.IndexOf('(');
			e.Message = (open < 0 ? right : right.Substring(0, open)).Trim();
			if (open >= 0) e.Arg = right.Substring(open + 1).TrimEnd(')').Trim();
			if (go.GetComponent<Animation>() is Animation anim) anim.m_Events.Add(e);
			else (go.GetComponent<Animator>() ?? go.AddComponent<Animator>()).m_Events.Add(e);
		}

		//======================================================================
		// field values

		static void SetField(GameObject go, GameObject root, string path, string text)
		{
			string[] segs = path.Split('.');
			int first = 0;
			object target = null;
			if (segs.Length > 1) { target = go.GetComponent(segs[0]); if (target != null) first = 1; }
			if (target == null)
			{
				string m = Bare(segs[0]);
				foreach (Component c in go.m_Components) if (Member(c.GetType(), m) != null) { target = c; break; }
				target ??= Member(typeof(GameObject), m) != null ? go : throw new FormatException("no component of " + go.name + " has " + m);
			}
			Assign(target, segs, first, text, root);
		}

		static string Bare(string seg) { int b = seg.IndexOf('['); return b < 0 ? seg : seg.Substring(0, b); }

		static MemberInfo Member(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
				if (f != null) return f;
				PropertyInfo p = t.GetProperty(name, All | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static Type TypeOf(MemberInfo m) { return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType; }
		static object Get(MemberInfo m, object o) { return m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o); }
		static void Put(MemberInfo m, object o, object v) { if (m is FieldInfo f) f.SetValue(o, v); else ((PropertyInfo)m).SetValue(o, v); }

		// sets segs[i..] below target; returns target (a boxed struct comes back changed)
		static object Assign(object target, string[] segs, int i, string text, GameObject root)
		{
			string seg = segs[i], name = Bare(seg);
			MemberInfo m = Member(target.GetType(), name) ?? throw new FormatException(target.GetType().Name + " has no " + name);
			Type mt = TypeOf(m);
			int b = seg.IndexOf('[');
			if (b >= 0)
			{
				int index = int.Parse(seg.Substring(b + 1).TrimEnd(']'), Inv);
				var list = (IList)Get(m, target) ?? throw new FormatException(name + " is not sized");
				Type et = mt.IsArray ? mt.GetElementType() : mt.GetGenericArguments()[0];
				list[index] = i == segs.Length - 1 ? Convert(text, et, root) : Assign(list[index] ?? Cloner.NewInstance(et), segs, i + 1, text, root);
				return target;
			}
			Put(m, target, i == segs.Length - 1 ? Convert(text, mt, root) : Assign(Get(m, target) ?? Cloner.NewInstance(mt), segs, i + 1, text, root));
			return target;
		}

		static object Convert(string text, Type type, GameObject root)
		{
			text = text.Trim();
			if (text == "null" && !type.IsValueType) return null;
			if (type == typeof(string))
				return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"'
					? text.Substring(1, text.Length - 2).Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\"", "\"") : text;
			if (type == typeof(bool)) return text == "1" || bool.Parse(text);
			if (type.IsEnum)
			{
				long v = 0;
				foreach (string p in text.Split('|')) v |= System.Convert.ToInt64(Enum.Parse(type, p.Trim(), true), Inv);
				return Enum.ToObject(type, v);
			}
			if (type.IsPrimitive) return System.Convert.ChangeType(double.Parse(text, Inv), type, Inv);
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = new List<object>();
				if (text.StartsWith("["))
					foreach (string p in SplitTop(text.Substring(1, text.Length - 2))) items.Add(Convert(p, et, root));
				else
					for (int k = int.Parse(text, Inv); k > 0; k--) items.Add(Cloner.IsSerializableClass(et) ? Cloner.NewInstance(et) : et.IsValueType ? Activator.CreateInstance(et) : null);
				IList list = type.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(type);
				for (int k = 0; k < items.Count; k++) { if (type.IsArray) list[k] = items[k]; else list.Add(items[k]); }
				return list;
			}
			if (typeof(Object).IsAssignableFrom(type)) return Reference(text, type, root);
			if (type == typeof(Color) && text.StartsWith("#"))
			{
				uint v = uint.Parse(text.Substring(1), NumberStyles.HexNumber, Inv);
				if (text.Length == 7) v = v << 8 | 0xFF;
				return new Color((v >> 24) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
			}
			if (type.IsValueType)
			{
				var fs = new List<float>();
				foreach (string p in text.Trim('(', ')').Split(',')) fs.Add(float.Parse(p.Trim(), Inv));
				if (type == typeof(Quaternion)) return Quaternion.Euler(fs[0], fs[1], fs.Count > 2 ? fs[2] : 0f);
				if (type == typeof(Color) && fs.Count == 3) fs.Add(1f);
				foreach (ConstructorInfo c in type.GetConstructors())
				{
					ParameterInfo[] ps = c.GetParameters();
					if (ps.Length == fs.Count && Array.TrueForAll(ps, p => p.ParameterType == typeof(float)))
						return c.Invoke(fs.ConvertAll(f => (object)f).ToArray());
				}
			}
			throw new FormatException("cannot read '" + text + "' as " + type.Name);
		}

		// "path[:Component]" from the prefab's root ("." is the root), or "res:path" for a Resources asset
		static Object Reference(string text, Type type, GameObject root)
		{
			if (text.StartsWith("res:")) return Resources.Load(text.Substring(4), type);
			if (type != typeof(GameObject) && type != typeof(Object) && !typeof(Component).IsAssignableFrom(type))
			{
				var asset = (Object)Activator.CreateInstance(type, true);   // an asset field takes a name: a blank asset
				asset.name = text;
				return asset;
			}
			string path = text, comp = null;
			int colon = text.LastIndexOf(':');
			if (colon >= 0) { path = text.Substring(0, colon).Trim(); comp = text.Substring(colon + 1).Trim(); }
			path = path.Trim('/');
			if (path.StartsWith("./")) path = path.Substring(2);
			Transform t = path == "." || path == "" ? root.transform : root.transform.Find(path);
			if (t == null && path.StartsWith(root.name + "/")) t = root.transform.Find(path.Substring(root.name.Length + 1));
			if (t == null) throw new FormatException("no object " + path);
			if (comp != null) return t.gameObject.GetComponent(comp) ?? throw new FormatException(path + " has no " + comp);
			if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
			return t.gameObject.GetComponent(type) ?? throw new FormatException(path + " has no " + type.Name);
		}

		static List<string> SplitTop(string s)
		{
			var l = new List<string>();
			int depth = 0, start = 0;
			for (int k = 0; k < s.Length; k++)
			{
				if (s[k] == '(' || s[k] == '[') depth++;
				else if (s[k] == ')' || s[k] == ']') depth--;
				else if (s[k] == ',' && depth == 0) { l.Add(s.Substring(start, k - start)); start = k + 1; }
			}
			if (s.Trim().Length > 0) l.Add(s.Substring(start));
			return l;
		}

		//======================================================================
		// what Unity's deserialization gives and the file leaves unset

		// fills the game's serialized fields: a blank child (named after the field) for a Component or GameObject
		// field, new instances for [Serializable] classes, empty arrays/lists/strings
		static void Fill(Component c, int depth, HashSet<Component> done)
		{
			if (!done.Add(c) || c.GetType().Assembly == typeof(Object).Assembly) return;
			FillObject(c, c.gameObject, depth, done, 0);
		}

		// the game's managers (AbstractManager<T>) are one of a kind: never made up as blank children
		static bool IsSingleton(Type t)
		{
			for (; t != null; t = t.BaseType) if (t.IsGenericType && t.Name.StartsWith("AbstractManager")) return true;
			return false;
		}

		static void FillObject(object o, GameObject go, int depth, HashSet<Component> done, int nest)
		{
			if (nest > 5) return;
			foreach (FieldInfo f in Cloner.SerializedFields(o.GetType()))
			{
				if (!Cloner.IsGameField(f) || f.IsDefined(typeof(HideInInspector), false)) continue;
				Type t = f.FieldType;
				object v = f.GetValue(o);
				if (t == typeof(string)) { if (v == null) f.SetValue(o, ""); }
				else if (t.IsArray) { if (v == null) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0)); }
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(o, Activator.CreateInstance(t)); }
				else if (Cloner.IsSerializableClass(t))
				{
					if (v == null) f.SetValue(o, v = Cloner.NewInstance(t));
					FillObject(v, go, depth, done, nest + 1);
				}
				else if ((t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !IsSingleton(t)) && (v as Object) == null && depth < 3)
				{
					// Unity's deserialization leaves an unassigned GameObject or Component field
					// null, but here, while depth is below 3, a blank child named after the field
					// is attached under the component's object, and the field points at that
					// child, its Transform or a new component of the field's type.
					var child = new GameObject(f.Name, false);
					child.m_Transform.m_Parent = go.m_Transform;
					go.m_Transform.m_Children.Add(child.m_Transform);
					Object r = t == typeof(GameObject) ? child : t == typeof(Transform) ? child.transform : child.AddComponent(t);
					f.SetValue(o, r);
					foreach (Component cc in child.m_Components.ToArray()) Fill(cc, depth + 1, done);
				}
			}
		}
	}
}
