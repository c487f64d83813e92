/// <summary>
/// Posts payment/get_purchase_history.php with no extra parameters.
/// </summary>
public class GetPurchaseHistoryPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "payment/get_purchase_history.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public GetPurchaseHistoryPost() : base( new GetPurchaseHistoryReceived() )
	{
	}
}
