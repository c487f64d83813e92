/*
 * Converts the "gate_masters" list of a received dictionary into read-only gate rows, one per
 * entry in list order, each holding a stone count plus star and coin counts.
 */
using System.Collections;
using System.Collections.Generic;

// ユーザー関所使用に於けるマスタ
public class GateMasters : IIDHolder, IMaster<GateMasters>
{
	private int				m_id;
	/// <summary>
	/// These counts are stored as received; conversion does not check their ranges or compare them
	/// with anything.
	/// </summary>
	private int				m_use_stone_number;
	private int				m_need_star_number;
	private int				m_need_coin_number;
	
	// constructor
	public GateMasters()
	{
	}
	
	public int Id{
		get{
			return m_id;
		}
	}
	
	public int UseStoneNumber{
		get{
			return m_use_stone_number;
		}
	}
	
	public int NeedStarNumber{
		get{
			return m_need_star_number;
		}
	}
	
	public int NeedCoinNumber{
		get{
			return m_need_coin_number;
		}
	}	
	
	public static string FilePath{
		get{
			return "gate";
		}
    }
	
	// 変換
	public static GateMasters[] CovertToModel( IDictionary dict )
	{
		// If no list is stored under this key, the as-cast yields null and the following Count
		// throws.
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "gate_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		// An empty list gives an empty array rather than null.
		GateMasters[] reward_masters_model = new GateMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			GateMasters model = new GateMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_use_stone_number = WWWReceivedBaseModel.GetInteger( d, "use_stone_number" );
			model.m_need_star_number = WWWReceivedBaseModel.GetInteger( d, "need_star_number" );
			model.m_need_coin_number = WWWReceivedBaseModel.GetInteger( d, "need_coin_number" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
