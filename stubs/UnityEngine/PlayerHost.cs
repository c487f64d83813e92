// Stand-in of the Unity engine: the host side the player drives (reset, frames, input feed, deferred callbacks).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerHost
	{
		internal static bool s_QuitRequested;
		static readonly List<(int frame, Action action)> s_Later = new List<(int, Action)>();
		static readonly object s_Lock = new object();

		// where Debug.Log and Application.OpenURL write (standard output unless a test sets it)
		public static TextWriter Out { get { return s_Out; } set { s_Out = TextWriter.Synchronized(value ?? TextWriter.Null); } }
		static TextWriter s_Out = Console.Out;
		public static string ResourcesRoot { get; private set; }
		public static string ResourcesOverlay { get; private set; }
		public static bool QuitRequested => s_QuitRequested;
		// HTTP requests in flight (WWW increments and decrements it with Interlocked)
		public static int PendingIO;
		// run by Init before anything else, so the other stand-ins can clear their static state
		public static event Action Resetting;

		// resets all engine state for a fresh game
		public static void Init(string resourcesRoot, string persistentDataPath, string dataPath, string resourcesOverlay = null)
		{
			Resetting?.Invoke();
			Engine.Reset();
			lock (s_Lock) s_Later.Clear();
			Resources.Reset();
			Time.Reset();
			Input.Reset();
			Application.s_PersistentDataPath = persistentDataPath ?? "";
			Application.s_DataPath = dataPath ?? "";
			Application.targetFrameRate = -1;
			if (!string.IsNullOrEmpty(persistentDataPath)) Directory.CreateDirectory(persistentDataPath);
			ResourcesRoot = resourcesRoot;
			ResourcesOverlay = resourcesOverlay;
			s_QuitRequested = false;
			PendingIO = 0;
		}

		// runs one frame: deferred callbacks, Start, Update, coroutines, LateUpdate, end-of-frame destruction
		public static void Frame(float deltaTime)
		{
			Time.NextFrame(deltaTime);
			Input.NextFrame();
			List<Action> due = new List<Action>();
			lock (s_Lock)
			{
				foreach (var l in s_Later) if (l.frame <= Time.s_FrameCount) due.Add(l.action);
				s_Later.RemoveAll(l => l.frame <= Time.s_FrameCount);
			}
			foreach (Action a in due)
			{
				try { a(); }
				catch (Exception e) { Engine.LogException(e); }
			}
			Engine.RunFrame();
		}

		// queues a callback for the start of a later frame (the next one by default); safe from any thread
		public static void Later(Action action, int frames = 1)
		{
			lock (s_Lock) s_Later.Add((Time.s_FrameCount + Math.Max(1, frames), action));
		}

		// input feed: takes effect at the start of the next frame
		public static void SetMousePosition(Vector3 position) { Input.s_MousePosFed = position; }
		public static void SetMouseButton(int button, bool down) { Input.s_MouseFed[button] = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) Input.s_KeysFed.Add(key); else Input.s_KeysFed.Remove(key); }

		// the live scene's root objects, in creation order
		public static List<GameObject> RootObjects()
		{
			var l = new List<GameObject>();
			foreach (GameObject go in Engine.s_Objects)
				if (!go.m_Destroyed && go.m_InScene && go.m_Transform.m_Parent == null) l.Add(go);
			return l;
		}

		// the path of an object from its root, names joined by '/'
		public static string PathOf(GameObject go) { return Engine.PathOf(go.transform); }

		// the message handler a component would get for a message of that name (null if none)
		public static System.Reflection.MethodInfo FindMessageHandler(Type type, string name, Type argType = null)
		{
			return Engine.FindMethod(type, name, argType != null, argType);
		}
	}
}
