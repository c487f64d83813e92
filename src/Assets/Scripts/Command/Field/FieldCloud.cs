/*
 * Runs the two cloud animators that cover a world. Open sets their State parameter to 1 and starts
 * a countdown of m_OpenSec. Update calls the stored callback once that countdown reaches zero.
 * Close sets State back to 0.
 */
using UnityEngine;

/// <summary>
/// ワールドを隠す雲.
/// </summary>
public class FieldCloud : MonoBehaviour {
	private static readonly int ANIM_ID_STATE = Animator.StringToHash("State");

	// アニメーター
	[SerializeField] private Animator	m_AnimatorLeft;
	[SerializeField] private Animator	m_AnimatorRight;

	// 開く演出の時間.
	[SerializeField] private float		m_OpenSec = 2.5f;


	private System.Action	m_on_end_open;			// 開くアニメーションが終了した時のコールバック.
	private float			m_open_anm_remain_sec;	// 開くアニメーションの残り秒数.


	private void Awake() {
		m_on_end_open			= null;
		m_open_anm_remain_sec	= 0f;
	}


	// 開く.
	public void Open(System.Action _on_end) {
		m_on_end_open			= _on_end;
		m_open_anm_remain_sec	= m_OpenSec;

		m_AnimatorLeft.SetInteger(ANIM_ID_STATE, 1);
		m_AnimatorRight.SetInteger(ANIM_ID_STATE, 1);
	}


	// 閉じる
	public void Close() {
		m_AnimatorLeft.SetInteger(ANIM_ID_STATE, 0);
		m_AnimatorRight.SetInteger(ANIM_ID_STATE, 0);
	}


	private void Update() {

		// The callback fires only on the frame the countdown crosses zero, because after that the
		// remaining time is no longer positive. If m_OpenSec is 0 or less, it never fires.
		if (m_open_anm_remain_sec > 0f) {
			m_open_anm_remain_sec -= TimeManager.DeltaTime;

			if (m_open_anm_remain_sec <= 0f) {
				
				if (m_on_end_open != null) {
					m_on_end_open();
				}
			}
		}
	}
}
