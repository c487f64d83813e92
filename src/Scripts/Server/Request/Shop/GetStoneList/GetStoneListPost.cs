/*
 * Request for "payment/get_stone_list.php" with no parameters; GetStoneListReceived turns the
 * reply into a product array.
 */
using UnityEngine;

/// <summary>
/// Stoneリストデータ取得Post
/// </summary>
public class GetStoneListPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "payment/get_stone_list.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public GetStoneListPost() : base( new GetStoneListReceived() )
	{
	}
}
