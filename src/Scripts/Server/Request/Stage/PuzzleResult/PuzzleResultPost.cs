/*
 * Request for "stage/result.php" that reports a finished puzzle, one parameter per setter. It
 * sends the stage category and ID, stage key, moves and play time. It also sends the stage and
 * crown clear flags, the submission clear bit flag, the rotation, move and gimmick counts, and a
 * play history text. Only SetMoves alters its input. PuzzleResultReceived parses the reply.
 */
using UnityEngine;

public class PuzzleResultPost : WWWPostBaseModel, IWWWOperator
{
	public override string ApiName { get { return "stage/result.php"; } }
	public string RequestURL { get{ return this.ApiName; } }

	public PuzzleResultPost() : base(new PuzzleResultReceived() )
	{
	}

	/// <summary>
	/// StageMastersのcategoryカラムに指定する値を設定
	/// </summary>
	/// <param name="_ctgr"></param>
	public void SetStageType( StageConfig.eCategory _ctgr  )
	{
		int ctgr_val = (int)_ctgr;
		this.AddParam( "stage_type", ctgr_val );
	}// SetStageType()

	public void SetStageMastersID( int _stage_mastars_id )
	{
		this.AddParam( "stage_masters_id", _stage_mastars_id );
	}// SetStageMastersID()

	public void SetStageKey( string _stage_key )
	{
		// Passed through without the null or empty check that the SNS token setters apply.
		this.AddParam( "stage_key", _stage_key );
	}// SetStageKey()

	public void SetMoves( int _moves )
	{
		// For example, -2 and 0 both become 1, while 15 stays 15.
		int value = _moves <= 0? 1 : _moves; //don't send zero or minus value.
		this.AddParam( "moves", value );
	}// SetMoves()

	public void SetPlayTimeSec( int _play_time_sec )
	{
		this.AddParam( "play_time_sec", _play_time_sec );
	}// SetPlayTimeSec()

	public void SetStageClearFlag( bool _stage_clear_flag )
	{
		this.AddParam( "stage_clear_flag", _stage_clear_flag );
	}// SetStageClearFlag()

	public void SetCrownClearFlag( bool _crown_clear_flag )
	{
		this.AddParam( "crown_clear_flag", _crown_clear_flag );
	}// SetCrownClearFlag()

	public void SetSubmissionClearBitFlag( int _submission_clear_bit_flag )
	{
		// The submission clear states arrive already packed into one int and are sent unchanged.
		this.AddParam( "submission_clear_bit_flag", _submission_clear_bit_flag );
	}// SetSubmissionClearBitFlag()

	public void SetRotationCount( int _rotation_count )
	{
		this.AddParam( "rotation_count", _rotation_count );
	}// SetRotationCount()

	public void SetMoveCount( int _move_count )
	{
		this.AddParam( "move_count", _move_count );
	}// SetMoveCount()

	public void SetGimmickCount( int _gimmick_count )
	{
		this.AddParam( "gimmick_count", _gimmick_count );
	}// SetGimmickCount()

	public void SetPlayHistorytext( string _play_history_text )
	{
		this.AddParam( "play_history_text", _play_history_text );
	}// SetPlayHistorytext()
}
