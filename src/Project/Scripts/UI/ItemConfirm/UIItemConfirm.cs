/*
 * Drives a modal confirmation dialog whose icon and texts are filled in before Open is called.
 * Open shows the root object, pushes a UI state and disables the other puzzle controls, and Close
 * reverses this with PopState. The OK and cancel handlers run the matching OnClickYes or OnClickNo
 * callback and then call Close. Close clears both callbacks, so they have to be assigned again
 * before every Open. Listeners added through AddOpenEvent and AddCloseEvent are raised at the end
 * of Open and Close.
 */
using System;
using UnityEngine;

public class UIItemConfirm : MonoBehaviour
{
	[Serializable]
	public class Dialog
	{
		public GameObject ObjRoot;
		public UISprite m_SpriteIcon;
		public UILabel m_LabelTitle;
		public UILabel m_LabelBody;
		public GameObject m_ObjOKButton;
	}

	public delegate void OnOpen();
	public delegate void OnClose();

	[SerializeField]
	private Dialog m_Dialogs;

	private event OnOpen m_evt_open;
	private event OnClose m_evt_close;

	public Action OnClickYes { get; set; }
	public Action OnClickNo { get; set; }
	
	/// <summary>
	/// Guards Open and Close so that each PushState is matched by exactly one PopState; a second
	/// Open while the dialog is showing is ignored.
	/// </summary>
	private bool m_is_showing = false;

	/// <summary>
	/// The callback has to run before Close, because Close sets OnClickYes and OnClickNo to null.
	/// </summary>
	void OnClickButtonUseItem(CommonButton.ClickArg _arg)
	{
		if (OnClickYes != null)
		{
			OnClickYes();
		}
		Close();
	}

	void OnClickButtonCancelItem(CommonButton.ClickArg _arg)
	{
		if (OnClickNo != null)
		{
			OnClickNo();
		}
		Close();
	}

	/// <summary>
	/// 表示するアイテムアイコンを変える.
	/// 基本はアイテム使用のために開いているので注意.
	/// </summary>
	/// <param name="_item_id">アイテムID</param>
	public void SetItemIcon(int _item_id)
	{
        var item_texture = PuzzleItemConfig.CreateSpriteName(_item_id);
		m_Dialogs.m_SpriteIcon.spriteName = item_texture;
	}

	/// <summary>
	/// テキスト類を変更する.
	/// </summary>
	/// <param name="_title">タイトル</param>
	/// <param name="_body">本文</param>
	/// <param name="_yes_btn">Yesボタンに表示するテキスト</param>
	public void SetText(string _title, string _body, string _yes_btn)
	{
		SetTitle(_title);
		SetBody(_body);
		SetButton(_yes_btn);
	}

	void SetTitle(string _text)
	{
		m_Dialogs.m_LabelTitle.text = _text;
	}

	void SetBody(string _text)
	{
		m_Dialogs.m_LabelBody.text = _text;
	}

	void SetButton(string _text)
	{
	}

	/// <summary>
	/// 確認ダイアログを開く
	/// </summary>
	/// <param name="_is_ctrl_stg">UI状態管理で停止モードにするかどうか</param>
	public void Open(bool _is_ctrl_stg)
	{
		if (m_is_showing)
		{
		   return; 
		}
		m_is_showing = true;
		m_Dialogs.ObjRoot.SetActive(true);
		UIStateController.PushState();
		UIStateController.UIType type = UIStateController.UIType.All;
		// The type subtracted from All is left out of the disable call: with _is_ctrl_stg true the
		// PuzzleMenuButton stays usable, otherwise the PuzzleButton does.
		type -= _is_ctrl_stg ? UIStateController.UIType.PuzzleMenuButton : UIStateController.UIType.PuzzleButton;
		UIStateController.SetUIState(type, UIStateController.UIState.Disable);
		if (m_evt_open != null)
		{
			m_evt_open();
		}
	}

	/// <summary>
	/// 確認ダイアログを閉じる
	/// </summary>
	public void Close()
	{
		if (!m_is_showing)
		{
			return;
		}

		m_is_showing = false;
		m_Dialogs.ObjRoot.SetActive(false);
		UIStateController.PopState();

		// ボタンコールバックはリセットする.
		OnClickYes = null;
		OnClickNo = null;
		
		if (m_evt_close != null)
		{
			m_evt_close();
		}
	}

	public void SetEnableOKButton(bool _enable)
	{
		m_Dialogs.m_ObjOKButton.SetActive(_enable);
	}

	public void AddOpenEvent(OnOpen _on_open)
	{
		m_evt_open += _on_open;
	}
	public void RemoveOpenEvent(OnOpen _on_open)
	{
		m_evt_open -= _on_open;
	}

	public void AddCloseEvent(OnClose _on_close)
	{
		m_evt_close += _on_close;
	}
	public void RemoveCloseEvent(OnClose _on_close)
	{
		m_evt_close -= _on_close;
	}
}
