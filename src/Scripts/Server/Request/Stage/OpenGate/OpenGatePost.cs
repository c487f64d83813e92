/*
 * Request for "stage/open_gate.php". SetWorldMastersID picks the world, and SetOpenType sends the
 * BarrierStageConfig.eOpenType value as its integer under "open_type". OpenGateReceived parses the
 * reply.
 */
using UnityEngine;

public class OpenGatePost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "stage/open_gate.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public OpenGatePost() : base( new OpenGateReceived() )
	{
	}

	public void SetWorldMastersID( int _world_masters_id )
	{
		this.AddParam( "world_masters_id", _world_masters_id );
	}// SetWorldMastersID()

	public void SetOpenType( BarrierStageConfig.eOpenType _open_type )
	{
		int value = (int)_open_type;
		this.AddParam( "open_type", value );
	}
}
