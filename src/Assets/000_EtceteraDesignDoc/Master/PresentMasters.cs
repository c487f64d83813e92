/*
 * Converts the "present_masters" list of a received dictionary into present records. Each record
 * holds a reward id, two mail message ids, a limit count, a description, three timestamps and a
 * perpetual flag. One record is built per entry in list order. CovertToModel keeps every row and
 * ignores the dates, the count and the flag, so applying a limit, a deadline or the perpetual flag
 * is left to the code that reads the records.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザープレゼントマスタラッパー
public class PresentMasters : IIDHolder, IMaster<PresentMasters>
{
	private int						m_id;
	private int						m_reward_masters_id;
	/// <summary>
	/// Read from its own column alongside m_to_mail_message_masters_id, and nothing stops the two
	/// from holding the same id.
	/// </summary>
	private int						m_from_mail_message_masters_id;
	private int						m_to_mail_message_masters_id;
	/// <summary>
	/// Integer as received; zero or negative values are kept unchanged.
	/// </summary>
	private int						m_limit_count;
	private string					m_description;
	private DateTime				m_open_datetime;
	private DateTime				m_close_datetime;
	/// <summary>
	/// Read separately from the open and close times; conversion does not compare any of the three.
	/// </summary>
	private DateTime				m_limit_datetime;
	/// <summary>
	/// Raw integer, not interpreted here.
	/// </summary>
	private int						m_perpetual_flag;
	
	// constructor
	public PresentMasters()
	{
	}
	
	public int Id{
		get{
			return m_id;
		}
	}
	
	public int RewardMastersId{
		get{
			return m_reward_masters_id;
		}
	}
	
	public int FromMailMessageMastersId{
		get{
			return m_from_mail_message_masters_id;
		}
	}
	
	public int ToMailMessageMastersId{
		get{
			return m_to_mail_message_masters_id;
		}
	}
	
	public int LimitCount{
		get{
			return m_limit_count;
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
	
	public DateTime LimitDatetime{
		get{
			return m_limit_datetime;
		}
	}
	
	public int PerpetualFlag{
		get{
			return m_perpetual_flag;
		}
	}
			
	public static string FilePath{
		get{
			return "present";
		}
    }
	
	// 変換
	public static PresentMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "present_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		// An empty list gives an empty array; otherwise the loop below fills each slot.
		PresentMasters[] reward_masters_model = new PresentMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			PresentMasters model = new PresentMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_reward_masters_id = WWWReceivedBaseModel.GetInteger( d, "reward_masters_id" );
			model.m_from_mail_message_masters_id = WWWReceivedBaseModel.GetInteger( d, "from_mail_message_masters_id" );
			model.m_to_mail_message_masters_id = WWWReceivedBaseModel.GetInteger( d, "to_mail_message_masters_id" );
			model.m_limit_count = WWWReceivedBaseModel.GetInteger( d, "limit_count" );
			model.m_description = WWWReceivedBaseModel.GetString( d, "description" );
			model.m_open_datetime = WWWReceivedBaseModel.GetDateTime( d, "open_datetime" );
			model.m_close_datetime = WWWReceivedBaseModel.GetDateTime( d, "close_datetime" );
			model.m_limit_datetime = WWWReceivedBaseModel.GetDateTime( d, "limit_datetime" );
			model.m_perpetual_flag = WWWReceivedBaseModel.GetInteger( d, "perpetual_flag" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
