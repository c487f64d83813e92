// Stand-in of the Unity engine: AudioClip and AudioSource (silent; a playing source advances with Time and ends at the clip's length).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }

		// a placeholder clip lasts one second
		internal AudioClip() { length = 1f; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public float panStereo;
		public bool playOnAwake = true;

		bool m_playing, m_paused;
		float m_start;		// Time.time at which the clip's position was 0
		float m_pausedAt;

		float Position { get { return m_paused ? m_pausedAt : (Time.time - m_start) * pitch; } }

		public bool isPlaying
		{
			get
			{
				if (m_playing && !m_paused && !loop && (clip == null || Position >= clip.length)) m_playing = false;
				return m_playing && !m_paused;
			}
		}

		public void Play()
		{
			m_playing = clip != null;
			m_paused = false;
			m_start = Time.time;
		}

		public void Stop() { m_playing = m_paused = false; }

		public void Pause()
		{
			if (!isPlaying) return;
			m_pausedAt = Position;
			m_paused = true;
		}

		public void UnPause()
		{
			if (!m_paused) return;
			m_paused = false;
			m_start = Time.time - m_pausedAt / (pitch != 0f ? pitch : 1f);
		}
	}
}
