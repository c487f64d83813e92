// Stand-in of the Unity engine: the scene, the message loop, coroutines, SendMessage and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		[ThreadStatic] internal static bool s_BuildingTemplate;
		[ThreadStatic] internal static GameObject s_PendingGameObject;
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear();
			s_BuildingTemplate = false;
		}

		internal static void Register(GameObject go)
		{
			if (go.m_Registered) return;
			go.m_Registered = true;
			s_Objects.Add(go);
		}

		internal static bool HasTypeName(Type t, string name)
		{
			for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true;
			return false;
		}

		internal static IEnumerable<Transform> Subtree(Transform root)
		{
			var stack = new Stack<Transform>();
			stack.Push(root);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				yield return t;
				for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
			}
		}

		internal static void Collect<T>(GameObject go, Type type, List<T> list, bool includeInactive, bool selfOnly, bool firstOnly = false)
		{
			foreach (Transform t in selfOnly ? new[] { go.m_Transform } : Subtree(go.m_Transform))
			{
				if (!selfOnly && !includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				foreach (Component c in t.m_GameObject.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
					{
						list.Add((T)(object)c);
						if (firstOnly) return;
					}
			}
		}

		//======================================================================
		// components and activation

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.m_Destroyed || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: cannot add " + type + " to " + go?.name);
				return null;
			}
			if (type == typeof(Transform)) return go.m_Transform;
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null) return null;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null && !rc.m_Type0.IsAbstract) AddComponent(go, rc.m_Type0);
			Component c = Create(go, type);
			if (c is RectTransform rt) { ReplaceTransform(go, rt); return rt; }
			go.m_Components.Add(c);
			RefreshComponent(c);
			return c;
		}

		internal static Component Create(GameObject go, Type type)
		{
			GameObject prev = s_PendingGameObject;
			s_PendingGameObject = go;
			try
			{
				Component c = (Component)Activator.CreateInstance(type, true);
				c.m_GameObject = go;
				return c;
			}
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException); throw; }
			finally { s_PendingGameObject = prev; }
		}

		internal static void ReplaceTransform(GameObject go, RectTransform rt)
		{
			Transform old = go.m_Transform;
			if (old is RectTransform) return;
			rt.m_Parent = old.m_Parent; rt.m_Children = old.m_Children;
			rt.m_LocalPosition = old.m_LocalPosition; rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale;
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			foreach (Transform c in rt.m_Children) c.m_Parent = rt;
			go.m_Components[0] = rt;
			go.m_Transform = rt;
			old.m_Destroyed = true;
		}

		// brings every component of the subtree in line with its object's state (Awake, OnEnable, OnDisable)
		internal static void Refresh(GameObject root)
		{
			foreach (Transform t in Subtree(root.m_Transform))
				foreach (Component c in t.m_GameObject.m_Components.ToArray())
					RefreshComponent(c);
		}

		internal static void RefreshComponent(Component c)
		{
			if (c.m_Destroyed || c.m_GameObject == null) return;
			bool live = c.m_GameObject.IsLive;
			if (live && !c.m_Awoken)
			{
				c.m_Awoken = true;
				c.EngineAwake();
				if (c.m_Destroyed) return;
				live = c.m_GameObject.IsLive;
			}
			if (c is Behaviour b)
			{
				bool on = live && b.m_Enabled;
				if (on && !b.m_EnableCalled) { b.m_EnableCalled = true; b.EngineEnable(); }
				else if (!on && b.m_EnableCalled) { b.m_EnableCalled = false; b.EngineDisable(); }
			}
			// an inactive object's coroutines end (a disabled behaviour's go on)
			if (c is MonoBehaviour mb && mb.m_Coroutines.Count > 0 && !c.m_Destroyed && !c.m_GameObject.IsLive) mb.StopAllCoroutines();
		}

		internal static void Reparent(Transform t, Transform p)
		{
			if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
			t.m_Parent = p;
			if (p != null) p.m_Children.Add(t);
			bool inScene = p == null ? t.m_GameObject.m_InScene || !s_BuildingTemplate : p.m_GameObject.m_InScene;
			foreach (Transform x in Subtree(t))
			{
				x.m_GameObject.m_InScene = inScene;
				if (inScene) Register(x.m_GameObject);
			}
			Refresh(t.m_GameObject);
		}

		//======================================================================
		// messages

		sealed class MethodKey : IEquatable<MethodKey>
		{
			public Type T, Arg; public string Name; public bool HasArg;
			public bool Equals(MethodKey o) { return o.T == T && o.Arg == Arg && o.Name == Name && o.HasArg == HasArg; }
			public override bool Equals(object o) { return o is MethodKey k && Equals(k); }
			public override int GetHashCode() { return HashCode.Combine(T, Arg, Name, HasArg); }
		}
		static readonly Dictionary<MethodKey, MethodInfo> s_Methods = new Dictionary<MethodKey, MethodInfo>();

		// the method a message of that name (with that argument) reaches: the most derived declaration,
		// private ones included; without an argument only a parameterless overload
		internal static MethodInfo FindMethod(Type type, string name, bool hasArg, Type argType)
		{
			var key = new MethodKey { T = type, Name = name, HasArg = hasArg, Arg = argType };
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo none = null, one = null;
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) none = m;
					else if (hasArg && ps.Length == 1 && !ps[0].ParameterType.IsByRef
						&& (argType == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null
							: ps[0].ParameterType.IsAssignableFrom(argType))) one = m;
				}
				found = one ?? none;
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		internal static object Invoke(Object target, MethodInfo m, object arg, bool hasArg)
		{
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
		}

		internal static void LogException(Exception e) { Debug.LogException(e); }

		internal static object CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, false, null);
			return m == null ? null : Invoke(mb, m, null, false);
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasArg, SendMessageOptions options)
		{
			if (go == null) return;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = FindMethod(c.GetType(), name, hasArg, value?.GetType());
				if (m == null) continue;
				received = true;
				Invoke(c, m, value, hasArg);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		//======================================================================
		// coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.m_GameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = owner, m_Name = NameOf(routine) };
			c.m_Stack.Push(routine);
			owner.m_Coroutines.Add(c);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		static string NameOf(IEnumerator e)
		{
			string n = e.GetType().Name;
			int a = n.IndexOf('<'), b = n.IndexOf('>');
			return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
		}

		internal static void StopCoroutine(Coroutine c)
		{
			c.m_Done = true;
			c.m_Owner?.m_Coroutines.Remove(c);
		}

		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { LogException(e); StopCoroutine(c); return; }
				if (c.m_Done) return;
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) { StopCoroutine(c); ResumeWaiters(c); return; }
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator inner && !(cur is CustomYieldInstruction)) { c.m_Stack.Push(inner); continue; }
				c.m_Wait = cur;
				c.m_WaitFrame = Time.frameCount;
				return;
			}
		}

		// a coroutine waiting for one that just ended goes on in the same frame
		static void ResumeWaiters(Coroutine done)
		{
			foreach (Coroutine w in s_Coroutines.ToArray())
				if (!w.m_Done && w.m_Wait == done && Time.frameCount > w.m_WaitFrame && w.m_Owner.m_GameObject.IsLive) Step(w);
		}

		static bool Ready(Coroutine c)
		{
			if (Time.frameCount <= c.m_WaitFrame) return false;
			switch (c.m_Wait)
			{
				case Coroutine w: return w.m_Done;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		//======================================================================
		// the frame

		static List<MonoBehaviour> LiveBehaviours()
		{
			var l = new List<MonoBehaviour>();
			foreach (GameObject go in s_Objects)
			{
				if (!go.IsLive) continue;
				foreach (Component c in go.m_Components)
					if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Enabled) l.Add(mb);
			}
			return l;
		}

		static bool Runs(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.IsLive; }

		/// <summary>
		/// Sends Start, Update and LateUpdate and steps coroutines, but never FixedUpdate, which
		/// Unity also calls.
		/// </summary>
		internal static void RunFrame()
		{
			// Animators tick here before Start and Update; Unity evaluates an Animator in normal
			// update mode after Update and before LateUpdate.
			foreach (GameObject go in s_Objects)
				if (go.IsLive) foreach (Component c in go.m_Components) if (c is Animator a && a.m_Enabled) a.Tick();
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.m_Started || !Runs(mb)) continue;
				mb.m_Started = true;
				if (CallMessage(mb, "Start") is IEnumerator e && Runs(mb)) StartCoroutine(mb, e);
			}
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.m_Started && Runs(mb)) CallMessage(mb, "Update");
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.IsLive) { StopCoroutine(c); continue; }
				if (Ready(c)) Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.m_Started && Runs(mb)) CallMessage(mb, "LateUpdate");
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				var due = s_DestroyQueue.FindAll(d => d.time <= Time.time);
				if (due.Count == 0) break;
				s_DestroyQueue.RemoveAll(d => d.time <= Time.time);
				foreach (var d in due) DestroyNow(d.obj);
			}
			s_Objects.RemoveAll(go => { if (!go.m_Destroyed && go.m_InScene) return false; go.m_Registered = false; return true; });
		}

		//======================================================================
		// destruction and lookup

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			s_DestroyQueue.Add((obj, Time.time + Math.Max(0f, t)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				var all = new List<Transform>(Subtree(go.m_Transform));
				foreach (Transform t in all)
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
						if (c is Behaviour b && b.m_EnableCalled && !b.m_Destroyed) { b.m_EnableCalled = false; b.EngineDisable(); }
				foreach (Transform t in all)
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
						if (c.m_Awoken && !c.m_Destroyed) c.EngineDestroy();
				foreach (Transform t in all)
				{
					foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
					t.m_GameObject.m_Destroyed = true;
				}
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is Behaviour b && b.m_EnableCalled) { b.m_EnableCalled = false; b.EngineDisable(); }
				if (c.m_Awoken && !c.m_Destroyed) c.EngineDestroy();
				c.m_Destroyed = true;
				c.m_GameObject?.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in s_Objects)
			{
				if (!go.IsLive) continue;
				if (type == typeof(GameObject)) return go;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		internal static Object[] FindObjectsOfType(Type type)
		{
			var l = new List<Object>();
			foreach (GameObject go in s_Objects)
			{
				if (!go.IsLive) continue;
				if (type == typeof(GameObject)) { l.Add(go); continue; }
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c);
			}
			return l.ToArray();
		}

		internal static GameObject FindGameObject(string name)
		{
			foreach (GameObject go in s_Objects)
			{
				if (!go.IsLive) continue;
				if (name.Contains('/'))
				{
					string path = PathOf(go.m_Transform);
					if (path == name.TrimStart('/') || path.EndsWith("/" + name)) return go;
				}
				else if (go.name == name) return go;
			}
			return null;
		}

		internal static string PathOf(Transform t)
		{
			string p = t.m_GameObject.name;
			for (t = t.m_Parent; t != null; t = t.m_Parent) p = t.m_GameObject.name + "/" + p;
			return p;
		}

		internal static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Instantiate(original);
		}
	}
}
