/*
 * Request for "shop/use_heart_infinity.php"; SetInfinityHeartTimeMastersID sends the chosen master
 * ID as an int. UseHeartInfinityReceived parses the reply.
 */
using UnityEngine;

public class UseHeartInfinityPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "shop/use_heart_infinity.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public UseHeartInfinityPost() : base( new UseHeartInfinityReceived() )
	{
	}

	public void SetInfinityHeartTimeMastersID( int _infinity_heart_time_masters_id )
	{
		this.AddParam( "infinity_heart_time_masters_id", _infinity_heart_time_masters_id );
	}
}// class UseHeartInfinityPost
