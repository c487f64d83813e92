// Stand-in of NGUI: UIWidget and the sprite widgets UIBasicSprite, UISprite, UITexture.
using UnityEngine;

/// <summary>
/// Holds size, colour, depth and pivot as plain fields and finds the panel up the hierarchy.
/// MarkAsChanged does nothing here, where NGUI flags the widget for its panel to rebuild, so
/// nothing is drawn.
/// </summary>
public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Material mMat;

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	[System.NonSerialized] UIPanel mPanel;

	/// <summary>The panel drawing this widget: the nearest UIPanel up the hierarchy.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				for (Transform t = transform; t != null && mPanel == null; t = t.parent) mPanel = t.GetComponent<UIPanel>();
			}
			return mPanel;
		}
		set { mPanel = value; }
	}

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	/// <summary>
	/// Values are stored as given. Unlike NGUI, width and height are not held to a minimum or to
	/// keepAspectRatio, and setting pivot does not move the transform.
	/// </summary>
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>Fraction of the size that lies left of / below the pivot point.</summary>
	internal Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	public virtual void MarkAsChanged() { }

	/// <summary>Snaps the widget onto whole pixels at scale 1.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(System.MathF.Round(pos.x), System.MathF.Round(pos.y), System.MathF.Round(pos.z));
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(scale.x < 0f ? -1f : 1f, scale.y < 0f ? -1f : 1f, 1f);
	}
}

public abstract class UIBasicSprite : UIWidget
{
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	/// <summary>Also takes the size of the texture.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture != null)
		{
			mWidth = mTexture.width;
			mHeight = mTexture.height;
		}
	}
}
