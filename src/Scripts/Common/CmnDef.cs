/// <summary>
/// Game-wide integer constants for play, SNS and account types, stone costs, reward and ranking
/// codes, world and gate types, undo limits, mail capacity and the login bonus period.
/// </summary>
public static class CmnDef
{
	public const int PLAY_TYPE_NORMAL = 1;
	public const int PLAY_TYPE_EVENT = 2;

	/// <summary>
	/// These share the values 1 and 2 with the ACCOUNT_TYPE constants.
	/// </summary>
	public const int SNS_TYPE_FACEBOOK = 1;
	public const int SNS_TYPE_TWITTER = 2;

	public const int CONTINUE_NEED_STONE_NUM = 9;
	public const int HEART_RECOVERY_NEED_STONE_NUM = 10;

	/// <summary>
	/// These values match the numbers in eRewardType, including SET at 99.
	/// </summary>
	public const int REWARD_TYPE_HEART = 1;
	public const int REWARD_TYPE_COIN = 2;
	public const int REWARD_TYPE_STONE = 3;
	public const int REWARD_TYPE_ITEM = 4;
	public const int REWARD_TYPE_CROWN = 5;
	public const int REWARD_TYPE_AVATAR = 6;
	public const int REWARD_TYPE_SET = 99;

	public const int RANKING_TYPE_ALL = 1;
	public const int RANKING_TYPE_FRIEND = 2;
	public const int RANKING_OUTSIDE = 0;

	public const int WORLD_TYPE_NORMAL = 1;
	public const int WORLD_TYPE_GATE = 2;

	public const int GATE_OPEN_TYPE_STAR = 1;
	public const int GATE_OPEN_TYPE_STONE = 2;

	public const int REPLAY_POSSIBILITY_MOVES = 500;

	public const int UNDO_BUY_STONE_NUM = 80;
	public const int UNDO_NUM = 5;

	public const int ACCOUNT_TYPE_FACEBOOK = 1;
	public const int ACCOUNT_TYPE_TWITTER = 2;

	public const int MAIL_KEEP_MAX = 30;

	/// <summary>
	/// Equals the nine rewards built in LoginBonusTest.
	/// </summary>
	public const int LOGIN_BONUS_PERIOD_DAYS = 9;
}
