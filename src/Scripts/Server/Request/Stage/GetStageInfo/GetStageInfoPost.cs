/*
 * Request for "stage/get_stage_info.php"; SetStageMastersID names the stage by sending its ID as
 * an int, and GetStageInfoReceived parses the reply.
 */
using UnityEngine;

public class GetStageInfoPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "stage/get_stage_info.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public GetStageInfoPost() : base( new GetStageInfoReceived() )
	{
	}

	public void SetStageMastersID( int _id )
	{
		this.AddParam( "stage_masters_id", _id );
	}// SetStageMastersID()
}// class GetStageInfoPost
