/*
 * Holds the event ranking reply. ConvertToModel reads the player's order, the top play history
 * text and the four play counts straight from the body, and converts "ranking_list" into an
 * EventRankerInfo array. It passes the whole body to NetworkUtility.ConvertToEventStageInfo to
 * build the stage info. Every field keeps its initializer until ConvertToModel runs.
 */
using System.Collections;

public class GetEventRankingListReceived : WWWReceivedBaseModel
{
	protected int m_order_no = 0;
	protected string m_top_play_history_text = null;
	private int m_moves = 0;
	private int m_rotation_count = 0;
	private int m_move_count = 0;
	private int m_gimmick_count = 0;
	private System.DateTime m_update_datetime;
	protected APIStructures.EventRankerInfo[] m_ranking_list = null;
	/// <summary>
	/// Starts as the default value for its type until ConvertToModel assigns it.
	/// </summary>
	protected APIStructures.StageInfo m_stage_info = default;

	public int OrderNo { get{ return this.m_order_no; } }
	public string TopPlayHistoryText { get{ return this.m_top_play_history_text; } }
	public int Moves { get{ return this.m_moves; } }
	public int RotationCount { get{ return this.m_rotation_count; } }
	public int MoveCount { get{ return this.m_move_count; } }
	public int GimmickCount { get{ return this.m_gimmick_count; } }
	public System.DateTime UpdateDatetime { get{ return this.m_update_datetime; } }
	public APIStructures.EventRankerInfo[] RankingList { get{ return this.m_ranking_list; } }
	public APIStructures.StageInfo StageInfo { get{ return this.m_stage_info; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_order_no = GetInteger( _body, "order_no" );
		this.m_top_play_history_text = GetString( _body, "top_play_history_text" );
		this.m_moves = GetInteger( _body, "moves" );
		this.m_rotation_count = GetInteger( _body, "rotation_count" );
		this.m_move_count = GetInteger( _body, "move_count" );
		this.m_gimmick_count = GetInteger( _body, "gimmick_count" );
		this.m_update_datetime = GetDateTime( _body, "update_datetime" );

		IList ranking_list = GetList( _body, "ranking_list" );
		this.m_ranking_list = NetworkUtility.ConvertToEventRankerInfoArray( ranking_list );

		// Receives the whole body rather than a list fetched with GetList. The same call fills the
		// stage info in GetEventInfoReceived.
		this.m_stage_info = NetworkUtility.ConvertToEventStageInfo( _body );
	}
}
