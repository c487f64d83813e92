/*
 * Runs the field (world map) scene. On open it loads the button prefabs, the sounds and the
 * friends' progress, fills the object pools, and places a scrolling conveyor at the player's
 * current world. It then waits until the first world has been built before queueing start-up tasks
 * such as the prologue, notices, presents and the login bonus. As the conveyor turns background
 * slots on and off, world map assets are loaded around the current centre world, a CreateBG task
 * builds the map with pooled stage or barrier buttons and an optional cloud, and all of it goes
 * back to the pools when the slot turns off. Work that must happen in order goes through a
 * prioritized TaskManager and a Coroutiner, and Update is the only place either one advances.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/****************************************************
 * 
 * フィールドシーンのマネージャー
 * 
 ****************************************************/
public class FieldManager : SceneBase
{
	/// <summary>シリアライズするオブジェクト達</summary>
	[Serializable]
	public class SerializeObjects
	{
		public Transform TransUIRoot;
		public Transform TransAnchorBottomSwitch;
		public Transform TransBG;
		public Transform TransMenuWorldSelect;
		/// <summary>
		/// Parent for idle pooled objects; OnAddPoolObject moves every object returned to a pool
		/// under this transform.
		/// </summary>
		public Transform TransPoolObjects;
		/// <summary>
		/// Scrolling conveyor whose slot activation drives background creation and deletion; its
		/// Position is what Focus animates.
		/// </summary>
		public MenuConveyor MenuConveyor;
		/// <summary>
		/// Assigned to the ConveyorObject of each button that CreateButtons places.
		/// </summary>
		public ConveyorReceiver ConveyorReceiver;
		public RankingResultPlate PlateRankingResult;
		public WorldOpenPlate PlateWorldOpen;
		public UIPanel ButtonPanel;
	}
	/// <summary>
	/// Nearly every method dereferences these references without a null check, so they must all be
	/// set in the inspector.
	/// </summary>
	[SerializeField]
	private SerializeObjects m_Objects = null;
	/// <summary>
	/// Instantiated CONCURRENT_EXIST_FIELD_NUM times to fill the cloud pool.
	/// </summary>
	[SerializeField]
	private FieldCloud m_CloudPrefab = null;
	/// <summary>
	/// One instance is placed above the last world by CreateCloudTop.
	/// </summary>
	[SerializeField]
	private GameObject m_CloudTopPrefab = null;

	/// <summary>キャラクターのサイズ</summary>
	private static readonly int CHARA_SIZE = 58;
	/// <summary>キャラクターのスケール</summary>
	private static readonly Vector3 CHARA_SCALE = new Vector3(CHARA_SIZE, CHARA_SIZE, CHARA_SIZE);
	/// <summary>背景のサイズ</summary>
	private static readonly float BG_SIZE = 1280.0f;
	/// <summary>コンベアの調整用長さ</summary>
	private static readonly float CONVEYOR_EXTRA_LENGTH = 568.0f;
	/// <summary>同時に存在するフィールドの数</summary>
	private static readonly int CONCURRENT_EXIST_FIELD_NUM = 3;
	/// <summary>同時にロードするフィールドの数</summary>
	private static readonly int CONCURRENT_LOAD_FIELD_NUM = 3;
	/// <summary>保持するフィールド数</summary>
	private static readonly int CONCURRENT_KEEP_FIELD_NUM = 5;
	/// <summary>ステージボタンのプール数</summary>
	private static readonly int STAGE_BUTTON_POOL_NUM = 96;
	/// <summary>バリアボタンのプール数</summary>
	private static readonly int BARRIER_BUTTON_POOL_NUM = 8;

	/// <summary>ワールドの情報管理クラス</summary>
	private class WorldInfo
	{
		/// <summary>
		/// Created per world in CreateWorld; destroying it in DeleteBackground removes the map and
		/// the button container together.
		/// </summary>
		public GameObject WorldObjectRoot { get; set; }
		/// <summary>
		/// Index-aligned with the world's WorldMasters array; an entry is null where no button
		/// could be made.
		/// </summary>
		public FieldButtonBase[] FieldButtons { get; set; }
		/// <summary>
		/// Null when the world needed no cloud or the pool gave none.
		/// </summary>
		public FieldCloud FieldCloud { get; set; }
	}

	/// <summary>
	/// Stepped by hand in Update, so its coroutines run only while this component updates.
	/// </summary>
	private Coroutiner m_coroutiner = new Coroutiner();
	/// <summary>
	/// Holds the queued FieldTasks, ordered by their eFieldPrio value; SelectStage checks
	/// IsExistSeriesTask on it.
	/// </summary>
	private TaskManager m_task_mngr = new TaskManager();
	/// <summary>
	/// Keyed by world number starting at 1; an entry exists only while that world's background is
	/// built, and CreateWorld uses it to skip building a world twice.
	/// </summary>
	private Dictionary<int, WorldInfo> m_world_info_dict = new Dictionary<int, WorldInfo>();
	/// <summary>
	/// Keyed by WorldMasters Id, not by world number; entries are inserted with Add, so an Id must
	/// be removed by DeleteButtons before its button can be created again.
	/// </summary>
	private Dictionary<int, FieldButtonBase> m_field_btn_dict = new Dictionary<int, FieldButtonBase>();
	private PoolManager<FieldCloud> m_cloud_pool = new PoolManager<FieldCloud>();
	private PoolManager<StageButton> m_stage_btn_pool = new PoolManager<StageButton>();
	private PoolManager<BarrierButton> m_barrier_btn_pool = new PoolManager<BarrierButton>();
	/// <summary>
	/// Singleton slot filled by the base Awake(ref) and cleared by OnDestroy(ref).
	/// </summary>
	private static SceneBase sm_instance = null;
	/// <summary>
	/// Set by the first CreateWorld call, whether it built anything or not; OnPreOpenScene waits on
	/// it.
	/// </summary>
	private bool m_is_setupped_scene = false;

	/// <summary>
	/// The UI camera's drag threshold from before this scene changed it; OnDestroy restores it.
	/// </summary>
	private float m_prev_touch_drag_threshould;
	private int m_res_hdl_stg_btn;
	private int m_res_hdl_brr_btn;
	/// <summary>
	/// WorldMasters Id of the button the character is placed on when it is first created.
	/// </summary>
	private int m_player_init_world_masters_id;
	/// <summary>
	/// Character root; stays null until the button with m_player_init_world_masters_id is created.
	/// </summary>
	private GameObject m_obj_chara;
	/// <summary>
	/// Stays null if the playing-info response was null.
	/// </summary>
	private APIStructures.FriendInfo[] m_friend_progress = null;

	/// <summary>
	/// Raised with the world number from BeginCreateWorld, right after the conveyor is paused.
	/// </summary>
	public event Action<int> LoadWorldBeginEvent;
	/// <summary>
	/// Raised at the start of CreateWorld, even when the build is then skipped.
	/// </summary>
	public event Action<int> LoadWorldEndEvent;

	/// <summary>
	/// インスタンスを返す
	/// </summary>
	/// <returns></returns>
	public static FieldManager GetInstance()
	{
		// Returns null when no instance is registered or the registered one is not a FieldManager.
		return sm_instance as FieldManager;
	}

	/// <summary>
	/// プロローグを再生するフラグ
	/// </summary>
	public bool IsPrologue { get; set; }
	/// <summary>
	/// 再生するフェーズ番号
	/// </summary>
	public int PlayingPhase { get; set; }
	/// <summary>
	/// 自動選択するワールドID(WorldMasters)
	/// </summary>
	public int AutoSelectWorldMastersID { get; set; }
	/// <summary>
	/// ステージクリア直後フラグ
	/// </summary>
	public bool IsClearedStage { get; set; }
	/// <summary>
	/// お知らせウィンドウの表示フラグ
	/// </summary>
	public bool IsShowNotice { get; set; }

	/// <summary>
	/// 指定IDのフィールドボタンを取得
	/// </summary>
	/// <param name="_id"></param>
	/// <returns></returns>
	public FieldButtonBase GetButton(int _id)
	{
		// Returns null for an unknown Id, and also when the world holding that button is not built
		// right now.
		return (m_field_btn_dict.ContainsKey(_id)) ? m_field_btn_dict[_id] : null;
	}

	/// <summary>
	/// The order of steps matters. The button prefabs must finish loading before CreatePoolObject
	/// instantiates them, BuildConveyor must set the conveyor's ObjectNum before CreateCloudTop
	/// reads it, and the world select menu is made only after the friends' progress has arrived,
	/// because its Setup receives m_friend_progress.
	/// </summary>
	public override IEnumerator OnPreOpenScene()
	{
		// BGMを流す
		SoundManager snd_mngr = SoundManager.GetInstance();
		// Starts the BGM only when none is playing, so music carried over from the previous scene
		// keeps going.
		if (!snd_mngr.IsPlayingBGM) snd_mngr.PlayBGM(1, 0.5f);

		// プレイ中情報の取得要求
		bool is_end_get_playing_info = false;
		// The flag is set even when the response is null, so the wait below still ends;
		// m_friend_progress then stays null and FindFriendProgress returns null for every button.
		AddTask(new FieldTask.FieldTaskGetPlayingInfo((y) =>
		{
			if (y != null) m_friend_progress = y.FriendList;
			is_end_get_playing_info = true;
		}), FieldTask.eFieldPrio.GET_PLAYING_INFO);

		// リソースの読み込み
		m_res_hdl_stg_btn = GameResourceManager.Load(eResType.Menu, "fld_btn_stg", eResGroup.Field, null);
		// The handles are kept so CreatePoolObject can check IsLoaded and instantiate from them.
		m_res_hdl_brr_btn = GameResourceManager.Load(eResType.Menu, "fld_btn_brr", eResGroup.Field, null);

		while (!GameResourceManager.IsLoadedGroup(eResGroup.Field)) yield return null;

		// 下部メニューの生成
		GameResourceManager.Load(eResType.Menu, "menu_setting", eResGroup.Field, CreateLowerMenu);

		// BGM,SEの読み込み
		bool is_loaded_sound = false;
		SoundManager snd = AbstractManager<SoundManager>.GetInstance();
		snd.Load("field", (_result)=>
		{
			is_loaded_sound = true;
		});

		// プールオブジェクトの生成
		CreatePoolObject();

		// プレイヤーの初期位置に移動
		bool is_built_conveyor = false;
		// A nonzero PlayingPhase wins over the saved clamped current phase; for example,
		// PlayingPhase 0 and ClampedCurPhase 12 place the camera and the character at Id 12.
		m_player_init_world_masters_id = (PlayingPhase != 0) ? PlayingPhase : PlayData.StageStatus.ClampedCurPhase;
		// The callback fires only after LoadWorldMapRange has finished and menu_conv.Setup has
		// run; Setup starts the slot activation that leads to CreateWorld.
		BuildConveyor(m_player_init_world_masters_id, () =>
		{
			is_built_conveyor = true;
		});

		// 雲の生成
		CreateCloudTop();

		// シーンに必要なデータが揃うまで待つ
		while (!GameResourceManager.IsLoadedGroup(eResGroup.Field)) yield return null;
		while (!is_end_get_playing_info) yield return null;
		while (!is_built_conveyor) yield return null;
		while (!is_loaded_sound) yield return null;

		// ウィンドウの読み込み
		GameResourceManager.Load(eResType.Menu, "win_stg_sel", eResGroup.Field, null);

		// ワールド選択メニューの生成
		GameResourceManager.Load(eResType.Menu, "wld_sel", eResGroup.Field, CreateWorldSelectMenu);

		// シーンの作成
		while (!m_is_setupped_scene) yield return null;

		// カメラを動かすまで待機(コンベアの調整が終わるフレームまで待つ必要がある)
		yield return null;
		yield return null;
		yield return null;

		// スタートのタスク作成
		AddTask(new FieldTask.FieldTaskAppearEvent(), FieldTask.eFieldPrio.APPEAR_EVENT);
		// In the prologue the field UI stays disabled. Stage info for Id 1 is fetched, and the
		// prologue task then enters stage 1 through the parameterless PlayStage.
		if (IsPrologue)
		{
			// UIは触れないようにしておく
			UIStateController.SetUIState(UIStateController.UIType.FieldAll, UIStateController.UIState.Disable);
			AddTask(new FieldTask.FieldTaskGetStageInfo(1, 1), FieldTask.eFieldPrio.GET_STAGE_INFO);
			AddTask(new FieldTask.FieldTaskPrologue(PlayStage), FieldTask.eFieldPrio.PROLOGUE);
		}
		else
		{
			// 初回中継ぎ単発チュートリアル1-7
			TutorialConfig.TutorialData tuto_data =
				GameDataManager.TutorialConfig.SearchTutorialData(TutorialConfig.TOTORIAL_ID_GET_STAR);
			// The tutorial is shown only once, because its flag is saved as set before the window
			// opens; AddStartTask(true) then leaves out the notice-type tasks.
			if(tuto_data != null && !PlayData.FlagStatus.SearchFlag(tuto_data.FlagID, false)) {
				PlayData.FlagStatus.SetFlag(tuto_data.FlagID, true);
				MenuUtil.ShowTutorialWindow(TutorialConfig.TOTORIAL_ID_GET_STAR, MenuManager.ePriority.IMMEDIATE, false, () =>
				{
					AddStartTask(true);
				});
			}
			else {
				AddStartTask(false);
			}
		}
	}

	/// <summary>
	/// Queues the follow-up tasks after the scene opens. When _is_tutorial is true it skips the
	/// world unlock, notice, present, login bonus and ranking result tasks, but the move to the
	/// next phase below still runs.
	/// </summary>
	private void AddStartTask(bool _is_tutorial) {
		// チュートリアルの次は実行してはいけないタスク
		if (!_is_tutorial) {
			// ワールド解除演出
			if (PlayData.StageStatus.OpenWorldNo > 0)
			{
				OpenWorld(PlayData.StageStatus.OpenWorldNo, null);
			}
			// お知らせの表示
			if (IsShowNotice)
			{
				AddTask(new FieldTask.FieldTaskShowNotice(), FieldTask.eFieldPrio.NOTICE);
			}
			// プレゼントの表示
			if (PlayData.PlayerData.PresentSendType == APIStructures.ePresentSendType.NOT_YET)
			{
				AddTask(new FieldTask.FieldTaskPresent(), FieldTask.eFieldPrio.PRESENT);
			}
			// ログインボーナスの表示
			if (PlayData.LoginBonusStatus.BonusFlag)
			{
				// Cleared before the task is queued, so the bonus is shown once even if the scene
				// opens again.
				PlayData.LoginBonusStatus.BonusFlag = false;
				AddTask(new FieldTask.FieldTaskShowLoginBonus(PlayData.LoginBonusStatus.ContinuityLoginCount), FieldTask.eFieldPrio.GET_LOGIN_BONUS);
			}
			// イベントランキング結果の表示
			if (PlayData.StageStatus.IsNeedShowRankingLog)
			{
				AddTask(new FieldTask.FieldTaskShowRankingResult(PlayData.StageStatus.EventRankingLogList, m_Objects.PlateRankingResult), FieldTask.eFieldPrio.SHOW_RANKING_RESULT);
				// The task keeps the list it was given; clearing the saved reference stops the
				// same results from being shown again.
				PlayData.StageStatus.EventRankingLogList = null;
			}
		}

		// 次のフェーズ
		int add_phase = PlayingPhase + 1;
		// Example: after clearing phase 4, PlayingPhase 4 and CurPhase 5 give add_phase 5 and
		// is_added_phase true. If CurPhase stayed at 4, as when a cleared stage is replayed, no
		// move is queued.
		bool is_added_phase = (add_phase) == PlayData.StageStatus.CurPhase;

		// ステージクリア直後
		if ( IsClearedStage && is_added_phase)
		{
			WorldMasters world_master = GameDataManager.StageConfig.SeachStageData(add_phase);
			if (world_master != null)
			{
				// A positive AutoSelectWorldMastersID only turns on the automatic opening; the
				// object that opens is the add_phase master, not the Id stored in that property.
				bool is_any_exist = (AutoSelectWorldMastersID > 0);

				if (is_any_exist)
				{
					// Once the character has moved to the new button, the callback opens the stage
					// or barrier window for that master, depending on its type.
					AddMoveCharaTask(world_master.Id, null, () =>
					{
						if (world_master.Type == StageConfig.eStageType.PUZZLE)
						{
							SelectStage(world_master);
						}
						else if (world_master.Type == StageConfig.eStageType.BARRIER)
						{
							SelectBarrier(world_master);
						}
					});
				}
				else
				{
					AddMoveCharaTask(world_master.Id, null, null);
				}
			}
		}
	}

	public override IEnumerator OnPreDeleteScene()
	{
		// BGMを止める
		SoundManager snd_mngr = SoundManager.GetInstance();
		// Fades the BGM out over 0.5 seconds, and scene deletion waits until it has fully stopped.
		snd_mngr.StopBGM(0.5f);
		while (snd_mngr.IsPlayingBGM) yield return null;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// The base Awake registers sm_instance; when it returns false, initialization stops here.
		if (!Awake(ref sm_instance))
		{
			return;
		}
	}

	/// <summary>
	/// 開始時
	/// </summary>
	/// <returns></returns>
	IEnumerator Start()
	{
		// Saves the global drag threshold so OnDestroy can put it back; the field uses its own
		// value from the parameter data.
		m_prev_touch_drag_threshould = UICamera.eventHandler.touchDragThreshold;
		UICamera.eventHandler.touchDragThreshold = GameDataManager.ParamData.SearchParameterFloat("field_drag_threshould");
		yield break;
	}

	/// <summary>
	/// 破棄時
	/// </summary>
	void OnDestroy()
	{
		UICamera.eventHandler.touchDragThreshold = m_prev_touch_drag_threshould;
		// Unloads the whole Field group, which includes the world maps, the button prefabs and the
		// menus, plus the "field" sound set.
		UnloadResource();
		OnDestroy(ref sm_instance);
	}

	/// <summary>
	/// リソースの解放
	/// </summary>
	private void UnloadResource()
	{
		// オブジェクト達を破棄
		GameResourceManager.UnloadGroup(eResGroup.Field);
		// BGM,SEの解放
		AbstractManager<SoundManager>.GetInstance().Unload("field");
	}

	/// <summary>
	/// オブジェクトプールの作成
	/// </summary>
	private void CreatePoolObject()
	{
		// 雲
		m_cloud_pool.OnAdd = OnAddPoolObject;
		// ボタン
		m_stage_btn_pool.OnAdd = OnAddPoolObject;
		m_barrier_btn_pool.OnAdd = OnAddPoolObject;

		// The pool gets one cloud per field that can exist at the same time.
		for (int i = 0; i < CONCURRENT_EXIST_FIELD_NUM; ++i)
		{
			FieldCloud fld_cloud = Instantiate(m_CloudPrefab) as FieldCloud;
			if (fld_cloud != null)
			{
				m_cloud_pool.AddObjectToPool(fld_cloud);
			}
		}

		// If a button prefab failed to load, its pool is left empty.
		if (GameResourceManager.IsLoaded(m_res_hdl_stg_btn))
		{
			for (int i = 0; i < STAGE_BUTTON_POOL_NUM; ++i)
			{
				StageButton fld_stg_btn = GameResourceManager.CreateObject<StageButton>(m_res_hdl_stg_btn);
				if (fld_stg_btn != null)
				{
					m_stage_btn_pool.AddObjectToPool(fld_stg_btn);
				}
			}
		}

		if (GameResourceManager.IsLoaded(m_res_hdl_brr_btn))
		{
			for (int i = 0; i < BARRIER_BUTTON_POOL_NUM; ++i)
			{
				BarrierButton fld_brr_btn = GameResourceManager.CreateObject<BarrierButton>(m_res_hdl_brr_btn);
				if (fld_brr_btn != null)
				{
					m_barrier_btn_pool.AddObjectToPool(fld_brr_btn);
				}
			}
		}
	}

	/// <summary>
	/// プールにオブジェクトが追加された時の処理
	/// </summary>
	/// <param name="_mono"></param>
	private void OnAddPoolObject(MonoBehaviour _mono)
	{
		if (_mono == null)
		{
			return;
		}
		// Idle pooled objects sit under one container. This takes them out of the world root they
		// were shown under before that root is destroyed.
		_mono.transform.SetParent(m_Objects.TransPoolObjects);
	}

	/// <summary>
	/// コンベアの設置
	/// </summary>
	private void BuildConveyor(int _world_masters_id, Action _on_end)
	{
		// Returns without calling _on_end when the Id has no WorldMasters.
		WorldMasters world_master = GameDataManager.StageConfig.SeachStageData(_world_masters_id);
		if (world_master == null)
		{
			return;
		}
		MenuConveyor menu_conv = m_Objects.MenuConveyor;
		// One conveyor object per world; slot index i stands for world i+1 (see
		// ConvertIndexToWorld).
		menu_conv.ObjectNum = GameDataManager.StageConfig.WorldNum;
		// The callbacks are set before Setup, so the first slots that turn on already get
		// backgrounds.
		menu_conv.OnActivate = ActivateBackground;
		menu_conv.OnDeactivate = DeactivateBackground;
		menu_conv.ActiveRange = 3840.0f;
		// カメラを移動させる
		int world = world_master.WorldNo;
		// Scrolls so that the master's YCoordinate inside its world sits at the screen centre; see
		// CalculateCoveyorPos.
		menu_conv.SetConveyorPos(CalculateCoveyorPos(world, BG_SIZE, world_master.YCoordinate));
		// Setup runs only once the map assets around the starting centre world are loaded, so the
		// first backgrounds can be built at once.
		LoadWorldMapRange(GetCurrentCenterWorld(), () =>
		{
			// 全域確保成功したら作成する
			menu_conv.Setup();
			if (_on_end != null) _on_end();
		});
	}

	/// <summary>
	/// 雲最上部の生成
	/// </summary>
	private void CreateCloudTop()
	{
		GameObject cloud_top = Instantiate(m_CloudTopPrefab) as GameObject;
		if (cloud_top != null)
		{
			MenuConveyor conv = m_Objects.MenuConveyor;
			cloud_top.transform.Reset(conv.TransScroll);
			Vector3 pos = Vector3.zero;
			// Sits just past the last world: ObjectNum*(ObjectSize+BlankSize). For example, 10
			// worlds with an ObjectSize of 1280 and no blank gives 12800.
			pos.y = conv.ObjectNum * (conv.ObjectSize + conv.BlankSize);
			cloud_top.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// ワールド選択メニューの作成
	/// </summary>
	private void CreateWorldSelectMenu(UnityEngine.Object _obj)
	{
		if (_obj == null)
		{
			return;
		}

		GameObject go = Instantiate(_obj) as GameObject;
		if (go == null)
		{
			return;
		}
		go.transform.Reset(m_Objects.TransMenuWorldSelect);
		MenuWorldSelect menu = go.GetComponent<MenuWorldSelect>();
		if(menu == null)
		{
			return;
		}
		// Friends' progress is already known here, because OnPreOpenScene waits for it before
		// loading this menu.
		menu.Setup(GameDataManager.StageConfig.WorldNum, m_friend_progress);
		// メニュー開閉イベントの登録
		menu.AddEventOpen(() =>
		{
			// Opening the world menu closes the status bar and hides the settings menu; the close
			// event below undoes both.
			AbstractManager<MenuStatusBar>.GetInstance().Close();
			AbstractManager<MenuSetting>.GetInstance().Hide();
		});
		menu.AddEventClose(() =>
		{
			AbstractManager<MenuStatusBar>.GetInstance().Open();
			AbstractManager<MenuSetting>.GetInstance().Revive();
		});
		// リソースの解放
		GameResourceManager.Unload(eResType.Menu, "wld_sel");
	}

	/// <summary>
	/// 下部メニューの生成
	/// </summary>
	/// <param name="_obj"></param>
	private void CreateLowerMenu(UnityEngine.Object _obj)
	{
		if (_obj == null) return;
		GameObject go = Instantiate(_obj) as GameObject;
		if (go == null) return;
		
		MenuSetting menu = go.GetComponent<MenuSetting>();
		if (menu != null)
		{
			menu.transform.Reset(m_Objects.TransAnchorBottomSwitch);
			// Places the shared bottom menu under the bottom anchor and switches it to its field
			// content.
			menu.SetContent(MenuSetting.eContent.FIELD);
		}

		// リソースの解放
		GameResourceManager.Unload(eResType.Menu, "menu_setting");
	}


	/// <summary>
	/// 背景画像のファイル名を取得する
	/// </summary>
	/// <param name="_world_no"></param>
	/// <returns></returns>
	public static string GetBGName(int _world_no)
	{
		AssetVersionMasters ver_masters =
			GameDataManager.AssetVersionConfig.Search(AssetVersionConfig.eAssetType.WORLD_MAP, _world_no);

		// Returns an empty string when there is no WORLD_MAP entry for that number.
		return (ver_masters != null) ? ver_masters.FileName : string.Empty;
	}

	/// <summary>
	/// ワールドマップ画像の読み込み
	/// ※登録されていないワールド番号が指定された場合に公開するのは危険かも
	/// </summary>
	private static void LoadWorldMap(int _world_no, Action<UnityEngine.Object> _on_end)
	{
		// Loads into the Field group, so the UnloadGroup call in OnDestroy also frees every world
		// map.
		GameResourceManager.LoadFromCacheOrDownload<UnityEngine.Object>(AssetVersionConfig.eAssetType.WORLD_MAP, _world_no, eResGroup.Field, _on_end);
	}

	/// <summary>
	/// ワールドマップ画像の読み込み範囲取得
	/// </summary>
	/// <param name="_center_world_no"></param>
	public static void GetWorldMapRange(int _center_world_no, ref int _min_world_no, ref int _max_world_no)
	{
		int world_num = GameDataManager.StageConfig.WorldNum;
		// Loads a window of three worlds around the centre, shifted at the edges. With 10 worlds:
		// centre 5 gives 4 to 6, centre 1 gives 1 to 3, and centre 10 gives 8 to 10. With only 2
		// worlds, centre 2 gives 1 to 2.
		_min_world_no = (_center_world_no == world_num) ? Mathf.Max(world_num - (CONCURRENT_LOAD_FIELD_NUM - 1), 1) : Mathf.Max(_center_world_no - (CONCURRENT_LOAD_FIELD_NUM / 2), 1);
		_max_world_no = Mathf.Min(_min_world_no + (CONCURRENT_LOAD_FIELD_NUM - 1), world_num);
	}

	/// <summary>
	/// ワールドマップ画像の読み込み
	/// </summary>
	private static void LoadWorldMapRange(int _center_world_no, Action _on_end)
	{
		int min_world_no = 0;
		int max_world_no = 0;
		GetWorldMapRange(_center_world_no, ref min_world_no, ref max_world_no);

		int loading_num = 0;

		// 範囲内を読み込む
		for (int i = min_world_no; i <= max_world_no; ++i)
		{
			ResourceManager.eResourceState state = GameResourceManager.GetResourceState(AssetVersionConfig.eAssetType.WORLD_MAP, i);
			// Assets that are already pending or loaded are skipped and not counted, so _on_end
			// does not wait for loads started elsewhere.
			if (state == ResourceManager.eResourceState.PreLoading ||
				state == ResourceManager.eResourceState.Loading ||
				state == ResourceManager.eResourceState.Ready)
			{
				continue;
			}
			++loading_num;
			// Each load callback lowers the counter, and the one that brings it to zero calls
			// _on_end.
			LoadWorldMap(i, (UnityEngine.Object _x) =>
			{
				--loading_num;
				if (loading_num <= 0 && _on_end != null)
				{
					_on_end();
				}
			}
			);
		}
		// Covers the case where nothing needed loading, so _on_end is still called right away.
		if (loading_num <= 0 && _on_end != null)
		{
			_on_end();
		}
	}

	/// <summary>
	/// ワールドマップ画像の解放
	/// </summary>
	private static void UnLoadWorldMapRange(int _center_world_no)
	{
		int world_num = GameDataManager.StageConfig.WorldNum;
		// Keeps five worlds around the centre and unloads the rest. With 10 worlds, centre 5 keeps
		// 3 to 7, centre 1 keeps 1 to 5, and centre 10 keeps 8 to 10, because the window is
		// clipped and not shifted at the upper end.
		int min_world_no = Mathf.Max(_center_world_no - (CONCURRENT_KEEP_FIELD_NUM / 2), 1);
		int max_world_no = Mathf.Min(min_world_no + (CONCURRENT_KEEP_FIELD_NUM - 1), GameDataManager.StageConfig.WorldNum);

		// 範囲内を解放
		for (int i = 1; i <= world_num; ++i )
		{
			// 除外ワールド番号なら解放する必要は無し
			if (i >= min_world_no && i <= max_world_no)
			{
				continue;
			}
			GameResourceManager.Unload(AssetVersionConfig.eAssetType.WORLD_MAP, i);
		}
	}

	/// <summary>
	/// 現在の中心ワールドを取得
	/// </summary>
	/// <returns></returns>
	private int GetCurrentCenterWorld()
	{
		int world_num = GameDataManager.StageConfig.WorldNum;
		float conv_rate = m_Objects.MenuConveyor.Rate;
		// The half-slot bias turns the rate into a world number. With 10 worlds: Rate 0.5 gives
		// 0.55*9=4.95, so world 5; Rate 0 gives world 1; Rate 1 gives 1.05*9=9.45, so world 10.
		conv_rate += 0.5f * (1.0f / world_num);
		return Mathf.Clamp((int)(conv_rate * (world_num - 1)) + 1, 1, world_num);
	}

	/// <summary>
	/// 背景の有効化通知
	/// </summary>
	/// <param name="_idx"></param>
	/// <param name="_parent"></param>
	private void ActivateBackground(int _idx, GameObject _parent)
	{
		// Conveyor index 0 is world 1.
		int world_no = ConvertIndexToWorld(_idx);

		// 周りのワールドを読み込む
		int center_world_no = GetCurrentCenterWorld();
		// Asks for the maps around the current centre so neighbouring worlds are ready before
		// their slots turn on; no completion callback is needed here.
		LoadWorldMapRange(center_world_no, null);

		// World creation is queued as a task, with BeginCreateWorld and CreateWorld passed as its
		// callbacks.
		AddTask(new FieldTask.FieldTaskCreateBG(world_no, _parent, BeginCreateWorld, CreateWorld), FieldTask.eFieldPrio.CREATE_BG);
	}

	/// <summary>
	/// 背景の無効化通知
	/// </summary>
	/// <param name="_idx"></param>
	/// <param name="_parent"></param>
	private void DeactivateBackground(int _idx, GameObject _parent)
	{
		// 余計なワールドを開放する
		int center_world_no = GetCurrentCenterWorld();
		// Unloads the map assets outside the five-world keep window, then destroys the objects of
		// the slot that left.
		UnLoadWorldMapRange(center_world_no);

		int world_no = ConvertIndexToWorld(_idx);
		DeleteBackground(world_no);
	}

	/// <summary>
	/// ワールド生成開始時
	/// </summary>
	/// <param name="_world_no"></param>
	private void BeginCreateWorld(int _world_no)
	{
		// The conveyor stays paused while a world is built; every path through CreateWorld
		// unpauses it.
		m_Objects.MenuConveyor.Pause(true);

		if(LoadWorldBeginEvent != null) {
			LoadWorldBeginEvent(_world_no);
		}
	}

	/// <summary>
	/// ワールド生成
	/// </summary>
	/// <param name="_world_no"></param>
	/// <param name="_parent"></param>
	private void CreateWorld(int _world_no, GameObject _parent, UnityEngine.Object _world_object)
	{
		if(LoadWorldEndEvent != null) {
			LoadWorldEndEvent(_world_no);
		}

		// The skipped cases still set the flag and unpause, so neither the opening coroutine nor
		// the scrolling stalls.
		if (_world_object == null || _parent == null || m_world_info_dict.ContainsKey(_world_no))
		{
			m_is_setupped_scene = true;
			m_Objects.MenuConveyor.Pause(false);
			return;
		}

		if (_world_object != null)
		{
			GameObject background = Instantiate(_world_object) as GameObject;
			if (background != null)
			{
				// 親オブジェクトを生成
				GameObject world_root = Utility.CreateGameObject("World" + _world_no.ToString("D2"), _parent.transform);
				// The new root takes the slot's layer, and so does the button container below it,
				// so everything draws on the slot's layer.
				world_root.layer = _parent.gameObject.layer;

				// マップの作成
				background.transform.Reset(world_root.transform);

				// ボタンの作成
				GameObject btn_root = Utility.CreateGameObject("Buttons", world_root.transform);
				// The buttons get their own UIPanel at z -10 relative to the map; with
				// cullWhileDragging off they stay drawn while the conveyor is dragged.
				btn_root.transform.SetZ(-10.0f);
				btn_root.layer = world_root.layer;
				UIPanel panel = btn_root.AddComponent<UIPanel>();
				panel.cullWhileDragging = false;
				FieldButtonBase[] btns = CreateButtons(_world_no, btn_root.transform);

				// 前のクリアデータがある場合は更に雲を生成
				FieldCloud cloud = null;
				// A cloud covers the world being unlocked (OpenWorldNo) and every world past the
				// one holding the current phase; for example, with the current phase in world 3,
				// worlds 4 and up get clouds.
				if (PlayData.StageStatus.OpenWorldNo == _world_no || GameDataManager.StageConfig.SearchWorldNo(PlayData.StageStatus.ClampedCurPhase) < _world_no)
				{
					cloud = CreateCloud(world_root.transform);
				}

				// ワールド情報の設定
				WorldInfo info = new WorldInfo();
				info.WorldObjectRoot = world_root;
				info.FieldButtons = btns;
				info.FieldCloud = cloud;
				// Add is safe here only because of the ContainsKey check above.
				m_world_info_dict.Add(_world_no, info);
			}
		}
		m_is_setupped_scene = true;

		m_Objects.MenuConveyor.Pause(false);
	}

	/// <summary>
	/// 背景の削除
	/// </summary>
	/// <param name="_world_no"></param>
	private void DeleteBackground(int _world_no)
	{
		if (!m_world_info_dict.ContainsKey(_world_no))
		{
			return;
		}
		WorldInfo info = m_world_info_dict[_world_no];
		// Buttons and the cloud go back to the pools before the root is destroyed. Returning them
		// is what moves them out from under the root, which keeps them from being destroyed with
		// it.
		DeleteButtons(info.FieldButtons);
		DeleteCloud(info.FieldCloud);

		Destroy(info.WorldObjectRoot);
		m_world_info_dict.Remove(_world_no);
	}

	/// <summary>
	/// 雲の作成
	/// </summary>
	/// <returns></returns>
	private FieldCloud CreateCloud(Transform _parent)
	{
		FieldCloud fld_cloud = m_cloud_pool.ReleaseObjectFromPool();
		if (fld_cloud == null)
		{
			return null;
		}
		fld_cloud.gameObject.SetActive(true);

		// Closed before reuse, so a pooled cloud always starts covering its world even if it was
		// opened earlier.
		fld_cloud.Close();
		fld_cloud.transform.Reset(_parent);
		// Layer is copied to every child so the reused cloud draws with its new world.
		fld_cloud.gameObject.SetLayerAllChildren(_parent.gameObject.layer);

		return fld_cloud;
	}

	/// <summary>
	/// 雲の削除
	/// </summary>
	/// <param name="_cloud"></param>
	private void DeleteCloud(FieldCloud _cloud)
	{
		if (_cloud == null)
		{
			return;
		}
		m_cloud_pool.AddObjectToPool(_cloud);
	}

	/// <summary>
	/// フィールドボタンの作成
	/// (フィールドボタンのみ対応)
	/// </summary>
	/// <param name="_world"></param>
	/// <param name="_parent"></param>
	/// <returns></returns>
	private FieldButtonBase[] CreateButtons(int _world, Transform _parent)
	{
		WorldMasters[] world_master_array = GameDataManager.StageConfig.SearchWorldMasters(_world);
		if (world_master_array == null)
		{
			return null;
		}
		int num = Utility.GetArrayLength(world_master_array);
		// Sized to the master count so indices match world_master_array; entries stay null when no
		// button could be made.
		FieldButtonBase[] btns = new FieldButtonBase[num];
		for (int i = 0; i < num; ++i)
		{
			WorldMasters world_master = world_master_array[i];
			if (world_master == null)
			{
				continue;
			}

			FieldButtonBase fld_btn = null;
			if (world_master.Type == StageConfig.eStageType.PUZZLE)
			{
				fld_btn = CreateStageButton(_world, world_master);
			}
			else if (world_master.Type == StageConfig.eStageType.BARRIER)
			{
				fld_btn = CreateBarrierButton(_world, world_master);
			}

			btns[i] = fld_btn;

			if (fld_btn != null)
			{
				fld_btn.transform.Reset(_parent);
				// ButtonPosition is applied as a local position inside the world's button
				// container.
				fld_btn.transform.localPosition = world_master.ButtonPosition.ToVector3();
				ConveyorObject conv_obj = fld_btn.GetComponent<ConveyorObject>();
				if (conv_obj != null)
				{
					conv_obj.ConveyorReceiver = m_Objects.ConveyorReceiver;
				}

				// Add throws on a duplicate Id, so a world's buttons must be deleted before that
				// world is built again.
				m_field_btn_dict.Add(world_master.Id, fld_btn);

				// プレイヤーの作成
				if (m_obj_chara == null && world_master.Id == m_player_init_world_masters_id)
				{
					// The character is created only once, at the first button built whose Id
					// matches the starting Id.
					m_obj_chara = CreateChara(fld_btn);
					// Unless a stage was just cleared, the character starts at zero scale and pops
					// in through ShowChara once the screen has faded in.
					if (!IsClearedStage)
					{
						m_obj_chara.transform.localScale = Vector3.zero;
						m_coroutiner.Start(Utility.Enumerator.CondAction(() => { return FadeManager.IsFadedIn(); }, () =>
						{
							ShowChara(null);
						}));
					}
				}
			}
		}
		return btns;
	}

	/// <summary>
	/// フィールドボタンの削除
	/// </summary>
	/// <param name="_buttons"></param>
	private void DeleteButtons(FieldButtonBase[] _buttons)
	{
		int num = Utility.GetArrayLength(_buttons);
		for (int i = 0; i < num; ++i)
		{
			FieldButtonBase btn = _buttons[i];
			if (btn == null) continue;
			// Category picks the pool, and the cast relies on the category matching the button's
			// concrete type.
			if (btn.Category == FieldButtonBase.eCategory.STAGE)
			{
				m_stage_btn_pool.AddObjectToPool((StageButton)btn);
			}
			else if (btn.Category == FieldButtonBase.eCategory.BARRIER)
			{
				m_barrier_btn_pool.AddObjectToPool((BarrierButton)btn);
			}
					// Removes the button by its ID, which keeps the dictionary in step with the
					// buttons that exist.
					m_field_btn_dict.Remove(_buttons[i].ID);
		}
	}

	/// <summary>
	/// ステージボタンの作成
	/// </summary>
	/// <param name="_world"></param>
	/// <param name="_world_master"></param>
	/// <returns></returns>
	private StageButton CreateStageButton(int _world, WorldMasters _world_master)
	{
		// コース情報を取得
		StageMastersBase puzzle_data = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(_world_master.MastersId, StageConfig.eCategory.NORMAL);
		if (puzzle_data == null)
		{
			return null;
		}

		StageButton fld_btn = m_stage_btn_pool.ReleaseObjectFromPool();
		if (fld_btn != null)
		{
			fld_btn.gameObject.SetActive(true);

			// タイプを特定
			int fld_btn_phase = _world_master.Id;
			// Whether a button counts as opened is decided by its WorldMasters Id, which serves as
			// the phase number.
			FieldButtonBase.eType fld_btn_type =
				PlayData.StageStatus.IsOpenedStage(fld_btn_phase) ? FieldButtonBase.eType.STAGE_OPEN : FieldButtonBase.eType.STAGE_UNOPEN;

			GameSaveData.StageClearStatus clear_status = PlayData.StageStatus.SearchClearStatus(_world_master.MastersId);
			// Setup runs only when a clear status is found for the stage.
			if (clear_status != null)
			{
				// ステージクリア報酬
				RewardData[] reward_array = GameDataManager.StageRewardConfig.SearchReward(puzzle_data.RewardMastersId);
				// フレンドの進捗
				APIStructures.FriendInfo[] friend_progress = FindFriendProgress(fld_btn_phase);
				fld_btn.Setup(fld_btn_phase, puzzle_data.Stage, clear_status.IsCleared, clear_status.ClearMissionBit, clear_status.IsPerfect, fld_btn_type, reward_array, friend_progress);
			}
		}
		return fld_btn;
	}

	/// <summary>
	/// バリアボタンの作成
	/// </summary>
	/// <param name="_world"></param>
	/// <param name="_world_master"></param>
	/// <returns></returns>
	private BarrierButton CreateBarrierButton(int _world, WorldMasters _world_master)
	{
		// バリア情報を取得
		GateMasters barrier_data = GameDataManager.BarrierStageConfig.SearchBarrierInfo(_world_master.MastersId);
		if(barrier_data == null) {
			return null;
		}

		BarrierButton fld_brr_btn = m_barrier_btn_pool.ReleaseObjectFromPool();
		if (fld_brr_btn != null && barrier_data != null)
		{
			// タイプを特定
			FieldButtonBase.eType fld_btn_type = FieldButtonBase.eType.BARRIER_UNOPEN;
			if(PlayData.StageStatus.IsOpenedBarrier(_world_master.Id)) {
				fld_btn_type = FieldButtonBase.eType.BARRIER_OPEN;
			}

			// 現在の到達フェーズがこのバリアのワールドよりも前
			int cur_phase_world = GameDataManager.StageConfig.SearchWorldNo(PlayData.StageStatus.CurPhase);
			// Example: with CurPhase 20 in world 2, a barrier with Id 24 in world 2 gives true; a
			// barrier with Id 16, or any barrier in world 3, gives false.
			bool is_unopened_world = _world <= cur_phase_world && _world_master.Id >= PlayData.StageStatus.CurPhase;

			// フレンドの進捗
			APIStructures.FriendInfo[] friend_progress = FindFriendProgress(_world_master.Id);

			fld_brr_btn.Setup(_world_master.Id, fld_btn_type, is_unopened_world, friend_progress);
		}
		return fld_brr_btn;
	}

	/// <summary>
	/// キャラクターの生成
	/// </summary>
	/// <param name="_fld_btn"></param>
	/// <returns></returns>
	private GameObject CreateChara(FieldButtonBase _fld_btn)
	{
		// The root sits beside the background and is returned at once; the model is attached and
		// positioned later, in the load callback.
		GameObject char_root = Utility.CreateGameObject("Chara", m_Objects.TransBG.parent);

		GameResourceManager.Load(eResType.Chara, "c_0001", eResGroup.None, (UnityEngine.Object _x) =>
		{
			Transform tt_char = char_root.transform;
			// Scale is set to CHARA_SIZE on all three axes, and the root is turned around Y by
			// MathHelper.DEG_PI.
			tt_char.localScale = new Vector3(CHARA_SIZE, CHARA_SIZE, CHARA_SIZE);
			tt_char.localRotation = Quaternion.Euler(new Vector3(0.0f, MathHelper.DEG_PI, 0.0f));

			// Position is taken from the button when the model arrives, because the button may
			// have moved since the load began.
			SetCharaPoition(_fld_btn.transform.position, _fld_btn.PlayerPositionOffset);

			GameObject chara = Instantiate(_x) as GameObject;
			if (chara != null)
			{
				chara.transform.Reset(char_root.transform);
				char_root.SetLayerAllChildren(UnityEngine.LayerMask.NameToLayer("UI"));
			}
		});
		return char_root;
	}

	/// <summary>
	/// キャラの座標設定
	/// </summary>
	/// <param name="_world_position"></param>
	/// <param name="_offset_local_position"></param>
	private void SetCharaPoition(Vector3 _world_position, Vector3 _offset_local_position)
	{
		m_obj_chara.transform.position = _world_position;
		// Adds the button's offset plus a fixed shift of (0, -0.5*58+17, -50), which is (0, -12,
		// -50).
		m_obj_chara.transform.localPosition += _offset_local_position + new Vector3(0.0f, (-0.5f * CHARA_SIZE) + 17.0f, -50.0f);
	}

	/// <summary>
	/// キャラクターの移動タスクを追加する
	/// </summary>
	/// <param name="_world_masters_id"></param>
	/// <param name="_on_hided"></param>
	/// <param name="_on_end"></param>
	public void AddMoveCharaTask(int _world_masters_id, Action _on_hided, Action _on_end)
	{
		AddTask(new FieldTask.FieldTaskMoveChara(_world_masters_id, _on_hided, _on_end, MoveChara), FieldTask.eFieldPrio.MOVE_CHARA);
	}

	/// <summary>
	/// キャラクターの移動
	/// </summary>
	/// <param name="_world_masters_id"></param>
	/// <param name="_on_hided"></param>
	/// <param name="_on_end"></param>
	private void MoveChara(int _world_masters_id, Action _on_hided, Action _on_end)
	{
		// With no character or no built button for that Id, _on_end is called at once so the
		// calling task does not hang.
		if (m_obj_chara == null || !m_field_btn_dict.ContainsKey(_world_masters_id))
		{
			if (_on_end != null) _on_end();
			return;
		}
		// Runs in sequence: shrink to zero, run _on_hided, jump to the button, then grow back and
		// call _on_end.
		HideChara(()=>
		{
			if (_on_hided != null) _on_hided();

			FieldButtonBase fld_btn = m_field_btn_dict[_world_masters_id];
			if (fld_btn != null)
			{
				SetCharaPoition(fld_btn.transform.position, fld_btn.PlayerPositionOffset);
			}

			ShowChara(()=>
			{
				if (_on_end != null) _on_end();
			});
		});
	}

	/// <summary>
	/// Grows the character from zero to CHARA_SCALE with a bounce; if it is missing or already at
	/// full scale, it calls _on_end at once.
	/// </summary>
	private void ShowChara(Action _on_end)
	{
		if (m_obj_chara == null || m_obj_chara.transform.localScale == CHARA_SCALE)
		{
			if (_on_end != null) _on_end();
			return;
		}
		TweenScale ts = TweenScale.Begin(m_obj_chara, UIUtility.ANM_TIME_VERY_SLOW, CHARA_SCALE);
		ts.from = Vector3.zero;
		ts.method = UITweener.Method.BounceIn;
		ts.SetOnFinished(() =>
		{
			if (_on_end != null) _on_end();
		});
		
	}

	/// <summary>
	/// Shrinks the character to zero; if it is missing or already at zero, it calls _on_end at
	/// once.
	/// </summary>
	private void HideChara(Action _on_end)
	{
		if (m_obj_chara == null || m_obj_chara.transform.localScale == Vector3.zero)
		{
			if (_on_end != null) _on_end();
			return;
		}
		// HACK:Tweenだと何故かタイミングによって失敗する為
		iTween.ScaleTo(m_obj_chara, iTween.Hash(
			"scale", Vector3.zero,
			"easetype", iTween.EaseType.easeInBack,
			"time", UIUtility.ANM_TIME_VERY_SLOW,
			"oncompletetarget", gameObject,
			"oncomplete", "OnHidedChara",
			"oncompleteparams", _on_end
		));
	}

	/// <summary>
	/// iTween calls this by name, through its oncomplete message to this GameObject, so renaming it
	/// or changing its parameter breaks HideChara's callback.
	/// </summary>
	private void OnHidedChara(Action _on_end)
	{
		if (_on_end != null)
			_on_end();
	}

	/// <summary>
	/// Queued as a task with the world-open plate, not run at once.
	/// </summary>
	public void OpenWorld(int _world_no, Action _on_end)
	{
		AddTask(new FieldTask.FieldTaskOpenWorld(_world_no, m_Objects.PlateWorldOpen, _on_end), FieldTask.eFieldPrio.OPEN_WORLD);
	}

	/// <summary>
	/// Aims at the vertical middle of the world, an offset of BG_SIZE/2.
	/// </summary>
	public void FocusWorld(int _world_no, float _sec, Action _on_end)
	{
		Vector2 args = CalculateCoveyorPos(_world_no, BG_SIZE, BG_SIZE / 2.0f);
		Focus(args, _sec, _on_end);
	}

	/// <summary>
	/// Returns without calling _on_end when the Id is unknown.
	/// </summary>
	public void FocusButton(int _world_masters_id, float _sec, Action _on_end)
	{
		WorldMasters world_masters = GameDataManager.StageConfig.SeachStageData(_world_masters_id);
		if (world_masters == null)
		{
			return;
		}
		int world = world_masters.WorldNo;
		Vector2 args = CalculateCoveyorPos(world, BG_SIZE, world_masters.YCoordinate);
		Focus(args, _sec, _on_end);
	}

	/// <summary>
	/// Every Focus pushes one UI state and pops it when done, so UI input stays disabled for
	/// exactly the length of the scroll.
	/// </summary>
	private void Focus(Vector2 _to_position, float _sec, Action _on_end)
	{
		UIStateController.PushState();
		UIStateController.SetUIState(UIStateController.UIType.All, UIStateController.UIState.Disable);
		MenuConveyor conveyor = m_Objects.MenuConveyor;
		Vector2 from_position = conveyor.Position;
		Vector2 to_position = _to_position;
		m_coroutiner.StartImmediate(Utility.Enumerator.TimeAction(_sec, (_past_sec, _rat) =>
		{
			// Eases from the start position to the target using the elapsed ratio, with cubic
			// ease-out.
			Vector2 ret = MathHelper.EaseOutCubic(from_position, to_position, _rat);
			conveyor.SetConveyorPos(ret);
		},
		() =>
		{
			UIStateController.PopState();
			if (_on_end != null) _on_end();
		}));
	}

	public void WarpWorld(int _world_no, Action _on_end)
	{
		// 注目ワールドがWarp先なら、注目するだけ
		int center_world_no = GetCurrentCenterWorld();
		// If the target is already the centre world, the view just scrolls there; otherwise it
		// fades to white, jumps, and waits for the world to be built.
		if (center_world_no == _world_no)
		{
			Vector2 now_position = m_Objects.MenuConveyor.Position;
			Vector2 dst_position = CalculateCoveyorPos(_world_no, BG_SIZE, BG_SIZE / 2.0f);
			float dist = Mathf.Abs(dst_position.y - now_position.y);
			// Duration scales with distance: a 640 gap takes half of ANM_TIME_VERY_SLOW.
			float time = UIUtility.ANM_TIME_VERY_SLOW * (dist / BG_SIZE);
			FocusWorld(_world_no, time, _on_end);
		}
		else
		{
			FadeManager.FadeOut(UIUtility.ANM_TIME_FAST, Color.white, () =>
			{
				FocusWorld(_world_no, 0.0f, _on_end);
				// Fades back in only once the target world is built and at least three worlds
				// exist.
				m_coroutiner.Start(Utility.Enumerator.CondAction(
					() => { return m_world_info_dict.ContainsKey(_world_no) && m_world_info_dict.Count >= CONCURRENT_EXIST_FIELD_NUM; },
					() =>
					{
						FadeManager.FadeIn(UIUtility.ANM_TIME_FAST, Color.white, null);
					}
				), null);
			});
		}
	}

	/// <summary>
	/// Calls _on_end at once when the world is not built or has no cloud; otherwise the cloud's
	/// Open is handed _on_end.
	/// </summary>
	public void OpenCloud(int _world_no, Action _on_end)
	{
		FieldCloud cloud = null;
		if(m_world_info_dict.ContainsKey(_world_no)) {
			WorldInfo info=m_world_info_dict[_world_no];
			if(info != null) {
				cloud = info.FieldCloud;
			}
		}
		if(cloud == null) {
			if (_on_end != null) _on_end();
			return;
		}
		cloud.Open(_on_end);
	}

	/// <summary>
	/// 選択されたステージマスターを表示(フィールドボタンのみ対応)
	/// </summary>
	/// <param name="_phase"></param>
	public void SelectObject(int _phase)
	{
		WorldMasters world_master = GameDataManager.StageConfig.SeachStageData(_phase);
		if (world_master == null)
		{
			return;
		}
		if (world_master.Type == StageConfig.eStageType.PUZZLE)
		{
			SelectStage(world_master);
		}
		else if (world_master.Type == StageConfig.eStageType.BARRIER)
		{
			SelectBarrier(world_master);
		}
	}

	/// <summary>
	/// ステージボタンの選択
	/// </summary>
	/// <param name="_world_master"></param>
	public void SelectStage(WorldMasters _world_master)
	{
		// Ignored while a series task is running, so a stage can't be picked in the middle of a
		// sequence.
		if(m_task_mngr.IsExistSeriesTask)
		{
			return;
		}
		if (_world_master == null || _world_master.Type != StageConfig.eStageType.PUZZLE)
		{
			return;
		}
		// The stage window opens only after the stage info request finishes, through
		// ShowStageSelectWindow.
		AddTask(new FieldTask.FieldTaskGetStageInfo(_world_master.Id, _world_master.MastersId, ShowStageSelectWindow), FieldTask.eFieldPrio.GET_STAGE_INFO);
	}

	/// <summary>
	/// ステージ選択ウィンドウを表示
	/// </summary>
	/// <param name="_stage_masters_id"></param>
	private void ShowStageSelectWindow(int _stage_masters_id)
	{
		MenuUtil.ShowNormalStageSelectMenu(_stage_masters_id, (MenuStageSelectBase x) =>
		{
			if (x != null && x.IsSelectedPlay)
			{
				// A stage starts only when the window closes with play selected.
				PlayStage(_stage_masters_id, StageConfig.eCategory.NORMAL, x.PlayMode, x.SelectedSubmissionIDArray);
			}
		});
	}

	/// <summary>
	/// バリアを選択
	/// </summary>
	/// <param name="_world_master"></param>
	private void SelectBarrier(WorldMasters _world_master)
	{
		GateMasters gate_masters = GameDataManager.BarrierStageConfig.SearchBarrierInfo(_world_master.MastersId);
		if (gate_masters == null)
		{
			return;
		}

		MenuUtil.CommonWindowSetting comn_setting = new MenuUtil.CommonWindowSetting();
		{
			comn_setting.cont_id = "win_cnt_brr";
			comn_setting.on_setup = (_info) =>
			{
				MenuBarrierContent cont = _info.window_content.GetComponent<MenuBarrierContent>();
				if (cont == null)
				{
					return;
				}

				// バリアオープン時に強制的に画面に寄せる
				cont.OnMenuSelected = (_open) =>
				{
					if (_open)
					{
						// バリアを開く
						AddTask(new FieldTask.FieldTaskOpenBarrier(_world_master.Id), FieldTask.eFieldPrio.OPEN_BARRIER);
					}
				};

				// 内容
				bool is_open = _world_master.Id <= PlayData.StageStatus.CurPhase;
				// Counts as open when the barrier's Id is at or below the current phase;
				// confirming the window queues the task that opens the barrier.
				cont.Setup(_world_master.Id, is_open, gate_masters.NeedStarNumber, PlayData.StageStatus.StarNum);
			};
		}

		MenuUtil.ShowMenu(comn_setting);
	}

	/// <summary>
	/// ステージの再生
	/// </summary>
	/// <param name="_stage_masters_id"></param>
	/// <param name="_ctgr"></param>
	/// <param name="_pzl_mode"></param>
	/// <param name="_submission_item_id_array"></param>
	public void PlayStage(int _stage_masters_id, StageConfig.eCategory _ctgr, PuzzleConfig.eMode _pzl_mode, int[] _submission_item_id_array)
	{
		// The last argument is false here; the prologue overload below passes true.
		FieldTask.FieldTaskTransPuzzleScene task = new FieldTask.FieldTaskTransPuzzleScene(_ctgr, _stage_masters_id, _pzl_mode, _submission_item_id_array, false);
		AddTask(task, FieldTask.eFieldPrio.TRANS_PUZZLE_SCENE);
	}

	/// <summary>
	/// ステージのリプレイ再生
	/// </summary>
	/// <param name="_stage_masters_id"></param>
	/// <param name="_ctgr"></param>
	/// <param name="_replay_text"></param>
	public void ReplayStage(int _stage_masters_id, StageConfig.eCategory _ctgr, string _replay_text)
	{
		FieldTask.FieldTaskTransPuzzleScene task = new FieldTask.FieldTaskTransPuzzleScene(_ctgr, _stage_masters_id, _replay_text);
		AddTask(task, FieldTask.eFieldPrio.TRANS_PUZZLE_SCENE);
	}

	/// <summary>
	/// プロローグデータの再生
	/// </summary>
	private void PlayStage()
	{
		// The prologue plays normal stage 1 in PLAY mode with the default submission items.
		FieldTask.FieldTaskTransPuzzleScene task =
			new FieldTask.FieldTaskTransPuzzleScene(StageConfig.eCategory.NORMAL, 1, PuzzleConfig.eMode.PLAY, PuzzleConfig.DEFAULT_SUBMISSION_ITEM_SELECT, true);
		AddTask(task, FieldTask.eFieldPrio.TRANS_PUZZLE_SCENE);
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	void Update()
	{
		// Coroutines step before tasks in each frame; neither one advances anywhere else.
		m_coroutiner.Update();
		m_task_mngr.Update();
	}

	/// <summary>
	/// タスクの追加
	/// </summary>
	/// <param name="_task"></param>
	/// <param name="_prio"></param>
	private void AddTask(TaskBase _task, FieldTask.eFieldPrio _prio)
	{
		// The enum value is passed on as the numeric priority.
		m_task_mngr.AddTask(_task, (int)_prio);
	}

	/// <summary>
	/// インデックスをワールド番号に変換する
	/// </summary>
	/// <param name="_idx"></param>
	/// <returns></returns>
	private int ConvertIndexToWorld(int _idx)
	{
		return _idx + 1;
	}

	/// <summary>
	/// コンベアの相対座標演算
	/// </summary>
	/// <param name="_world"></param>
	/// <returns></returns>
	private Vector3 CalculateCoveyorPos(int _world, float _size, float _offset)
	{
		Vector2 size = UIUtility.CurrentScreenSize;
		// Puts the point at (_world-1)*BG_SIZE+_offset on the screen centre. For example, with a
		// screen height of 1136, world 3 and offset 640: 568-(2560+640) = -2632.
		return new Vector3(0.0f, 0.5f * size.y - ((_world - 1) * BG_SIZE + _offset), 0.0f);
	}

	/// <summary>
	/// 引数のフェーズまでの全プレイヤーの進捗を取得
	/// </summary>
	/// <param name="_world_masters_id"></param>
	private APIStructures.FriendInfo[] FindFriendProgress(int _world_masters_id)
	{
		IEnumerable<APIStructures.FriendInfo> ret_dat = null;
		// Returns null when no friends' data was loaded, but an empty array when data exists and
		// nobody is at this Id.
		if (m_friend_progress != null && m_friend_progress.Count() > 0)
		{
			ret_dat = m_friend_progress.Where(x => x.WorldMastersID == _world_masters_id);
			if(ret_dat.Count() > 0) {
				// Keeps at most the first three friends at this Id.
				ret_dat = ret_dat.Where((x, n) => n < 3);
			}
		}
		return ret_dat != null ? ret_dat.ToArray() : null;
	}
}
