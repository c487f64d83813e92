/*
 * Shows one entry of a crown ranking: the rank, a crown sprite for the top three, the player name,
 * crown count, avatar, progress and the time since the entry was updated. SetInfo fills every
 * widget and then shows either the crown count or the progress text, based on a view type kept on
 * the entry itself; SwitchObject toggles between the two. Update refreshes the elapsed-time label
 * once for each change in server time.
 */
using UnityEngine;

public class ScoreItemCrown : ConveyorItemBase<MenuRankingCrownContent.CrownRankerInfoEx>
{
	public enum eViewType
	{
		CROWN,
		PROGRESS,
		NUM
	}

	private static readonly string[] CROWN_SPRITE_NAME_ARRAY = new string[3] { "crown", "crown4", "crown3" };

	[SerializeField]
	private GameObject m_ObjRoot;

	[SerializeField]
	private UILabel m_LabelRank;

	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelCrown;

	[SerializeField]
	private UISprite m_SpriteCrownBack;

	[SerializeField]
	private AvatarIcon m_AvatarIcon;

	[SerializeField]
	private UISprite m_SpriteCrown;

	[SerializeField]
	private UILabel m_LabelProgress;

	[SerializeField]
	private GameObject[] m_SwitchableObjectArray;

	[SerializeField]
	private UILabel m_LabelUpdateTime;

	private MenuRankingCrownContent.CrownRankerInfoEx m_info;

	private eViewType m_view_type;

	private static readonly int DEFAULT_CROWN_BACK_WIDTH = 90;

	private long m_update_date_time;

	private long m_now_date_time;

	/// <summary>
	/// The row stays hidden until SetInfo gives it data.
	/// </summary>
	private void Awake()
	{
		m_ObjRoot.SetActive(false);
	}

	public override void SetInfo(MenuRankingCrownContent.CrownRankerInfoEx _info)
	{
		m_ObjRoot.SetActive(true);
		m_AvatarIcon.gameObject.SetActive(true);
		int index = 1;
		m_view_type = eViewType.CROWN;
		string text = GameDataManager.SystemText.SearchTextString("win_cnt_ranking_crown", 5);
		// A null entry, or a rank of 0 or less, is shown as a placeholder row with the
		// invalid-value text and the local player's name.
		if (_info != null && _info.OrderNo > 0)
		{
			m_info = _info;
			m_update_date_time = Eclair.UnixTime.DateTimeToUnixTime(_info.UpdateDateTime, false);
			bool flag = _info.OrderNo <= 3;
			m_SpriteCrown.gameObject.SetActive(flag);
			if (flag)
			{
				// Ranks 1 to 3 map to array indexes 0 to 2, so rank 2 uses "crown4".
				m_SpriteCrown.spriteName = CROWN_SPRITE_NAME_ARRAY[_info.OrderNo - 1];
			}
			m_LabelRank.text = _info.OrderNo + text;
			m_LabelName.text = _info.PlayerName;
			m_LabelCrown.text = _info.CrownCount.ToString();
			UpdateUpdateDatetime(true);
			// Progress names the world after the one the entry records, clamped by StageConfig;
			// placeholder rows keep world 1.
			index = GameDataManager.StageConfig.ClampWorldMastersId(_info.WorldMastersID + 1);
			m_view_type = _info.ViewType;
		}
		else
		{
			m_SpriteCrown.gameObject.SetActive(false);
			m_info = _info;
			m_update_date_time = 0L;
			string invalidValueText = GameUtility.GetInvalidValueText();
			m_LabelRank.text = invalidValueText + text;
			m_LabelName.text = PlayData.PlayerData.Name;
			m_LabelCrown.text = invalidValueText;
			m_LabelUpdateTime.text = string.Empty;
		}
		// Widens the crown background to fit the count label by converting the label width into
		// the background's scale. For example, a 40-wide label at x-scale 1 over a background at
		// x-scale 0.5 gives 90 + 80 = 170.
		m_SpriteCrownBack.width = DEFAULT_CROWN_BACK_WIDTH + (int)(m_LabelCrown.cachedTransform.localScale.x / m_SpriteCrownBack.cachedTransform.localScale.x * (float)m_LabelCrown.width);
		// Entries without an account id use a numbered avatar, which is the local player's when
		// there is no entry; other entries load the SNS icon for their account.
		if (_info == null || string.IsNullOrEmpty(_info.AccountID))
		{
			m_AvatarIcon.Setup((_info != null) ? _info.AvatarNo : PlayData.PlayerData.AvaterNo);
		}
		else
		{
			m_AvatarIcon.Setup(PlayData.SNSStatus.AccountType, _info.AccountID, SNS.eIconSize.MEDIUM);
		}
		string text2 = string.Empty;
		WorldMasters worldMasters = GameDataManager.StageConfig.SeachStageData(index);
		if (worldMasters != null)
		{
			string worldName = worldMasters.WorldName;
			int number = GameDataManager.StageConfig.SearchNumber(worldMasters.Id);
			// Puzzle worlds use text index 6 and other stage types use index 7; both formats take
			// the world name and its number.
			if (worldMasters.Type == StageConfig.eStageType.PUZZLE)
			{
				string text3 = GameDataManager.SystemText.SearchTextString("win_cnt_ranking_crown", 6);
				text2 = string.Format(text3, worldName, number);
			}
			else
			{
				string text4 = GameDataManager.SystemText.SearchTextString("win_cnt_ranking_crown", 7);
				text2 = string.Format(text4, worldName, number);
			}
		}
		m_LabelProgress.text = text2;
		SetView(m_view_type);
	}

	public void SwitchObject()
	{
		if (m_view_type == eViewType.CROWN)
		{
			m_view_type = eViewType.PROGRESS;
		}
		else if (m_view_type == eViewType.PROGRESS)
		{
			m_view_type = eViewType.CROWN;
		}
		SetView(m_view_type);
	}

	/// <summary>
	/// Only the first two switchable objects are changed, one per view type; NUM is not a view. The
	/// chosen type is written back to the entry, so filling the row again from the same entry
	/// restores that view.
	/// </summary>
	private void SetView(eViewType _type)
	{
		int num = (int)_type;
		for (int i = 0; i < 2; i++)
		{
			m_SwitchableObjectArray[i].gameObject.SetActive(num == i);
		}
		if (m_info != null)
		{
			m_info.ViewType = _type;
		}
	}

	public void Update()
	{
		UpdateUpdateDatetime();
	}

	/// <summary>
	/// An update time of 0 marks a placeholder row, and the label is left alone. Otherwise the text
	/// is rebuilt only when forced, or when server time differs from the value cached in
	/// m_now_date_time.
	/// </summary>
	private void UpdateUpdateDatetime(bool _is_force_update = false)
	{
		if (m_update_date_time != 0)
		{
			long serverTime = AbstractManager<TimeManager>.GetInstance().ServerTime;
			bool flag = _is_force_update || serverTime != m_now_date_time;
			if (flag)
			{
				long past_sec = serverTime - m_update_date_time;
				m_LabelUpdateTime.text = GameUtility.GetPastTimeText(past_sec, true);
				m_now_date_time = serverTime;
			}
		}
	}
}
