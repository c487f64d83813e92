/*
 * Parameterless request whose reply GetDataBaseReceived reads for the master data version and URL.
 */
using UnityEngine;

public class GetDataBasePost : WWWPostBaseModel, IWWWOperator
{
	public GetDataBasePost() : base( new GetDataBaseReceived() )
	{
	}

	public override string ApiName
	{
		get
		{
			return "downloads/get_data_base.php";
		}
	}

	public string RequestURL
	{
		get{ return this.ApiName;}
	}
}
