// Stand-in of NGUI: UIPanel, UIRoot, UIAnchor and UIAtlas.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	public bool cullWhileDragging = true;
	public bool widgetsAreStatic = false;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

	/// <summary>Clip rectangle: centre x, y and size z, w; a zero size means no clipping.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>Size of the clip rectangle, or of the screen when the panel does not clip.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipRange.z > 0f && mClipRange.w > 0f) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
	public bool runOnlyOnce = true;
}

public class UIAtlas : MonoBehaviour
{
}
