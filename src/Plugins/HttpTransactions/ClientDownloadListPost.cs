/*
 * Parameterless request for the client download list; ClientDownloadListReceived parses its reply.
 */
using UnityEngine;

public class ClientDownloadListPost : WWWPostBaseModel, IWWWOperator
{
	public ClientDownloadListPost() : base( new ClientDownloadListReceived() )
	{
	}

	public override string ApiName
	{
		get
		{
			return "downloads/client_download_list.php";
		}
	}

	public string RequestURL
	{
		get { return this.ApiName; }
	}
}
