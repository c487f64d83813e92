/*
 * Sets up one stage button on the field map. It shows the stage number, lit stars or a rainbow for
 * a perfect clear, and a gray or blue sprite whose touchability depends on the type. A reward icon
 * is shown until the stage is cleared. Unlock switches the button to the open look.
 */
using UnityEngine;

public class StageButton : FieldButtonBase
{
	[SerializeField]
	private GameObject m_ObjRainbow;

	[SerializeField]
	private UISprite[] m_SpriteStarAry;

	[SerializeField]
	private UISprite m_SpriteButton;

	[SerializeField]
	private UILabel m_LabelNumber;

	[SerializeField]
	private CommonButton m_Button;

	[SerializeField]
	private RewardObject m_RewardObject;

	/// <summary>
	/// Indexed by (int)eType in SetButtonType, so the element order follows the eType values.
	/// </summary>
	private static readonly string[] SPR_BTN_NAMES = new string[] { "fld_btn_gray", "fld_btn_blue" };


	public void Setup(int _id, int _stage, bool _is_cleared, byte _clr_msn_bit, bool _is_perfect, eType _type, RewardData[] _reward_data, APIStructures.FriendInfo[] _progress_array)
	{
		Setup(_id, eCategory.STAGE, _type, _progress_array);

		SetStageNum(_stage);
		SetStarNum(_clr_msn_bit, _is_perfect);
		SetButtonType(_type);
		SetReward(_is_cleared, _reward_data);
	}

	private void SetStageNum(int _stage)
	{
		m_LabelNumber.text = _stage.ToString();
	}

	private void SetStarNum(byte _clr_msn_bit, bool _is_perfect)
	{
		if (_is_perfect) {
			// A perfect clear hides every star and shows only the rainbow.
			m_ObjRainbow.SetActive(true);

			for(int i = m_SpriteStarAry.Length, ix = 0; ix < i; ix++)
			{
				m_SpriteStarAry[ix].gameObject.SetActive(false);
			}
		}
		else {
			m_ObjRainbow.SetActive(false);

			int is_cleared; // ビットをみて達成しているかチェック

			for (int i = m_SpriteStarAry.Length, ix = 0; ix < i; ix++)
			{
				// Bit ix lights star ix. For example, a mask of 5 (binary 101) shows stars 0 and 2
				// and hides star 1.
				is_cleared = ((1 << ix) & _clr_msn_bit);
				m_SpriteStarAry[ix].gameObject.SetActive(is_cleared > 0);
			}
		}
	}

	private void SetButtonType(eType _type)
	{
		m_SpriteButton.spriteName = SPR_BTN_NAMES[(int)_type];
		m_Button.IsTouchable = _type == eType.STAGE_OPEN;
	}

	private void SetReward(bool _is_cleared, RewardData[] _reward_data)
	{
		if (Utility.GetArrayLength(_reward_data) <= 0)
		{
			return;
		}

		bool isActiveReward = !_is_cleared;
		m_RewardObject.ObjRoot.SetActive(isActiveReward);
		// Only the first reward entry is shown; with no entries the reward object is left as it
		// was.
		MenuManager.SetReward(_reward_data[0], m_RewardObject);
	}

	public void Unlock()
	{
		SetButtonType(eType.STAGE_OPEN);
	}
}
