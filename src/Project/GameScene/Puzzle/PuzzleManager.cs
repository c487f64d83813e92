/*
 * Runs one puzzle scene: it holds the play state, the counts, the collection progress, the
 * missions and the save data, and turns each player action (tilt, turn, move, gimmick control,
 * item, undo) into a task queued on m_task_mngr by priority. A second task manager runs tutorial
 * play or auto-solve tasks, which feed input back through the same public methods. Task callbacks
 * such as OnTurnEnd and OnEndDeath update the counters and missions, then trigger the goal,
 * turn-over or life checks. Update steps both task managers, advances play time, and pushes a
 * board snapshot and save data whenever play is idle. OnPreOpenScene queues the load task and
 * waits until the state leaves Loading, which RebuildByReturnData does by setting Ready.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/****************************************************
 * 
 * パズルシーンのマネージャー
 * 
 ****************************************************/
public class PuzzleManager : SceneBase
{
	//========================================
	// 定義
	//----------------------------------------
	/// <summary>パズルの状態</summary>
	public enum State
	{
		/// <summary>
		/// While Loading, UpdatePuzzleReturnData neither records nor saves, and OnPreOpenScene
		/// keeps waiting.
		/// </summary>
		Loading,	// 読み込み中
		Ready,		// 開始待ち
		Play,		// プレイ中
		/// <summary>
		/// TurnOver and EmptyLife are set by AddIncompleteTask and saved as the matching return
		/// phase, so StartPuzzle can replay the failure after a resume.
		/// </summary>
		TurnOver,	// ターン切れ
		EmptyLife,	// ライフ切れ
		Clear,		// クリア
	}

	/// <summary>死因</summary>
	public enum DeathType
	{
		DeathBegin,
		DeathPoison,
		DeathNumber,
		DeathSpike,
		DeathFall,
		DeathElectric,
		DeathBurn,
	}

	/// <summary>失敗の種類</summary>
	public enum IncompleteType
	{
		TURN_OVER,
		EMPTY_LIFE,
	}

	/// <summary>クリア条件の要素(必要数と獲得数の両方に使う)</summary>
	public class ClearElement
	{
		/// <summary>
		/// Used both for the required counts (m_clear_cond) and for the collected counts
		/// (m_progress); IsSatisfiedClearCond compares them field by field. Star counts Apple
		/// objects.
		/// </summary>
		public int Key;
		public int Star;
		public int Number;
		public int Flower;

		public ClearElement Clone()
		{
			// All fields are ints, so a memberwise copy fully separates an undo snapshot from
			// later increments to m_progress.
			return (ClearElement)MemberwiseClone();
		}
	}

	/// <summary>移動条件なし</summary>
	public static readonly IntVector2 DEFAULT_MOVE_CONDITION = new IntVector2(-1, -1);

	//========================================
	// シリアライズ
	//----------------------------------------
	[SerializeField]
	private UIPuzzle m_UIPuzzle = null;

	//========================================
	// メンバ変数
	//----------------------------------------
	private static SceneBase sm_instance = null;

	/// <summary>
	/// AddTask passes PuzzleTask.Priority as the int priority; IsRunning on this manager is what
	/// blocks player input.
	/// </summary>
	private TaskManager m_task_mngr = new TaskManager();		// パズル操作、演出のタスク
	/// <summary>
	/// Replaced with a fresh manager in StartPuzzle, ResetPuzzle and QuitPuzzle, which drops any
	/// pending tutorial or auto-solve tasks.
	/// </summary>
	private TaskManager m_sub_task_mngr = new TaskManager();	// チュートリアルプレイ、自動解答のタスク(パズルのタスクを発行する側)
	/// <summary>
	/// Board snapshots; the first entry is the starting board pushed by Update when the stack is
	/// empty, and Current is the latest snapshot, which a death rewinds to.
	/// </summary>
	private UndoManager m_undo_mngr = new UndoManager();
	/// <summary>
	/// Records turns, moves and gimmick controls as the solution; it is saved on a clear and
	/// trimmed back to the snapshot length on undo.
	/// </summary>
	private SolutionCreater m_sln_creater = new SolutionCreater();
	/// <summary>
	/// Created only in StartPuzzle for auto-solve modes; NotifyASProgress reads its Index and
	/// Count.
	/// </summary>
	private AutoSolveManager m_as_mngr = null;
	/// <summary>
	/// Non-null from UseItem until UpdateItem finishes the item or CancelItem runs.
	/// </summary>
	private PuzzleItemController m_item_ctrl = null;

	private State m_state = State.Loading;
	/// <summary>
	/// Its ChangeMovesEvent is hooked to OnChangeMoves in Awake, which refreshes the count UI.
	/// </summary>
	private PuzzleConfig.MovesInfo m_moves_info = new PuzzleConfig.MovesInfo();
	private PuzzleConfig.ClearInfo m_clear_info = null;
	/// <summary>
	/// The array index is both the bit position in GetClearedMissionBit and the slot in saved
	/// mission values.
	/// </summary>
	private MissionStatus[] m_mission_status = new MissionStatus[0];
	private ClearElement m_clear_cond = new ClearElement();
	private ClearElement m_progress = new ClearElement();
	/// <summary>
	/// Sorted, distinct number-ball types on this stage; m_progress.Number indexes it to find the
	/// next ball to take.
	/// </summary>
	private PuzzleConfig.PuzzleObjectType[] m_number_ball_array = new PuzzleConfig.PuzzleObjectType[0];

	private int[] m_all_gimmick_id_array = null;
	private int[] m_item_id_array = null;
	/// <summary>
	/// Extra turns granted by Continue. Example: limit 10, extension 3 and 12 turns taken give
	/// RemainTurn 10 + 3 - 12 = 1.
	/// </summary>
	private int m_turn_limit_extension = 0;
	/// <summary>
	/// Set to PuzzleConfig.REMAIN_LIFE_NUM on reset; each finished death takes one, and reaching 0
	/// ends play as EmptyLife.
	/// </summary>
	private int m_remain_life = 0;
	private int m_extend_undo_num = 0;
	private int m_using_item_id = 0;
	/// <summary>
	/// True from DecideItem until the item controller reports completion; IsRunningPuzzleTask
	/// treats it as a running task.
	/// </summary>
	private bool m_is_use_item_running = false;
	private bool m_is_pause = false;
	private bool m_is_death = false;
	private bool m_is_goal = false;
	/// <summary>
	/// Set by ReserveCheckGoal; Update calls IsGoal once no puzzle task runs. Cleared by SetDeath,
	/// by Undo and when IsGoal consumes it.
	/// </summary>
	private bool m_is_reserve_check_goal = false;
	private bool m_is_showed_video = false;
	/// <summary>
	/// -1 means none, otherwise a cast IncompleteType; Update replays it once play is idle.
	/// </summary>
	private int m_reserved_incomplete = -1;

	/// <summary>
	/// The tutorial move condition: while it is not DEFAULT_MOVE_CONDITION, only a move to that
	/// area is accepted, and turns and gimmick controls are refused.
	/// </summary>
	private IntVector2 m_move_condition = DEFAULT_MOVE_CONDITION;
	/// <summary>
	/// The tutorial turn condition: while it is not None, only a turn in that direction is
	/// accepted, and moves and gimmick controls are refused.
	/// </summary>
	private PuzzleConfig.TurnDirection m_turn_condition = PuzzleConfig.TurnDirection.None;

	/// <summary>
	/// The gimmick task now running; further OnDrag input goes to it. Update drops it once the task
	/// queue is empty.
	/// </summary>
	private PuzzleTask.PuzzleTaskControlGimmick m_ctrl_gmk_task = null;
	private PuzzleConfig.GimmickEventType m_ctrl_gmk_type = PuzzleConfig.GimmickEventType.OnTouch;

	/// <summary>
	/// RestoreUndoInfo and ResetPuzzle clear all listeners, because the rebuilt board registers its
	/// own again.
	/// </summary>
	private Action<ClearElement, ClearElement, bool> m_on_change_progress;
	private Action<int, int> m_on_change_as_progress;
	private Action<int, int> m_on_change_extend_item_num;

	//========================================
	// イベント
	//----------------------------------------
	public event Action MoveCharaBeginEvent;
	public event Action MoveCharaEndEvent;
	public event Action<PuzzleConfig.TurnDirection> TurnBeginEvent;
	public event Action<PuzzleConfig.TurnDirection> TurnEndEvent;
	public event Action<PuzzleConfig.TurnDirection> ChangeTurnConditonEvent;
	public event Action<IntVector2> ChangeMoveConditonEvent;

	/// <summary>
	/// インスタンスを返す
	/// </summary>
	public static PuzzleManager GetInstance()
	{
		// Yields null when the stored instance is unset or is not a PuzzleManager.
		return sm_instance as PuzzleManager;
	}

	//========================================
	// プロパティ
	//----------------------------------------
	public UIPuzzle PuzzleUI
	{
		get
		{
			if (m_UIPuzzle == null)
			{
				// Found lazily under the root, including inactive objects, and cached in the
				// serialized field.
				m_UIPuzzle = transform.root.GetComponentInChildren<UIPuzzle>(true);
			}
			return m_UIPuzzle;
		}
	}

	public PuzzleConfig.eMode Mode { get; set; }
	public string ReplayText { get; set; }
	public bool IsTutorialPlay { get; set; }
	public GameSaveData.PuzzleReturnData ReturnData { get; set; }
	public int[] SubmissionItemIDArray { get; set; }

	public StageConfig.eCategory StageCategory { get; private set; }
	public int StageMastersID { get; private set; }
	public int World { get; private set; }
	public int Stage { get; private set; }

	/// <summary>開始時のターン制限数</summary>
	public int StartTurnLimit { get; private set; }

	/// <summary>残りターン数</summary>
	public int RemainTurn { get { return StartTurnLimit + m_turn_limit_extension - CountTurn; } }

	public int CountMoves { get { return m_moves_info.Moves; } }
	public int CountTurn { get { return m_moves_info.TurnNum; } }
	public int CountMove { get { return m_moves_info.MoveNum; } }
	public int CountGimmick { get { return m_moves_info.GimmickNum; } }

	/// <summary>プレイ時間(秒)</summary>
	public float PlayTime { get; private set; }

	public bool IsAutoSolve
	{
		// These three modes replay recorded input through the sub task manager; IsGoal skips
		// saving the user solution for them.
		get { return Mode == PuzzleConfig.eMode.HELP || Mode == PuzzleConfig.eMode.AUTO_CLEAR || Mode == PuzzleConfig.eMode.REPLAY; }
	}

	/// <summary>
	/// Item use counts as running even though it is not queued on m_task_mngr.
	/// </summary>
	public bool IsRunningPuzzleTask { get { return m_task_mngr.IsRunning || m_is_use_item_running; } }

	/// <summary>アイテムのエリア選択中</summary>
	public bool IsUsingItem { get; private set; }

	public bool IsEnableUndo
	{
		// At least two snapshots are needed, so the starting board always stays on the stack.
		get { return m_undo_mngr.Count >= 2 && m_state == State.Play && !IsRunningPuzzleTask; }
	}

	public bool IsEnableAutoSave { get; set; }
	public bool IsRefrectedSubmissionItem { get; set; }

	/// <summary>購入で追加された戻る回数</summary>
	public int ExtendUndoNum
	{
		get { return m_extend_undo_num; }
		set
		{
			// Clamped at 0, then sent once for each Undo-type item ID, so every undo item display
			// shows the same purchased count.
			m_extend_undo_num = Mathf.Max(value, 0);
			foreach (int item_id in GetItemIDArray(PuzzleItemConfig.eItemType.Undo))
			{
				if (m_on_change_extend_item_num != null) { m_on_change_extend_item_num(item_id, m_extend_undo_num); }
			}
		}
	}

	//========================================
	// MonoBehaviour
	//----------------------------------------
	void Awake()
	{
		// When the base Awake with the shared instance reports false, this object skips auto-save
		// and the moves event setup.
		if (!Awake(ref sm_instance))
		{
			return;
		}
		IsEnableAutoSave = true;
		m_moves_info.ChangeMovesEvent += OnChangeMoves;
	}

	void OnDestroy()
	{
		// Releases the gimmick prefabs that LoadStageResource loaded into the Puzzle group.
		GameResourceManager.UnloadGroup(eResGroup.Puzzle);
		OnDestroy(ref sm_instance);
	}

	void Update()
	{
		// Puzzle tasks are stepped before the tutorial and auto-solve tasks that issue them.
		m_task_mngr.Update();
		m_sub_task_mngr.Update();

		if (!m_task_mngr.IsRunning)
		{
			// Once the queue is empty the drag task is gone, so the next ControlGimmick builds a
			// new task.
			m_ctrl_gmk_task = null;
		}

		UpdateItem();

		// Time and the TimeLimit mission advance only in Play and while not paused; running tasks
		// do not stop them.
		if (m_state == State.Play && !m_is_pause)
		{
			float delta = Time.deltaTime;
			PlayTime += delta;
			UpdateMission(PuzzleConfig.MissionType.TimeLimit, delta);
		}

		if (m_state == State.Play && !IsRunningPuzzleTask)
		{
			// プレイ開始時の盤面を記録
			if (m_undo_mngr.Count <= 0)
			{
				// The first idle Play frame with an empty stack records the starting board and
				// saves it.
				UpdatePuzzleReturnData();
			}
			// 中断時に失敗していた場合は続きから
			if (m_reserved_incomplete >= 0)
			{
				// A resumed failure waits until the start tasks finish, since this needs Play and
				// no running task.
				AddIncompleteTask((IncompleteType)m_reserved_incomplete);
				m_reserved_incomplete = -1;
			}
		}

		if (m_is_reserve_check_goal && !IsRunningPuzzleTask)
		{
			// IsGoal stays false without clearing the reservation while the state is not Play, so
			// this repeats each idle frame until play resumes.
			IsGoal();
		}
	}

	//========================================
	// シーン
	//----------------------------------------
	public override IEnumerator OnPreOpenScene()
	{
		// Loading blocks saving until the board is built.
		SetState(State.Loading);

		UIPuzzle ui = PuzzleUI;
		if (ui != null)
		{
			ui.SetCategory(StageCategory);
			ui.SetMode(IsAutoSolve ? UIPuzzle.eMode.AUTO_SOLVE : UIPuzzle.eMode.NORMAL);
			if (IsTutorialPlay) { ui.SetTutorialPlayMode(); }
		}

		// BGM,SEの読み込みとステージのBGM
		StageMastersBase stage_mst = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(StageMastersID, StageCategory);
		SoundManager snd_mngr = SoundManager.GetInstance();
		snd_mngr.Load("puzzle", (_result) =>
		{
			// BGM starts only after the sound group loads, and is skipped when the stage lookup
			// failed.
			if (stage_mst != null) snd_mngr.PlayBGM(SoundConfig.GetPuzzleBGMSoundID(stage_mst.BGMAssetId), 0.5f);
		});

		// The load task builds the board from World, Stage and any resume data.
		AddTask(new PuzzleTask.PuzzleTaskLoad(World, Stage, ReturnData), PuzzleTask.Priority.Load);

		// 盤面ができるまで待つ
		while (m_state == State.Loading)
		{
			// If nothing moves the state off Loading, this coroutine never finishes.
			yield return null;
		}
	}

	public override IEnumerator OnPreDeleteScene()
	{
		SoundManager snd_mngr = SoundManager.GetInstance();
		snd_mngr.StopBGM(0.5f);
		while (snd_mngr.IsPlayingBGM) yield return null;
		snd_mngr.Unload("puzzle");
	}

	//========================================
	// 状態
	//----------------------------------------
	public State GetState()
	{
		return m_state;
	}

	public void SetState(State _state)
	{
		m_state = _state;
	}

	public void AddTask(TaskBase _task, PuzzleTask.Priority _prio = PuzzleTask.Priority.Goal)
	{
		// The default priority is Goal when the caller gives none.
		m_task_mngr.AddTask(_task, (int)_prio);
	}

	//========================================
	// 準備
	//----------------------------------------
	public void SetStage(StageConfig.eCategory _ctgr, int _stage_masters_id)
	{
		StageCategory = _ctgr;
		StageMastersID = _stage_masters_id;

		StageMastersBase stage_mst = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(_stage_masters_id, _ctgr);
		// An unknown stage leaves World and Stage at 0.
		World = stage_mst != null ? stage_mst.World : 0;
		Stage = stage_mst != null ? stage_mst.Stage : 0;
	}

	public void SetAllGimmickID(int[] _gimmick_id_array)
	{
		// Also derives the number-ball order: IDs map to object types, only Number_1 to Number_9
		// are kept, and duplicates are dropped and sorted. Example: types Number_3, Number_1,
		// Number_3 give [Number_1, Number_3]. ReadClearInfo reads its length, so this must run
		// first.
		m_all_gimmick_id_array = _gimmick_id_array;

		// 数字玉の順番
		m_number_ball_array = (_gimmick_id_array ?? new int[0])
			.Select(x => PuzzleConfig.GetPuzzleObjectType(x))
			.Where(x => x >= PuzzleConfig.PuzzleObjectType.Number_1 && x <= PuzzleConfig.PuzzleObjectType.Number_9)
			.Distinct()
			.OrderBy(x => x)
			.ToArray();
	}

	/// <summary>ステージで使うギミックのプレハブを読み込む</summary>
	public void LoadStageResource(int[] _gimmick_id_array)
	{
		if (_gimmick_id_array == null) { return; }

		foreach (int id in _gimmick_id_array)
		{
			PuzzleConfig.PuzzleObjectInfo info = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(id);
			// Only prefab entries with a resource name are loaded; the rest are skipped.
			if (info == null || info.res_type != PuzzleConfig.ResourceType.Prefab || string.IsNullOrEmpty(info.res_name)) { continue; }

			GameResourceManager.Load(eResType.Gimmick, info.res_name, eResGroup.Puzzle, null);
		}
	}

	public void SetupItem()
	{
		// Written to the field directly, so no count-change event fires during setup.
		m_extend_undo_num = PlayData.PlayerData.UndoNum;
		if (PuzzleUI == null) { return; }

		// The item IDs returned by the UI setup are later handed to the tutorial task.
		m_item_id_array = PuzzleUI.SetupItemUI(StageMastersID, StageCategory, m_all_gimmick_id_array);
	}

	public void SetMissions(PuzzleConfig.Mission[] _mission_array)
	{
		// Null and None-type missions are dropped, so later missions shift down an index.
		m_mission_status = (_mission_array ?? new PuzzleConfig.Mission[0])
			.Where(x => x != null && x.type != PuzzleConfig.MissionType.None)
			.Select(x => { MissionStatus st = new MissionStatus(); st.Setup(x); return st; })
			.ToArray();

		if (PuzzleUI != null) { PuzzleUI.SetupMission(m_mission_status); }
	}

	/// <summary>クリア条件を読み込み、プレイ状態を初期化する</summary>
	public void ReadClearInfo(PuzzleConfig.ClearInfo _clear_info, PuzzleConfig.LayoutInfo[] _layout)
	{
		// A null clear info becomes a default one; a turn_limit of 0 or less means no limit,
		// because every check tests StartTurnLimit > 0.
		m_clear_info = _clear_info ?? new PuzzleConfig.ClearInfo();
		StartTurnLimit = m_clear_info.turn_limit;

		PuzzleConfig.LayoutInfo[] layout = _layout ?? new PuzzleConfig.LayoutInfo[0];
		m_clear_cond = new ClearElement();
		// A required count is set only when its condition flag is present; Key, Apple and Flower
		// are counted from the layout, Number from the number-ball array.
		if (m_clear_info.IsContainsClearCond(PuzzleConfig.ClearCond.Key))
		{
			m_clear_cond.Key = layout.Count(x => x.PuzzleObjectType == PuzzleConfig.PuzzleObjectType.Key);
		}
		if (m_clear_info.IsContainsClearCond(PuzzleConfig.ClearCond.Apple))
		{
			m_clear_cond.Star = layout.Count(x => x.PuzzleObjectType == PuzzleConfig.PuzzleObjectType.Apple);
		}
		if (m_clear_info.IsContainsClearCond(PuzzleConfig.ClearCond.Number))
		{
			m_clear_cond.Number = m_number_ball_array.Length;
		}
		if (m_clear_info.IsContainsClearCond(PuzzleConfig.ClearCond.Flower))
		{
			m_clear_cond.Flower = layout.Count(x => x.PuzzleObjectType == PuzzleConfig.PuzzleObjectType.Flower);
		}

		// Clears progress, counts, lives and the solution before the snapshot stack is emptied.
		ResetPlayStatus();

		if (PuzzleUI != null) { PuzzleUI.SetupOpeningPlate(m_clear_info.clear_cond); }

		m_undo_mngr.Clear();
		// The init flag lets listeners redraw the full requirement display.
		NotifyProgress(true);
	}

	/// <summary>中断データから復帰</summary>
	public void RebuildByReturnData(GameSaveData.PuzzleReturnData _data)
	{
		PuzzleConfig.LayoutInfo[] layout = GameDataManager.PuzzleConfig.LayoutList;
		// Sets up clear data as for a fresh start, then overwrites it with the saved values below.
		ReadClearInfo(GameDataManager.PuzzleConfig.GetClearInfo(), layout);

		ReturnData = _data;
		// The stack is restored first, so Current returns the last saved board.
		m_undo_mngr.SetArray(_data.undo_info_array);

		PlayTime = _data.play_time;
		m_turn_limit_extension = _data.turn_limit_extension;
		m_remain_life = _data.remain_life_num;
		ExtendUndoNum = _data.extend_undo_num;
		SubmissionItemIDArray = _data.submission_item_id_array;
		IsRefrectedSubmissionItem = _data.is_refrected_submission_item;
		// Saved required counts replace the layout-derived ones.
		if (_data.clear_info != null) { m_clear_cond = _data.clear_info; }

		UndoManager.UndoInfo info = m_undo_mngr.Current;
		m_progress = new ClearElement();
		// Missions are not taken from the snapshot here but from the saved mission values below.
		RestoreUndoInfo(info, false);

		// ミッションの値
		CValue[] msn_val = _data.mission_status_value;
		// Copies only as many values as both arrays hold; null entries leave the mission as set
		// up.
		for (int i = 0; i < m_mission_status.Length && msn_val != null && i < msn_val.Length; ++i)
		{
			if (msn_val[i] != null) { m_mission_status[i].SetValue(msn_val[i]); }
		}
		UpdateMissionUI();

		// 解法
		m_sln_creater.Clear();
		if (_data.solution_info_array != null) { m_sln_creater.SetReturnData(_data); }

		if (PuzzleUI != null) { PuzzleUI.SetRemainLife(m_remain_life); }
		UpdateTurnUI();

		// Ready ends the wait in OnPreOpenScene.
		SetState(State.Ready);
	}

	/// <summary>パズル開始</summary>
	public void StartPuzzle(bool _is_restart, bool _is_return)
	{
		m_is_pause = false;

		AddTask(new PuzzleTask.PuzzleTaskGameStart(_is_restart, _is_return), PuzzleTask.Priority.GameStart);

		// Submission items are applied only until IsRefrectedSubmissionItem is set, so a resume
		// does not apply them twice.
		if (!IsRefrectedSubmissionItem && !Utility.IsNullOrEmpty(SubmissionItemIDArray))
		{
			AddTask(new PuzzleTask.PuzzleTaskUseSubmissionItem(SubmissionItemIDArray), PuzzleTask.Priority.UseSubmissionItem);
		}

		PuzzleConfig.StageSetting stage_setting = GameDataManager.PuzzleConfig.StageSettings;
		AddTask(new PuzzleTask.PuzzleTaskTutorial(m_all_gimmick_id_array, m_item_id_array, stage_setting, IsAutoSolve), PuzzleTask.Priority.Tutorial);

		// 中断時に失敗していた場合
		if (_is_return && ReturnData != null)
		{
			// Turns a saved failure phase into the reserved failure that Update replays.
			if (ReturnData.phase == GameSaveData.ePuzzlePhase.TURN_OVER)
			{
				m_reserved_incomplete = (int)IncompleteType.TURN_OVER;
			}
			else if (ReturnData.phase == GameSaveData.ePuzzlePhase.EMPTY_LIFE)
			{
				m_reserved_incomplete = (int)IncompleteType.EMPTY_LIFE;
			}
		}

		// チュートリアルプレイ、自動解答
		m_sub_task_mngr = new TaskManager();
		// Tutorial play runs only on a fresh start; otherwise auto-solve uses ReplayText if given,
		// or the stored solution: user data for REPLAY, the example for HELP and AUTO_CLEAR.
		if (IsTutorialPlay && !_is_return)
		{
			m_sub_task_mngr.AddTask(new PuzzleTask.PuzzleTaskTutorialPlay());
		}
		else if (IsAutoSolve)
		{
			m_as_mngr = new AutoSolveManager();
			if (!string.IsNullOrEmpty(ReplayText))
			{
				m_sub_task_mngr.AddTask(new PuzzleTask.PuzzleTaskAutoSolve(m_as_mngr, ReplayText));
			}
			else
			{
				PuzzleSolutionConfig.eSolutionDataType type = Mode == PuzzleConfig.eMode.REPLAY
					? PuzzleSolutionConfig.eSolutionDataType.USER_DATA
					: PuzzleSolutionConfig.eSolutionDataType.EXAMPLE;
				m_sub_task_mngr.AddTask(new PuzzleTask.PuzzleTaskAutoSolve(World, Stage, type, m_as_mngr));
			}
		}
	}

	/// <summary>盤面を消して、最初から遊べる状態にする</summary>
	public void ResetPuzzle(bool _is_showed_video)
	{
		// Clears the board, tutorial conditions, progress listeners and mission values; counts and
		// lives are reset by ReadClearInfo.
		m_is_showed_video = _is_showed_video;
		IsEnableAutoSave = true;
		m_sub_task_mngr = new TaskManager();
		CancelItem();

		AbstractManager<PuzzleStageController>.GetInstance().ClearPuzzleObject();
		m_on_change_progress = null;

		IsRefrectedSubmissionItem = false;
		ResetMoveCondition();
		ResetTurnCondition();

		if (m_mission_status != null)
		{
			foreach (MissionStatus st in m_mission_status) { st.Reset(); }
		}
		if (PuzzleUI != null) { PuzzleUI.SetupMission(m_mission_status); }
	}

	//========================================
	// 一時停止、中断
	//----------------------------------------
	public void Pause(bool _is_pause)
	{
		m_is_pause = _is_pause;

		// Pause reaches the auto-solve manager and its UI only in auto-solve modes.
		if (IsAutoSolve)
		{
			if (m_as_mngr != null) { m_as_mngr.IsPause = _is_pause; }
			if (PuzzleUI != null) { PuzzleUI.SetPauseAutoSolve(_is_pause); }
		}
	}

	/// <summary>タッチ入力の有効無効</summary>
	public void SetActiveInput(bool _is_active)
	{
		// Searched on every call, including inactive objects; the receiver and its 2D collider are
		// both toggled so touches stop reaching it.
		PuzzleInputReceiver receiver = transform.root.GetComponentInChildren<PuzzleInputReceiver>(true);
		if (receiver == null) { return; }

		receiver.enabled = _is_active;
		Collider2D col = receiver.GetComponent<Collider2D>();
		if (col != null) { col.enabled = _is_active; }
	}

	/// <summary>ターンを追加して続ける</summary>
	public void Continue(int _add_turn)
	{
		// Example: limit 10, all turns used, then Continue(5) gives RemainTurn 5 and play resumes.
		m_turn_limit_extension += _add_turn;
		UpdateTurnUI();

		SetState(State.Play);
		UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Enable);
		AbstractManager<PuzzleStageController>.GetInstance().ShowReachableAreaGuide();
	}

	public void Retry(int[] _submission_item_id_array, bool _is_showed_video = false)
	{
		// Retry keeps the opening skipped by default; ReloadStage passes a third false to replay
		// it.
		AddTask(new PuzzleTask.PuzzleTaskReset(_submission_item_id_array, _is_showed_video), PuzzleTask.Priority.Reset);
	}

	/// <summary>最初の演出からやり直す</summary>
	public void ReloadStage(int[] _submission_item_id_array)
	{
		AddTask(new PuzzleTask.PuzzleTaskReset(_submission_item_id_array, false, false), PuzzleTask.Priority.Reset);
	}

	public void Giveup()
	{
		QuitPuzzle(false, false);
	}

	/// <summary>フィールドに戻る</summary>
	public void QuitPuzzle(bool _is_cleared, bool _is_next)
	{
		// 0 means no next world; for a normal stage with _is_next it becomes the world of the
		// current stage.
		int world_masters_id = 0;	// 次へ:フィールドで次のステージを選ぶ
		if (StageCategory == StageConfig.eCategory.NORMAL && _is_next)
		{
			WorldMasters world_mst = GameDataManager.StageConfig.SeachStageDataFromNormalStageMastersID(StageMastersID);
			world_masters_id = world_mst != null ? world_mst.Id : 0;
		}

		// Drops sub tasks so auto-solve stops issuing input after quitting.
		m_sub_task_mngr = new TaskManager();
		AddTask(new PuzzleTask.PuzzleTaskEnd(_is_cleared, world_masters_id), PuzzleTask.Priority.End);
	}

	//========================================
	// 操作
	//----------------------------------------
	private bool IsControllable()
	{
		// Shared gate for tilt, turn, move and item use: Play, not paused, no running task, no
		// item selection.
		return m_state == State.Play && !m_is_pause && !IsRunningPuzzleTask && !IsUsingItem;
	}

	/// <summary>ステージを傾ける(傾けた角度を返す)</summary>
	public float TiltStage(float _rot)
	{
		// 回せないとき、条件と違う方向には傾けない
		PuzzleConfig.TurnDirection dir = _rot > 0f ? PuzzleConfig.TurnDirection.Left : PuzzleConfig.TurnDirection.Right;
		// A refused tilt calls TiltFrame(0), so the frame returns level; a positive angle counts
		// as a Left turn for the tutorial check.
		if (!IsControllable() || !AbstractManager<PuzzleStageController>.GetInstance().IsEnableTurn || m_move_condition != DEFAULT_MOVE_CONDITION || (StartTurnLimit > 0 && RemainTurn <= 0)
			|| (m_turn_condition != PuzzleConfig.TurnDirection.None && dir != m_turn_condition))
		{
			return AbstractManager<PuzzleStageController>.GetInstance().TiltFrame(0f);
		}

		float tilt_max = GameDataManager.ParamData.SearchParameterFloat("pzl_rot_tilt_max");
		// Example: a max of 30 clamps 45 to 30; a max of 0 or less leaves the angle unclamped.
		float rot = tilt_max > 0f ? Mathf.Clamp(_rot, -tilt_max, tilt_max) : _rot;
		return AbstractManager<PuzzleStageController>.GetInstance().TiltFrame(rot);
	}

	/// <summary>ステージを回す(受け付けたらtrue)</summary>
	public bool TurnStage(PuzzleConfig.TurnDirection _dir, float _tilt_rot)
	{
		if (_dir == PuzzleConfig.TurnDirection.None || !IsControllable() || !AbstractManager<PuzzleStageController>.GetInstance().IsEnableTurn)
		{
			return false;
		}
		// With a turn limit, no turn is accepted once the remaining turns reach 0.
		if (StartTurnLimit > 0 && RemainTurn <= 0)
		{
			return false;
		}
		// チュートリアルの条件
		if (m_move_condition != DEFAULT_MOVE_CONDITION
			|| (m_turn_condition != PuzzleConfig.TurnDirection.None && m_turn_condition != _dir))
		{
			return false;
		}

		PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
		// The task calls OnTurnBegin and OnTurnEnd, which do the counting and checks.
		AddTask(new PuzzleTask.PuzzleTaskTurn(psc, _dir, _tilt_rot, OnTurnBegin, OnTurnEnd), PuzzleTask.Priority.Turn);

		return true;
	}

	private void OnTurnBegin(PuzzleConfig.TurnDirection _dir)
	{
		// The turn is recorded and counted at its start, before the board settles.
		m_sln_creater.AddTurn(_dir);
		m_moves_info.TurnNum++;

		if (TurnBeginEvent != null) { TurnBeginEvent(_dir); }
	}

	private void OnTurnEnd(PuzzleConfig.TurnDirection _dir)
	{
		if (TurnEndEvent != null) { TurnEndEvent(_dir); }

		NotifyASProgress();
		// The turn-over check runs after the turn finishes, so gimmicks set off by the turn can
		// still clear the stage first.
		CheckTurnOver();
	}

	/// <summary>重力で落とすだけ(回転なし)</summary>
	public void FallPuzzleObject()
	{
		PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
		// No begin callback, so no turn is counted or recorded; the end still checks turn over.
		AddTask(new PuzzleTask.PuzzleTaskTurn(psc, PuzzleConfig.TurnDirection.None, 0f, null, x => CheckTurnOver()), PuzzleTask.Priority.Turn);
	}

	/// <summary>キャラを移動</summary>
	public void MoveChara(IntVector2 _area)
	{
		if (!IsControllable())
		{
			return;
		}
		// チュートリアルの条件
		if (m_turn_condition != PuzzleConfig.TurnDirection.None
			|| (m_move_condition != DEFAULT_MOVE_CONDITION && m_move_condition != _area))
		{
			return;
		}

		PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
		if (!psc.CanMoveArea(_area))
		{
			return;
		}

		AddTask(new PuzzleTask.PuzzleTaskMoveChara(psc, _area, !IsAutoSolve, OnMoveCharaBegin, OnMoveCharaEnd), PuzzleTask.Priority.MoveChara);
	}

	private void OnMoveCharaBegin()
	{
		m_moves_info.MoveNum++;
		// StepLimit is counted as the move starts.
		UpdateMission(PuzzleConfig.MissionType.StepLimit);

		if (MoveCharaBeginEvent != null) { MoveCharaBeginEvent(); }
	}

	private void OnMoveCharaEnd()
	{
		if (MoveCharaEndEvent != null) { MoveCharaEndEvent(); }

		NotifyASProgress();
	}

	/// <summary>ギミックを操作</summary>
	public void ControlGimmick(PuzzleConfig.GimmickEventType _type, GimmickEvent.ControlGimmickParam _param)
	{
		ControlGimmick(_type, new GimmickEvent.ControlGimmickParam[] { _param });
	}

	public void ControlGimmick(PuzzleConfig.GimmickEventType _type, GimmickEvent.ControlGimmickParam[] _params)
	{
		// Unlike the other inputs, this gate does not yet check for running tasks, so drag updates
		// can reach a gimmick task that is still running.
		if (Utility.IsNullOrEmpty(_params) || m_state != State.Play || m_is_pause || IsUsingItem)
		{
			return;
		}

		// ドラッグ中は動作中のタスクにパラメータを渡す
		if (m_ctrl_gmk_task != null)
		{
			if (_type == PuzzleConfig.GimmickEventType.OnDrag && m_ctrl_gmk_type == PuzzleConfig.GimmickEventType.OnDrag)
			{
				// Only the last parameter is forwarded, and any other input while a gimmick task
				// exists is ignored.
				m_ctrl_gmk_task.SetParameter(_params[_params.Length - 1], _type);
			}
			return;
		}
		if (IsRunningPuzzleTask)
		{
			return;
		}
		if (m_move_condition != DEFAULT_MOVE_CONDITION || m_turn_condition != PuzzleConfig.TurnDirection.None)
		{
			return;
		}

		PuzzleConfig.GimmickEventType type = _type;
		// AllControll input is replayed as a sequence of drag steps.
		if (type == PuzzleConfig.GimmickEventType.AllControll)
		{
			// 一括操作はドラッグとして順に再生
			type = PuzzleConfig.GimmickEventType.OnDrag;
		}
		else if (type == PuzzleConfig.GimmickEventType.OnTouch)
		{
			// 記録の再生ではタッチ式かクリック式か区別しない
			PuzzleStageController.PuzzleObjectData pod = AbstractManager<PuzzleStageController>.GetInstance().GetPuzzleObjectDataArea(_params[0].cur_touch_area);
			// A touch on an object that has only a click event is run as a click.
			if (pod != null && !pod.IsExistEvent(type) && pod.IsExistEvent(PuzzleConfig.GimmickEventType.OnClick))
			{
				type = PuzzleConfig.GimmickEventType.OnClick;
			}
		}

		m_ctrl_gmk_type = type;
		m_ctrl_gmk_task = _params.Length == 1
			? new PuzzleTask.PuzzleTaskControlGimmick(_params[0], type)
			: new PuzzleTask.PuzzleTaskControlGimmick(_params, type);
		AddTask(m_ctrl_gmk_task, PuzzleTask.Priority.ControlGimmick);
	}

	/// <summary>歩いたり、ギミックを操作したときに動くギミックを動かす</summary>
	public void ActWalkOrGimmick()
	{
		PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
		PuzzleStageController.PuzzleObjectData player = psc.GetPlayerData();

		// Iterating a copy keeps the loop valid even if a gimmick changes PuzzleObjectList.
		foreach (PuzzleStageController.PuzzleObjectData pod in psc.PuzzleObjectList.ToArray())
		{
			if (pod != null && pod.IsExistEvent(PuzzleConfig.GimmickEventType.OnWalkPlayer))
			{
				psc.RunGimmick(pod, PuzzleConfig.GimmickEventType.OnWalkPlayer, player);
			}
		}
	}

	/// <summary>ひとつ前の盤面に戻す(_is_death:死亡時に死ぬ前の盤面へ戻す)</summary>
	public void Undo(bool _is_death)
	{
		AddTask(new PuzzleTask.PuzzleTaskUndo(() =>
			{
				// A death rewinds to Current, the snapshot taken before the fatal action; a normal
				// undo pops.
				UndoManager.UndoInfo info = _is_death ? m_undo_mngr.Current : m_undo_mngr.Pop();
				RestoreUndoInfo(info, true);

				m_is_death = false;
				m_is_goal = false;
				m_is_reserve_check_goal = false;
				SetState(State.Play);

				// Saves without pushing, so the restored board is not recorded twice.
				UpdatePuzzleReturnData(false);
			}), PuzzleTask.Priority.Undo);
	}

	//========================================
	// アイテム
	//----------------------------------------
	public void UseItem(int _item_id)
	{
		if (!IsControllable())
		{
			return;
		}

		PuzzleItemMasters item_mst = GameDataManager.PuzzleItemMaster.SearchData(_item_id);
		if (item_mst == null)
		{
			return;
		}

		m_using_item_id = _item_id;
		m_item_ctrl = new PuzzleItemController(item_mst.Type);
		IsUsingItem = true;

		AbstractManager<PuzzleStageController>.GetInstance().HideReachableArea(true);
		// Opens the confirm dialog; OK stays disabled until the controller reports it is ready,
		// such as after a target area is chosen.
		PuzzleUI.OpenItemConfirmToUse(_item_id);
		PuzzleUI.SetEnableItemConfirmOKButton(m_item_ctrl.IsReadyUse());
	}

	/// <summary>アイテムの対象エリアを選ぶ</summary>
	public void SetSelctItemArea(IntVector2 _area, bool _is_drag = false)
	{
		if (!IsUsingItem || m_item_ctrl == null)
		{
			return;
		}

		m_item_ctrl.SetTargetArea(_area, _is_drag);
		AbstractManager<UIInputGuide>.GetInstance().ShowCircle(_area, UIInputGuide.Circle.TOUCH_GIMMICK);
		PuzzleUI.SetEnableItemConfirmOKButton(m_item_ctrl.IsReadyUse());
	}

	/// <summary>アイテム使用決定</summary>
	public void DecideItem()
	{
		if (!IsUsingItem || m_item_ctrl == null || !m_item_ctrl.IsReadyUse())
		{
			return;
		}
		IsUsingItem = false;
		AbstractManager<UIInputGuide>.GetInstance().HideCircle();

		// 延長分から先に使う
		int item_id = m_using_item_id;
		int[] undo_ids = GetItemIDArray(PuzzleItemConfig.eItemType.Undo);
		// Undo items spend the purchased extension first and write the new count to PlayerData;
		// other items consume inventory and notify the server.
		if (undo_ids.Contains(item_id) && m_extend_undo_num > 0)
		{
			ExtendUndoNum = m_extend_undo_num - 1;
			PlayData.PlayerData.UndoNum = m_extend_undo_num;
		}
		else
		{
			PlayData.ItemInventory.Consume(item_id, 1);
			PostUseItem(item_id);
		}

		// UpdateItem now steps the item each frame until it finishes.
		m_is_use_item_running = true;
	}

	public void CancelItem()
	{
		if (IsUsingItem)
		{
			AbstractManager<UIInputGuide>.GetInstance().HideCircle();
			AbstractManager<PuzzleStageController>.GetInstance().ShowReachableAreaGuide();
		}
		IsUsingItem = false;
		m_is_use_item_running = false;
		m_item_ctrl = null;
	}

	public int GetExtendPuzzleItemNum(int _item_id)
	{
		return GetItemIDArray(PuzzleItemConfig.eItemType.Undo).Contains(_item_id) ? m_extend_undo_num : 0;
	}

	public void AddChangeExtendPuzzleItemNumEvent(Action<int, int> _evt)
	{
		m_on_change_extend_item_num += _evt;
	}

	public void RemoveChangeExtendPuzzleItemNumEvent(Action<int, int> _evt)
	{
		m_on_change_extend_item_num -= _evt;
	}

	/// <summary>申請アイテムをミッションに反映</summary>
	public void UseSubmissionItem(int _idx, int _value)
	{
		if (_idx < 0 || _idx >= m_mission_status.Length)
		{
			return;
		}
		m_mission_status[_idx].UseSubmisionItem(_value);
		if (PuzzleUI != null) { PuzzleUI.UpdateMission(m_mission_status[_idx], _idx); }
	}

	private void UpdateItem()
	{
		if (!m_is_use_item_running || m_item_ctrl == null)
		{
			return;
		}
		// UpdateUseItem returns true once the item effect is finished.
		if (!m_item_ctrl.UpdateUseItem())
		{
			return;
		}

		m_is_use_item_running = false;
		PuzzleItemMasters item_mst = GameDataManager.PuzzleItemMaster.SearchData(m_using_item_id);
		m_item_ctrl = null;

		// 戻るアイテムは戻った盤面を記録済み
		if (item_mst != null && item_mst.Type == PuzzleItemConfig.eItemType.Undo)
		{
			return;
		}
		// While other tasks run, the guide and snapshot are left to them.
		if (!m_task_mngr.IsRunning)
		{
			AbstractManager<PuzzleStageController>.GetInstance().ShowReachableAreaGuide();
			UpdatePuzzleReturnData();
		}
	}

	private void PostUseItem(int _item_id)
	{
		ConnectionClient http_client = new ConnectionClient();
		UsePuzzleItemPost post = new UsePuzzleItemPost();
		post.SetPuzzleItemMastersID(_item_id);
		post.OnReceivedResponseEvent = http_client.OnReceivedPostResult;
		http_client.DontCheckMasterVersion = true;
		http_client.OnSuccessEvent = x =>
			{
				UsePuzzleItemReceived received = x as UsePuzzleItemReceived;
				if (received != null && received.UserPuzzleItemList != null)
				{
					// On success the inventory is replaced with the server's list.
					PlayData.ItemInventory.SetItemAll(received.UserPuzzleItemList);
				}
			};
		http_client.WWWPost(post, post, false, 0f);
	}

	private int[] GetItemIDArray(PuzzleItemConfig.eItemType _type)
	{
		PuzzleItemMasters[] table = GameDataManager.PuzzleItemMaster != null ? GameDataManager.PuzzleItemMaster.Table : null;
		return table == null ? new int[0] : table.Where(x => x.Type == _type).Select(x => x.Id).ToArray();
	}

	//========================================
	// ミッション
	//----------------------------------------
	public void UpdateMission(PuzzleConfig.MissionType _type, params object[] _params)
	{
		for (int i = 0; i < m_mission_status.Length; ++i)
		{
			MissionStatus st = m_mission_status[i];
			// Missions not set up are skipped.
			if (!st.IsSetupped) { continue; }

			if (st.UpdateMission(_type, _params) && PuzzleUI != null)
			{
				PuzzleUI.UpdateMission(st, i);
			}
		}
	}

	public PuzzleConfig.Mission GetMission(int _idx)
	{
		return (_idx >= 0 && _idx < m_mission_status.Length) ? m_mission_status[_idx].Mission : null;
	}

	public bool IsAchievedMission(int _idx)
	{
		return _idx >= 0 && _idx < m_mission_status.Length && m_mission_status[_idx].IsAchieved;
	}

	public byte GetClearedMissionBit()
	{
		byte bit = 0;
		for (int i = 0; i < m_mission_status.Length; ++i)
		{
			// Bit i marks mission i; example: missions 0 and 2 achieved give 0b101 = 5. A byte
			// holds at most eight missions.
			if (m_mission_status[i].IsAchieved) { bit |= (byte)(1 << i); }
		}
		return bit;
	}

	private void UpdateMissionUI()
	{
		if (PuzzleUI == null) { return; }
		for (int i = 0; i < m_mission_status.Length; ++i)
		{
			PuzzleUI.UpdateMission(m_mission_status[i], i);
		}
	}

	//========================================
	// 勝敗
	//----------------------------------------
	/// <summary>死亡(PuzzleStageController.SetDeathから)</summary>
	public void SetDeath(DeathType _type)
	{
		// Whichever of death or goal comes first wins; later deaths are ignored.
		if (m_is_death || m_is_goal)
		{
			return;
		}
		m_is_death = true;
		m_is_reserve_check_goal = false;

		AddTask(new PuzzleTask.PuzzleTaskDeath(OnEndDeath), PuzzleTask.Priority.Death);
	}

	private void OnEndDeath()
	{
		// A life is taken after the death animation; 0 ends the stage, otherwise the board
		// rewinds.
		m_remain_life = Mathf.Max(m_remain_life - 1, 0);
		if (PuzzleUI != null) { PuzzleUI.SetRemainLife(m_remain_life); }

		if (m_remain_life <= 0)
		{
			AddIncompleteTask(IncompleteType.EMPTY_LIFE);
		}
		else
		{
			// 死ぬ前の盤面に戻す
			Undo(true);
		}
	}

	public bool IsDeath()
	{
		return m_is_death;
	}

	public bool IsGoal()
	{
		if (m_is_goal)
		{
			return true;
		}
		if (!m_is_reserve_check_goal || m_is_death || m_state != State.Play)
		{
			return false;
		}
		// The reservation is consumed even when the conditions then fail.
		m_is_reserve_check_goal = false;

		if (!IsSatisfiedClearCond())
		{
			return false;
		}

		m_is_goal = true;
		SetState(State.Clear);

		// 解法を記録
		if (!IsAutoSolve)
		{
			// Only the player's own clears are saved as a user solution.
			m_sln_creater.SaveSolutionData(World, Stage, PuzzleSolutionConfig.eSolutionDataType.USER_DATA);
		}

		StageMastersBase stage_mst = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(StageMastersID, StageCategory);
		// Stamina for the goal task is the stage's SpendHeart, or 0 if the stage is not found.
		int need_stamina = stage_mst != null ? stage_mst.SpendHeart : 0;
		AddTask(new PuzzleTask.PuzzleTaskGoal(Mode, need_stamina, !IsAutoSolve), PuzzleTask.Priority.Goal);

		return true;
	}

	/// <summary>ゴール判定を予約(イベント処理の後で判定する)</summary>
	public void ReserveCheckGoal()
	{
		m_is_reserve_check_goal = true;
	}

	private bool IsSatisfiedClearCond()
	{
		bool is_collected =
			m_progress.Key >= m_clear_cond.Key &&
			m_progress.Star >= m_clear_cond.Star &&
			m_progress.Number >= m_clear_cond.Number &&
			m_progress.Flower >= m_clear_cond.Flower;
		if (!is_collected)
		{
			return false;
		}

		// 扉が条件なら、扉の上にいること
		bool is_need_door = m_clear_info == null
			|| m_clear_info.IsContainsClearCond(PuzzleConfig.ClearCond.Door)
			|| m_clear_info.clear_cond == PuzzleConfig.ClearCond.None;
		// The door is required when it is a listed condition, when there are no conditions, or
		// when clear info is missing. Example: Key only clears once all keys are taken, wherever
		// the player stands.
		if (!is_need_door)
		{
			return true;
		}

		PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
		PuzzleStageController.PuzzleObjectData player = psc.GetPlayerData();
		if (player == null)
		{
			return false;
		}
		// The Back layer at the player's area must hold the Goal object.
		PuzzleStageController.PuzzleObjectData back = psc.GetPuzzleObjectDataArea(player.CurrentArea, PuzzleConfig.Layer.Back);
		return back != null && back.ObjType == PuzzleConfig.PuzzleObjectType.Goal;
	}

	private void CheckTurnOver()
	{
		// IsGoal runs first, so a clear on the last allowed turn wins over turn over.
		if (m_is_death || m_is_goal || IsGoal() || m_state != State.Play)
		{
			return;
		}
		if (StartTurnLimit > 0 && RemainTurn <= 0)
		{
			AddIncompleteTask(IncompleteType.TURN_OVER);
		}
	}

	private void AddIncompleteTask(IncompleteType _type)
	{
		// The failure state is set at once, which blocks input before the failure task runs.
		SetState(_type == IncompleteType.TURN_OVER ? State.TurnOver : State.EmptyLife);
		AbstractManager<PuzzleStageController>.GetInstance().HideReachableArea(true);
		AddTask(new PuzzleTask.PuzzleTaskTurnOver(_type), PuzzleTask.Priority.TurnOver);
	}

	//========================================
	// 収集物
	//----------------------------------------
	public void AddGetKey()
	{
		m_progress.Key++;
		NotifyProgress(false);
	}

	public void AddGetStar()
	{
		m_progress.Star++;
		NotifyProgress(false);
	}

	public void AddGetNumberBall()
	{
		m_progress.Number++;
		NotifyProgress(false);
	}

	public void SetEnableFlower(bool _is_enable)
	{
		// Flowers can be turned off again; the count never drops below 0.
		m_progress.Flower = Mathf.Max(m_progress.Flower + (_is_enable ? 1 : -1), 0);
		NotifyProgress(false);
	}

	/// <summary>次に取る数字玉</summary>
	public PuzzleConfig.PuzzleObjectType GetNextNumberBall()
	{
		// Example: array [Number_2, Number_5] with Number 1 gives Number_5; with Number 2 it gives
		// None.
		int idx = m_progress.Number;
		return idx < m_number_ball_array.Length ? m_number_ball_array[idx] : PuzzleConfig.PuzzleObjectType.None;
	}

	/// <summary>次に取る数字玉の数字</summary>
	public int GetNextNumberBallNum()
	{
		PuzzleConfig.PuzzleObjectType type = GetNextNumberBall();
		// The digit is the type's offset from PuzzleObjectType.Number; None gives 0.
		return type == PuzzleConfig.PuzzleObjectType.None ? 0 : (int)type - (int)PuzzleConfig.PuzzleObjectType.Number;
	}

	public bool IsNeedNumberbBall()
	{
		return m_number_ball_array.Length > 0;
	}

	public bool IsGatheredNumberbBall()
	{
		return m_progress.Number >= m_number_ball_array.Length;
	}

	public void AddChangeProgressEvent(Action<ClearElement, ClearElement, bool> _evt)
	{
		m_on_change_progress += _evt;
		// A new listener gets an immediate init call once clear info exists.
		if (_evt != null && m_clear_info != null) { _evt(m_clear_cond, m_progress, true); }
	}

	public void AddChangeASProgressEvent(Action<int, int> _evt)
	{
		m_on_change_as_progress += _evt;
	}

	private void NotifyProgress(bool _is_init)
	{
		if (m_on_change_progress != null) { m_on_change_progress(m_clear_cond, m_progress, _is_init); }
	}

	private void NotifyASProgress()
	{
		if (!IsAutoSolve || m_on_change_as_progress == null) { return; }

		int max = m_as_mngr != null ? m_as_mngr.Count : 0;
		int cur = m_as_mngr != null ? m_as_mngr.Index : 0;
		// The current index is capped at the total so the display never passes 100%.
		m_on_change_as_progress(Mathf.Min(cur, max), max);
	}

	//========================================
	// 手数、解法
	//----------------------------------------
	public void AddGimmickNum()
	{
		m_moves_info.GimmickNum++;
	}

	public void AddSolveMove(IntVector2 _area)
	{
		m_sln_creater.AddMove(_area);
	}

	public void AddControlGimmick(IntVector2[] _area_array)
	{
		m_sln_creater.AddControlGimmick(_area_array);
	}

	public void FixControlGimmick()
	{
		m_sln_creater.FixControlGimmick();
		NotifyASProgress();
	}

	public string ConvertSolutionInfoToText()
	{
		return m_sln_creater.ConvertSolutionInfoToText();
	}

	private void OnChangeMoves(int _moves, int _turn_num, int _move_num, int _gimmick_num)
	{
		if (PuzzleUI == null) { return; }

		PuzzleUI.SetControlCount(PuzzleSolutionConfig.eInputType.Turn, _turn_num);
		PuzzleUI.SetControlCount(PuzzleSolutionConfig.eInputType.Move, _move_num);
		PuzzleUI.SetControlCount(PuzzleSolutionConfig.eInputType.Gimmick, _gimmick_num);
		UpdateTurnUI();
	}

	private void UpdateTurnUI()
	{
		if (PuzzleUI == null) { return; }

		// Turn-limited stages show remaining turns, never below 0; others show total moves.
		if (StartTurnLimit > 0)
		{
			PuzzleUI.SetTurnLimit(Mathf.Max(RemainTurn, 0));
		}
		else
		{
			PuzzleUI.SetMoves(CountMoves);
		}
	}

	//========================================
	// チュートリアルの操作条件
	//----------------------------------------
	public void SetMoveCondition(IntVector2 _area)
	{
		m_move_condition = _area;
		if (ChangeMoveConditonEvent != null) { ChangeMoveConditonEvent(_area); }
	}

	public void ResetMoveCondition()
	{
		SetMoveCondition(DEFAULT_MOVE_CONDITION);
	}

	public void SetTurnCondition(PuzzleConfig.TurnDirection _dir)
	{
		m_turn_condition = _dir;
		if (ChangeTurnConditonEvent != null) { ChangeTurnConditonEvent(_dir); }
	}

	public void ResetTurnCondition()
	{
		SetTurnCondition(PuzzleConfig.TurnDirection.None);
	}

	//========================================
	// 戻る情報
	//----------------------------------------
	/// <summary>今の盤面を記録して中断データを更新</summary>
	public void UpdatePuzzleReturnData()
	{
		UpdatePuzzleReturnData(true);
	}

	private void UpdatePuzzleReturnData(bool _is_push)
	{
		if (m_state == State.Loading)
		{
			return;
		}
		// 盤面の記録はプレイ中のみ(失敗時は保存だけ)
		if (_is_push && m_state == State.Play)
		{
			// Snapshots are pushed only in Play; in failure or clear states the save still
			// updates.
			m_undo_mngr.Push(CreateUndoInfo());
		}
		if (IsEnableAutoSave)
		{
			SavePuzzleReturnData(true);
		}
	}

	/// <summary>中断データを保存(_is_keep:falseなら削除)</summary>
	public void SavePuzzleReturnData(bool _is_keep)
	{
		GameSaveData.PuzzleReturnData data;
		if (_is_keep)
		{
			data = CreateReturnData();
		}
		else
		{
			// An empty NONE-phase record overwrites the saved resume data.
			data = new GameSaveData.PuzzleReturnData();
			data.phase = GameSaveData.ePuzzlePhase.NONE;
		}
		SaveData.SavePuzzleReturnData(data);
	}

	private GameSaveData.PuzzleReturnData CreateReturnData()
	{
		// Reuses the ReturnData object, so it always matches the last save.
		GameSaveData.PuzzleReturnData data = ReturnData ?? new GameSaveData.PuzzleReturnData();
		ReturnData = data;

		switch (m_state)
		{
			case State.TurnOver:	data.phase = GameSaveData.ePuzzlePhase.TURN_OVER; break;
			case State.EmptyLife:	data.phase = GameSaveData.ePuzzlePhase.EMPTY_LIFE; break;
			case State.Clear:		data.phase = GameSaveData.ePuzzlePhase.CLEARED; break;
			default:				data.phase = GameSaveData.ePuzzlePhase.PLAYING; break;
		}
		data.category = StageCategory;
		data.stage_masters_id = StageMastersID;
		data.world = World;
		data.stage = Stage;
		data.play_time = PlayTime;
		// These store references to the live objects, not copies.
		data.clear_info = m_clear_cond;
		data.progress = m_progress;
		data.turn_limit_extension = m_turn_limit_extension;
		data.mission_status_value = m_mission_status.Select(x => new CValue(x.Value)).ToArray();
		data.extend_undo_num = m_extend_undo_num;
		data.submission_item_id_array = SubmissionItemIDArray;
		data.is_refrected_submission_item = IsRefrectedSubmissionItem;
		data.remain_life_num = m_remain_life;
		data.undo_info_array = m_undo_mngr.ToArray();
		data.solution_info_array = m_sln_creater.GetSolutionInfoArray();

		PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
		data.cur_stage_size = psc.CurStageSize;
		data.origin_stage_size = PuzzleConfig.STAGE_SIZE;
		data.obj_hdl = psc.PlayerHandle;

		return data;
	}

	//========================================
	// 盤面の記録
	//----------------------------------------
	private UndoManager.UndoInfo CreateUndoInfo()
	{
		UndoManager.UndoInfo info = UndoManager.CreateUndoInfo(AbstractManager<PuzzleStageController>.GetInstance());
		info.turn_num = CountTurn;
		info.move_num = CountMove;
		info.gimmick_num = CountGimmick;
		info.mission_value_array = m_mission_status.Select(x => new CValue(x.Value)).ToArray();
		// Cloned so the snapshot stays fixed as progress changes.
		info.progress = m_progress.Clone();
		// The solution length at this point lets a restore trim later entries.
		info.solution_num = m_sln_creater.GetSolutionInfoArray().Length;
		return info;
	}

	private void RestoreUndoInfo(UndoManager.UndoInfo _info, bool _is_restore_mission)
	{
		if (_info == null)
		{
			return;
		}

		// 収集(盤面を作り直すときに数字玉などが参照する)
		m_progress = _info.progress != null ? _info.progress.Clone() : new ClearElement();

		// 盤面(作り直すとゴールなどが進捗イベントを登録し直す)
		m_on_change_progress = null;
		// Listeners are cleared before the rebuild, then re-registered by the new board objects,
		// which get the init notice.
		UndoManager.RebuildStage(AbstractManager<PuzzleStageController>.GetInstance(), _info);
		NotifyProgress(true);

		// 手数
		m_moves_info.TurnNum = _info.turn_num;
		m_moves_info.MoveNum = _info.move_num;
		m_moves_info.GimmickNum = _info.gimmick_num;

		// ミッション
		if (_is_restore_mission && _info.mission_value_array != null)
		{
			for (int i = 0; i < m_mission_status.Length && i < _info.mission_value_array.Length; ++i)
			{
				// 時間はプレイ時間と共に進むので戻さない
				if (m_mission_status[i].Mission.type == PuzzleConfig.MissionType.TimeLimit) { continue; }
				m_mission_status[i].SetValue(_info.mission_value_array[i]);
			}
			UpdateMissionUI();
		}

		// 解法
		PuzzleSolutionConfig.SolutionInfo[] sln = m_sln_creater.GetSolutionInfoArray();
		// Example: 7 recorded entries and a snapshot of 5 keep the first 5.
		if (_info.solution_num < sln.Length)
		{
			GameSaveData.PuzzleReturnData return_data = new GameSaveData.PuzzleReturnData();
			return_data.solution_info_array = sln.Take(_info.solution_num).ToArray();
			m_sln_creater.SetReturnData(return_data);
		}
	}

	/// <summary>プレイ状態の初期化</summary>
	private void ResetPlayStatus()
	{
		PlayTime = 0f;
		m_turn_limit_extension = 0;
		// Also resets collected counts and the solution recorder, which starts a new recording.
		m_remain_life = PuzzleConfig.REMAIN_LIFE_NUM;
		m_is_death = false;
		m_is_goal = false;
		m_is_reserve_check_goal = false;
		m_progress = new ClearElement();
		m_moves_info.ResetParameter();
		m_sln_creater.Clear();
		m_sln_creater.StartSolutionInfo();

		if (PuzzleUI != null)
		{
			PuzzleUI.SetCategory(StageCategory);
			PuzzleUI.SetRemainLife(m_remain_life);
		}
		UpdateTurnUI();
	}
}
