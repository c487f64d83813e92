/*
 * Converts the "mail_masters" list of a received dictionary into mail records. Each record holds a
 * message id, a send time, a reward id, an open and close time and a delete flag. One record is
 * built per entry in list order, and no row is skipped because of its dates or flag.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザーメールマスタラッパー
public class MailMasters : IIDHolder, IMaster<MailMasters>
{
	private int					m_id;
	private int					m_mail_message_masters_id;
	/// <summary>
	/// Read independently of the open and close times; no order among the three is enforced.
	/// </summary>
	private DateTime			m_send_date_time;
	/// <summary>
	/// Unlike the integer reward ids in PresentMasters and the login bonus types, this one is read
	/// with GetString and kept as text.
	/// </summary>
	private string				m_reward_masters_id;
	private DateTime			m_open_datetime;
	private DateTime			m_close_datetime;
	private int					m_del_flag;
	
	// constructor
	public MailMasters()
	{
	}
	
	public int Id{
		get{
			return m_id;
		}
	}
	
	public int MailMessageMastersId{
		get{
			return m_mail_message_masters_id;
		}
	}
	
	public DateTime SendDateTime{
		get{
			return m_send_date_time;
		}
	}

	public string RewardMastersId{
		get{
			return m_reward_masters_id;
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
			return "mail";
		}
    }
	
	// 変換
	public static MailMasters[] CovertToModel( IDictionary dict )
	{
		// The key must hold a list; if it is missing, the as-cast gives null and Count throws.
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "mail_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		MailMasters[] reward_masters_model = new MailMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			MailMasters model = new MailMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_mail_message_masters_id = WWWReceivedBaseModel.GetInteger( d, "mail_message_masters_id" );
			model.m_send_date_time = WWWReceivedBaseModel.GetDateTime( d, "send_date_time" );
			model.m_reward_masters_id = WWWReceivedBaseModel.GetString( d, "reward_masters_id" );
			model.m_open_datetime = WWWReceivedBaseModel.GetDateTime( d, "open_datetime" );
			model.m_close_datetime = WWWReceivedBaseModel.GetDateTime( d, "close_datetime" );
			model.m_del_flag = WWWReceivedBaseModel.GetInteger( d, "del_flag" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
