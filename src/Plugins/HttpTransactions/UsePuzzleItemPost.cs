/*
 * Request that uses one puzzle item, named by its master ID; the reply is parsed into a
 * UsePuzzleItemReceived.
 */
using UnityEngine;

public class UsePuzzleItemPost : WWWPostBaseModel, IWWWOperator
{
	public UsePuzzleItemPost() : base( new UsePuzzleItemReceived() )
	{
	}
	
	public override string ApiName
	{
		get
		{
			return "item/use_puzzle_item.php";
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
		// Same key as the buy request, puzzle_item_masters_id.
		this.AddParam( "puzzle_item_masters_id", _puzzle_item_masters_id );
	}
}
