//**************************************************
//
//  ウィジェットを画面いっぱいに伸ばし切る
//
//**************************************************
using UnityEngine;

public class UIScreenFit : CustomMonoBehaviour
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
	private UIWidget m_Widget;	//!< ウィジット
	[SerializeField]
	private BoxCollider2D m_Collider;	//!< コリジョン
	[SerializeField]
	private bool m_IsFitWidth = true;	//!< 横の伸ばし切り設定
	[SerializeField]
	private bool m_IsFitHeight = true;	//!< 縦の伸ばし切り設定
	[SerializeField]
	private IntVector2 m_OffsetScale = IntVector2.zero;	//!< オフセットスケール
	#endregion SerializeField

	#endregion DataMember

	/********************************************//**
	* @name         プライベートメソッド
	************************************************/
	#region PrivateMethod
	void Start(){
		if(this.m_IsFitWidth)
		{
      // Ratio of the screen aspect to the NGUI base aspect; 1 means the screen matches the base
      // layout.
      float aspect = UIUtility.ScreenAspect / UIUtility.NGUI_SCREEN_ASPECT;//アス比

			// いつでも、画面の横が指定されたサイズになればいいので
			int fit_width = (int)(UIUtility.NGUI_SCREEN_WIDTH * aspect);
			fit_width += m_OffsetScale.x;

			if(this.m_Widget != null)
			{
				// The widget receives m_OffsetScale.x on top of fit_width, which already includes
				// it once.
				this.m_Widget.width = fit_width + m_OffsetScale.x;

        if(this.m_Widget.width >= fit_width){
          // スケール調整にしないと少々おかしくなる(小さいほうに判定が偏る)
          Vector3 tmpScale = this.m_Widget.transform.localScale;
          // When the widget is at least fit_width wide, its x scale becomes fit_width divided by
          // its width. Example: base 1290 and offset 10 give fit_width 1300 and widget width 1310,
          // so the x scale is about 0.992. A negative offset leaves the widget narrower, and the
          // scale is not changed.
          tmpScale.x = (int)(float)(fit_width) / (float)this.m_Widget.width;//intに切り落とす事で考える事を減らす
          this.m_Widget.transform.localScale = tmpScale;
        }
			}

			if(this.m_Collider != null)
			{
				Vector2 size = this.m_Collider.size;
				// The collider takes fit_width, so touches cover the fitted width whatever the
				// widget's scale.
				size.x = fit_width;

				this.m_Collider.size = size;
			}
		}

		if(this.m_IsFitHeight)
		{
			// いつでも、画面の縦が指定されたサイズになればいいので
			int fit_height = UIUtility.NGUI_SCREEN_HEIGHT + m_OffsetScale.y;
			
			if(this.m_Widget != null)
			{
				// Height does not use the aspect ratio: the widget and the collider both get
				// NGUI_SCREEN_HEIGHT plus m_OffsetScale.y.
				this.m_Widget.height = fit_height;
			}

			if(this.m_Collider != null)
			{
				Vector2 size = this.m_Collider.size;
				size.y = fit_height;
				
				this.m_Collider.size = size;
			}
		}
	}

	#endregion PrivateMethod
}
