/// <summary>
/// Request for "stage/get_event_info.php" with no parameters, parsed by GetEventInfoReceived.
/// </summary>
public class GetEventInfoPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "stage/get_event_info.php"; } }
	public string RequestURL { get { return this.ApiName; } }

	public GetEventInfoPost() : base( new GetEventInfoReceived() )
	{
	}
}
