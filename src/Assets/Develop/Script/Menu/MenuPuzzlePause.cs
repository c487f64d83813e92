/*
 * Runs the in-puzzle pause menu. It offers how-to, retry, retry through a rewarded video, and
 * quit, plus BGM and SE toggles. Retry asks for confirmation showing the stage's heart cost, then
 * reopens the normal or event stage select and restarts the puzzle from the player's choice. The
 * toggles keep a local bool array mirrored into the knob sprites and written straight into the
 * settings.
 */
using System;
using UnityEngine;

public class MenuPuzzlePause : MenuContentBase
{
	/// <summary>
	/// The enum values match the indices used in m_knobState and the Knob array: BGM is 0 and SE is
	/// 1.
	/// </summary>
	private enum KNOB_INDEX
	{
		BGM,
		SE,
		MAX
	}

	[Serializable]
	private class Objects
	{
		public KnobObject[] Knob;
	}

	[Serializable]
	private class KnobObject
	{
		public UISprite KnobOn;

		public UISprite KnobOff;

		public void On()
		{
			KnobOn.gameObject.SetActive(true);
			KnobOff.gameObject.SetActive(false);
		}

		public void Off()
		{
			KnobOn.gameObject.SetActive(false);
			KnobOff.gameObject.SetActive(true);
		}
	}

	[SerializeField]
	private Objects m_Objects;

	/// <summary>
	/// The current on/off state for each knob, loaded from the settings in Start.
	/// </summary>
	private bool[] m_knobState;

	/// <summary>
	/// Start must run before either knob click, because the click handlers index this array.
	/// </summary>
	private void Start()
	{
		m_knobState = new bool[2];
		m_knobState[0] = PlayData.SettingStatus.IsPlayBGM;
		m_knobState[1] = PlayData.SettingStatus.IsPlaySE;
		SetupKnob();
	}

	private void OnClickButtonHowTo()
	{
		MenuUtil.ShowHowToWindow();
	}

	/// <summary>
	/// The heart cost is 0 when the stage data is not found. A zero cost uses text entry 3;
	/// otherwise entry 1 is formatted with the cost. On confirmation, a normal stage reopens its
	/// stage select and retries with the submission IDs chosen there, while any other category
	/// reopens the event select and retries with null. Both selects mark the caller window to be
	/// killed, and the select callback always returns true.
	/// </summary>
	private void OnClickButtonRetry(CommonButton.ClickArg _arg)
	{
		int stageMastersID = PuzzleManager.GetInstance().StageMastersID;
		StageConfig.eCategory stageCategory = PuzzleManager.GetInstance().StageCategory;
		int useHeartNum = 0;
		StageMastersBase stageMastersBase = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(stageMastersID, stageCategory);
		if (stageMastersBase != null)
		{
			useHeartNum = stageMastersBase.SpendHeart;
		}
		string textBody;
		if (useHeartNum == 0)
		{
			textBody = GameDataManager.SystemText.SearchTextString("win_pzl_reset_use", 3);
		}
		else
		{
			textBody = GameDataManager.SystemText.SearchTextString("win_pzl_reset_use", 1);
			textBody = string.Format(textBody, useHeartNum);
		}
		MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting
		{
			text_body = textBody,
			is_immediate = true,
			on_select = delegate(bool x)
			{
				if (x)
				{
					PuzzleManager pzl_mngr = PuzzleManager.GetInstance();
					if (pzl_mngr.StageCategory == StageConfig.eCategory.NORMAL)
					{
						MenuUtil.ShowNormalStageSelectMenu(pzl_mngr.StageMastersID, delegate(MenuStageSelectBase y)
						{
							if (y != null && y.IsSelectedPlay)
							{
								pzl_mngr.Retry(y.SelectedSubmissionIDArray, false);
							}
						}, delegate(MenuStageSelect y)
						{
							y.KillCallerWindow = true;
						}, MenuManager.ePriority.NEXT);
					}
					else
					{
						MenuUtil.ShowEventStageSelectMenu(PlayData.StageStatus.EventInfo, delegate(MenuStageSelectBase y)
						{
							if (y != null && y.IsSelectedPlay)
							{
								pzl_mngr.Retry(null, false);
							}
						}, delegate(MenuStageSelectEvent y)
						{
							y.KillCallerWindow = true;
						}, MenuManager.ePriority.NEXT);
					}
				}
				return true;
			}
		});
	}

	/// <summary>
	/// If ads are unavailable, or ShowV4VC returns false after the player agrees, the same
	/// not-available dialog is shown. The result callback is registered just before the video is
	/// shown.
	/// </summary>
	private void OnClickButtonRetryVideo(CommonButton.ClickArg _arg)
	{
		AdManager instance = AbstractManager<AdManager>.GetInstance();
		if (instance.IsAvailable)
		{
			MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting
			{
				text_id = "retry_ad",
				priority = MenuManager.ePriority.IMMEDIATE,
				win_type = CommonWindow.eWinType.YesClose,
				on_sel_closed = delegate(bool _sel)
				{
					if (_sel)
					{
						instance.OnV4VCResult = OnV4VCResult;
						bool flag = instance.ShowV4VC(false);
						if (!flag)
						{
							MenuUtil.ShowTextDialog("ad_not_available_video", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes, null);
						}
					}
				}
			});
		}
		else
		{
			MenuUtil.ShowTextDialog("ad_not_available_video", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes, null);
		}
	}

	/// <summary>
	/// On success, a dialog is shown and, once it closes, the puzzle retries with the default
	/// submission items and true as the second argument. On failure, only a failure dialog appears.
	/// </summary>
	private void OnV4VCResult(bool _is_success, string _name, int _amount)
	{
		if (_is_success)
		{
			MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting
			{
				text_id = "retry_ad_success",
				priority = MenuManager.ePriority.IMMEDIATE,
				win_type = CommonWindow.eWinType.Yes,
				on_setup = delegate(MenuManager.MenuInfo x)
				{
					CommonWindow commonWindow = x.menu as CommonWindow;
					commonWindow.PopNumYes = 2;
				},
				on_closed = delegate
				{
					PuzzleManager.GetInstance().Retry(PuzzleConfig.DEFAULT_SUBMISSION_ITEM_SELECT, true);
				}
			});
		}
		else
		{
			MenuUtil.ShowTextDialog("ad_play_video_failed", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes, null);
		}
	}

	/// <summary>
	/// Confirming the quit dialog calls Giveup. PopNumYes is set to 2 when the window is set up.
	/// </summary>
	private void OnClickButtonQuit(CommonButton.ClickArg _arg)
	{
		MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting
		{
			text_id = "win_pzl_quit",
			is_immediate = true,
			on_setup = delegate(MenuManager.MenuInfo x)
			{
				CommonWindow commonWindow = x.menu as CommonWindow;
				commonWindow.PopNumYes = 2;
			},
			on_sel_closed = delegate(bool x)
			{
				if (x)
				{
					PuzzleManager.GetInstance().Giveup();
				}
			}
		});
	}

	/// <summary>
	/// Flips the BGM state, updates its knob sprite and writes the new value to the settings right
	/// away. OnClickKnobSE does the same for index 1.
	/// </summary>
	private void OnClickKnobBGM()
	{
		int num = 0;
		bool flag = !m_knobState[num];
		m_knobState[num] = flag;
		if (flag)
		{
			m_Objects.Knob[num].On();
		}
		else
		{
			m_Objects.Knob[num].Off();
		}
		PlayData.SettingStatus.IsPlayBGM = flag;
	}

	private void OnClickKnobSE()
	{
		int num = 1;
		bool flag = !m_knobState[num];
		m_knobState[num] = flag;
		if (flag)
		{
			m_Objects.Knob[num].On();
		}
		else
		{
			m_Objects.Knob[num].Off();
		}
		PlayData.SettingStatus.IsPlaySE = flag;
	}

	/// <summary>
	/// Every knob is reset to off first, then knobs whose state is true are turned on. The Knob
	/// array must have at least as many entries as m_knobState (2), or indexing fails.
	/// </summary>
	private void SetupKnob()
	{
		for (int i = 0; i < m_Objects.Knob.Length; i++)
		{
			m_Objects.Knob[i].Off();
		}
		for (int j = 0; j < m_knobState.Length; j++)
		{
			if (m_knobState[j])
			{
				m_Objects.Knob[j].On();
			}
		}
	}
}
