// Stand-in of the Unity engine: UnityEngine.Object (destroyed objects compare equal to null).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Gives engine objects Unity's null behaviour: a destroyed object equals null and tests false,
	/// while instantiation, destruction and searches pass to Engine.
	/// </summary>
	public class Object
	{
		static int s_NextId;
		internal bool m_Destroyed;
		internal readonly int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
		string m_Name = "";

		public string name
		{
			get { return this is Component c && (object)c.m_GameObject != null ? c.m_GameObject.name : m_Name; }
			set { if (this is Component c && (object)c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value ?? ""; }
		}

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static Object FindObjectOfType(Type type) { return Engine.FindObjectOfType(type); }
		public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjectsOfType(type); }
	}
}
