/*
 * Task that shows the login bonus window for a given login count and waits until it is closed.
 * Begin checks whether an event login-bonus term is open at the server time. Depending on that, it
 * collects reward IDs in table order from either the event table or the normal table.
 */
namespace FieldTask {

/// <summary>
/// ログインボーナスの取得報酬を表示するタスク.
/// </summary>
public class FieldTaskShowLoginBonus : TaskBase {

	private int m_login_count;
	private bool m_is_closed;

	public FieldTaskShowLoginBonus(int _login_count) {
		m_login_count	= _login_count;
		m_is_closed		= false;
	}

	public override bool Begin() {
		// 取得報酬テーブル.
		var time_mgr = AbstractManager<TimeManager>.GetInstance();
		var date		= Eclair.UnixTime.UnixTimeToDateTime(time_mgr.ServerTime, false);
		bool is_event	= EventLoginBonusTermMasters.IsOpening(GameDataManager.EventLoginBonusTermMaster.Table, date);
		int[] reward_ids	= null;
		if (is_event) {
			// イベント報酬.
			var table = GameDataManager.EventLoginBonusMaster.Table;
			int max = Utility.GetArrayLength(table);
			reward_ids = new int[max];
			for (int i = 0; i < max; i++) {
				reward_ids[i] = table[i].RewardMastersId;
			}
		} else {
			// 通常報酬.
			var table = GameDataManager.LoginBonusMaster.Table;
			int max = Utility.GetArrayLength(table);
			reward_ids = new int[max];
			for (int i = 0; i < max; i++) {
				reward_ids[i] = table[i].RewardMastersId;
			}
		}

		// 表示.
		MenuUtil.ShowLoginBonusWindow(reward_ids, is_event, m_login_count, ()=>{
			m_is_closed = true;
		});
		
		return true;
	}

	public override bool Loop() {

		// 閉じるまで待つ.
		return m_is_closed;
	}

	public override bool End() {
		return true;
	}
}
}	// FieldTask.
