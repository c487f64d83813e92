// Stand-in of the Unity engine: Animator, Animation and AnimationClip (no clips: they fire the animation
// events that the placeholder prefab names, one frame later).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	// an animation event of a placeholder prefab: when Param is set to Value (null: any value), Message is sent
	[Serializable]
	internal class AnimEvent
	{
		public string Param, Value, Message, Arg;

		internal static void Fire(Behaviour owner, List<AnimEvent> events, string param, string value)
		{
			foreach (AnimEvent e in events)
				if (string.Equals(e.Param, param, StringComparison.OrdinalIgnoreCase)
					&& (e.Value == null || value != null && string.Equals(e.Value, value, StringComparison.OrdinalIgnoreCase)))
					Send(owner, e);
		}

		static void Send(Behaviour owner, AnimEvent e)
		{
			PlayerHost.Later(() =>
			{
				if (owner == null || owner.m_GameObject == null) return;
				if (!owner.m_GameObject.IsLive || !owner.m_Enabled) { Send(owner, e); return; }   // plays once active again
				if (e.Arg == null) owner.m_GameObject.SendMessage(e.Message, SendMessageOptions.DontRequireReceiver);
				else owner.m_GameObject.SendMessage(e.Message, ParseArg(e.Arg), SendMessageOptions.DontRequireReceiver);
			});
		}

		static object ParseArg(string s)
		{
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
			return s.Trim('"');
		}
	}

	public struct AnimatorStateInfo
	{
		internal float m_NormalizedTime;
		public float normalizedTime => m_NormalizedTime;
	}

	public class Animator : Behaviour
	{
		internal List<AnimEvent> m_Events = new List<AnimEvent>();
		internal Dictionary<int, object> m_Params = new Dictionary<int, object>();
		static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
		internal float m_StateTime;

		public float speed { get; set; } = 1f;

		internal override void EngineEnable() { m_StateTime = 0f; AnimEvent.Fire(this, m_Events, "enable", null); }
		// as Unity 5 does, a disabled Animator starts again from its defaults
		internal override void EngineDisable() { m_Params.Clear(); }

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) { h ^= c; h *= 16777619; }
			lock (s_Names) s_Names[(int)h] = name;
			return (int)h;
		}
		static string NameOf(int hash) { lock (s_Names) return s_Names.TryGetValue(hash, out string n) ? n : hash.ToString(CultureInfo.InvariantCulture); }

		// a parameter set to the value it has starts no transition (triggers always do)
		void Set(int hash, object value, string text)
		{
			if (text != null && (m_Params.TryGetValue(hash, out object old) ? old.Equals(value) : value.Equals(Activator.CreateInstance(value.GetType())))) return;
			m_Params[hash] = value;
			m_StateTime = 0f;
			AnimEvent.Fire(this, m_Events, NameOf(hash), text);
		}
		public void SetInteger(int id, int value) { Set(id, value, value.ToString(CultureInfo.InvariantCulture)); }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Set(id, value, value ? "true" : "false"); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetTrigger(int id) { Set(id, true, null); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public bool GetBool(int id) { return m_Params.TryGetValue(id, out object v) && v is bool b && b; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		// time since the last change of state, in clip lengths of one second
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_NormalizedTime = m_StateTime }; }
		public void Update(float deltaTime) { m_StateTime += deltaTime * speed; }
		internal void Tick() { m_StateTime += Time.deltaTime * speed; }
	}

	public class AnimationClip : Object
	{
		public bool legacy { get; set; }
		public float length { get; set; } = 1f;
		// poses the object at that time of the clip; there are no curves here
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class Animation : Behaviour, System.Collections.IEnumerable
	{
		internal List<AnimEvent> m_Events = new List<AnimEvent>();
		internal List<AnimationClip> m_Clips = new List<AnimationClip>();
		internal List<string> m_ClipNames = new List<string>();
		internal string m_Playing;
		internal int m_PlayFrame;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public bool isPlaying => m_Playing != null && Time.frameCount <= m_PlayFrame;

		internal override void EngineEnable()
		{
			AnimEvent.Fire(this, m_Events, "enable", null);
			if (playAutomatically && clip != null) Play();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			int i = m_ClipNames.IndexOf(newName);
			if (i >= 0) { m_Clips[i] = clip; return; }
			m_Clips.Add(clip); m_ClipNames.Add(newName);
		}
		public void RemoveClip(AnimationClip clip)
		{
			for (int i = m_Clips.Count - 1; i >= 0; i--)
				if (m_Clips[i] == clip) { m_Clips.RemoveAt(i); m_ClipNames.RemoveAt(i); }
		}
		// the clips a placeholder prefab gives (`clips = [in, out]`), each under its own name
		internal AnimationClip[] clips
		{
			get { return m_Clips.ToArray(); }
			set { m_Clips = new List<AnimationClip>(value ?? new AnimationClip[0]); m_ClipNames = m_Clips.ConvertAll(c => c?.name); }
		}
		// by the name it was added under, else by the clip's own name (the clips of a placeholder prefab)
		public AnimationClip GetClip(string name)
		{
			int i = m_ClipNames.IndexOf(name);
			if (i >= 0) return m_Clips[i];
			if (clip != null && clip.name == name) return clip;
			return m_Clips.Find(c => c != null && c.name == name);
		}

		// plays for one frame, then fires the clip's events
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			if (m_GameObject == null || !m_GameObject.IsLive) return false;
			m_Playing = animation;
			m_PlayFrame = Time.frameCount + 1;
			AnimEvent.Fire(this, m_Events, "play " + animation, null);
			return true;
		}
		public bool IsPlaying(string name) { return isPlaying && m_Playing == name; }
		public void Stop() { m_Playing = null; }
		public System.Collections.IEnumerator GetEnumerator() { return m_Clips.GetEnumerator(); }
	}
}
