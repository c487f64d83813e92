/// <summary>
/// Tracks the login-bonus state and sends a new login request when server time moves into a new
/// calendar day. Update is driven from PlayData.Update and compares the server clock against
/// LastUpdateDatetime. PostLogin sends a LoginPost, and its success callback copies the bonus flag,
/// the counts, the reward ID and the response's server time back in. m_is_logining blocks a second
/// request while one is outstanding, and the success and cancel callbacks clear it.
/// </summary>
public class LoginBonusStatus : IPlayData
{
	//========================================
	// メンバ変数
	//========================================
	// ログインボーナスを受け取ったか
	private bool m_bonus_flag = false;
	// 累計ログイン数
	private int m_login_count = 0;
	// 連続ログイン数
	private int m_continuity_login_count = 0;
	// 報酬マスターID
	private int m_reward_masters_id = 0;

	// ログイン処理中か
	private bool m_is_logining = false;
	
	//========================================
	// プロパティ
	//========================================
	// ログインボーナスを受け取ったか
	public bool BonusFlag {
		get { return m_bonus_flag; }
		set { m_bonus_flag = value; }
	}
	// 累計ログイン数
	public int LoginCount {
		get { return m_login_count; }
		set { m_login_count = value; }
	}
	// 連続ログイン数
	public int ContinuityLoginCount {
		get { return m_continuity_login_count; }
		set { m_continuity_login_count = value; }
	}
	// 報酬マスターID
	public int RewardMastersID {
		get { return m_reward_masters_id; }
		set { m_reward_masters_id = value; }
	}
	// ログイン状況の最終更新日時
	public System.DateTime LastUpdateDatetime { get; set; }
	
	//========================================
	// パブリック関数
	//========================================
	// ログインボーナスステータス初期化
	public void Initialize()
	{
		m_bonus_flag = false;
		m_login_count = 0;
		m_continuity_login_count = 0;
		m_reward_masters_id = 0;
		m_is_logining = false;

		// ログインで設定されるまでは日付更新のログインをしない(サーバー時刻未取得の0から進んだだけで送らない)
		LastUpdateDatetime = System.DateTime.MaxValue;
	}
	
	// 更新処理
	public void Update()
	{
		System.DateTime now = Eclair.UnixTime.UnixTimeToDateTime(TimeManager.GetInstance().ServerTime);

		// 時間が進んでいて、最終更新日時より日付が進んでいたらログイン処理
		if (!m_is_logining && (now - LastUpdateDatetime).TotalSeconds > 0f && now.Date > LastUpdateDatetime.Date) {
			PostLogin();
		}
	}

	// ログイン処理開始時に呼ぶ
	private void PostLogin() {
		// Set before the request goes out, so later Update calls skip posting until a callback
		// resets the flag.
		m_is_logining = true;
		
		var client = new ConnectionClient();
		var post = new LoginPost();
		post.OnReceivedResponseEvent = client.OnReceivedPostResult;
		// プッシュトークン
		post.SetPushToken ("");
		// SNSアカウント種別
		post.SetAccountType( PlayData.SNSStatus.AccountType );
		post.SetAccountID (PlayData.SNSStatus.CurrentProviderID);
		post.OnReceivedResponseEvent = client.OnReceivedPostResult;
		
		// Success and cancel both end the in-flight state; if neither ran, the flag would stay
		// true and no later day change would post.
		client.OnSuccessEvent = OnSuccessLogin;
		client.OnCancelEvent = OnCancelLogin;
		client.WWWPost(post, post);
	}
	
	// ログイン処理成功の時にコールバック
	private void OnSuccessLogin(WWWReceivedBaseModel _receive)
	{
		m_is_logining = false;
		
		LoginReceived received = _receive as LoginReceived;
		if (received == null) {
			return;
		}
		
		// Writes through the PlayData accessor, so the values land on whatever object PlayData
		// currently holds. That is this object when PlayData.Initialize created it.
		var instance = PlayData.LoginBonusStatus;
		instance.BonusFlag = received.BonusFlag;
		instance.LoginCount = received.LoginCount;
		instance.ContinuityLoginCount = received.ContinuityLoginCount;
		instance.RewardMastersID = received.RewardMasetersID;
		// Taking the time from the response header makes the next day check measure from the
		// server's clock at this login.
		instance.LastUpdateDatetime = Eclair.UnixTime.UnixTimeToDateTime(received.Header.servertime);
	}

	// キャンセルした時のコールバック
	private void OnCancelLogin(WWWReceivedBaseModel _receive)
	{
		m_is_logining = false;
		
		LoginReceived received = _receive as LoginReceived;
		if (received == null) {
			return;
		}
	}
	
	// オフライン時に実行
	private void OnOfflineLogin()
	{
		m_is_logining = false;
	}
}
