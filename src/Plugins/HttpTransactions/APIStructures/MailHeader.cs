/*
 * Read-only summary of one mail for a list: ID, title, limit and send times, whether it was
 * viewed, and its reward master ID.
 */
using System;

namespace APIStructures
{
	public struct MailHeader
	{
		/// <summary>
		/// The send time is the last argument even though LimitDatetime comes third.
		/// </summary>
		public MailHeader( int _id, string _title, DateTime _limit_datetime, bool _view_flag, int _reward_masters_id, DateTime _send_datetime )
		{
			ID					= _id;
			Title				= _title;
			LimitDatetime		= _limit_datetime;
			ViewFlag			= _view_flag;
			RewardMastersID		= _reward_masters_id;
			SendDateTime		= _send_datetime;
		}
		public int			ID					{ get; private set; }
		public string		Title				{ get; private set; }
		public DateTime		LimitDatetime		{ get; private set; }
		public bool			ViewFlag			{ get; private set; }
		public int			RewardMastersID		{ get; private set; }
		public DateTime		SendDateTime		{ get; private set; }
	}
}
