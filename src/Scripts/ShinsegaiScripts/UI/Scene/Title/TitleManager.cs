/*
 * Runs the title scene. OnPreOpenScene loads save data, sets up the network post model, fills the
 * user ID and version labels, starts BGM, loads the title sound bank and rebuilds the status bar
 * and communicating icon, then waits for both loads before enabling the title UI. Button handlers
 * and PressStartSequence queue eEvent values through AddEvent, and each Update turns them into
 * prioritized tasks on the TaskManager before updating it. CHANGE_SCENE leads to ChangeScene,
 * which either resumes a saved puzzle or checks the world map cache before entering the field. The
 * static sm_instance is registered and cleared through the base class's Awake and OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Network;

///*
/// 新世界
/// タイトル
///*/
public class TitleManager : SceneBase {
	public enum eEvent {
		NONE = 0,
		NAME_INPUT,
		SELECT_AVATAR,
		REGISTER,
		LOGIN,
		CHANGE_SCENE,
	}

	/// <summary>
	/// Bank loaded in OnPreOpenScene and unloaded again in OnDestroy.
	/// </summary>
	private static readonly string SND_BNK_TITLE = "title";

	/// <summary>
	/// Typed as SceneBase because the base Awake and OnDestroy take it by ref; GetInstance casts it
	/// and yields null if nothing is registered.
	/// </summary>
	private static SceneBase sm_instance = null;
	public static TitleManager GetInstance()
	{
		return sm_instance as TitleManager;
	}

	[UnityEngine.SerializeField] private UILabel m_LabelUserID;
	[UnityEngine.SerializeField] private UILabel m_LabelVersion;

	//============================================================
	// private variable.
	//============================================================
	private TaskManager m_task_mngr;            // タスクマネージャー

	/// <summary>
	/// Pending events, kept free of duplicates by AddEvent and drained once per frame by
	/// UpdateEvent.
	/// </summary>
	private List<eEvent> m_evt_list = null;

	/// <summary>
	/// Set only in ChangeScenePuzzle; when it stays false, OnPreDeleteScene leaves the BGM playing
	/// into the next scene.
	/// </summary>
	private bool m_needs_stop_bgm;

	//============================================================
	// public / protected functions
	//============================================================
	/** 
	* Awake
	*/
	private void Awake()
	{
		// When base registration fails, the rest is skipped and m_task_mngr and m_evt_list stay
		// null.
		if(!Awake(ref sm_instance)){
			return;
		}

		m_task_mngr = new TaskManager();
		m_evt_list = new List<eEvent>();

		// Save on sleep is turned off while the title is shown and turned back on in OnDestroy.
		PlayData.IsEnableSaveOnSleep = false;
	}

	/**
	* Start.
	*/
	void Start()
	{
	}

	public override IEnumerator OnPreOpenScene()
	{
		var play_data_mngr = AbstractManager<PlayData>.GetInstance();
		play_data_mngr.Initialize();
		SaveData.LoadNetworkData();
		SaveData.LoadGameManagementData();
		SaveData.LoadSNSData();

		// These loads must stay before WWWPostBaseModel.Initialize, which reads the user ID and
		// auth key from PlayData.NetworkStatus.
		SaveData.Load();

		WWWPostBaseModel.Initialize(
			PlayData.NetworkStatus.UserID,
			PlayData.NetworkStatus.AuthKey
			);

		PlayData.SettingStatus.Apply();

		// A user ID of 0 counts as no account, so the label's parent object is hidden instead.
		if(PlayData.NetworkStatus.UserID != 0){
			m_LabelUserID.text = PlayData.NetworkStatus.DisplayUserIDWithHyphen;
		}
		else{
			m_LabelUserID.transform.parent.gameObject.SetActive(false);
		}

		var version_format = GameDataManager.SystemText.SearchTextString("version", 0);
		m_LabelVersion.text = string.Format(version_format, Version.GetVersionText());


		// end.
		bool is_end_create_obj = false;
		bool is_loaded_bgm	= false;

		var snd_mngr = AbstractManager<SoundManager>.GetInstance();
		snd_mngr.PlayBGM(1, 0.5f, 0.0f);
		snd_mngr.Load(
			SND_BNK_TITLE
			,(bool _is_success)=>{
				// The success flag is ignored, so a failed bank load still lets the wait loop end.
				is_loaded_bgm = true;
			}
		);

		// 常駐オブジェクト生成.
		CreateResidentObject(
			()=>{
				is_end_create_obj = true;
			}
		);

		// 待ち.
		while(!is_end_create_obj || !is_loaded_bgm){
			// Polls once per frame until both callbacks have fired; if either never fires, the
			// title UI is never enabled.
			yield return null;
		}

		// 何フレームか待ってから遷移.
		yield return null;
		// Two extra frames pass before the title UI is enabled.
		yield return null;

		UIStateController.SetUIState(
			UIStateController.UIType.TitleUI,
			UIStateController.UIState.Enable
		);
	}

	public override IEnumerator OnPreDeleteScene()
	{
		if(m_needs_stop_bgm){
			var snd_mngr = AbstractManager<SoundManager>.GetInstance();
			// Fades the BGM out and holds scene deletion until it has stopped.
			snd_mngr.StopBGM(0.5f);

			while(snd_mngr.IsPlayingBGM){
				yield return null;
			}
		}
	}

	/**
	* OnDestroy.
	*/
	private void OnDestroy()
	{
		OnDestroy(ref sm_instance);

		PlayData.IsEnableSaveOnSleep = true;
		AbstractManager<SoundManager>.GetInstance().Unload(SND_BNK_TITLE);
	}

	/**
	* スタートボタンが押されたとき
	*/
	private void OnClickButtonStart(CommonButton.ClickArg _arg)
	{
		PressStartSequence();
	}

	// コンバートデータ.
	private void OnClickButtonConvert(CommonButton.ClickArg _arg)
	{
		MenuUtil.ShowMenu(
			new MenuUtil.CommonWindowSetting{
				cont_id		= "win_cnt_SNS_Coop",
			}
		);
	}

	// キャッシュのクリア.
	private void OnClickClearCache(CommonButton.ClickArg _arg)
	{
		MenuUtil.ShowMenu(
			new MenuUtil.CommonWindowSetting{
				text_id		= "cache_clear_confirm",
				win_type	= CommonWindow.eWinType.YesClose,
				on_sel_closed	= (bool x)=>{
					// Master data, stage progress and the Unity asset cache are cleared only when
					// the window reports true.
					if(x){
						// マスターデータのクリア.
						GameDataManager.DeleteMasterAll();
						// 進捗のクリア.
						GameDataManager.DeleteStageData();
						// スマフォキャッシュのクリア.
						UnityEngine.Caching.CleanCache();
					}
				}
			}
		);
	}

	/** 
	* Twitterボタンが押されたとき
	*/
	private void OnClickButtonTwitter(CommonButton.ClickArg _arg)
	{
		// Tapping the button for the linked account unlinks it; tapping any other account links
		// that one.
		SwitchOtherSNSAccount(SNSStatus.eAccountType.TWITTER);
	}

	/** 
	* Facebookボタンが押されたとき
	*/
	private void OnClickButtonFacebook(CommonButton.ClickArg _arg)
	{
		SwitchOtherSNSAccount(SNSStatus.eAccountType.FACE_BOOK);
	}

	/**
	* マスターデータが全部揃っているか確認.
	*/
	private bool CheckExistsMaster()
	{
		return GameDataManager.IsExistsAllMasters();
	}

	/** 
	* 他SNS連携
	*/
	private void SwitchOtherSNSAccount(SNSStatus.eAccountType _account_type)
	{
		// 他SNS連携.
		if(PlayData.SNSStatus.AccountType != _account_type){
			// 連携していない
			// どちらかを連携したいので、確認だけ挟む.
			LinkOtherAccount(_account_type);
		}
		else{
			// 連携済みだったら、クリア.
			AddTask(new SNSTask.UnLinkSNSTask(null), TitleTask.eTitlePrio.LINK_SNS);
		}
	}

	/** 
	* 他SNS連携
	*/
	private void LinkOtherAccount(SNSStatus.eAccountType _account_type)
	{
		var provider_type = SNSStatus.ConvertAccountTypeToProvider(_account_type);
		var sns_connector = AbstractManager<SNS.SNSConnector>.GetInstance();

		// The task is queued at LINK_SNS priority; the provider comes from the account type.
		AddTask(new SNSTask.LinkSNSTask(provider_type, null), TitleTask.eTitlePrio.LINK_SNS);
	}

	//============================================================
	// private functions
	//============================================================

	/**
	* 常駐オブジェクト生成.
	*/
	private void CreateResidentObject(System.Action _on_end)
	{
		int obj_num = 0;
		int create_num = 0;

		// Counts finished creations and calls _on_end once the count reaches obj_num.
		System.Action on_created = ()=>{
			++create_num;
			if(create_num >= obj_num){
				// end.
				_on_end();
			}
		};

		// Assigned after the lambda but read through the captured variable. With 2: the first
		// callback makes create_num 1 (1 < 2), the second makes it 2 and calls _on_end. The value
		// must match the number of Create calls below.
		obj_num = 2;

		CreateStatusBar(on_created);

		// 通信アイコン.
		CreateCommunicatingIcon(on_created);
	}

	/**
	* ステータスバー生成.
	*/
	private void CreateStatusBar(System.Action _on_create)
	{
		// 既に作られているので削除.
		if(AbstractManager<MenuStatusBar>.GetInstance() != null){
			// Destroys any existing status bar immediately so only the newly loaded one remains.
			UnityEngine.GameObject.DestroyImmediate(AbstractManager<MenuStatusBar>.GetInstance().gameObject);
		}

		int hdl = 0;
		// hdl is captured by the callback so it can create the instance and unload through the
		// same handle.
		hdl = GameResourceManager.Load(
			eResType.Menu,
			"status_bar",
			eResGroup.None,
			(UnityEngine.Object _obj)=>{
				var obj = GameResourceManager.CreateObject<MenuStatusBar>(hdl);
				if(obj != null){
					UnityEngine.Transform trans = AbstractManager<MenuManager>.GetInstance().TransGrobalUITop;
					obj.transform.Reset(trans);

					// 背景切り替えをしたくないので,Closeで止める.
					// Open時に切り替わることがあります・・・・・・
					obj.Close();
				}

				if(_on_create != null){
					// Called even when creation returned null, so the counter in
					// CreateResidentObject still advances.
					_on_create();
				}

				// The loaded resource is released once the instance has been created from it.
				GameResourceManager.Unload(hdl);
			}
		);
	}


	/**
	* 通信中アイコン生成.
	*/
	private void CreateCommunicatingIcon(System.Action _on_create)
	{
		// 既に作られているので削除.
		CommunicatingIcon icon = AbstractManager<CommunicatingIcon>.GetInstance();
		if(icon != null){
			UnityEngine.GameObject.DestroyImmediate(icon.gameObject);
		}

		int hdl = 0;
		hdl = GameResourceManager.Load(
			eResType.Menu,
			"com_icon",
			eResGroup.None,
			(UnityEngine.Object _obj)=>{
				var obj = GameResourceManager.CreateObject<CommunicatingIcon>(hdl);
				if(obj != null){
					UnityEngine.Transform trans = AbstractManager<MenuManager>.GetInstance().TransGrobalUICenter;
					// The icon is parented to the global UI center, while the status bar goes to
					// the top.
					obj.transform.Reset(trans);
				}

				if(_on_create != null){
					_on_create();
				}

				GameResourceManager.Unload(hdl);
			}
		);
	}

	/**
	* 実行リストに追加
	*/
	public void AddEvent(eEvent _evt)
	{
		// NONE is ignored, and an event already queued is not added twice within a frame.
		if(_evt == eEvent.NONE){
			return;
		}

		if(m_evt_list.Contains(_evt) == false){
			m_evt_list.Add(_evt);
		}
	}

	/**
	* タスクを追加する
	*/
	private void AddTask(TaskBase _task, TitleTask.eTitlePrio _prio)
	{
		m_task_mngr.AddTask(_task, (int)_prio);
	}

	/**
	* スタートボタンが押された時のシーケンス.
	*/
	private void PressStartSequence()
	{
		// 実行中は弾く.
		if(m_task_mngr.IsRunning){
			// Presses are ignored while any task is running.
			return;
		}

		// マスターデータダウンロードチェック.
		if(!CheckExistsMaster()){
			// Once the notice closes, the masters are downloaded and the whole sequence runs again
			// whatever the result, so the master check is repeated.
			System.Action<CommonButton.ClickArg> closed = (CommonButton.ClickArg _arg)=>{
				// ダウンロード開始.
				MasterDownloader downloader = MasterDownloader.Factory();
				downloader.DownloadMasters(
					(bool _flg)=>{
						// リトライ.
						PressStartSequence();
					}
				);
			};

			MenuUtil.ShowMenu(
				new MenuUtil.CommonWindowSetting{
					text_id		= "win_net_dat_upd",
					win_type	= CommonWindow.eWinType.Yes,
					on_closed	= ()=>{ closed.Invoke(null); }
				}
			);
		}
		// 名前入力
		else if(!PlayData.NetworkStatus.IsEnable){
			// 入力していない場合は入力から始る.
			AddEvent(eEvent.NAME_INPUT);
		}
		else{
			// An enabled network status means the account exists, so the flow goes straight to
			// login.
			AddEvent(eEvent.LOGIN);
		}
	}

	/**
	* シーン遷移
	*/
	private void ChangeScene()
	{
		// UIを遷移用に閉じる.
		UIStateController.SetUIState(
			UIStateController.UIType.TitleUI,
			UIStateController.UIState.Disable
		);

		// パズル復帰データの読み込み.
		GameSaveData.PuzzleReturnData return_data = SaveData.LoadPuzzleReturnData();
		// A saved phase other than NONE resumes the puzzle; the task gets both the puzzle and the
		// field transition as callbacks.
		if(return_data != null && return_data.phase != GameSaveData.ePuzzlePhase.NONE){
			AddTask(
				new TitleTask.TitleTask_ReturnPuzzle(
					return_data,
					ChangeScenePuzzle,
					ChangeSceneField
				),
				TitleTask.eTitlePrio.RETURN_PUZZLE
			);
		}
		else{
			// Reached when there is no return data or its phase is NONE.
			CheckWorldMapCache();
		}
	}

	private void ChangeSceneField()
	{
		ChangeSceneParamTitle param = new ChangeSceneParamTitle();
		param.is_first_play = true;
		// Uses prologue mode until normal stage 1 has been cleared.
		param.is_prologue =  !PlayData.StageStatus.IsClearNormalStage(1);

		AbstractManager<SceneManager>.GetInstance().ChangeScene(SceneManager.eSceneType.Field, param);
	}

	private void ChangeScenePuzzle(GameSaveData.PuzzleReturnData _data)
	{
		// Set before the scene change so OnPreDeleteScene fades the BGM out.
		m_needs_stop_bgm = true;

		ChangeSceneParamTitle param = new ChangeSceneParamTitle();
		param.stg_ctgr = _data.category;
		param.stage_masters_id = _data.stage_masters_id;
		param.return_data = _data;

		AbstractManager<SceneManager>.GetInstance().ChangeScene(
			SceneManager.eSceneType.Puzzle,
			param
		);
	}

	/**
	* 現在のフィールドマップに必要なキャッシュをチェックする.
	*/
	private void CheckWorldMapCache()
	{
		// クリア情報更新.
		WorldMasters master = GameDataManager.StageConfig.SeachStageData(PlayData.StageStatus.ClampedCurPhase);
		if(master == null){
			// With no stage data, no scene change happens and the title UI, already disabled by
			// ChangeScene, stays disabled.
			return;
		}

		int start = 0;
		int end = 0;
		FieldManager.GetWorldMapRange(master.WorldNo, ref start, ref end);
		// Range is inclusive: start 3 and end 5 give 3 entries, filled at indexes 0 to 2.
		int world_num = end - start + 1;

		AssetVersionMasters[] asset_version_masters = new AssetVersionMasters[world_num];
		for(int i = start; i <= end; ++i){
			asset_version_masters[i - start] = GameDataManager.AssetVersionConfig.Search(
				AssetVersionConfig.eAssetType.WORLD_MAP,
				i
			);
		}

		// キャッシュされていないバージョンのマスターだけ取り出す.
		asset_version_masters = GameResourceManager.ExtractNotCachedAssets(asset_version_masters);
		// If any world map asset is not cached, a progress window runs the download and its close
		// moves on to the field; otherwise the field opens at once.
		if(Utility.GetArrayLength(asset_version_masters) > 0){
			MenuUtil.CommonWindowSetting setting = new MenuUtil.CommonWindowSetting();
			setting.win_type = CommonWindow.eWinType.CantTouch;
			setting.cont_id = "win_cnt_ProgressBar";
			setting.on_setup = (MenuManager.MenuInfo _info)=>{
				// ダウンロードコンテンツを開いて配布を始めてもらう.
				var download_content = _info.window_content.GetComponent<MenuDownloadContent>();
				download_content.Setup(asset_version_masters);
			};
			setting.on_closed = ()=>{
				// 次のシーンへ.
				ChangeSceneField();
			};
			MenuUtil.ShowMenu(setting);
		}
		else{
			// 次のシーンへ.
			ChangeSceneField();
		}
	}

	/**
	* 更新
	*/
	private void Update()
	{
		// Queued events become tasks before the task manager updates in the same frame.
		UpdateEvent();

		m_task_mngr.Update();
	}

	/**
	* イベントリスト更新.
	*/
	private void UpdateEvent()
	{
		// 配列化
		int evt_num = m_evt_list.Count;
		if(m_evt_list.Count <= 0){
			return;
		}

		eEvent[] evt_array = m_evt_list.ToArray();
		// Copying then clearing means events added while processing wait for the next frame
		// instead of changing this loop.
		m_evt_list.Clear();

		for(int evt = 0; evt < evt_num; ++evt){
			eEvent evt_data = evt_array[evt];

			switch(evt_data){
			case eEvent.NAME_INPUT:
				// 名前入力タスクを実行させる.
				AddTask(new TitleTask.TitleTask_NameInput(), TitleTask.eTitlePrio.NAME_INPUT);
				break;
			case eEvent.SELECT_AVATAR:
				AddTask(new TitleTask.TitleTask_SelectAvatar(), TitleTask.eTitlePrio.SELECT_AVATAR);
				break;
			case eEvent.REGISTER:
				// Name and avatar are read from PlayData when the event is drained, not when it
				// was queued.
				AddTask(new TitleTask.TitleTask_Register(PlayData.PlayerData.Name, PlayData.PlayerData.AvaterNo), TitleTask.eTitlePrio.REGISTER);
				break;
			case eEvent.LOGIN:
				AddTask(new TitleTask.TitleTask_Login(PlayData.PlayerData.Name), TitleTask.eTitlePrio.LOGIN);
				break;
			case eEvent.CHANGE_SCENE:
				ChangeScene();
				break;
			}
		}
	}
}
