/*
 * Task that lets a delegate supplied by the caller move the player character on its own. Begin
 * disables UI and passes the delegate the ID plus two callbacks. The hidden callback focuses the
 * field button with that same ID and then calls the caller's callback. The end callback sets the
 * flag that Loop waits on, and End restores UI state and reports completion.
 */
using System;

namespace FieldTask{

/// <summary>
/// プレイヤーが勝手に移動する.
/// </summary>
public class FieldTaskMoveChara : TaskBase {
	// 勝手に移動するメソッドの原型.
	public delegate void MoveCharaDelegate(int _world_masters_id, Action _on_hided, Action _on_end);


	private int m_world_masters_id;

	private bool m_is_move_end;

	private Action m_on_hided;
	private Action m_on_end;	// 終了コールバック.

	private MoveCharaDelegate m_move_chr_dlg;


	public FieldTaskMoveChara(int _world_masters_id, Action _on_hided, Action _on_end, MoveCharaDelegate _move_chr_dlg) {
		m_world_masters_id = _world_masters_id;
		m_is_move_end  = false;
		m_on_hided = _on_hided;
		m_on_end   = _on_end;
		m_move_chr_dlg = _move_chr_dlg;
	}


	public override bool Begin() {

		UIStateController.PushAndDisable();

		// With no delegate the task finishes at once, and the UI state pushed above is still
		// popped in End.
		if (m_move_chr_dlg == null) {
			m_is_move_end = true;
			return true;
		}

		// しばし待機.
		m_move_chr_dlg(m_world_masters_id, ()=>{
			FieldManager.GetInstance().FocusButton(m_world_masters_id, UIUtility.ANM_TIME_SLOW, null);

			if (m_on_hided != null) {
				m_on_hided();
			}
		}, ()=>{
			m_is_move_end = true;
		});

		return true;
	}

	public override bool Loop() {
		return m_is_move_end;
	}

	public override bool End() {
		UIStateController.PopState();

		if (m_on_end != null) {
			m_on_end();
		}
		return true;
	}
}

}	// FieldTask.
