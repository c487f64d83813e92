/*
 * Draws one mailbox row from a MailInfo: the subject, the checkbox, a reward icon that is dimmed
 * once the mail is read, and an elapsed-time label. SetInfo stores the send time as Unix seconds,
 * and Update then refreshes the elapsed text against the server clock, rebuilding the label only
 * when the elapsed value changes.
 */
using Eclair;

public class MailItem : ConveyorItemBase<MailContent.MailInfo>
{
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_ObjChnageColorRoot;

	[UnityEngine.SerializeField]
	private UILabel m_LabelSubject;

	[UnityEngine.SerializeField]
	private UISprite m_SpriteCheckBox;

	[UnityEngine.SerializeField]
	private UISprite m_SpriteReward;

	[UnityEngine.SerializeField]
	private UILabel m_LabelSendDateTime;

	/// <summary>
	/// Send time in Unix seconds, compared against TimeManager.ServerTime.
	/// </summary>
	private long m_send_date_time;

	/// <summary>
	/// The last elapsed days, hours and minutes used for the label; a change in any of them
	/// triggers a rebuild.
	/// </summary>
	private long m_old_passed_days;

	private long m_old_passed_hours;

	private long m_old_passed_minutes;

	public override void SetInfo(MailContent.MailInfo _info)
	{
		if (_info != null)
		{
			SetViewFlag(_info.view_flag, _info.mail_header.RewardMastersID);
			m_LabelSubject.text = _info.mail_header.Title;
			Check(_info.check);
			m_send_date_time = UnixTime.DateTimeToUnixTime(_info.mail_header.SendDateTime, false);
			UpdateSendDateTime(true);
		}
	}

	public void Check(bool enable)
	{
		m_SpriteCheckBox.gameObject.SetActive(enable);
	}

	/// <summary>
	/// A read mail tints the whole row grey (0.5) and uses the opened icon. The reward icon appears
	/// only when the reward ID is positive.
	/// </summary>
	private void SetViewFlag(bool _is_viewed, int _reward_masters_id)
	{
		UnityEngine.Color _color = UnityEngine.Color.white;
		string text = "present";
		if (_is_viewed)
		{
			_color = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
			text = "present_open";
		}
		UIUtility.SetUIColorChildren(m_ObjChnageColorRoot, _color);
		bool flag = _reward_masters_id > 0;
		m_SpriteReward.gameObject.SetActive(flag);
		if (flag)
		{
			m_SpriteReward.spriteName = text;
		}
	}

	/// <summary>
	/// Elapsed seconds are split into whole days, hours and minutes. For example, 3700 s gives 0
	/// days, 1 hour and 61 minutes. Any larger unit changing also changes the minute count, so in
	/// effect the label updates once per minute, or immediately when forced.
	/// </summary>
	private void UpdateSendDateTime(bool _is_force_update)
	{
		TimeManager instance = AbstractManager<TimeManager>.GetInstance();
		long serverTime = instance.ServerTime;
		long num = serverTime - m_send_date_time;
		long num2 = num / 86400;
		long num3 = num / 3600;
		long num4 = num / 60;
		if (_is_force_update || m_old_passed_days != num2 || m_old_passed_hours != num3 || m_old_passed_minutes != num4)
		{
			m_old_passed_days = num2;
			m_old_passed_hours = num3;
			m_old_passed_minutes = num4;
			m_LabelSendDateTime.text = GameUtility.GetPastTimeText(num, false);
		}
	}

	private void Update()
	{
		UpdateSendDateTime(false);
	}
}
