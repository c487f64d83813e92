/*
 * Fills one row of the present list from a PresentInfo: the friend's name and avatar, one reward
 * per reward slot, and a button. The button can be pressed only when the friend's SendFlag allows
 * a present.
 */
using UnityEngine;

public class PresentItem : ConveyorItemBase<MenuPresentContent.PresentInfo>
{
	#region 内部クラス/列挙定数

	//! プレゼント渡しオブジェクト
	[System.Serializable]
	public class PresentObjects
	{
		public CommonButton Button;
		public UILabel LabelFriendName;
		public AvatarIcon AvatarIcon;
		public RewardObject[] RewardObject;
	}
	#endregion

	#region public変数
	[SerializeField] PresentObjects m_PresentObject;
	#endregion

	#region オーバーライド
	//! 情報をセットした際の処理。無駄な処理を避けたい場合に使用する（純粋仮想対策）
	public override void SetInfo(MenuPresentContent.PresentInfo _info)
	{
		// フレンド情報の取得
		APIStructures.PresentFriendInfo friend_info = _info.FriendInfo;


		// フレンド名設定
		m_PresentObject.LabelFriendName.text = friend_info.PlayerName;
		// アバターアイコン設定
		m_PresentObject.AvatarIcon.Setup(PlayData.SNSStatus.AccountType, friend_info.AccountID, SNS.eIconSize.MEDIUM);

		// 報酬の取得
		RewardData[] reward_array = _info.RewardData;


		// オブジェクトの表示を初期化
		RewardObject[] reward_object_array = m_PresentObject.RewardObject;
		int obj_len = Utility.GetArrayLength(reward_object_array);
		int rwd_len = Utility.GetArrayLength(reward_array);

		// Slots past the reward count are hidden: three slots with two rewards show slots 0 and 1
		// and hide slot 2. Rewards beyond the number of slots are not shown.
		for (int i = 0; i < obj_len; ++i)
		{
			if (i < rwd_len)
			{
				reward_object_array[i].ObjRoot.SetActive(true);
				MenuManager.SetReward(reward_array[i], reward_object_array[i]);
			}
			else
			{
				reward_object_array[i].ObjRoot.SetActive(false);
			}
		}

		// 送信不可能の場合
		if (!_info.FriendInfo.SendFlag)
		{
			m_PresentObject.Button.IsTouchable = false;
			// The whole row, not just the button, is tinted with the disabled color.
			UIUtility.SetUIColorChildren(gameObject, UIUtility.DisableButtonColor);
		}
		else
		{
			// 使い回された項目は送信可能に戻す
			m_PresentObject.Button.IsTouchable = true;
			UIUtility.SetUIColorChildren(gameObject, Color.white);
		}
	}

	#endregion
}
