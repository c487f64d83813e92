/// <summary>
/// Tracks two currency balances, sapphires and coins, each split into a purchased part and a free
/// part stored in a PurchaseStatusData record, and notifies subscribers of changes. Consuming takes
/// from the purchased part first and the rest from the free part. Coins can also be reserved: the
/// reserve is kept apart from the stored balances, and coin notifications report the total minus
/// the reserve. Sapphire notifications report the plain total.
/// </summary>
public class PurchaseStatus : IPlayData
{
	//========================================
	// メンバ変数
	//========================================
	// 課金データ
	GameSaveData.PurchaseStatusData m_data;
	
	// 月額課金額
	int m_monthly_payments;

	// 予約コイン
	int m_rsv_use_coin = 0;

	//========================================
	// デリゲート宣言
	//========================================
	// サファイア残高変更時
	public delegate void OnChangeSapphireNum(int _now_sapphire);
	// コイン残高変更時
	public delegate void OnChangeCoinNum(int _now_coin);

	//========================================
	// イベント
	//========================================
	event OnChangeSapphireNum m_change_sapphire_num_evt = null;
	event OnChangeCoinNum m_change_coin_num_evt = null;

	//========================================
	// 定数(外部からアクセスする場合はここで指定した数値になります)
	//========================================
	public enum eObtainType {
		PURCHASE = 0,	// 購入したもの
		FREE,			// 無料で入手可能なもの
	}

	//========================================
	// プロパティ
	//========================================
	public GameSaveData.PurchaseStatusData Data
	{
		get { return m_data; }
		set { m_data = value; }
	}

	public int MonthlyPayments
	{
		get { return m_monthly_payments; }
		set { m_monthly_payments = value; }
	}

	public int SapphireNum
	{
		get{ return m_data.NowBuySapphire + m_data.NowFreeSapphire;}
	}
	
	public int BuySapphire
	{
		get{ return m_data.NowBuySapphire;}
		private set{ m_data.NowBuySapphire = value;}
	}

	public int FreeSapphire
	{
		get{ return m_data.NowFreeSapphire;}
		private set{ m_data.NowFreeSapphire = value;}
	}

	public int CoinNum
	{
		get{ return m_data.NowBuyCoin + m_data.NowFreeCoin;}
	}

	// 予約分を含んだコイン数
	public int CoinNumIncludeUseReserved
	{
		// Example: 30 coins with 10 reserved reads 20, while the stored balances stay at 30 until
		// a consume.
		get{ return CoinNum - m_rsv_use_coin; }
	}

	public int BuyCoin
	{
		get{ return m_data.NowBuyCoin;}
		private set{ m_data.NowBuyCoin = value;}
	}
	
	public int FreeCoin
	{
		get{ return m_data.NowFreeCoin;}
		private set{ m_data.NowFreeCoin = value;}
	}

	// 予約コイン数
	public int UseReservedCoin
	{
		get{ return m_rsv_use_coin;}
	}

	//========================================
	// パブリック関数
	//========================================
	// 初期化
	public void Initialize()
	{
		m_data = new GameSaveData.PurchaseStatusData();
	}

	// 課金データを設定
	public void SetData(GameSaveData.PurchaseStatusData _dat)
	{
		// Totals are recomputed from the record on every read, so replacing it changes them at
		// once without firing any event.
		m_data = _dat;
	}

	// サファイアの残高変更イベント追加
	public void AddChangeSapphireNumEvent(OnChangeSapphireNum _evt)
	{
		// Combines with +=, so several handlers can subscribe; subscribing the same delegate twice
		// makes it run twice.
		m_change_sapphire_num_evt += _evt;
	}

	// サファイアの残高変更イベント削除
	public void RemoveChangeSapphireNumEvent(OnChangeSapphireNum _evt)
	{
		m_change_sapphire_num_evt -= _evt;
	}

	// サファイアの残高変更イベント実行
	void ExecuteChangeSapphireNumEvent(int _num)
	{
		// The null check covers the case where every handler has been removed.
		if (m_change_sapphire_num_evt != null) {
			m_change_sapphire_num_evt(_num);
		}
	}

	// コインの残高変更イベント追加
	public void AddChangeCoinNumEvent(OnChangeCoinNum _evt)
	{
		m_change_coin_num_evt += _evt;
	}
	
	// コインの残高変更イベント削除
	public void RemoveChangeCoinNumEvent(OnChangeCoinNum _evt)
	{
		m_change_coin_num_evt -= _evt;
	}
	
	// コインの残高変更イベント実行
	void ExecuteChangeCoinNumEvent(int _num)
	{
		if (m_change_coin_num_evt != null) {
			m_change_coin_num_evt(_num);
		}
	}
	
	// サファイアの設定
	public void SetSapphire(int _num, eObtainType _type)
	{
		int before = SapphireNum;

		if (_type == eObtainType.PURCHASE) {
			// 購入したもをセット
			BuySapphire = _num;
		} else {
			// 無料で入手可能なものをセット
			FreeSapphire = _num;
		}

		// 変化のあるときだけ通知
		int after = SapphireNum;
		// Only a change in the total notifies, so setting the free part from 5 to 5 sends nothing.
		if (after != before) {
			ExecuteChangeSapphireNumEvent(after);	
		}
	}

	// サファイアの設定
	public void SetSapphire(APIStructures.UserStones _user_stones)
	{
		// Sets the purchased count and then the free count, so one server update can raise two
		// sapphire events, the first carrying an in-between total.
		SetSapphire(_user_stones.PossessNumber,		eObtainType.PURCHASE);
		SetSapphire(_user_stones.PossessNumberFree,	eObtainType.FREE);
	}
	
	// サファイアの設定
	public void AddSapphire(int _num, eObtainType _type)
	{
		int set_num = 0;
		
		if (_type == eObtainType.PURCHASE) {
			// Adds to the chosen part and passes the sum to SetSapphire, which does the change
			// check and the notification.
			set_num = BuySapphire + _num;
		} else {
			set_num = FreeSapphire + _num;
		}
		
		SetSapphire(set_num, _type);
	}

	// サファイアの消費
	public bool ConsumeSapphire(int _num)
	{
		// Non-positive requests and requests above the combined total leave the balances unchanged
		// and return false.
		if (_num <= 0 || _num > SapphireNum) {
			return false;
		}

		// 要求した数値のサファイアを消費
		int request_num = _num;

		// 購入したものから消費
		int buy_sapphire_num = BuySapphire;
		// Example: 3 purchased and 10 free, consume 5. The purchased part goes to 0 and the other
		// 2 come from the free part, leaving 8.
		if (buy_sapphire_num >= request_num) {
			// 購入したものだけで要求を満たせるので減算して終了
			BuySapphire -= request_num;
		} else {
			// 購入したものだけでは要求を満たせないので、購入分：０無料分：ー残数で終わる
			request_num -= buy_sapphire_num;
			BuySapphire = 0;
			FreeSapphire -= request_num;
		}

		// Unlike SetSapphire, a successful consume always notifies.
		ExecuteChangeSapphireNumEvent(SapphireNum);

		return true;
	}
	
	// コインの設定
	public void SetCoin(int _num, eObtainType _type)
	{
		int before = CoinNum;
		
		if (_type == eObtainType.PURCHASE) {
			// 購入したものセット
			BuyCoin = _num;
		} else {
			// 無料で入手可能セット
			FreeCoin = _num;
		}
		
		// 変更のある時だけ通知
		int after = CoinNum;
		if (after != before) {
			// Coin listeners receive the reserve-adjusted total, not CoinNum.
			ExecuteChangeCoinNumEvent(CoinNumIncludeUseReserved);	
		}
	}
	
	// コインを設定
	public void AddCoin(int _num, eObtainType _type)
	{
		int set_num = 0;
		
		if (_type == eObtainType.PURCHASE) {
			set_num = BuyCoin + _num;
		} else {
			set_num = FreeCoin + _num;
		}
		
		SetCoin(set_num, _type);
	}
	
	// コインの消費
	public bool ConsumeCoin(int _num)
	{
		// The check uses CoinNum, so coins held by a reservation still count as available here.
		if (_num <= 0 || _num > CoinNum) {
			return false;
		}
		
		// 要求した数値のコインを消費
		int request_num = _num;
		
		// 購入したものから消費
		int buy_coin_num = BuyCoin;
		// Same order as for sapphires: 4 purchased and 6 free, consume 7, leaves 0 and 3.
		if (buy_coin_num >= request_num) {
			// 購入したものだけで要求を満たせるので減算して終了
			BuyCoin -= request_num;
		} else {
			// 購入したものだけでは要求を満たせないので、購入分：０無料分：ー残数で終わる
			request_num -= buy_coin_num;
			BuyCoin = 0;
			FreeCoin -= request_num;
		}
		
		ExecuteChangeCoinNumEvent(CoinNumIncludeUseReserved);
		
		return true;
	}

	// コインの予約
	public void AddReserveCoin(int _num)
	{
		// Reservations add up across calls, and every call sends a notification.
		m_rsv_use_coin += _num;
		// 予約分を含むコイン数が変更されるので変更通知
		ExecuteChangeCoinNumEvent(CoinNumIncludeUseReserved);
	}

	// コインの予約解除
	public void ClearReserveCoin()
	{
		// Nothing is sent when no coins are reserved.
		if (m_rsv_use_coin == 0) {
			return;
		}
		
		m_rsv_use_coin = 0;
		// 予約分を含むコイン数が変更されるので変更通知
		ExecuteChangeCoinNumEvent(CoinNumIncludeUseReserved);
	}
}
