/*
 * Renders one sapphire product row: the name, the price text for the current app language, and a
 * buyable state. A product that can't be bought is drawn gray, and every child button is made
 * untouchable. A buyable product goes back to white with touchable buttons. The sale tag is always
 * hidden by SetInfo.
 */
using UnityEngine;

public class ShopItemSapphire : ConveyorItemBase<APIStructures.ProductInfoSapphire>
{
    [SerializeField]
    private UILabel m_LabelName;

    [SerializeField]
    private UILabel m_LabelPlice;

    [SerializeField]
    private float m_ItemHeight;
    public float ItemHeight { get { return m_ItemHeight; } }

    [SerializeField]
    private UISprite m_BG;
    [SerializeField]
    private UISprite m_SaleTag;

    [SerializeField]
    private string m_SaleBGName;
    
    private UIWidget[] m_widget_array = null;
    private CommonButton[] m_button_array = null;

    void Start()
    {
        GetReference();
    }

    /// <summary>
    /// The caches are filled lazily and only once, so SetBuyable can run from SetInfo even before
    /// Start. Passing true also collects inactive children, so hidden parts are tinted too.
    /// </summary>
    private void GetReference()
    {
        if (m_widget_array == null)
        {
            m_widget_array = GetComponentsInChildren<UIWidget>(true);
        }

        if (m_button_array == null)
        {
            m_button_array = GetComponentsInChildren<CommonButton>(true);
        }
    }

	public override void SetInfo(APIStructures.ProductInfoSapphire _info)
	{
		m_LabelName.text = _info.Name;

        eLanguage language = AbstractManager<ApplicationManager>.GetInstance().Language;
        string price_str = GameUtility.GetPliceText(_info.Price, language);

		m_LabelPlice.text = price_str;

        m_SaleTag.gameObject.SetActive(false);

        SetBuyable(_info.IsBuyable);
	}

    private void SetBuyable(bool _is_buyable)
    {
        GetReference();

        Color col = _is_buyable ? Color.white : Color.gray;

        int widcnt = m_widget_array.Length;
        for (int i = 0; i < widcnt; ++i)
        {
            m_widget_array[i].color = col;
        }

        int btncnt = m_button_array.Length;
        for (int i = 0; i < btncnt; ++i)
        {
            m_button_array[i].IsTouchable = _is_buyable;
        }
    }
}
