/*
 * Turns the "asset_version_masters" list of a received dictionary into an array of read-only
 * records, one per list entry and in list order. The private fields are written only by the static
 * CovertToModel, so a record made with the public constructor keeps default values (0 and null).
 */
using System.Collections;
using System.Collections.Generic;
using System;

// ユーザーアセットバージョンマスタラッパー
public class AssetVersionMasters : IIDHolder, IMaster<AssetVersionMasters>
{
	private int						m_id;
	/// <summary>
	/// Holds whatever integer the data carried, because casting an int to an enum does not check
	/// that a matching member exists.
	/// </summary>
	private AssetVersionConfig.eAssetType	m_type;
	private int						m_asset_id;
	private int						m_version;
	private string					m_file_name;
	private string					m_description;
	
	// constructor
	public AssetVersionMasters()
	{
	}
	
	public int Id{
		get{
			return m_id;
		}
	}
	
	public AssetVersionConfig.eAssetType Type{
		get{
			return m_type;
		}
	}
	
	public int AssetId{
		get{
			return m_asset_id;
		}
	}
	
	public int Version{
		get{
			return m_version;
		}
	}
	
	public string FileName{
		get{
			return m_file_name;
		}
	}
	
	public string Description{
		get{
			return m_description;
		}
	}
	
	/// <summary>
	/// A fixed name that differs from the dictionary key "asset_version_masters" that CovertToModel
	/// reads.
	/// </summary>
	public static string FilePath{
		get{
			return "asset_version";
		}
    }
	
	// 変換
	public static AssetVersionMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "asset_version_masters")as IList;
		// The key must be present and hold a list; if the lookup yields no IList, the as-cast
		// gives null and Count throws.
		int reward_masters_num = reward_masters_list.Count;
		AssetVersionMasters[] reward_masters_model = new AssetVersionMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			AssetVersionMasters model = new AssetVersionMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_type = (AssetVersionConfig.eAssetType)WWWReceivedBaseModel.GetInteger( d, "type" );
			model.m_asset_id = WWWReceivedBaseModel.GetInteger( d, "asset_id" );
			model.m_version = WWWReceivedBaseModel.GetInteger( d, "version" );
			model.m_file_name = WWWReceivedBaseModel.GetString( d, "file_name" );
			model.m_description = WWWReceivedBaseModel.GetString( d, "description" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
