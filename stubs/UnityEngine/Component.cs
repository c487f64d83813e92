// Stand-in of the Unity engine: Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;

		public Component() { m_GameObject = Engine.s_PendingGameObject; }

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.m_Transform;

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }

		// engine hooks, run when the component wakes, gets enabled/disabled in the live scene, or is destroyed
		internal virtual void EngineAwake() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineDestroy() { }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_EnableCalled;   // OnEnable delivered, OnDisable not yet
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; if (m_GameObject != null) Engine.RefreshComponent(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		internal override void EngineAwake() { Engine.CallMessage(this, "Awake"); }
		internal override void EngineEnable() { Engine.CallMessage(this, "OnEnable"); }
		internal override void EngineDisable() { Engine.CallMessage(this, "OnDisable"); }
		internal override void EngineDestroy() { StopAllCoroutines(); Engine.CallMessage(this, "OnDestroy"); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		/// <summary>
		/// Stops every coroutine whose iterator method has that name, however it was started;
		/// Unity's string overload stops only coroutines started by method name.
		/// </summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Name == methodName) Engine.StopCoroutine(c);
		}
		public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) Engine.StopCoroutine(c); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitFrame;
		internal bool m_Done;
		internal string m_Name;
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		public virtual bool isDone => m_IsDone;
		public virtual float progress => m_IsDone ? 1f : m_Progress;
		/// <summary>
		/// A handler added after Complete has run is never called here; Unity calls a handler
		/// registered on an operation that is already done.
		/// </summary>
		public event Action<AsyncOperation> completed;
		// marks the operation done (call it from a frame, never inside the call that started it)
		internal void Complete() { m_IsDone = true; m_Progress = 1f; completed?.Invoke(this); }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}
}
