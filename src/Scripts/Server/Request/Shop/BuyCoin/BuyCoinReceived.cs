/// <summary>
/// Reply for buying coins. ConvertToModel reads the integers "coin" and "coin_exchanged" and builds
/// the user's stones from the whole body through NetworkUtility.ConvertToUserStones.
/// </summary>
public class BuyCoinReceived : WWWReceivedBaseModel
{
	protected int coin = 0;
	protected int coin_exchanged = 0;
	protected APIStructures.UserStones user_stones;

	public int Coin { get{ return this.coin; } }
	public int CoinExchanged { get{ return this.coin_exchanged; } }
	public APIStructures.UserStones UserStones { get{ return this.user_stones; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.coin = GetInteger( _body, "coin" );
		this.coin_exchanged = GetInteger( _body, "coin_exchanged" );
		this.user_stones = NetworkUtility.ConvertToUserStones( _body );
	}
}
