/*
 * Request that downloads master data from a full URL set at run time. On success, Response skips
 * the usual received-model path and hands the raw text to a MasterParser, which converts and saves
 * the masters before calling OnReceivedResponseEvent itself. Failures go through the base
 * handling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MasterDownloadPost : WWWPostBaseModel, IWWWOperator
{
	private string apiName;

	public MasterDownloadPost() : base( new MasterDownloadReceived() )
	{
	}

	public override string ApiName
	{
		get
		{
			return apiName;
		}
	}

	public string SetApiName
	{
		set{
			if( value.Contains( "http://" ) ) {
				apiName = value;
			} else {
				apiName = "http://" + value;
			}
		}
	}

	public string RequestURL
	{
		get{ return this.ApiName;}
	}

	public override void Response( HttpTransaction transaction, WWW www )
	{
		if ( transaction.State == eHttpState.Success )
		{
			// GetInstance creates the parser's host if needed; the parser destroys it once its
			// callback has run.
			MasterParser parser = MasterParser.GetInstance();
			parser.ParseTask(www.text, this.OnReceivedResponseEvent);
		}
		else
		{
			base.Response(transaction, www);
		}
	}

	public override void Progress(float p)
	{
		int percent = (int)(p * 100);
	}
}

public class MasterDownloadReceived : WWWReceivedBaseModel
{
	public MasterDownloadReceived() : base()
	{}
	
	override protected void ConvertToModel ( IDictionary dict)
	{
	}
}
