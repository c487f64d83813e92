/*
 * Builds the stone product list. ConvertToModel reads the "products" list and fills a
 * ProductInfoSapphire array of the same length, one product per dictionary entry. ToString renders
 * that array as text.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Stoneリストデータ取得結果
/// </summary>
public class GetStoneListReceived : WWWReceivedBaseModel
{
	private APIStructures.ProductInfoSapphire[] productArray;

	//productArrayのgetter
	public APIStructures.ProductInfoSapphire[] ProductArray
	{
		get { return productArray; }
	}

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		IList products = GetList( _body, "products" );
		// With no "products" list the method returns early and leaves productArray as it was,
		// which is null on a fresh instance.
		if( products == null )
		{
			return;
		}

		//商品数を設定
		int productNum = products.Count;
		productArray = new APIStructures.ProductInfoSapphire[productNum];

		for( int i = 0; i < productNum; i++ )
		{
			IDictionary product = products[i] as IDictionary;
			if( product == null )
			{
				// Entries that are not dictionaries are skipped; their slot keeps its default
				// value, so index i still lines up with products[i].
				continue;
			}

			int id = GetInteger( product, "id" );
			string name = GetString( product, "name" );
			string productID = GetString( product, "product_id" );
			int setNum = GetInteger( product, "set_num" );
			int price = GetInteger( product, "price" );

			//商品情報を作成
			APIStructures.ProductInfoSapphire info = new APIStructures.ProductInfoSapphire( id, name, productID, setNum, price );

			//商品情報を配列に代入
			productArray[i] = info;
		}
	}

	public override string ToString()
	{
		string ret = string.Empty;
		ret = "StoneList\n";

		if( productArray != null )
		{
			foreach( var product in productArray )
			{
				ret += string.Format( "商品名:{0}  {1}円\nID:{2}\n", product.Name, product.Price, product.ProductID );
			}
		}
		return ret;
	}
}
