/// <summary>
/// Reply for the monthly paid query; ConvertToModel reads the integer "monthly_payments" into
/// Payments, which is 0 until the reply is converted.
/// </summary>
public class GetMonthlyPaidReceived : WWWReceivedBaseModel
{
	private int monthly_payments = 0;
	public int Payments { get{ return this.monthly_payments; } }

	public GetMonthlyPaidReceived() : base()
	{
	}// GetMonthlyPaidReceived()

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.monthly_payments = GetInteger( _body, "monthly_payments" );
	}// ConvertToModel()
}// class GetMonthlyPaidReceived
