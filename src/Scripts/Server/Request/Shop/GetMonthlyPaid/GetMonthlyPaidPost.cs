/// <summary>
/// Request for "payment/get_monthly_paid.php" with no parameters, parsed by GetMonthlyPaidReceived.
/// </summary>
public class GetMonthlyPaidPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "payment/get_monthly_paid.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public GetMonthlyPaidPost() : base( new GetMonthlyPaidReceived() )
	{
	}// GetMonthlyPaidPost()
}// class GetMonthlyPaidPost
