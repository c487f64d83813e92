/*
 * Drives a character's Animator through named parameters: starting a move sets the facing, an
 * integer Move value and IsWalk; ending a move clears both and sets IsInWater from the stage;
 * misses and touches fire triggers. The Animator is looked up on first use in the children, or
 * added if none exists. The ID enums are used as indexes into the name arrays, so their order must
 * match.
 */
using UnityEngine;

/// <summary>
/// キャラクターモデルのアニメーション制御です。
/// </summary>
public class CharaAnimController : MonoBehaviour {
	/// <summary>
	/// アニメーターのパラメータ
	/// </summary>
	public enum eAnimParamID {
		/// <summary>
		/// Each value indexes PARAM_NAMES, so the order must match that array.
		/// </summary>
		Move,
		Clear,
		IsGrab,
		IsPetrifaction,
	}

	/// <summary>
	/// 移動・ミスのパラメータ値
	/// </summary>
	public enum eAnimParamVal {
		/// <summary>
		/// These values are sent as integers to both the Move and the Miss parameters.
		/// </summary>
		None = 0,
		IdleCold,
		IdleHot,
		IsOnBall,
		Ball,
		Slip,
	}

	/// <summary>
	/// 移動パラメータの特殊値
	/// </summary>
	public enum eAnimMoveID {
		/// <summary>
		/// 10 lies outside the 0 to 5 range of eAnimParamVal.
		/// </summary>
		Fall = 10,
	}

	/// <summary>
	/// タッチした時の反応
	/// </summary>
	public enum eAnimTouchID {
		/// <summary>
		/// Each value indexes TOUCH_NAMES.
		/// </summary>
		Like,
		Dislike,
	}

	private static readonly string[] PARAM_NAMES = { "Move", "Clear", "IsGrab", "IsPetrifaction" };
	private static readonly string[] TOUCH_NAMES = { "TrgLike", "TrgDislike" };

	private Animator m_animator = null;

	public Animator Animator {
		get {
			if( m_animator == null ) {
				m_animator = GetComponentInChildren<Animator>();
			}
			if( m_animator == null ) {
				// With no Animator in the children, one is added to this object so callers never
				// get null.
				m_animator = gameObject.AddComponent<Animator>();
			}
			return m_animator;
		}
	}

	public void SetAnimParam(eAnimParamID _id, int _val) {
		Animator.SetInteger( PARAM_NAMES[(int)_id], _val );
	}

	public void SetAnimParam(eAnimParamID _id, bool _val) {
		Animator.SetBool( PARAM_NAMES[(int)_id], _val );
	}

	/// <summary>
	/// 移動開始のパラメータ（向きと移動の種類）
	/// </summary>
	public void SetMoveAnimParam(IntVector2 _prev_vec, PuzzleConfig.MoveAttr _prev_attr, IntVector2 _move, PuzzleConfig.MoveAttr _attr, bool _is_slant) {
		if( _move.x != 0 ) {
			Vector3 scale = transform.localScale;
			// Only the sign of x changes, so the scale's size is kept; vertical moves with x 0
			// keep the current facing.
			scale.x = Mathf.Abs( scale.x ) * ( _move.x > 0 ? 1f : -1f );
			transform.localScale = scale;
		}

		eAnimParamVal val = eAnimParamVal.None;
		// The slant check comes first and overrides Ball and Ice; Ball wins over Ice when both
		// attributes are set.
		if( _is_slant ) {
			val = _move.y < 0 ? eAnimParamVal.IdleCold : eAnimParamVal.IsOnBall;
		} else if( PuzzleConfig.IsValidAttribute( _attr, PuzzleConfig.MoveAttr.Ball ) ) {
			val = eAnimParamVal.Ball;
		} else if( PuzzleConfig.IsValidAttribute( _attr, PuzzleConfig.MoveAttr.Ice ) ) {
			val = eAnimParamVal.Slip;
		}
		SetAnimParam( eAnimParamID.Move, (int)val );
		// IsWalk is true only for a plain move with no special value.
		Animator.SetBool( "IsWalk", val == eAnimParamVal.None );
	}

	/// <summary>
	/// 移動終了のパラメータ
	/// </summary>
	public void SetMoveEndAnimParam(PuzzleConfig.MoveEndParam _param) {
		SetAnimParam( eAnimParamID.Move, (int)eAnimParamVal.None );
		Animator.SetBool( "IsWalk", false );
		CheckCurrentArea( _param.MovedArea );
	}

	/// <summary>
	/// 現在地に合わせた待機（水中かどうか）
	/// </summary>
	public void CheckCurrentArea(IntVector2 _area) {
		PuzzleStageController psc = PuzzleStageController.GetInstance();
		// With no stage instance the character counts as out of water.
		Animator.SetBool( "IsInWater", psc != null && psc.IsInWater( _area ) );
	}

	public void PlayMissAnim(eAnimParamVal _val) {
		Animator.SetInteger( "Miss", (int)_val );
		Animator.SetTrigger( "TrgMiss" );
	}

	public void SetAnimTouchTrigger(eAnimTouchID _id) {
		Animator.SetTrigger( TOUCH_NAMES[(int)_id] );
	}
}
