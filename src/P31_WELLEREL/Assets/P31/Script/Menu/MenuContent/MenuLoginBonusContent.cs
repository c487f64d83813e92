/*
 * Fills a login bonus panel. Each slot shows the first reward found for its reward master ID, and
 * slots past the end of the ID list are hidden. Slots before today's are tinted, and today's "get"
 * icon appears after a one second delay. Setup is the only entry point and picks the normal or
 * event artwork for every slot.
 */
using UnityEngine;

public class MenuLoginBonusContent : MenuContentBase
{
	[System.Serializable]
	public class LoginBonusObjects
	{
		public GameObject GetIcon;
		public RewardObject RewardObject;
		public UISprite SpriteBack;
	}

	[SerializeField] private LoginBonusObjects[] m_LoginObjectArray;
	[SerializeField] private GameObject m_NormalObject;
	[SerializeField] private GameObject m_SpecialObject;
	[SerializeField] private Color m_PassedRewardColor = Color.gray;

	private static readonly string SPRITE_NAME_NORMAL = "Login_Button";
	private static readonly string SPRITE_NAME_SPECIAL = "Login_Button2";

	private int[] m_reward_masters_id_array = null;
	private int m_login_bonus_masters_idx = 0;

	public void Setup(int[] _reward_masters_id_array, bool _is_event_opening, int _lgn_cnt)
	{
		// If either array is missing, the content closes with code 1 before any slot is touched,
		// so no sound plays.
		if (m_LoginObjectArray == null || _reward_masters_id_array == null)
		{
			Close(1);
			return;
		}

		m_NormalObject.SetActive(!_is_event_opening);
		m_SpecialObject.SetActive(_is_event_opening);
		string sprite_name = _is_event_opening ? SPRITE_NAME_SPECIAL : SPRITE_NAME_NORMAL;
		m_reward_masters_id_array = _reward_masters_id_array;
		// Today's slot cycles through nine: a login count of 3 gives index 2, and 10 wraps to 0. A
		// count of 0 gives -1, which matches no slot and tints none.
		m_login_bonus_masters_idx = (_lgn_cnt - 1) % 9;

		int len = Utility.GetArrayLength(m_LoginObjectArray);
		for (int i = 0; i < len; ++i)
		{
			LoginBonusObjects login_bonus_object = m_LoginObjectArray[i];
			login_bonus_object.SpriteBack.spriteName = sprite_name;

			if (i < m_reward_masters_id_array.Length)
			{
				int reward_masters_id = m_reward_masters_id_array[i];
				RewardData[] reward_array = GameDataManager.StageRewardConfig.SearchReward(reward_masters_id);

				if (Utility.GetArrayLength(reward_array) > 0)
				{
					// Only the first reward of a lookup is shown. An empty result leaves the
					// slot's reward object as it was.
					RewardData reward_data = reward_array[0];
					MenuManager.SetReward(reward_data, login_bonus_object.RewardObject);
				}
			}
			else
			{
				login_bonus_object.GetIcon.transform.parent.gameObject.SetActive(false);
			}

			if (i == m_login_bonus_masters_idx)
			{
				StartCoroutine(Utility.Enumerator.DelayAction(1f, delegate
				{
					login_bonus_object.GetIcon.SetActive(true);
				}));
			}
			else
			{
				login_bonus_object.GetIcon.SetActive(false);

				if (i < m_login_bonus_masters_idx)
				{
					TweenColorChildren.Begin(login_bonus_object.GetIcon.gameObject.transform.parent.gameObject, 0.0f, m_PassedRewardColor);
				}
			}
		}

		AbstractManager<SoundManager>.GetInstance().PlaySE((int)SoundManager.eSEName.SEDecideIn, 0.0f);
	}
}
