/*
 * Holds the friend-list reply. ConvertToModel reads the "friend_list" and "reward_masters" lists
 * from the body and turns each into a typed array through NetworkUtility. Both arrays stay null
 * until then.
 */
using System.Collections;

public class GetFriendListReceived : WWWReceivedBaseModel
{
	protected APIStructures.PresentFriendInfo[] m_friend_list = null;
	protected RewardData[] m_reward_masters = null;

	public APIStructures.PresentFriendInfo[] FriendList { get{ return this.m_friend_list; } }
	public RewardData[] RewardMasters { get{ return this.m_reward_masters; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		IList friend_list = GetList( _body, "friend_list" );
		this.m_friend_list = NetworkUtility.ConvertToPresentFriendInfoList( friend_list );

		IList rt = GetList( _body, "reward_masters" );
		this.m_reward_masters = NetworkUtility.ConvertToRewardDaraArray( rt );
	}
}
