/*
 * Response model for a puzzle item purchase, holding the player's stone counts and item list as
 * converted from the reply body.
 */
using System.Collections;
using System.Collections.Generic;

public class BuyPuzzleItemReceived : WWWReceivedBaseModel
{
	protected APIStructures.UserStones user_stones;
	protected GameSaveData.ItemData[] m_user_puzzle_item_list;

	public BuyPuzzleItemReceived() : base()
	{}

	public APIStructures.UserStones UserStones
	{
		get{ return this.user_stones;}
	}

	public GameSaveData.ItemData[] UserPuzzleItemList
	{
		get{ return this.m_user_puzzle_item_list; }
	}

	override protected void ConvertToModel( IDictionary body )
	{
		this.user_stones			= NetworkUtility.ConvertToUserStones( body );
		// The item list is taken from the user_puzzle_item_list key first, then turned into
		// ItemData by NetworkUtility.
		IList itemList				= WWWReceivedBaseModel.GetList( body, "user_puzzle_item_list" );
		this.m_user_puzzle_item_list= NetworkUtility.ConvertToItemDataArray( itemList );
	}
}
