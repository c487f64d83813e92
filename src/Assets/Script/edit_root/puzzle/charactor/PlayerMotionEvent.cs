/*
 * Turns animation motion callbacks on this object into calls on the parent CharaController or into
 * spawned effects. Each handler gets the controller through CharaCtrl and does nothing when there
 * is none. An effect is loaded by name and instantiated at the character's local position. The
 * bottom variants then move it to the "skeleton" child. An optional callback can adjust the new
 * object, and the resource is unloaded at the end of each load callback.
 */
using UnityEngine;

public class PlayerMotionEvent : MonoBehaviour {

	// キャラクター情報
	private CharaController	m_chara_ctrl;

	// バースト済みかどうか
	private bool m_was_burst;

	private CharaController CharaCtrl {
		// The parent lookup runs on first access and is cached. While no controller is found, the
		// lookup repeats on every access.
		get { return m_chara_ctrl == null ? m_chara_ctrl = GetComponentInParent<CharaController>() : m_chara_ctrl; }
	}

	// ジャンプ状態になった
	private void OnJump() {
		var char_ctrl = CharaCtrl;
		if( char_ctrl == null ) {
			return;
		}

		char_ctrl.OnJumpPosition();
	}

	// 歩いた
	private void OnWalk( int x_scale ) {
		// 足もとにアイコンを表示
		__ShowEffectBottom( "eo1010", ( GameObject x ) => {
			// The x_scale passed with the walk event becomes the x factor of the effect's
			// ScaleFact, while y and z stay 1.
			PuzzleEffectScaler effect_scaler = x.GetComponent<PuzzleEffectScaler>();
			if( effect_scaler != null ) {
				effect_scaler.ScaleFact = new Vector3( x_scale, 1.0f, 1.0f );
			}
		} );
	}

	// 死んだ
	private void OnBurst() {
		var char_ctrl = CharaCtrl;
		// m_was_burst makes a burst play at most once per component instance, so repeated OnBurst
		// events are ignored.
		if( char_ctrl == null || m_was_burst == true ) {
			return;
		}
		m_was_burst = true;

		// エフェクト名を解析
		string str_eff_name = string.Empty;
		// Death types other than these two keep the initial str_eff_name.
		switch( char_ctrl.DeathType ) {
		case PuzzleManager.DeathType.DeathBegin:
			str_eff_name = "eo1030"; 
			break;

		case PuzzleManager.DeathType.DeathPoison:
			str_eff_name = "eo1040"; 
			break;
		}
		// 足もとにアイコンを表示
		ShowEffectBottom( str_eff_name );
	}

	// エフェクトを表示
	private void ShowEffect( string _eff_name )
	{
		__CreateEffect( _eff_name );
	}

	// 足もとにエフェクトを表示
	private void ShowEffectBottom( string _eff_name )
	{
		__ShowEffectBottom( _eff_name, null );
	}

	// 足もとにエフェクトを表示
	private void __ShowEffectBottom( string _eff_name, System.Action<GameObject> _on_create )
	{
		// Without a child named "skeleton", no effect is created and _on_create is never called.
		Transform trans_bottom = transform.FindChild( "skeleton" );
		if( trans_bottom != null ) {
			__CreateEffect( _eff_name,	( GameObject x ) => 
			{
				// 足の位置を取得
				Transform x_trans = x.transform;
				x_trans.position = trans_bottom.position;
				// The world position is taken from the skeleton first, and the PLAYER_POS_Z offset
				// is then added in local space on top of it.
				x_trans.localPosition += new Vector3( 0, 0, PuzzleConfig.PLAYER_POS_Z );

				// 生成イベント
				if( _on_create != null ) {
					_on_create( x );
				}
			} );
		}
	}

	private void __CreateEffect( string _eff_name, System.Action<GameObject> _on_create = null )
	{
		// キャラステータス
		var char_ctrl = CharaCtrl;
		if( char_ctrl == null ) {
			return;
		}

		// The load callback does the placement. Unload runs after it whether or not the load
		// returned an object.
		GameResourceManager.Load( eResType.Effect, _eff_name, eResGroup.None,(Object x) => {
			if( x != null ) {
				GameObject obj = Instantiate( x ) as GameObject;
				if( obj != null ) {
					Transform x_trans = obj.transform;
					// キャラの位置に生成
					Transform y_trans = char_ctrl.transform;
					x_trans.Reset( y_trans.parent );
					x_trans.localPosition = y_trans.localPosition;
					x_trans.rotation = Quaternion.identity;

					// エフェクト生成を処理したい時
					if( _on_create != null ) {
						_on_create( obj );
					}
				}
			}
			// リソース破棄
			GameResourceManager.Unload( eResType.Effect, _eff_name );
		} );
	}

	// モーションイベント呼び出し
	private void CallBackMotionEvent()
	{
		var char_ctrl = CharaCtrl;
		if( char_ctrl == null ) {
			return;
		}

		// モーションイベント呼び出し
		var check_event = char_ctrl.OnCallMotEvent;
		if( check_event != null ) {
			check_event();
		}
	}
}
