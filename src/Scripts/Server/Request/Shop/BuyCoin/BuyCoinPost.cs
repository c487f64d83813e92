/// <summary>
/// Request for "shop/buy_coin.php", carrying the chosen coin exchange rate master ID as an int;
/// BuyCoinReceived parses the reply.
/// </summary>
public class BuyCoinPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "shop/buy_coin.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public BuyCoinPost() : base( new BuyCoinReceived() )
	{
	}

	public void SetCoinExchangeRateMastersID( int _coin_exchange_rate_masters_id )
	{
		this.AddParam( "coin_exchange_rate_masters_id", _coin_exchange_rate_masters_id );
	}
}
