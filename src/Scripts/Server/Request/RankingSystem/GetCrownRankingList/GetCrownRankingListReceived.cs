/*
 * Holds the crown ranking reply. ConvertToModel copies "order_no", "crown_count",
 * "update_datetime" and "world_masters_id" through the base getters. It then converts the
 * "ranking_list" list into a CrownRankerInfo array.
 */
using System.Collections;

public class GetCrownRankingListReceived : WWWReceivedBaseModel
{
	protected int m_order_no = 0;
	private int m_crown_count = 0;
	/// <summary>
	/// Has no initializer, so UpdateDatetime returns default(DateTime) until ConvertToModel runs.
	/// </summary>
	private System.DateTime m_update_datetime;
	private int m_world_masters_id = 0;
	protected APIStructures.CrownRankerInfo[] m_ranking_list = null;

	public int OrderNo { get{ return this.m_order_no; } }
	public int CrownCount { get{ return this.m_crown_count; } }
	public System.DateTime UpdateDatetime { get{ return this.m_update_datetime; } }
	public int WorldMastersID { get{ return this.m_world_masters_id; } }
	public APIStructures.CrownRankerInfo[] RankingList { get{ return this.m_ranking_list; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_order_no = GetInteger( _body, "order_no" );
		this.m_crown_count = GetInteger( _body, "crown_count" );
		this.m_update_datetime = GetDateTime( _body, "update_datetime" );
		this.m_world_masters_id = GetInteger( _body, "world_masters_id" );

		IList ranking_list = GetList( _body, "ranking_list" );
		this.m_ranking_list = NetworkUtility.ConvertToCrownRankerInfoArray( ranking_list );
	}
}
