/*
 * Parameterless request for notices; its reply is parsed into a GetNoticeReceived.
 */
using UnityEngine;

public class GetNoticePost : WWWPostBaseModel, IWWWOperator
{
	public GetNoticePost() : base( new GetNoticeReceived() )
	{
	}

	public override string ApiName
	{
		get
		{
			return "info/get_notice.php";
		}
	}

	public string RequestURL
	{
		get { return this.ApiName; }
	}
}
