/// <summary>
/// Coin shop that exchanges sapphires for coins, using a list of rate entries. Selecting an entry
/// is refused at the coin cap. Otherwise it asks for confirmation when enough sapphires are held,
/// or opens the out-of-sapphire dialog when they aren't. A confirmed choice posts the entry's ID,
/// and the response overwrites free coins, purchased coins and sapphires with the server's values
/// before a completion dialog and sound play. A cancelled request returns to the title scene.
/// </summary>
public class MenuShopContent : MenuConveyorContentBase<CoinExchangeRateMasters, ShopItem>
{
    private CoinExchangeRateMasters m_select_item_info;
// 上限金額追加
	private static readonly int LIMIT_COIN = 900000;

	protected override void OnSelectItem (CoinExchangeRateMasters _info, ShopItem _item)
	{
		if (_info == null) { return; }

		m_select_item_info = _info;

// 上限金額追加
		if (PlayData.PurchaseStatus.CoinNum >= LIMIT_COIN)
		{
            MenuUtil.ShowTextDialog("coin_buy_limit", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes);
		}
		else if (PlayData.PurchaseStatus.SapphireNum >= _info.UseStoneNumber)
		{
            MenuUtil.CommonWindowSetting window = new MenuUtil.CommonWindowSetting
            {
                text_title = GameDataManager.SystemText.SearchTextString("win_cnt_Coin_confirm", 0),// コイン購入
                text_body = string.Format(GameDataManager.SystemText.SearchTextString("win_cnt_Coin_confirm", 1), _info.UseStoneNumber, _info.GetCoinNumber),
	            text_button = GameDataManager.SystemText.SearchTextString("win_cmn", 2),// 購入する
	            is_immediate = true,
	            on_setup = (MenuManager.MenuInfo y) =>
	                       {
	                           CommonWindow win = y.menu as CommonWindow;
	                           if (win != null)
	                           {
	                               win.PopNumYes = 2;// ボタン無効にするダイアログタイムを延長する
	                           }
	                       },
	            on_sel_closed = (bool y) =>
	                            {
	                                // Only the Yes choice sends the request; closing with No
	                                // leaves the balances untouched.
	                                if (y == false) { return; }
	                                PostBuyCoin(_info);
	                            },
	        };
			MenuUtil.ShowMenu(window);
		}
		else
		{
            MenuUtil.ShowEmptySapphire(null, MenuManager.ePriority.IMMEDIATE);
		}
	}

    public void Setup(CoinExchangeRateMasters[] _items)
    {
        if(_items == null || _items.Length <= 0){return;}

        Init(_items);
    }

	private void PostBuyCoin(CoinExchangeRateMasters _info)
	{
        ConnectionClient connection = new ConnectionClient();
        BuyCoinPost post = new BuyCoinPost();
        post.OnReceivedResponseEvent = connection.OnReceivedPostResult;
        connection.OnSuccessEvent = OnSuccess;
        connection.OnCancelEvent = OnCancel;

        post.SetCoinExchangeRateMastersID(_info.Id);

        connection.WWWPost(post, post, true, 1f);
	}

    private void OnSuccess(WWWReceivedBaseModel _receive)
    {
        BuyCoinReceived re = _receive as BuyCoinReceived;
        if(re == null){return;}

        PurchaseStatus st = PlayData.PurchaseStatus;
        // Both coin kinds are set rather than added, so the server's totals replace the local
        // ones.
        st.SetCoin(re.Coin, PurchaseStatus.eObtainType.FREE);
        st.SetCoin(re.CoinExchanged, PurchaseStatus.eObtainType.PURCHASE);
        st.SetSapphire(re.UserStones);

        MenuUtil.ShowTextDialog("win_coin_baught", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes);
        AbstractManager<SoundManager>.GetInstance().PlaySE(107);
    }

    private void OnCancel(WWWReceivedBaseModel _receive)
    {
        NetworkUtility.BackToTitleScene();
    }

    void OnOffline()
    {
        PlayData.PurchaseStatus.AddCoin(m_select_item_info.GetCoinNumber, PurchaseStatus.eObtainType.PURCHASE);

        //サファイア減少
        PlayData.PurchaseStatus.ConsumeSapphire(m_select_item_info.UseStoneNumber);
    }
}
