/*
 * Request for "stage/continue_play.php" with no parameters, parsed by ContinuePuzzleReceived.
 */
using UnityEngine;

public class ContinuePuzzlePost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "stage/continue_play.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public ContinuePuzzlePost() : base( new ContinuePuzzleReceived() )
	{
	}
}
