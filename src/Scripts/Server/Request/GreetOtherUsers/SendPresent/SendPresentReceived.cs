/// <summary>
/// Reply model for sending a present; ConvertToModel reads nothing from the body.
/// </summary>
public class SendPresentReceived : WWWReceivedBaseModel
{
	public SendPresentReceived()
	{
	}

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
	}
}
