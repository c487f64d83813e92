/*
 * Request for "shop/heart_recovery.php" with no parameters, parsed by HeartRecoveryReceived.
 */
using UnityEngine;

public class HeartRecoveryPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "shop/heart_recovery.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public HeartRecoveryPost() : base( new HeartRecoveryReceived() )
	{
	}
}
