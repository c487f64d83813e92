/*
 * Sapphire shop window. Start requests the product list from the server; a successful response
 * feeds Setup, and a cancel closes the window. For players under 20, Setup marks each product
 * buyable only while its price fits the monthly spending left for their age bracket. Selecting a
 * product starts a store purchase unless the held sapphire count has already reached the cap. A
 * successful purchase adds the price to the monthly total and recomputes which products are
 * buyable.
 */
using System.Linq;

using UnityEngine;

public class MenuCrystalContent : MenuConveyorContentBase<APIStructures.ProductInfoSapphire, ShopItemSapphire>
{
    private APIStructures.ProductInfoSapphire m_select;
// 上限金額追加
	private static readonly int LIMIT_SAPPHIRE = 90000;
	
    private APIStructures.ProductInfoSapphire[] m_product_array;

    protected override void OnSelectItem(APIStructures.ProductInfoSapphire _info, ShopItemSapphire _item)
    {
// 上限金額追加
		if (PlayData.PurchaseStatus.SapphireNum >= LIMIT_SAPPHIRE)
		{
            MenuUtil.ShowTextDialog("sapphire_buy_limit", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes);
		}
		else
		{
            m_select = _info;
            RequestBuyStore(_info);
		}
    }

    void OnClickButtonSCTL(CommonButton.ClickArg _arg)
	{
   		Application.OpenURL("http://support.example/contact/sctl.php");
    }

    void OnClickButtonFSM(CommonButton.ClickArg _arg)
    {
        Application.OpenURL("http://support.example/contact/fsm.php");
    }

    void Awake()
    {
        m_select = null;

        m_product_array = null;
    }

    void Start()
    {
        PostGetStoneList();
    }

    private void Setup(APIStructures.ProductInfoSapphire[] _items)
    {
        if (_items == null || _items.Length <= 0) { return; }

        m_product_array = _items;
        
        //保護者の同意が得られているか
        if(PlayData.PlayerData.AgeType != PlayerStatus.eAge.GREATER_EQUAL_20)
        {
            // The limit is looked up with the age-type value as the parameter index. For example,
            // a limit of 3000 with 2500 already paid leaves 500, so a 500 product stays buyable
            // and a 1000 product is grayed out. Players 20 and over keep the IsBuyable values sent
            // by the server.
            int limit = GameDataManager.ParamData.SearchParameterInt("payments_limit", (int)PlayData.PlayerData.AgeType);
            int remain = limit - PlayData.PurchaseStatus.MonthlyPayments;
            int product_len = Utility.GetArrayLength(m_product_array);
            
            for (int i = 0; i < product_len; ++i)
            {
                APIStructures.ProductInfoSapphire info = m_product_array[i];

                info.IsBuyable = (info.Price <= remain);
            }
        }

        Init(_items);
    }

    private void RequestBuyStore(APIStructures.ProductInfoSapphire _info)
    {
        // Every listed product ID is passed to the purchase client, not just the chosen one. An
        // empty list is passed as null.
        var ids = from x in m_product_array select x.ProductID;
        string[] product_ids = ids.Count() > 0 ? ids.ToArray() : null;
        
        PurchaseClient purchase = new PurchaseClient(product_ids);
        // m_select was set in OnSelectItem just before this request, and its price is the amount
        // added to the monthly total.
        purchase.OnFinishedPurcahseEvent = (bool _is_success) =>
        {
            if (_is_success)
            {
                PlayData.PurchaseStatus.MonthlyPayments += m_select.Price;
                Setup(m_product_array);
            }
        };

        purchase.Request(_info);
    }

    void PostGetStoneList()
    {
        ConnectionClient connection = new ConnectionClient();
        GetStoneListPost post = new GetStoneListPost();
        post.OnReceivedResponseEvent = connection.OnReceivedPostResult;

        connection.OnSuccessEvent = OnSuccessGetStoneList;
        connection.OnCancelEvent	= OnCancelGetStoneList;

        connection.WWWPost(post, post, true, 1f);
    }

    void OnSuccessGetStoneList(WWWReceivedBaseModel _receive)
    {
        GetStoneListReceived receive = _receive as GetStoneListReceived;

        if (receive == null) { return; }

        Setup(receive.ProductArray);
    }

    void OnCancelGetStoneList(WWWReceivedBaseModel _receive)
    {
        Close(1);
    }

    void OnOfflineGetStoneList()
    {
        APIStructures.ProductInfoSapphire[] product_array =
        {
            new APIStructures.ProductInfoSapphire(1,"10",string.Empty,10,100),
            new APIStructures.ProductInfoSapphire(2,"55",string.Empty,55,500),
            new APIStructures.ProductInfoSapphire(3,"115",string.Empty,115,1000),
            new APIStructures.ProductInfoSapphire(4,"176",string.Empty,176,1500),
            new APIStructures.ProductInfoSapphire(5,"360",string.Empty,360,300),
        };

        Setup(product_array);
    }
}
