/*
 * Plays a sound effect by id through the SoundManager instance whenever PlaySE is invoked, unless
 * IsMute is set.
 */
using UnityEngine;

public class SoundMotionEvent : MonoBehaviour {

	// 効果音を鳴らさないか
	private bool m_is_mute;

	public bool IsMute {
		get { return m_is_mute; }
		set { m_is_mute = value; }
	}

	// モーションから効果音を鳴らす
	private void PlaySE( int _se_id ) {
		if( m_is_mute ) {
			return;
		}
		AbstractManager<SoundManager>.GetInstance().PlaySE( _se_id );
	}
}
