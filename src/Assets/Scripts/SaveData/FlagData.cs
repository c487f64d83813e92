/*
 * Value-type pair of an integer ID and a boolean, stored as BasicData's flag_data list.
 */
namespace GameSaveData
{
	/// <summary>
	/// ビット管理を簡易化するデータ
	/// </summary>
	public struct FlagData
	{
		private int m_id;
		private bool m_flag;

		public int ID
		{
			get{ return m_id;}
			set{ m_id = value;}
		}
		
		public bool Flag
		{
			get{ return m_flag;}
			set{ m_flag = value;}
		}
	}
}
