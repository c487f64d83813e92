/*
 * Moves a puzzle object either as a timed glide to a target area with linear or cubic easing, or
 * as a physical move driven by acceleration and a speed limit. Static factories add or reuse this
 * component and configure it; the owner must then call UpdateMove every frame. Area moves end once
 * their time has elapsed, while physical moves run until StopMovePhysical and report each newly
 * entered area through OnEnd, whose answer decides whether the area change is kept. Areas pass
 * through the stage's turned space when mapped to positions.
 */
using System;

using UnityEngine;

public class PuzzleObjectController : CustomMonoBehaviour 
{
	public enum eMoveType
	{
		Lerp,		// Lerp.
		EaseIn,		// 2次関数加速.
		EaseOut,	// 2次関数減速.
		Inc,		// 指数関数的加速.
		Dec,		// 指数関数減速.
		Physical,	// 物理挙動.
		Other,		// それ以外.
	}

	/// <summary>
	/// Holds one move's fixed inputs; required_sec is used only by area moves, while acc_vec,
	/// turned_acc_vec and speed_limit are used only by physical moves.
	/// </summary>
	protected struct MoveSetting
	{
		public eMoveType type;
		public IntVector2 from_area;
		public IntVector2 to_area;
		public Vector3 from;
		public Vector3 to;
		public float required_sec; //移動にかかる時間
		public PuzzleConfig.MoveAttr attr;

		public Vector2 acc_vec;
		public Vector2 turned_acc_vec;
		public IntVector2 vec_area;
		public float speed_limit;
		public IntVector2 VecArea { get { return vec_area; } }
		/// <summary>
		/// Casts the raw turned acceleration, not a normalized direction.
		/// </summary>
		public IntVector2 TurnedVecArea { get { return (IntVector2)turned_acc_vec; } }
		// Area系はこっちのコンストラタを使用.
		public MoveSetting(eMoveType _type, Vector3 _from, Vector3 _to, IntVector2 _from_area, IntVector2 _to_area, float _sec, PuzzleConfig.MoveAttr _move_attr)
		{
			type		= _type;
			from		= _from;
			to			= _to;
			from_area	= _from_area;
			to_area		= _to_area;
			required_sec= _sec;
			attr		= _move_attr;

			acc_vec	= Vector2.zero;
			turned_acc_vec = Vector2.zero;
			// Direction in areas, e.g. from (2,3) to (2,4) gives (0,1).
			vec_area = to_area - from_area;

			speed_limit = 0f;
		}

		// 物理挙動はこっちのコンストラクタを使用.
		public MoveSetting(eMoveType _type, Vector3 _from, IntVector2 _from_area, Vector2 _acc_vec, Vector2 _turned_acc_vec, float _speed_limit, PuzzleConfig.MoveAttr _move_attr)
		{
			acc_vec = _acc_vec;
			turned_acc_vec = _turned_acc_vec;
			// The step is the normalized acceleration with y negated, and to_area is one step from
			// the start; to and required_sec stay zero because physical moves follow velocity
			// instead.
			vec_area = (IntVector2)_acc_vec.normalized;
			vec_area.y = -vec_area.y;
			speed_limit = _speed_limit;

			type = _type;
			from = _from;
			to = Vector3.zero;
			from_area = _from_area;
			to_area = _from_area + vec_area;
			required_sec = 0.0f;
			attr = _move_attr;
		}

		public void Reset()
		{
			type			= eMoveType.Lerp;
			from			= Vector3.zero;
			to 				= Vector3.zero;
			from_area 		= IntVector2.zero;
			to_area			= IntVector2.zero;
			required_sec	= 0.0f;
			attr			= PuzzleConfig.MoveAttr.None;

			acc_vec	= Vector2.zero;
			turned_acc_vec = Vector2.zero;
			vec_area = IntVector2.zero;
			speed_limit = 0f;
		}
	}
	protected MoveSetting m_move_setting;

	protected struct MoveParam
	{
		public Vector2 velocity; //足元ベクトル

		public float elapsed_sec;
	}
	protected MoveParam		m_move_param;

	protected bool m_is_moving;

	public eMoveType MoveType { get { return m_move_setting.type; } }
	public PuzzleConfig.MoveAttr MoveAttr { get { return m_move_setting.attr; } }
	public Vector2 MoveAcc { get { return m_move_setting.acc_vec; } }
	public float SpeedLimit { get { return m_move_setting.speed_limit; } }
	public IntVector2 VecArea { get { return m_move_setting.VecArea; } }
	public IntVector2 TurnedVecArea { get { return m_move_setting.TurnedVecArea; } }
	public IntVector2 ToArea { get { return m_move_setting.to_area; } }
	public Vector2 Velocity { get { return m_move_param.velocity; } }

	/// <summary>
	/// Called with each area the object enters; for physical moves its result decides whether the
	/// new area is accepted, for area moves it is ignored.
	/// </summary>
	public Func<PuzzleConfig.MoveEndParam, bool> OnEnd { get; set; }

  
	public void Reset()
	{
		m_move_setting.Reset();
	}

  
	public static PuzzleObjectController MoveLerp(
		GameObject _go,
		IntVector2 _from,
		IntVector2 _to,
		float _sec,
		PuzzleConfig.MoveAttr _move_attr = PuzzleConfig.MoveAttr.Walk)
	{
		return __Move(_go, eMoveType.Lerp, _from, _to, _sec, _move_attr);

	}

	public static PuzzleObjectController MoveEaseIn(
		GameObject _go,
		IntVector2 _from,
		IntVector2 _to,
		float _sec,
		PuzzleConfig.MoveAttr _move_attr = PuzzleConfig.MoveAttr.Walk)
	{
		return __Move(_go, eMoveType.EaseIn, _from, _to, _sec, _move_attr);
	}

	public static PuzzleObjectController MoveEaseOut(
		GameObject _go,
		IntVector2 _from,
		IntVector2 _to,
		float _sec,
		PuzzleConfig.MoveAttr _move_attr = PuzzleConfig.MoveAttr.Walk)
	{
		return __Move(_go, eMoveType.EaseOut, _from, _to, _sec, _move_attr);
	}

  
	/// <summary>
	/// Adds the component only when absent, so a new move replaces the previous settings on the
	/// same controller.
	/// </summary>
	private static PuzzleObjectController __Move(
		GameObject _go,
		eMoveType _type,
		IntVector2 _from,
		IntVector2 _to,
		float _sec,
		PuzzleConfig.MoveAttr _move_attr)
	{
		if (_go == null)
			return null;

		PuzzleObjectController ctrl = _go.AddComponentWithoutDupli<PuzzleObjectController>();
		ctrl.SetMove(_type, _from, _to, _sec, _move_attr);
		return ctrl;
	}
  
	/// <summary>
	/// Starts from the current local position, not from _from, which only seeds the area
	/// bookkeeping. The target area is turned before conversion and z is kept; a new MoveParam
	/// restarts elapsed_sec at zero.
	/// </summary>
	protected virtual void SetMove(eMoveType _type, IntVector2 _from, IntVector2 _to, float _sec, PuzzleConfig.MoveAttr _move_attr)
	{
		Vector3 from = CachedTransform.localPosition;
		Vector3 to = PuzzleConfig.ConvertAreaToCoordinate(PuzzleStageController.ConvertAreaToTurnedArea(_to));
		to.z = from.z;
    
		m_move_setting = new MoveSetting(_type, from, to, _from, _to, _sec, _move_attr);
		m_move_param = new MoveParam();
    
		OnPreMoveStart();
	}

	#region PhisicalMove
	public static PuzzleObjectController MovePhysical(
		GameObject		_go,
		IntVector2		_from_area,
		Vector2			_init_vel,
		Vector2			_acc_vec,
		float			_speed_limit,
		PuzzleConfig.MoveAttr _move_attr)
	{
		if (_go == null)
			return null;
		
		PuzzleObjectController ctrl = _go.AddComponentWithoutDupli<PuzzleObjectController>();
		ctrl.SetMovePhysical(_from_area, _init_vel, _acc_vec, _speed_limit, _move_attr);
		return ctrl;
	}
	
	protected virtual void SetMovePhysical(
		IntVector2		_from_area,
		Vector2			_init_vel,
		Vector2			_acc_vec,
		float			_speed_limit,
		PuzzleConfig.MoveAttr _move_attr)
	{
		// Acceleration is applied in turned space, while the unturned vector sets the area step.
		Vector2	turned_acc_vec = PuzzleStageController.ConvertVectorToTurnedVector(_acc_vec);
		m_move_setting = new MoveSetting(eMoveType.Physical, CachedTransform.localPosition, _from_area, _acc_vec, turned_acc_vec, _speed_limit, _move_attr);
		m_move_param.velocity = _init_vel;

		OnPreMoveStart();
	}
	#endregion
  
	protected virtual bool OnMoveArea(PuzzleConfig.MoveEndParam _param)
	{
		return (OnEnd != null) ? OnEnd(_param) : false;
	}

	protected virtual void OnPreMoveStart()
	{
		m_is_moving = true;
	}

	/// <summary>
	/// Returns false when idle; area moves return false on the frame they finish, and physical
	/// moves return true until stopped.
	/// </summary>
	public virtual bool UpdateMove()
	{
		if (!IsMoving())
			return false;
    
		return MoveSequence();
	}
  
	
	protected virtual bool MoveSequence()
	{
		bool moved = false;
		
		if (m_move_setting.type == eMoveType.Physical)
		{
			moved = UpdatePhysical();
		}
		else 
		{
			moved = UpdateAreaMove();
		}

		return moved;
	}

  
	/// <summary>
	/// Maps the current position to a turned area, then back to an area, and compares it with
	/// from_area. A change is offered to OnMoveArea; only if accepted do from_area and to_area
	/// advance, keeping vec_area, so a refused change is offered again next frame.
	/// </summary>
	public void CheckMoveArea()
	{
		Vector3 pos = CachedTransform.localPosition;

		IntVector2 turned_area = PuzzleConfig.ConvertCoordinateToArea(pos);
		IntVector2 move_area = PuzzleStageController.ConvertTurnedAreaToArea(turned_area);
		
		if (move_area != m_move_setting.from_area)
		{
			// Captured before the update so the water check sees the step just finished.
			var prev_vec = m_move_setting.vec_area;
			var prev_s_area = m_move_setting.from_area;
			var prev_t_area = m_move_setting.to_area;


			IntVector2 vecArea = move_area - m_move_setting.from_area;
			if (OnMoveArea(new PuzzleConfig.MoveEndParam(move_area, vecArea, m_move_setting.attr)))
			{
				m_move_setting.from_area = move_area;
				m_move_setting.to_area = move_area + m_move_setting.vec_area;

				// マス移動したらすぐにでも反映すべきだが...
				var psc = AbstractManager<PuzzleStageController>.GetInstance();
				// Plays a sound effect when a step with positive area y went from an area not in
				// water toward one in water.
				if (prev_vec.y > 0 
				 && !psc.IsInWater(prev_s_area) 
				 && psc.IsInWater(prev_t_area))
				{
					AbstractManager<SoundManager>.GetInstance().PlaySE(1122, 0f);
				}
			}
		}
	}

	public void StopMovePhysical()
	{
		// Built before vec_area is cleared so the hook receives the last target and direction.
		var param = new PuzzleConfig.MoveEndParam(m_move_setting.to_area, m_move_setting.vec_area, m_move_setting.attr);
		m_is_moving = false;
		m_move_param.velocity = Vector2.zero;
		m_move_setting.vec_area = IntVector2.zero;
		OnStopMovePhysical(param);
	}
	
	protected virtual void OnStopMovePhysical(PuzzleConfig.MoveEndParam _end_param)
	{
	}

	public bool IsMoving()
	{
		return m_is_moving;
	}

	/// <summary>
	/// Progress is elapsed time over required_sec, clamped to 0..1; e.g. 0.25 s of 0.5 s gives 0.5,
	/// the midpoint for Lerp. A required_sec of 0 finishes on the first frame with positive delta
	/// time.
	/// </summary>
	private bool UpdateAreaMove()
	{
		m_move_param.elapsed_sec += TimeManager.DeltaTime;
		
		float rat = Mathf.Clamp01(m_move_param.elapsed_sec / m_move_setting.required_sec);
		m_is_moving = (rat < 1.0f);

		Vector3 pos = Vector3.zero;
		switch (m_move_setting.type)
		{
		case eMoveType.Lerp: 	pos = UpdateCns(m_move_setting.from, m_move_setting.to, rat); break;
		case eMoveType.EaseIn:	pos = UpdateInc(m_move_setting.from, m_move_setting.to, rat); break;
		case eMoveType.EaseOut:	pos = UpdateDec(m_move_setting.from, m_move_setting.to, rat); break;
		}
		
		CachedTransform.localPosition = pos;

		// On the final frame the position is exactly the target and the end is reported with
		// to_area; the callback's result is not used here.
		if (!m_is_moving)
		{
			OnMoveArea(new PuzzleConfig.MoveEndParam(m_move_setting.to_area, m_move_setting.VecArea, m_move_setting.attr));
		}

		return m_is_moving;
	}

	#region MoveUtil
	Vector3 UpdateCns(Vector3 _from, Vector3 _to, float _rat)
	{
		return MathHelper.Lerp(_from, _to, _rat);
	}

	Vector3 UpdateInc(Vector3 _from, Vector3 _to, float _rat)
	{
		return MathHelper.EaseInCubic(_from, _to, _rat);
	}

	Vector3 UpdateDec(Vector3 _from, Vector3 _to, float _rat)
	{
		return MathHelper.EaseOutCubic(_from, _to, _rat);
	}
	#endregion
	
	#region PhysicalMove
	/// <summary>
	/// Velocity gains delta time times turned acceleration, is capped, then is added to the
	/// position scaled only by the time scale, not by delta time.
	/// </summary>
	private bool UpdatePhysical()
	{
		// 物理画面挙動なので、現在位置から更新する.
		Vector2 vel = m_move_param.velocity;
		vel += TimeManager.DeltaTime * m_move_setting.turned_acc_vec;

		// 速度調整.
		float spd = Mathf.Abs(vel.x + vel.y);
		float spd_limit = m_move_setting.speed_limit;
		// Speed is taken as |vel.x + vel.y|; e.g. vel (0,-12) with limit 8 gives 12, so vel is
		// scaled by 8/12 to (0,-8).
		if (spd > spd_limit)
		{
			vel *= (spd_limit / spd);
		}

		Vector3 acc = AbstractManager<TimeManager>.GetInstance().TimeScale * vel;
		CachedTransform.localPosition += acc;

		m_move_param.velocity = vel;

		// 移動領域チェック.
		CheckMoveArea();

		return true;
	}
	#endregion
}
