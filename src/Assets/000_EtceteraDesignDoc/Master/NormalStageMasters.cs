/*
 * Converts the "normal_stage_masters" list of a received dictionary into stage records built on
 * StageMastersBase, adding two sale ids kept as strings. Unlike EventStageMasters, it reads no
 * open or close time, reference type or description. The map_id column is split the same way as
 * for event stages.
 */
using System.Collections;
using System.Collections.Generic;

// ユーザー通常ステージマスタラッパー
public class NormalStageMasters : StageMastersBase, IIDHolder, IMaster<NormalStageMasters>
{
	/// <summary>
	/// Kept as the text read by GetString, not parsed into a number.
	/// </summary>
	private string			m_android_stone_sale_masters_id;
	private string			m_app_stone_sale_masters_id;
	
	// constructor
	public NormalStageMasters()
	{
	}

	public string AndroidStoneSaleMastersId{
		get{
			return m_android_stone_sale_masters_id;
		}
	}

	public string AppStoneSaleMastersId{
		get{
			return m_app_stone_sale_masters_id;
		}
	}
	
	public static string FilePath{
		get{
			return "normal_stage";
		}
    }
	
	// 変換
	public static NormalStageMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "normal_stage_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		NormalStageMasters[] reward_masters_model = new NormalStageMasters[ reward_masters_num ];
		
		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			NormalStageMasters model = new NormalStageMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_layout_no = WWWReceivedBaseModel.GetInteger( d, "layout_no" );
			int map_id = WWWReceivedBaseModel.GetInteger( d, "map_id" );

			// For example, 5007 gives map id 5 and BGM asset id 7, and any value below 1000 gives
			// map id 0.
			model.m_map_id = map_id / 1000;
			model.m_bgm_asset_id = map_id % 1000;

			model.m_reward_masters_id = WWWReceivedBaseModel.GetInteger( d, "reward_masters_id" );
			model.m_spend_heart = WWWReceivedBaseModel.GetInteger( d, "spend_heart" );
			model.m_version = WWWReceivedBaseModel.GetInteger( d, "version" );
			model.m_file_name = WWWReceivedBaseModel.GetString( d, "file_name" );
			model.m_android_stone_sale_masters_id = WWWReceivedBaseModel.GetString( d, "android_stone_sale_masters_id" );
			model.m_app_stone_sale_masters_id = WWWReceivedBaseModel.GetString( d, "app_stone_sale_masters_id" );
			
			

			reward_masters_model[ i ] = model;
		}		
		
		
		return reward_masters_model;
    }
	/// <summary>
	/// Forwards IIDHolder.Id to the Id reached through the base class, so the interface and this.Id
	/// return the same value.
	/// </summary>
	int IIDHolder.Id
	{
		get{return this.Id;}
	}
}
