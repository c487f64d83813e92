/*
 * Reply for purchase history. ConvertToModel reads the "buy_total" and "free_total" integers, and
 * Total adds the two on each read.
 */
using System.Collections.Generic;

public class GetPurchaseHistoryReceived : WWWReceivedBaseModel
{
	private int buy_total = 0;
	private int free_total = 0;

	public int BuyTotal { get{ return this.buy_total; } }
	public int FreeTotal { get{ return this.free_total; } }
	/// <summary>
	/// Computed on every access, not stored; for example, buy_total 300 and free_total 50 give 350.
	/// </summary>
	public int Total { get{ return this.buy_total + this.free_total; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.buy_total = GetInteger( _body, "buy_total" );
		this.free_total = GetInteger( _body, "free_total" );
	}// ConvertToModel()

	public override string ToString()
	{
		return string.Format( "BuyTotal:{0}   FreeTotal:{1}", this.buy_total, this.free_total  );
	}
}
