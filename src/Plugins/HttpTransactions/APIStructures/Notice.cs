/*
 * Read-only structs for notices: PublishDateTime keeps a date with a timezone type code and name,
 * and NoticeInfo bundles a notice's ID, type, title, description, image file name and that publish
 * time.
 */
using System;

namespace APIStructures
{
	public struct PublishDateTime
	{
		/// <summary>
		/// 公開時間
		/// </summary>
		public PublishDateTime( DateTime _date, int _timezone_type, string _timezone )
		{
			// No timezone conversion happens here; Date is stored exactly as passed.
			Date			= _date;
			TimezoneType	= _timezone_type;
			Timezone		= _timezone;
		}
		public DateTime		Date			{ get; private set; }
		public int			TimezoneType	{ get; private set; }
		public string		Timezone		{ get; private set; }
	}

	/// <summary>
	/// PublishDatetime is a struct, so each NoticeInfo holds its own copy of the publish time.
	/// </summary>
	public struct NoticeInfo
	{
		public NoticeInfo( int _id, eNoticeType _type, string _title, string _description, string _image_file_name, PublishDateTime _publish_datetime )
		{
			ID					= _id;
			Type				= _type;
			Title				= _title;
			Description			= _description;
			ImageFileName		= _image_file_name;
			PublishDatetime		= _publish_datetime;
		}
		public int				ID					{ get; private set; }
		public eNoticeType		Type				{ get; private set; }
		public string			Title				{ get; private set; }
		public string			Description			{ get; private set; }
		public string			ImageFileName		{ get; private set; }
		public PublishDateTime	PublishDatetime		{ get; private set; }
	}
}
