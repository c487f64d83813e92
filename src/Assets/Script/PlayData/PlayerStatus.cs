/// <summary>
/// Keeps the player's save record and runs stamina regeneration against server time. Stamina
/// recovers by StaminaRecoveryVal for every RecoveryTime seconds counted from
/// LastStaminaRecoveryAt, and that time restarts when stamina first drops below the cap. Update,
/// called from PlayData, adds whole intervals and carries the leftover seconds into the next one.
/// An infinite-stamina deadline, while it runs, replaces regeneration and makes any amount
/// affordable. Changes go out through a list of stamina listeners plus single-slot callbacks for
/// the recovery timer, the infinity timer and the unread mail count.
/// </summary>
public class PlayerStatus : IPlayData
{
	//========================================
	// メンバ変数
	//========================================
	// プレイヤーデータ
	private GameSaveData.PlayerData m_data = null;
	private eAge m_age_type = eAge.LESS_THAN_16;

	// 無限スタミナの時間基準値
	private long m_heart_infinity_limit_unix_time = 0L;
	// 無限スタミナの残り時間
	private int m_heart_infinity_time_remain = 0;
	// 未読のメールの数
	private int m_mail_unread_count = 0;
	// プレゼントの受け取り方
	private APIStructures.ePresentSendType m_present_type = APIStructures.ePresentSendType.NONE;

	// スタミナ変更時イベントリスト
	private System.Collections.Generic.List<OnChangeStamina> m_on_change_stamina_list = new System.Collections.Generic.List<OnChangeStamina>();
	// スタミナ変更時タイマーイベント
	private OnChangeStaminaTimer m_on_change_stamina_timer = null;
	// スタミナ無限時スタミナ変更時タイマーイベント
	private OnChangeStaminaInfinityTimer m_on_change_stamina_infinity_timer = null;
	// 未読メール数変更時イベント
	private OnChangeMailUnreadCount m_on_change_mail_unread_count = null;
	
	// システム都合によりキャッシュで持っておく値
	private int m_cache_recov_stamina_val = 1;
	
	//========================================
	// 定数
	//========================================
	public static readonly int[] DEFAULT_AVATAR_ARRAY = {
		1001,2001,2002,2003,2004,2005,2006,2007,
	};
	
	public enum eAge
	{
		LESS_THAN_16,    // 16未満
		LESS_THAN_20,    // 16以上20未満
		GREATER_EQUAL_20 // 20以上
	};
	
	//========================================
	// プロパティ
	//========================================
	public GameSaveData.PlayerData Data
	{
		get { return m_data; }
		set { m_data = value; }
	}
	
	public eAge AgeType
	{
		get { return m_age_type; }
		set { m_age_type = value; }
	}
	
	// プレイヤー名
	public string Name {
		get { return m_data.name; }
		set { m_data.name = value; }
	}
	
	// スタミナ最大値
	public int MaxStamina {
		get { return m_data.max_stamina; }
		set {
			m_data.max_stamina = value;
			// スタミナ変更時通知
			ExecuteChangeStaminaEvent();
		}
	}

	// スタミナ現在値
	public int NowStamina
	{
		get { return m_data.now_stamina; }
		set {
			var before = m_data.now_stamina;
			
			// Only the change from full to below full restarts the timer; a drop that starts below
			// full keeps the running interval. With a cap of 5, going from 5 to 4 resets the
			// timer, but 4 to 3 does not.
			if (before >= MaxStamina && value < MaxStamina) {
				// スタミナ減少開始時からスタミナ回復時間を起算するので、現在経過分をリセットとしておく
				ResetLastRecoveryTime(0);
			}
			
			m_data.now_stamina = value;
			// スタミナ変更時通知
			ExecuteChangeStaminaEvent();
		}
	}
	
	// スタミナ回復時間
	public int RecoveryTime
	{
		get { return m_data.recovery_time; }
		set { m_data.recovery_time = value; }
	}
	
	// 最終スタミナ回復時間
	public long LastStaminaRecoveryAt
	{
		get { return m_data.last_stamina_recovery_at; }
		set { m_data.last_stamina_recovery_at = value; }
	}
	
	// スタミナ現在値が最大値か
	public bool IsMaxStamina {
		// Values above the cap count as full too, and RecoveryStamina can produce them because it
		// adds without clamping.
		get { return NowStamina >= MaxStamina; }
	}

	// 無限スタミナ残り時間
	public int StaminaInfinityTime {
		get { return m_heart_infinity_time_remain; }
	}
	
	public int AvaterNo {
		get { return m_data.avater_no; }
		set { m_data.avater_no = value; }
	}
	public int CrownNum {
		get { return m_data.crown_num; }
		set { m_data.crown_num = value; }
	}
	public int UndoNum {
		get { return m_data.undo_num; }
		set { m_data.undo_num = value; }
	}

	public int[] PossessAvatarIDArray
	{
		// ToArray returns a copy, so changing the returned array does not alter the owned list.
		get { return m_data.possess_avatar_id_list.ToArray();}
	}

	// 未読のメールの数
	public int MailUnreadCount {
		get { return m_mail_unread_count; }
		set { m_mail_unread_count = value; ExecuteMailUnreadCountEvent(value); }
	}

	// プレゼント受け取り方
	public APIStructures.ePresentSendType PresentSendType {
		get { return m_present_type; }
		set { m_present_type = value; }
	}
	
	// システムの都合により回復量をキャッシュとして持たないといけない
	private int StaminaRecoveryVal {
		get { return m_cache_recov_stamina_val; }
		set { m_cache_recov_stamina_val = value; }
	}

	//========================================
	// デリゲート
	//========================================
	public delegate void OnChangeStamina(int _max, int _now);
	public delegate void OnChangeStaminaTimer(int _sec, bool _is_force);
	public delegate void OnChangeStaminaInfinityTimer(int _sec);
	public delegate void OnChangeMailUnreadCount(int _num);

	//========================================
	// パブリック関数
	//========================================
	// プレイヤーステータス初期化
	public void Initialize()
	{
		m_data = new GameSaveData.PlayerData();
		
		// 最終スタミナ回復時間をリセットしておく
		ResetLastRecoveryTime(0);
		
		m_data.recovery_time = 1200;
		
		// The record gets its own list copied from the default avatars, not the static array
		// itself.
		m_data.possess_avatar_id_list = new System.Collections.Generic.List<int>(DEFAULT_AVATAR_ARRAY);

		// MaxStamina is set before NowStamina because the NowStamina setter compares against it.
		// The next line replaces the 5 with the stm_max parameter, whose default is also 5, and
		// each assignment fires the stamina listeners.
		MaxStamina = 5;
		MaxStamina = GameDataManager.ParamData.SearchParameterInt("stm_max", 0, 5);
		NowStamina = MaxStamina;
		RecoveryTime = 1200;
		StaminaRecoveryVal = 1;
	}

	// スタミナ変更時イベント追加
	public void AddChangeStaminaEvent(OnChangeStamina _on_change)
	{
		// Duplicate registrations are ignored, so each delegate runs at most once per change.
		if (!m_on_change_stamina_list.Contains(_on_change)) {
			m_on_change_stamina_list.Add(_on_change);
		}
	}
	
	// スタミナ変更時イベント削除
	public void RemoveChangeStaminaEvent(OnChangeStamina _on_change)
	{
		m_on_change_stamina_list.Remove(_on_change);
	}

	// スタミナ変更時イベント実行
	private void ExecuteChangeStaminaEvent()
	{
		// 一応ステータスの中身をリークさせないために値をコピーしておく
		int max = MaxStamina; 
		int now = NowStamina;
	
		// Null entries are skipped, and max and now are read once before the loop, so every
		// listener sees the same pair.
		foreach(var on_change in m_on_change_stamina_list) {
			if (on_change == null) {
				continue;
			}
			
			on_change(max, now);
		}
	}
	
	// スタミナ回復時間変更時イベント登録
	public void SetChangeStaminaTimerEvent(OnChangeStaminaTimer _on_change, bool _is_exe_immediately=true)
	{
		// A null callback is ignored and does not clear the slot; a non-null one replaces the
		// previous callback. With _is_exe_immediately set, the new callback gets the current
		// remaining seconds with _is_force true.
		if (_on_change == null) {
			return;
		}
		
		m_on_change_stamina_timer = _on_change;

		if (_is_exe_immediately) {
			_on_change(CalculateRemainStaminaSec(), true);
		}
	}
	
	// スタミナ回復時間変更時イベント実行
	private void ExecuteChangeStaminaTimerEvent(int _sec, bool _is_force)
	{
		if (m_on_change_stamina_timer == null)	{
			return;
		}
		
		m_on_change_stamina_timer(_sec, _is_force);
	}

	// スタミナ無限の時間変更時イベント登録
	public void SetChangeStaminaInfinityTimerEvent(OnChangeStaminaInfinityTimer _on_change)
	{
		// Unlike the timer registration, null is stored here and clears the callback.
		m_on_change_stamina_infinity_timer = _on_change;
	}

	// スタミナ無限の時間変更時イベント実行
	private void ExecuteChangeStaminaInfinityTimerEvent(int _sec)
	{
		if (m_on_change_stamina_infinity_timer == null)	{
			return;
		}
		
		m_on_change_stamina_infinity_timer(_sec);
	}

	// 未読メール数変更時イベント登録
	public void SetMailUnreadCountEvent(OnChangeMailUnreadCount _on_change)
	{
		m_on_change_mail_unread_count = _on_change;
	}

	// 未読メール数変更時イベント実行
	private void ExecuteMailUnreadCountEvent(int _num)
	{
		if (m_on_change_mail_unread_count == null)	{
			return;
		}
		
		m_on_change_mail_unread_count(_num);
	}

	// スタミナ消費処理
	public void ConsumeStamina(int _val)
	{
		// あり得ない検索だと思われるので弾く
		if (_val <= 0) {
			return;
		}
		
		// 全回復時からの減算だと思われるので、タイマー計算をリセット
		if (IsMaxStamina) {
			// After this reset the elapsed time is 0, so the timer listener is told the full
			// RecoveryTime, with force set.
			ResetLastRecoveryTime(0);
			ExecuteChangeStaminaTimerEvent(CalculateRemainStaminaSec(), true);
		}
		
		// Stamina stops at zero: 2 minus 5 gives 0.
		int result = System.Math.Max(NowStamina - _val, 0);
		NowStamina = result;
	}
	
	// スタミナ回復処理
	public void RecoveryStamina(int _num)
	{
		// Zero and negative amounts are ignored; positive ones are added through the NowStamina
		// setter without a cap at MaxStamina.
		if (_num <= 0) {
			return;
		}
		
		NowStamina += _num;
	}
	
	// 無限スタミナ時間設定
	public void SetStaminaInfinityTime(System.DateTime _heart_infinity_limit_datetime)
	{
		// Converts the deadline to Unix seconds and recomputes the remaining time at once, so a
		// deadline already past ends infinity during this call.
		m_heart_infinity_limit_unix_time = Eclair.UnixTime.DateTimeToUnixTime(_heart_infinity_limit_datetime);
		UpdateStaminaTimerWhileInfinity();
	}
	
	// 指定分のスタミナがあるか
	public bool IsEnoughStamina(int _val)
	{
		// 無限スタミナ中か、スタミナが足りている
		return m_heart_infinity_time_remain > 0 || !(NowStamina < _val);
	}

	// サーバー時間から特定の秒数後に設定(秒数経過後に残り時間へ変換できるように作成してある)
	private void ResetLastRecoveryTime(int _remain_sec)
	{
		// With server time T and 100 passed in, the stored value is T-100.
		// CalculateElapsedStaminaTime then reads 100 at once, so the next recovery comes 100
		// seconds sooner.
		LastStaminaRecoveryAt = TimeManager.GetInstance().ServerTime - _remain_sec;
	}
	
	// アバターを追加
	public void AddAvatar(int _avatar_no)
	{
		// An avatar already owned is not added a second time.
		if (!m_data.possess_avatar_id_list.Contains(_avatar_no)) {
			m_data.possess_avatar_id_list.Add(_avatar_no);
		}
	}
	
	// アバター一覧を設定
	public void SetAvatarList(int[] _avatar_no_array)
	{
		// Replaces the contents while keeping the same list object.
		m_data.possess_avatar_id_list.Clear();
		m_data.possess_avatar_id_list.AddRange(_avatar_no_array);
	}

	// 更新処理
	public void Update()
	{
		UpdateStamina();
	}

	//========================================
	// プライベート関数
	//========================================
	// スタミナ更新処理
	private void UpdateStamina()
	{
		// 無限スタミナ中ならタイマーを更新
		if (m_heart_infinity_time_remain > 0) {
			// Infinity is checked first, so regeneration and its timer event pause while it lasts.
			// LastStaminaRecoveryAt is not moved in the meantime, so the elapsed time keeps
			// growing.
			UpdateStaminaTimerWhileInfinity();
			return;
		}
		
		// 最大値であれば更新不要
		if (IsMaxStamina) {
			return;
		}
		
		// 回復処理
		UpdateStaminaTimer();
	}

	// 時間をかけて回復するスタミナ更新処理
	private void UpdateStaminaTimer()
	{
		// 1.最終スタミナ回復時から経過時間を算出
		int elapsed_time = CalculateElapsedStaminaTime();

		int remain_time = RecoveryTime;
		// A RecoveryTime of zero or less skips regeneration and so never divides by zero. Example:
		// RecoveryTime 1200, elapsed 2500 and a recovery value of 1 add two points, capped at
		// MaxStamina. The 100-second remainder is carried into the next interval.
		if (remain_time > 0 && elapsed_time >= remain_time) {
			// リアルだとうちの回復方程式は固定値かけ算なので特に気にしない
			int recov = elapsed_time / remain_time * StaminaRecoveryVal;
			
			// スタミナ回復
			int result = System.Math.Min(NowStamina + recov, MaxStamina);
			NowStamina = result;
			
			// 次の回復では余剰時間込みで起算する
			int offset = elapsed_time % remain_time;
			ResetLastRecoveryTime(offset);
		}
		
		// Fires on every update while below full, with _is_force false. The seconds come from
		// elapsed_time as read at the start of this call, before any reset above.
		ExecuteChangeStaminaTimerEvent(remain_time - elapsed_time, false);
	}

	// 無限スタミナ中のタイマー更新処理
	private void UpdateStaminaTimerWhileInfinity()
	{
		// 残り時間を算出
		int remain_sec = (int)(m_heart_infinity_limit_unix_time - TimeManager.GetInstance().ServerTime);
		if (m_heart_infinity_time_remain != remain_sec) {
			ExecuteChangeStaminaInfinityTimerEvent(remain_sec);
		}
		m_heart_infinity_time_remain = remain_sec;
		
		// 終了していたらもう一度タイマー関連を更新して終了
		if (m_heart_infinity_time_remain <= 0) {
			// 無限スタミナが終わったので、もう一度スタミナの更新と変更イベント実行
			UpdateStamina();
			// UpdateStamina now sees a remaining time that is not positive, so it takes the
			// regeneration path instead of coming back here.
			ExecuteChangeStaminaEvent();
		}
	}

	// スタミナ経過時間を計算
	private int CalculateElapsedStaminaTime()
	{
		// Truncates the long difference to int. While stamina sits at full this value keeps
		// growing, because LastStaminaRecoveryAt moves only on a reset or a recovery.
		return (int)(TimeManager.GetInstance().ServerTime - LastStaminaRecoveryAt);
	}
	
	// スタミナ回復まで残り秒数を算出
	public int CalculateRemainStaminaSec()
	{
		// 経過時間を回復必要時間から減算し、まだ回復しないだろう秒数を計算
		return RecoveryTime - CalculateElapsedStaminaTime();
	}
}
