/*
 * Runs the puzzle board as a singleton manager. It builds objects from a layout into front and
 * back area tables and keeps an area-effect table that it rebuilds from the effect sources. Each
 * frame it advances object controllers and a state machine: Idle to Turning to Falling to Idle for
 * a stage turn, and Idle to CharaMoving to Falling to Idle for a player move. At the end of a turn
 * every object's logical area is rotated, while display positions go through the static turn
 * count, so objects keep their place under a parent that is itself rotated. Controller callbacks
 * feed back into table updates, gimmick events and area-effect checks, and gimmick events that do
 * not finish in one call continue as coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//================================================================================
// パズルステージ管理
// 盤面(前面/背面)テーブル、エリア効果、ステージ回転、落下、キャラ移動、ギミックイベントを扱う
// エリアは論理座標(重力は常に +y)。表示はステージ回転前の座標(Turned)で置き、ステージの親を回転させる
//================================================================================
public class PuzzleStageController : AbstractManager<PuzzleStageController>
{
	//============================================================
	// 定義
	//============================================================
	public enum State
	{
		Idle,			// 待機
		Turning,		// 回転中
		CharaMoving,	// キャラ移動中
		Falling,		// 落下中
	}

	// パズルオブジェクトデータ
	public class PuzzleObjectData
	{
		public int ID;
		/// <summary>
		/// Key into m_pod_dict, taken from m_next_handle, which ClearPuzzleObject does not reset;
		/// it starts at 1, so 0 can mean "no object", as m_player_handle uses it.
		/// </summary>
		public int ObjectHandle;
		/// <summary>
		/// Logical area with gravity toward +y. Objects that fall off the board keep their last
		/// area here.
		/// </summary>
		public IntVector2 CurrentArea = IntVector2.zero;
		public PuzzleConfig.Layer Layer = PuzzleConfig.Layer.Front;
		public PuzzleConfig.LayoutInfo LayoutInfo;
		public PuzzleConfig.PuzzleObjectInfo Info;
		public PuzzleObjectBase PuzzleObject;
		public PuzzleConfig.EffectParameter EffStatus;
		public PuzzleObjectController Controller;

		/// <summary>
		/// IsHold keeps an object from falling and a shadow from stepping; IsPetrified blocks death
		/// and player movement; IsExcluded means the object is out of both tables and hidden, and
		/// its effects are skipped during rebuilds.
		/// </summary>
		public bool IsHold { get; set; }
		public bool IsPetrified { get; set; }
		public bool IsExcluded { get; set; }
		public Action OnRelease { get; set; }

		/// <summary>
		/// Reads LayoutInfo, so this is only valid after CreatePuzzleObject has filled it in.
		/// </summary>
		public PuzzleConfig.PuzzleObjectType ObjType { get { return LayoutInfo.PuzzleObjectType; } }
		/// <summary>
		/// True for any type whose base type is Player. The player-handle choice at creation
		/// excludes PlayerShadow on top of this check.
		/// </summary>
		public bool IsPlayerType { get { return PuzzleConfig.ConvertTypeBase(ObjType) == PuzzleConfig.PuzzleObjectType.Player; } }
		public bool ValidGravity { get { return Info != null && Info.ValidGravity; } }

		public bool IsExistEvent(PuzzleConfig.GimmickEventType _type)
		{
			return Info != null && Info.IsExistEvent(_type);
		}
	}

	// エリアごとの効果
	public class AreaEffectData
	{
		/// <summary>
		/// The bitwise union of every effect type on the area; EffectList holds their sources, and
		/// the rows filled by water have no source entry.
		/// </summary>
		public PuzzleConfig.EffectType MixedType = PuzzleConfig.EffectType.None;
		public List<EffectObjectData> EffectList = new List<EffectObjectData>();
	}

	// 効果の発生源
	public class EffectObjectData
	{
		public PuzzleObjectData PuzzleObject;
		public PuzzleConfig.EffectInfo Info;
		public PuzzleConfig.EffectType Type;
	}

	/// <summary>
	/// Duration of the turn animation in seconds; UpdateTurn eases across it.
	/// </summary>
	private static readonly float TURN_SEC = 0.3f;
	private static readonly float FALL_ACC = 90f;			// 落下加速度
	private static readonly float FALL_SPEED_LIMIT = 24f;	// 落下速度上限(1フレームの移動量)
	/// <summary>
	/// Directions are flags. UpdateAreaEffect casts one ray for each of these bits that is set.
	/// </summary>
	private static readonly PuzzleConfig.EffectDirect[] EFFECT_DIRECTS = new PuzzleConfig.EffectDirect[] {
		PuzzleConfig.EffectDirect.Up, PuzzleConfig.EffectDirect.Left, PuzzleConfig.EffectDirect.Down, PuzzleConfig.EffectDirect.Right,
	};

	//============================================================
	// シリアライズ
	//============================================================
	[SerializeField] private Transform m_TransStageCenter = null;	// 回転の中心
	[SerializeField] private Transform m_TransStageRoot = null;		// オブジェクトの親(左上が原点)
	[SerializeField] private PuzzleChara m_CharaTemplate = null;	// プレイヤーの雛形
	[SerializeField] private UGUIAtlas m_Atlas = null;				// スプライトオブジェクト用
	[SerializeField] private PuzzleStageGrid m_StageGrid = null;	// 到達可能エリアのガイド
	[SerializeField] private Texture m_GridTexture = null;

	//============================================================
	// メンバー変数
	//============================================================
	private static int sm_turn_num = 0;		// 左回転数(0-3)

	/// <summary>
	/// Each cell of the front and back tables holds at most one object, indexed by logical area.
	/// Objects that are excluded or falling off the board are left out of them.
	/// </summary>
	private Table<PuzzleObjectData> m_tbl_front;
	private Table<PuzzleObjectData> m_tbl_back;
	/// <summary>
	/// Rebuilt from scratch by UpdateAreaEffect, so entries are never edited in place.
	/// </summary>
	private Table<AreaEffectData> m_tbl_effect;
	private PathFinder m_path_finder = new PathFinder();
	private GimmickParamContainer m_grobal_param = new GimmickParamContainer();
	/// <summary>
	/// Every live object, including excluded ones; deleting is the only way to remove one.
	/// </summary>
	private Dictionary<int, PuzzleObjectData> m_pod_dict = new Dictionary<int, PuzzleObjectData>();
	private List<EffectObjectData> m_eff_list = new List<EffectObjectData>();
	/// <summary>
	/// Effects queued for removal. They are dropped at the next UpdateAreaEffect, and until then
	/// CheckAreaEffectCollide ignores them.
	/// </summary>
	private List<EffectObjectData> m_eff_off_list = new List<EffectObjectData>();
	/// <summary>
	/// One multicast delegate per object handle; AddTurnEvent appends to it and deletion drops it.
	/// </summary>
	private Dictionary<int, Action<PuzzleConfig.TurnDirection>> m_turn_evt_dict = new Dictionary<int, Action<PuzzleConfig.TurnDirection>>();
	private int m_next_handle = 1;
	private int m_player_handle = 0;

	private State m_state = State.Idle;
	private PuzzleConfig.TurnDirection m_turn_dir;
	/// <summary>
	/// The settled stage angle, turn count times 90; tilts and turns are measured from it.
	/// </summary>
	private float m_base_angle;
	private float m_turn_from;
	private float m_turn_sec;
	/// <summary>
	/// Set by MoveFreePuzzleObject; Falling cannot end until it is true.
	/// </summary>
	private bool m_is_fall_started;
	/// <summary>
	/// Set by the character's OnEndRun callback so CharaMoving can end even while the controller
	/// still reports movement.
	/// </summary>
	private bool m_is_end_run;
	private PuzzleObjectData m_focused;
	private bool m_is_enable_player_move = true;
	private bool m_is_enable_turn = true;

	//============================================================
	// プロパティ
	//============================================================
	public IntVector2 CurStageSize { get { return PuzzleConfig.STAGE_SIZE; } }
	public int PlayerHandle { get { return m_player_handle; } }
	/// <summary>
	/// A snapshot array, so callers may create or delete objects while they iterate it.
	/// </summary>
	public IEnumerable<PuzzleObjectData> PuzzleObjectList { get { return m_pod_dict.Values.ToArray(); } }
	public GimmickParamContainer GrobalSharedParam { get { return m_grobal_param; } }
	/// <summary>
	/// Static, so the same turn count is shared with the static conversion methods.
	/// </summary>
	public int TurnNum { get { return sm_turn_num; } }
	public bool IsEnableTurn { get { return m_is_enable_turn; } }

	// 死亡状態
	public bool IsDead { get; private set; }
	public PuzzleManager.DeathType DeathType { get; private set; }

	public State GetState() { return m_state; }

	#region MonoBehaviour
	protected override void Awake()
	{
		base.Awake();
		// All three tables are STAGE_LENGTH square and share the same coordinates.
		int len = PuzzleConfig.STAGE_LENGTH;
		m_tbl_front = new Table<PuzzleObjectData>(len, len);
		m_tbl_back = new Table<PuzzleObjectData>(len, len);
		m_tbl_effect = new Table<AreaEffectData>(len, len);
		m_path_finder.SetTableSize(len);
		// The count is static and would otherwise carry over from a previous instance.
		sm_turn_num = 0;

		if (m_TransStageCenter == null) { m_TransStageCenter = transform; }
		if (m_TransStageRoot == null) { m_TransStageRoot = Utility.CreateGameObject("StageRoot", m_TransStageCenter).transform; }
		// The root must be a direct child of the center so that rotating the center carries every
		// object with it.
		if (m_TransStageRoot.parent != m_TransStageCenter) { m_TransStageRoot.Reset(m_TransStageCenter); }
		// 盤面の中心を回転の中心に合わせる
		float half = 0.5f * len * PuzzleConfig.AREA_LENGTH;
		// Moves the top-left origin so the board's middle sits on the pivot: with a length of 8
		// and an area length of 1, half is 4 and the root goes to (-4, 4).
		m_TransStageRoot.localPosition = new Vector3(-half, half, 0f);
		if (m_StageGrid != null) {
			m_StageGrid.transform.Reset(m_TransStageRoot);
			// The grid stays hidden until ShowReachableAreaGuide fills it.
			m_StageGrid.gameObject.SetActive(false);
		}
		if (m_CharaTemplate != null) { m_CharaTemplate.gameObject.SetActive(false); }
	}

	void Update()
	{
		// Controllers advance every frame, whatever the state.
		UpdateMoveObjects();

		switch (m_state) {
		case State.Turning:
			UpdateTurn();
			break;
		case State.CharaMoving:
			CharaController chara = GetCharaController();
			bool is_shadow_moving = m_pod_dict.Values.Any(x => x.ObjType == PuzzleConfig.PuzzleObjectType.PlayerShadow && IsMovingObject(x.ObjectHandle));
			// The move is over when the run has ended, or there is no controller, or it has
			// stopped, and every PlayerShadow has also stopped; gravity is then applied to the
			// board.
			if ((m_is_end_run || chara == null || !chara.IsMoving()) && !is_shadow_moving) {
				m_is_end_run = false;
				m_state = State.Falling;
				MoveFreePuzzleObject();
			}
			break;
		case State.Falling:
			// Falling ends only after MoveFreePuzzleObject has set the flag and every controller
			// has stopped. TurnFrame and UpdateTurn both enter Falling without making that call
			// themselves.
			if (m_is_fall_started && !m_pod_dict.Values.Any(x => IsMovingObject(x.ObjectHandle))) {
				EndFall();
			}
			break;
		}
	}
	#endregion

	//============================================================
	// 座標変換
	//============================================================
	#region Convert
	// 論理エリア → 表示(回転前)エリア
	public static IntVector2 ConvertAreaToTurnedArea(IntVector2 _area)
	{
		int last = PuzzleConfig.STAGE_LENGTH - 1;
		for (int i = 0; i < sm_turn_num; i++) {
			// One quarter turn per count: with STAGE_LENGTH 8 (last 7) and one turn, logical (2,7)
			// becomes display (0,2).
			_area = new IntVector2(last - _area.y, _area.x);
		}
		return _area;
	}

	// 表示(回転前)エリア → 論理エリア
	public static IntVector2 ConvertTurnedAreaToArea(IntVector2 _area)
	{
		int last = PuzzleConfig.STAGE_LENGTH - 1;
		for (int i = 0; i < sm_turn_num; i++) {
			// The inverse mapping: with one turn, display (0,2) goes back to logical (2,7).
			_area = new IntVector2(_area.y, last - _area.x);
		}
		return _area;
	}

	// 画面上のベクトル → 表示(回転前)のベクトル
	public static Vector2 ConvertVectorToTurnedVector(Vector2 _vec)
	{
		for (int i = 0; i < sm_turn_num; i++) {
			// Rotates the vector by a quarter turn for each count, (x, y) to (y, -x), matching the
			// area mapping.
			_vec = new Vector2(_vec.y, -_vec.x);
		}
		return _vec;
	}

	public float ConvertStageRotationToDegree()
	{
		return sm_turn_num * 90f;
	}

	private Vector3 ConvertAreaToPosition(PuzzleObjectData _pod, IntVector2 _area)
	{
		Vector3 pos = PuzzleConfig.ConvertAreaToCoordinate(ConvertAreaToTurnedArea(_area));
		// The z value is the negated layer depth, so front and back objects sit at different
		// depths.
		pos.z = -PuzzleConfig.GetLayerDepth(_pod.Layer);
		return pos;
	}
	#endregion

	//============================================================
	// 生成・削除
	//============================================================
	#region Build
	// レイアウトから盤面を作る(_is_create_event:false なら OnCreate を実行しない。Undo 用)
	public void BuildPuzzleObject(PuzzleConfig.LayoutInfo[] _layout, bool _is_create_event = true)
	{
		// Building always starts from an empty board, so a null layout leaves the board cleared.
		ClearPuzzleObject();
		if (_layout == null) { return; }

		List<PuzzleObjectData> pod_list = new List<PuzzleObjectData>();
		foreach (PuzzleConfig.LayoutInfo layout in _layout) {
			PuzzleObjectData pod = CreatePuzzleObject(layout);
			if (pod != null) { pod_list.Add(pod); }
		}
		// A second pass, so every object exists before eternal effects and OnCreate events run and
		// can look each other up.
		foreach (PuzzleObjectData pod in pod_list) {
			SetupEternalEffect(pod);
			if (_is_create_event) { RunGimmick(pod, PuzzleConfig.GimmickEventType.OnCreate, null); }
		}
		UpdateAreaEffect();
	}

	// 盤面を空にし、回転・状態を初期化する
	public void ClearPuzzleObject()
	{
		// Stops the UpdateGimmick coroutines, so no pending event keeps running against destroyed
		// objects.
		StopAllCoroutines();
		foreach (PuzzleObjectData pod in m_pod_dict.Values) {
			if (pod.PuzzleObject != null) { Destroy(pod.PuzzleObject.gameObject); }
		}
		m_pod_dict.Clear();
		m_tbl_front.Clear();
		m_tbl_back.Clear();
		m_tbl_effect.Clear();
		m_eff_list.Clear();
		m_eff_off_list.Clear();
		m_turn_evt_dict.Clear();
		// A fresh container, so objects built afterwards do not share parameters with the old
		// board.
		m_grobal_param = new GimmickParamContainer();
		m_player_handle = 0;
		m_focused = null;
		m_state = State.Idle;
		m_is_end_run = false;
		m_is_fall_started = false;
		m_is_enable_player_move = true;
		m_is_enable_turn = true;
		IsDead = false;
		// Runs after the dictionary is emptied, so it only resets the static count and the stage
		// angle.
		SetTurnNum(0);
		HideReachableArea(true);
	}

	// 回転数を設定する(表示位置も更新)
	public void SetTurnNum(int _turn_num)
	{
		// Wraps into 0 to 3, even for negatives: -1 gives 3 and 5 gives 1.
		sm_turn_num = ((_turn_num % 4) + 4) % 4;
		m_base_angle = ConvertStageRotationToDegree();
		SetStageAngle(m_base_angle);
		foreach (PuzzleObjectData pod in m_pod_dict.Values) {
			// Repositions every object, including hidden ones, so each shows correctly when
			// re-enabled.
			if (pod.PuzzleObject != null) { pod.PuzzleObject.CachedTransform.localPosition = ConvertAreaToPosition(pod, pod.CurrentArea); }
		}
	}

	// オブジェクトを新規に作成する(ギミック・アイテムから)
	public PuzzleObjectData CreatePuzzleObjectData(int _obj_id, IntVector2 _area)
	{
		PuzzleConfig.PuzzleObjectInfo info = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(_obj_id);
		// Returns null for an unknown id, an area off the board, or a cell already taken in the
		// object's own layer.
		if (info == null || !IsExistArea(_area) || GetTable(info.Layer).GetData(_area) != null) {
			return null;
		}
		PuzzleConfig.LayoutInfo layout = new PuzzleConfig.LayoutInfo();
		layout.pzl_obj_id = _obj_id;
		layout.area = _area;
		// The direction is set against the current rotation: 0 turns gives 0 and 1 turn gives 3.
		layout.direction = (PuzzleConfig.GimmickDirection)((4 - sm_turn_num) % 4);
		layout.eff_param.effect_direct = info.effect_direct;

		PuzzleObjectData pod = CreatePuzzleObject(layout);
		if (pod != null) {
			SetupEternalEffect(pod);
			RunGimmick(pod, PuzzleConfig.GimmickEventType.OnCreate, null);
			UpdateAreaEffect();
		}
		return pod;
	}

	private PuzzleObjectData CreatePuzzleObject(PuzzleConfig.LayoutInfo _layout)
	{
		PuzzleConfig.PuzzleObjectInfo info = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(_layout.pzl_obj_id);
		if (info == null) {
			Debug.LogWarning("PuzzleStageController : unknown object " + _layout.pzl_obj_id);
			return null;
		}

		// 回転で書き換えるので複製する(元のレイアウトはリトライで使う)
		PuzzleConfig.LayoutInfo layout = new PuzzleConfig.LayoutInfo();
		layout.pzl_obj_id = _layout.pzl_obj_id;
		layout.area = _layout.area;
		layout.direction = _layout.direction;
		layout.group_id = _layout.group_id;
		layout.generic_param = _layout.generic_param;
		layout.eff_param = _layout.eff_param;
		_layout = layout;

		PuzzleObjectData pod = new PuzzleObjectData();
		pod.ID = _layout.pzl_obj_id;
		// Each object gets a new handle, even when it is rebuilt from the same layout.
		pod.ObjectHandle = m_next_handle++;
		pod.CurrentArea = _layout.area;
		pod.Layer = info.Layer;
		pod.LayoutInfo = _layout;
		pod.Info = info;
		pod.EffStatus = _layout.eff_param;

		GameObject go;
		// Only player types with a template get a PuzzleChara and a CharaController; every other
		// object, including a player when the template is missing, gets a plain GimmickBase.
		if (pod.IsPlayerType && m_CharaTemplate != null) {
			PuzzleChara chara = Instantiate(m_CharaTemplate) as PuzzleChara;
			go = chara.gameObject;
			go.transform.Reset(m_TransStageRoot);
			go.SetActive(true);
			pod.PuzzleObject = chara;
			pod.Controller = go.AddComponentWithoutDupli<CharaController>();
			// モデルにアニメ制御が無ければ付ける(キャラの移動で必ず使う)
			chara.AddCreateModelEvent((x) => {
				if (x.GimmickObject != null && x.GetComponentInChildren<CharaAnimController>() == null) {
					x.GimmickObject.AddComponent<CharaAnimController>();
				}
			});
		} else {
			go = Utility.CreateGameObject("PuzzleObject", m_TransStageRoot);
			pod.PuzzleObject = go.AddComponent<GimmickBase>();
		}
		// For example, ID 12 with handle 5 is named "0012_5".
		go.name = string.Format("{0}_{1}", pod.ID.ToString("D4"), pod.ObjectHandle);
		go.layer = LayerMask.NameToLayer("PuzzleObject");
		go.transform.localPosition = ConvertAreaToPosition(pod, pod.CurrentArea);

		m_pod_dict.Add(pod.ObjectHandle, pod);
		GetTable(pod.Layer).SetData(pod, pod.CurrentArea);
		// The first non-shadow player created becomes the player; later ones do not replace it.
		if (pod.IsPlayerType && pod.ObjType != PuzzleConfig.PuzzleObjectType.PlayerShadow && m_player_handle == 0) {
			m_player_handle = pod.ObjectHandle;
		}

		// PuzzleChara has its own Build, which takes no atlas.
		PuzzleChara pzl_chara = pod.PuzzleObject as PuzzleChara;
		if (pzl_chara != null) {
			pzl_chara.Build(pod, m_grobal_param);
		} else {
			pod.PuzzleObject.Build(pod, m_grobal_param, m_Atlas);
		}
		return pod;
	}

	public void DeletePuzzleObject(int _hdl)
	{
		PuzzleObjectData pod = GetPuzzleObjectDataHdl(_hdl);
		if (pod == null) { return; }

		// The table cell is cleared while the object is still known, before the dictionary entry
		// and the effect sources are dropped.
		RemoveFromTable(pod);
		m_pod_dict.Remove(_hdl);
		m_turn_evt_dict.Remove(_hdl);
		m_eff_list.RemoveAll(x => x.PuzzleObject == pod);
		if (m_focused == pod) { m_focused = null; }
		if (m_player_handle == _hdl) { m_player_handle = 0; }
		if (pod.PuzzleObject != null) { Destroy(pod.PuzzleObject.gameObject); }
		UpdateAreaEffect();
	}

	public void DeletePuzzleObject(IntVector2 _area, PuzzleConfig.Layer _layer)
	{
		PuzzleObjectData pod = GetPuzzleObjectDataArea(_area, _layer);
		if (pod != null) { DeletePuzzleObject(pod.ObjectHandle); }
	}

	// 盤面から一時的に外す(ワープ中など)
	public void ExcludePuzzleObject(int _hdl)
	{
		PuzzleObjectData pod = GetPuzzleObjectDataHdl(_hdl);
		// Does nothing if the object is already excluded.
		if (pod == null || pod.IsExcluded) { return; }
		// Must run before IsExcluded is set, since RemoveFromTable skips excluded objects.
		RemoveFromTable(pod);
		pod.IsExcluded = true;
		if (pod.PuzzleObject != null) { pod.PuzzleObject.gameObject.SetActive(false); }
		UpdateAreaEffect();
	}

	// 盤面に戻す
	public void IncludePuzzleObject(int _hdl, IntVector2 _area)
	{
		PuzzleObjectData pod = GetPuzzleObjectDataHdl(_hdl);
		if (pod == null) { return; }
		// Clears any cell the object still holds before placing it at the new area.
		RemoveFromTable(pod);
		pod.IsExcluded = false;
		pod.CurrentArea = _area;
		GetTable(pod.Layer).SetData(pod, _area);
		if (pod.PuzzleObject != null) {
			pod.PuzzleObject.gameObject.SetActive(true);
			pod.PuzzleObject.CachedTransform.localPosition = ConvertAreaToPosition(pod, _area);
		}
		UpdateAreaEffect();
	}

	// ターン毎のイベント(カウントダウンなど)
	public void AddTurnEvent(int _hdl, Action<PuzzleConfig.TurnDirection> _on_turn)
	{
		Action<PuzzleConfig.TurnDirection> act;
		m_turn_evt_dict.TryGetValue(_hdl, out act);
		// TryGetValue leaves act null for a new handle, and adding a delegate to null gives that
		// delegate, so handlers build up across calls.
		m_turn_evt_dict[_hdl] = act + _on_turn;
	}

	private Table<PuzzleObjectData> GetTable(PuzzleConfig.Layer _layer)
	{
		return _layer == PuzzleConfig.Layer.Back ? m_tbl_back : m_tbl_front;
	}

	private void RemoveFromTable(PuzzleObjectData _pod)
	{
		Table<PuzzleObjectData> tbl = GetTable(_pod.Layer);
		// Clears the cell only if it still holds this object, so an object that has since moved
		// into it is not wiped.
		if (!_pod.IsExcluded && tbl.GetData(_pod.CurrentArea) == _pod) {
			tbl.SetData(null, _pod.CurrentArea);
		}
	}
	#endregion

	//============================================================
	// 検索
	//============================================================
	#region Search
	public PuzzleObjectData GetPuzzleObjectDataArea(IntVector2 _area, PuzzleConfig.Layer _layer = PuzzleConfig.Layer.Invalid)
	{
		if (_layer == PuzzleConfig.Layer.Invalid) {
			// With no layer given, the front object wins and the back one is returned only when
			// the front cell is empty.
			return m_tbl_front.GetData(_area) ?? m_tbl_back.GetData(_area);
		}
		return GetTable(_layer).GetData(_area);
	}

	public PuzzleObjectData GetPuzzleObjectDataArea(int _y, int _x, PuzzleConfig.Layer _layer)
	{
		// The arguments are y then x, but IntVector2 takes x first.
		return GetPuzzleObjectDataArea(new IntVector2(_x, _y), _layer);
	}

	public PuzzleObjectData GetPuzzleObjectDataHdl(int _hdl)
	{
		PuzzleObjectData pod;
		return m_pod_dict.TryGetValue(_hdl, out pod) ? pod : null;
	}

	public PuzzleObjectData GetPlayerData()
	{
		return GetPuzzleObjectDataHdl(m_player_handle);
	}

	public CharaController GetCharaController()
	{
		PuzzleObjectData pod = GetPlayerData();
		return pod != null ? pod.Controller as CharaController : null;
	}

	public bool IsExistArea(IntVector2 _area)
	{
		// The board's bounds are the front table's bounds.
		return m_tbl_front.IsExistElement(_area);
	}

	public bool IsBlankArea(IntVector2 _area, PuzzleConfig.Layer _layer)
	{
		return IsExistArea(_area) && GetTable(_layer).GetData(_area) == null;
	}

	public bool IsExistAndBlankArea(IntVector2 _area, PuzzleConfig.Layer _layer)
	{
		return IsExistArea(_area) && IsBlankArea(_area, _layer);
	}

	public bool IsExistPuzzleObject(int _obj_id)
	{
		// Matches either the object id or the object type's numeric value.
		return m_pod_dict.Values.Any(x => !x.IsExcluded && (x.ID == _obj_id || (int)x.ObjType == _obj_id));
	}

	public bool IsInWater(IntVector2 _area)
	{
		AreaEffectData aed = m_tbl_effect.GetData(_area);
		return aed != null && PuzzleConfig.IsOverlapEffect(aed.MixedType, PuzzleConfig.EffectType.Water);
	}

	public bool IsTouchableObject(IntVector2 _area)
	{
		return SearchTouchableObject(_area) != null;
	}

	private PuzzleObjectData SearchTouchableObject(IntVector2 _area)
	{
		// Checks front before back; the first touchable object is returned.
		foreach (PuzzleObjectData pod in new PuzzleObjectData[] { m_tbl_front.GetData(_area), m_tbl_back.GetData(_area) }) {
			if (pod != null && pod.Info.IsTouchable) { return pod; }
		}
		return null;
	}

	// 死亡可能か
	public static bool CanDead(PuzzleObjectData _pod)
	{
		PuzzleStageController psc = GetInstance();
		// Death needs a live controller instance, a non-petrified player type and no earlier
		// death.
		return _pod != null && _pod.IsPlayerType && !_pod.IsPetrified && psc != null && !psc.IsDead;
	}
	#endregion

	//============================================================
	// 移動
	//============================================================
	#region Move
	// 当たり判定(テーブル)上の位置を移動する
	public bool SetPuzzleObjectAreaData(int _hdl, IntVector2 _area, PuzzleConfig.Layer _layer)
	{
		PuzzleObjectData pod = GetPuzzleObjectDataHdl(_hdl);
		// Fails for an unknown handle, an area off the board, or a cell held by another object.
		if (pod == null || !IsExistArea(_area)) { return false; }
		Table<PuzzleObjectData> tbl = GetTable(_layer);
		PuzzleObjectData other = tbl.GetData(_area);
		if (other != null && other != pod) { return false; }
		// The old cell is cleared in the table for pod.Layer, while the new cell is written to the
		// table for _layer.
		RemoveFromTable(pod);
		pod.CurrentArea = _area;
		// An excluded object only has its area updated and stays out of the table.
		if (!pod.IsExcluded) { tbl.SetData(pod, _area); }
		return true;
	}

	// 見た目の位置を即座に設定する
	public void SetPuzzleObjectArea(int _hdl, IntVector2 _area)
	{
		PuzzleObjectData pod = GetPuzzleObjectDataHdl(_hdl);
		if (pod != null && pod.PuzzleObject != null) {
			// Moves only the visual; the tables are left unchanged.
			pod.PuzzleObject.CachedTransform.localPosition = ConvertAreaToPosition(pod, _area);
		}
	}

	// 2つのオブジェクトの位置を入れ替える
	public void ReplacePuzzleObjectAreaData(int _hdl1, int _hdl2, PuzzleConfig.Layer _layer)
	{
		PuzzleObjectData pod1 = GetPuzzleObjectDataHdl(_hdl1);
		PuzzleObjectData pod2 = GetPuzzleObjectDataHdl(_hdl2);
		if (pod1 == null || pod2 == null) { return; }
		IntVector2 area1 = pod1.CurrentArea;
		pod1.CurrentArea = pod2.CurrentArea;
		pod2.CurrentArea = area1;
		Table<PuzzleObjectData> tbl = GetTable(_layer);
		tbl.SetData(pod1, pod1.CurrentArea);
		// Both objects are written into the _layer table at each other's former area.
		tbl.SetData(pod2, pod2.CurrentArea);
		UpdateAreaEffect();
	}

	// 見た目を指定エリアまで動かす
	public void MovePuzzleGameObject(int _hdl, IntVector2 _area, PuzzleConfig.MoveAttr _attr)
	{
		PuzzleObjectData pod = GetPuzzleObjectDataHdl(_hdl);
		if (pod == null || pod.PuzzleObject == null) { return; }
		// The start area comes from the shown position, converted back to logical coordinates, so
		// the move starts where the object is drawn.
		IntVector2 from = ConvertTurnedAreaToArea(PuzzleConfig.ConvertCoordinateToArea(pod.PuzzleObject.CachedTransform.localPosition));
		int cate = (int)PuzzleConfig.GetMaskedMoveAttr(_attr, PuzzleConfig.MoveAttr.MaskMove);
		// The walk duration is looked up by move category, with 0.15 seconds as the default.
		float sec = GameDataManager.ParamData.SearchParameterFloat("pzl_sec_walk", cate, 0.15f);
		pod.Controller = PuzzleObjectController.MoveLerp(pod.PuzzleObject.gameObject, from, _area, sec, _attr);
		// The controller is replaced by the one MoveLerp returns, and no end callback is attached.
		pod.Controller.OnEnd = null;
	}

	public bool IsMovingObject(int _hdl)
	{
		PuzzleObjectData pod = GetPuzzleObjectDataHdl(_hdl);
		return pod != null && pod.Controller != null && pod.Controller.IsMoving();
	}

	public bool IsStoppedObjectAll()
	{
		// All objects count as stopped only in Idle with no controller still moving.
		return m_state == State.Idle && !m_pod_dict.Values.Any(x => IsMovingObject(x.ObjectHandle));
	}

	private void UpdateMoveObjects()
	{
		foreach (PuzzleObjectData pod in PuzzleObjectList) {
			if (pod.Controller != null && pod.Controller.IsMoving()) {
				pod.Controller.UpdateMove();
			}
		}
	}

	// 重力のあるオブジェクトを落下させる
	public void MoveFreePuzzleObject()
	{
		m_is_fall_started = true;
		int len = PuzzleConfig.STAGE_LENGTH;
		// Rows are scanned from the bottom (largest y) upward. StartFall updates the table at
		// once, so cells freed by lower objects are already empty when the objects above are
		// checked.
		for (int y = len - 1; y >= 0; y--) {
			for (int x = 0; x < len; x++) {
				PuzzleObjectData pod = m_tbl_front.GetData(y, x);
				// Only front-layer objects with gravity fall; held or already moving objects are
				// skipped.
				if (pod == null || !pod.ValidGravity || pod.IsHold || IsMovingObject(pod.ObjectHandle)) { continue; }

				IntVector2 dest = pod.CurrentArea;
				// Slides down through empty front cells until the next cell is filled or off the
				// board.
				while (IsBlankArea(dest + IntVector2.up, PuzzleConfig.Layer.Front)) { dest += IntVector2.up; }
				bool is_out = !IsExistArea(dest + IntVector2.up);
				if (is_out) {
					// 床がなければ盤面の外まで落ちる
					dest.y = len;
				} else if (dest == pod.CurrentArea) {
					continue;
				}
				StartFall(pod, dest, is_out);
			}
		}
	}

	private void StartFall(PuzzleObjectData _pod, IntVector2 _dest, bool _is_out)
	{
		IntVector2 from = _pod.CurrentArea;
		// The table is updated before the animation, so the landing cell is reserved at once; an
		// object falling out is only removed and keeps its old area.
		RemoveFromTable(_pod);
		if (!_is_out) {
			_pod.CurrentArea = _dest;
			m_tbl_front.SetData(_pod, _dest);
		}
		// The fall starts at rest and accelerates at FALL_ACC, capped at FALL_SPEED_LIMIT.
		PuzzleObjectController ctrl = PuzzleObjectController.MovePhysical(
			_pod.PuzzleObject.gameObject, from, Vector2.zero, new Vector2(0f, -FALL_ACC), FALL_SPEED_LIMIT, PuzzleConfig.MoveAttr.Fall);
		_pod.Controller = ctrl;
		ctrl.OnEnd = (param) => OnFallArea(_pod, param, _dest, _is_out);
	}

	// 落下中にエリアが変わった
	private bool OnFallArea(PuzzleObjectData _pod, PuzzleConfig.MoveEndParam _param, IntVector2 _dest, bool _is_out)
	{
		if (_pod.IsPlayerType && IsExistArea(_param.MovedArea)) {
			// 通過したエリアのアイテムなど
			IntVector2 keep = _pod.CurrentArea;
			_pod.CurrentArea = _param.MovedArea;
			RunMoveSameAreaWithPlayer(_pod.ObjectHandle);
			CheckAreaEffectCollide(_pod);
			_pod.CurrentArea = keep;
		}
		// Keeps falling until the passed area reaches the destination row.
		if (_param.MovedArea.y < _dest.y) { return true; }

		_pod.Controller.StopMovePhysical();
		if (_is_out) {
			// The flag is set directly, because the table entry was already cleared in StartFall.
			_pod.IsExcluded = true;
			if (_pod.PuzzleObject != null) { _pod.PuzzleObject.gameObject.SetActive(false); }
			// Objects with an OnGoOutside event leave it to handle them; all others are deleted.
			if (_pod.IsExistEvent(PuzzleConfig.GimmickEventType.OnGoOutside)) {
				RunGimmick(_pod, PuzzleConfig.GimmickEventType.OnGoOutside, null);
			} else {
				DeletePuzzleObject(_pod.ObjectHandle);
			}
		} else {
			// Snaps to the exact destination, since the physical move stops wherever the callback
			// fired.
			_pod.PuzzleObject.CachedTransform.localPosition = ConvertAreaToPosition(_pod, _dest);
			// 着地した先のオブジェクトに衝突イベント
			RunGimmick(m_tbl_front.GetData(_dest + IntVector2.up), PuzzleConfig.GimmickEventType.OnCollide, _pod);
			if (_pod.IsPlayerType) {
				CharaController chara = _pod.Controller as CharaController;
				if (chara != null) { chara.CheckCurrentArea(_dest); }
			}
		}
		return true;
	}

	private void EndFall()
	{
		m_is_fall_started = false;
		// Effects are rebuilt from the final positions before players are checked against them.
		UpdateAreaEffect();
		foreach (PuzzleObjectData pod in PuzzleObjectList) {
			if (pod.IsPlayerType && !pod.IsExcluded) { CheckAreaEffectCollide(pod); }
		}
		// UntilIdle and OneFrame effects are removed only after the collision checks, so they
		// still apply to the landing.
		RemoveEffect(PuzzleConfig.EffLifeTime.UntilIdle);
		RemoveEffect(PuzzleConfig.EffLifeTime.OneFrame);
		m_state = State.Idle;
	}
	#endregion

	//============================================================
	// 回転
	//============================================================
	#region Turn
	// 傾ける(回転していない時だけ)
	public float TiltFrame(float _rot)
	{
		// Tilting is ignored outside Idle, and 0 tells the caller no tilt was applied.
		if (m_state != State.Idle) { return 0f; }
		SetStageAngle(m_base_angle + _rot);
		return _rot;
	}

	// ステージを回転させ、落下を始める(None は落下のみ)
	public void TurnFrame(PuzzleConfig.TurnDirection _dir, float _tilt)
	{
		m_is_fall_started = false;
		m_turn_dir = _dir;
		// None skips the animation and goes straight to Falling.
		if (_dir == PuzzleConfig.TurnDirection.None) {
			m_state = State.Falling;
			return;
		}
		RemoveEffect(PuzzleConfig.EffLifeTime.UntilTurn);
		// The turn continues from the tilted angle, so it does not jump back to the base angle
		// first.
		m_turn_from = m_base_angle + _tilt;
		m_turn_sec = 0f;
		m_state = State.Turning;
	}

	private void UpdateTurn()
	{
		// Left is +90 degrees and right is -90 degrees from the settled angle.
		float to = m_base_angle + (m_turn_dir == PuzzleConfig.TurnDirection.Left ? 90f : -90f);
		m_turn_sec += TimeManager.DeltaTime;
		// After 0.15 seconds rat is 0.5, and the eased angle is 0.875 of the way to the target.
		float rat = Mathf.Clamp01(m_turn_sec / TURN_SEC);
		SetStageAngle(MathHelper.EaseOutCubic(m_turn_from, to, rat));
		// The logical board changes only when the animation completes.
		if (rat < 1f) { return; }

		// 論理盤面を回転
		int len = PuzzleConfig.STAGE_LENGTH;
		bool is_left = m_turn_dir == PuzzleConfig.TurnDirection.Left;
		m_tbl_front.Clear();
		m_tbl_back.Clear();
		foreach (PuzzleObjectData pod in m_pod_dict.Values) {
			IntVector2 a = pod.CurrentArea;
			// Left maps (x, y) to (y, last - x) and right maps it to (last - y, x). Together with
			// the turn count change below, each object's display area stays the same, and only the
			// parent angle changes.
			pod.CurrentArea = is_left ? new IntVector2(a.y, len - 1 - a.x) : new IntVector2(len - 1 - a.y, a.x);
			pod.EffStatus.effect_direct = PuzzleConfig.CalculateEffectDirect(pod.EffStatus.effect_direct, m_turn_dir);
			pod.LayoutInfo.eff_param = pod.EffStatus;
			pod.LayoutInfo.direction = PuzzleConfig.TurnGimmickDirection(pod.LayoutInfo.direction, m_turn_dir);
			if (!pod.IsExcluded) { GetTable(pod.Layer).SetData(pod, pod.CurrentArea); }
		}
		// Adding 3 is a right turn once wrapped by SetTurnNum.
		SetTurnNum(sm_turn_num + (is_left ? 1 : 3));
		UpdateAreaEffect();

		m_state = State.Falling;
		// Runs after the state is Falling, over a copy, so handlers may add or remove turn events.
		foreach (var evt in m_turn_evt_dict.Values.ToArray()) { evt(m_turn_dir); }
	}

	private void SetStageAngle(float _angle)
	{
		if (m_TransStageCenter != null) { m_TransStageCenter.localEulerAngles = new Vector3(0f, 0f, _angle); }
	}
	#endregion

	//============================================================
	// キャラ
	//============================================================
	#region Chara
	public bool CanMoveArea(IntVector2 _area)
	{
		// Marking fills the path finder's state, which IsReachableArea then reads.
		return MarkReachableArea() && IsReachableArea(_area);
	}

	// MarkReachableArea の後で使う
	private bool IsReachableArea(IntVector2 _area)
	{
		PuzzleObjectData player = GetPlayerData();
		// Assumes MarkReachableArea succeeded, which guarantees a player; the player's own area
		// never counts as reachable.
		return _area != player.CurrentArea && m_path_finder.CanMoveArea(_area);
	}

	public void MoveChara(IntVector2 _area)
	{
		CharaController chara = GetCharaController();
		if (chara == null || !CanMoveArea(_area)) { return; }

		PathFinder.PathInfo[] path = m_path_finder.SearchPath(_area);
		if (path == null || path.Length <= 0) { return; }

		m_is_end_run = false;
		// The callbacks are attached before the move starts, so the first step already reports
		// back.
		chara.OnChangeArea = OnCharaChangeArea;
		chara.OnEndRun = (x) => { m_is_end_run = true; };
		chara.OnBeginRun = MoveShadow;
		m_state = State.CharaMoving;
		chara.MoveWithPath(path);
	}

	// 影はプレイヤーの1歩ごとに同じ向きへ1歩進む
	private void MoveShadow(IntVector2 _move)
	{
		foreach (PuzzleObjectData shadow in PuzzleObjectList.Where(x => x.ObjType == PuzzleConfig.PuzzleObjectType.PlayerShadow && !x.IsExcluded)) {
			CharaController ctrl = shadow.Controller as CharaController;
			// Shadows copy only the horizontal part of each step; steps with no x movement, and
			// held or petrified shadows, are skipped.
			if (ctrl == null || _move.x == 0 || shadow.IsHold || shadow.IsPetrified) { continue; }
			PathFinder.PathInfo path = PathFinder.SearchNextAreaPath(m_tbl_front, m_tbl_back, m_tbl_effect, shadow.CurrentArea, new IntVector2(_move.x, 0));
			// The table is claimed before the step animates; if the target cell is taken, the
			// shadow stays put.
			if (path == null || !SetPuzzleObjectAreaData(shadow.ObjectHandle, path.Area, PuzzleConfig.Layer.Front)) { continue; }
			path.Attr = PuzzleConfig.MoveAttr.Walk;
			ctrl.OnChangeArea = (x) => {
				RunMoveSameAreaWithPlayer(shadow.ObjectHandle);
				CheckAreaEffectCollide(shadow);
				// Reports !IsDead, the same as the player's own step callback.
				return !IsDead;
			};
			ctrl.AddPath(path);
		}
	}

	public void StopChara()
	{
		CharaController chara = GetCharaController();
		if (chara != null) { chara.CancelMove(); }
	}

	// キャラが1マス進んだ
	private bool OnCharaChangeArea(IntVector2 _area)
	{
		PuzzleObjectData player = GetPlayerData();
		if (player == null) { return false; }
		// Repeated reports for the same area do nothing. A new area updates the table, then runs
		// the back-layer event, OnWalkPlayer on the object below, and area effects.
		if (player.CurrentArea != _area) {
			SetPuzzleObjectAreaData(player.ObjectHandle, _area, PuzzleConfig.Layer.Front);
			RunMoveSameAreaWithPlayer(player.ObjectHandle);
			RunGimmick(m_tbl_front.GetData(_area + IntVector2.up), PuzzleConfig.GimmickEventType.OnWalkPlayer, player);
			CheckAreaEffectCollide(player);
		}
		return !IsDead;
	}

	// プレイヤーが動けるなら到達可能なエリアに印をつける
	private bool MarkReachableArea()
	{
		PuzzleObjectData player = GetPlayerData();
		// Movement is blocked while disabled, with no player, or while the player is excluded,
		// petrified, held or dead.
		if (!m_is_enable_player_move || player == null || player.IsExcluded || player.IsPetrified || player.IsHold || IsDead) {
			return false;
		}
		return m_path_finder.MarkReachableArea(m_tbl_front, m_tbl_back, m_tbl_effect, player.CurrentArea);
	}

	public void SetDeath(PuzzleObjectData _pod, PuzzleManager.DeathType _type, CharaAnimController.eAnimParamVal _anim, bool _is_out_of_stage)
	{
		// Deaths off the stage skip CanDead, so even a petrified player who falls out dies; the
		// IsDead check stops a second death.
		if (_pod == null || IsDead || (!_is_out_of_stage && !CanDead(_pod))) { return; }

		IsDead = true;
		DeathType = _type;
		CharaController chara = _pod.Controller as CharaController;
		if (chara != null) {
			chara.DeathType = _type;
			chara.CancelMove();
			// The miss animation plays only when the player dies on the stage.
			if (!_is_out_of_stage) { chara.PlayMissAnim(_anim); }
		}
		HideReachableArea(true);
		PuzzleManager pm = PuzzleManager.GetInstance();
		if (pm != null) { pm.SetDeath(_type); }
	}
	#endregion

	//============================================================
	// ギミック
	//============================================================
	#region Gimmick
	public PuzzleObjectData FocusGimmick(IntVector2 _area)
	{
		m_focused = SearchTouchableObject(_area);
		return m_focused;
	}

	public PuzzleObjectData GetFocusedGimmick()
	{
		return m_focused;
	}

	public void UnFocusGimmick()
	{
		m_focused = null;
	}

	// プレイヤーと同じエリア(背面)のイベント
	public void RunMoveSameAreaWithPlayer(int _hdl)
	{
		PuzzleObjectData player = GetPuzzleObjectDataHdl(_hdl);
		if (player == null || player.IsExcluded) { return; }
		// The event comes from the back-layer object in the object's own cell.
		RunGimmick(m_tbl_back.GetData(player.CurrentArea), PuzzleConfig.GimmickEventType.OnSameAreaWithPlayer, player);
	}

	// イベントを実行する(終わらなければ次フレーム以降も続ける)
	public void RunGimmick(PuzzleObjectData _pod, PuzzleConfig.GimmickEventType _type, PuzzleObjectData _receiver)
	{
		if (_pod == null || _pod.PuzzleObject == null) { return; }
		GimmickEvent.GimmickEventBase evt = _pod.PuzzleObject.GetEvent(_type);
		if (evt == null) { return; }

		GimmickEvent.GimmickEventController ctrl = new GimmickEvent.GimmickEventController();
		ctrl.SetEvent(evt);
		ctrl.SetPuzzleObjectData(_pod, _receiver);
		ctrl.Begin();
		// The first update runs at once; only an event that does not finish continues as a
		// coroutine, which ClearPuzzleObject stops.
		if (ctrl.Update()) {
			ctrl.End();
		} else {
			StartCoroutine(UpdateGimmick(ctrl));
		}
	}

	private IEnumerator UpdateGimmick(GimmickEvent.GimmickEventController _ctrl)
	{
		while (!_ctrl.Update()) { yield return null; }
		_ctrl.End();
	}
	#endregion

	//============================================================
	// エリア効果
	//============================================================
	#region Effect
	public void SetOnEffect(PuzzleConfig.EffectType _type, PuzzleObjectData _pod)
	{
		PuzzleConfig.EffectInfo info = GameDataManager.PuzzleConfig.SearchEffectInfo(_type);
		AddEffect(_pod, info, _type);
		UpdateAreaEffect();
		CheckAreaEffectCollideAll();
	}

	// 効果の解除を予約する(次の更新で外れる)
	public void ReserveSetOffEffect(PuzzleConfig.EffectType _type, PuzzleObjectData _pod)
	{
		// Removal is deferred; the sources stay active for rebuilds until UpdateAreaEffect next
		// runs.
		m_eff_off_list.AddRange(m_eff_list.Where(x => x.PuzzleObject == _pod && x.Type == _type));
	}

	private void SetupEternalEffect(PuzzleObjectData _pod)
	{
		// An id of 0 or less means the object has no eternal effect.
		if (_pod.Info.eternal_eff_id <= 0) { return; }
		PuzzleConfig.EffectInfo info = GameDataManager.PuzzleConfig.SearchEffectInfo(_pod.Info.eternal_eff_id);
		if (info != null) { AddEffect(_pod, info, info.type); }
	}

	private void AddEffect(PuzzleObjectData _pod, PuzzleConfig.EffectInfo _info, PuzzleConfig.EffectType _type)
	{
		// There is at most one entry per object and effect type, so repeated calls have no effect.
		if (_pod == null || m_eff_list.Any(x => x.PuzzleObject == _pod && x.Type == _type)) { return; }
		m_eff_list.Add(new EffectObjectData() { PuzzleObject = _pod, Info = _info, Type = _type });
	}

	private void RemoveEffect(PuzzleConfig.EffLifeTime _life)
	{
		// Entries with no info never match a lifetime, so they stay until their object is deleted
		// or they are reserved off.
		m_eff_list.RemoveAll(x => x.Info != null && x.Info.life_time == _life);
		UpdateAreaEffect();
	}

	// 効果テーブルを作り直す
	private void UpdateAreaEffect()
	{
		// Pending removals are applied first, so the rebuild never sees them.
		m_eff_list.RemoveAll(x => m_eff_off_list.Contains(x));
		m_eff_off_list.Clear();
		m_tbl_effect.Clear();
		int len = PuzzleConfig.STAGE_LENGTH;

		// 水位
		int water = GameDataManager.PuzzleConfig.StageSettings.water_height;
		// Water fills the bottom rows: STAGE_LENGTH 8 with water 3 fills y 5 to 7. A height of 0
		// fills nothing, and a height above the length fills the whole board.
		for (int y = Mathf.Max(0, len - water); y < len; y++) {
			for (int x = 0; x < len; x++) { AddAreaEffect(new IntVector2(x, y), null, PuzzleConfig.EffectType.Water); }
		}

		foreach (EffectObjectData eod in m_eff_list) {
			PuzzleObjectData pod = eod.PuzzleObject;
			// Excluded sources are skipped but stay in the list, and they return when the object
			// is included again.
			if (pod.IsExcluded) { continue; }
			PuzzleConfig.EffectInfo info = eod.Info;
			// A range of 0 or less reaches across the whole board.
			int range = pod.EffStatus.effect_range > 0 ? pod.EffStatus.effect_range : len;
			PuzzleConfig.EffectDirect dir = pod.EffStatus.effect_direct;
			if (dir == PuzzleConfig.EffectDirect.None || dir == PuzzleConfig.EffectDirect.Around) {
				// None passes range 0 to the area search, and Around passes the real range.
				foreach (IntVector2 area in PuzzleConfig.SearchEffectArea(pod.CurrentArea, PuzzleConfig.EffectDirect.Around, dir == PuzzleConfig.EffectDirect.None ? 0 : range)) {
					AddAreaEffect(area, eod, eod.Type);
				}
				continue;
			}
			foreach (PuzzleConfig.EffectDirect one in EFFECT_DIRECTS) {
				// Each direction bit set in dir casts its own ray.
				if ((dir & one) == 0) { continue; }
				IntVector2 vec = PuzzleConfig.ConvertEffectDirToVector(one);
				for (int i = 1; i <= range; i++) {
					IntVector2 area = pod.CurrentArea + vec * i;
					if (!IsExistArea(area)) { break; }
					AreaEffectData aed = m_tbl_effect.GetData(area);
					// A ray stops before an area already holding the source's weak type. Only
					// water and effects added earlier in the list are visible here, so list order
					// matters.
					if (info != null && aed != null && PuzzleConfig.IsOverlapEffect(aed.MixedType, info.weak_type)) { break; }
					AddAreaEffect(area, eod, eod.Type);
					// Unless the effect passes through walls, a ray stops after the first front
					// object, and that object's cell still receives the effect.
					if ((info == null || !info.IsThroughWall) && m_tbl_front.GetData(area) != null) { break; }
				}
			}
		}

		// 混ざる効果(電気と水など)はつながったエリアに広がる
		for (int y = 0; y < len; y++) {
			for (int x = 0; x < len; x++) {
				AreaEffectData aed = m_tbl_effect.GetData(y, x);
				if (aed == null) { continue; }
				foreach (EffectObjectData eod in aed.EffectList.ToArray()) {
					// An effect with a mix type spreads out from every area where that type is
					// already present.
					if (eod.Info != null && eod.Info.mix_type != PuzzleConfig.EffectType.None && PuzzleConfig.IsOverlapEffect(aed.MixedType, eod.Info.mix_type)) {
						SpreadEffect(new IntVector2(x, y), eod);
					}
				}
			}
		}
	}

	private void SpreadEffect(IntVector2 _start, EffectObjectData _eod)
	{
		Queue<IntVector2> que = new Queue<IntVector2>();
		que.Enqueue(_start);
		while (que.Count > 0) {
			IntVector2 area = que.Dequeue();
			foreach (IntVector2 vec in new IntVector2[] { IntVector2.up, IntVector2.down, IntVector2.left, IntVector2.right }) {
				IntVector2 next = area + vec;
				AreaEffectData aed = m_tbl_effect.GetData(next);
				// The spread enters only neighbours that already have effect data overlapping the
				// mix type, and skips those it has already reached.
				if (aed == null || aed.EffectList.Contains(_eod) || !PuzzleConfig.IsOverlapEffect(aed.MixedType, _eod.Info.mix_type)) { continue; }
				AddAreaEffect(next, _eod, _eod.Type);
				que.Enqueue(next);
			}
		}
	}

	private void AddAreaEffect(IntVector2 _area, EffectObjectData _eod, PuzzleConfig.EffectType _type)
	{
		AreaEffectData aed = m_tbl_effect.GetData(_area);
		if (aed == null) {
			aed = new AreaEffectData();
			m_tbl_effect.SetData(aed, _area);
		}
		// Types build up bitwise, so one area can hold several effects at once.
		aed.MixedType |= _type;
		if (_eod != null && !aed.EffectList.Contains(_eod)) { aed.EffectList.Add(_eod); }
	}

	private void CheckAreaEffectCollideAll()
	{
		foreach (PuzzleObjectData pod in PuzzleObjectList) {
			if (pod.IsPlayerType && !pod.IsExcluded) { CheckAreaEffectCollide(pod); }
		}
	}

	// プレイヤーのいるエリアの効果を実行する
	private void CheckAreaEffectCollide(PuzzleObjectData _pod)
	{
		AreaEffectData aed = m_tbl_effect.GetData(_pod.CurrentArea);
		if (aed == null) { return; }
		foreach (EffectObjectData eod in aed.EffectList.ToArray()) {
			// Skips sources with no info, no collide function, or a pending removal.
			if (eod.Info == null || string.IsNullOrEmpty(eod.Info.OnCollidePlayerFunc) || m_eff_off_list.Contains(eod)) { continue; }
			AreaEffectFunc.EventArg arg = new AreaEffectFunc.EventArg() { effect_data = eod, pzl_obj_data = _pod };
			// The collide function is looked up by its name string.
			AreaEffectFunc.RunAreaEffectFunc(eod.Info.OnCollidePlayerFunc, arg, null);
		}
	}
	#endregion

	//============================================================
	// ガイド・操作ロック
	//============================================================
	#region Guide
	public void HideReachableArea(bool _is_immediate)
	{
		if (m_StageGrid != null) { m_StageGrid.gameObject.SetActive(false); }
	}

	public void ShowReachableAreaGuide()
	{
		if (m_StageGrid == null || !MarkReachableArea()) { return; }
		List<IntVector2> areas = new List<IntVector2>();
		int len = PuzzleConfig.STAGE_LENGTH;
		for (int y = 0; y < len; y++) {
			for (int x = 0; x < len; x++) {
				IntVector2 area = new IntVector2(x, y);
				// Reachable areas are converted to display coordinates, because the grid is a
				// child of the stage root and rotates with it.
				if (IsReachableArea(area)) { areas.Add(ConvertAreaToTurnedArea(area)); }
			}
		}
		m_StageGrid.gameObject.SetActive(true);
		m_StageGrid.Generate(areas.ToArray(), m_GridTexture, PuzzleConfig.AREA_SIZE);
	}

	public void SetDisablePlayerMove() { m_is_enable_player_move = false; }
	public void SetEnablePlayerMove() { m_is_enable_player_move = true; }
	/// <summary>
	/// m_is_enable_turn is only read through IsEnableTurn; TurnFrame does not check it.
	/// </summary>
	public void SetDisableTurn() { m_is_enable_turn = false; }
	public void SetEnableTurn() { m_is_enable_turn = true; }
	#endregion
}
