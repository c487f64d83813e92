// Stand-in of the Unity engine: Time, Input, Touch, Screen, Application, Debug and their enums.
using System;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, Japanese = 22 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { Escape = 27 }

	public static class Time
	{
		internal static float s_Time, s_DeltaTime;
		internal static int s_FrameCount;
		public static float deltaTime => s_DeltaTime * timeScale;
		public static float unscaledDeltaTime => s_DeltaTime;
		public static float time { get { return s_Time; } }
		public static int frameCount => s_FrameCount;
		public static float timeScale { get; set; } = 1f;
		internal static void Reset() { s_Time = s_DeltaTime = 0; s_FrameCount = 0; timeScale = 1f; }
		internal static void NextFrame(float dt)
		{
			s_FrameCount++;
			s_DeltaTime = dt;
			s_Time += dt * timeScale;
		}
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// state fed by PlayerHost: held now / held in the previous frame
		internal static readonly bool[] s_Mouse = new bool[3], s_MousePrev = new bool[3], s_MouseFed = new bool[3];
		internal static Vector3 s_MousePos, s_MousePosFed, s_MousePosPrev;
		internal static readonly System.Collections.Generic.HashSet<KeyCode> s_Keys = new(), s_KeysPrev = new(), s_KeysFed = new();
		public static Vector3 mousePosition => s_MousePos;
		public static bool GetMouseButton(int button) => s_Mouse[button];
		public static bool GetMouseButtonDown(int button) => s_Mouse[button] && !s_MousePrev[button];
		public static bool GetMouseButtonUp(int button) => !s_Mouse[button] && s_MousePrev[button];
		public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_KeysPrev.Contains(key);
		public static bool multiTouchEnabled { get; set; } = true;
		// the mouse stands for the one finger of a touch screen
		public static int touchCount => s_Mouse[0] || s_MousePrev[0] ? 1 : 0;
		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			TouchPhase phase = GetMouseButtonDown(0) ? TouchPhase.Began : GetMouseButtonUp(0) ? TouchPhase.Ended
				: s_MousePos != s_MousePosPrev ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { position = s_MousePos, phase = phase };
		}

		// called by PlayerHost at the start of every frame
		internal static void NextFrame()
		{
			for (int i = 0; i < 3; i++) { s_MousePrev[i] = s_Mouse[i]; s_Mouse[i] = s_MouseFed[i]; }
			s_MousePosPrev = s_MousePos; s_MousePos = s_MousePosFed;
			s_KeysPrev.Clear(); s_KeysPrev.UnionWith(s_Keys); s_Keys.Clear(); s_Keys.UnionWith(s_KeysFed);
		}
		internal static void Reset()
		{
			Array.Clear(s_Mouse); Array.Clear(s_MousePrev); Array.Clear(s_MouseFed);
			s_MousePos = s_MousePosFed = s_MousePosPrev = Vector3.zero;
			s_Keys.Clear(); s_KeysPrev.Clear(); s_KeysFed.Clear();
			multiTouchEnabled = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 640 by 1136 here, whereas Unity reports the real window or
		/// display size.
		/// </summary>
		public static int width => 640;
		public static int height => 1136;
	}

	public static class Application
	{
		internal static string s_PersistentDataPath = "", s_DataPath = "";
		public static string persistentDataPath => s_PersistentDataPath;
		public static string dataPath => s_DataPath;
		/// <summary>
		/// Language and platform are fixed to English and Android here, whatever the host, unlike
		/// Unity, which reports the real ones.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// The URL is only written to PlayerHost.Out here, while Unity hands it to the system to
		/// open.
		/// </summary>
		public static void OpenURL(string url) { PlayerHost.Out.WriteLine("OpenURL: " + url); }
		public static void Quit() { PlayerHost.s_QuitRequested = true; }
	}

	public static class Debug
	{
		public static bool isDebugBuild => false;
		public static void Log(object message) { PlayerHost.Out.WriteLine(message); }
		public static void LogWarning(object message) { PlayerHost.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { PlayerHost.Out.WriteLine("Error: " + message); }
		public static void LogException(Exception e)
		{
			PlayerHost.Out.WriteLine("Exception: " + e);
		}
		/// <summary>
		/// This does nothing here, while Unity pauses the editor.
		/// </summary>
		public static void Break() { }
	}
}
