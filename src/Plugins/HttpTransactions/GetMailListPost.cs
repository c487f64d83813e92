/*
 * Parameterless request for the mail list; its reply becomes a GetMailListReceived.
 */
using UnityEngine;

public class GetMailListPost : WWWPostBaseModel, IWWWOperator
{
	public GetMailListPost() : base( new GetMailListReceived() )
	{
	}
	
	public override string ApiName
	{
		get
		{
			return "mail/get_list.php";
		}
	}

	public string RequestURL
	{
		get{ return this.ApiName;}
	}
}
