/// <summary>
/// Request for "present/send.php"; its only parameter is the target user's masters ID, sent as an
/// int.
/// </summary>
public class SendPresentPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "present/send.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public SendPresentPost() : base( new SendPresentReceived() )
	{
	}

	public void SetTargetUserMastersID( int _target_user_masters_id )
	{
		this.AddParam( "target_user_masters_id", _target_user_masters_id );
	}
}
