/*
 * Converts the "mail_message_masters" list of a received dictionary into records of a type, a
 * title and a message text, one per entry in list order. Other record types store integer mail
 * message ids, but no lookup between them happens here.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザーメールメッセージマスタラッパー
public class MailMessageMasters : IIDHolder, IMaster<MailMessageMasters>
{
	private int					m_id;
	/// <summary>
	/// Integer kept as received, without mapping to an enum.
	/// </summary>
	private int					m_type;
	private string				m_title;
	private string				m_message;
	
	// constructor
	public MailMessageMasters()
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
	
	public string Title{
		get{
			return m_title;
		}
	}
	
	public string Message{
		get{
			return m_message;
		}
	}
	
	/// <summary>
	/// A fixed string that differs from the key read by CovertToModel.
	/// </summary>
	public static string FilePath{
		get{
			return "mail_message";
		}
    }
	
	// 変換
	public static MailMessageMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "mail_message_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		// An empty list yields an empty array.
		MailMessageMasters[] reward_masters_model = new MailMessageMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			MailMessageMasters model = new MailMessageMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_type = WWWReceivedBaseModel.GetInteger( d, "type" );
			model.m_title = WWWReceivedBaseModel.GetString( d, "title" );
			model.m_message = WWWReceivedBaseModel.GetString( d, "message" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
