/// <summary>
/// Owns one instance of each play-data status object and exposes them through static properties
/// that read and write the fields of the instance returned by GetInstance. Initialize creates and
/// initializes every status in turn and only then marks the manager initialized. Until that flag is
/// set, Update does not drive the player and login-bonus updates. A pause notification saves only
/// when IsEnableSaveOnSleep has been turned on.
/// </summary>
public class PlayData : AbstractManager<PlayData>
{
	//========================================
	// メンバ変数
	//========================================
	// オメガ
	private GameStatus m_game_status;
	// SNS
	private SNSStatus m_sns_status;
	// プレイヤー
	private PlayerStatus m_player_data;
	// ステージ
	private StageStatus m_stg_status;
	// 課金
	private PurchaseStatus m_purchase_status;
	// アイテム
	private ItemInventory m_item_inventory;
	// 通信
	private NetworkStatus m_network_status;
	// ログインボーナス
	private LoginBonusStatus m_login_bonus_status;
	// バージョン
	private FileVersionStatus m_file_version_status;
	// フラグ
	private FlagStatus m_flag_status;
	// 設定
	private SettingStatus m_setting_status;

	// 初期化完了したか
	private bool m_is_initialized = false;

	// スリープ時にセーブを有効にするか
	private bool m_is_enable_save_on_sleep = false;
	
	//========================================
	// プロパティ
	//========================================
	public static GameStatus GameStatus
	{
		// Every static accessor goes through GetInstance. Before Initialize runs, the field read
		// here is still null.
		get { return PlayData.GetInstance().m_game_status;}
		private set { PlayData.GetInstance().m_game_status = value;}
	}

	public static SNSStatus SNSStatus
	{
		get { return PlayData.GetInstance().m_sns_status;}
		private set { PlayData.GetInstance().m_sns_status = value;}
	}
	
	public static PlayerStatus PlayerData
	{
		get { return PlayData.GetInstance().m_player_data;}
		private set { PlayData.GetInstance().m_player_data = value;}
	}

	public static StageStatus StageStatus
	{
		get { return PlayData.GetInstance().m_stg_status;}
		private set { PlayData.GetInstance().m_stg_status = value;}
	}
	
	public static PurchaseStatus PurchaseStatus
	{
		get { return PlayData.GetInstance().m_purchase_status;}
		private set { PlayData.GetInstance().m_purchase_status = value;}
	}
	
	public static ItemInventory ItemInventory
	{
		get { return PlayData.GetInstance().m_item_inventory;}
		private set { PlayData.GetInstance().m_item_inventory = value;}
	}
	
	public static NetworkStatus NetworkStatus
	{
		get { return PlayData.GetInstance().m_network_status;}
		private set { PlayData.GetInstance().m_network_status = value;}
	}

	public static LoginBonusStatus LoginBonusStatus
	{
		get { return PlayData.GetInstance().m_login_bonus_status;}
		// Unlike the accessors above, this setter and the following status setters are public, so
		// other code can swap in a different instance.
		set { PlayData.GetInstance().m_login_bonus_status = value;}
	}

	public static FileVersionStatus FileVersionStatus
	{
		get { return PlayData.GetInstance().m_file_version_status;}
		set { PlayData.GetInstance().m_file_version_status = value;}
	}

	public static FlagStatus FlagStatus
	{
		get { return PlayData.GetInstance().m_flag_status;}
		set { PlayData.GetInstance().m_flag_status = value;}
	}
	
	public static SettingStatus SettingStatus
	{
		get { return PlayData.GetInstance().m_setting_status;}
		set { PlayData.GetInstance().m_setting_status = value;}
	}

	/// <summary>
	/// Starts false, so pausing saves nothing until some caller enables it.
	/// </summary>
	public static bool IsEnableSaveOnSleep
	{
		get { return PlayData.GetInstance().m_is_enable_save_on_sleep;}
		set { PlayData.GetInstance().m_is_enable_save_on_sleep = value;}
	}
	
	//========================================
	// プライベート関数
	//========================================
	private void Start()
	{
	}
	
	//========================================
	// パブリック関数
	//========================================
	// 初期化
	public void Initialize()
	{
		// InGameのステータス初期化
		m_game_status = new GameStatus();
		m_game_status.Initialize();
		
		// SNS
		m_sns_status = new SNSStatus();
		m_sns_status.Initialize();
		
		// プレイヤー
		m_player_data = new PlayerStatus();
		// PlayerStatus.Initialize reads the stamina cap from GameDataManager parameter data and
		// the current TimeManager server time, so both must be usable before this call.
		m_player_data.Initialize();
		
		// ステージ
		m_stg_status = new StageStatus();
		m_stg_status.Initialize();

		// 課金
		m_purchase_status = new PurchaseStatus();
		m_purchase_status.Initialize();

		// アイテムインベントリー
		m_item_inventory = new ItemInventory();
		m_item_inventory.Initialize();

		// 通信
		m_network_status = new NetworkStatus();
		m_network_status.Initialize();

		// ログインボーナス
		m_login_bonus_status = new LoginBonusStatus();
		m_login_bonus_status.Initialize();

		// バージョン
		m_file_version_status = new FileVersionStatus();
		m_file_version_status.Initialize();

		// フラグ
		m_flag_status = new FlagStatus();
		m_flag_status.Initialize();

		// 設定
		m_setting_status = new SettingStatus();
		m_setting_status.Initialize();

		// Set last, so Update never works on a partly built set of statuses.
		m_is_initialized = true;
	}

	// アプリケーションポーズ通知時コールバック
	private void OnApplicationPause(bool _is_pause)
	{
		// Only the pausing notification saves; a resume (false) does nothing.
		if (_is_pause && IsEnableSaveOnSleep) {
			SaveData.Save(true);
		}
	}

	// 更新処理
	private void Update()
	{
		// Guards Update against running before Initialize, while m_player_data and
		// m_login_bonus_status are still null.
		if (!m_is_initialized) {
			return;
		}
		
		// プレイヤー機能の更新
		m_player_data.Update();
		// ログインボーナスの更新
		m_login_bonus_status.Update();
	}
}
