/*
 * Fills a ranking selector with one button for the current event and up to three for earlier
 * events, each labelled with an event id, a banner and its open and close dates. Setup takes the
 * current event stage id and gets the earlier ids by subtracting 1, 2 and 3. The same comparisons
 * set the enable flags that the click handlers check before opening a ranking window. Banner loads
 * started in SetEventInfo leave their handles in m_BannerResHandles, which OnDestroy unloads.
 */
using UnityEngine;

public class MenuRankingSelectorContent : MenuContentBase
{
	[System.Serializable]
	private class EventRankingButton
	{
		public GameObject m_Root;

		public LoadingIcon m_TextureBanner;

		public UILabel m_LabelEventName;

		public UILabel m_LabelPublishDate;

		public void SetActive(bool enable)
		{
			m_Root.SetActive(enable);
		}

		public void SetText(string _text)
		{
			m_LabelEventName.text = _text;
		}
	}

	[System.Serializable]
	private class Objects
	{
		public EventRankingButton m_CurrentEventRankingButton;

		public EventRankingButton[] m_PastEventRankingButton;

		public MenuConveyor m_Conveyor;
	}

	[SerializeField]
	private Objects m_Objects;

	private bool m_RankingDataEnableCurrent;

	/// <summary>
	/// One flag per past button; index i is enabled when the current id is greater than i + 1.
	/// </summary>
	private bool[] m_RankingDataEnablePast = new bool[PAST_RANKING_DATA_COUNT];

	/// <summary>
	/// Slot 0 holds the current event's banner handle and slots 1 to 3 hold the past events'
	/// handles, matching the _ranking_idx that Setup passes to SetEventInfo.
	/// </summary>
	private int[] m_BannerResHandles = new int[PAST_RANKING_DATA_COUNT + 1];

	private static readonly int PAST_RANKING_DATA_COUNT = 3;

	/// <summary>
	/// Each click handler opens the ranking window for its own log type only when Setup enabled
	/// that button; Past1 to Past3 map to BEFORE_ONE to BEFORE_THREE.
	/// </summary>
	private void OnButtonClickToday(CommonButton.ClickArg _arg)
	{
		if (m_RankingDataEnableCurrent)
		{
			MenuUtil.ShowEventRankingWindow(APIStructures.eRankingLogType.CURRENT);
		}
	}

	private void OnButtonClickPast1(CommonButton.ClickArg _arg)
	{
		if (m_RankingDataEnablePast[0])
		{
			MenuUtil.ShowEventRankingWindow(APIStructures.eRankingLogType.BEFORE_ONE);
		}
	}

	private void OnButtonClickPast2(CommonButton.ClickArg _arg)
	{
		if (m_RankingDataEnablePast[1])
		{
			MenuUtil.ShowEventRankingWindow(APIStructures.eRankingLogType.BEFORE_TWO);
		}
	}

	private void OnButtonClickPast3(CommonButton.ClickArg _arg)
	{
		if (m_RankingDataEnablePast[2])
		{
			MenuUtil.ShowEventRankingWindow(APIStructures.eRankingLogType.BEFORE_THREE);
		}
	}

	/// <summary>
	/// Releases the banner handles stored by SetEventInfo.
	/// </summary>
	private void OnDestroy()
	{
		int arrayLength = Utility.GetArrayLength(m_BannerResHandles);
		for (int i = 0; i < arrayLength; i++)
		{
			GameResourceManager.Unload(m_BannerResHandles[i]);
		}
	}

	/// <summary>
	/// Example: an id of 5 enables the current button and all three past ones, which show events 4,
	/// 3 and 2. An id of 2 enables the current button and only the first past button, which shows
	/// event 1. An id of 0 leaves the current button visible but relabels it with text index 3, and
	/// hides every past button.
	/// </summary>
	public void Setup(int _curEventStageMastersId)
	{
		string text = GameDataManager.SystemText.SearchTextString("win_cnt_Data", 3);
		m_RankingDataEnableCurrent = _curEventStageMastersId > 0;
		m_RankingDataEnablePast[0] = _curEventStageMastersId > 1;
		m_RankingDataEnablePast[1] = _curEventStageMastersId > 2;
		m_RankingDataEnablePast[2] = _curEventStageMastersId > 3;
		if (m_RankingDataEnableCurrent)
		{
			SetEventInfo(m_Objects.m_CurrentEventRankingButton, _curEventStageMastersId, 0);
		}
		else
		{
			m_Objects.m_CurrentEventRankingButton.SetText(text);
		}
		// The flag array holds three entries, so the serialized past-button array must not be
		// longer than that.
		for (int i = 0; i < m_Objects.m_PastEventRankingButton.Length; i++)
		{
			bool flag = m_RankingDataEnablePast[i];
			EventRankingButton eventRankingButton = m_Objects.m_PastEventRankingButton[i];
			eventRankingButton.SetActive(flag);
			if (flag)
			{
				int num = i + 1;
				SetEventInfo(eventRankingButton, _curEventStageMastersId - num, num);
			}
		}
		// Runs after the past buttons have been shown or hidden, so the conveyor works from the
		// final set of buttons.
		m_Objects.m_Conveyor.CalculateScrollRange();
	}

	/// <summary>
	/// The event stage is looked up under the DAILY category. If the result is not an
	/// EventStageMasters, no banner is loaded and the date label is hidden, but the id label is
	/// still set.
	/// </summary>
	private void SetEventInfo(EventRankingButton _event, int _eventStageMastersId, int _ranking_idx)
	{
		string text = GameDataManager.SystemText.SearchTextString("win_cnt_Data", 2);
		string text2 = string.Format(text, _eventStageMastersId);
		_event.SetText(text2);
		EventStageMasters eventStageMasters = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(_eventStageMastersId, StageConfig.eCategory.DAILY) as EventStageMasters;
		if (eventStageMasters != null)
		{
			LoadingIcon loading_icon = _event.m_TextureBanner;
			int mapId = eventStageMasters.MapId;
			// An index past the end of the handle array skips the banner load and leaves the icon
			// untouched.
			if (_ranking_idx < Utility.GetArrayLength(m_BannerResHandles))
			{
				loading_icon.Begin(new Vector2(80f, 80f), AbstractManager<MenuManager>.GetInstance().LoadingTexture);
				m_BannerResHandles[_ranking_idx] = GameResourceManager.LoadFromCacheOrDownload<UnityEngine.Object>(AssetVersionConfig.eAssetType.EVENT_RANKING_BANNER, mapId, eResGroup.None, delegate(UnityEngine.Object _tex)
				{
					if (_event != null && _event.m_TextureBanner != null && _tex != null)
					{
						loading_icon.End(_tex as UnityEngine.Texture, false);
					}
				});
			}
			_event.m_LabelPublishDate.gameObject.SetActive(true);
			string monthDayHourMinutes = GameUtility.GetMonthDayHourMinutes(eventStageMasters.OpenDatetime);
			string monthDayHourMinutes2 = GameUtility.GetMonthDayHourMinutes(eventStageMasters.CloseDatetime);
			// Text index 12 is a format that takes the formatted open and close times as its two
			// arguments.
			string text3 = GameDataManager.SystemText.SearchTextString("win_cnt_Data", 12);
			_event.m_LabelPublishDate.text = string.Format(text3, monthDayHourMinutes, monthDayHourMinutes2);
		}
		else
		{
			_event.m_LabelPublishDate.gameObject.SetActive(false);
		}
	}
}
