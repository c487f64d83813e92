/*
 * One sapphire product: ID, name, store product ID, set count and price are fixed at construction,
 * while IsBuyable starts true and stays publicly settable.
 */
using UnityEngine;

namespace APIStructures
{
	public class ProductInfoSapphire
	{
		/// <summary>
		/// _plice is stored as Price.
		/// </summary>
		public ProductInfoSapphire( int _id, string _name, string _product_id, int _set_num, int _plice )
		{
			ID			= _id;
			Name		= _name;
			ProductID	= _product_id;
			SetNum		= _set_num;
			Price		= _plice;
			IsBuyable	= true;
		}

		public int ID			{ get; private set; }
		public string Name		{ get; private set; }
		public string ProductID	{ get; private set; }
		public int SetNum		{ get; private set; }
		public int Price		{ get; private set; }
		public bool IsBuyable	{ get; set; }
	}
}
