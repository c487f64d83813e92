/*
 * Request for "user/check.php", sending the account type enum as an integer and the account ID as
 * a string; it also exposes its response callback through IWWWPostReceiver.
 */
using UnityEngine;

public class CheckUserPost : WWWPostBaseModel, IWWWPostReceiver, IWWWOperator
{
	public override string ApiName { get { return "user/check.php"; } }
	public string RequestURL { get{ return this.ApiName; } }


	public CheckUserPost() : base( new CheckUserReceived() )
	{
	}

	public void SetAccountType( SNSStatus.eAccountType _account_type )
	{
		this.AddParam( "account_type", (int)_account_type );
	}

	public void SetAccountID( string _account_id )
	{
		this.AddParam( "account_id", _account_id);
	}

	/// <summary>
	/// Forwards to the base OnReceivedResponseEvent, so the interface reads and writes the same
	/// callback.
	/// </summary>
	System.Action<HttpTransaction, WWWReceivedBaseModel> IWWWPostReceiver.OnReceivedResponseEvent
	{
		set { this.OnReceivedResponseEvent = value; }
		get { return this.OnReceivedResponseEvent; }
	}
}
