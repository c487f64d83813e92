/*
 * Holds the widgets of one event ranking row and fills them from an EventRankerInfo, spreading the
 * values across flip pages that are shown one at a time. Page 0 holds the name, the moves and the
 * update-time label; page 1 holds the rotation, move and gimmick counts. Flip cycles through the
 * pages. Update, which the owning component must call each frame, refreshes the update-time label
 * as elapsed time for the current ranking or as a fixed date for past rankings.
 */
using System;
using UnityEngine;

[Serializable]
public class ScoreItemImpl
{
	[Serializable]
	private class FlipObject
	{
		/// <summary>
		/// Objects of one page, switched on and off together.
		/// </summary>
		public GameObject[] m_content;

		public void SetActive(bool flag)
		{
			for (int i = 0; i < m_content.Length; i++)
			{
				m_content[i].SetActive(flag);
			}
		}
	}

	[SerializeField]
	private GameObject m_ObjRoot;

	[SerializeField]
	private UILabel m_LabelRank;

	[SerializeField]
	private AvatarIcon m_AvatarIcon;

	[SerializeField]
	private UISprite m_SpriteCrown;

	[SerializeField]
	private FlipObject[] m_FlipObject;

	[SerializeField]
	private GameObject m_ObjReplay;

	[HideInInspector]
	[SerializeField]
	private APIStructures.eRankingLogType m_log_type;

	[HideInInspector]
	[SerializeField]
	private bool m_is_exist_replay_text;

	private int m_page;

	private static readonly string[] CROWN_SPRITE_NAME_ARRAY = new string[3] { "crown", "crown4", "crown3" };

	private long m_update_date_time;

	private long m_now_date_time;

	/// <summary>
	/// The page-0 label that shows the update time, captured by SetInfo for the per-frame refresh.
	/// </summary>
	private UILabel m_label_update_date_time;

	/// <summary>
	/// True only for past ranking logs that also have replay text.
	/// </summary>
	public bool IsShowableReplay
	{
		get
		{
			return m_log_type != APIStructures.eRankingLogType.CURRENT && IsExistReplayText;
		}
	}

	public APIStructures.eRankingLogType RankingLogType
	{
		get
		{
			return m_log_type;
		}
		set
		{
			m_log_type = value;
		}
	}

	public bool IsExistReplayText
	{
		get
		{
			return m_is_exist_replay_text;
		}
		set
		{
			m_is_exist_replay_text = value;
		}
	}

	public void Initialize()
	{
		m_ObjRoot.SetActive(false);
	}

	/// <summary>
	/// Expects at least two pages, each with three children that carry a UILabel in the order read
	/// below; num picks the page and num2 picks the child within it.
	/// </summary>
	public void SetInfo(APIStructures.EventRankerInfo _info)
	{
		int num = 0;
		int num2 = 0;
		m_ObjRoot.SetActive(true);
		for (int i = 0; i < m_FlipObject.Length; i++)
		{
			m_FlipObject[i].SetActive(true);
		}
		string text = GameDataManager.SystemText.SearchTextString("win_cnt_ranking_event", 5);
		string format = GameDataManager.SystemText.SearchTextString("win_cnt_ranking_event", 4);
		// A null entry, or a rank of 0 or less, fills every field with the invalid-value text and
		// the local player's name. The replay object is hidden in both branches.
		if (_info != null && _info.OrderNo > 0)
		{
			m_LabelRank.text = _info.OrderNo + text;
			if (m_ObjReplay != null)
			{
				m_ObjReplay.SetActive(false);
			}
			bool flag = _info.OrderNo <= 3;
			m_SpriteCrown.gameObject.SetActive(flag);
			if (flag)
			{
				// Ranks 1 to 3 pick array indexes 0 to 2.
				m_SpriteCrown.spriteName = CROWN_SPRITE_NAME_ARRAY[_info.OrderNo - 1];
			}
			FlipObject flipObject = m_FlipObject[num];
			flipObject.m_content[num2].GetComponent<UILabel>().text = _info.PlayerName;
			num2++;
			flipObject.m_content[num2].GetComponent<UILabel>().text = string.Format(format, _info.Moves);
			num2++;
			// The update time is converted to Unix seconds once here. The forced refresh fills the
			// label at once instead of waiting for server time to change.
			m_update_date_time = Eclair.UnixTime.DateTimeToUnixTime(_info.UpdateDateTime, false);
			m_label_update_date_time = flipObject.m_content[num2].GetComponent<UILabel>();
			UpdateUpdateDatetime(true);
			num2++;
			num++;
			num2 = 0;
			flipObject = m_FlipObject[num];
			flipObject.m_content[num2].GetComponent<UILabel>().text = _info.RotationCount.ToString();
			num2++;
			flipObject.m_content[num2].GetComponent<UILabel>().text = _info.MoveCount.ToString();
			num2++;
			flipObject.m_content[num2].GetComponent<UILabel>().text = _info.GimmickCount.ToString();
			num2++;
			num++;
			num2 = 0;
		}
		else
		{
			string invalidValueText = GameUtility.GetInvalidValueText();
			m_LabelRank.text = invalidValueText + text;
			m_SpriteCrown.gameObject.SetActive(false);
			if (m_ObjReplay != null)
			{
				m_ObjReplay.SetActive(false);
			}
			FlipObject flipObject2 = m_FlipObject[num];
			flipObject2.m_content[num2].GetComponent<UILabel>().text = PlayData.PlayerData.Name;
			num2++;
			flipObject2.m_content[num2].GetComponent<UILabel>().text = string.Format(format, invalidValueText);
			num2++;
			flipObject2.m_content[num2].GetComponent<UILabel>().text = string.Empty;
			// A zero update time makes the refresh skip, so the cleared label keeps its empty text
			// even if a label reference from an earlier SetInfo remains.
			m_update_date_time = 0L;
			num++;
			num2 = 0;
			flipObject2 = m_FlipObject[num];
			flipObject2.m_content[num2].GetComponent<UILabel>().text = invalidValueText;
			num2++;
			flipObject2.m_content[num2].GetComponent<UILabel>().text = invalidValueText;
			num2++;
			flipObject2.m_content[num2].GetComponent<UILabel>().text = invalidValueText;
			num2++;
			num++;
			num2 = 0;
		}
		if (_info == null || string.IsNullOrEmpty(_info.AccountID))
		{
			m_AvatarIcon.Setup((_info != null) ? _info.AvatarNo : PlayData.PlayerData.AvaterNo);
		}
		else
		{
			m_AvatarIcon.Setup(PlayData.SNSStatus.AccountType, _info.AccountID, SNS.eIconSize.MEDIUM);
		}
		// Every page was activated above; resetting to page 0 hides all pages but the first.
		m_page = 0;
		SetActivePage(m_page);
	}

	/// <summary>
	/// Wraps around: with two pages the page goes 0, 1, 0.
	/// </summary>
	public void Flip()
	{
		m_page++;
		m_page %= m_FlipObject.Length;
		SetActivePage(m_page);
	}

	private void SetActivePage(int page)
	{
		for (int i = 0; i < m_FlipObject.Length; i++)
		{
			m_FlipObject[i].SetActive(false);
		}
		m_FlipObject[page].SetActive(true);
	}

	public void Update()
	{
		UpdateUpdateDatetime();
	}

	/// <summary>
	/// Skips when no label has been captured or the row is a placeholder. The text changes only
	/// when forced, or when server time has moved since the last refresh. The current ranking shows
	/// elapsed seconds as text; past rankings show the update's month, day, hour and minutes, which
	/// do not change.
	/// </summary>
	private void UpdateUpdateDatetime(bool _is_force_update = false)
	{
		if (!(m_label_update_date_time == null) && m_update_date_time != 0)
		{
			long serverTime = AbstractManager<TimeManager>.GetInstance().ServerTime;
			bool flag = _is_force_update || serverTime != m_now_date_time;
			if (flag)
			{
				if (m_log_type == APIStructures.eRankingLogType.CURRENT)
				{
					long past_sec = serverTime - m_update_date_time;
					m_label_update_date_time.text = GameUtility.GetPastTimeText(past_sec, false);
				}
				else
				{
					DateTime date_time = Eclair.UnixTime.UnixTimeToDateTime(m_update_date_time, false);
					m_label_update_date_time.text = GameUtility.GetMonthDayHourMinutes(date_time);
				}
				m_now_date_time = serverTime;
			}
		}
	}
}
