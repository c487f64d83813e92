/*
 * Builds the request for the "user/get_playing_info.php" API. Its response is parsed into the
 * GetPlayingInfoReceived passed to the base constructor. Each token setter replaces a null or
 * empty value with the literal "dummy" before AddParam, so the server always receives both keys.
 * Unlike CreateUserPost and LoginPost, it does not implement IWWWPostReceiver.
 */
using UnityEngine;

public class GetPlayingInfoPost : WWWPostBaseModel, IWWWOperator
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
			return "user/get_playing_info.php";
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
	public GetPlayingInfoPost () :
		base(new GetPlayingInfoReceived())
	{

	}

	public void SetSNSUserToken(string _sns_user_token)
	{
		// For example, null or "" becomes "dummy", and any other string is sent unchanged.
		string key = string.IsNullOrEmpty(_sns_user_token) ? "dummy" : _sns_user_token;
		this.AddParam("sns_user_token", key);
	}

	public void SetSNSUserTokenSecret(string _sns_user_token_secret)
	{
		// Applies the same "dummy" substitution as the token above.
		string key = string.IsNullOrEmpty(_sns_user_token_secret) ? "dummy" : _sns_user_token_secret;
		this.AddParam("sns_user_token_secret", key);
	}
}
