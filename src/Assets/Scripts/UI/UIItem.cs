/*
 * A puzzle item button. Setup sets the item id, sprite, owned count and extra puzzle count, and
 * picks an enable check by item type. Start subscribes to inventory and puzzle item count changes,
 * and OnDestroy unsubscribes. Each frame, Update runs the enable check and sets the button's
 * touchability. A click uses the item when the owned plus extra count is positive, and otherwise
 * opens the shop window.
 */
using System;
using UnityEngine;

public class UIItem : MonoBehaviour 
{
	[SerializeField] UISprite m_SpiteItem = null;

	[SerializeField] UILabel m_LabelNum = null;
    [SerializeField] UILabel m_LabelNumWithExtend = null;

	[SerializeField] UILabel m_LabelExtendNum = null;  // 拡張所持数
	
	[SerializeField] CommonButton m_Button = null;

    int m_item_id;

	private delegate bool CheckEnable();
    private CheckEnable m_check_dlg;

	void Awake()
	{
		// Stays 0 until Setup runs, so the count that Start reads belongs to whatever id is set at
		// that moment.
		m_item_id = 0;
	}

    void Start()
	{
		SetItemNum(PlayData.ItemInventory.GetItemNum(m_item_id));
		
		// アイテム個数推移の通知
        PlayData.ItemInventory.AddChangeItemNumEvent(this.UpdateItemNum);

		// パズルの拡張アイテム増減.
        PuzzleManager.GetInstance().AddChangeExtendPuzzleItemNumEvent(this.UpdateExtendItemNum);
	}
	
	void OnDestroy()
	{
        PlayData.ItemInventory.RemoveChangeItemNumEvent(this.UpdateItemNum);

        PuzzleManager manager = PuzzleManager.GetInstance();
        // The PuzzleManager instance may already be gone during teardown. Unsubscribing only when
        // it exists avoids a null access.
        if (manager != null)
        {
            PuzzleManager.GetInstance().RemoveChangeExtendPuzzleItemNumEvent(this.UpdateExtendItemNum);
        }

	}

	void OnClickButtonItem(CommonButton.ClickArg _arg)
	{
        // アイテム使用可否判定.
        TryItemUse();
	}
	
	//-----------------------------------
	
	public void Setup(int _item_id, int _num)
	{
	    m_item_id = _item_id;
		SetItemSprite(_item_id);
		SetItemNum(_num);
		SetExtendItemNum(PuzzleManager.GetInstance().GetExtendPuzzleItemNum(_item_id));

        this.SetCheckEnableDelegate(_item_id);
	}
	

    /// <summary>
	/// アイテムのスプライト設定.
	/// </summary>
	private void SetItemSprite(int _item_id)
	{
        m_SpiteItem.spriteName = PuzzleItemConfig.CreateSpriteName(_item_id);
	}

    /// <summary>
    /// アイテム数更新.
    /// </summary>
    private void UpdateItemNum(int _id, int _num)
    {
        // Count events are sent for every item, so events for other ids are ignored.
        if (m_item_id != _id)
        {
            // IDが違う.
            return;
        }
        SetItemNum(_num);
    }

    /// <summary>
    /// 拡張アイテム数更新.
    /// </summary>
    private void UpdateExtendItemNum(int _id, int _num)
    {
        if (m_item_id != _id)
        {
            // IDが違う.
            return;
        }
		SetExtendItemNum(_num);
    }

	/// <summary>
	/// アイテムの個数設定.
	/// </summary>
	private void SetItemNum(int _num)
	{
        // A count of zero or less shows the buy text. The extend label always shows the raw
        // number; for example 0 gives the buy text here and "0" there.
        string numText = _num > 0 ? _num.ToString() : GameDataManager.SystemText.SearchTextString("pzlitem_buy_number", 0);	// 購入.

		m_LabelNum.text = numText;
        m_LabelNumWithExtend.text = _num.ToString();    // 拡張所持込の表示
	}
	

	/// <summary>
	/// 追加アイテムの個数設定.
	/// </summary>
	private void SetExtendItemNum(int _num)
	{
		// Example: 2 extra items give "+2", and the buy/count label is swapped for the
		// plain-number label. With 0 extra items the extend labels are hidden.
		bool visible = _num > 0;

        if (visible)
        {
            m_LabelExtendNum.text = string.Format("+{0}", _num.ToString());
        }

		m_LabelExtendNum.gameObject.SetActive(visible);

        // 拡張アイテムがあれば非表示
        m_LabelNum.gameObject.SetActive(!visible);
        m_LabelNumWithExtend.gameObject.SetActive(visible);
	}


    //--------------------------------------------
    // アイテム使用可否判定　
    
    
    /// <summary>
    /// 使用可否判定関数群の登録
    /// </summary>
    private void SetCheckEnableDelegate(int _item_id)
    {
        PuzzleItemMasters item = GameDataManager.PuzzleItemMaster.SearchData(_item_id);
        // An unknown item leaves m_check_dlg unset, so UpdateEnable never changes the button's
        // touchability.
        if (item == null)
        {
            return;
        }

        // Undo and GetNumber are checked first. Other types get a check only when they name an
        // appearance gimmick, and without one no check is registered.
        if (item.Type == PuzzleItemConfig.eItemType.Undo)
        {
            // Undo.
            this.m_check_dlg = CheckEnable_Undo;
        }
        else if (item.Type == PuzzleItemConfig.eItemType.GetNumber)
        {
            // GetNumber.
            this.m_check_dlg = CheckEnable_GetNumber;
        }
        else if (item.AppearanceConditionGimmick != 0)
        {
            // ギミック存在.
            this.m_check_dlg = CheckEnable_DependGimmick;
        }


    }

    /// <summary>
    /// 使用可否判定 - Undo.
    /// 前提として、パズルが動いてない
    /// </summary>
    /// <returns></returns>
    private bool CheckEnable_Undo()
    {
        return PuzzleManager.GetInstance().IsEnableUndo;
    }

    /// <summary>
    /// 使用可否判定 - GetNumber.
    /// </summary>
    /// <returns></returns>
    private bool CheckEnable_GetNumber()
    {
        PuzzleManager manager = PuzzleManager.GetInstance();

        // タマごと入手するギミックが存在するのに、イモビライズされていない状態なら
        return manager.IsNeedNumberbBall() && !manager.IsGatheredNumberbBall();
    }

    /// <summary>
    /// 使用可否　-　ギミック存在
    /// </summary>
    /// <returns></returns>
    private bool CheckEnable_DependGimmick()
    {
        // The master data is looked up on each call, which means every frame through Update.
        PuzzleItemMasters data = GameDataManager.PuzzleItemMaster.SearchData(m_item_id);
        if (data == null)
        {
            return false;
        }

        bool result = AbstractManager<PuzzleStageController>.GetInstance().IsExistPuzzleObject(data.AppearanceConditionGimmick);
        return result;
    }

    /// <summary>
    /// 使用操作
    /// </summary>
    private void TryItemUse()
    {
        // Inventory and puzzle extra counts are summed. Example: 0 owned plus 1 extra gives 1, so
        // the item is used rather than bought.
        int num = PlayData.ItemInventory.GetItemNum(m_item_id) + PuzzleManager.GetInstance().GetExtendPuzzleItemNum(m_item_id);
        if (num > 0)
        {
            // 使用.
            UseItem();
        }
        else
        {
            ShowBuyWindow(m_item_id);

        }
    }
    
    /// <summary>
    /// 購入ウィンドウ
    /// </summary>
    private void ShowBuyWindow(int _item_id)
    {
        PuzzleItemMasters puzzle_item_maseter = GameDataManager.PuzzleItemMaster.SearchData(_item_id);
        if (puzzle_item_maseter == null)
        {
            return;
        }
        
        // The shop window's content is set up with the item id, its type and its stone cost.
        MenuUtil.ShowMenu(
            new MenuUtil.CommonWindowSetting
            {
                cont_id = "win_cnt_ItemShop",
                on_setup = (x) =>
                {
                    MenuItemContent itemcontent = x.window_content.GetComponent<MenuItemContent>();
                    if (itemcontent != null)
                    {
                        itemcontent.Setup(_item_id, puzzle_item_maseter.Type, puzzle_item_maseter.SpendStoneNumber);
                    }
                },
            }
        );

    }

    /// <summary>
    /// アイテム使用
    /// </summary>
    private void UseItem()
    {
        //--------------------------------------------------
        // 有効化されたので、使用する.
        PuzzleManager.GetInstance().UseItem(m_item_id);
    }
    
    void Update()
    {
        UpdateEnable();
    }

    /// <summary>
    /// 有効化.
    /// </summary>
    private void UpdateEnable()
    {
        if (m_check_dlg == null)
        {
            // 判定関数未登録.
            return;
        }

        bool is_enable = this.m_check_dlg();

        // 判定必要時のみ.
        if (is_enable == m_Button.IsPermitedInside())
        {
            return;
        }

        m_Button.IsTouchable = is_enable;
    }
}
