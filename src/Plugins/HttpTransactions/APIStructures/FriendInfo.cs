/*
 * Two small friend records set once in their constructors: one pairs an account with a world
 * master ID, the other holds what a present list needs for a friend, including whether the send
 * flag is set.
 */
namespace APIStructures
{
	public struct FriendInfo
	{
		public FriendInfo( string _account_id, int _world_masters_id )
		{
			// AvatarNo is always 1 from this constructor whatever the friend; only
			// default(FriendInfo) leaves it 0.
			AvatarNo		= 1;
			AccountID		= _account_id;
			WorldMastersID	= _world_masters_id;
		}

		public int AvatarNo 		{ get; private set; }
		public string AccountID		{ get; private set; }
		public int WorldMastersID	{ get; private set; }
	}

	public class PresentFriendInfo
	{
		public PresentFriendInfo( string _account_id, int _user_maseters_id, string _player_name, bool _send_flag )
		{
			AccountID		= _account_id;
			UserMastersID	= _user_maseters_id;
			PlayerName		= _player_name;
			SendFlag		= _send_flag;
		}

		public string	AccountID		{ get; private set; }
		public int		UserMastersID	{ get; private set; }
		public string	PlayerName		{ get; private set; }
		public bool		SendFlag		{ get; private set; }
	}
}
