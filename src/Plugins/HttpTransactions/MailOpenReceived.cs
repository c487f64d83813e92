/*
 * Response model for opening mails. It holds the opened mails' details and the player's updated
 * state: free coins, hearts, crowns, avatars, stones, puzzle items and the reward masters
 * involved. ConvertToModel fills every field from one reply body, using NetworkUtility for
 * structured values and the base getters for plain integers.
 */
using System.Collections;
using System.Collections.Generic;

public class MailOpenReceived : WWWReceivedBaseModel
{
	private APIStructures.MailDetail[] m_mail_detail_array;
	private int m_coin_free;
	private int m_now_heart;
	private int m_crown;
	private int[] m_user_avatar_list;
	private APIStructures.UserStones m_user_stones;
	private GameSaveData.ItemData[] m_user_puzzle_item_list;
	private RewardData[] m_reward_masters;

	public MailOpenReceived() : base()
	{}
	
	public APIStructures.MailDetail[] MailDetailArray
	{
		get{ return this.m_mail_detail_array;}
	}

	public int CoinFree
	{
		get{ return this.m_coin_free; }
	}

	public int NowHeart
	{
		get{ return this.m_now_heart; }
	}

	public int Crown
	{
		get{ return this.m_crown; }
	}

	public int[] UserAvatarList
	{
		get{ return this.m_user_avatar_list; }
	}

	public APIStructures.UserStones UserStones
	{
		get{ return this.m_user_stones; }
	}

	public GameSaveData.ItemData[] UserPuzzleItemList
	{
		get{ return this.m_user_puzzle_item_list; }
	}

	public RewardData[] RewardMasters
	{
		get{ return this.m_reward_masters; }
	}

	override protected void ConvertToModel( IDictionary body )
	{
		this.m_mail_detail_array	= NetworkUtility.ConvertToMailDetailsArray( body );
		this.m_user_stones			= NetworkUtility.ConvertToUserStone( body );
		// The body's coin key feeds CoinFree.
		this.m_coin_free			= WWWReceivedBaseModel.GetInteger( body, "coin" );
		this.m_now_heart			= WWWReceivedBaseModel.GetInteger( body, "now_heart" );
		this.m_crown				= WWWReceivedBaseModel.GetInteger( body, "crown" );
		// Avatar numbers arrive as one CSV string under avatar_no_csv and come back as an int
		// array.
		this.m_user_avatar_list		= NetworkUtility.ConvertToAvatarNoArray( body, "avatar_no_csv" );

		// Both lists are pulled out of the body by key before conversion, unlike the details and
		// stones, which are converted from the whole body.
		IList itemmst				= WWWReceivedBaseModel.GetList( body, "user_puzzle_item_list" );
		this.m_user_puzzle_item_list= NetworkUtility.ConvertToItemDataArray( itemmst );

		IList mst					= WWWReceivedBaseModel.GetList( body, "reward_masters" );
		this.m_reward_masters		= NetworkUtility.ConvertToRewardDaraArray( mst );
	}
}
