/*
 * Runs the options menu. BGM and SE toggle knobs write straight into PlayData.SettingStatus. The
 * Twitter and Facebook knobs link or unlink the account through queued SNS tasks, and the
 * remaining buttons open info windows or external pages. Setup must run before any knob click,
 * because it allocates m_knobState from the saved settings and paints the knob sprites. Awake
 * snapshots the player name and avatar number, and when the menu is asked to close,
 * OnSelectInterrupt compares them and posts the profile to the server if either changed. Sound
 * setting changes are saved once, in OnDestroy.
 */
using System;

using UnityEngine;

public class MenuOptionContent : MenuContentBase
{
	[Serializable]
	private class KnobObject
	{
		public UISprite KnobOn = null;
		public UISprite KnobOff = null;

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

	[Serializable]
	private class Objects
	{
		/// <summary>
		/// Indexed by KNOB_INDEX, so the inspector array must list BGM, SE, TWITTER and FACEBOOK in
		/// that order.
		/// </summary>
		public KnobObject[] Knob = null;
	}

	/// <summary>
	/// MAX sizes m_knobState. A new knob needs a value before MAX and an inspector entry at the
	/// same index.
	/// </summary>
	private enum KNOB_INDEX
	{
		BGM,
		SE,
		TWITTER,
		FACEBOOK,
		MAX
	}

	// あそびかたは現状要素が増えない可能性があり増える場合にどう実装が増えるか不明な為、
	// とりあえず個別関数にしておく
	// ボタンインデックスを整数で指定する形で実装しておくと
	// ボタンの追加、ウィンドウ構造の変更にも柔軟に対応できる
	private enum BUTTON_INDEX
	{
		HOWTO,
		NEWS,
		HELP,
        PRESENT_CODE,
        PURCHASE_INFO,
		CREDIT,
		MAX
	}

	[SerializeField]
	private Objects m_Objects = null;

	/// <summary>
	/// Logical on/off per knob, kept in step with the visible sprite; null until Setup runs.
	/// </summary>
	private bool[] m_knobState;
	private TaskManager m_task_manager;

    // ユーザ名＆画像番号通信で必要な情報.
    private string m_pre_changed_name;
    /// <summary>
    /// Snapshot taken in Awake; OnSelectInterrupt compares against it to decide whether a profile
    /// post is needed.
    /// </summary>
    private int m_pre_changed_avatar_no;

	/// <summary>
	/// Set only by the BGM and SE handlers, so changing an SNS knob alone does not make OnDestroy
	/// save.
	/// </summary>
	private bool m_is_need_save;

	public MenuOptionContent()
	{
	}

	// BGMノブがクリック.
	public void OnClickKnobBGM()
	{
		// Flips the knob and stores the new value in the settings; writing to disk waits until
		// OnDestroy.
		var is_on = SwitchKnobState(KNOB_INDEX.BGM);
		PlayData.SettingStatus.IsPlayBGM = is_on;

		m_is_need_save = true;
	}

	// SEノブがクリック.
	public void OnClickKnobSE()
	{
		var is_on = SwitchKnobState(KNOB_INDEX.SE);
		PlayData.SettingStatus.IsPlaySE = is_on;

		m_is_need_save = true;
	}

	// Twitterノブがクリック.
	public void OnClickKnobTwitter()
	{
		SwitchSNS(SNSStatus.eAccountType.TWITTER);
	}

	// Facebookノブがクリック.
	public void OnClickKnobFacebook()
	{
		SwitchSNS(SNSStatus.eAccountType.FACE_BOOK);
	}

	// ノブ状態切り替え.
	private bool SwitchKnobState(KNOB_INDEX _knob)
	{
		int index = (int)_knob;
		// Example: a knob that is on (true) becomes false, SetKnobState calls Off() to swap the
		// sprites, and false is returned to the caller.
		bool next_state = !m_knobState[index];
		SetKnobState(_knob, next_state);
		return next_state;
	}

	// ノブ状態変更.
	private void SetKnobState(KNOB_INDEX _knob, bool _state)
	{
		int index = (int)_knob;
		// State and sprites change together, so the next SwitchKnobState reads what the player
		// currently sees.
		m_knobState[index] = _state;
		if( _state )
		{
			m_Objects.Knob[index].On();
		}
		else
		{
			m_Objects.Knob[index].Off();
		}
	}


	// 遊び方情報ウィンドウボタンクリック.
	public void OnClickButtonRule( MenuLauncher.AgentArg _arg )
	{
		MenuUtil.ShowHowToWindow();
	}

	// お知らせボタンクリック.
	public void OnClickButtonNews(CommonButton.ClickArg _arg)
	{
		Application.OpenURL("http://game-support.example/#noticepc");
	}

	// ヘルプボタンクリック.
	public void OnClickButtonHelp(CommonButton.ClickArg _arg)
	{
		Application.OpenURL("http://game-support.example/contact/qa.php");
	}

    // プレゼントコード紐付けメニューボタンクリック.
    public void OnClickButtonPresentCode(MenuLauncher.AgentArg _arg)
    {
        MenuUtil.ShowPresentCodeWindow();
    }

	// 特定商法取引法表示ボタンクリック.
	public void OnClickButtonPurchaseInfo(MenuLauncher.AgentArg _arg)
	{
		MenuUtil.ShowPurchaseInfoWindow();
	}

	// サポートサイトボタンクリック.
	public void OnClickButtonSupport(CommonButton.ClickArg _arg)
	{
        // Only the name is URL-escaped. The SNS IDs go in unchanged, with "none" standing in for
        // an empty one.
        string name = WWW.EscapeURL(PlayData.PlayerData.Name);
        string tw_id = string.IsNullOrEmpty (PlayData.SNSStatus.TwitterID) ? "none" : PlayData.SNSStatus.TwitterID;
        string fb_id = string.IsNullOrEmpty (PlayData.SNSStatus.FacebookID) ? "none" : PlayData.SNSStatus.FacebookID;
        string url = string.Format("http://game-support.example/contact/?id={0}&name={1}&tw_id={2}&fb_id={3}", PlayData.NetworkStatus.DisplayUserID, name, tw_id, fb_id);
		Application.OpenURL(url);
	}

	// プライバシーポリシーボタンクリック.
	public void OnClickButtonPlivacyPolicy(CommonButton.ClickArg _arg)
	{
		Application.OpenURL("http://company.example/privacy_policy.html");
	}

	// 利用規約ボタンクリック.
	public void OnClickButtonTOS(CommonButton.ClickArg _arg)
	{
		Application.OpenURL("http://game-support.example/contact/tou.php");
	}

	// クレジット表記ボタンクリック.
	public void OnClickButtonCredit(CommonButton.ClickArg _arg)
	{
		Application.OpenURL("http://game-support.example/contact/credit.php");
	}

	// タイトル戻るボタンクリック.
	public void OnClickButtonGotoTitle(MenuLauncher.AgentArg _arg)
	{
		// タイトルに戻る.
		AbstractManager<SceneManager>.GetInstance().ChangeScene(SceneManager.eSceneType.Title);
	}

    // 閉じる処理.
    public override bool OnSelectInterrupt(ref bool _sel)
    {
        string name = PlayData.PlayerData.Name;
        int avatar_no = PlayData.PlayerData.AvaterNo;

		// A new name or a new avatar number is enough to need the server call.
		bool is_api_recv = 		!string.Equals(m_pre_changed_name, name) || !(m_pre_changed_avatar_no == avatar_no);
        if (is_api_recv) 
        { 
            PostSetProfile(name, avatar_no);
        }

		// The result is the inverse of whether a post went out. When a post is sent,
		// OnSuccessSetProfile later calls Close(1) itself.
		return !is_api_recv;
	}

	private void Awake()
	{
		m_task_manager = new TaskManager();
		m_is_need_save = false;

		// Records the profile as it was on open, for OnSelectInterrupt to compare against.
		m_pre_changed_name = PlayData.PlayerData.Name;
		m_pre_changed_avatar_no = PlayData.PlayerData.AvaterNo;
	}

	private void OnDestroy()
	{
		// 閉じる時にセーブが必要な場合セーブ.
		if(m_is_need_save)
		{
			// Saves once on destruction rather than on every toggle.
			SaveData.Save(true);
		}
	}

	// 初期化.
	public void Setup()
	{
		SettingStatus setting = PlayData.SettingStatus;
		SNSStatus sns_status = PlayData.SNSStatus;

		// Sized by KNOB_INDEX.MAX. An SNS knob starts on only if its account type is the one
		// currently linked, so at most one of them is on.
		m_knobState = new bool[(int)KNOB_INDEX.MAX];
		m_knobState[(int)KNOB_INDEX.BGM] = setting.IsPlayBGM;
		m_knobState[(int)KNOB_INDEX.SE] = setting.IsPlaySE;
		m_knobState[(int)KNOB_INDEX.TWITTER] = sns_status.AccountType == SNSStatus.eAccountType.TWITTER;
		m_knobState[(int)KNOB_INDEX.FACEBOOK] = sns_status.AccountType == SNSStatus.eAccountType.FACE_BOOK;

		SetupKnob();
		SetupButton();
	}

	// ノブ初期化.
	private void SetupKnob()
	{
		// いったんOFF.
		int num = m_Objects.Knob.Length;
		// Every inspector knob is switched off first, so only entries whose state is true end up
		// on.
		for(int i = 0;i < num;++i)
		{
			m_Objects.Knob[i].Off();
		}

		// 設定に蓄えている情報を適用.
		int knob_num = m_knobState.Length;
		// m_Objects.Knob needs at least KNOB_INDEX.MAX entries, because this loop indexes it by
		// m_knobState.
		for(int i = 0;i < knob_num;++i)
		{
			if(m_knobState[i])
			{
				m_Objects.Knob[i].On();
			}	
		}	
	}

	// ボタン初期化.
	private void SetupButton()
	{
	}

	// SNSアカウント切り替え.
	private void SwitchSNS(SNSStatus.eAccountType _account_type)
	{
		SNS.eProvider current_provider = SNSStatus.ConvertAccountTypeToProvider( PlayData.SNSStatus.AccountType );
		SNS.eProvider target_provider = SNSStatus.ConvertAccountTypeToProvider(_account_type);

		// Tapping an account other than the linked one links that account; tapping the linked one
		// unlinks it.
		if(PlayData.SNSStatus.AccountType != _account_type)
		{
			int pre_sns_user_id = PlayData.NetworkStatus.UserID;
			m_task_manager.AddTask(new SNSTask.LinkSNSTask(target_provider, (bool x) => 
			{
				if (x) 
				{
					// On success only the new provider's knob is lit. A dialog then sends the
					// player back to the title scene once it is confirmed.
					SetKnobState(KNOB_INDEX.TWITTER, SNS.eProvider.TWITTER == target_provider);
					SetKnobState(KNOB_INDEX.FACEBOOK, SNS.eProvider.FACEBOOK == target_provider);
                    MenuUtil.ShowTextDialog ("win_cnt_linked_other_sns", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes
                        , () => { AbstractManager<SceneManager>.GetInstance ().ChangeScene(SceneManager.eSceneType.Title); }
                    );

				}
			}));	
		}
		else
		{
			// A successful unlink turns both SNS knobs off and shows the same dialog leading to
			// the title. On failure the knobs are left as they were.
			m_task_manager.AddTask(new SNSTask.UnLinkSNSTask((bool x)=>
			{
				if(x)
				{
					// 連携解除した時は未連携にする
					SetKnobState(KNOB_INDEX.TWITTER, false);
					SetKnobState(KNOB_INDEX.FACEBOOK, false);

                    MenuUtil.ShowTextDialog ("win_cnt_linked_other_sns", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes
                        , () => { AbstractManager<SceneManager>.GetInstance ().ChangeScene(SceneManager.eSceneType.Title); }
                    );
                }
			}));
		}

		// Advances the queue once right away instead of waiting for this frame's Update.
		m_task_manager.Update();
	}

    /// <summary>
    /// Sends the name and avatar number as a SetProfilePost through a new ConnectionClient. Success
    /// closes the menu; a cancel leaves it open.
    /// </summary>
    private void PostSetProfile(string _name, int _avatar_no)
    {
        ConnectionClient client = new ConnectionClient();

        // アカウント切り替え通知.
        SetProfilePost req_setprofile = new SetProfilePost();
        req_setprofile.OnReceivedResponseEvent = client.OnReceivedPostResult;
        req_setprofile.SetName(_name);
        req_setprofile.SetAvatarNo(_avatar_no);
        client.OnSuccessEvent = OnSuccessSetProfile;
        client.OnCancelEvent = OnCancelSetProfile;
        client.WWWPost(req_setprofile, req_setprofile, true, 1f);
    }

    private void OnSuccessSetProfile(WWWReceivedBaseModel _receive)
    {
		// This is the close that OnSelectInterrupt held back while the post was pending.
		Close(1);
    }

    /// <summary>
    /// Nothing happens here, so the menu stays open. A later close attempt compares against the
    /// same snapshot and posts again.
    /// </summary>
    private void OnCancelSetProfile(WWWReceivedBaseModel _receive)
    {
    }
    private void OnOfflineSetProfile()
    {
		Close(1);
    }

	private void Update ()
	{
		// Drives the queued SNS tasks every frame.
		m_task_manager.Update();
	}
}
