/*
 * Runs the gate window that unlocks the next world. Setup stores the phase and costs, writes the
 * star and sapphire requirement texts, and leaves at most one of the star and sapphire buttons
 * enabled. A button press checks the local balance, records the open type and posts the open-gate
 * request. Success applies the server's sapphires, world progress and stage clear states, saves,
 * hides the gate, and closes after a short delay with input blocked. OnDestroy reports through
 * OnMenuSelected whether an open type is still recorded; a cancelled request resets it before
 * returning to the title scene.
 */
using UnityEngine;
using System;
using Network;
using Master;


/// <summary>
/// <see cref="BarrierContent.MenuBarrierContent"/>
/// 
/// WINDOW_ID=win_fld_brr
/// 
/// * 1 : {0} more stars!
/// * 2 : Pay {0} gems.
/// * 3 : Open the galaxy!
/// * 5 : Collect.
/// * 6 : Enough stars!
/// </summary>
public class MenuBarrierContent : MenuContentBase
{
	/// <summary>
	/// Seconds between hiding the gate and closing the window in CloseSequence.
	/// </summary>
	private const float m_dalay = 0.5f;	// CloseSequence 実行から Close まで

	[Serializable]
	public class OpenButtons
	{
		public GameObject	ButtonObject;
		public CommonButton	Button;
		public UILabel		LabelNeedNum;
	}
	
	#region Serialize Members

	[SerializeField]
	private UILabel m_LabelRemainStar = null;		//!< 残り星数

	[SerializeField]
	private UISprite m_SpriteGate = null;

	[SerializeField]
	private OpenButtons m_OpenButtonStar = null;	//!< 解放ボタン(星)

	[SerializeField]
	private OpenButtons m_OpenButtonSapphire = null;	//!< 解放ボタン(サファイア)

	#endregion

	#region Member Variables

	/// <summary>
	/// Value given to Setup and sent with the open request.
	/// </summary>
	private int m_phase = 0;	//!< ステージNoを割り出すための数値
	private int m_need_star = 0;		//!< 解放に必要な星数
	private int m_need_sapphire = 0;	//!< 解放に必要なサファイア数
	private int m_need_coin = 0;		//!< 解放に必要なコイン数
	/// <summary>
	/// Set when a request is posted and reset to NONE only on cancel. OnDestroy reports whether it
	/// differs from NONE.
	/// </summary>
	private BarrierStageConfig.eOpenType m_open_type = BarrierStageConfig.eOpenType.NONE;	//!< 解放方法

	#endregion

	#region Public Properties

	#endregion

	#region Public Functions

	public void Setup(int _phase, bool _can_open, int _need_star, int _have_star)
	{
		this.m_phase = _phase;

		string need_str_base = GameDataManager.SystemText.SearchTextString("win_fld_brr", 5);	// Collect.という文言の取得

		// 星ボタンの開放条件テキスト設定
		this.m_need_star = _need_star;
		m_OpenButtonStar.LabelNeedNum.text = string.Format(need_str_base, this.m_need_star);

		// サファイアボタンの開放条件テキスト設定
		// (価格はゲートマスターのもの、無ければパラメータ)
		WorldMasters world_master = GameDataManager.StageConfig.SeachStageData(_phase);
		// The sapphire cost comes from the gate master when both the world and gate lookups
		// succeed, and from the brr_open_coin parameter otherwise. The coin cost falls back to 0.
		GateMasters gate_master = (world_master != null) ? GameDataManager.BarrierStageConfig.SearchBarrierInfo(world_master.MastersId) : null;
		m_need_sapphire = (gate_master != null) ? gate_master.UseStoneNumber : GameDataManager.ParamData.SearchParameterInt("brr_open_coin");
		m_need_coin = (gate_master != null) ? gate_master.NeedCoinNumber : 0;
		m_OpenButtonSapphire.LabelNeedNum.text = string.Format(need_str_base, m_need_sapphire);

		// 開放条件を満たすまでの残り星数
		int remain_star = Mathf.Max(_need_star - _have_star, 0);
		bool is_enough_star = (remain_star <= 0);

		// 解放条件を満たすまでの残り星数の表示設定
		if (is_enough_star)
		{
			// Enough stars!という文言を取得して表示
			m_LabelRemainStar.text = GameDataManager.SystemText.SearchTextString("win_fld_brr", 6);
		}
		else
		{
			// {0} more stars!という文言を取得して必要な星数を反映して表示
			string text_format = GameDataManager.SystemText.SearchTextString("win_fld_brr", 1);
			m_LabelRemainStar.text = string.Format(text_format, remain_star);
		}

		// 開放ボタンを開放できるかどうかの設定
		if (!is_enough_star || !_can_open)
		{
			// The star button works only with enough stars and _can_open. The sapphire button
			// works only with too few stars and _can_open, so at most one stays touchable. Buttons
			// are only disabled here, never re-enabled.
			UIUtility.SetUIColorChildren(m_OpenButtonStar.ButtonObject, UIUtility.DisableButtonColor);
			m_OpenButtonStar.Button.IsTouchable = false;
		}
		if (is_enough_star || !_can_open)
		{
			UIUtility.SetUIColorChildren(m_OpenButtonSapphire.ButtonObject, UIUtility.DisableButtonColor);
			m_OpenButtonSapphire.Button.IsTouchable = false;
		}

	}

	#endregion

	#region Private Functions

	/// <summary>
	/// ゲートを開ける(今は消しているだけ)
	/// </summary>
	private void OpenGate()
	{
		m_SpriteGate.gameObject.SetActive(false);
	}

	/// <summary>
	/// 解放成功時のシーケンス
	/// </summary>
	private void CloseSequence()
	{
		// Input stays disabled from this push until the delayed action pops it, covering the gap
		// between hiding the gate and closing.
		UIStateController.PushState();
		UIStateController.SetUIState( UIStateController.UIType.All, UIStateController.UIState.Disable );

		// とりあえずゲートを消す
		OpenGate();

		StartCoroutine(Utility.Enumerator.DelayAction(m_dalay, () =>
			{
				Menu.Close(1);
				UIStateController.PopState();
			}
		));
	}

	/// <summary>
	/// 解放ボタンを押した(サファイアでの解放)
	/// </summary>
	/// <param name="_arg"></param>
	private void OnButtonSapphireOpenGate(CommonButton.ClickArg _arg)
	{
		// The balance is checked locally before posting. A shortfall opens the empty-sapphire
		// window and sends nothing.
		if (PlayData.PurchaseStatus.SapphireNum >= m_need_sapphire)
		{
			// サファイア数十分
			PostOpenGate(m_phase, BarrierStageConfig.eOpenType.SAPPHIRE);
		}
		else
		{
			// サファイア不足
			MenuUtil.ShowEmptySapphire(null, MenuManager.ePriority.IMMEDIATE);
		}
	}
	
	/// <summary>
	/// 解放ボタンを押した(星での解放)
	/// </summary>
	/// <param name="_arg"></param>
	private void OnButtonStarOpenGate(CommonButton.ClickArg _arg)
	{
		// There is no local star check here; Setup leaves this button touchable only when enough
		// stars were found.
		PostOpenGate(m_phase, BarrierStageConfig.eOpenType.STAR);
	}
	
	/// <summary>
	/// 解放ボタンを押した(コインでの解放)
	/// </summary>
	/// <param name="_arg"></param>
	private void OnButtonCoinOpenGate(CommonButton.ClickArg _arg)
	{
		// Checks CoinNum against the gate master's coin cost, which is 0 when no gate master was
		// found.
		if (PlayData.PurchaseStatus.CoinNum >= m_need_coin)
		{
			// コイン数十分
			PostOpenGate(m_phase, BarrierStageConfig.eOpenType.COIN);
		}
		else
		{
			// コイン不足
			MenuUtil.ShowEmptyCoin(null, MenuManager.ePriority.IMMEDIATE);
		}
	}

	/// <summary>
	/// ゲートを開ける通信を飛ばす
	/// </summary>
	private void PostOpenGate(int _world_maseters_id, BarrierStageConfig.eOpenType _open_type)
	{
		// Recorded before sending, so the offline path knows what to deduct and OnDestroy can
		// report the open.
		m_open_type = _open_type;

		ConnectionClient client = new ConnectionClient();

		OpenGatePost post = new OpenGatePost();
        post.OnReceivedResponseEvent = client.OnReceivedPostResult;
		post.SetWorldMastersID(_world_maseters_id);
		post.SetOpenType(_open_type);

		client.OnSuccessEvent = OnSuccessOpenGate;
		client.OnCancelEvent  = OnCancelOpenGate;

		client.WWWPost(post, post);
	}

	/// <summary>
	/// ゲートを開ける通信成功時のコールバック
	/// </summary>
	/// <param name="_receive"></param>
	private void OnSuccessOpenGate(WWWReceivedBaseModel _receive)
	{
		// 受信一式
		OpenGateReceived received = _receive as OpenGateReceived;
		// An unexpected response type stops here, leaving the window open and the gate shown.
		// Otherwise the server values are stored before saving, so the save includes them.
		if (received == null)
		{
			return;
		}

		// サファイア値の設定
		PlayData.PurchaseStatus.SetSapphire(received.UserStones);

		// 世界の解放最新値の設定
		PlayData.StageStatus.LastestClearWorldMastersID = received.LastestWorldMastersID;

		// ステージ解放状況の更新
		PlayData.StageStatus.UpdatePhase(StageConfig.eCategory.NORMAL);

		// ステージDataの再設定
		PlayData.StageStatus.SetStageClearStatusArray(received.StageClearStatusArray);
		
		// セーブする
		SaveData.Save();

		// 後始末
		CloseSequence();
	}

	/// <summary>
	/// ゲートを開ける通信失敗(キャンセル)時のコールバック
	/// </summary>
	/// <param name="_receive"></param>
	private void OnCancelOpenGate(WWWReceivedBaseModel _receive)
	{
		// Resetting the type makes OnDestroy report the gate as not opened.
		m_open_type = BarrierStageConfig.eOpenType.NONE;
		NetworkUtility.BackToTitleScene();
	}

	/// <summary>
	/// ゲートを開ける通信を飛ばさずにオフラインで解放
	/// </summary>
	void OnOfflineOpenGate()
	{
		// 世界の解放状況の更新
		PlayData.StageStatus.UpdatePhase(StageConfig.eCategory.NORMAL);

		// 消費アイテムの減少
		if (m_open_type == BarrierStageConfig.eOpenType.SAPPHIRE)
		{
			// The star open type deducts nothing; the sapphire and coin types spend the costs
			// computed in Setup.
			PlayData.PurchaseStatus.ConsumeSapphire(m_need_sapphire);
		}
		else if (m_open_type == BarrierStageConfig.eOpenType.COIN)
		{
			PlayData.PurchaseStatus.ConsumeCoin(m_need_coin);
		}

		// セーブ
		SaveData.Save();

		// 後始末
		CloseSequence();
	}

	void OnDestroy()
	{
		if (OnMenuSelected != null)
		{
			// Passes true when an open type was recorded and not cleared by a cancel.
			OnMenuSelected(m_open_type != BarrierStageConfig.eOpenType.NONE);
		}
	}
	#endregion
}
