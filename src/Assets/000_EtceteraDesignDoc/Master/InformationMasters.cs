/*
 * Converts the "information_masters" list of a received dictionary into notice records. Each
 * record holds a type, a URL, an image file name, a title, text, three timestamps and a viewable
 * flag. Records come out in list order, one per entry. CovertToModel keeps every row whatever its
 * dates or viewable flag, so deciding what to show is left to the code that reads these records.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザー運営からの案内マスタラッパー
public class InformationMasters : IIDHolder, IMaster<InformationMasters>
{
	private int						m_id;
	/// <summary>
	/// A plain integer, unlike AssetVersionMasters.Type, which is cast to an enum.
	/// </summary>
	private int						m_type;
	private string					m_reference_url;
	private string					m_image_file_name;
	private string					m_title;
	private string					m_description;
	/// <summary>
	/// Read separately from the open and close times; conversion does not compare or order the
	/// three.
	/// </summary>
	private DateTime				m_publish_datetime;
	private DateTime				m_open_datetime;
	private DateTime				m_close_datetime;
	/// <summary>
	/// Raw integer as received; no row is dropped because of it.
	/// </summary>
	private int						m_viewable_flag;
	
	// constructor
	public InformationMasters()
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
	
	public string ReferenceUrl{
		get{
			return m_reference_url;
		}
	}

	public string ImageFileName{
		get{
			return m_image_file_name;
		}
	}
	
	public string Title{
		get{
			return m_title;
		}
	}

	public string Description{
		get{
			return m_description;
		}
	}
	
	public DateTime PublishDatetime{
		get{
			return m_publish_datetime;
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
	
	public int ViewableFlag{
		get{
			return m_viewable_flag;
		}
	}
			
	public static string FilePath{
		get{
			return "information";
		}
    }
	
	// 変換
	public static InformationMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "information_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		// The result has exactly as many slots as the list has entries, and the loop below fills
		// each one.
		InformationMasters[] reward_masters_model = new InformationMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			InformationMasters model = new InformationMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_type = WWWReceivedBaseModel.GetInteger( d, "type" );
			model.m_reference_url = WWWReceivedBaseModel.GetString( d, "reference_url" );
			model.m_image_file_name = WWWReceivedBaseModel.GetString( d, "image_file_name" );
			model.m_title = WWWReceivedBaseModel.GetString( d, "title" );
			model.m_description = WWWReceivedBaseModel.GetString( d, "description" );
			model.m_publish_datetime = WWWReceivedBaseModel.GetDateTime( d, "publish_datetime" );
			model.m_open_datetime = WWWReceivedBaseModel.GetDateTime( d, "open_datetime" );
			model.m_close_datetime = WWWReceivedBaseModel.GetDateTime( d, "close_datetime" );
			model.m_viewable_flag = WWWReceivedBaseModel.GetInteger( d, "viewable_flag" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
