/*
 * Converts the "maintenance_masters" list of a received dictionary into maintenance records. Each
 * record holds a type, a description, a message, a start and end time and a viewable flag. Unlike
 * the other time-bound records here, the window comes from start_datetime and end_datetime
 * columns. Every entry is converted in list order, and this class does not decide whether a window
 * is current.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザーメンテナンスマスタラッパー
public class MaintenanceMasters : IIDHolder, IMaster<MaintenanceMasters>
{
	private int					m_id;
	private int					m_type;
	private string				m_description;
	private string				m_message;
	/// <summary>
	/// Read independently of m_end_datetime; nothing checks that start precedes end.
	/// </summary>
	private DateTime			m_start_datetime;
	private DateTime			m_end_datetime;
	/// <summary>
	/// Raw integer; rows are kept whatever its value.
	/// </summary>
	private int					m_viewable_flag;
	
	// constructor
	public MaintenanceMasters()
	{
	}
	
	public int Id{
		get{
			return m_id;
		}
	}
	
	public int Type{
		get{
			return m_type;
		}
	}
	
	public string Description{
		get{
			return m_description;
		}
	}

	public string Message{
		get{
			return m_message;
		}
	}
	
	public DateTime StartDatetime{
		get{
			return m_start_datetime;
		}
	}
	
	public DateTime EndDatetime{
		get{
			return m_end_datetime;
		}
	}
	
	public int ViewableFlag{
		get{
			return m_viewable_flag;
		}
	}
			
	public static string FilePath{
		get{
			return "maintenance";
		}
    }
	
	// 変換
	public static MaintenanceMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "maintenance_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		// The array length matches the list count, so index i in the result is entry i of the
		// list.
		MaintenanceMasters[] reward_masters_model = new MaintenanceMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			MaintenanceMasters model = new MaintenanceMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_type = WWWReceivedBaseModel.GetInteger( d, "type" );
			model.m_description = WWWReceivedBaseModel.GetString( d, "description" );
			model.m_message = WWWReceivedBaseModel.GetString( d, "message" );
			model.m_start_datetime = WWWReceivedBaseModel.GetDateTime( d, "start_datetime" );
			model.m_end_datetime = WWWReceivedBaseModel.GetDateTime( d, "end_datetime" );
			model.m_viewable_flag = WWWReceivedBaseModel.GetInteger( d, "viewable_flag" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
