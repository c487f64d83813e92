/*
 * Request for "stage/play.php". The stage category enum is sent as its integer under "stage_type",
 * and the stage ID under "stage_masters_id". The chosen submission item IDs are joined into one
 * comma-separated parameter. PlayPuzzleReceieved parses the reply.
 */
using System.Linq;

public class PlayPuzzlePost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "stage/play.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public PlayPuzzlePost() : base( new PlayPuzzleReceieved() )
	{
	}

	/// <summary>
	/// StageMasters.typeに指定する値を設定
	/// </summary>
	/// <param name="_ctgr"></param>
	public void SetStageType( StageConfig.eCategory _ctgr  )
	{
		int ctgr_val = (int)_ctgr;
		this.AddParam( "stage_type", ctgr_val );
	}// SetStageType()

	public void SetStageMastersID( int _id )
	{
		this.AddParam( "stage_masters_id", _id );
	}// SetStageMastersID()

	public void SetSubmissionItemMastersID( int[] _summission_item_masters_id_ary )
	{
		SeparatedValueBuilder post_button_state_csv_builder = new SeparatedValueBuilder( SeparatedValueBuilder.eSeparateChar.COMMA );
		// A null or empty array and any ID of zero or below add nothing; from [3, 0, 7, -1] only 3
		// and 7 are appended, in that order. The parameter is added even when nothing was
		// appended.
		if( !Utility.IsNullOrEmpty( _summission_item_masters_id_ary ) )
		{
			for( int i = 0, imax = _summission_item_masters_id_ary.Length; i < imax; i++ )
			{
				int id = _summission_item_masters_id_ary[i];
				if( id > 0 )
				{
					post_button_state_csv_builder.Append( id );
				}
			}
		}
		this.AddParam( "submission_item_masters_id_csv", post_button_state_csv_builder.ToString() );
	}// SetSubmissionItemMastersID()

}// class PlayPuzzlePost
