/*
 * Base for yes/no/close dialogs. The window type decides which buttons are active and which
 * presses may cancel, and every press goes into Select. Select runs the hosted content's interrupt
 * and then OnSelect; only when both agree does it mark the window selected, record the choice and
 * close one or more menus. The PreClose override sets a flag that blocks later selections, and the
 * PostClose override reports the recorded choice to OnSelectClosed only when a selection was
 * accepted. Sort order and fade-touch are stored on the window and pushed down to child panels and
 * buttons by ApplySetting.
 */
using System;
using UnityEngine;

//=========================================================================================
//  共通ウィンドウ(テキストウィンドウ・コンテンツウィンドウの基底)
//  はい / いいえ / 閉じる ボタンを持ち、押されたらコンテンツの割り込み → OnSelect → クローズ
//  → OnSelectClosed の順に処理する。
//=========================================================================================
public abstract class CommonWindow : MenuBase
{
	//=========================================================================================
	#region Enum
	public enum eWinType
	{
		Yes,		//  はい
		YesClose,	//  はい + 閉じる
		/// <summary>
		/// No buttons are shown and IsCancelable returns false, so only the content can end the
		/// window, for example by calling Select.
		/// </summary>
		CantTouch,	//  ボタン無し(コンテンツが自分で閉じる)
		Close,		//  閉じる
		Close2,		//  閉じる(結果ウィンドウ用)
		/// <summary>
		/// As far as this class goes it acts like Yes: only the yes button is shown, and a close
		/// press is ignored.
		/// </summary>
		One,		//  はい(通信リトライ用)
		Two,		//  はい + いいえ
	}
	#endregion

	//=========================================================================================
	#region Serialize
	[Serializable]
	public class Objects
	{
		public UILabel LabelTitle;
		public UILabel LabelButton;
		public GameObject ObjButtonYes;
		public GameObject ObjButtonNo;
		public GameObject ObjButtonClose;
	}
	/// <summary>
	/// Each null reference inside is skipped, and when Objects itself is null, button updates do
	/// nothing.
	/// </summary>
	[SerializeField] private Objects m_Objects = null;
	#endregion

	//=========================================================================================
	#region Private
	private eWinType	m_win_type				= eWinType.YesClose;
	/// <summary>
	/// 0 leaves panel sort orders untouched.
	/// </summary>
	private int			m_sort_order			= 0;
	private bool		m_enable_touch_in_fade	= false;
	/// <summary>
	/// Set once a selection passes all checks; together with m_is_closing it makes repeated Select
	/// calls return early.
	/// </summary>
	private bool		m_is_selected			= false;
	private bool		m_is_closing			= false;
	/// <summary>
	/// Choice recorded by Select and later passed to OnSelectClosed.
	/// </summary>
	private bool		m_select				= false;
	#endregion

	//=========================================================================================
	#region Public
	//  ウィンドウタイプ(表示するボタン)
	public eWinType WinType
	{
		get { return this.m_win_type; }
		set
		{
			// Setting the type shows or hides the buttons at once; Initialize also applies the
			// default YesClose.
			this.m_win_type = value;
			UpdateButton();
		}
	}

	//  はいを選んだ時に閉じるメニュー数(2 なら呼び出し元も閉じる)
	public int PopNumYes { get; set; }

	//  タイトル文章の変換
	public Func<string, string> OnPreSetTitleText { get; set; }
	//  選択時(true : はい / false : いいえ・閉じる)、true を返すと閉じる
	public Func<bool, bool> OnSelect { get; set; }
	//  選択して閉じ終わった時
	public Action<bool> OnSelectClosed { get; set; }

	//-----------------------------------------------------------------------------------------
	public void SetTitle( string _text )
	{
		// The converter sees the raw argument, null included; a null result is shown as empty
		// text.
		string text = ( this.OnPreSetTitleText != null ) ? this.OnPreSetTitleText( _text ) : _text;
		if( this.m_Objects != null && this.m_Objects.LabelTitle != null )
		{
			this.m_Objects.LabelTitle.text = ( text != null ) ? text : string.Empty;
		}
	}

	//-----------------------------------------------------------------------------------------
	//  はいボタンの文章(空なら既定のまま)
	//-----------------------------------------------------------------------------------------
	public void SetButton( string _text )
	{
		// Null or empty text keeps whatever the label already shows.
		if( string.IsNullOrEmpty( _text ) )
		{
			return;
		}
		if( this.m_Objects != null && this.m_Objects.LabelButton != null )
		{
			this.m_Objects.LabelButton.text = _text;
		}
	}

	//-----------------------------------------------------------------------------------------
	//  本文
	//-----------------------------------------------------------------------------------------
	public virtual void SetContent( string _text ) {}

	//-----------------------------------------------------------------------------------------
	//  コンテンツ
	//-----------------------------------------------------------------------------------------
	public virtual void SetContent( GameObject _content ) {}

	//-----------------------------------------------------------------------------------------
	//  描画順(0 は既定のまま、フェードより上に出す時に使う)
	//-----------------------------------------------------------------------------------------
	public void SetSortOrder( int _sort_order )
	{
		// The stored value also reaches content added later, since CommonContentWindow calls
		// ApplySetting on each content it adds.
		this.m_sort_order = _sort_order;
		ApplySetting( this.gameObject );
	}

	//-----------------------------------------------------------------------------------------
	//  フェード中もタッチできるか
	//-----------------------------------------------------------------------------------------
	public void SetTouchInFading( bool _enable )
	{
		this.m_enable_touch_in_fade = _enable;
		ApplySetting( this.gameObject );
	}
	#endregion

	//=========================================================================================
	#region Protected
	//  載せているコンテンツ
	protected MenuContentBase Content { get; set; }

	//-----------------------------------------------------------------------------------------
	protected override void Initialize()
	{
		// Any PopNumYes value set before Initialize runs is overwritten with 1 here.
		this.PopNumYes = 1;
		UpdateButton();
	}

	//-----------------------------------------------------------------------------------------
	//  描画順・フェード中タッチを子に適用
	//-----------------------------------------------------------------------------------------
	protected void ApplySetting( GameObject _root )
	{
		if( _root == null )
		{
			return;
		}

		// With order 0, panels keep their own order. The true argument includes inactive children,
		// so hidden buttons get the settings too.
		if( this.m_sort_order != 0 )
		{
			UIPanel[] panels = _root.GetComponentsInChildren<UIPanel>( true );
			for( int i = 0; i < panels.Length; ++i )
			{
				panels[ i ].sortingOrder = this.m_sort_order;
			}
		}

		// Fade touch is applied on every call, so false actively resets each button.
		CommonButton[] buttons = _root.GetComponentsInChildren<CommonButton>( true );
		for( int i = 0; i < buttons.Length; ++i )
		{
			buttons[ i ].EnableTouchInFade = this.m_enable_touch_in_fade;
		}
	}

	//-----------------------------------------------------------------------------------------
	//  選択処理
	//-----------------------------------------------------------------------------------------
	protected void Select( bool _sel )
	{
		// Once a choice is accepted or closing has begun, presses are ignored, so a double tap
		// closes only once.
		if( this.m_is_selected || this.m_is_closing )
		{
			return;
		}

		//  コンテンツの割り込み
		if( this.Content != null && !this.Content.OnSelectInterrupt( ref _sel ) )
		{
			return;
		}

		// The content interrupt can change _sel through ref, so OnSelect and the close count see
		// the changed value. A false return from either the content or OnSelect leaves the window
		// open and unselected.
		if( this.OnSelect != null && !this.OnSelect( _sel ) )
		{
			return;
		}

		this.m_is_selected = true;
		this.m_select = _sel;
		// Yes closes max(PopNumYes, 1) menus: PopNumYes 2 gives 2 and 0 gives 1. No and close
		// always close 1.
		Close( _sel ? Mathf.Max( this.PopNumYes, 1 ) : 1 );
	}

	//-----------------------------------------------------------------------------------------
	//  はい・いいえボタン
	//-----------------------------------------------------------------------------------------
	protected void OnButtonClickYes( CommonButton.ClickArg _arg )
	{
		Select( true );
	}

	//-----------------------------------------------------------------------------------------
	protected void OnButtonClickNo( CommonButton.ClickArg _arg )
	{
		Select( false );
	}

	//-----------------------------------------------------------------------------------------
	//  閉じるボタン(Android のバックキーもここに来る)
	//-----------------------------------------------------------------------------------------
	protected override void OnButtonClickClose( CommonButton.ClickArg _arg )
	{
		// A close press only counts as a false choice for types that show a close or no button.
		if( !IsCancelable() )
		{
			return;
		}
		Select( false );
	}

	//-----------------------------------------------------------------------------------------
	protected override void PreClose()
	{
		// Blocks Select from here on, even when closing was not started by a selection.
		this.m_is_closing = true;
	}

	//-----------------------------------------------------------------------------------------
	protected override void PostClose()
	{
		// Closing without an accepted selection does not call OnSelectClosed.
		if( this.m_is_selected && this.OnSelectClosed != null )
		{
			this.OnSelectClosed( this.m_select );
		}
	}
	#endregion

	//=========================================================================================
	#region Private
	//-----------------------------------------------------------------------------------------
	//  いいえ・閉じるで閉じられるか
	//-----------------------------------------------------------------------------------------
	private bool IsCancelable()
	{
		// Yes, One and CantTouch are not cancelable, so a close press does nothing for them.
		switch( this.m_win_type )
		{
			case eWinType.YesClose:
			case eWinType.Close:
			case eWinType.Close2:
			case eWinType.Two:
				return true;
		}
		return false;
	}

	//-----------------------------------------------------------------------------------------
	//  ウィンドウタイプに合わせてボタンを出す
	//-----------------------------------------------------------------------------------------
	private void UpdateButton()
	{
		if( this.m_Objects == null )
		{
			return;
		}

		eWinType type = this.m_win_type;
		// Yes and One show yes only; YesClose shows yes and close; Two shows yes and no; Close and
		// Close2 show close only; CantTouch shows none.
		bool is_yes		= ( type == eWinType.Yes || type == eWinType.YesClose || type == eWinType.One || type == eWinType.Two );
		bool is_no		= ( type == eWinType.Two );
		bool is_close	= ( type == eWinType.YesClose || type == eWinType.Close || type == eWinType.Close2 );

		SetActive( this.m_Objects.ObjButtonYes, is_yes );
		SetActive( this.m_Objects.ObjButtonNo, is_no );
		SetActive( this.m_Objects.ObjButtonClose, is_close );
	}

	//-----------------------------------------------------------------------------------------
	private static void SetActive( GameObject _obj, bool _is_active )
	{
		if( _obj != null )
		{
			_obj.SetActive( _is_active );
		}
	}
	#endregion
}
