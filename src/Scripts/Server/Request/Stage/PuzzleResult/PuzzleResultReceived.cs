/*
 * Holds the result of a finished puzzle. ConvertToModel reads the star, crown and order values as
 * integers and turns "avatar_no_csv" into an int array through
 * NetworkUtility.ConvertToAvatarNoArray. It converts the "reward_masters" and "ranking_list" lists
 * into reward and simple ranker arrays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleResultReceived : WWWReceivedBaseModel
{
	private int m_star_num = 0;
	private int m_crown_num = 0;
	private int m_order_no = 0;
	/// <summary>
	/// The array fields have no initializer, so they are null until ConvertToModel assigns them.
	/// </summary>
	private int[] m_user_avatar_list;
	private RewardData[] m_reward_data_array;
	private APIStructures.SimpleEventRankerInfo[] m_ranking_list;

	public int StarNum { get{ return this.m_star_num; } }
	public int CrownNum { get{ return this.m_crown_num; } }
	public int OrderNo { get{ return this.m_order_no; } }
	public int[] UserAvatarList { get{ return this.m_user_avatar_list; } }
	public RewardData[] RewardDataArray { get{ return this.m_reward_data_array; } }
	public APIStructures.SimpleEventRankerInfo[] RankingList { get{ return this.m_ranking_list; } }

	protected override void ConvertToModel( System.Collections.IDictionary _body )
	{
		this.m_star_num = GetInteger( _body, "star" );
		this.m_crown_num = GetInteger( _body, "crown" );
		this.m_order_no = GetInteger( _body, "order_no" );
		// This converter gets the body and the key name, rather than a list fetched with GetList.
		this.m_user_avatar_list = NetworkUtility.ConvertToAvatarNoArray( _body, "avatar_no_csv" );
		IList rt = GetList( _body, "reward_masters" );
		this.m_reward_data_array = NetworkUtility.ConvertToRewardDaraArray( rt );
		IList rnkl = GetList( _body, "ranking_list" );
		this.m_ranking_list = NetworkUtility.ConvertToSimpleEventRankerInfoArray( rnkl );
	}// ConvertToModel()
}// PuzzleResultReceived
