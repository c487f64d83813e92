/*
 * Wraps the owned-item list; the constructor starts it empty, but the setter can replace it.
 */
using System.Collections.Generic;

namespace GameSaveData
{
	/// <summary>
	/// アイテムインベントリのデータ
	/// </summary>
	public class InventoryData {

		private List<ItemData> m_item_list = null;

		public InventoryData(){
			m_item_list = new List<ItemData> ();
        }

        public List<ItemData> ItemList{
			get{return m_item_list;}
			set{m_item_list = value;}
        }
    }
}
