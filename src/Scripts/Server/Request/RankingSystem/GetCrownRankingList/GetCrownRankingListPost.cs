/// <summary>
/// Request for "ranking/get_list.php", answered by GetCrownRankingListReceived. SetRankingType
/// sends the enum as its integer value. Once called, the SNS token setters always send a non-empty
/// value, because null or empty input is replaced by "dummy".
/// </summary>
public class GetCrownRankingListPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "ranking/get_list.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public GetCrownRankingListPost() : base( new GetCrownRankingListReceived() )
	{
	}

	public void SetRankingType( APIStructures.eRankingType _ranking_type )
	{
		this.AddParam( "ranking_type", (int)_ranking_type );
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
}
