/*
 * Sizes the required BoxCollider2D once in Start so it covers the screen in NGUI units, plus
 * m_Offset. Later screen changes do not resize it.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class ScreenCollider2D : MonoBehaviour
{
	/********************************************//**
	* @name         データメンバ
	************************************************/
	#region DataMember
	/********************************************//**
	* @name         SerializedField
	************************************************/
	#region SerializeField
	[SerializeField]
	private Vector2 m_Offset = new Vector2(10, 10);	//!< ボックスコライダーのオフセット
	#endregion SerializeField
	#endregion DataMember

	/********************************************//**
	* @name         プライベートメソッド
	************************************************/
	#region PrivateMethod
	private void Start()
	{
		this.UpdateSize();
	}

	private void UpdateSize()
	{
		BoxCollider2D box = this.GetComponent<BoxCollider2D>();

		Vector2 size = Vector2.zero;
		// Width follows the aspect ratio; height stays at the NGUI height. Example: if
		// ScreenAspect is 1.2 times NGUI_SCREEN_ASPECT and the offset is 10, the width is 1.2
		// times NGUI_SCREEN_WIDTH plus 10.
		size.x = UIUtility.NGUI_SCREEN_WIDTH  * (UIUtility.ScreenAspect / UIUtility.NGUI_SCREEN_ASPECT)  + m_Offset.x;
		size.y = UIUtility.NGUI_SCREEN_HEIGHT + m_Offset.y;

		box.size = size;
	}
	#endregion PrivateMethod
}
