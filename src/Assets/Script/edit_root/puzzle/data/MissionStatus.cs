/*
 * Tracks progress for one puzzle mission. Setup stores the definition, and Reset seeds the watched
 * value m_val from it. UpdateMission then receives game events and routes those matching the
 * mission type to a per-type updater. Turn, step and gimmick-use limits start at the limit and
 * count down. Time limits start at the given time and drain to 0, and piece collection starts at 0
 * and counts up to the goal. IsAchieved judges the current value by the same per-type rules, and
 * UseSubmisionItem adds to the value directly.
 */
using UnityEngine;

/// <summary>
/// ミッションの状態
/// </summary>
public class MissionStatus 
{
	//========================================
	// メンバ変数
	//----------------------------------------
	private PuzzleConfig.Mission	m_res_mission;  //!< ミッション情報
	private CValue	m_val;                      //!< ミッション判定用の値

	//========================================
	// プロパティ
	//----------------------------------------
	// セットアップ状態
	public bool IsSetupped {
		// A mission whose type is None counts as not set up, so IsAchieved reports false for it.
		get { return m_res_mission != null && m_res_mission.type != PuzzleConfig.MissionType.None; }
	}

	// ミッションクリア
	public bool IsAchieved {
		get {
			if( IsSetupped == false ) {
				return false;
			}
			switch( m_res_mission.type ) {
			case PuzzleConfig.MissionType.TurnLimit:		// ターン制限 
			case PuzzleConfig.MissionType.StepLimit:
				// Exactly 0 remaining still passes. For example, a limit of 3 after three moves is
				// 0, which is true; one more move gives -1, which is false.
				return 0 <= m_val.GetIntValue();
			case PuzzleConfig.MissionType.TimeLimit:		// 時間制限
				// Time must stay strictly above 0. Since UpdateTimeLimit clamps at 0, a drained
				// clock reads as not achieved.
				return 0 < m_val.GetFloatValue();
			case PuzzleConfig.MissionType.UseGimmickLimit:	// ギミック使用可能回数
				return 0 <= m_val.GetIntValue();
			case PuzzleConfig.MissionType.ObtainPiece:		// ピースを集める
				// The goal count is the first entry of m_value_list. For example, a need of 5 with
				// 5 obtained returns true.
				return m_res_mission.m_value_list[0].GetIntValue() <= m_val.GetIntValue();
			}
			return false;
		}
	}

	// ミッション情報
	public PuzzleConfig.Mission Mission {
		get { return m_res_mission; }
	}

	// 値取得
	public CValue Value {
		get{ return m_val; }
	}

	//========================================
	// セットアップ
	//----------------------------------------
	// ミッション情報をセットします
	public void Setup( PuzzleConfig.Mission _mission ) 
	{
		m_res_mission = _mission;
		// Setup always re-seeds the value, so calling it again restarts progress.
		Reset();
	}

	// 初期化
	public void Reset()
	{
		// Types not listed in the switch below, such as None, leave m_val as it was.
		if( m_res_mission == null ) {
			return;
		}

		// ミッションによって初期値を変える
		switch( m_res_mission.type ) {
		case PuzzleConfig.MissionType.ObtainPiece:
			SetValue( 0 );
			break;

		case PuzzleConfig.MissionType.TurnLimit:
		case PuzzleConfig.MissionType.UseGimmickLimit:
		case PuzzleConfig.MissionType.StepLimit:
			SetValue( m_res_mission.value );
			break;

		case PuzzleConfig.MissionType.TimeLimit:
			SetValue( m_res_mission.time );
			break;
		}
	}

	// 数値を設定する
	public void SetValue( CValue _val )
	{
		m_val = new CValue( _val );
	}

	//========================================
	// ミッション管理
	//----------------------------------------
	// ミッション監視値を設定します(int)
	private void SetValue( int _val )
	{
		m_val = new CValue( _val );
	}

	// ミッション監視値を設定します(float)
	private void SetValue( float _val )
	{
		m_val = new CValue( _val );
	}

	// 救出アイテムを使用
	public void UseSubmisionItem( int _value )
	{
		// Expects Setup to have been called with a mission first, because Mission is read without
		// a null check.
		switch( Mission.type ) {
		// 残り回数や残歩数(戻り値が減った数かどうか)
		case PuzzleConfig.MissionType.TurnLimit:
		case PuzzleConfig.MissionType.UseGimmickLimit:
		case PuzzleConfig.MissionType.ObtainPiece:
		case PuzzleConfig.MissionType.StepLimit:	
			{
				// _value is added as given. For ObtainPiece it can push the count past the goal,
				// unlike UpdateObtainPiece, which clamps.
				int val = m_val.GetIntValue() + _value;
				m_val.SetValue( val );
			} break;

		// 残り時間
		case PuzzleConfig.MissionType.TimeLimit:	
			{
				// The integer amount is added to the remaining time as a float.
				float val = m_val.GetFloatValue() + _value;
				m_val.SetValue( val );
			} break;
		}
	}


	// ミッション数値を更新する
	// ※戻り値はミッションクリアに向けて更新したならtrue
	public bool UpdateMission(  PuzzleConfig.MissionType _type, params object[] _params )
	{
		// Events for other mission types return false without changes, so one event can be offered
		// to every status. This also needs a mission to be set.
		bool is_mission = m_res_mission.type == _type;
		if( is_mission == false ) {
			return false;
		}

		// ミッションの種類によって更新方法を変更する
		bool is_updated = false;
		switch( m_res_mission.type ) {
		// カウントタイプ
		case PuzzleConfig.MissionType.TurnLimit:	// ターン制限 
		case PuzzleConfig.MissionType.StepLimit:	// 歩数制限
			is_updated = UpdateCountDown( _type, _params ); break;

		// 時間タイプ
		case PuzzleConfig.MissionType.TimeLimit:	// 時間制限
			is_updated = UpdateTimeLimit( _type, _params ); break;

		// ギミック使用回数
		case PuzzleConfig.MissionType.UseGimmickLimit:	// ギミック使用可能回数
			is_updated = UpdateUseGimmickLimit( _type, _params ); break;

		// ピースを集める
		case PuzzleConfig.MissionType.ObtainPiece:
			is_updated = UpdateObtainPiece( _type, _params ); break;
		}
		
		return is_updated;
	}

	// カウント減算
	private bool UpdateCountDown( PuzzleConfig.MissionType _type, params object[] _params )
	{
		// Only negative values are rejected, so the count can go from 0 to -1, which IsAchieved
		// reports as failed. For example: 1 becomes 0 (still achieved), then -1 (failed), and
		// later calls return false.
		int val = m_val.GetIntValue();	// 残りターン
		if( val < 0 ) {
			return false;
		}

		int new_val = val - 1;				// 減算した残り数
		m_val.SetValue( new_val );

		return true;
	}
	
	// 時間制限
	private bool UpdateTimeLimit( PuzzleConfig.MissionType _type, params object[] _params )
	{
		float val = m_val.GetFloatValue();	// 残り時間
		if( val <= 0 ) {
			return false;
		}

		// _params[0] must be a boxed float, because unboxing a boxed int or double to float
		// throws.
		float subtraction = (float)_params[0];					// 消費する時間
		// For example, 2.5 remaining minus 4 gives 0 rather than -1.5. The result is true only if
		// the value changed, so subtracting 0 returns false.
		float new_val = Mathf.Max( m_val.GetFloatValue() - subtraction, 0.0f );	// 残り時間 == 差し引いた残り数
		m_val.SetValue( new_val );
		return val != new_val;
	}

	// アイテム未使用
	private bool UpdateUnuseGimmick( PuzzleConfig.MissionType _type, params object[] _params )
	{
		// The first matching kind sets the flag to true, after which every call returns false
		// without changes.
		if( m_val.GetBoolValue() == true ) {	// 使用済みなら処理しない
			return false;
		}

		int kind = m_res_mission.m_value_list[ 0 ].GetIntValue();				// ギミックの種類
		// _params[0] must be a boxed int holding the gimmick kind compared with m_value_list[0].
		bool is_ok = kind == (int)_params[ 0 ];
		m_val.SetValue( is_ok );
		return is_ok;
	}

	// アイテム使用回数制限
	private bool UpdateUseGimmickLimit( PuzzleConfig.MissionType _type, params object[] _params )
	{
		int val = m_val.GetIntValue();	// 残り回数数
		if( val < 0 ) {
			return false;
		}

		int kind = m_res_mission.m_value_list[ 0 ].GetIntValue();				// ギミックの種類
		bool is_ok = kind == (int)_params[ 0 ];
		// Only the configured kind consumes a use. For example, with a limit of 2, two uses reach
		// 0 and a third reaches -1, which fails the mission.
		if( is_ok ) {
			int new_val = val - 1;			// 残り回数 == 減算した残り数
			m_val.SetValue( new_val );
		}
		
		return is_ok;
	}

	// ピース獲得
	private bool UpdateObtainPiece( PuzzleConfig.MissionType _type, params object[] _params )
	{
		int val = m_val.GetIntValue();	// 獲得数
		int need_num = m_res_mission.m_value_list[ 0 ].GetIntValue();	// 必要な獲得数

		// 獲得数上限
		if( val >= need_num ) {
			return false;
		}

		val = Mathf.Min( val + 1, need_num);
		m_val.SetValue( val );
		return true;
	}



}
