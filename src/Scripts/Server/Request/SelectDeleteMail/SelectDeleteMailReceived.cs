/*
 * Holds the user state returned after mails are selected and deleted. The mail details and the
 * user's stones are built by NetworkUtility from the whole body. The free coin count and current
 * hearts are read as integers, and the puzzle item and reward master lists are converted into
 * arrays.
 */
using System.Collections;

public class SelectDeleteMailReceived : WWWReceivedBaseModel
{
	/// <summary>
	/// Has no initializer, so MailDetailArray is null until ConvertToModel assigns it.
	/// </summary>
	private APIStructures.MailDetail[] m_mail_detail_array;
	private int m_coin_free = 0;
	private int m_now_heart = 0;
	private APIStructures.UserStones m_user_stones = default;
	private GameSaveData.ItemData[] m_user_puzzle_item_list = null;
	private RewardData[] m_reward_masters = null;

	public APIStructures.MailDetail[] MailDetailArray { get{ return this.m_mail_detail_array; } }
	public int CoinFree { get{ return this.m_coin_free; } }
	public int NowHeart { get{ return this.m_now_heart; } }
	public APIStructures.UserStones UserStones { get{ return this.m_user_stones; } }
	public GameSaveData.ItemData[] UserPuzzleItemList { get{ return this.m_user_puzzle_item_list; } }
	public RewardData[] RewardMasters { get{ return this.m_reward_masters; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_mail_detail_array = NetworkUtility.ConvertToMailDetailsArray( _body );
		this.m_user_stones = NetworkUtility.ConvertToUserStone( _body );
		// Key "coin" fills CoinFree; PlayPuzzleReceieved maps the same key to its free coin
		// balance.
		this.m_coin_free = GetInteger(_body, "coin");
		this.m_now_heart = GetInteger( _body, "now_heart" );

		IList puzzle_item_list_array = GetList(_body, "user_puzzle_item_list");
		this.m_user_puzzle_item_list = NetworkUtility.ConvertToItemDataArray( puzzle_item_list_array );

		IList rt = GetList( _body, "reward_masters" );
		this.m_reward_masters = NetworkUtility.ConvertToRewardDaraArray( rt );
	}// ConvertToModel()
}// class SelectDeleteMailReceived
