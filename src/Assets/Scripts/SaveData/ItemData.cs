/*
 * One owned item as an item ID and a count, kept in InventoryData's list.
 */
namespace GameSaveData
{
	/// <summary>
	/// インベントリに所持しているアイテム　のみの　実データ(最終的にサーバにまで保存されるやつ)
	/// </summary>
	public class ItemData
	{
		private int m_item_id;

		private int m_num;

		public int ItemID{
			get{return m_item_id;}
			set{m_item_id = value;}
		}

		public int Num{
			get{return m_num;}
			set{m_num = value;}
		}

	}
}
