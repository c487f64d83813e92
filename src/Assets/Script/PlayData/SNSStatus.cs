/// <summary>
/// Stores social-login account data in an SNSData record. It returns the ID, token, token secret
/// and display name of whichever provider AccountType names, and empty strings for NONE.
/// RefreshAccessToken gives a caller the token pair to use. For Facebook it checks the SDK token's
/// expiry against server time and logs in again through SNSConnector when expired; every other type
/// gets the XOR-scrambled Twitter token with its secret.
/// </summary>
public class SNSStatus : IPlayData
{
	//========================================
	// メンバ変数
	//========================================
	// データ
	private GameSaveData.SNSData m_data;

	//========================================
	// 定数
	//========================================
	public enum eAccountType
	{
		NONE = 0,
		FACE_BOOK = 1,
		TWITTER,
	};

	//========================================
	// プロパティ
	//========================================
	public GameSaveData.SNSData Data
	{
		get { return m_data; }
		set { m_data = value; }
	}

	// ログイン状態（一番最後に行ったログイン）
	public eAccountType AccountType
	{
		get { return m_data.AccountType; }
		set { m_data.AccountType = value; }
	}

	// FBログイン用ID
	public string FacebookID
	{
		get { return m_data.FacebookID; }
		set { m_data.FacebookID = value; }
	}

	// FBログイン用トークン
	public string FacebookToken
	{
		get { return m_data.FacebookToken; }
		set { m_data.FacebookToken = value; }
	}

	// FBログイン用トークンシークレット(誤解を招くテキストだが、FBにトークンシークレットは存在しない)
	public string FacebookTokenSecret
	{
		get { return string.Empty; }
	}

	// FBの名前
	public string FacebookName
	{
		get { return m_data.FacebookName; }
		set { m_data.FacebookName = value; }
	}

	// Twitterログイン用ID
	public string TwitterID
	{
		get { return m_data.TwitterID; }
		set { m_data.TwitterID = value; }
	}

	// Twitterログイン用トークン
	public string TwitterToken
	{
		get { return m_data.TwitterToken; }
		set { m_data.TwitterToken = value; }
	}

	public string TwitterTokenEncrypted
	{
		// Null when no Twitter token is stored.
		get { return EncryptToken(m_data.TwitterToken); }
	}

	// Twitterログイン用トークンシークレット
	public string TwitterTokenSecret
	{
		get { return m_data.TwitterTokenSecret; }
		set { m_data.TwitterTokenSecret = value; }
	}

	// Twitterの名前
	public string TwitterName
	{
		get { return m_data.TwitterName; }
		set { m_data.TwitterName = value; }
	}

	// 現在のアカウント種別に対応したプロバイダーIDを返す
	public string CurrentProviderID
	{
		get {
			if (m_data.AccountType == eAccountType.FACE_BOOK) {
				return FacebookID;
			} else if(m_data.AccountType == eAccountType.TWITTER) {
				return TwitterID;
			}
			// Only the last-used account type is consulted; NONE or any other value falls through
			// to an empty string even if another provider's ID is stored.
			return string.Empty;
		}
	}

	// 現在のアカウント種別に対応したトークンを返す
	public string CurrentProviderToken
	{
		get {
			if (m_data.AccountType == eAccountType.FACE_BOOK) {
				return FacebookToken;
			} else if(m_data.AccountType == eAccountType.TWITTER) {
				return TwitterToken;
			}
			return string.Empty;
		}
	}

	// 現在のアカウント種別に対応したトークンシークレットを返す
	public string CurrentProviderTokenSecret
	{
		get {
			if (m_data.AccountType == eAccountType.FACE_BOOK) {
				return FacebookTokenSecret;
			} else if(m_data.AccountType == eAccountType.TWITTER) {
				return TwitterTokenSecret;
			}
			return string.Empty;
		}
	}

	public string CurrentProviderDisplayName
	{
		get {
			if (m_data.AccountType == eAccountType.FACE_BOOK) {
				return FacebookName;
			} else if(m_data.AccountType == eAccountType.TWITTER) {
				return TwitterName;
			}
			return string.Empty;
		}
	}
	
	//========================================
	// パブリック関数
	//========================================
	// SNSデータ初期化
	public void Initialize()
	{
		m_data = new GameSaveData.SNSData();
	}

	// アクセストークンをリフレッシュする
	public void RefreshAccessToken(System.Action<string, string> _on_end)
	{
		if (_on_end == null) {
			return;
		}

		if (AccountType == eAccountType.FACE_BOOK) {
			// The expiry comes from the Facebook SDK's FB.AccessTokenExpiresAt, converted to Unix
			// seconds so it can be compared with TimeManager's server time.
			long expires_at = Eclair.UnixTime.DateTimeToUnixTime(FB.AccessTokenExpiresAt, true);
			long server_time = TimeManager.GetInstance().ServerTime;
			// At or past expiry a new login starts, and _on_end runs later from its callback.
			// Otherwise _on_end runs now with the SDK's current token, not the stored
			// FacebookToken.
			if (server_time >= expires_at) {
				// 現在のアクセストークンの有効期限が切れている
				RefreshAccessTokenFB(_on_end);
			} else {
				// 有効期限が切れてないのでそのまま終わり
				_on_end(FB.AccessToken, FacebookTokenSecret);
			}
		} else {
			// Every non-Facebook type, NONE included, takes this branch and receives the scrambled
			// Twitter token.
			_on_end(TwitterTokenEncrypted, TwitterTokenSecret);
		}
	}


	// トークンを暗号化する(現段階では再起動したらトークンを再取得する方式なので、厳格に暗号化していない)
	private string EncryptToken(string _token)
	{
		// A null or empty token yields null, not an empty string.
		if (string.IsNullOrEmpty(_token)) {
			return null;
		}

		// 真ん中だけを隠すようなパスワードを作成し、AsciiでByte値に変換
		string str_key = string.Empty;
		// Builds a key as long as the token in characters: "2", then a "1" for each inner
		// character, then "2". A 5-character token gets "21112", and a 1-character token still
		// gets "22", of which only the first byte is used.
		for(int i=1; i<_token.Length-1; ++i) {
			str_key += "1"; // 1はセンターフラグで、IDとパスワードで文字列の繋ぎ目がおかしくならないように
		}
		str_key = "2"+str_key+"2";
		
		var bytes_pass = System.Text.Encoding.ASCII.GetBytes(str_key);		
		var bytes_token = System.Text.Encoding.UTF8.GetBytes(_token);
		
		int remain = Utility.GetArrayLength(bytes_token)-1;
		for (int i=0; i<bytes_token.Length; ++i) {
			// Each token byte is XORed with the matching key byte, and the result is decoded back
			// as UTF-8; XOR with the same key undoes it.
			bytes_token[i] ^= bytes_pass[i];
		}
		
		return System.Text.Encoding.UTF8.GetString(bytes_token);
	}

	// FBのアクセストークンをリフレッシュする
	private void RefreshAccessTokenFB(System.Action<string, string> _on_end)
	{
		if (_on_end == null) {
			return;
		}

		// Disables UI input before the login. Both callbacks below pop that state, so either
		// outcome restores it.
		UIStateController.PushAndDisable();

		SNS.SNSConnector connector = SNS.SNSConnector.GetInstance();
		// Assigning the connector's callbacks replaces any set earlier, so they are set before
		// Login is called.
		connector.OnLoginSucceeded = (SNS.eProvider _provider, string _user_id, string _token, string _token_secret, string _display_name) => {
			UIStateController.PopState();
			// アクセストークンの派生のリフレッシュが行われる
			// @see http://developers.facebook.com/docs/facebook-login/access-tokens/refreshing/
			PlayData.SNSStatus.FacebookToken = _token;
			// Stores the refreshed token and passes it on with the secret the connector returned.
			_on_end(_token, _token_secret);
		};
		// On failure the caller still gets the SDK's current token, paired with an empty secret.
		connector.OnLoginFailed = (SNS.eProvider _provider) => {
			UIStateController.PopState();
			// 取得に失敗したので、現在のトークンのまま
			_on_end(FB.AccessToken, string.Empty);
		};
		connector.Login(SNS.eProvider.FACEBOOK);
	}

	//========================================
	// スタティック関数
	//========================================

	// プロバイダー種別をアカウント種別へ変換
	public static eAccountType ConvertProviderToAccountType(SNS.eProvider _provider) {
		// Casts the underlying integer, so it relies on both enums sharing their numbering: NONE
		// is 0, FACE_BOOK 1 and TWITTER 2 here.
		return (eAccountType)_provider;
	}

	// アカウント種別をプロバイダーへ変換
	public static SNS.eProvider ConvertAccountTypeToProvider(eAccountType _account_type) {
		return (SNS.eProvider)_account_type;
	}
}
