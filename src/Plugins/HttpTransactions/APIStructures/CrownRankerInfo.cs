/*
 * Read-only record of one crown ranking entry: position, player name and avatar, crown count, last
 * update time, world master ID and account ID, all set once by the constructor.
 */
using System;

namespace APIStructures
{
	public class CrownRankerInfo
	{
		/// <summary>
		/// Arguments map one to one onto the properties in the same order.
		/// </summary>
		public CrownRankerInfo( int _order_no, string _player_name, int _avatar_no, int _crown_count, DateTime _update_date_time, int _world_masters_id, string _account_id )
		{
			OrderNo			= _order_no;
			PlayerName		= _player_name;
			AvatarNo		= _avatar_no;
			CrownCount		= _crown_count;
			UpdateDateTime	= _update_date_time;
			WorldMastersID	= _world_masters_id;
			AccountID		= _account_id;
		}

		public int			OrderNo			{ get; private set; }
		public string		PlayerName		{ get; private set; }
		public int			AvatarNo		{ get; private set; }
		public int			CrownCount		{ get; private set; }
		public DateTime		UpdateDateTime	{ get; private set; }
		public int			WorldMastersID	{ get; private set; }
		public string		AccountID		{ get; private set; }
	}
}
