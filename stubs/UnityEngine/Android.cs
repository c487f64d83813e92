// Stand-in of the Unity engine: AndroidJavaObject, AndroidJavaClass and AndroidJavaException (a Java side with no pending intent data).
using System;

namespace UnityEngine
{
	public class AndroidJavaException : Exception { }

	public class AndroidJavaObject : IDisposable
	{
		readonly string m_class;

		public AndroidJavaObject(string _className) { m_class = _className; }

		// the activity answers its intent; the intent has no data (no URL scheme launched the app); anything else answers default
		public T Call<T>(string _method, params object[] _args)
		{
			if (_method == "getIntent" && m_class == "android.app.Activity") return (T)(object)new AndroidJavaObject("android.content.Intent");
			return default(T);
		}

		public T GetStatic<T>(string _field)
		{
			if (_field == "currentActivity" && m_class == "com.unity3d.player.UnityPlayer") return (T)(object)new AndroidJavaObject("android.app.Activity");
			return default(T);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className) : base(_className) { }
	}
}
