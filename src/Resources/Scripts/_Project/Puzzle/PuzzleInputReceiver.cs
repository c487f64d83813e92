/*
 * Turns touch events from the CommonButton on this object into puzzle operations. A press picks an
 * operation target from the touched cell, in this priority: item selection, character move,
 * gimmick, or nothing. Drags then tilt the stage or drive a gimmick, flicks and releases turn the
 * stage, and clicks fire gimmick click events or move the character. The handlers share
 * m_target_type, m_angle_rat, m_stage_tilt_rot and m_is_turned_this_touch. Update eases the tilt
 * back to zero after release and refreshes the turn UI. Start swaps UICamera's drag threshold for
 * this component's lifetime, and OnDestroy puts it back.
 */
using UnityEngine;

/// <summary>
/// パズルのタッチ入力受付
/// </summary>
[RequireComponent(typeof(CommonButton))]
public class PuzzleInputReceiver : MonoBehaviour
{
	/// <summary>
	/// Written into UICamera.eventHandler.touchDragThreshold in Start while this component exists.
	/// </summary>
	[SerializeField] private float m_DragThreshould = 10.0f;
	[SerializeField] private Camera m_PuzzleCamera = null;
	[SerializeField] private Transform m_StageRoot = null;
	[SerializeField] private UIPuzzle m_UIPuzzle = null;

	private Vector2 m_cur_touch_scr_pos = Vector2.zero;
	private Vector2 m_cur_touch_lcl_pos = Vector2.zero;
	private Vector2 m_old_touch_lcl_pos = Vector2.zero;

	/// <summary>
	/// The four values below are read from the parameter table in Start. m_tilt_rot_max is the
	/// largest tilt passed to TiltStage, and m_rot_input_max is the accumulated input angle that
	/// maps m_angle_rat to ±1.
	/// </summary>
	private float m_tilt_rot_max = 0.0f;
	private float m_rot_input_max = 0.0f;
	/// <summary>
	/// m_turn_threshould is compared against |m_angle_rat| by IsReadyTurn, and
	/// m_rev_turn_thredhould limits turning against the current tilt in TurnStage.
	/// </summary>
	private float m_turn_threshould = 0.0f;
	private float m_rev_turn_thredhould = 0.0f;

	private eTargetType m_target_type = eTargetType.None;	// 操作対象

	private bool m_is_touching = false;
	private BoxCollider2D m_input_collider = null;
	/// <summary>
	/// Set once a stage turn succeeds during the current touch. It then blocks further tilting and
	/// turning, and Update's easing, until ResetFlags runs on the next press or click.
	/// </summary>
	private bool m_is_turned_this_touch = false;
	/// <summary>
	/// DragStage keeps this in [-1, 1], and its sign gives the tilt direction.
	/// </summary>
	private float m_angle_rat = 0.0f;	// 回転している割合
	/// <summary>
	/// Last tilt returned by PuzzleManager.TiltStage. It is zeroed after a successful turn and
	/// eased to zero by Update.
	/// </summary>
	private float m_stage_tilt_rot = 0.0f;

	/// <summary>
	/// True from pressing a gimmick until the first drag, so that drag acts on the pressed cell
	/// rather than the current finger position.
	/// </summary>
	private bool m_is_first_drag_gmk = false;
	private float m_prev_drag_threshould = 0.0f;

	private enum eTargetType
	{
		None,
		Stage,
		Move,
		Object,
		Item,
	}


#region MonoBehaviour

	void Start()
	{
		// UpdateInputColliderSize resizes this collider every frame.
		m_input_collider = GetComponent<BoxCollider2D>();
		
		m_tilt_rot_max = GameDataManager.ParamData.SearchParameterFloat( "pzl_rot_tilt_max" );

		m_rot_input_max = GameDataManager.ParamData.SearchParameterFloat( "pzl_rot_input_max" );
		m_turn_threshould = GameDataManager.ParamData.SearchParameterFloat( "pzl_turn_threshould" );
		m_rev_turn_thredhould = GameDataManager.ParamData.SearchParameterFloat( "pzl_rev_turn_threshould" );

		// The old value is saved first because OnDestroy restores it.
		m_prev_drag_threshould = UICamera.eventHandler.touchDragThreshold;
		UICamera.eventHandler.touchDragThreshold = m_DragThreshould;
	}
	
	void OnDestroy()
	{
		UICamera.eventHandler.touchDragThreshold = m_prev_drag_threshould;
	}

#endregion // MonoBehaviour


#region 入力イベント

	//! ボタン押された
	private void OnPressButton( CommonButton.PressArg _arg )
	{
		if( _arg == null || !IsControlable() )
		{
			return;
		}

		// Clears the turned flag, so each new press may turn the stage once again.
		ResetFlags();
		
		// 入力中のバッファ
		m_is_touching = _arg.IsPress;

		if( m_is_touching )
		{
			m_cur_touch_scr_pos = _arg.ScreenPosition;
			m_cur_touch_lcl_pos = UIUtility.ConvertScreenToLocalPos( m_cur_touch_scr_pos, transform, m_PuzzleCamera );
			m_old_touch_lcl_pos = m_cur_touch_lcl_pos;

			// Reseeds the ratio from the current tilt, so touching during the ease-back carries on
			// from there. For example, tilt 10 with m_rot_input_max 40 gives 0.25.
			m_angle_rat = m_stage_tilt_rot / m_rot_input_max;
			
			PuzzleManager p_manager = PuzzleManager.GetInstance();
			
			// Cell under the finger, already mapped back from turned to unturned coordinates.
			IntVector2 area = GetAreaFromCoordinate( m_cur_touch_scr_pos );
			PuzzleStageController p_stage_ctrl = PuzzleStageController.GetInstance();
			
			// アイテム使うとき
			if( p_manager.IsUsingItem )
			{
				SetTarget( eTargetType.Item );
				p_manager.SetSelctItemArea( area );
			}
			// キャラの移動
			else if( p_stage_ctrl.CanMoveArea( area ) )
			{
				SetTarget( eTargetType.Move );
			}
			// ギミックに触れたとき
			else if( p_stage_ctrl.IsTouchableObject( area ) )
			{
				SetTarget( eTargetType.Object );
				m_is_first_drag_gmk = true;

				PuzzleStageController.PuzzleObjectData p_data = p_stage_ctrl.GetPuzzleObjectDataArea( area );
				// Only the first matching event is handled: OnTouch runs at once, OnClick only
				// shows a guide circle (not for the player), and OnDrag runs at press time.
				if( p_data.IsExistEvent( PuzzleConfig.GimmickEventType.OnTouch ) )
				{
					// 押したときのイベントがあるものはいきなり実行させる
					ControlGimmick( m_cur_touch_scr_pos, PuzzleConfig.GimmickEventType.OnTouch );
				}
				else if( p_data.IsExistEvent( PuzzleConfig.GimmickEventType.OnClick ) && !p_data.IsPlayerType )
				{
					// クリックイベントがあればサークルを表示(プレイヤーの場合はしない)
					AbstractManager<UIInputGuide>.GetInstance().ShowCircle( area, UIInputGuide.Circle.TOUCH_GIMMICK );
				}
				else if( p_data.IsExistEvent( PuzzleConfig.GimmickEventType.OnDrag ) )
				{
					ControlGimmick( m_cur_touch_scr_pos, PuzzleConfig.GimmickEventType.OnDrag );
				}
			}
			// 何もないところ
			else
			{
				SetTarget( eTargetType.None );
			}
		}
		// ボタン押し始めの瞬間ではないとき
		else
		{
			// Release: m_is_touching is now false, so Update starts easing the tilt back. A stage
			// drag whose ratio passed the threshold turns the stage here.
			eTargetType target = GetTarget();
			if( target == eTargetType.Move || target == eTargetType.Object )
			{
				// 非表示
				AbstractManager<UIInputGuide>.GetInstance().HideCircle();
			}
			else
			{
				// マップ回転しきい値を満たしていたらステージを回す
				if( GetTarget() == eTargetType.Stage && IsReadyTurn() )
				{
					TurnStage();
				}
			}
		}
	}
	
	private void OnDragButton( CommonButton.DragArg _arg )
	{
		if( _arg == null || !IsControlable() )
		{
			return;
		}
		
		// A drag that began on empty space becomes a stage drag.
		if( GetTarget() == eTargetType.None )
		{
			SetTarget( eTargetType.Stage );
		}

		switch( GetTarget() )
		{
		case eTargetType.Stage:
		case eTargetType.Move:
			// Dragging from a movable cell becomes a stage drag. OnClickButton does nothing for
			// Stage, so the character does not move afterwards.
			SetTarget( eTargetType.Stage );
			DragStage( _arg );
            AbstractManager<UIInputGuide>.GetInstance().HideCircle();
			break;
		
		case eTargetType.Object:
			// On the first drag the press position is used, so the gimmick pressed is the one
			// controlled even if the finger has moved off its cell.
			Vector2 check_touch_pos = m_is_first_drag_gmk ? m_cur_touch_scr_pos : _arg.ScreenPosition;
			m_is_first_drag_gmk = false;
			
			bool is_event = ControlGimmick( check_touch_pos, PuzzleConfig.GimmickEventType.OnDrag );
			// With no drag event on the gimmick, later drags rotate the stage instead.
			if( !is_event )
			{
				// ドラッグイベントがなかったらステージにしちゃう
				SetTarget( eTargetType.Stage );
			}
            AbstractManager<UIInputGuide>.GetInstance().HideCircle();
			break;
		
		case eTargetType.Item:
			// Passes true for _is_drag; PuzzleItemBlockChange ignores drag selections.
			IntVector2 area = GetAreaFromCoordinate( _arg.ScreenPosition );
			PuzzleManager.GetInstance().SetSelctItemArea( area, true );
			break;
		
		default:
			break;
		}
	}
	
	// Flickのイベントではステージを回すようにしている
	private void OnFlickButton( CommonButton.FlickArg _arg )
	{
		if( _arg == null || !IsControlable() )
		{
			return;
		}

		// Flicks turn the stage only during a stage drag.
		if( GetTarget() == eTargetType.Stage )
		{
			TurnStage();
		}
	}
	
	// ワンタッチ操作
	private void OnClickButton( CommonButton.ClickArg _arg )
	{
		if( _arg == null || !IsControlable() )
		{
			return;
		}

		// ドラックしていないタッチを判定
		switch( GetTarget() )
		{
		// None also goes through ControlGimmick, which may still hit a focused gimmick or play the
		// character's refusal animation.
		case eTargetType.None:
		case eTargetType.Object:
			ControlGimmick( _arg.ScreenPosition, PuzzleConfig.GimmickEventType.OnClick );
			break;
		
		case eTargetType.Move:
			PuzzleManager.GetInstance().MoveChara( GetAreaFromCoordinate( _arg.ScreenPosition ) );
			break;
		
		default:
			break;
		}
		
		ResetFlags();
	}

#endregion // 入力イベント


//! 操作可能な状態か
	private bool IsControlable()
	{
		// Input is accepted only while PuzzleManager is in Play.
		return PuzzleManager.GetInstance().GetState() == PuzzleManager.State.Play;
	}

	//! フラグリセット
	private void ResetFlags()
	{
		m_is_touching = false;
		m_is_turned_this_touch = false;
	}


#region 操作

	
	//! ステージ回転操作
	private void DragStage( CommonButton.DragArg _arg )
	{
		// The angle between the previous and current local positions is added to m_angle_rat as
		// rot/m_rot_input_max, then clamped. For example, with ratio 0.5, rot 45 and max 60, the
		// sum 1.25 is clamped to 1.
		m_old_touch_lcl_pos = m_cur_touch_lcl_pos;
		m_cur_touch_lcl_pos = UIUtility.ConvertScreenToLocalPos( _arg.ScreenPosition, transform, m_PuzzleCamera );

		// 移動する距離から回転角度を求める(2点と原点を結んだ角度を求める)
		float rot = MathHelper.CalculateAngle( m_old_touch_lcl_pos, m_cur_touch_lcl_pos );
		
		// 移動量から倍率を計算
		m_angle_rat = Mathf.Clamp( m_angle_rat + rot/m_rot_input_max, -1.0f, 1.0f );
		
		// ターンして連続に回転を防止するフラグ
		if( !m_is_turned_this_touch )
		{
			float sign = Mathf.Sign( m_angle_rat );
			// The tilt magnitude is |m_angle_rat| eased between 0 and m_tilt_rot_max, with the
			// sign of the ratio.
			float rot_angle = sign * MathHelper.EaseOutCubic( 0, m_tilt_rot_max, Mathf.Abs(m_angle_rat) );
			TiltStage( rot_angle );
		}
	}
	
	//! ステージ傾け処理
	private void TiltStage( float _rot )
	{
		var stage = PuzzleStageController.GetInstance();
		// Outside Idle the tilt request is dropped and m_stage_tilt_rot keeps its previous value.
		if ( stage.GetState() != PuzzleStageController.State.Idle )
		{
			// 待機中以外は回さない
			return;
		}
		
		m_stage_tilt_rot = PuzzleManager.GetInstance().TiltStage( _rot );
	}
	
	//! ステージまわし処理
	private void TurnStage()
	{
		// Only the last drag segment's angle decides the direction.
		float rot = MathHelper.CalculateAngle( m_old_touch_lcl_pos, m_cur_touch_lcl_pos );

		// タッチ移動量と回転倍率の符号が一緒で
		// 回転倍率が逆転のしきい値を超えてないとき回しちゃう
		bool is_turn = rot > 0.0f && m_angle_rat > -m_rev_turn_thredhould || rot < 0.0f && m_angle_rat < m_rev_turn_thredhould;
		if( !is_turn ) return;

		// A threshold of 0 means any nonzero angle picks a direction.
		TurnSequence( rot, 0 );
	}
	
	//! ステージ回転処理(しきい値超えていたら回す)
	private void TurnSequence( float _rot, float _threshould )
	{
		if( !m_is_turned_this_touch )
		{
			PuzzleConfig.TurnDirection turn_dir = GetSlideDirection( _rot, _threshould );
			if( turn_dir != PuzzleConfig.TurnDirection.None )
			{
				PuzzleManager p_manager = PuzzleManager.GetInstance();
				if( p_manager != null )
				{
					// PuzzleManager.TurnStage receives the current tilt and reports success. Only
					// on success is the tilt cleared and further turning locked for this touch.
					m_is_turned_this_touch = p_manager.TurnStage( turn_dir, m_stage_tilt_rot );
					if( m_is_turned_this_touch )
					{
						m_stage_tilt_rot = 0.0f;
					}
				}
			}
		}
	}
    
    //! スライドした方向を得る
    private static PuzzleConfig.TurnDirection GetSlideDirection( float _rot, float _threshould=0.0f )
    {
		PuzzleConfig.TurnDirection direction = PuzzleConfig.TurnDirection.None;
		// A positive angle beyond the threshold gives Left, a negative one gives Right, and
		// anything within ±threshold gives None.
		if( _rot > _threshould ) direction = PuzzleConfig.TurnDirection.Left;
		else if( _rot < -_threshould ) direction = PuzzleConfig.TurnDirection.Right;
		
		return direction;
    }
	
	
	//! ギミック操作
	private bool ControlGimmick( Vector2 _touch_pos, PuzzleConfig.GimmickEventType _evt_type )
	{
		IntVector2 area = GetAreaFromCoordinate( _touch_pos );
		
		PuzzleStageController p_stage = PuzzleStageController.GetInstance();
		
		// フォーカスされている(操作中の)ギミックを取得する
		PuzzleStageController.PuzzleObjectData p_gmk_data = p_stage.GetFocusedGimmick();
		if( p_gmk_data == null )
		{
			// なかったらタッチ位置から取る
			p_gmk_data = p_stage.GetPuzzleObjectDataArea( area );
			if( p_gmk_data == null )
			{
				ShowInvalidInput();
				return false;
			}
		}

		// The event check uses the config entry found by the object's ID, not the stage data.
		PuzzleConfig.PuzzleObjectInfo p_gmk_info = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo( p_gmk_data.ID );
		if( p_gmk_info != null && p_gmk_info.IsExistEvent( _evt_type ) )
		{
			// ギミックなのでイベントにタッチ情報を渡してイベント実行する
			GimmickEvent.ControlGimmickParam param = new GimmickEvent.ControlGimmickParam();
			// Converted relative to m_StageRoot, unlike DragStage, which converts relative to this
			// transform.
			param.cur_touch_pos = UIUtility.ConvertScreenToLocalPos( _touch_pos, m_StageRoot, m_PuzzleCamera );
			param.cur_touch_area = area;
			PuzzleManager.GetInstance().ControlGimmick( _evt_type, param );
			
			return true;
		}
		
		return false;
	}

	//! 不正入力
	private void ShowInvalidInput()
	{
		CharaController chara = PuzzleStageController.GetInstance().GetCharaController();
		if( chara != null ) chara.PlayHateAnim();
	}

#endregion // 操作

	
#region 更新

	void Update()
	{
		// Easing applies only after release and only when no turn happened. Lerp uses a fixed
		// factor per frame. The snap checks |tilt| from before the lerp, so a tilt of 0.4 becomes
		// 0 at once.
		float tilt = Mathf.Abs( m_stage_tilt_rot );
		if( !m_is_touching && !m_is_turned_this_touch && tilt > 0.0f )
		{
			m_stage_tilt_rot = Mathf.Lerp( m_stage_tilt_rot, 0.0f, UIUtility.ANM_TIME_FAST );
			if( tilt <= 0.5f )
			{
				m_stage_tilt_rot = 0.0f;
			}
			TiltStage( m_stage_tilt_rot );
		}

		UpdateUI();

		UpdateInputColliderSize();
	}
	
	//! UI更新
	void UpdateUI()
	{
		switch( GetTarget() )
		{
		case eTargetType.Stage:
			UpdateTurnUI( m_is_touching );
			break;
		
		default:
			break;
		}
	}
	
	//! ステージ回転UIの更新
	void UpdateTurnUI( bool _is_touching )
	{
		float tilt = Mathf.Abs( m_stage_tilt_rot );
		// The turn UI is shown only while touching with a nonzero tilt. Its second argument says
		// whether the ratio is negative.
		if( _is_touching && !Mathf.Approximately( tilt, 0.0f ) )
		{
			bool is_ready = IsReadyTurn();
			m_UIPuzzle.ShowTurnUI( is_ready, m_angle_rat < 0.0f );
		}
		else
		{
			m_UIPuzzle.HideTurnUI();
		}
	}
	
	//! コライダーのサイズを更新
	void UpdateInputColliderSize()
	{
		Vector2 size = m_input_collider.size;
		// Width follows the screen aspect ratio at the NGUI reference height. For example,
		// 1920x1080 gives about 1.78 times that height.
		size.x = (float)Screen.width/Screen.height * UIUtility.NGUI_SCREEN_HEIGHT;
		m_input_collider.size = size;
	}

	
#endregion // 更新


#region 操作情報のセットゲット

	//! 操作対象設定
	private void SetTarget( eTargetType _target )
	{
		m_target_type = _target;
	}

	//! 操作対象取得
	private eTargetType GetTarget()
	{
		return m_target_type;
	}

	//! 座標からエリアへ変換
	private IntVector2 GetAreaFromCoordinate( Vector2 _coord )
	{
		Vector3 lcl_pos = UIUtility.ConvertScreenToLocalPos( _coord, m_StageRoot, m_PuzzleCamera );
		IntVector2 cur_area = PuzzleConfig.ConvertCoordinateToArea( lcl_pos );
		// The touched cell in the turned stage is mapped back to the unturned area coordinates
		// used by the stage data.
		return PuzzleStageController.ConvertTurnedAreaToArea( cur_area );
	}
	
	//! ステージ回す準備ができているか
	private bool IsReadyTurn()
	{
		// Strictly greater, so a ratio equal to the threshold is not ready.
		return Mathf.Abs( m_angle_rat ) > m_turn_threshould;
	}
	
#endregion // 操作対象情報のセットゲット

}
