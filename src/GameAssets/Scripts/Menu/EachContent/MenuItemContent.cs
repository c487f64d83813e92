/*
 * Purchase window for a puzzle item paid in sapphires, with an extra offer to extend the undo
 * count. Setup fills the labels from the item master and the system text. Each buy button goes
 * through GameUtility.CheckAndBuySapphire and, only on a positive result, posts the purchase and
 * closes the window without waiting for the reply. A successful item purchase replaces the
 * sapphire balance and the inventory with the server's values, then uses the item at once if any
 * is held. A successful undo purchase stores the new undo count in player data and in the puzzle
 * manager.
 */
using UnityEngine;

public class MenuItemContent : MenuContentBase
{
    [SerializeField]
    private Objects m_Objects;

    private int m_item_id;
    private PuzzleItemConfig.eItemType m_itemType;
    private int m_need_sapphire;

    /// <summary>
    /// The undo count shown in the extension offer message.
    /// </summary>
    private int m_undo_extend_num = 5;

    void OnButtonClick(CommonButton.ClickArg _arg)
    {
        GameUtility.CheckAndBuySapphire(m_need_sapphire, (bool x) =>
            {
                if (x)
                {
                    PostBuyPuzzleItem();
                    Close(1);
                }
            }
        );
    }

    void OnButtonClickBuyUndoOffset(CommonButton.ClickArg _arg)
    {
        // The undo extension has a fixed price of 80 sapphires, the same value Setup writes on its
        // label.
        GameUtility.CheckAndBuySapphire(80, (bool x) =>
            {
                if (x)
                {
                    PostBuyUndoFeature();
                    Close(1);
                }
            }
        );
    }

    public void Setup(int _item_id, PuzzleItemConfig.eItemType _itemType, int _need_sapphire)
    {
        m_item_id = _item_id;
        m_itemType = _itemType;
        m_need_sapphire = _need_sapphire;

        //個数は設定をみてー
        PuzzleItemMasters data = GameDataManager.PuzzleItemMaster.SearchData(m_item_id);
        // With no master entry, Setup returns before any label is set, although the item ID, type
        // and price are already stored.
        if (data == null) { return; }

        m_Objects.LabelItemName.text = GameDataManager.SystemText.SearchTextString("item_name", (int)_itemType);

        // The same sprite name is used for the window icon, the buy button and the undo extension
        // button.
        string prefectNum = GetItemSpriteName(m_itemType);

        m_Objects.SpriteItemIcon.spriteName = prefectNum;

        m_Objects.LabelItemExplain.text = GameDataManager.SystemText.SearchTextString("win_cnt_pzl_shop", (int)_itemType);

        m_Objects.SpriteButtonItemIcon.spriteName = prefectNum;

        string text = GameDataManager.SystemText.SearchTextString("win_cnt_shop", 3);
        // The shop texts are format strings: index 3 takes the pack size and index 4 takes the
        // sapphire cost.
        m_Objects.LabelSetNum.text = string.Format(text, data.UnitsPurchased);

        string text2 = GameDataManager.SystemText.SearchTextString("win_cnt_shop", 4);
        m_Objects.LabelSapphireCount.text = string.Format(text2, m_need_sapphire);

        // The undo offer appears only for the Undo item, and only while the player's undo count is
        // zero or less.
        bool isUndo = (_itemType == PuzzleItemConfig.eItemType.Undo) && !(PlayData.PlayerData.UndoNum > 0);
        m_Objects.ObjBuyUndoOffsetButton.SetActive(isUndo);

        if (isUndo)
        {
            m_Objects.SpriteUndoExtendButtonItemIcon.spriteName = prefectNum;

            string text3 = GameDataManager.SystemText.SearchTextString("win_cnt_shop", 7);
            m_Objects.LabelUndoExtendMessage.text = string.Format(text3, m_undo_extend_num);

            m_Objects.LabelUndoExtendSapphireCount.text = string.Format(text2, 80);
        }
    }

    string GetItemSpriteName(PuzzleItemConfig.eItemType _type)
    {
        string ret = string.Empty;

        // The type value is zero-padded to three digits; for example, a type value of 7 gives
        // "Item007".
        ret = string.Format("Item{0:D3}",(int)_type);

        return ret;
    }

    void PostBuyPuzzleItem()
    {
        ConnectionClient connection = new ConnectionClient();
        BuyPuzzleItemPost post = new BuyPuzzleItemPost();
        post.OnReceivedResponseEvent = connection.OnReceivedPostResult;
        post.SetPuzzleItemMastersID(m_item_id);
        connection.OnSuccessEvent = OnSuccess;
        connection.OnCancelEvent = OnCancel;

        connection.WWWPost(post, post, true, 1f);
    }

    void OnSuccess(WWWReceivedBaseModel _receive)
    {
        BuyPuzzleItemReceived re = _receive as BuyPuzzleItemReceived;
        if (re == null) { return; }

        PlayData.PurchaseStatus.SetSapphire(re.UserStones);
        PlayData.ItemInventory.SetItemAll(re.UserPuzzleItemList);

        // The bought item is used immediately, unless the returned inventory holds none of it.
        if (PlayData.ItemInventory.GetItemNum(m_item_id) > 0)
        {
            PuzzleManager.GetInstance().UseItem(m_item_id);
        }
    }

    void OnCancel(WWWReceivedBaseModel _receive)
    {
    }

    void OnOffline()
    {
        PuzzleItemMasters data = GameDataManager.PuzzleItemMaster.SearchData(m_item_id);

        PlayData.ItemInventory.Add(data.Id, data.UnitsPurchased);

        //サファイア減少
        PlayData.PurchaseStatus.ConsumeSapphire(0);

        if (PlayData.ItemInventory.GetItemNum(m_item_id) > 0)
        {
            PuzzleManager.GetInstance().UseItem(m_item_id);
        }
    }

    void PostBuyUndoFeature()
    {
        ConnectionClient connection = new ConnectionClient();
        BuyUndoFeaturePost post = new BuyUndoFeaturePost();
        post.OnReceivedResponseEvent = connection.OnReceivedPostResult;

        connection.OnSuccessEvent = OnSuccessBuyUndoFeature;
        connection.OnCancelEvent = OnCancelBuyUndoFeature;

        connection.WWWPost(post, post, true, 1f);
    }

    void OnSuccessBuyUndoFeature(WWWReceivedBaseModel _receive)
    {
        BuyUndoFeatureReceived receive = _receive as BuyUndoFeatureReceived;
        if (receive == null) { return; }

        PlayData.PlayerData.UndoNum = receive.UndoNum;
        PuzzleManager.GetInstance().ExtendUndoNum = receive.UndoNum;

        PlayData.PurchaseStatus.SetSapphire(receive.UsetStones);
    }

    void OnCancelBuyUndoFeature(WWWReceivedBaseModel _receive)
    {
    }

    void OnOfflineBuyUndoFeature()
    {
        PlayData.PlayerData.UndoNum = m_undo_extend_num;
    }

    [System.Serializable]
    class Objects
    {
        public UILabel LabelItemName;

        public UISprite SpriteItemIcon;
        
        public UILabel LabelItemExplain;
        
        public UISprite SpriteButtonItemIcon;

        public UILabel LabelSetNum;

        public UILabel LabelSapphireCount;

        public GameObject ObjBuyUndoOffsetButton;

        public UISprite SpriteUndoExtendButtonItemIcon;

        public UILabel LabelUndoExtendMessage;

        public UILabel LabelUndoExtendSapphireCount;
    }
}
