/*
 * Request that opens mails given their user mail list IDs, sent as one comma-separated parameter.
 */
using UnityEngine;

public class MailOpenPost : WWWPostBaseModel, IWWWOperator
{
	public MailOpenPost() : base( new MailOpenReceived() )
	{
	}

	public override string ApiName
	{
		get
		{
			return "mail/open.php";
		}
	}

	public string RequestURL
	{
		get{ return this.ApiName;}
	}

	//--------------------------------------------------------------------------
	//APIリクエストパラメータ
	//--------------------------------------------------------------------------
	public void SetUserMailListsIDs( int[] _user_mail_lists_ids )
	{
		// IDs are appended in array order, so {3, 5, 9} goes out as 3, 5 and 9 with comma
		// separators; a null or empty array appends nothing, yet the parameter is still added.
		SeparatedValueBuilder builder = new SeparatedValueBuilder( SeparatedValueBuilder.eSeparateChar.COMMA );
		int length = Utility.GetArrayLength( _user_mail_lists_ids );
		for ( int i = 0 ; i < length ; ++i )
		{
			builder.Append( _user_mail_lists_ids[i] );
		}
		this.AddParam( "user_mail_lists_ids_csv", builder.ToString() );
	}
}
