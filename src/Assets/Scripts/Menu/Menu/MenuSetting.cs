/*
 * Runs a settings panel that opens and closes over the current screen and launches the event,
 * ranking, mail, option and invite windows. Open pushes a MenuManager layer, and in PUZZLE content
 * it also pushes a TimeManager setting with time scale zero; Close pops them. m_is_open stops
 * repeated calls from pushing or popping twice. The settings button ignores clicks while
 * m_is_wait_anm is set. The event button starts a chain: a server request, an optional layout
 * download, stage select, then FieldManager.PlayStage.
 */
using System;
using UnityEngine;

public class MenuSetting : AbstractManager<MenuSetting>
{
	public enum eContent
	{
		TITLE,
		FIELD,
		PUZZLE
	}

	[Serializable]
	private class Objects
	{
		public Animator Animator;

		public Animation[] AnimButtons;

		public CommonButton ButtonQuit;

		public Animation AnimBG;

		public GameObject MailBadge;
	}

	[SerializeField]
	private Objects m_Objects;

	/// <summary>
	/// Must not change to or from PUZZLE while the panel is open, because Close checks it again to
	/// decide whether to pop the time setting that Open pushed.
	/// </summary>
	private eContent m_content;

	private bool m_is_open;

	/// <summary>
	/// Set on each accepted settings-button click and cleared only by OnEndAnimWait; while it is
	/// set, further clicks are ignored.
	/// </summary>
	private bool m_is_wait_anm;

	/// <summary>
	/// Response of the last event-info request, read again by the download and stage-select
	/// callbacks that follow it.
	/// </summary>
	private GetEventInfoReceived m_event_info;

	private static readonly int ANIM_PARAM_HIDE = Animator.StringToHash("Hide");

	private static readonly int ANIM_PARAM_OPEN = Animator.StringToHash("Open");

	private static readonly int ANIM_PARAM_DEFAULT = Animator.StringToHash("Default");

	private eContent Content
	{
		get
		{
			return m_content;
		}
	}

	private void OnClickButtonSettings(CommonButton.ClickArg _arg)
	{
		if (!m_is_wait_anm)
		{
			m_is_wait_anm = true;
			if (m_is_open)
			{
				Close();
			}
			else
			{
				Open();
			}
		}
	}

	/// <summary>
	/// Does nothing outside a puzzle. On confirmation the panel closes first, popping the paused
	/// time setting and the menu layer, and then the puzzle quits.
	/// </summary>
	private void OnClickButtonQuit(CommonButton.ClickArg _arg)
	{
		PuzzleManager pzl_mngr = PuzzleManager.GetInstance();
		if (!(pzl_mngr == null))
		{
			MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting
			{
				text_id = "win_pzl_quit",
				on_sel_closed = delegate(bool x)
				{
					if (x)
					{
						Close();
						pzl_mngr.QuitPuzzle(false, false);
					}
				}
			});
		}
	}

	private void OnClickButtonEvent(CommonButton.ClickArg _arg)
	{
		PostGetEventInfo();
	}

	private void OnClickButtonRanking(MenuLauncher.AgentArg _arg)
	{
		MenuUtil.ShowMenu(_arg.Setting);
	}

	private void OnClickButtonMail(MenuLauncher.AgentArg _arg)
	{
		PostGetMailList();
	}

	private void OnClickButtonOption(MenuLauncher.AgentArg _arg)
	{
		MenuUtil.ShowOptionWindow();
	}

	private void OnClickButtonInvite(MenuLauncher.AgentArg _arg)
	{
		MenuUtil.ShowInviteWindow();
	}

	/// <summary>
	/// Registers for unread-count changes and applies the current count at once, so the badge is
	/// correct before the first change arrives.
	/// </summary>
	private void Start()
	{
		PlayData.PlayerData.SetMailUnreadCountEvent(OnChangeMailUnreadCount);
		OnChangeMailUnreadCount(PlayData.PlayerData.MailUnreadCount);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Passing null unregisters the handler set in Start.
		PlayData.PlayerData.SetMailUnreadCountEvent(null);
	}

	private void OnChangeMailUnreadCount(int _num)
	{
		m_Objects.MailBadge.SetActive(_num > 0);
	}

	private void PostGetEventInfo()
	{
		ConnectionClient connectionClient = new ConnectionClient();
		GetEventInfoPost getEventInfoPost = new GetEventInfoPost();
		getEventInfoPost.OnReceivedResponseEvent = connectionClient.OnReceivedPostResult;
		connectionClient.OnSuccessEvent = OnSuccessGetEventInfo;
		connectionClient.OnCancelEvent = OnCancelGetEventInfo;
		connectionClient.WWWPost(getEventInfoPost, getEventInfoPost, true, 1f);
	}

	/// <summary>
	/// The cast result, which is null for any other response type, is stored here and in
	/// PlayData.StageStatus before the check. The stage menu opens at once only when the saved
	/// version record matches and the layout file is already in the sandbox. Otherwise the file is
	/// downloaded first and the menu opens from OnEndFileDownload.
	/// </summary>
	private void OnSuccessGetEventInfo(WWWReceivedBaseModel _receive)
	{
		m_event_info = _receive as GetEventInfoReceived;
		PlayData.StageStatus.EventInfo = m_event_info;
		if (m_event_info != null)
		{
			APIStructures.StageInfo stageInfo = m_event_info.StageInfo;
			string text = string.Format("{0}{1}", stageInfo.Path, stageInfo.FileName);
			string pATH_PUZZLE_LAYOUT = GameDataManager.PATH_PUZZLE_LAYOUT;
			bool flag = PlayData.FileVersionStatus.IsExistsFile(stageInfo.FileName, stageInfo.Version) && FileDownloader.IsDownloadedFile(text, FileDownloader.eSaveDirectry.SAND_BOX, pATH_PUZZLE_LAYOUT);
			if (flag)
			{
				ShowEventStageMenu();
			}
			else
			{
				FileDownloader.Download(text, FileDownloader.eSaveDirectry.SAND_BOX, pATH_PUZZLE_LAYOUT, true, OnEndFileDownload, true);
			}
		}
	}

	private void OnCancelGetEventInfo(WWWReceivedBaseModel _receive)
	{
	}

	private void OnOfflineGetEventInfo()
	{
		MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting
		{
			text_body = "オフラインには対応していません"
		});
	}

	/// <summary>
	/// On success the new version is recorded and saved before the menu opens, so a later request
	/// finds the file through IsExistsFile. A failed download opens nothing.
	/// </summary>
	private void OnEndFileDownload(bool _is_success, WWW _www)
	{
		if (_is_success)
		{
			APIStructures.StageInfo stageInfo = m_event_info.StageInfo;
			PlayData.FileVersionStatus.SetVersion(stageInfo.FileName, stageInfo.Version);
			SaveData.Save(true);
			ShowEventStageMenu();
		}
	}

	private void ShowEventStageMenu()
	{
		MenuUtil.ShowEventStageSelectMenu(m_event_info, OnClosedStageSelectMenu, null, MenuManager.ePriority.LAST);
	}

	private void OnClosedStageSelectMenu(MenuStageSelectBase _menu_stg_sel)
	{
		// Plays only when the menu exists and reported a play selection; the stage id comes from
		// the stored event info, under the DAILY category.
		if (!(_menu_stg_sel == null) && _menu_stg_sel.IsSelectedPlay)
		{
			FieldManager.GetInstance().PlayStage(m_event_info.StageInfo.StageMastersID, StageConfig.eCategory.DAILY, PuzzleConfig.eMode.PLAY, null);
		}
	}

	private void PostGetMailList()
	{
		ConnectionClient connectionClient = new ConnectionClient();
		GetMailListPost getMailListPost = new GetMailListPost();
		getMailListPost.OnReceivedResponseEvent = connectionClient.OnReceivedPostResult;
		connectionClient.OnSuccessEvent = OnSuccessGetMailList;
		connectionClient.OnCancelEvent = OnCancelGetMailList;
		connectionClient.WWWPost(getMailListPost, getMailListPost, true, 0f);
	}

	/// <summary>
	/// With at least one header the mail window opens. With none, the panel closes before the
	/// empty-mail dialog appears. A response that is not a mail list does nothing.
	/// </summary>
	private void OnSuccessGetMailList(WWWReceivedBaseModel _receive)
	{
		GetMailListReceived getMailListReceived = _receive as GetMailListReceived;
		if (getMailListReceived != null)
		{
			int arrayLength = Utility.GetArrayLength(getMailListReceived.MailHeaderArray);
			if (arrayLength > 0)
			{
				MenuUtil.ShowMailWindow(getMailListReceived.MailHeaderArray);
			}
			else
			{
				Close();
				MenuUtil.ShowTextDialog("mail_empty", MenuManager.ePriority.NEXT, CommonWindow.eWinType.YesClose, null);
			}
		}
	}

	/// <summary>
	/// Closes the panel only when the cancelled response is a mail list.
	/// </summary>
	private void OnCancelGetMailList(WWWReceivedBaseModel _receive)
	{
		GetMailListReceived getMailListReceived = _receive as GetMailListReceived;
		if (getMailListReceived != null)
		{
			Close();
		}
	}

	private void OnOfflineGetMailList()
	{
		APIStructures.MailHeader[] header_arr = new APIStructures.MailHeader[5]
		{
			new APIStructures.MailHeader(1, "おはよう", DateTime.Now, false, 0, DateTime.Now),
			new APIStructures.MailHeader(2, "こんにちは", DateTime.Now, false, 0, DateTime.Now),
			new APIStructures.MailHeader(3, "こんばんは", DateTime.Now, false, 0, DateTime.Now),
			new APIStructures.MailHeader(4, "おやすみ", DateTime.Now, false, 0, DateTime.Now),
			new APIStructures.MailHeader(5, "おはよう", DateTime.Now, false, 0, DateTime.Now)
		};
		MenuUtil.ShowMailWindow(header_arr);
	}

	private void PlayButtonInAnim(int _idx)
	{
		AnimationSampler.Play(m_Objects.AnimButtons[_idx], "in_btn", true, false);
	}

	private void PlayButtonOutAnim(int _idx)
	{
		AnimationSampler.Play(m_Objects.AnimButtons[_idx], "out_btn", true, false);
	}

	private void PlayCloudInAnim()
	{
		AnimationSampler.Play(m_Objects.AnimBG, (string)null, true, false);
	}

	private void PlayCloudOutAnim()
	{
		AnimationSampler.Play(m_Objects.AnimBG, (string)null, false, false);
	}

	private void OnEndAnimWait()
	{
		m_is_wait_anm = false;
	}

	public void SetContent(eContent _cont)
	{
		m_content = _cont;
		switch (_cont)
		{
		case eContent.TITLE:
			SetButtonTitle();
			break;
		case eContent.FIELD:
			SetButtonField();
			break;
		case eContent.PUZZLE:
			SetButtonPuzzle();
			break;
		}
	}

	private void SetButtonTitle()
	{
	}

	private void SetButtonField()
	{
	}

	private void SetButtonPuzzle()
	{
	}

	/// <summary>
	/// If the panel is already open, the push steps are skipped but the animator flags are set
	/// again, so a second Open only reapplies the open state.
	/// </summary>
	public void Open()
	{
		if (!m_is_open)
		{
			if (Content == eContent.PUZZLE)
			{
				TimeManager instance = AbstractManager<TimeManager>.GetInstance();
				instance.PushSetting();
				instance.TimeScale = 0f;
			}
			MenuManager instance2 = AbstractManager<MenuManager>.GetInstance();
			instance2.PushLayer(false);
			instance2.SetLayerMenu(base.gameObject);
		}
		m_is_open = true;
		m_Objects.Animator.SetBool(ANIM_PARAM_DEFAULT, false);
		m_Objects.Animator.SetBool(ANIM_PARAM_OPEN, true);
		Revive();
	}

	/// <summary>
	/// Pops in the reverse order of Open's pushes. When the panel is already closed, only the Open
	/// animator flag is cleared.
	/// </summary>
	public void Close()
	{
		if (m_is_open)
		{
			if (Content == eContent.PUZZLE)
			{
				AbstractManager<TimeManager>.GetInstance().PopSetting();
			}
			MenuManager instance = AbstractManager<MenuManager>.GetInstance();
			instance.PopLayer();
			instance.SetLayerMenu(base.gameObject);
		}
		m_is_open = false;
		m_Objects.Animator.SetBool(ANIM_PARAM_OPEN, false);
	}

	/// <summary>
	/// Closes first, so any pushed layer or time setting is popped, and then sets the Hide flag
	/// that Revive and Open clear.
	/// </summary>
	public void Hide()
	{
		Close();
		m_Objects.Animator.SetBool(ANIM_PARAM_HIDE, true);
	}

	public void Revive()
	{
		m_Objects.Animator.SetBool(ANIM_PARAM_HIDE, false);
	}
}
