/// <summary>
/// Reply for adding stones; ConvertToModel reads "stone_num" into BuyStoneNum, which stays 0 until
/// then.
/// </summary>
public class AddStoneReceived : WWWReceivedBaseModel
{
	private int m_stone_num = 0;

	public int BuyStoneNum { get{ return this.m_stone_num; } }

	public AddStoneReceived() : base()
	{
	}// AddStoneReceived()

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_stone_num = GetInteger( _body, "stone_num" );
	}// ConvertToModel()
}// class AddStoneReceived
