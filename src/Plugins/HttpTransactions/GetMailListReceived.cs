/*
 * Response model that turns the reply body into an array of mail headers.
 */
using System.Collections;
using System.Collections.Generic;

public class GetMailListReceived : WWWReceivedBaseModel
{
	private APIStructures.MailHeader[] m_mail_header_array;

	public GetMailListReceived() : base()
	{}

	public APIStructures.MailHeader[] MailHeaderArray
	{
		get{ return this.m_mail_header_array;}
	}

	override protected void ConvertToModel( IDictionary body )
	{
		// The whole body goes to the helper, unlike the list conversions elsewhere that pull out a
		// key first.
		m_mail_header_array = NetworkUtility.ConvertToMailHeaderArray( body );
	}
}
