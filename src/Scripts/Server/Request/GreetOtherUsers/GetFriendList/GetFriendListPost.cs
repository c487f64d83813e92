/// <summary>
/// Builds the request for "present/get_friend_list.php", whose reply is parsed by the
/// GetFriendListReceived handed to the base constructor. The two setters attach the SNS token pair
/// and swap null or empty input for "dummy".
/// </summary>
public class GetFriendListPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "present/get_friend_list.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public GetFriendListPost() : base( new GetFriendListReceived() )
	{
	}

	public void SetSNSUserToken( string _sns_user_token )
	{
		string sns_user_token = string.IsNullOrEmpty( _sns_user_token )? "dummy" : _sns_user_token;
		this.AddParam( "sns_user_token", sns_user_token );
	}

	public void SetSNSUserTokenSecret( string _sns_user_token_secret )
	{
		string sns_user_token_secret = string.IsNullOrEmpty( _sns_user_token_secret )? "dummy" : _sns_user_token_secret;
		this.AddParam( "sns_user_token_secret", sns_user_token_secret );
	}
}// class GetFriendListPost
