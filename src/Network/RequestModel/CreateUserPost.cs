/*
 * Builds the request for the "user/create.php" API. The constructor gives the base class a new
 * CreateUserReceived as its response model, and each setter adds one named parameter through
 * AddParam before the post is sent. RequestURL returns the same relative API name, not a full URL.
 * The explicit IWWWPostReceiver property maps onto the member of the same name, which callers such
 * as MasterDownloader set to ConnectionClient.OnReceivedPostResult.
 */
using System;
using UnityEngine;

public class CreateUserPost : WWWPostBaseModel, IWWWPostReceiver, IWWWOperator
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
			return "user/create.php";
		}
	}
	
	// URL
	public string RequestURL
	{
		get
		{
			// A relative path that matches ApiName.
			return this.ApiName;
		}
	}
	
	/// --------------------------------------------------------------------------------------------
	public CreateUserPost():
		base(new CreateUserReceived())
	{
		
	}

	public void SetUserName(string _name)
	{
		// Added under "user_name" exactly as given, even if empty.
		this.AddParam("user_name", _name);
	}

	public void SetAvatarNo(int _avatar_no)
	{
		this.AddParam("avatar_no", _avatar_no);
	}

	public void AddAccountType(SNSStatus.eAccountType _account_type)
	{
		// The account type is sent as its integer value.
		int type = (int)_account_type;
		this.AddParam("account_type", type);
	}

	public void AddAccountID(string _account_id)
	{
		string id = _account_id;
		// A null or empty id is sent as the literal "dummy", so the "account_id" parameter is
		// always present.
		if(string.IsNullOrEmpty(id))
		{
			id = "dummy";
		}
		this.AddParam("account_id", id);
	}

	/// <summary>
	/// Get and set both pass through to the inherited handler member, so setting the handler
	/// through the interface or directly has the same effect.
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
