namespace GameSaveData
{
	/// <summary>
	/// Paid and free amounts are kept as separate counters for both sapphires and coins. No range
	/// or overflow checks are made here.
	/// </summary>
	public class PurchaseStatusData
	{
		///<summary>
		///現在の購入してサファイア数
		///</summary>
		private int m_now_buy_sapphire;
		
		///<summary>
		///現在のフリーサファイア数
		///</summary>
		private int m_now_free_sapphire;
		
		///<summary>
		///現在の購入してコイン数
		///</summary>
		private int m_now_buy_coin;
		
		///<summary>
		///現在のフリーコイン数
		///</summary>
		private int m_now_free_coin;
		
		///<summary>
		///現在の購入してサファイア数
		///</summary>
		public int NowBuySapphire
		{
			get{ return m_now_buy_sapphire;}
			set{ m_now_buy_sapphire = value;}
		}

		///<summary>
		///現在のフリーサファイア数
		///</summary>
		public int NowFreeSapphire
		{
			get{ return m_now_free_sapphire;}
			set{ m_now_free_sapphire = value;}
		}

		///<summary>
		///現在の購入してコイン数
		///</summary>
		public int NowBuyCoin
		{
			get{ return m_now_buy_coin;}
			set{ m_now_buy_coin = value;}
		}

		///<summary>
		///現在のフリーコイン数
		///</summary>
		public int NowFreeCoin
		{
			get{ return m_now_free_coin;}
			set{ m_now_free_coin = value;}
		}
    }
}
