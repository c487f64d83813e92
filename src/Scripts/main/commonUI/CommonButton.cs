//**************************************************
//
//  共通ボタンクラス
//
//**************************************************
using System;
using UnityEngine;

/// <summary>
/// Each handler first checks that the button may accept input, then builds the matching Arg object,
/// reads the mouse button and position from InputManager, and passes it to CallBack, which sends it
/// to Receiver by method name. Touch permission comes from two places that must both agree: the
/// m_touch_state bits (kept by UpdateUIState and IsTouchable) and the outside checks in
/// IsPermitedOutside (menu layer, current menu, fade and forced ignore). A flick is not an NGUI
/// event: OnPress raises it on release, using the drag vector that OnDrag stored and the frame
/// count that Update keeps.
/// </summary>
public class CommonButton : MonoBehaviour
{
	/********************************************//**
	* @name         定数
	************************************************/
	#region Define
	#region Define：Param
	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// Settings edited in the Inspector. The five string fields are method names that CallBack
		/// sends to Receiver through SendMessage; an empty name skips that event, and a null
		/// Receiver skips every event.
		/// </summary>
		public UIStateController.UIType UIType; //!< UIタイプ
		public GameObject Receiver;				//!< 送信先
		public string OnHover = "OnHoverButton";//!< ホバー
		public string OnPress = "OnPressButton";//!< 押し
		public string OnClick = "OnClickButton";//!< クリック
		public string OnDrag = "OnDragButton";	//!< ドラッグ
		public string OnFlick = "OnFlickButton";//!< フリック
		/// <summary>
		/// Compared in OnPress with the length of the last drag vector after OnDrag has converted
		/// it, so it is in NGUI screen units, not pixels.
		/// </summary>
		public float FlickThreshould = 50;		//!< フリック距離の閾値
		/// <summary>
		/// Sound ID passed to SoundManager.PlaySE after each accepted click; 0 turns the click
		/// sound off.
		/// </summary>
		public int ClickSE = 101;	//!< SE
	}
	#endregion Define：Param

	/********************************************//**
	* @name         フラグ(フラグフラグ)
	************************************************/
	#region Flag
	[System.Flags]
	private enum TouchState
	{
		/// <summary>
		/// Bit flags. Input is allowed only when m_touch_state equals ENABLE exactly, meaning both
		/// UI_STATE and USER_SET are set. NONE is a separate bit that this class never sets.
		/// </summary>
		NONE		= 1 << 0,	//!< 無し
		UI_STATE	= 1 << 1,	//!< UIステートによる制御
		USER_SET	= 1 << 2,	//!< ユーザー設定による制御
		ENABLE		= (UI_STATE | USER_SET),	//!< 有効
	}
	#endregion Flag

	/********************************************//**
	* @name         コンストアンドデストラクト
	************************************************/
	#region ConAndDestructor

	#endregion ConAndDestructor
	#endregion Define

	/********************************************//**
	* @name         データメンバ
	************************************************/
	#region DataMember
	/********************************************//**
	* @name         SerializedField
	************************************************/
	#region SerializeField
	[SerializeField]
	private Param m_Param;	//!< パラメータ
	#endregion SerializeField

	/********************************************//**
	* @name         非SerializedField
	************************************************/
	#region Field
	private static readonly int ENABLE_FLICK_FRAME_UNTIL_DRAG_BEGIN = 1;	//!< ドラッグ開始するまでのフリック有効フレーム数

	private Vector3 m_pre_press_position = Vector3.zero;	//!< プレス前の座標
	/// <summary>
	/// Holds only the vector from the most recent OnDrag call. Each call replaces it rather than
	/// adding to it, and OnPress clears it on every press and release.
	/// </summary>
	private Vector2 m_cur_drag_delta = Vector2.zero;		//!< 現在のドラッグ量

	/// <summary>
	/// Starts as ENABLE, so a new button is usable until UpdateUIState or IsTouchable clears a bit.
	/// </summary>
	private TouchState m_touch_state = TouchState.ENABLE;	//!< タッチ状態
	private Collider2D m_collider;	//!< 当たり判定コンポーネント
	private bool m_is_pressing;		//!< プレス中か？
	private bool m_is_dragging;		//!< ドラッグ中か？
	/// <summary>
	/// Number of Update frames since the first OnDrag of the current press. OnPress sets it back to
	/// 0, and CanFlick reads it.
	/// </summary>
	private int m_dragging_frame;	//!< ドラッグ中のフレーム
	private bool m_enable_touch_in_fade;	//!< フェード時にタッチを有効にするか？
	/// <summary>
	/// Checked through MenuManager.IsEnableLayer in IsPermitedOutside. In this class it is assigned
	/// only through MenuLayerID.
	/// </summary>
	private int m_menu_layer_id;		//!< メニューレイヤーのID

	private CommonButtonAnimation m_btn_anm;//!< アニメーションクラス
	#endregion Field
	#endregion DataMember

	/********************************************//**
	* @name         パブリックメソッド
	************************************************/
	#region PublicMethod
	public GameObject Receiver
	{
		get
		{
			return this.m_Param.Receiver;
		}
		set
		{
			this.m_Param.Receiver = value;
		}
	}
	
	public string OnHoverFuncName
	{
		get
		{
			return this.m_Param.OnHover;
		}
		set
		{
			this.m_Param.OnHover = value;
		}
	}
	
	public string OnPressFuncName
	{
		get
		{
			return this.m_Param.OnPress;
		}
		set
		{
			this.m_Param.OnPress = value;
		}
	}
	
	public string OnClickFuncName
	{
		get
		{
			return this.m_Param.OnClick;
		}
		set
		{
			this.m_Param.OnClick = value;
		}
	}
	
	public string OnDragFuncName
	{
		get
		{
			return this.m_Param.OnDrag;
		}
		set
		{
			this.m_Param.OnDrag = value;
		}
	}
	
	public string OnFlickFuncName
	{
		get
		{
			return this.m_Param.OnFlick;
		}
		set
		{
			this.m_Param.OnFlick = value;
		}
	}
	
	/// <summary>
	/// Read only when a press is released, so changing it during a drag affects that drag's flick
	/// test.
	/// </summary>
	public float FlickThreshould
	{
		get
		{
			return this.m_Param.FlickThreshould;
		}
		set
		{
			this.m_Param.FlickThreshould = value;
		}
	}

	/// <summary>
	/// メニューレイヤーID
	/// </summary>
	public int MenuLayerID
	{
		get
		{
			return this.m_menu_layer_id;
		}
		set
		{
			this.m_menu_layer_id = value;
		}
	}

	/// <summary>
	/// タッチ可能か
	/// </summary>
	public bool IsTouchable
	{
		get
		{
			// Reports only the user bit. A button can read true here and still be blocked by
			// UI_STATE or by the outside checks; IsEnableControl gives the full answer.
			return this.IsEnableTouchState(TouchState.USER_SET);
		}
		set
		{
			// Sets or clears only USER_SET and leaves the UI_STATE bit, which UpdateUIState owns,
			// untouched.
			this.m_touch_state = value ? m_touch_state | TouchState.USER_SET : m_touch_state & (~TouchState.USER_SET);
		}
	}

	public bool IsTouchableUIState
	{
		get
		{
			// Reports the bit that UpdateUIState keeps in line with UIStateController.
			return this.IsEnableTouchState(TouchState.UI_STATE);
		}
	}
	#endregion PublicMethod

	/********************************************//**
	* @name         プロパティ
	************************************************/
	#region Property
	private Collider2D Collider
	{
		get
		{
			// Fetched lazily. A Unity null comparison is also true once the component has been
			// destroyed, so a replacement collider is fetched again.
			if(this.m_collider == null)
			{
				this.m_collider = base.GetComponent<Collider2D>();
			}

			return this.m_collider;
		}
	}

	private bool IsPressing
	{
		set
		{
			this.m_is_pressing = value;
		}
		get
		{
			return this.m_is_pressing;
		}
	}

	private CommonButtonAnimation ButtonAnim
	{
		get
		{
			// Stays null when the object has no CommonButtonAnimation; OnPress checks for that
			// before playing.
			if(this.m_btn_anm == null)
			{
				this.m_btn_anm = base.GetComponent<CommonButtonAnimation>();
			}

			return this.m_btn_anm;
		}
	}

	/// <summary>
	/// フェード時のタッチ制御を有効にするか
	/// </summary>
	public bool EnableTouchInFade
	{
		get
		{
			return this.m_enable_touch_in_fade;
		}
		set
		{
			this.m_enable_touch_in_fade = value;
		}
	}

	/// <summary>
	/// フリックの判定が可能な状態か？
	/// </summary>
	private bool CanFlick
	{
		// True once at least ENABLE_FLICK_FRAME_UNTIL_DRAG_BEGIN (1) Update has run with dragging
		// on. If the first OnDrag and the release come before the next Update, the count is 0 and
		// no flick is raised.
		get
		{
			// ドラッグ開始後一定のフレーム間はフリック判定を受け付ける(指を上げるのが早ドラッグングが起きないのでそのため)
			return this.m_dragging_frame >= ENABLE_FLICK_FRAME_UNTIL_DRAG_BEGIN;
		}
	}
	#endregion Property

	/********************************************//**
	* @name         プライベートメソッド
	************************************************/
	#region PrivateMethod
	#region PrivateMethod：Callback
	#region PrivateMethod：Callback：EventsFromNGUI
	private void OnHover(bool _is_over)
	{
		// ボタンの有効性
		if(!this.IsEnableControl())
		{
			// A disabled button drops the event without sending any callback; every handler in
			// this class starts the same way.
			return;
		}

		// ホバー開始
		// コールバック
		CommonButton.HoverArg arg = new CommonButton.HoverArg();
		{
			arg.IsOver = _is_over;
		}
		
		this.CallBack(this.m_Param.Receiver, this.m_Param.OnHover, arg);
	}

	private void OnPress(bool _is_press)
	{
		// ボタンの有効性
		if(!this.IsEnableControl())
		{
			return;
		}

		// リリース要求が来たが現在プレス中ではない
		if((this.m_is_pressing == false) && (_is_press == false))
		{
			// プレス中は、pressから始まると言う前提だったので
			// それを無視するとおかしくなる。
			return;
		}
		
		// プレス開始/終了
		// コールバック
		CommonButton.PressArg arg = new CommonButton.PressArg();
		{
			// The mouse button and position are read from InputManager at the moment of the event,
			// not taken from NGUI.
			arg.IsPress = _is_press;
			arg.MouseButton = InputManager.GetMouseButton();
			arg.ScreenPosition = InputManager.GetMousePosition();
		}

		// The press or release callback goes out before the push animation and before any flick,
		// so Receiver always sees the release before an OnFlick.
		this.CallBack(this.m_Param.Receiver, this.m_Param.OnPress, arg);

		// 自身に押し込みアニメーションを再生
		CommonButtonAnimation anim = this.ButtonAnim;
		if(anim != null)
		{
			// Plays forward on press and back toward the rest state on release.
			anim.PlayPushAnim(_is_press);
		}
		
		// フリック検査
		if(_is_press == false)
		{
			// フリックしているか
			if(this.CanFlick && (this.m_cur_drag_delta.magnitude >= this.m_Param.FlickThreshould))
			{
				// コールバック
				this.OnFlick(this.m_cur_drag_delta);
			}
		}

		// Runs on both press and release, after the flick test has read the drag values, so every
		// press starts with clean drag state. Example: threshold 50, last drag vector (30,40), one
		// or more frames counted; the length is 50, so OnFlick fires and then everything resets.
		this.IsPressing = _is_press;
		this.m_is_dragging = false;
		this.m_dragging_frame = 0;
		this.m_cur_drag_delta = Vector2.zero;
	}

	private void OnDrag(Vector2 _delta)
	{
		// ボタンの有効性
		if(!this.IsEnableControl())
		{
			return;
		}

		// NGUIのカメラ操作などによっては、ドラッグでOnPressが呼ばれない可能性もあり、
		// それを考慮して、念のためOnPressの状態を確認
		if(this.IsPressing == false)
		{
			return;
		}

		// コールバック
		CommonButton.DragArg arg = new CommonButton.DragArg();
		{
			// ドラッグ量を画面比率へ変換
			arg.DragVector.x = UIUtility.NGUI_SCREEN_WIDTH  * (_delta.x / (float)Screen.width);
			// Converts pixel deltas to NGUI screen units in proportion. A drag across half of
			// Screen.width becomes half of NGUI_SCREEN_WIDTH, whatever the device resolution.
			arg.DragVector.y = UIUtility.NGUI_SCREEN_HEIGHT * (_delta.y / (float)Screen.height);
			arg.MouseButton = InputManager.GetMouseButton();
			arg.ScreenPosition = InputManager.GetMousePosition();
		}

		this.CallBack(this.m_Param.Receiver, this.m_Param.OnDrag, arg);
		
		// Overwrites the previous vector; OnPress uses this last value for the flick test on
		// release.
		this.m_cur_drag_delta = arg.DragVector;
		// Lets UpdateDraggingFlag count frames from now until the release.
		this.m_is_dragging = true;
	}

	private void OnClick()
	{
		// ボタンの有効性
		if(!this.IsEnableControl())
		{
			return;
		}

		// クリックの御無沙汰状況をチェック
		UIStateController ui_state_ctrl = AbstractManager<UIStateController>.GetInstance();
		// The click interval is held by the UIStateController instance, not by this button. A
		// click that comes too soon after the last accepted one is dropped without a callback or
		// sound.
		if (ui_state_ctrl.IsPastClickInterval() == false) {
			return;
		}

		// コールバック
		CommonButton.ClickArg arg = new CommonButton.ClickArg();
		{
			// Uses the button-up state because a click is reported on release.
			arg.MouseButton = InputManager.GetMouseButtonUp();
			arg.ScreenPosition = InputManager.GetMousePosition();
		}
		
		// After the callback the click sound plays (if ClickSE is not 0), and then the interval
		// restarts, so the next accepted click is timed from this one.
		this.CallBack(this.m_Param.Receiver, this.m_Param.OnClick, arg);

		// クリックSE
		if(this.m_Param.ClickSE != 0)
		{
			AbstractManager<SoundManager>.GetInstance().PlaySE(this.m_Param.ClickSE);
		}

		// クリックの御無沙汰状況を再始動
		ui_state_ctrl.ReSetClickInterval();
	}
	#endregion PrivateMethod：Callback：EventsFromNGUI

	#region PrivateMethod：Callback：EventsFromCommonButton
	/// <summary>
	/// Raised only from OnPress on release. It checks IsEnableControl again, because the release
	/// callback may have changed the button's state. FlickVector is the last converted drag vector.
	/// </summary>
	private void OnFlick(Vector2 _delta)
	{
		// ボタンの有効性
		if(!this.IsEnableControl())
		{
			return;
		}

		// コールバック
		CommonButton.FlickArg arg = new CommonButton.FlickArg();
		{
			arg.FlickVector = _delta;
			arg.ScreenPosition = InputManager.GetMousePosition();
		}

		this.CallBack(this.m_Param.Receiver, this.m_Param.OnFlick, arg);
	}
	#endregion PrivateMethod：Callback：EventsFromCommonButton
	#endregion PrivateMethod：Callback

	#region PrivateMethod：Callback：CallBack
	/// <summary>
	/// Does nothing unless Receiver, a method name and an argument are all present. It stamps
	/// Button so the receiver knows which button sent the event. With DontRequireReceiver,
	/// SendMessage ignores a missing method without reporting an error.
	/// </summary>
	private void CallBack(GameObject _receiver, string _func_name, ArgBase _arg)
	{
		// 送信先無しは、処理できない
		if(_receiver == null)
		{
			return;
		}

		// コールバック関数名が無しは、処理できない
		if(string.IsNullOrEmpty(_func_name))
		{
			return;
		}

		// 引数が無しは、処理できない
		if(_arg == null)
		{
			return;
		}

		// コールバック設定
		_arg.Button = this;

		// コールバック開始
		_receiver.SendMessage(_func_name, _arg, SendMessageOptions.DontRequireReceiver);
	}
	#endregion PrivateMethod：Callback：CallBack

	#region PrivateMethod：MonoBehaviour
	/// <summary>
	/// 起動処理
	/// </summary>
	private void Awake()
	{
		// メニューへ登録
		AbstractManager<MenuManager>.GetInstance().SetLayerMenu(this.gameObject);
	}

	private void OnEnable()
	{
		// Forces a re-evaluation even when UIStateController reports no change, so a re-enabled
		// button picks up the current UI state at once.
		this.UpdateUIState(true);
	}

	private void Update()
	{
		// The press check runs before the drag frame count, so a forced release in this frame has
		// already reset the count before it would be incremented.
		this.UpdatePressFlag();
		this.UpdateDraggingFlag();
	}

	/// <summary>
	/// 押し状態の更新
	/// </summary>
	private void UpdatePressFlag()
	{
		// 無効状態になっているが、押し部分は更新されていない場合を検知
		// → 元に戻さないと制御不能になってしまう可能性
		Collider2D col = this.Collider;
		
		if (col != null)
		{
			if (col.enabled == false)
			{
				if (this.IsPressing == true)
				{
					// When the collider is turned off while the button is held, NGUI may send no
					// release, so one is produced here. Because OnPress checks IsEnableControl
					// first, it takes effect only while the button is enabled.
					this.OnPress(false);
				}
			}
		}
	}

	/// <summary>
	/// Update過去カウントの更新
	/// </summary>
	private void UpdateDraggingFlag()
	{
		if(this.m_is_dragging)
		{
			this.m_dragging_frame ++;
		}
	}

	private void LateUpdate()
	{
		// Re-evaluates only when UIStateController reports a change to the UI state.
		this.UpdateUIState(false);
	}
	
	private void UpdateUIState(bool _is_force_update)
	{
		// UIステートが変化しているか
		if((UIStateController.IsChangedUIState() == false) && (_is_force_update == false))
		{
			return;
		}

		// カレントがイネーブル状態で来たか
		if(this.IsEnableTouchState(TouchState.UI_STATE))
		{
			// 自身のステートいずれかに無効状態が設定されているかに寄る
			bool is_disable = UIStateController.IsContainsUIState(this.m_Param.UIType, UIStateController.UIState.Disable);
			
			if(is_disable)
			{
				// While enabled, the bit is cleared only when the Disable state is listed for this
				// UIType. While disabled, it is set only when Enable is listed. If neither is
				// listed, the previous state stays as it is.
				this.m_touch_state &= ~TouchState.UI_STATE;
			}
		}
		else
		{
			// 自身のステートいずれかに有効状態が設定されているかに寄る
			bool is_enable	= UIStateController.IsContainsUIState(this.m_Param.UIType, UIStateController.UIState.Enable);

			if(is_enable)
			{
				this.m_touch_state |= TouchState.UI_STATE;
			}
		}
	}

	private bool IsEnableTouchState(TouchState _state)
	{
		// True if any bit of _state is set; called with one bit at a time here.
		return (m_touch_state & _state) > 0;
	}
	#endregion PrivateMethod：MonoBehaviour
	#endregion PrivateMethod
	/********************************************//**
	* @name         状態判定メソッド
	************************************************/
	#region StateMethod
	/// <summary>
	/// コントロール有効状態の判定
	/// </summary>
	public bool IsEnableControl()
	{
		// Both the internal bits and the outside conditions must allow input; every event handler
		// and CommonButtonColorChanger use this.
		return this.IsPermitedInside() && this.IsPermitedOutside();
	}

	/// <summary>
	/// 許可済みの内部状態取得
	/// </summary>
	public bool IsPermitedInside()
	{
		// Exact equality, so both UI_STATE and USER_SET must be set.
		return this.m_touch_state == TouchState.ENABLE; 
	}

	/// <summary>
	/// 許可済みの外部状態取得
	/// </summary>
	public bool IsPermitedOutside()
	{
		// フェードアウト時にUI操作が可能だと妙なことになりますので、そのチェックを行います。
		UIStateController state_ctrl = AbstractManager<UIStateController>.GetInstance();

		// フェードアウト時にタッチを有効にしないかつ、UIの操作が無視される
		if( ( m_enable_touch_in_fade == false ) &&
			state_ctrl.IsForceIgnoreAllUI )
		{
			// A forced ignore from UIStateController blocks input unless touch during fade is
			// turned on. Otherwise input needs the menu layer enabled, the current menu touchable,
			// and either touch during fade turned on or no fade running and the screen not faded
			// out.
			return false;
		}

		// UIがメニューに登録され、
		// 現在のメニューに有効状態で登録されている
		return AbstractManager<MenuManager>.GetInstance().IsEnableLayer(this.m_menu_layer_id) &&
			AbstractManager<MenuManager>.GetInstance().IsTouchableCurrentMenu() && 
			// フェード時にタッチが有効かチェック
			(m_enable_touch_in_fade || ( !FadeManager.IsFading() && !FadeManager.IsFadedOut() ));
	}
	#endregion StateMethod

	/********************************************//**
	* @name         引数
	************************************************/
	#region Arg
	/// <summary>
	/// 引数基底
	/// </summary>
	public class ArgBase
	{
		/// <summary>
		/// Filled in by CallBack just before sending, so receivers can tell which button raised the
		/// event.
		/// </summary>
		public CommonButton Button;	//<！ ボタン自身
	}

	/// <summary>
	/// ホバー引数
	/// </summary>
	public class HoverArg : ArgBase
	{
		public bool IsOver;	//!< Is Over it?
	}

	/// <summary>
	/// プレス引数
	/// </summary>
	public class PressArg : ArgBase
	{
		public bool IsPress;	//!< Is Press it?
		public InputManager.MouseButton MouseButton; //!< マウスボタン
		public Vector2 ScreenPosition;	//!< スクリーン位置
	}

	/// <summary>
	/// クリック引数
	/// </summary>
	public class ClickArg : ArgBase
	{
		public InputManager.MouseButton MouseButton;//!< マウスボタン
		public Vector2 ScreenPosition;	//!< スクリーン位置
	}

	/// <summary>
	/// ドラック引数
	/// </summary>
	public class DragArg : ArgBase
	{
		public Vector2 DragVector;	//!< ドラッグベクトル 
		public InputManager.MouseButton MouseButton;//!< マウスボタン
		public Vector2 ScreenPosition;	//!< スクリーン位置
	}

	/// <summary>
	/// フリック引数
	/// </summary>
	public class FlickArg : ArgBase
	{
		public Vector2 FlickVector;	//!< フリックベクトル(一方向の値しかもたない)
		public Vector2 ScreenPosition;	//!< スクリーン位置
	}
	#endregion Arg
}
