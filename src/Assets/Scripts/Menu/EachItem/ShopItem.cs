/*
 * One coin-exchange row: the name label shows the coin amount as "x" plus the number (for example,
 * 100 coins gives "x100"), and the price label shows the sapphire cost.
 */
using UnityEngine;

public class ShopItem : ConveyorItemBase<CoinExchangeRateMasters>
{
    [SerializeField]
    private UILabel m_LabelName;

    [SerializeField]
    private UILabel m_LabelPlice;

    [SerializeField]
    private float m_ItemHeight;
    public float ItemHeight { get { return m_ItemHeight; } }

	public override void SetInfo(CoinExchangeRateMasters _info)
	{
		m_LabelName.text = string.Format("x{0}",_info.GetCoinNumber);

		string plice_str = _info.UseStoneNumber.ToString();

		m_LabelPlice.text = plice_str;
	}
}
