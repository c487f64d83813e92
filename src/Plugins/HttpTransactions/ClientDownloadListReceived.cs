/*
 * Response model that reads a download URL and a message from the body's download_url and message
 * keys and exposes them as URL and Msg.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ClientDownloadListReceived : WWWReceivedBaseModel
{
	private string download_url;
	private string message;

	public ClientDownloadListReceived() : base()
	{}

	public string URL
	{
		get{ return this.download_url; }
	}
	public string Msg
	{
		get{ return this.message; }
	}

	override protected void ConvertToModel( IDictionary body )
	{
		this.download_url	= GetString( body, "download_url" );
		this.message		= GetString( body, "message" );
	}
}
