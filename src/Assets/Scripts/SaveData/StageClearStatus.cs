/*
 * Records one stage's result: its ID, move count, clear seconds, StageState and a byte of
 * cleared-mission bits. IsCleared and IsPerfect come from the state, and the mission helpers read
 * the bit field.
 */
namespace GameSaveData
{
	/// <summary>
	/// ステージのクリア状態
	/// </summary>
	public class StageClearStatus
	{
		//ステージのID
		private int m_stge_masters_id;

		//クリアした時の手数
		private int m_moves;

		//クリアした時のクリアタイム
		private int m_clear_sec;

		//ステージのステータス
		private StageState m_state;

		//クリアしたミッションのビット情報
		private byte m_clear_mission_bit;

		public StageClearStatus(){}
		public StageClearStatus(int _stge_masters_id, int _moves, int _clear_sec, StageState _state, byte _clear_mission_bit)
		{
			m_stge_masters_id   = _stge_masters_id;
			m_moves             = _moves;
			m_clear_sec         = _clear_sec;
			m_state             = _state;
			m_clear_mission_bit = _clear_mission_bit;
		}

		public int StageID
		{
			get{return m_stge_masters_id;}
			set{m_stge_masters_id = value;}
		}

		public StageState State
		{
			get{return m_state;}
			set{m_state = value;}
		}

		public int Moves
		{
			get{return m_moves;}
			set{m_moves = value;}
		}

		public int ClearSec
		{
			get{return m_clear_sec;}
			set{m_clear_sec = value;}
		}
		
		public byte ClearMissionBit
		{
			get{ return m_clear_mission_bit;}
			set{ m_clear_mission_bit = value;}
		}

		/// <summary>
		/// ステージがクリアしたかどうか
		/// </summary>
		public bool IsCleared
		{
			// Every state other than UNCLEARED counts as cleared, so a perfect clear is also
			// cleared.
			get { return !(m_state == StageState.UNCLEARED); }
		}

		/// <summary>
		/// ステージが完全クリアしたかどうか
		/// </summary>
		public bool IsPerfect
		{
			get { return State == StageState.CLEARED_PERFECT; }
		}

		/// <summary>
		/// クリアしたミッションIDの個数を取得する
		/// </summary>
		public int GetClearMissionNum()
		{
			// Counts only bits 0 to 2: 0b101 gives 1+0+1 = 2, and a higher bit such as 0b1000 adds
			// nothing.
			return ((m_clear_mission_bit & (1 << 2)) >> 2)
			     + ((m_clear_mission_bit & (1 << 1)) >> 1)
			     + ((m_clear_mission_bit & (1 << 0)) >> 0);
		}

		public bool IsClearMission(int _idx)
		{
			// Tests bit _idx: with bits 0b101, index 2 is true and index 1 is false.
			return (((int)m_clear_mission_bit) & (1 << _idx)) > 0;
		}
	}
}
