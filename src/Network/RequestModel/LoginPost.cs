/*
 * Builds the request for the "user/login.php" API, with a new LoginReceived as the response model
 * passed to the base class. The setters add the account type as an integer, and the account id and
 * push token as strings. A null or empty id or token is replaced by the literal "dummy", so all
 * three parameters are always present. The explicit IWWWPostReceiver property passes through to
 * the inherited handler member.
 */
using System;
using UnityEngine;

public class LoginPost : WWWPostBaseModel, IWWWPostReceiver, IWWWOperator
{
	// -----------------------------------------------------
	// public 定数
	// -----------------------------------------------------

	// -----------------------------------------------------
	// public 変数
	// -----------------------------------------------------

	// -----------------------------------------------------
	// protected 定数
	// -----------------------------------------------------

	// -----------------------------------------------------
	// protected 変数
	// -----------------------------------------------------

	// -----------------------------------------------------
	// private 定数
	// -----------------------------------------------------

	// -----------------------------------------------------
	// private 変数
	// -----------------------------------------------------
	
	// --------------------------------------------------------------------------------------------
	// プロパティ(get)
	// --------------------------------------------------------------------------------------------
	// API名
	public override string ApiName
	{
		get
		{
			return "user/login.php";
		}
	}
	
	// URL
	public string RequestURL
	{
		get
		{
			// A relative path equal to ApiName.
			return this.ApiName;
		}
	}
	
	/// --------------------------------------------------------------------------------------------
	public LoginPost():
		base(new LoginReceived())
	{
		
	}

	public void SetAccountType(SNSStatus.eAccountType _account_type)
	{
		int type = (int)_account_type;
		// The enum's integer value is sent.
		this.AddParam("account_type", type);
	}

	public void SetAccountID(string _account_id)
	{
		string id = _account_id;
		// A null or empty id becomes "dummy".
		if(string.IsNullOrEmpty(id))
		{
			id = "dummy";
		}
		this.AddParam("account_id", id);
	}

	public void SetPushToken(string _token)
	{
		// A missing push token is sent as "dummy" instead of being left out.
		string token = _token;
		if(string.IsNullOrEmpty(token))
		{
			token = "dummy";
		}
		this.AddParam("push_token", token);
	}

	/// <summary>
	/// Get and set both use the inherited OnReceivedResponseEvent, so setting the handler either
	/// way has the same effect.
	/// </summary>
	System.Action<HttpTransaction, WWWReceivedBaseModel> IWWWPostReceiver.OnReceivedResponseEvent
	{
		get
		{
			return OnReceivedResponseEvent;
		}
		set
		{
			OnReceivedResponseEvent = value;
		}
	}
}
