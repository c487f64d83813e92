/*
 * Lists friends who can be sent a present. Setup wraps each friend, together with the same reward
 * array, into a PresentInfo entry and passes the entries to the conveyor base's Init. Selecting an
 * item opens a confirmation window, and its "yes" calls the stored callback with that friend's
 * user master ID.
 */
using UnityEngine;

/*! @brief プレゼントメニュー */
public class MenuPresentContent : MenuConveyorContentBase<MenuPresentContent.PresentInfo, PresentItem>
{
	#region 変数
	private System.Action<int> m_on_select_user = null;
	#endregion

	#region 内部クラス/列挙定数

	//! プレゼント情報
	public class PresentInfo
	{
		public APIStructures.PresentFriendInfo FriendInfo;
		public RewardData[] RewardData;

		public PresentInfo(APIStructures.PresentFriendInfo _friend_info, RewardData[] _reward_array)
		{
			FriendInfo = _friend_info;
			this.RewardData = _reward_array;
		}
	}
	#endregion

	#region コールバック

	//! セットアップ
	public void Setup(APIStructures.PresentFriendInfo[] _info, RewardData[] _reward_array, System.Action<int> _on_select_user)
	{
		// With no friends, the method returns before storing the callback or calling Init.
		if (Utility.GetArrayLength(_info) <= 0) { return; }

		m_on_select_user = _on_select_user;

		int len = Utility.GetArrayLength(_info);
		PresentInfo[] present_info = new PresentInfo[len];
		for (int i = 0; i < len; ++i)
		{
			// Every entry holds the same reward array reference that was passed in.
			present_info[i] = new PresentInfo(_info[i], _reward_array);
		}

		Init(present_info);
	}


	protected override void OnSelectItem(PresentInfo _info, PresentItem _item)
	{
		// 確認ダイアログ
		MenuUtil.CommonWindowSetting settings = new MenuUtil.CommonWindowSetting();
		settings.text_id = "present_confirm";
		settings.on_pre_set_cont_text = (string x) => { return string.Format(x, _info.FriendInfo.PlayerName); };
		settings.priority = MenuManager.ePriority.IMMEDIATE;
		settings.on_setup = (MenuManager.MenuInfo x) => {
			CommonWindow window = x.menu as CommonWindow;
			if (window != null)
			{
				window.PopNumYes = 2;
			}
		};

		// プレゼント呼び出し
		settings.on_sel_closed = (bool x) =>
		{
			// The callback runs only when the window closes with a positive selection and a
			// callback was supplied in Setup.
			if (x && m_on_select_user != null)
			{
				m_on_select_user(_info.FriendInfo.UserMastersID);
			}
		};

		// 表示
		MenuUtil.ShowMenu(settings);
	}
	#endregion
}
