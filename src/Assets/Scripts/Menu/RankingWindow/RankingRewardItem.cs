/*
 * Fills one row of a ranking reward list from a reward master record: a rank or rank-range label,
 * a crown for record ids 1 to 3, and the reward icons.
 */
using UnityEngine;

public class RankingRewardItem : ConveyorItemBase<RankingEventRewardMasters>
{
	[SerializeField]
	private UILabel m_LabelRankRange;

	[SerializeField]
	private UISprite m_SpriteCrown;

	[SerializeField]
	private RewardObject[] m_RewardObject;

	public override void SetInfo(RankingEventRewardMasters _info)
	{
		SetRange(_info.Id, _info.OrderNumberLowerLimit, _info.OrderNumberUpperLimit);
		SetReward(_info.RewardMastersId);
	}

	/// <summary>
	/// Equal limits use text index 0 with one rank, for example 1. Otherwise index 1 takes both
	/// limits, for example 4 and 10. The crown follows the record id rather than the rank numbers,
	/// and any id other than 1 to 3 hides it.
	/// </summary>
	private void SetRange(int _ranking_event_reward_masters_id, int _lower_no, int _upper_no)
	{
		if (_lower_no == _upper_no)
		{
			string text = GameDataManager.SystemText.SearchTextString("rankinｇ_reward_list", 0);
			m_LabelRankRange.text = string.Format(text, _lower_no);
		}
		else
		{
			string text2 = GameDataManager.SystemText.SearchTextString("rankinｇ_reward_list", 1);
			m_LabelRankRange.text = string.Format(text2, _lower_no, _upper_no);
		}
		bool flag = true;
		if (_ranking_event_reward_masters_id == 1)
		{
			m_SpriteCrown.spriteName = "crown";
		}
		else if (_ranking_event_reward_masters_id == 2)
		{
			m_SpriteCrown.spriteName = "crown4";
		}
		else if (_ranking_event_reward_masters_id == 3)
		{
			m_SpriteCrown.spriteName = "crown3";
		}
		else
		{
			flag = false;
		}
		m_SpriteCrown.gameObject.SetActive(flag);
	}

	/// <summary>
	/// Shows one slot per reward, up to the number of slots, and hides the rest. With 2 rewards and
	/// 4 slots, slots 2 and 3 are hidden; rewards beyond the last slot are not shown.
	/// </summary>
	private void SetReward(int _reward_masterd_id)
	{
		RewardData[] array = GameDataManager.StageRewardConfig.SearchReward(_reward_masterd_id);
		int arrayLength = Utility.GetArrayLength(array);
		int arrayLength2 = Utility.GetArrayLength(m_RewardObject);
		for (int i = 0; i < arrayLength2; i++)
		{
			if (i < arrayLength)
			{
				m_RewardObject[i].ObjRoot.SetActive(true);
				MenuManager.SetReward(array[i], m_RewardObject[i]);
			}
			else
			{
				m_RewardObject[i].ObjRoot.SetActive(false);
			}
		}
	}
}
