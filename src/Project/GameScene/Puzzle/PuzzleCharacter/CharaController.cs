/*
 * Moves a puzzle character one area step at a time along a queue of path steps and keeps its
 * animation in step with the motion. MoveWithPath or AddPath fill the queue, and MoveNextPath
 * takes the next step. That step is either a timed lerp or, for diagonal steps outside water, an
 * animation-only move. When a step arrives, OnMoveArea asks OnChangeArea whether to go on, then
 * either starts the next step or ends the run with OnEndRun. MoveSequence runs each frame of a
 * move, honouring a reserved abort for walk steps and showing a pending fall for physical falls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクターのコントローラです。
/// </summary>
public class CharaController : PuzzleObjectController {
	/// <summary>
	/// キャラクターの状態
	/// </summary>
	public enum eState {
		/// <summary>
		/// ステイ
		/// </summary>
		Idle	= 0,
			
		/// <summary>
		/// ランニング
		/// </summary>
		Run,

		/// <summary>
		/// 強制移動中
		/// </summary>
		ForceRun
	};

	//特殊移動の保留フラグ
	private bool m_is_reserved_fall = false;

	//状態
	private eState m_state = eState.Idle;

	//中断予約フラグ
	public bool IsReserveAbort;

	// エリア移動完了ダウンコール
	public Func<IntVector2, bool> OnChangeArea { get; set; }

	// 移動終了コール
	public Action<IntVector2> OnEndRun { get; set; }

	/// <summary>
	/// Called with each step's move vector when that step starts.
	/// </summary>
	public Action<IntVector2> OnBeginRun { get; set; }

	public Action OnCallMotEvent { get; set; }

	//死因
	public PuzzleManager.DeathType DeathType { get; set; }

	/// <summary>
	/// The step being moved now; null between runs and during base-class moves that have no path.
	/// </summary>
	private PathFinder.PathInfo m_cur_path;

	//移動中のパス
	public PathFinder.PathInfo CurrentPath { get { return m_cur_path; } }

	/// <summary>
	/// Steps still to run after m_cur_path.
	/// </summary>
	private Queue<PathFinder.PathInfo> m_path_queue = new Queue<PathFinder.PathInfo>();

	private CharaAnimController m_anm_ctrl;
	/// <summary>
	/// Found on first use, including inactive children, so calls made before Start still reach an
	/// animation controller.
	/// </summary>
	private CharaAnimController AnmController {
		get {
			if(m_anm_ctrl==null) {
				m_anm_ctrl = GetComponentInChildren<CharaAnimController>(true);
			}
			return m_anm_ctrl;
		}
	}

	protected override bool OnMoveArea(PuzzleConfig.MoveEndParam _param) {
		bool still_moving = true;

		IntVector2 cur_area = _param.MovedArea;

		// While following a path with steps left, OnChangeArea decides: true starts the next step,
		// while false or a missing handler ends the run at this area. After the last step, the end
		// animation is set and both callbacks get the arrival area.
		if( m_cur_path != null ) {
			if( m_path_queue.Count > 0 ) {
				bool result = ( OnChangeArea != null ) ? OnChangeArea(cur_area) : false;
				if( result ) {
					MoveNextPath();
				} else {
					m_cur_path = null;
					if( OnEndRun != null ) { OnEndRun(cur_area); }
					SetState( eState.Idle );
					m_is_moving = false;
				}
			} else {
				m_cur_path = null;
				// 移動終了アニメーションを設定する
				AnmController.SetMoveEndAnimParam( _param );
				if( OnEndRun != null ) { OnEndRun(cur_area); }
				if( OnChangeArea != null ) { OnChangeArea(cur_area); }
				SetState( eState.Idle );
				m_is_moving = false;
			}
		} else {
			// Moves not started from a path use the base handling. Here the end animation is set
			// for every non-physical move; physical moves get it from OnStopMovePhysical.
			still_moving = base.OnMoveArea(_param);

			if( m_move_setting.type != eMoveType.Physical ) {
				AnmController.SetMoveEndAnimParam( _param );
			}
		}

		CheckCurrentArea(cur_area);

		return still_moving;
	}

	/// <summary>
	/// Ends a run on the spot: the queue and current step are dropped, OnEndRun reports the area
	/// the step started from, and the character goes idle.
	/// </summary>
	private void OnAbort(IntVector2 _cur_area) {
		m_cur_path = null;
		m_path_queue.Clear();
		if( OnEndRun != null ) { OnEndRun(_cur_area); }
		SetState( eState.Idle );
		m_is_moving = false;
	}

	/// <summary>
	/// Finishes an animation-only step. It moves the transform by the step's vector as converted by
	/// ConvertVectorToTurnedVector, resets the Move parameter and forces one Animator update so the
	/// reset shows this frame. It then reports arrival through OnMoveArea.
	/// </summary>
	public void OnJumpPosition() {
		if( m_cur_path == null ) {
			return;
		}

		Vector2 to_vec = PuzzleConfig.ConvertAreaToVector(m_cur_path.Move);
		CachedTransform.localPosition += (Vector3)PuzzleStageController.ConvertVectorToTurnedVector(to_vec);

		AnmController.SetAnimParam( CharaAnimController.eAnimParamID.Move, 0 );
		AnmController.Animator.Update( Time.deltaTime );

		OnMoveArea( new PuzzleConfig.MoveEndParam( m_cur_path.Area, m_cur_path.Move, m_cur_path.Attr ) );
	}
	
	protected override void OnPreMoveStart() {
		base.OnPreMoveStart();
		// A new move clears any abort reserved for the previous one.
		IsReserveAbort = false;
	}

	protected override void OnStopMovePhysical(PuzzleConfig.MoveEndParam _end_param) {
		AnmController.SetMoveEndAnimParam( _end_param );
	}
	
	private void Start() {
		m_anm_ctrl = GetComponentInChildren<CharaAnimController>();
	}

	public void MoveWithPath(PathFinder.PathInfo[] _path) {
		// Ignored unless idle; the new array replaces any queued steps.
		if( _path == null || GetState()!=eState.Idle ) {
			return;
		}
		m_path_queue = new Queue<PathFinder.PathInfo>(_path);
		MoveNextPath();
	}

	public void AddPath(PathFinder.PathInfo _path) {
		if( _path == null ) {
			return;
		}
		m_path_queue.Enqueue(_path);
		// A step added while running waits in the queue and starts when the current step arrives.
		if( GetState()==eState.Idle ) {
			MoveNextPath();
		}
	}

	public int CancelMove() {
		// Returns how many queued steps were dropped; the step in progress still finishes.
		int result = m_path_queue.Count;
		m_path_queue.Clear();
		return result;
	}

	public void CheckCurrentArea(IntVector2 _cur_area) {
		AnmController.CheckCurrentArea(_cur_area);
	}

	private void MoveNextPath() {
		if( m_path_queue == null ) {
			return;
		}

		// The previous step's vector and attribute go to the animation controller with the new
		// step's. On the first step of a run they are zero and None.
		IntVector2 prev_vec = IntVector2.zero;
		PuzzleConfig.MoveAttr prev_attr = PuzzleConfig.MoveAttr.None;
		if( m_cur_path != null ) {
			prev_vec = m_cur_path.Move;
			prev_attr = m_cur_path.Attr;
		}

		m_cur_path = m_path_queue.Dequeue();
		if( m_cur_path == null ) {
			return;
		}

		SetState(eState.Run);

		IntVector2 move = m_cur_path.Move;
		PuzzleStageController puzzle_mgr = PuzzleStageController.GetInstance();

		// A step is diagonal when both x and y change. A diagonal step plays as animation only,
		// unless both its start and end areas are in water; then it is lerped like a straight
		// step.
		bool is_slant_move =
			( move.x != 0 && move.y != 0 ) &&
			!(
				puzzle_mgr.IsInWater(m_cur_path.Area) &&
				puzzle_mgr.IsInWater(m_cur_path.PrevArea)
			);

		if( is_slant_move ) {
			SetMoveAnim(m_cur_path.PrevArea, m_cur_path.Area, m_cur_path.Attr);
		} else {
			int cate = (int)PuzzleConfig.GetMaskedMoveAttr(m_cur_path.Attr, PuzzleConfig.MoveAttr.MaskMove);
			// The lerp time comes from parameter pzl_sec_walk for the attribute's move category,
			// and is 0.15 seconds if that parameter is absent.
			float move_sec = GameDataManager.ParamData.SearchParameterFloat("pzl_sec_walk", cate, 0.15f);
			SetMove(eMoveType.Lerp, m_cur_path.PrevArea, m_cur_path.Area, move_sec, m_cur_path.Attr);
		}

		AnmController.SetMoveAnimParam(prev_vec, prev_attr, m_cur_path.Move, m_cur_path.Attr, is_slant_move);

		if( OnBeginRun != null ) {
			OnBeginRun(m_cur_path.Move);
		}
	}

	private void SetState(eState _state) {
		m_state = _state;
	}

	private eState GetState() {
		return m_state;
	}

	public void PlayMissAnim(CharaAnimController.eAnimParamVal _param)
	{
		AnmController.PlayMissAnim(_param);
	}

	public void PlayHateAnim()
	{
		AnmController.SetAnimTouchTrigger( CharaAnimController.eAnimTouchID.Dislike );
	}

	public void PlayGladAnim()
	{
		AnmController.SetAnimTouchTrigger( CharaAnimController.eAnimTouchID.Like );
	}

	public void PlayGoalAnim()
	{
		AnmController.SetAnimParam( CharaAnimController.eAnimParamID.Clear, 1 );
	}

	/// <summary>
	/// ムーブシーケンス
	/// </summary>
	protected override bool MoveSequence() {
		// An abort reserved during a non-walk move is cleared and ignored.
		if( IsReserveAbort ) {
			IsReserveAbort = false;

			// 歩行移動 に限るのは仮仕様。
			if( m_move_setting.attr == PuzzleConfig.MoveAttr.Walk ) {
				OnAbort(m_move_setting.from_area);
				return false;
			}
		}
		bool result = false;
		// Animation-only moves set by SetMoveAnim are timed here; all others use the base
		// sequence.
		if( m_move_setting.type == eMoveType.Other ) {
			result = UpdateMoveAnim();
		} else {
			result = base.MoveSequence();
		}

		// A fall reserved by SetMovePhysical is shown once, on the first frame the sequence
		// returns true.
		if( m_is_reserved_fall && result ) {
			m_is_reserved_fall = false;
			AnmController.SetAnimParam( CharaAnimController.eAnimParamID.Move, (int)CharaAnimController.eAnimMoveID.Fall );
		}

		return result;
	}

	private bool UpdateMoveAnim() {
		// On the first frame the pose is chosen from the step's vertical direction: down gives
		// IdleCold, up gives IsOnBall, and level gives None.
		if( m_move_param.elapsed_sec <= 0f ) {
			CharaAnimController.eAnimParamVal param_val = CharaAnimController.eAnimParamVal.None;
			IntVector2 move = m_move_setting.VecArea;
			if( move.y < 0 ) {
				param_val = CharaAnimController.eAnimParamVal.IdleCold;
			} else if( move.y > 0 ) {
				param_val = CharaAnimController.eAnimParamVal.IsOnBall;
			}
			AnmController.SetAnimParam( CharaAnimController.eAnimParamID.Move, (int)param_val );
		}

		bool result = true;
		m_move_param.elapsed_sec += Time.deltaTime;
		//指定秒数を超えたら強制終了するように変更
		if( m_move_param.elapsed_sec > 1f ) {
			// After more than one second, the step finishes by jumping to the target area and
			// returns false.
			OnJumpPosition();
			result = false;
			return result;
		}
		return result;
	}

	protected override void SetMove(
		eMoveType _type, IntVector2 _from, IntVector2 _to, float _sec,
		PuzzleConfig.MoveAttr _move_attr
	) {
		base.SetMove(_type, _from, _to, _sec, _move_attr);

		CharaAnimController.eAnimParamVal param_val = CharaAnimController.eAnimParamVal.None;

		// A lerp move cancels any fall reserved by an earlier physical move.
		m_is_reserved_fall = false;

		if ( PuzzleConfig.IsValidAttribute(_move_attr, PuzzleConfig.MoveAttr.Ball) ) {
			param_val = CharaAnimController.eAnimParamVal.Ball;
		}

		// Only ball moves set the move animation here, and they pass no previous step.
		if( param_val != CharaAnimController.eAnimParamVal.None ) {
			AnmController.SetMoveAnimParam( IntVector2.zero, PuzzleConfig.MoveAttr.None, m_move_setting.vec_area, _move_attr, false );
		}
	}

	protected override void SetMovePhysical(
		IntVector2 _from_area, Vector2 _init_vel, Vector2 _acc_vec, float _speed_limit,
		PuzzleConfig.MoveAttr _move_attr
	) {
		base.SetMovePhysical(_from_area, _init_vel, _acc_vec, _speed_limit, _move_attr);

		CharaAnimController.eAnimParamVal param_val = CharaAnimController.eAnimParamVal.None;

		m_is_reserved_fall = false;
		// Physical moves with the Fall attribute leave the fall animation to MoveSequence; for now
		// the Move parameter is set to None.
		if ( PuzzleConfig.IsValidAttribute(_move_attr, PuzzleConfig.MoveAttr.Fall) ) {
			m_is_reserved_fall = true;
		}

		AnmController.SetAnimParam( CharaAnimController.eAnimParamID.Move, (int)param_val );
	}

	/// <summary>
	/// アニメーションするだけの移動を設定します。
	/// </summary>
	private void SetMoveAnim(
		IntVector2 _from_area, IntVector2 _to_area, PuzzleConfig.MoveAttr _move_attr
	) {
		// The world positions stay zero and the duration 0 because the animation carries the
		// motion; UpdateMoveAnim ends the move after one second.
		m_move_setting.type = eMoveType.Other;
		m_move_setting.from = Vector3.zero;
		m_move_setting.to = Vector3.zero;
		m_move_setting.from_area = _from_area;
		m_move_setting.to_area = _to_area;
		m_move_setting.vec_area = _to_area - _from_area;
		m_move_setting.required_sec = 0f;
		m_move_setting.attr = _move_attr;

		// Resetting elapsed time lets UpdateMoveAnim choose the pose on its first frame.
		m_move_param.elapsed_sec = 0f;
		m_move_param.velocity = Vector2.zero;

		OnPreMoveStart();
	}
}
