/*
 * Lets a ScoreItemImpl act as a conveyor item by forwarding its properties, SetInfo and Flip, and
 * by calling its Update from Unity's frame loop, since ScoreItemImpl is a plain serialized class
 * that Unity does not call each frame.
 */
using UnityEngine;

public class ScoreItem : ConveyorItemBase<APIStructures.EventRankerInfo>
{
	[SerializeField]
	public ScoreItemImpl m_ScoreItem;

	public APIStructures.eRankingLogType RankingLogType
	{
		get
		{
			return m_ScoreItem.RankingLogType;
		}
		set
		{
			m_ScoreItem.RankingLogType = value;
		}
	}

	public bool IsExistReplayText
	{
		get
		{
			return m_ScoreItem.IsExistReplayText;
		}
		set
		{
			m_ScoreItem.IsExistReplayText = value;
		}
	}

	public override void SetInfo(APIStructures.EventRankerInfo _info)
	{
		m_ScoreItem.SetInfo(_info);
	}

	public void Flip()
	{
		m_ScoreItem.Flip();
	}

	private void Update()
	{
		m_ScoreItem.Update();
	}
}
