/*
 * Fills the mail-reading window with the title, message, an opened-present sprite when one is
 * assigned, and as many reward slots as it can populate.
 */
using UnityEngine;

public class MenuMailTextContent : MenuContentBase
{
	[SerializeField]
	private UILabel m_LabelTitle;

	[SerializeField]
	private UILabel m_LabelMessage;

	[SerializeField]
	private UISprite m_SpritePresent;

	[SerializeField]
	private RewardObject[] m_RewardObjectArray;

	public void Setup(APIStructures.MailDetail _mail_detail, RewardData[] _reward_data_array, bool _viewFlag)
	{
		m_LabelTitle.text = _mail_detail.Title;
		m_LabelMessage.text = _mail_detail.Message;
		if (m_SpritePresent != null)
		{
			string text = "present_open";
			m_SpritePresent.spriteName = text;
		}
		int arrayLength = Utility.GetArrayLength(m_RewardObjectArray);
		for (int i = 0; i < arrayLength; i++)
		{
			m_RewardObjectArray[i].ObjRoot.SetActive(false);
		}
		// Only min(slots, rewards) slots are shown. For example, 4 slots and 2 rewards show slots
		// 0 and 1; extra rewards are dropped, and null rewards leave every slot hidden.
		int num = Mathf.Min(arrayLength, Utility.GetArrayLength(_reward_data_array));
		for (int j = 0; j < num; j++)
		{
			m_RewardObjectArray[j].ObjRoot.SetActive(true);
			MenuManager.SetReward(_reward_data_array[j], m_RewardObjectArray[j]);
		}
	}
}
