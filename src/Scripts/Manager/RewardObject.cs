/*
 * Describes one reward as a value holding its type, puzzle item id, avatar number and amount,
 * built from arguments or from a reward or reward-group master row. GetReward takes an array of
 * these and applies each one to the player's play data according to its type. RewardObject groups
 * the UI object, sprite and label used to show a reward.
 */
using System;

public struct RewardData
{
	private eRewardType	m_type;
	private int			m_puzzle_item_id;
	private int			m_avatar_no;
	private int			m_val;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="_type">報酬種類</param>
	/// <param name="_puzzle_item_masters_id">パズルアイテムID</param>
	/// <param name="_val">報酬値</param>
	public RewardData(eRewardType _type, int _puzzle_item_masters_id, int _val, int _avatar_no)
	{
		m_type				= _type;
		m_puzzle_item_id	= _puzzle_item_masters_id;
		m_val				= _val;
		m_avatar_no			= _avatar_no;
	}

	public RewardData(RewardMasters _reward_master)
	{
		m_type				= _reward_master.Type;
		m_puzzle_item_id	= _reward_master.PuzzleItemMastersId;
		m_val				= _reward_master.Value;
		m_avatar_no			= _reward_master.AvatarNo;
	}

	public RewardData(RewardGroupMasters _reward_group_master)
	{
		m_type				= _reward_group_master.Type;
		m_puzzle_item_id	= _reward_group_master.PuzzleItemMastersId;
		m_val				= _reward_group_master.Value;
		m_avatar_no			= _reward_group_master.AvatarNo;
	}

	/// <summary>
	/// 報酬種類
	/// </summary>
	public eRewardType RewardType
	{
		get
		{
			return m_type;
		}
	}

	/// <summary>
	/// パズルアイテムID
	/// </summary>
	public int PuzzleItemMastersID
	{
		get
		{
			return m_puzzle_item_id;
		}
	}
	
	/// <summary>
	/// アバターのNo
	/// </summary>
	public int AvatarNo
	{
		get
		{
			return m_avatar_no;
		}
	}

	/// <summary>
	/// 報酬値
	/// </summary>
	public int Value
	{
		get
		{
			return m_val;
		}
	}
	
	/// <summary>
	/// 報酬を渡す
	/// </summary>
	/// <param name="_reward_ary">報酬データ配列</param>
	public static void GetReward(RewardData[] _reward_ary)
	{
		// The loop bound is the array length as reported by Utility.GetArrayLength.
		int max = Utility.GetArrayLength(_reward_ary);

		for(int i = 0; i < max; ++i)
		{
			RewardData reward_data = _reward_ary[i];

			// Value is the amount for hearts, coins, sapphires, puzzle items and crowns; avatar
			// rewards use AvatarNo instead and ignore Value.
			int num = reward_data.Value;

			switch(reward_data.RewardType)
			{
				case eRewardType.HEART:
					PlayData.PlayerData.RecoveryStamina(num);
					break;

				case eRewardType.COIN:
					// Coins and sapphires from rewards are both credited with the FREE obtain
					// type.
					PlayData.PurchaseStatus.AddCoin(num, PurchaseStatus.eObtainType.FREE);
					break;

				case eRewardType.SAPPHIRE:
					PlayData.PurchaseStatus.AddSapphire(num, PurchaseStatus.eObtainType.FREE);
					break;

				case eRewardType.PUZZLE_ITEM:
					PlayData.ItemInventory.Add(reward_data.PuzzleItemMastersID, num);
					break;

				case eRewardType.CROWN:
					PlayData.PlayerData.CrownNum += num;
					break;
				
				case eRewardType.AVATOR:
					PlayData.PlayerData.AddAvatar(reward_data.AvatarNo);
					break;

				// Reward types that are not listed are skipped, and the loop moves on to the next
				// entry.
				default:
					break;
			}
		}
	}
}

[Serializable]
public class RewardObject
{
	public UnityEngine.GameObject	ObjRoot;
	public UISprite					SpriteReward;
	public UILabel					LabelNum;
}
