/*
 * Task that plays the opening of a world in three steps: focus on the world, open its cloud, then
 * show the world-open plate. When Loop finds a PRE_ phase it switches to the matching in-progress
 * phase before starting the step, so each step starts only once. Each step's completion callback
 * sets the next PRE_ phase, and closing the plate sets END.
 */
using UnityEngine;
using System;

namespace FieldTask {
/// <summary>
/// ワールドを開演出を再生するタスク.
/// </summary>
public class FieldTaskOpenWorld : TaskBase {
	private enum ePhase {
		PRE_FOCUS_WORLD,
		FOCUSING_WORLD,
		PRE_OPEN_CLOUD,
		OPENING_CLOUD,
		PRE_SHOW_ICON,
		SHOWING_ICON,
		END,
	}

	private ePhase m_phase;
	private int m_world_no;
	private WorldOpenPlate m_plate;
	private Action m_on_end;

	public FieldTaskOpenWorld(int _world_no, WorldOpenPlate _plate, Action _on_end) {
		m_phase = ePhase.PRE_FOCUS_WORLD;
		m_world_no	= _world_no;
		m_plate     = _plate;
		m_on_end	= _on_end;
	}

	public override bool Begin() {
		UIStateController.PushAndDisable();

		return true;
	}

	public override bool Loop() {
		if (m_phase == ePhase.PRE_FOCUS_WORLD) {
			m_phase = ePhase.FOCUSING_WORLD;
			this.FocusWorld(m_world_no);

		} else
		if (m_phase == ePhase.PRE_OPEN_CLOUD) {
			m_phase = ePhase.OPENING_CLOUD;
			this.OpenCloud(m_world_no);
			
		} else
		if (m_phase == ePhase.PRE_SHOW_ICON) {
			m_phase = ePhase.SHOWING_ICON;
			this.ShowIcon(m_world_no);
		}

		return m_phase == ePhase.END;
	}

	public override bool End() {
		// After UI state is restored, OpenWorldNo is cleared. This keeps FieldTaskOpenBarrier.End,
		// which opens a world only while that value is above 0, from playing this world again.
		UIStateController.PopState();

		// 1 Time Ignition.
		PlayData.StageStatus.OpenWorldNo = 0;

		if (m_on_end != null) {
			m_on_end();
		}

		return true;
	}

	// フィールドをフォーカス.
	private void FocusWorld(int _world_no) {
		FieldManager.GetInstance().FocusWorld(_world_no, 2f * UIUtility.ANM_TIME_VERY_SLOW, ()=>{
			m_phase = ePhase.PRE_OPEN_CLOUD;
		});
	}

	// 雲を開く.
	private void OpenCloud(int _world_no) {
		FieldManager.GetInstance().OpenCloud(_world_no, ()=>{
			m_phase = ePhase.PRE_SHOW_ICON;
		});
	}

	// アイコンとコメントを表示する.
	private void ShowIcon(int _world_no) {
		// A new state is pushed with all UI enabled, so the plate can be used while the task's
		// disabled state stays beneath it. OnClosed pops that state again.
		UIStateController.PushState();
		UIStateController.SetUIState(UIStateController.UIType.All, UIStateController.UIState.Enable);

		m_plate.OnClosed = ()=>{
			m_phase = ePhase.END;

			UIStateController.PopState();
			m_plate.gameObject.SetActive(false);
		};
		m_plate.gameObject.SetActive(true);
		m_plate.Open(_world_no);
	}
}

}	// FieldTask.
