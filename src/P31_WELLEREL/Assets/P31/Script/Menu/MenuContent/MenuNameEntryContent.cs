/*
 * Lets the player enter a display name. Start prefills the input from the saved name, or from the
 * linked SNS display name, and OnChangeName strips line breaks. The OK button or a window confirm
 * validates the text, saves it to the player data and closes. A rejected name keeps the window
 * open and shows a warning dialog.
 */
using System;
using UnityEngine;

public class MenuNameEntryContent : MenuContentBase
{
	[SerializeField] private UILabel m_LabelUserName;
	[SerializeField] private UIInput m_InputUserName;

	enum eErrCode
	{
		NONE,
		EMPTY,
		NG_WORD
	}

	#region コールバック
	void Start()
	{
		// 名前入力ウィンドウを開く際、ターゲット情報が未入力ならSNSのものを入れる
		string target_name = PlayData.PlayerData.Name;
		// 未登録、もしくは以前入力した情報が残ってない場合
		if (string.IsNullOrEmpty(target_name))
		{
			// SNSから名前を取得し、入力します
			target_name = PlayData.SNSStatus.CurrentProviderDisplayName;
		}
		// SNSが紐付いていない場合など、falseの場合「ユーザー」が入力されている
		// ※「ユーザー」はNGワードの設定上、登録できない
		if (!string.IsNullOrEmpty(target_name))
		{
			m_InputUserName.value = target_name;
		}
	}

	public void OnChangeName()
	{
		string user_name = m_InputUserName.value;
		// Trim removes only leading and trailing newlines; line breaks inside the text remain.
		m_InputUserName.value = user_name.Trim('\n', '\r');
	}

	void OnClickButtonOK()
	{
		string user_name = m_InputUserName.value;
		// 名前チェック
		eErrCode check_code = CheckName(user_name);
		// 名前OK
		if (check_code == eErrCode.NONE)
		{
			PlayData.PlayerData.Name = user_name;
			Close(1);
			return;
		}
		// 名前がダメなので、ダメな旨の警告を出す。
		MenuUtil.ShowTextDialog(
			"win_invalid_name",
			MenuManager.ePriority.IMMEDIATE,
			CommonWindow.eWinType.Yes,
			(System.Action)null
			);
		return;

	}

	public override bool OnSelectInterrupt(ref bool _sel)
	{
		// ウィンドウのOKでも入力した名前で確定する(閉じるのはOKボタンの処理)
		if (_sel)
		{
			// A confirm runs the same check as the OK button, so an invalid name gets the warning
			// instead of being saved.
			OnClickButtonOK();
		}
		return !_sel;
	}
	#endregion


	#region プライベートメソッド
	//------------------------------------------------------------------------------
	/**
	 * @brief 名前チェック
	 * @return エラーコード
	 */
	//------------------------------------------------------------------------------
	private eErrCode CheckName(string _name)
	{
		// エラーコード、とりあえずNONEで初期化
		eErrCode out_err_code = eErrCode.NONE;

		// まず空かどうか
		if (string.IsNullOrEmpty(_name))
		{
			out_err_code = eErrCode.EMPTY;
		}

		// 次にNGワードかどうか
		if (NameChecker.CheckName(_name))
		{
			out_err_code = eErrCode.NG_WORD;
		}

		return out_err_code;
	}
	#endregion
}
