/*
 * Builds an array of client version records from the "client_version_masters" list of a received
 * dictionary, one record per entry and in the same order. The fields are private and set only by
 * the static CovertToModel, and callers read them through getters.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザークライアントバージョンマスタラッパー
public class ClientVersionMasters : IIDHolder, IMaster<ClientVersionMasters>
{
	private int						m_id;
	private int						m_platform_type;
	/// <summary>
	/// Kept as the received text, so any ordering of versions is by string unless a caller parses
	/// it.
	/// </summary>
	private string					m_version;
	private string					m_url;
	private string					m_message;
	/// <summary>
	/// Raw integer as received; conversion does not check the flag.
	/// </summary>
	private int						m_primary_flag;
	
	// constructor
	public ClientVersionMasters()
	{
	}
	
	public int Id{
		get{
			return m_id;
		}
	}
	
	public int PlatformType{
		get{
			return m_platform_type;
		}
	}
	
	public string Version{
		get{
			return m_version;
		}
	}
	
	public string Url{
		get{
			return m_url;
		}
	}	
	
	public string Message{
		get{
			return m_message;
		}
	}

	public int PrimaryFlag{
		get{
			return m_primary_flag;
		}
	}
	
	public static string FilePath{
		get{
			return "client_version";
		}
    }
	
	// 変換
	public static ClientVersionMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "client_version_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		// The array length equals the list length, and index i of the result matches entry i of
		// the list.
		ClientVersionMasters[] reward_masters_model = new ClientVersionMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			ClientVersionMasters model = new ClientVersionMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_platform_type = WWWReceivedBaseModel.GetInteger( d, "platform_type" );
			model.m_version = WWWReceivedBaseModel.GetString( d, "version" );
			model.m_url = WWWReceivedBaseModel.GetString( d, "url" );
			model.m_message = WWWReceivedBaseModel.GetString( d, "message" );
			model.m_primary_flag = WWWReceivedBaseModel.GetInteger( d, "primary_flag" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
