// Stand-in of NGUI: UILabel with its font type UIFont and NGUIText.Alignment.
using UnityEngine;

/// <summary>
/// Keeps the label settings as plain fields, and a setter that changes a value calls MarkAsChanged,
/// which does nothing in this stub. Unlike NGUI, no text is laid out, measured or drawn. Settings
/// such as overflowMethod, effectStyle, maxLineCount or keepCrispWhenShrunk are only stored, and
/// UIFont holds no glyphs.
/// </summary>
public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	public enum Crispness { Never, OnDesktop, Always }

	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;
	[SerializeField] int mFontSize = 16;
	[SerializeField] FontStyle mFontStyle = FontStyle.Normal;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;
	[SerializeField] bool mApplyGradient = false;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] int mMaxLineCount = 0;

	public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;

	/// <summary>The text shown; null is kept as "".</summary>
	public string text
	{
		get { return mText; }
		set { Change(ref mText, value ?? ""); }
	}

	public UIFont bitmapFont { get { return mFont; } set { if (mFont != value) { mFont = value; MarkAsChanged(); } } }
	public int fontSize { get { return mFontSize; } set { Change(ref mFontSize, value); } }
	public FontStyle fontStyle { get { return mFontStyle; } set { Change(ref mFontStyle, value); } }
	public NGUIText.Alignment alignment { get { return mAlignment; } set { Change(ref mAlignment, value); } }
	public Overflow overflowMethod { get { return mOverflow; } set { Change(ref mOverflow, value); } }
	public Effect effectStyle { get { return mEffectStyle; } set { Change(ref mEffectStyle, value); } }
	public Color effectColor { get { return mEffectColor; } set { Change(ref mEffectColor, value); } }
	public Vector2 effectDistance { get { return mEffectDistance; } set { Change(ref mEffectDistance, value); } }
	public bool applyGradient { get { return mApplyGradient; } set { Change(ref mApplyGradient, value); } }
	public Color gradientTop { get { return mGradientTop; } set { Change(ref mGradientTop, value); } }
	public Color gradientBottom { get { return mGradientBottom; } set { Change(ref mGradientBottom, value); } }
	public int spacingX { get { return mSpacingX; } set { Change(ref mSpacingX, value); } }
	public int spacingY { get { return mSpacingY; } set { Change(ref mSpacingY, value); } }
	public int maxLineCount { get { return mMaxLineCount; } set { Change(ref mMaxLineCount, value); } }

	/// <summary>Stores a changed setting and reports the change through MarkAsChanged.</summary>
	void Change<T>(ref T _field, T _value)
	{
		if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(_field, _value)) return;
		_field = _value;
		MarkAsChanged();
	}
}

public class UIFont : MonoBehaviour
{
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}
