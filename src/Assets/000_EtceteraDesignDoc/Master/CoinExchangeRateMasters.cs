/*
 * Converts the "coin_exchange_rate_masters" list of a received dictionary into read-only rate
 * records, one per entry in list order, each pairing a stone count with a coin count.
 */
using System.Collections;
using System.Collections.Generic;

// ユーザーコイン（靴）交換レートマスタラッパー
public class CoinExchangeRateMasters : IIDHolder, IMaster<CoinExchangeRateMasters>
{
	private int				m_id;
	/// <summary>
	/// Paired with m_get_coin_number from the same row; conversion does not check either value for
	/// zero or sign.
	/// </summary>
	private int				m_use_stone_number;
	private int				m_get_coin_number;
	
	// constructor
	public CoinExchangeRateMasters()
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
	
	public int GetCoinNumber{
		get{
			return m_get_coin_number;
		}
	}	
	
	/// <summary>
	/// Static, so it can be read without building any record.
	/// </summary>
	public static string FilePath{
		get{
			return "coin_exchange_rate";
		}
    }
	
	// 変換
	public static CoinExchangeRateMasters[] CovertToModel( IDictionary dict )
	{
		IList reward_masters_list = WWWReceivedBaseModel.GetList(dict, "coin_exchange_rate_masters")as IList;
		int reward_masters_num = reward_masters_list.Count;
		// An empty list gives an empty array, not null.
		CoinExchangeRateMasters[] reward_masters_model = new CoinExchangeRateMasters[ reward_masters_num ];

		for(int i = 0; i < reward_masters_num; i++)
		{
			IDictionary d = reward_masters_list[ i ] as IDictionary;
			CoinExchangeRateMasters model = new CoinExchangeRateMasters();
			model.m_id = WWWReceivedBaseModel.GetInteger( d, "id" );
			model.m_use_stone_number = WWWReceivedBaseModel.GetInteger( d, "use_stone_number" );
			model.m_get_coin_number = WWWReceivedBaseModel.GetInteger( d, "get_coin_number" );
			reward_masters_model[ i ] = model;
		}		


		return reward_masters_model;
    }
}
