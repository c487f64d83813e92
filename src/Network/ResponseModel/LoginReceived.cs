/*
 * The response model for login. ConvertToModel copies fields from the nested "user_state",
 * "user_stage_progress" and "login_bonus" dictionaries, and hands the avatar, stone, item and
 * ranking data to NetworkUtility converters. All properties are read-only views of the fields
 * filled there, so they hold meaningful values only after parsing.
 */
using System;
using System.Collections;
using GameSaveData;

public class LoginReceived : WWWReceivedBaseModel
{
	// --------------------------------------------------------------------------------------------
	// フィールドメンバ
	// --------------------------------------------------------------------------------------------
	private string			             m_user_name;
	private int                          m_now_heart;
	private int                          m_max_heart;
	private int                          m_recovery_time;
	private DateTime                     m_previous_recovery_time;
	private int                          m_avatar_no;
	/// <summary>
	/// These initial values hold only until ConvertToModel runs, which overwrites every field.
	/// </summary>
	private int  			             m_exchanged_coin                 = 0;
	private int                          m_free_coin                      = 0;
	private int                          m_undo_num                       = 0;
	/// <summary>
	/// Holds the Unix epoch in JST when the server sends no limit.
	/// </summary>
	private DateTime                     m_infinity_heart_limit_datetime;
	/// <summary>
	/// Converted directly from an integer, so a value outside the enum's names is stored as is.
	/// </summary>
	private APIStructures.ePresentSendType m_present_send_type;
	
	private int[]                        m_user_avatar_list;
	
	private APIStructures.UserStones         m_user_stones;

	/// <summary>
	/// Stays null until parsing.
	/// </summary>
	private ItemData[]                   m_puzzle_item_data_array         = null;
	
	/// <summary>
	/// Filled from "latest_clear_world_masters_id" and exposed as LastestStageMastersID.
	/// </summary>
	private int                          m_lastest_clear_world_masters_id = 0;
	private StageClearStatus[]           m_stage_clear_status_array       = null;
	
	/// <summary>
	/// True only when the server's "bonus_flag" is greater than zero.
	/// </summary>
	private bool                         m_bonus_flag                     = false;
	private int                          m_login_count                    = 0;
	private int                          m_continuity_login_count         = 0;
	private int                          m_reward_masters_id              = 0;
	
	/// <summary>
	/// Filled by NetworkUtility from the top-level body.
	/// </summary>
	private APIStructures.EventRankingLog[] m_event_ranking_log_list      = null;

	// --------------------------------------------------------------------------------------------
	// プロパティ(get)
	// --------------------------------------------------------------------------------------------
	// ユーザー名
	public string UserName
	{
		get{ return this.m_user_name; }
	}
	// 現在のハート数
	public int NowHeart
	{
		get{ return this.m_now_heart; }
	}
	// ハート数上限
	public int MaxHeart
	{
		get{ return this.m_max_heart; }
	}
	// 回復時間(秒単位)
	public int RecoveryTime
	{
		get{ return this.m_recovery_time; }
	}
	// 最後にハートを最回復した時間
	public DateTime PreviousRecoveryTime
	{
		get { return this.m_previous_recovery_time; }
	}
	// ユーザーが選択しているアバターの番号
	public int AvatarNo
	{
		get{ return this.m_avatar_no; }
	}
	// 購入コイン
	public int ExchangedCoinNum
	{
		get { return this.m_exchanged_coin; }
	}
	// フリーコイン
	public int FreeCoinNum
	{
		get{ return this.m_free_coin; }
	}
	// Undo数
	public int UndoNum
	{
		get { return this.m_undo_num; }
	}
	// 無限ハートの期間
	public DateTime	InfinityHeartLimitDatetime
	{
		get { return this.m_infinity_heart_limit_datetime; }
	}
	// プレゼント配信ステータス
	public APIStructures.ePresentSendType PresentSendType
	{
		get { return this.m_present_send_type; }
	}
	// 持っているアバターリスト
	public int[] UserAvatarList
	{
		get { return this.m_user_avatar_list; }
	}
	// 持っているストーンリスト
	public APIStructures.UserStones UserStones
	{
		get { return this.m_user_stones; }
	}
	// パズルのアイテム一覧
	public ItemData[] PuzzleItemDataArray
	{
		get { return this.m_puzzle_item_data_array; }
	}
	// 最後に挑戦したステージのID
	public int LastestStageMastersID
	{
		get { return this.m_lastest_clear_world_masters_id; }
	}
	// ユーザーのステージ進行状況
	public StageClearStatus[] StageClearStatusArray
	{
		get { return this.m_stage_clear_status_array; }
	}
	// ログインボーナスの可否
	public bool BonusFlag
	{
		get { return this.m_bonus_flag; }
	}
	// ログインカウント
	public int LoginCount
	{
		get { return this.m_login_count; }
	}
	// 連続ログインカウント
	public int ContinuityLoginCount
	{
		get { return this.m_continuity_login_count; }
	}
	// 報酬ID
	public int RewardMasetersID
	{
		get { return this.m_reward_masters_id; }
	}
	// 月間ランキングのログ
	public APIStructures.EventRankingLog[] EventRankingLogList
	{
		get { return this.m_event_ranking_log_list; }
	}

	/// --------------------------------------------------------------------------------------------
	protected override void ConvertToModel(IDictionary body)
	{

		// ユーザー情報
		IDictionary user = GetDictionary(body, "user_state");
		// Every value in this group comes from the nested "user_state" dictionary, not from the
		// body.
		this.m_user_name = GetString(user, "name");
		this.m_now_heart = GetInteger(user, "now_heart");
		this.m_max_heart = GetInteger(user, "max_heart");
		this.m_recovery_time = GetInteger(user, "recovery_time");
		// The server sends this as a Unix timestamp, which is read as a long and converted to a
		// DateTime.
		long previous_recovery_time = GetLong(user, "previous_recovery_time");
		this.m_previous_recovery_time = Eclair.UnixTime.UnixTimeToDateTime(previous_recovery_time, false);
		this.m_avatar_no = GetInteger(user, "avatar_no");
		// "coin_exchanged" fills the purchased coins, and the plain "coin" key fills the free
		// coins.
		this.m_exchanged_coin = GetInteger(user, "coin_exchanged");
		this.m_free_coin = GetInteger(user, "coin");
		this.m_undo_num = GetInteger(user, "undo_num");

		// The key must exist and hold non-empty text before GetDateTime is used.
		if ( user.Contains("infinity_heart_limit_datetime") &&
		     !string.IsNullOrEmpty(GetString(user, "infinity_heart_limit_datetime")) )
		{
			this.m_infinity_heart_limit_datetime = GetDateTime(user, "infinity_heart_limit_datetime");
		}
		else
		{
			// A missing or empty limit falls back to the Unix epoch in JST, a time that is already
			// in the past.
			this.m_infinity_heart_limit_datetime = Eclair.UnixTime.UnixEpochJST;
		}
		// The integer is cast straight to the enum, with no check against its defined values.
		this.m_present_send_type = (APIStructures.ePresentSendType)GetInteger(user, "present_send_type");

		// 持っているアバターリスト
		this.m_user_avatar_list = NetworkUtility.ConvertToAvatarNoArray(body, "user_avatar_list_csv");

		// 持っている宝石数
		this.m_user_stones = NetworkUtility.ConvertToUserStones(body);

		// パズルのアイテム一覧
		IList puzzle_dictionarys = GetList(body, "user_puzzle_item_list");
		// The item list comes from "user_puzzle_item_list".
		this.m_puzzle_item_data_array = NetworkUtility.ConvertToItemDataArray(puzzle_dictionarys);

		// ステージ進行状況
		IDictionary stage_progress = GetDictionary(body, "user_stage_progress");
		// Read from the nested "user_stage_progress" dictionary, which also supplies the clear
		// status array below.
		this.m_lastest_clear_world_masters_id = GetInteger(stage_progress, "latest_clear_world_masters_id");
		this.m_stage_clear_status_array = NetworkUtility.ConvertToStageClearStatusArray(stage_progress);

		// ログイン報酬
		IDictionary login_bonus = GetDictionary(body, "login_bonus");
		// For example, 1 or 2 gives true, and 0 or a negative number gives false.
		this.m_bonus_flag = (GetInteger(login_bonus, "bonus_flag") > 0) ? true : false;
		// The login counts and reward id come from the nested "login_bonus" dictionary.
		this.m_login_count = GetInteger(login_bonus, "login_count");
		this.m_continuity_login_count = GetInteger(login_bonus, "continuity_login_count");
		this.m_reward_masters_id = GetInteger(login_bonus, "reward_masters_id");


		// 月間ランキングのログ
		this.m_event_ranking_log_list = NetworkUtility.ConvertToSEventRaningLogArray(body);
	}
}
