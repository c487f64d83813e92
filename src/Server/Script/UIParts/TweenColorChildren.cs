using UnityEngine;

/// <summary>
/// 子供も含めてUIの色を操作するTweener
/// </summary>
public class TweenColorChildren : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget[] mWidget;

	/// <summary>
	/// Caching is always preferable for performance.
	/// </summary>

	public UIWidget[] cachedWidget { get { if (mWidget == null) { mWidget = GetComponentsInChildren<UIWidget>(); } return mWidget; } }

	/// <summary>
	/// UIWidget's color.
	/// </summary>

	public Color value
	{
		get
		{
			UIWidget[] w = cachedWidget;
			return w != null && w.Length > 0 ? w[0].color : Color.white;
		}
		set
		{
			UIWidget[] w = cachedWidget;
			if (w != null)
			{
				foreach(UIWidget widget in w)
				{
					widget.color = value;
				}
			}
		}
	}

	/// <summary>
	/// Tween's current value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) {
		value = new Color(
			Mathf.Lerp(from.r, to.r, factor),
			Mathf.Lerp(from.g, to.g, factor),
			Mathf.Lerp(from.b, to.b, factor),
			Mathf.Lerp(from.a, to.a, factor));
	}

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenColorChildren Begin (GameObject go, float duration, Color color)
	{
		TweenColorChildren comp = UITweener.Begin<TweenColorChildren>(go, duration);
		comp.mWidget = null;
		comp.from = comp.value;
		comp.to = color;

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
