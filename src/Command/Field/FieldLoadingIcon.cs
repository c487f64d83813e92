/*
 * Slides a loading icon in and out in step with FieldManager's world-loading events. The begin
 * event activates the root, tweens it to InPosition and records when that tween finishes. The end
 * event waits in a coroutine until the show tween is done, then tweens the root back to the origin
 * and deactivates it.
 */
using UnityEngine;

/// <summary>
/// ローディングしてることを知らせるアイコン.
/// </summary>
public class FieldLoadingIcon : MonoBehaviour{
	[SerializeField] private GameObject m_ObjRoot;				// この上に乗ってるパーツをすべて出し入れする.
	[SerializeField] private UIPanel	m_Panel;
	[SerializeField] private Vector3	InPosition = Vector3.zero;		// ローディングアイコンが出現した時のオブジェクト座標.

	private bool m_is_finished_show_anm;	// 表示アニメーションが終わったかどうか.

	/*===========================================================================*/

	private void Start() {
		var mgr = FieldManager.GetInstance();
		mgr.LoadWorldBeginEvent += this.ShowLoadingIcon;
		mgr.LoadWorldEndEvent	+= this.HideLoadingIcon;

		// The origin is the hidden position that HideLoadingIcon tweens back to.
		m_ObjRoot.transform.localPosition	= Vector3.zero;		// 表示状態を退避.
		m_ObjRoot.gameObject.SetActive(false);					// ロードするまで非表示.
	}

	// ローディングアイコン表示.
	private void ShowLoadingIcon(int _world_no) {
		m_ObjRoot.gameObject.SetActive(true);
		m_is_finished_show_anm = false;

		var tp			= TweenPosition.Begin(m_ObjRoot, UIUtility.ANM_TIME_VERY_FAST, InPosition);
		tp.SetOnFinished(()=>{
			m_is_finished_show_anm = true;
		});
	}

	// ローディングアイコン非表示.
	private void HideLoadingIcon(int _world_no) {
		// 表示アニメが終わってない場合は終わってから隠れるようにするコマンド.
		this.StartCoroutine(Utility.Enumerator.CondAction(
			()=>{ return m_is_finished_show_anm; }, ()=>{
				// Clearing the flag here makes any later hide wait for the next show tween to
				// finish.
				m_is_finished_show_anm = false;

				var tp = TweenPosition.Begin(m_ObjRoot, UIUtility.ANM_TIME_VERY_FAST, Vector3.zero);
				tp.SetOnFinished(()=>{
					m_ObjRoot.gameObject.SetActive(false);
				});
			}
		));
	}
}
