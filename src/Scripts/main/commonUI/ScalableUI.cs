//**************************************************
//
//  スケールするUI
//
//**************************************************
using UnityEngine;

public class ScalableUI : MonoBehaviour
{
	/********************************************//**
	* @name         公開定数
	************************************************/
	#region PublicDefine

	public enum Mode
	{
		FOLLOW,	//!< 追従
		SWITCH,	//!< スイッチ
	}

	#endregion PublicDefine

	/********************************************//**
	* @name         プライベートデータメンバ
	************************************************/
	#region PrivateDataMemebr

	/********************************************//**
	* @name         SerializedField
	************************************************/
	#region SerializedField
	[SerializeField]
	private UIRoot m_UIRoot;	//!< UIルート
	[SerializeField]
	private UIPanel m_ScrollPanel;	//!< スクロールパネル
	[SerializeField]
	private Mode m_mode;		//!< モード
	[SerializeField]
	private int m_ManualHeight = 720;	//!< こいつはモードが「SWITCH」の場合のみ有効
	[SerializeField]
	private Vector2 m_PanelRangeOffset = Vector2.zero;	//!< 縮小率を掛けて補正する際のひかりしろ
	#endregion SerializeField

	/********************************************//**
	* @name         Field
	************************************************/
	#region Field
	private Vector3 m_scale = Vector3.one;	//!< スケール
	/// <summary>
	/// Starts at zero, so the first LateUpdate always runs for any non-zero screen size.
	/// </summary>
	private IntVector2 m_cur_screen_size = IntVector2.zero;	//!< スクリーンのサイズ情報
	private Vector2 m_scroll_view_size = Vector2.zero;		//!< スクロールビューのサイズ情報
	#endregion Field
	#endregion PrivateDataMember

	/********************************************//**
	* @name         プロパティ
	************************************************/
	#region Property
	public Vector3 Scale
	{
		get
		{
			return m_scale;
		}
	}

	private bool IsUIRoot
	{
		get
		{
			return this.m_UIRoot != null;
		}
	}
	#endregion Property

	/********************************************//**
	* @name         プライベートメソッド
	************************************************/
	#region PrivateMethod

	/// <summary>
	/// 起動時処理
	/// 依存関係の矯正
	/// </summary>
	private void Awake()
	{
		// Taken in Awake, before any rescaling, so later clip sizes are worked out from the
		// unscaled view size.
		if(this.m_ScrollPanel != null)
		{
			// こいつの更新のタイミングは、親となるSecnarioManagerがOnEnableの処理の中なので
			// Awakeで取らないと、大きさの変更幅が極大倍になっちゃう。。。
			// 致し方ないとはいえ、こりゃ酷い。
			this.m_scroll_view_size = this.m_ScrollPanel.GetViewSize();
		}
	}

	/// <summary>
	/// 起動時処理
	/// </summary>
	private void Start()
	{
		// UIのアンカーを最大、最小指定で鵜田院流する。
		UIAnchor[] anchors = this.GetComponentsInChildren<UIAnchor>();

		foreach(UIAnchor anchor in anchors)
		{
			if(anchor == null)
			{
				continue;
			}

			// With runOnlyOnce off, the child anchors keep repositioning, so they follow each
			// later change of scale or root height.
			anchor.runOnlyOnce = false;
		}
	}

	/// <summary>
	/// 後更新
	/// </summary>
	private void LateUpdate()
	{
		// Work is done only when the screen size changes, for example on rotation or resize.
		if((this.m_cur_screen_size.x == Screen.width) && (this.m_cur_screen_size.y == Screen.height))
		{
			return;
		}

		// 画面サイズを更新
		this.m_cur_screen_size.x = Screen.width;
		this.m_cur_screen_size.y = Screen.height;

		switch(this.m_mode)
		{
		case Mode.FOLLOW:	// 追従
			this.UpdateFollow();
			break;
		
		case Mode.SWITCH:	// スイッチ
			this.UpdateSwitch();
			break;
		}

		// UIRootに依存するため、そっちを優先
		this.UpdateScrollPanel();
	}

	/// <summary>
	/// 追従更新
	/// </summary>
	private void UpdateFollow()
	{
		// With a UIRoot, NGUI does the scaling: the root height becomes NGUI_SCREEN_HEIGHT divided
		// by UIUtility.ScreenAspect. Without one, the transform is scaled by the ratio of
		// ScreenAspect to NGUI_SCREEN_ASPECT; if that ratio is 1.25, every axis scales by 1.25.
		if(this.IsUIRoot)
		{
			// 追従するだけなので、NGUIに任せる
			this.m_UIRoot.manualHeight = (int)(UIUtility.NGUI_SCREEN_HEIGHT / UIUtility.ScreenAspect);
		}
		else
		{
			// 比率を求める
			float mul = UIUtility.ScreenAspect / UIUtility.NGUI_SCREEN_ASPECT;
			this.m_scale.x = mul;
			this.m_scale.y = mul;
			this.m_scale.z = mul;

			// スケール変更
			this.transform.localScale = this.m_scale;
		}
	}

	/// <summary>
	/// スイッチ更新
	/// </summary>
	private void UpdateSwitch()
	{
		if(this.IsUIRoot)
		{
			// マニュアルを一番大きい数値に制御する
			int manual_height = this.m_ManualHeight;

			// 切り替え制御
			if(UIUtility.IsLandscape)
			{
				// Landscape uses the same height formula as FOLLOW; any other orientation keeps
				// m_ManualHeight.
				manual_height = (int)(UIUtility.NGUI_SCREEN_HEIGHT / UIUtility.ScreenAspect);
			}

			// 比率を求める
			this.m_UIRoot.manualHeight = manual_height;
		}
		else
		{
			// スケール
			float mul = 1.0f;

			// 切り替え制御(縦長でスケーリングすると、上下が足りなくなる)
			if(UIUtility.IsLandscape)
			{
				// Without a UIRoot, landscape scales evenly by ScreenAspect and other orientations
				// stay at 1.
				mul = UIUtility.ScreenAspect;
			}

			// 比率を求める
			this.m_scale.x = mul;
			this.m_scale.y = mul;
			this.m_scale.z = mul;

			// スケール変更
			this.transform.localScale = this.m_scale;
		}
	}

	/// <summary>
	/// スクロールパネルを更新
	/// </summary>
	private void UpdateScrollPanel()
	{
		if(this.m_ScrollPanel == null)
		{
			return;
		}

		// こいつはベースリージョンをちょろっといじる奴だ。
		Vector4 clip_region = this.m_ScrollPanel.baseClipRegion;

		// ベースリージョン
		clip_region.z = this.m_scroll_view_size.x + this.m_PanelRangeOffset.x;

		// 上記変更に合わせて、尽くされる画面歴を調整
		float height = this.m_scroll_view_size.y / this.transform.localScale.y;

		// Example: view height 600 and scale y 1.5 give a height of 400; with an offset of 20 the
		// clip height is 420, and the centre y below is 200, since the offset is not counted in
		// it.
		clip_region.w = height + this.m_PanelRangeOffset.y;

		// 縦はいつでも0からなので
		clip_region.y = height / 2.0f;

		// ベースリージョンをアプリ
		this.m_ScrollPanel.baseClipRegion = clip_region;
	}
	#endregion PrivateMethod
}
