/*
 * Request to buy a puzzle item; its relative API path doubles as the request URL, and the reply is
 * parsed into the BuyPuzzleItemReceived given to the base.
 */
using UnityEngine;

public class BuyPuzzleItemPost : WWWPostBaseModel, IWWWOperator
{
	public BuyPuzzleItemPost() : base( new BuyPuzzleItemReceived() )
	{
	}
	
	public override string ApiName
	{
		get
		{
			return "item/buy_puzzle_item.php";
		}
	}
	
	public string RequestURL
	{
		get{ return this.ApiName;}
	}
	
	//--------------------------------------------------------------------------
	//APIリクエストパラメータ
	//--------------------------------------------------------------------------
	
	public void SetPuzzleItemMastersID( int _puzzle_item_masters_id )
	{
		// Sends the chosen item's master ID under puzzle_item_masters_id.
		this.AddParam( "puzzle_item_masters_id", _puzzle_item_masters_id );
	}
}
