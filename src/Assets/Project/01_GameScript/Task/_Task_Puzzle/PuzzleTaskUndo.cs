/*
 * Undoes a step behind a white fade. Begin fades out and disables all UI. Loop invokes the undo
 * callback on its first call, refreshes the reachable area and waits until its counter passes 3.
 * End fades back in slowly and restores the UI state once fully faded in. A null callback makes
 * every phase finish at once without fading.
 */
using UnityEngine;
using System;

public partial class PuzzleTask
{
	public class PuzzleTaskUndo : TaskBase
	{
		private enum ePhaseBegin
		{
			FIRST,
			FADING_OUT,
			EXECUTE,
			CANCEL,
		}

		private int m_wait_frame;

		private System.Action m_on_undo;

		private ePhaseBegin m_phase_bgn;

		public PuzzleTaskUndo(System.Action _on_undo)
		{
			m_on_undo = _on_undo;

			m_phase_bgn = ePhaseBegin.FIRST;
		}

		public override bool Begin()
		{
			if(m_on_undo == null)
			{
				return true;
			}

			if(m_phase_bgn == ePhaseBegin.FIRST)
			{
				m_phase_bgn = ePhaseBegin.FADING_OUT;

				FadeManager.FadeOut(
					UIUtility.ANM_TIME_NORMAL,
					Color.white,
					() =>
					{
						m_phase_bgn = ePhaseBegin.EXECUTE;
					}
				);

				UIStateController.PushState();
				UIStateController.SetUIState(UIStateController.UIType.All, UIStateController.UIState.Disable);
			}

			return m_phase_bgn == ePhaseBegin.EXECUTE;
		}

		public override bool Loop()
		{
			if(m_on_undo == null)
			{
				return true;
			}

			if(m_wait_frame <= 0)
			{
				m_on_undo.Invoke();

				PuzzleStageController puzzle_stage_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
				puzzle_stage_ctrl.HideReachableArea(true);
				puzzle_stage_ctrl.ShowReachableAreaGuide();
			}

			m_wait_frame++;
			// The undo runs while the counter is 0; calls at 0, 1, 2 and 3 raise it to 1 through
			// 4, so Loop returns true on its fourth call.
			return m_wait_frame > 3;
		}

		public override bool End()
		{
			if(m_on_undo == null)
			{
				return true;
			}

			// フェードイン
			if(FadeManager.IsFadedOut()) {
				FadeManager.FadeIn(
					UIUtility.ANM_TIME_VERY_SLOW,
					Color.white,
					null
				);
			}

			bool is_finished_end = FadeManager.IsFadedIn();

			if(is_finished_end) {
				UIStateController.PopState();
			}

			return is_finished_end;
		}// func
	}// class
}// class
