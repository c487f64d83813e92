/*
 * Request for "shop/buy_undo_feature.php" with no parameters; BuyUndoFeatureReceived parses the
 * reply.
 */
using UnityEngine;

public class BuyUndoFeaturePost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "shop/buy_undo_feature.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public BuyUndoFeaturePost() : base( new BuyUndoFeatureReceived() )
	{
	}
}
