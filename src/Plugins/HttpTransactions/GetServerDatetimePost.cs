/*
 * Parameterless request for the server's date and time, paired with GetServerDatetimeReceived for
 * the reply.
 */
using UnityEngine;

public class GetServerDatetimePost : WWWPostBaseModel, IWWWOperator
{
	public GetServerDatetimePost() : base( new GetServerDatetimeReceived() )
	{
	}

	public override string ApiName
	{
		get
		{
			return "etc/get_server_datetime.php";
		}
	}

	public string RequestURL
	{
		get { return this.ApiName; }
	}
}
