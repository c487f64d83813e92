/*
 * Shows the avatar window once, then moves the title flow on to registration. Begin opens the
 * window with immediate priority and returns true only after its close callback sets END. Loop
 * finishes at once, and End always queues REGISTER, whatever was chosen.
 */
using UnityEngine;

namespace TitleTask
{
    public class TitleTask_SelectAvatar : TaskBase
    {
        private enum ePhase
        {
            PRE_SELECT,//選択ウィンドウ表示する
            SELECTING,// 決定を待つ
            END,
        }

        ePhase m_phase;

        public TitleTask_SelectAvatar()
        {
            m_phase = ePhase.PRE_SELECT;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override bool Begin()
        {
            // The PRE_SELECT check keeps later Begin calls from opening a second window while
            // SELECTING.
            if (m_phase == ePhase.PRE_SELECT)
            {
                m_phase = ePhase.SELECTING;
                MenuUtil.CommonWindowSetting menu_setting = new MenuUtil.CommonWindowSetting();
                menu_setting.win_type = CommonWindow.eWinType.Yes;
                menu_setting.priority = MenuManager.ePriority.IMMEDIATE;
                menu_setting.cont_id = "win_cnt_Avatar";
                menu_setting.on_closed = delegate ()
                {
                    // 次へ。
                    m_phase = ePhase.END;
                };
                MenuUtil.ShowMenu(menu_setting);
            }
            return (m_phase > ePhase.SELECTING);
        }

        /// <summary>
        /// ループ
        /// </summary>
        public override bool Loop()
        {
            return true;
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override bool End()
        {
            TitleManager.eEvent out_put_event = TitleManager.eEvent.REGISTER;
            TitleManager.GetInstance().AddEvent(out_put_event);
            return true;
        }
    }
}
