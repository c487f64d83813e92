/*
 * Runs the opening of a puzzle. Begin disables the puzzle UI, and on a fresh start it waits half a
 * second and then shows the opening plate. A restart or return skips straight to END. End restores
 * the pushed UI state and re-enables the puzzle UI.
 */
using UnityEngine;

public partial class PuzzleTask
{
    public class PuzzleTaskGameStart : TaskBase
    {
        /// <summary>
        /// Begin tests completion with &gt;=, so END must stay the last member.
        /// </summary>
        enum BeginPhase
        {
            BGN,
            WAIT,
            SHOW_COND,
            SHOWING_COND,
            END,
        }

        private bool m_is_restart;
        private bool m_is_return;
        private BeginPhase m_phase_bgn;
        private float m_sec_wai_bgn;

        public PuzzleTaskGameStart(bool _is_restart, bool _is_return)
        {
            m_is_restart = _is_restart;
            m_is_return = _is_return;
        }

        public override bool Begin()
        {
            // BGN is the field's default value, so this block runs only on the first call.
            if(m_phase_bgn == BeginPhase.BGN)
            {
                UIStateController.PushState();
                UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Disable);

                if(m_is_restart || m_is_return)
                {
                    m_phase_bgn = BeginPhase.END;
                }
                else
                {
                    m_phase_bgn = BeginPhase.WAIT;
                }
            }

            if(m_phase_bgn == BeginPhase.WAIT)
            {
                m_sec_wai_bgn += Time.deltaTime;

                if(m_sec_wai_bgn >= 0.5f)
                {
                    m_phase_bgn = BeginPhase.SHOW_COND;
                }
            }
            else if(m_phase_bgn == BeginPhase.SHOW_COND)
            {
                // Moving to SHOWING_COND before opening the plate keeps later calls from opening
                // it again; only the plate's close callback sets END.
                m_phase_bgn = BeginPhase.SHOWING_COND;

                PuzzleManager.GetInstance().PuzzleUI.OpenOpeningPlate(
                    () =>
                    {
                        m_phase_bgn = BeginPhase.END;
                    }
                );
            }

            return m_phase_bgn >= BeginPhase.END;
        }

        public override bool Loop()
        {
            return true;
        }

        public override bool End()
        {
            UIStateController.PopState();
            UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Enable);

            return true;
        }// func
    }// class
}// class
