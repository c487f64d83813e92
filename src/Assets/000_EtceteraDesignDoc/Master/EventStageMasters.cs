/*
 * Converts the "event_stage_masters" list of a received dictionary into event stage records. Each
 * record combines fields inherited from StageMastersBase with an open and close time, a reference
 * type and a description. During conversion the combined map_id column is split into a map id and
 * a BGM asset id.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザーイベントステージマスタラッパー
public class EventStageMasters : StageMastersBase, IIDHolder, IMaster<EventStageMasters>
{
	private DateTime	m_open_datetime;
	private DateTime	m_close_datetime;
	private int		m_reference_type;
	private string		m_description;
	
	// constructor
	public EventStageMasters()
	{
	}
	
	public DateTime OpenDatetime{
		get{
			return m_open_datetime;
		}
	}
	
	public DateTime CloseDatetime{
		get{
			return m_close_datetime;
		}
	}
	
	public int ReferenceType{
		get{
			return m_reference_type;
		}
	}
	
	public string Description{
		get{
			return m_description;
		}
	}
	
	public static string FilePath{
		get{
			return "event_stage";
		}
    }
	
	// 変換
	public static EventStageMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "event_stage_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		EventStageMasters[] reward_masters_model = new EventStageMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			EventStageMasters model = new EventStageMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_layout_no = WWWReceivedBaseModel.GetInteger( d, "layout_no" );
			// The column packs two numbers: the thousands and above give the map id, and the last
			// three digits give the BGM asset id.
			int map_id = WWWReceivedBaseModel.GetInteger( d, "map_id" );
			
			// For example, 12034 gives a map id of 12 and a BGM asset id of 34. Integer division
			// truncates toward zero, so -1234 would give -1 and -234.
			model.m_map_id = map_id / 1000;
			model.m_bgm_asset_id = map_id % 1000;
			
			model.m_reward_masters_id = WWWReceivedBaseModel.GetInteger( d, "reward_masters_id" );
			model.m_spend_heart = WWWReceivedBaseModel.GetInteger( d, "spend_heart" );
			model.m_open_datetime = WWWReceivedBaseModel.GetDateTime( d, "open_datetime" );
			model.m_close_datetime = WWWReceivedBaseModel.GetDateTime( d, "close_datetime" );
			model.m_reference_type = WWWReceivedBaseModel.GetInteger( d, "reference_type" );			
			model.m_version = WWWReceivedBaseModel.GetInteger( d, "version" );
			model.m_file_name = WWWReceivedBaseModel.GetString( d, "file_name" );
			model.m_description = WWWReceivedBaseModel.GetString( d, "description" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
	/// <summary>
	/// An explicit interface implementation that gives IIDHolder.Id the value of this.Id, which
	/// comes from the base class.
	/// </summary>
	int IIDHolder.Id
	{
		get{return this.Id;}
	}
}
