/*
 * Keeps the shared status bar for stamina, coins, crystals and stars in step with the play data.
 * Awake seeds the values and subscribes the setters to play data change events. Each setter only
 * stores its value and sets a bit in m_change_flags; Update then redraws just the flagged labels
 * and clears the bits, so several changes in one frame cost a single redraw. While unlimited
 * stamina is running, its remaining time replaces the normal stamina texts. Open and Close move
 * sections in or out through their animators and record the shown ones in m_view_type.
 */
using System;
using UnityEngine;

/*! @brief MENU共通ステータスバー */
public class MenuStatusBar : AbstractManager<MenuStatusBar>
{
	#region 変数
	[SerializeField] private Objects m_Objects;

	// Panel類にUIPanel.Updateが毎フレーム呼び出されないように利用するUIPanelUpdater.
	private UIPanelUpdater m_panel_updater;

	/// <summary>
	/// Set by FlyHeartEff and run after the heart effect ends; a later flight replaces the callback
	/// of an earlier one still in the air.
	/// </summary>
	private System.Action m_on_end_fly_heart = null;

	//! 更新チェック用 スタミナ最大値
	private int m_max_stamina = 0;
	//! 更新チェック用 現在スタミナ
	private int m_now_stamina = 0;
	//! 更新チェック用 コイン
	private int m_coin = 0;
	//! 更新チェック用 クリスタル
	private int m_sapphire = 0;
	//! 更新チェック用 星
	private int m_star = 0;
	//! 無制限用の残り表示モードの場合の残り
	private int m_stamina_sec = 0;
	//! スタミナ無制限激使用モード
	private int m_stamina_infinity_sec = 0;
	//! 変更フラグ
	private eChangeFlag m_change_flags = 0;
	//! 表示フラグ
	private eInOutFlag m_view_type = 0;
	#endregion
	
	//------------------------------------------------------------------------------
	#region 非公開構造体/列挙定数
	//------------------------------------------------------------------------------
	//! 状態
	private enum eInOutState
	{
		/// <summary>
		/// Close writes Out (0) and Open writes In (1) to each animator's "State" parameter.
		/// </summary>
		Out,
		In,
	}

	[System.Serializable]
	private class Objects
	{
		public UIPanel Panel;
		public GameObject ObjRoot;
		public TweenPosition TweenOpen;
		public UILabel LabelStanima;
		public UILabel LabelStanimaTimer;
		public UILabel LabelCoinNum;
		public UILabel LabelSapphireNum;
		public UILabel LabelStarNum;
		public Animator[] AnimatorArray;
		public GameObject ObjEffHeartPrefab;
		public Transform TransHeart;
	}

	/// <summary>
	/// Hashed once so the SetInteger calls skip the string lookup.
	/// </summary>
	private static readonly int STATE_ID = Animator.StringToHash("State");

	//! 各アニメータの位置
	private enum eAnimatorIndex
	{
		/// <summary>
		/// These are positions in AnimatorArray, so Open or Close with All needs an entry at each
		/// of these five indices.
		/// </summary>
		Stamina,
		Coin,
		Sapphire,
		Cloud,
		Star
	}

	//! 開閉タイプ
	[System.Flags]
	public enum eInOutFlag
	{
		None		= 0,
		Stamina		= (1 << 0),
		Coin		= (1 << 1),
		Sapphire	= (1 << 2),
		Cloud		= (1 << 3),
		Star		= (1 << 4),
		All			= Stamina | Coin | Sapphire | Cloud | Star,
		WithoutStar	= Stamina | Coin | Sapphire | Cloud,
	}

	//! 更新フラグ
	[System.Flags]
	private enum eChangeFlag
	{
		/// <summary>
		/// Bits set by the setters and read by UpdateStatus; None is zero.
		/// </summary>
		None,
		Coin			= (1 << 0),
		Stamina			= (1 << 1),
		StaminaTimer	= (1 << 2),
		Sapphire		= (1 << 3),
		Star			= (1 << 4),
		StaminaInfinity	= (1 << 5),
	}
	#endregion

	#region プロパティ
	public bool IsOpen
	{
		// True while any section bit remains set; Close does not deactivate ObjRoot.
		get { return m_view_type != eInOutFlag.None; }
	}

	public eInOutFlag InOutFlag
	{
		get { return m_view_type; }
	}

	private bool IsStaminaInfinity
	{
		get
		{
			// Any positive remaining time switches the stamina labels to the unlimited display.
			return m_stamina_infinity_sec > 0;
		}
	}
	#endregion
	 
	//------------------------------------------------------------------------------
	#region コールバック
	//------------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		// 初期化
		SetStamina(PlayData.PlayerData.MaxStamina, PlayData.PlayerData.NowStamina);
		
		// These initial setters only reserve changes, so the labels are filled in by the first
		// UpdateStatus.
		SetStarNum(PlayData.StageStatus.StarNum);
		SetCoinNum(PlayData.PurchaseStatus.CoinNum);
		SetSapphireNum(PlayData.PurchaseStatus.SapphireNum);

		// プレイデータのスタミナ変動イベントにフックする
		PlayData.PlayerData.AddChangeStaminaEvent(SetStamina);
		PlayData.PlayerData.SetChangeStaminaTimerEvent(SetStaminaTimer, true);// 強制更新（初回）
		PlayData.PlayerData.SetChangeStaminaInfinityTimerEvent(SetStaminaTimerWhileInfinity);
		// スターの変動イベント
		PlayData.StageStatus.OnChangeStarNum = SetStarNum;
		// コインの変動イベント
		PlayData.PurchaseStatus.AddChangeCoinNumEvent(SetCoinNum);
		// クリスタルの変動イベント
		PlayData.PurchaseStatus.AddChangeSapphireNumEvent(SetSapphireNum);

		// The bar stays hidden until Open activates ObjRoot.
		m_Objects.ObjRoot.SetActive(false);
	}

	protected override void OnDestroy()
	{
		// プレイデータのスタミナ変動イベントからはずす
		PlayData.PlayerData.RemoveChangeStaminaEvent(SetStamina);
		// スターの変動イベントから外す
		PlayData.StageStatus.OnChangeStarNum = null;
		// クリスタルの変動イベントから外す
		PlayData.PurchaseStatus.RemoveChangeSapphireNumEvent(SetSapphireNum);
		PlayData.PurchaseStatus.RemoveChangeCoinNumEvent(SetCoinNum);
		PlayData.PlayerData.SetChangeStaminaInfinityTimerEvent(null);

		base.OnDestroy();
	}

	// コインのプラスボタンが押された
	private void OnClickButtonCoinPlus(CommonButton.ClickArg _arg)
	{
		// コインショップを開く
		MenuUtil.ShowCoinShopMenu(null, MenuManager.ePriority.IMMEDIATE);
	}

	// スタミナのプラスボタンが押された
	private void OnClickButtonLifePlus(CommonButton.ClickArg _arg)
	{
		MenuUtil.ShowStaminaRecoveryWindow(null, MenuManager.ePriority.IMMEDIATE);
	}

	// クリスタルのプラスボタンが押された
	private void OnClickButtonSapphirePlus(CommonButton.ClickArg _arg)
	{
		MenuUtil.ShowSapphireShopMenu(null, MenuManager.ePriority.IMMEDIATE);
	}
	#endregion

	//------------------------------------------------------------------------------
	#region プライベートメソッド
	//------------------------------------------------------------------------------
	// 更新予約を追加する
	private void ReserveChange(eChangeFlag _flag)
	{
		m_change_flags |= _flag;
	}

	// 予約されているか
	private bool IsReservedChange(eChangeFlag _flag)
	{
		// Any shared bit counts, so a combined flag matches if one of its bits is reserved.
		return (m_change_flags & _flag) > 0;
	}

	// スタミナの表示
	private void SetStamina(int _max, int _now)
	{
		m_max_stamina = _max;
		m_now_stamina = _now;
		ReserveChange(eChangeFlag.Stamina);
	}

	private void UpdateStaminaLabel()
	{
		// While unlimited stamina runs, UpdateStaminaInfinity writes both stamina labels.
		if (IsStaminaInfinity) { return; }

		// Example: now 12 with max 10 shows "10" and a timer label of "+2". Now 7 with max 10
		// shows "7" and leaves the timer label to UpdateStaminaTimerLabel.
		int stamina = Math.Min(m_now_stamina, m_max_stamina);
		m_Objects.LabelStanima.text = stamina.ToString();

		// 最大値以上の場合
		if (m_now_stamina >= m_max_stamina)
		{
			// The surplus is capped at 9999, so now 10020 with max 10 shows "+9999".
			int remain_stamina = Math.Min((m_now_stamina - m_max_stamina), 9999);
			m_Objects.LabelStanimaTimer.text = string.Format("+{0}", remain_stamina);// 10000以上だとはみ出るので、制限をかける
		}
	}

	//! スタミナの回復時間をセットする。
	private void SetStaminaTimer(int _remain_sec, bool _is_force)
	{
		// 強制更新でない abd 同じ時間が設定された場合破棄する。
		if (!_is_force && m_stamina_sec == _remain_sec)
		{
			return;
		}

		m_stamina_sec = _remain_sec;
		ReserveChange(eChangeFlag.StaminaTimer);
		// Stamina is reserved as well, so the count is redrawn alongside the countdown.
		ReserveChange(eChangeFlag.Stamina);
	}

	//! スタミナの回復時間を文字列に反映
	private void UpdateStaminaTimerLabel()
	{
		// 最大量に満たないとき または無制限でない場合に
		if (m_now_stamina >= m_max_stamina || IsStaminaInfinity)
		{
			// At or above the maximum, UpdateStaminaLabel has already written the "+N" surplus
			// into this label.
			return;
		}

		m_Objects.LabelStanimaTimer.text = ConvertStaminaTimeText(m_stamina_sec);
	}

	private string ConvertStaminaTimeText(int _stamina_time)
	{
		// Minutes are not wrapped into hours: 125 gives "02:05" and 3725 gives "62:05".
		int min = _stamina_time / 60;
		int sec = _stamina_time % 60;
		string time_str = string.Format("{0:D2}:{1:D2}", min, sec);	// HH:MMをStringTableから持ってくる場合は"time_str"

		return time_str;
	}


	//! 無制限中専用スタミナタイマー
	private void SetStaminaTimerWhileInfinity(int _remain_sec)
	{
		m_stamina_infinity_sec = _remain_sec;

		// 無制限時間を判定することはままあるけど時間が切れる瞬間しかこの処理を通ることはまず無い、
		// と思っていたら何故か見習いストーリーで通常に出た（処理5回だし単にタイミングが合わなかったとか？）。
		if (m_stamina_infinity_sec <= 0)
		{
			// When the unlimited time runs out, both normal flags are reserved so the count and
			// countdown replace the unlimited text.
			ReserveChange(eChangeFlag.Stamina);
			ReserveChange(eChangeFlag.StaminaTimer);
		}
		else
		{
			ReserveChange(eChangeFlag.StaminaInfinity);
		}
	}

	//! スタミナの無制限の反映
	private void UpdateStaminaInfinity()
	{
		// The text id "infinity" fills the count label, and the remaining unlimited seconds use
		// the same mm:ss format as recovery.
		m_Objects.LabelStanima.text = GameDataManager.SystemText.SearchTextString("infinity", 0);
		m_Objects.LabelStanimaTimer.text = ConvertStaminaTimeText(m_stamina_infinity_sec);
	}

	// コインの表示
	private void SetCoinNum(int _num)
	{
		m_coin = _num;
		ReserveChange(eChangeFlag.Coin);
	}

	// コインラベルの更新
	private void UpdateCoinLabel()
	{
		m_Objects.LabelCoinNum.text = m_coin.ToString();
	}

	// クリスタルの表示
	private void SetSapphireNum(int _num)
	{
		m_sapphire = _num;
		ReserveChange(eChangeFlag.Sapphire);
	}

	// クリスタルラベルの更新
	private void UpdateSapphireLabel()
	{
		m_Objects.LabelSapphireNum.text = m_sapphire.ToString();
	}

	// スターの表示
	private void SetStarNum(int _num)
	{
		m_star = _num;
		ReserveChange(eChangeFlag.Star);
	}

	// スターラベルの更新
	private void UpdateStarLabel()
	{
		m_Objects.LabelStarNum.text = m_star.ToString();
	}

	// ステージ位置の設定
	public void SetStageName(int _world, int _stage)
	{
	}

	//! Panelの描画をUIPanelの更新タイミングに依存せず更新予約する。
	private void ReserveUpdatePanel()
	{
	}

	//! Panelの描画をUIPanel.UpdateTransform()呼び出し直後に
	//! 指定秒数後に上書きする場合はこちらを利用する。(通信用)
	private void ReserveUpdatePanel(float _sec)
	{
	}
	#endregion

	//------------------------------------------------------------------------------
	#region 公開メソッド
	//------------------------------------------------------------------------------
	//! 全開く
	public void Open()
	{
		// All includes Star; call Open(eInOutFlag.WithoutStar) to keep the star section out.
		Open(eInOutFlag.All);
	}

	//! 全閉じる
	public void Close()
	{
		Close(eInOutFlag.All);
	}

	//! 開く
	public void Open(eInOutFlag flag)
	{
		// Each flag present in the argument sets its own animator to In; sections not named keep
		// their current state.
		if ((flag & eInOutFlag.Stamina) == eInOutFlag.Stamina)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Stamina].SetInteger(STATE_ID, (int)eInOutState.In);
		}

		if ((flag & eInOutFlag.Coin) == eInOutFlag.Coin)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Coin].SetInteger(STATE_ID, (int)eInOutState.In);
		}

		if ((flag & eInOutFlag.Sapphire) == eInOutFlag.Sapphire)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Sapphire].SetInteger(STATE_ID, (int)eInOutState.In);
		}

		if ((flag & eInOutFlag.Cloud) == eInOutFlag.Cloud)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Cloud].SetInteger(STATE_ID, (int)eInOutState.In);
		}

		if ((flag & eInOutFlag.Star) == eInOutFlag.Star)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Star].SetInteger(STATE_ID, (int)eInOutState.In);
		}

		// ObjRoot is activated on every Open, even with None, while m_view_type only gains the
		// given bits.
		m_Objects.ObjRoot.SetActive(true);

		m_view_type |= flag;
	}

	//! 閉じる
	public void Close(eInOutFlag flag)
	{
		if ((flag & eInOutFlag.Stamina) == eInOutFlag.Stamina)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Stamina].SetInteger(STATE_ID, (int)eInOutState.Out );
		}

		if ((flag & eInOutFlag.Coin) == eInOutFlag.Coin)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Coin].SetInteger(STATE_ID, (int)eInOutState.Out);
		}

		if ((flag & eInOutFlag.Sapphire) == eInOutFlag.Sapphire)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Sapphire].SetInteger(STATE_ID, (int)eInOutState.Out);
		}

		if ((flag & eInOutFlag.Cloud) == eInOutFlag.Cloud)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Cloud].SetInteger(STATE_ID, (int)eInOutState.Out);
		}

		if ((flag & eInOutFlag.Star) == eInOutFlag.Star)
		{
			m_Objects.AnimatorArray[(int)eAnimatorIndex.Star].SetInteger(STATE_ID, (int)eInOutState.Out);
		}

		// Removes only the given bits: Open(All) then Close(Coin) leaves Stamina, Sapphire, Cloud
		// and Star set, so IsOpen stays true.
		m_view_type &= ~flag;
	}

	//! MenuManager.ePriority.HALF_BLACK 前にステータスを表示させるかどうか。
	public void SetDrawPriority(bool _is_precede_menu_half_black)
	{
		int menu_half_black_depth = AbstractManager<MenuManager>.GetInstance().HalfBlackDepth;
		// Places the panel one above or one below the half-black overlay's depth; a depth of 50
		// gives 51 or 49.
		m_Objects.Panel.depth = _is_precede_menu_half_black ? menu_half_black_depth + 1 : menu_half_black_depth - 1;
	}

	//! ハートをこのステータスバーまで飛ばす
	//! 第1引数には world 座標を渡す
	public void FlyHeartEff(Vector3 _world_to, float _sec, Action _on_end)
	{
		GameObject eff = Instantiate(m_Objects.ObjEffHeartPrefab) as GameObject;
		// A null result returns before the callback is stored, so _on_end is not called.
		if (eff == null) { return; }

		m_on_end_fly_heart = _on_end;

		Vector3 from = m_Objects.TransHeart.position;
		// mid1 is the midpoint of start and target, and mid2 lies halfway from mid1 to the point
		// with the start's x and the target's y. From (0,0) to (4,2) this gives mid1 (2,1), from2
		// (0,2) and mid2 (1,1.5).
		Vector3 mid1 = MathHelper.Lerp(from, _world_to, 0.5f);

		Vector3 from2 = new Vector3(from.x, _world_to.y);
		Vector3 mid2 = MathHelper.Lerp(mid1, from2, 0.5f);

		eff.gameObject.SetActive(false);
		eff.transform.Reset(m_Objects.Panel.cachedTransform);
		eff.transform.position = from;
		eff.gameObject.SetActive( true );

		// The path runs from the heart anchor through mid2 to the target. When it ends, iTween
		// calls OnEndHeartFly on this object with the effect as its argument.
		iTween.MoveTo(eff, iTween.Hash(
			"path", new Vector3[] { from, mid2, _world_to },
			"movetopath", false,
			"time", _sec,
			"easetype", iTween.EaseType.easeOutCubic,
			"oncompletetarget", gameObject,
			"oncomplete", "OnEndHeartFly",
			"oncompleteparams", eff
		));
	}
	#endregion
	
	//------------------------------------------------------------------------------
	#region コールバック
	//------------------------------------------------------------------------------
	private void OnEndHeartFly(GameObject _obj_heart_eff)
	{
		if (_obj_heart_eff == null)
		{
			return;
		}

		float sec = UIUtility.ANM_TIME_NORMAL;

		// On arrival, the effect grows to twice its size and fades out over the normal animation
		// time.
		iTween.ScaleTo(	_obj_heart_eff, 2f * Vector3.one, sec );
		TweenAlpha.Begin( _obj_heart_eff, sec, 0.0f );

		ParticleSystem particle = _obj_heart_eff.GetComponentInChildren<ParticleSystem>();
		float life_time = sec;
		if( particle != null )
		{
			// Emission stops, and the effect is kept for one particle lifetime so the emitted
			// particles can finish; without particles, the tween time is used.
			particle.emissionRate = 0.0f;
			life_time = particle.startLifetime;
		}

		Destroy( _obj_heart_eff, life_time );
		// The end callback waits the same delay as the destruction.
		StartCoroutine( Utility.Enumerator.DelayAction( life_time, m_on_end_fly_heart ) );
	}

	private void Update()
	{
		UpdateStatus();
	}
	#endregion

	//! ステータス内部テキストの更新
	private void UpdateStatus()
	{
		if (m_change_flags == eChangeFlag.None) { return; }

		if (IsReservedChange(eChangeFlag.Coin)) { UpdateCoinLabel(); }
		if (IsReservedChange(eChangeFlag.Stamina)) { UpdateStaminaLabel(); }
		if (IsReservedChange(eChangeFlag.StaminaTimer)) { UpdateStaminaTimerLabel(); }
		if (IsReservedChange(eChangeFlag.StaminaInfinity)) { UpdateStaminaInfinity(); }
		if (IsReservedChange(eChangeFlag.Sapphire)) { UpdateSapphireLabel(); }
		if (IsReservedChange(eChangeFlag.Star)) { UpdateStarLabel(); }

		// Clearing after all the updates means values set during a frame are drawn once here, and
		// values set later wait for the next frame.
		m_change_flags = eChangeFlag.None;
	}
}
