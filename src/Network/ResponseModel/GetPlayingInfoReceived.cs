/*
 * The response model for the playing-info request. ConvertToModel reads the unread mail count and
 * converts the "friend_list" array into FriendInfo entries through NetworkUtility.
 */
using System.Collections;

public class GetPlayingInfoReceived : WWWReceivedBaseModel
{
	// --------------------------------------------------------------------------------------------
	// フィールドメンバ
	// --------------------------------------------------------------------------------------------
	protected int mail_unread_count;
	/// <summary>
	/// Protected so that subclasses can read or replace the parsed list.
	/// </summary>
	protected APIStructures.FriendInfo[] m_friend_list;

	// --------------------------------------------------------------------------------------------
	// プロパティ(get)
	// --------------------------------------------------------------------------------------------
	// 未開封メール数
	public int MailUnreadCount
	{
		get
		{
			return this.mail_unread_count;
		}
	}

	// フレンドリスト
	public APIStructures.FriendInfo[] FriendList
	{
		get
		{
			return this.m_friend_list;
		}
	}

	/// --------------------------------------------------------------------------------------------
	protected override void ConvertToModel(IDictionary body)
	{
		// 未開封メール数
		this.mail_unread_count = GetInteger(body, "mail_unread_count");

		// フレンド情報
		IList friendList = GetList(body, "friend_list");
		// Conversion of the raw list, including what happens when it is missing, is left to
		// NetworkUtility.
		this.m_friend_list = NetworkUtility.ConvertToFriendInfoList(friendList);
	}
}
