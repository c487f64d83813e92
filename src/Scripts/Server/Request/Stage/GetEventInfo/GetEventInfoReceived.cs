/*
 * Holds the event stage info and rankings, and builds the player's own ranking entry.
 * ConvertToModel reads the play and clear counts, the stage info and "ranking_list" from the body.
 * It then joins "order_no" and "moves" from the reply with the local player's name, avatar and SNS
 * provider from PlayData into a SimpleEventRankerInfo. UpdateRankerInfo later swaps in new figures
 * without a reply.
 */
using System.Collections;

public class GetEventInfoReceived : WWWReceivedBaseModel
{
	protected int m_play_num = 0;
	protected int m_clear_num = 0;
	protected APIStructures.StageInfo stage_info = default;
	protected APIStructures.SimpleEventRankerInfo m_player_ranking_info = null;
	protected int m_moves = 0;
	protected int m_rotation_count = 0;
	protected int m_move_count = 0;
	protected int m_gimmick_count = 0;
	protected APIStructures.SimpleEventRankerInfo[] m_ranking_list = null;

	public int PlayNum { get{ return this.m_play_num; } }
	public int ClearNum { get{ return this.m_clear_num; } }
	public APIStructures.StageInfo StageInfo { get{ return this.stage_info; } }
	public APIStructures.SimpleEventRankerInfo PlayerRankingInfo { get{ return this.m_player_ranking_info; } }
	public int Moves{ get { return this.m_moves; } }
	public int RotationCount{ get { return this.m_rotation_count; } }
	public int MoveCount{ get { return this.m_move_count; } }
	public int GimmickCount { get { return this.m_gimmick_count; } }
	public APIStructures.SimpleEventRankerInfo[] RankingList { get{ return this.m_ranking_list; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_play_num = GetInteger( _body, "play_num" );
		this.m_clear_num = GetInteger( _body, "clear_num" );
		this.stage_info = NetworkUtility.ConvertToEventStageInfo( _body );

		IList ranking_list = GetList( _body, "ranking_list" );
		this.m_ranking_list = NetworkUtility.ConvertToSimpleEventRankerInfoArray( ranking_list );

		// Name and avatar come from local PlayData, not from the reply, so PlayData.PlayerData
		// must be set before the reply is converted.
		PlayerStatus player_data = PlayData.PlayerData;
		int order_no = GetInteger( _body, "order_no" );
		// Must be read before the player entry is built, because the constructor below takes
		// m_moves as the entry's move figure.
		this.m_moves = GetInteger( _body, "moves" );
		this.m_player_ranking_info = new APIStructures.SimpleEventRankerInfo( order_no, player_data.Name, player_data.AvaterNo, this.m_moves, PlayData.SNSStatus.CurrentProviderID );
		this.m_rotation_count = GetInteger( _body, "rotation_count" );
		this.m_move_count = GetInteger( _body, "move_count" );
		this.m_gimmick_count = GetInteger( _body, "gimmick_count" );
	}// ConvertToModel()

	/// <summary>
	/// Rebuilds the player entry the same way ConvertToModel does, but from the given figures. For
	/// example, order 3 and 25 moves yield an entry ranked 3 with 25 moves. The given array
	/// reference replaces the ranking list.
	/// </summary>
	public void UpdateRankerInfo( int _order_no, int _moves, int _move_count, int _rotation_count, int _gimmick_count, APIStructures.SimpleEventRankerInfo[] _world_ranking_list )
	{
		PlayerStatus player_data = PlayData.PlayerData;
		this.m_player_ranking_info = new APIStructures.SimpleEventRankerInfo( _order_no, player_data.Name, player_data.AvaterNo, _moves, PlayData.SNSStatus.CurrentProviderID );
		this.m_moves = _moves;
		this.m_move_count = _move_count;
		this.m_rotation_count = _rotation_count;
		this.m_gimmick_count = _gimmick_count;
		this.m_ranking_list = _world_ranking_list;
	}// UpdateRankerInfo()
}
