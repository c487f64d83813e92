// Stand-in of NGUI: UITweener, the base of the tweens.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enabled tween moves its progress in Update by elapsed time over duration, in the current
/// direction, after a delay counted from its first update. Loop wraps the progress, and PingPong
/// turns it back. Once clamps it, applies the end value, disables the tween and runs onFinished.
/// Sample shapes the progress by method and hands it to the concrete tween's OnUpdate. Unlike NGUI
/// there is no animation curve, so the eased value goes to OnUpdate as it is.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[System.NonSerialized] float mFactor = 0f;
	[System.NonSerialized] float mDirection = 1f;
	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] float mDelayLeft = 0f;

	/// <summary>Progress of the tween, 0 at 'from' and 1 at 'to'.</summary>
	public float tweenFactor { get { return mFactor; } set { mFactor = Clamp01(value); } }

	protected void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			return;
		}

		mFactor = duration > 0f ? mFactor + mDirection * dt / duration : (mDirection > 0f ? 2f : -1f);

		if (style == Style.Loop)
		{
			mFactor -= System.MathF.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = Clamp01(2f - mFactor); mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = Clamp01(-mFactor); mDirection = -mDirection; }
		}
		else if (mFactor > 1f || mFactor < 0f)
		{
			mFactor = Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
			return;
		}
		Sample(mFactor, false);
	}

	/// <summary>Applies the value at the given progress, shaped by the method.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float t = Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: t = 1f - System.MathF.Cos(t * System.MathF.PI * 0.5f); break;
			case Method.EaseOut: t = System.MathF.Sin(t * System.MathF.PI * 0.5f); break;
			case Method.EaseInOut: t = t * t * (3f - 2f * t); break;
			case Method.BounceIn: t = 1f - Bounce(1f - t); break;
			case Method.BounceOut: t = Bounce(t); break;
		}
		OnUpdate(t, isFinished);
	}

	/// <summary>Ease that lands at 1 in bounces of falling height.</summary>
	static float Bounce(float t)
	{
		const float k = 7.5625f, d = 2.75f;
		if (t < 1f / d) return k * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
		t -= 2.625f / d;
		return k * t * t + 0.984375f;
	}

	static float Clamp01(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	/// <summary>Goes back to the start of the current direction (and its delay).</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void SetOnFinished(EventDelegate.Callback del) { SetOnFinished(new EventDelegate(del)); }

	public void SetOnFinished(EventDelegate del) { onFinished = new List<EventDelegate> { del }; }

	public void AddOnFinished(EventDelegate.Callback del) { AddOnFinished(new EventDelegate(del)); }

	public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }

	public virtual void SetStartToCurrentValue() { }

	public virtual void SetEndToCurrentValue() { }

	/// <summary>Gets or adds the tween on the object and restarts it forward, Once, with no callbacks.</summary>
	public static T Begin<T>(GameObject go, float duration, float delay = 0f) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.delay = delay;
		comp.style = Style.Once;
		comp.onFinished = new List<EventDelegate>();
		comp.enabled = true;
		return comp;
	}

	/// <summary>Ends a tween begun with no duration at once, at its end value.</summary>
	protected static T Finish<T>(T comp) where T : UITweener
	{
		if (comp.duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
