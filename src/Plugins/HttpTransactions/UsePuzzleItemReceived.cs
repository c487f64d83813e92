/*
 * Response model holding only the player's updated puzzle item list, read from the
 * user_puzzle_item_list key and turned into ItemData by NetworkUtility.
 */
using System.Collections;
using System.Collections.Generic;

public class UsePuzzleItemReceived : WWWReceivedBaseModel
{
	protected GameSaveData.ItemData[] m_user_puzzle_item_list;

	public UsePuzzleItemReceived() : base()
	{}

	public GameSaveData.ItemData[] UserPuzzleItemList
	{
		get{ return this.m_user_puzzle_item_list; }
	}

	override protected void ConvertToModel( IDictionary body )
	{
		IList itemList				= WWWReceivedBaseModel.GetList( body, "user_puzzle_item_list" );
		this.m_user_puzzle_item_list= NetworkUtility.ConvertToItemDataArray( itemList );
	}
}
