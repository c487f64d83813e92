// Stand-in of the iTween plug-in: MoveTo, ScaleTo, RotateTo and Stop, run by a component on the target.
using System.Collections;
using UnityEngine;

/// <summary>
/// Each call adds a component that replaces earlier tweens of the same kind on the target. After
/// its delay it reads its start values, eases to the target over time, then removes itself and
/// sends oncomplete.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutCubic, easeInBack, easeOutExpo }

	enum Kind { Move, Scale, Rotate }

	Kind m_kind;
	Hashtable m_args;
	bool m_is_local;
	float m_time = 1f, m_delay, m_elapsed;
	EaseType m_ease = EaseType.easeOutExpo;
	bool m_running;
	Vector3 m_from, m_to;
	Vector3[] m_path;

	/// <summary>Makes the argument table from name, value pairs.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>Moves to "position" (or along "path"), in world space unless "islocal".</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, Hash("scale", scale, "time", time), Kind.Scale); }

	/// <summary>Turns to the Euler angles "rotation" the shortest way round.</summary>
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }

	/// <summary>Stops every tween on the object where it stands, without its oncomplete.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Kill();
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.m_kind == kind) old.Kill();
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_kind = kind;
		tween.m_args = args;
		if (args.Contains("islocal")) tween.m_is_local = (bool)args["islocal"];
		if (args.Contains("time")) tween.m_time = System.Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tween.m_delay = System.Convert.ToSingle(args["delay"]);
		// Only islocal, time, delay and easetype are read, and easetype must be an EaseType value.
		// iTween also takes easetype as a name string and reads speed, looptype, onstart and
		// onupdate, which this stub ignores.
		if (args.Contains("easetype")) tween.m_ease = (EaseType)args["easetype"];
	}

	void Kill()
	{
		enabled = false;
		Destroy(this);
	}

	/// <summary>Reads the start values once the delay is over.</summary>
	void Begin()
	{
		m_running = true;
		Transform t = transform;
		switch (m_kind)
		{
			case Kind.Move:
				m_from = m_is_local ? t.localPosition : t.position;
				Vector3[] path = m_args["path"] as Vector3[];
				if (path != null)
				{
					bool from_here = !m_args.Contains("movetopath") || (bool)m_args["movetopath"];
					m_path = new Vector3[path.Length + (from_here ? 1 : 0)];
					if (from_here) m_path[0] = m_from;
					path.CopyTo(m_path, from_here ? 1 : 0);
				}
				else m_to = (Vector3)m_args["position"];
				break;
			case Kind.Scale:
				m_from = t.localScale;
				// Here scale, position and rotation must be a Vector3, whereas iTween also takes a
				// Transform for them.
				m_to = (Vector3)m_args["scale"];
				break;
			case Kind.Rotate:
				m_from = (m_is_local ? t.localRotation : t.rotation).eulerAngles;
				Vector3 to = (Vector3)m_args["rotation"];
				m_to = new Vector3(Nearest(m_from.x, to.x), Nearest(m_from.y, to.y), Nearest(m_from.z, to.z));
				break;
		}
	}

	/// <summary>The angle equal to _to that lies within half a turn of _from.</summary>
	static float Nearest(float _from, float _to)
	{
		return _from + ((_to - _from) % 360f + 540f) % 360f - 180f;
	}

	protected void Update()
	{
		if (m_args == null) { Kill(); return; }
		if (m_delay > 0f)
		{
			m_delay -= Time.deltaTime;
			return;
		}
		if (!m_running) Begin();
		else m_elapsed += Time.deltaTime;

		float p = m_time > 0f ? System.MathF.Min(m_elapsed / m_time, 1f) : 1f;
		Apply(Ease(p));
		if (p < 1f) return;

		Kill();
		if (m_args.Contains("oncomplete"))
		{
			GameObject receiver = m_args["oncompletetarget"] as GameObject;
			if (receiver == null) receiver = gameObject;
			receiver.SendMessage((string)m_args["oncomplete"], m_args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	void Apply(float e)
	{
		Transform t = transform;
		Vector3 v = m_path != null ? OnPath(e) : m_from + (m_to - m_from) * e;
		switch (m_kind)
		{
			case Kind.Move:
				if (m_is_local) t.localPosition = v; else t.position = v;
				break;
			case Kind.Scale:
				t.localScale = v;
				break;
			case Kind.Rotate:
				if (m_is_local) t.localRotation = Quaternion.Euler(v); else t.rotation = Quaternion.Euler(v);
				break;
		}
	}

	/// <summary>Point of a Catmull-Rom curve through the path points.</summary>
	Vector3 OnPath(float e)
	{
		int last = m_path.Length - 1;
		if (last < 1) return m_path[0];
		float f = e * last;
		int i = System.Math.Min((int)f, last - 1);
		float u = f - i;
		Vector3 p0 = m_path[System.Math.Max(i - 1, 0)], p1 = m_path[i], p2 = m_path[i + 1], p3 = m_path[System.Math.Min(i + 2, last)];
		return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}

	float Ease(float p)
	{
		switch (m_ease)
		{
			case EaseType.easeOutCubic: p -= 1f; return p * p * p + 1f;
			case EaseType.easeInBack: return p * p * (2.70158f * p - 1.70158f);
			case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - System.MathF.Pow(2f, -10f * p);
			default: return p;
		}
	}
}
