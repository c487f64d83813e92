/// <summary>
/// Request for "payment/add_stone.php"; SetPurchaseInfo copies a PurchaseInfo's Receipt and
/// Signature into two parameters. AddStoneReceived parses the reply.
/// </summary>
public class AddStonePost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "payment/add_stone.php"; } }
	public string RequestURL { get{ return this.ApiName; } }


	public AddStonePost() : base( new AddStoneReceived() )
	{
	}


	public void SetPurchaseInfo( PurchaseInfo info )
	{
		this.AddParam( "receipt", info.Receipt );
		this.AddParam( "signature", info.Signature );
	}
}// class AddStonePost
