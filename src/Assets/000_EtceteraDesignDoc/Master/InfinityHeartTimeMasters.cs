/*
 * Converts the "infinity_heart_time_masters" list of a received dictionary into read-only records
 * of a duration, a stone cost, a description, an open and close time and a delete flag. Every
 * entry becomes a record in list order. Conversion does not filter on the dates or on the delete
 * flag, so callers must apply those themselves.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザー無限ハートタイムマスタラッパー
public class InfinityHeartTimeMasters : IIDHolder, IMaster<InfinityHeartTimeMasters>
{
	private int						m_id;
	/// <summary>
	/// Integer read from "efficacious_second"; no unit conversion or range check is applied.
	/// </summary>
	private int						m_efficacious_second;
	private int						m_spend_stone_number;
	private string					m_description;
	private DateTime				m_open_datetime;
	private DateTime				m_close_datetime;
	/// <summary>
	/// Raw integer, not interpreted here; rows are converted whatever its value.
	/// </summary>
	private int						m_del_flag;
	
	// constructor
	public InfinityHeartTimeMasters()
	{
	}
	
	public int Id{
		get{
			return m_id;
		}
	}
	
	public int EfficaciousSecond{
		get{
			return m_efficacious_second;
		}
	}
	
	public int SpendStoneNumber{
		get{
			return m_spend_stone_number;
		}
	}
	
	public string Description{
		get{
			return m_description;
		}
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
				
	public int DelFlag{
		get{
			return m_del_flag;
		}
	}
	
	public static string FilePath{
		get{
			return "infinity_heart_time";
		}
    }
	
	// 変換
	public static InfinityHeartTimeMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "infinity_heart_time_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		InfinityHeartTimeMasters[] reward_masters_model = new InfinityHeartTimeMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			InfinityHeartTimeMasters model = new InfinityHeartTimeMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_efficacious_second = WWWReceivedBaseModel.GetInteger( d, "efficacious_second" );
			model.m_spend_stone_number = WWWReceivedBaseModel.GetInteger( d, "spend_stone_number" );
			model.m_description = WWWReceivedBaseModel.GetString( d, "description" );
			// The open and close times are read independently, and nothing checks that open comes
			// before close.
			model.m_open_datetime = WWWReceivedBaseModel.GetDateTime( d, "open_datetime" );
			model.m_close_datetime = WWWReceivedBaseModel.GetDateTime( d, "close_datetime" );
			model.m_del_flag = WWWReceivedBaseModel.GetInteger( d, "del_flag" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
