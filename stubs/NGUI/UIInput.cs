// Stand-in of NGUI: UIInput, UIDragScrollView and UICamera.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	[SerializeField] string mValue = "";

	/// <summary>The typed text; null is kept as "".</summary>
	public string value { get { return mValue; } set { mValue = value ?? ""; } }
}

/// <summary>Takes the drag events that DraggableContent forwards; there is no scroll view behind it here.</summary>
public class UIDragScrollView : MonoBehaviour
{
	void OnPress(bool _pressed) { }
	void OnDrag(Vector2 _delta) { }
	void OnScroll(float _delta) { }
}

public class UICamera : MonoBehaviour
{
	static UICamera mHandler;

	/// <summary>Pixels a touch must move before it counts as a drag.</summary>
	public float touchDragThreshold = 40f;

	/// <summary>The camera that handles the events; made on first use if the scene has none.</summary>
	public static UICamera eventHandler
	{
		get
		{
			if (mHandler == null) mHandler = new GameObject("UICamera").AddComponent<UICamera>();
			return mHandler;
		}
	}

	protected void Awake()
	{
		if (mHandler == null) mHandler = this;
	}
}
