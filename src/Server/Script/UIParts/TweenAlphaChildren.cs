using UnityEngine;

/// <summary>
/// 子供も含めてUIのアルファを操作するTweener
/// </summary>
public class TweenAlphaChildren : UITweener
{
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

	/// <summary>
	/// Filled once, on first use, from this object and its active children. Components added later
	/// are not seen until mRect is reset to null.
	/// </summary>
	UIRect[] mRect;
	
	/// <summary>
	/// Caching is always preferable for performance.
	/// </summary>
	
	public UIRect[] cachedRect { get { if (mRect == null) { mRect = GetComponentsInChildren<UIRect>(); if(mRect == null) { mRect = GetComponentsInChildren<UIRect>();} } return mRect; } }
	

	[System.Obsolete("Use 'value' instead")]
	public float alpha { get { return this.value; } set { this.value = value; } }
	
	/// <summary>
	/// UIRect's alpha value.
	/// </summary>
	
	public float value
	{
		get
		{
			UIRect[] rc = cachedRect;
			// The first rect's alpha stands for the whole group; the result is 0 when there are
			// none.
			return rc != null && rc.Length > 0 ? cachedRect[0].alpha : 0f;
		}
		set
		{
			UIRect[] rc = cachedRect;
			if (rc != null)
			{
				foreach(UIRect r in rc)
				{
					r.alpha = value;
				}
			}
		}
	}
	
	/// <summary>
	/// Tween's current value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) { 
		// From 1 to 0 at factor 0.25 gives alpha 0.75 on every rect.
		value = Mathf.Lerp(from, to, factor); 
	}
	
	/// <summary>
	/// Start the tweening operation.
	/// </summary>
	
	static public TweenAlphaChildren Begin (GameObject go, float duration, float alpha)
	{
		TweenAlphaChildren comp = UITweener.Begin<TweenAlphaChildren>(go, duration);
		// Re-collects the rects before reading the start alpha, since the hierarchy may have
		// changed since the last tween.
		comp.mRect = null;
		comp.from = comp.value;
		comp.to = alpha;
		
		// A zero or negative duration applies the target alpha at once and stops the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
	
	/// <summary>
	/// Set the 'from' value to the current value.
	/// </summary>

	public override void SetStartToCurrentValue () { from = value; }

	/// <summary>
	/// Set the 'to' value to the current value.
	/// </summary>

	public override void SetEndToCurrentValue () { to = value; }
}
