/*
 * Read-only records for event rankings: a full entry with moves plus rotation, move and gimmick
 * counts, a lighter entry with only order, name, avatar, moves and account, and a log entry giving
 * a ranking result's type, read state, event and position. Every value is fixed by its constructor
 * through private setters.
 */
using System;

namespace APIStructures
{
	public class EventRankerInfo
	{
		public EventRankerInfo( int _order_no, string _player_name, int _avatar_no,
								int _moves, int _rotation_count, int _move_count, int _gimmick_count, DateTime _update_date_time, string _account_id )
		{
			OrderNo			= _order_no;
			PlayerName		= _player_name;
			AvatarNo		= _avatar_no;
			Moves			= _moves;
			RotationCount	= _rotation_count;
			MoveCount		= _move_count;
			GimmickCount	= _gimmick_count;
			UpdateDateTime	= _update_date_time;
			AccountID		= _account_id;
		}

		public int			OrderNo			{ get; private set; }
		public string 		PlayerName		{ get; private set; }
		public int 			AvatarNo 		{ get; private set; }
		public int			Moves			{ get; private set; }
		public int			RotationCount	{ get; private set; }
		public int			MoveCount		{ get; private set; }
		public int			GimmickCount	{ get; private set; }
		public DateTime		UpdateDateTime	{ get; private set; }
		public string		AccountID		{ get; private set; }
	}

	public class SimpleEventRankerInfo
	{
		public SimpleEventRankerInfo( int _order_no, string _player_name, int _avatar_no, int _moves, string _account_id )
		{
			OrderNo			= _order_no;
			PlayerName		= _player_name;
			AvatarNo		= _avatar_no;
			Moves			= _moves;
			AccountID		= _account_id;
		}

		public int			OrderNo	{ get; private set; }
		public string 		PlayerName { get; private set; }
		public int 			AvatarNo { get; private set; }
		public int			Moves	{ get; private set; }
		public string		AccountID { get; private set; }
	}

	/// <summary>
	/// As a struct, a default instance has every field zeroed: ReadFlag false and the ID and order
	/// 0.
	/// </summary>
	public struct EventRankingLog
	{
		/// <summary>
		/// _event_mastes_id feeds EventMastersID.
		/// </summary>
		public EventRankingLog( eRankingLogType _log_type, bool _read_flag, int _event_mastes_id, int _order_no )
		{
			LogType			= _log_type;
			ReadFlag		= _read_flag;
			EventMastersID	= _event_mastes_id;
			OrderNo			= _order_no;
		}

		public eRankingLogType	LogType			{ get; private set; }
		public bool				ReadFlag		{ get; private set; }
		public int				EventMastersID	{ get; private set; }
		public int				OrderNo			{ get; private set; }
	}
}
