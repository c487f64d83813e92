/*
 * Holds two tasks: one shows an unseen event ranking result, the other opens a barrier and the
 * stage after it. The ranking task hides the status bar and settings menu and marks the first
 * unread log as read before showing it on the plate. Its End restores the menus, saves, and opens
 * the ranking window for that log's type. The barrier task unlocks the barrier and the next stage,
 * waits for a dialog, then opens any pending world and moves the character. Both step through
 * their phases in Begin, and Loop returns true at once.
 */
using UnityEngine;

namespace FieldTask{
public class FieldTaskShowRankingResult : TaskBase {
	private enum ePhase {
		PRE_SHOW_RESULT,
		SHOWING_RESULT,
		END,
	}

	private APIStructures.EventRankingLog[] m_log_list;
	private RankingResultPlate m_plate;

	private ePhase m_phase;
	private bool m_is_showed_ranking;
	
	private APIStructures.EventRankingLog m_ranking_log;

	public FieldTaskShowRankingResult(APIStructures.EventRankingLog[] _log_list, RankingResultPlate _plate) {
		m_log_list = _log_list;
		m_plate    = _plate;

		m_phase = ePhase.PRE_SHOW_RESULT;
	}

	public override bool Begin() {
		if (m_phase == ePhase.PRE_SHOW_RESULT) {
			m_phase = ePhase.SHOWING_RESULT;

			// フィールドを一時的に隠す.
			var status_bar = AbstractManager<MenuStatusBar>.GetInstance();
			status_bar.Close();
			
			var setting_manu = AbstractManager<MenuSetting>.GetInstance();
			setting_manu.Hide();

			var length = Utility.GetArrayLength(m_log_list);
			for(int i = 0; i < length; i++) {
				// Example: with logs [A read, B unread], A sets END and the loop continues. B is
				// marked read, the phase returns to SHOWING_RESULT, the plate opens and the loop
				// stops. Begin then returns false until the plate's close callback sets END. If
				// every log has been read, the phase ends at END and Begin returns true at once.
				m_ranking_log = m_log_list[i];

				// 見たことあるイベントは何もしない.
				if(PlayData.StageStatus.IsReadEventRankingResult(m_ranking_log.EventMastersID)) {
					m_phase = ePhase.END;

					continue;
				}

				// 見たことないイベントの結果を見たってフラグを立てる.
				PlayData.StageStatus.AddReadEventRankingResult(m_ranking_log.EventMastersID);

				// ランキング結果プレートを使用してお知らせする.
				m_phase = ePhase.SHOWING_RESULT;
				m_plate.Setup(m_ranking_log.EventMastersID, m_ranking_log.OrderNo);
				m_plate.Open(() => {
					m_phase = ePhase.END;
				});

				// Only a shown result makes End save and open the ranking window, and
				// m_ranking_log then holds the log that was shown.
				m_is_showed_ranking = true;
				
				// 1件表示したら終了.
				break;
			}
		}

		return m_phase > ePhase.SHOWING_RESULT;
	}

	public override bool Loop() {
		return true;
	}

	public override bool End() {
		// 隠したフィールドを復活させる.
		var status_bar = AbstractManager<MenuStatusBar>.GetInstance();
		status_bar.Open();
			
		var setting_manu = AbstractManager<MenuSetting>.GetInstance();
		setting_manu.Revive();

		// フィールドが表示されたら終了.
		if(m_is_showed_ranking) {
			SaveData.Save(true);

			// 最終結果を表示する.
			MenuUtil.ShowEventRankingWindow(m_ranking_log.LogType);
		}

		return true;
	}
}

/// <summary>
/// 柵が開くのを見せるタスク.
/// </summary>
public class FieldTaskOpenBarrier : TaskBase {
	private enum ePhase {
		PRE_OPEN_BRR,
		OPENING_BRR,
		END,
	}

	private ePhase m_phase;
	private int m_brr_phase;

	public FieldTaskOpenBarrier(int _phase) {
		m_phase = ePhase.PRE_OPEN_BRR;
		m_brr_phase = _phase;
	}


	public override bool Begin() {
		switch(m_phase) {
		case ePhase.PRE_OPEN_BRR:
			m_phase = ePhase.OPENING_BRR;

			var mgr			= FieldManager.GetInstance();

			// 柵を開く.
			var barrier = mgr.GetButton(m_brr_phase) as BarrierButton;
			if(barrier != null) {
				barrier.Unlock();
			}

			// ステージを開く.
			var stage = mgr.GetButton(m_brr_phase + 1) as StageButton;
			if(stage != null) {
				stage.Unlock();
			}

			// ステージを解放したので開封するか.
			MenuUtil.ShowTextDialog("gate_open", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes, () => {
				m_phase = ePhase.END;
			});
			break;
		}

		return m_phase == ePhase.END;
	}

	public override bool Loop() {
		return true;
	}

	public override bool End() {
		if(PlayData.StageStatus.OpenWorldNo > 0) {
			// When a world is pending, the character moves only after the world opens and the
			// barrier button has been focused.
			FieldManager.GetInstance().OpenWorld(PlayData.StageStatus.OpenWorldNo, () => {
				FieldManager.GetInstance().FocusButton(m_brr_phase, UIUtility.ANM_TIME_SLOW, MoveChara);
			});
		}else{
			MoveChara();
		}

		return true;
	}

	// 勝手に移動する.
	private void MoveChara() {
		var id = m_brr_phase + 1;
		var mgr			= FieldManager.GetInstance();
		mgr.AddMoveCharaTask(id, null, null);
	}
}

}	// FieldTask.
