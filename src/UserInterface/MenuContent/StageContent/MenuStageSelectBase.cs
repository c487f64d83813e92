/*
 * Holds what the stage selection windows share. Setup records the stage ID and its heart cost,
 * PreOpen and PreClose adjust the status bar and then restore it, and PostPlayPuzzle sends the
 * start-puzzle request. A successful response updates stamina, coins and the stage key, saves, and
 * records the attempt; Play then closes the window with IsSelectedPlay and PlayMode set. The
 * example and replay buttons set the same two properties from their own dialogs. PostClose passes
 * the window to OnSelectClosed so the caller can read those results, and a cancelled request
 * closes the window and returns to the title scene.
 */
using UnityEngine;
using System;
using System.Linq;
using GameSaveData;
using Master;
using Network;

/// <summary>
/// <see cref="StageContent.MenuStageSelectBase"/>
/// </summary>
public abstract class MenuStageSelectBase : MenuBase
{
	#region Serialize Members

	[SerializeField]
	private Transform m_TransPlayButton;	// フォーカス設定用

	#endregion

	#region Private Properties

	/// <summary>
	/// Each subclass names its stage category, which Setup uses for the master lookup and which is
	/// recorded in the return data.
	/// </summary>
	protected abstract StageConfig.eCategory Category { get; }	//!< ステージ種類

	#endregion

	#region Member Variables

	private int m_stage_id = 0;		//!< パズルステージID
	protected PuzzleConfig.Mission[] m_Mission	= null;		//!< 選択可能なミッション

	protected int[]			m_submission_item_id_array = null;
	protected int[]			m_SelectedSubmissionIDArray = null;

	/// <summary>
	/// Number of menus that Play and OnCancelPlayPuzzle close: 1 for this window alone, or 2 once
	/// PostPlayPuzzle sees KillCallerWindow turned on.
	/// </summary>
	private int m_popNum = 1;						//!< Playボタンが押された時に消すメニューの数(Autoを挟んだかどうか)
	private bool m_is_showing_statusbar;			//!< ステータスバーを表示しているステートか
	/// <summary>
	/// Status bar state captured in PreOpen and restored in PreClose.
	/// </summary>
	private MenuStatusBar.eInOutFlag m_statusbar_state;	//!< ステータスバーのステート

	#endregion

	#region Public Properties

	public int				StageID			{	get { return m_stage_id; }								}
	/// <summary>
	/// Stays 0, or keeps its last value, when Setup finds no stage master.
	/// </summary>
	protected int SpendHeartNum { get; private set; }

	public bool	IsSelectedPlay	{	get;	private set;	}		//!< プレイボタンを押して出たかどうか
	public PuzzleConfig.eMode	PlayMode	{	get;	private set;	}		//!< プレイボタンを押して出た時のモード
	public int[]			SelectedSubmissionIDArray	{	get { return m_SelectedSubmissionIDArray; }			}

	public bool				KillCallerWindow	{	get;	set;	}
	public Action<MenuStageSelectBase>	OnSelectClosed	{	get;	set;	}	//!< 選択後が押されて表示を終了した際のアクション

	#endregion

	#region Public Functions
	#endregion

	#region Private Functions

	/// <summary>
	/// 閉じるボタンが押された
	/// </summary>
	/// <param name="_arg"></param>
	protected override void OnButtonClickClose(CommonButton.ClickArg _arg)
	{
		// Closing this way marks the window as not played, so OnSelectClosed sees no play
		// selection.
		this.IsSelectedPlay = false;

		base.OnButtonClickClose(_arg);
	}

	/// <summary>
	/// お手本ボタンが押された
	/// </summary>
	/// <param name="_arg"></param>
	private void OnButtonClickExample(CommonButton.ClickArg _arg)
	{
		MenuUtil.CommonWindowSetting setting = new MenuUtil.CommonWindowSetting();
		setting.cont_id = "win_cnt_auto_solve";
		setting.text_title = GameDataManager.SystemText.SearchTextString("win_fld_auto_slv", 0);
		setting.is_immediate = true;
		setting.on_setup = (MenuManager.MenuInfo _info) =>
		{
			MenuAutoSolveContent content = _info.window_content.GetComponent<MenuAutoSolveContent>();
			if (content != null)
			{
				// 自動解答を選んだら呼び出し元も閉じる
				content.MenuPopNumSelect = 2;
				// The pop count of 2 set above makes a choice in the auto-solve window close this
				// window too. Any choice marks the window as played: FREE maps to HELP mode, PAY
				// to AUTO_CLEAR, and other choices leave PlayMode unchanged.
				content.OnSelect = (MenuAutoSolveContent.eSelect _select) =>
				{
					this.IsSelectedPlay = true;
					if (_select == MenuAutoSolveContent.eSelect.FREE)
					{
						this.PlayMode = PuzzleConfig.eMode.HELP;
					}
					else if (_select == MenuAutoSolveContent.eSelect.PAY)
					{
						this.PlayMode = PuzzleConfig.eMode.AUTO_CLEAR;
					}
				};
			}
		};

		MenuUtil.ShowMenu(setting);
	}

	/// <summary>
	/// リプレイボタンが押された
	/// </summary>
	/// <param name="_arg"></param>
	private void OnButtonClickReplay(CommonButton.ClickArg _arg)
	{
		MenuUtil.CommonWindowSetting setting = new MenuUtil.CommonWindowSetting();
		setting.text_id = "win_fld_replay";
		setting.is_immediate = true;
		setting.on_setup = (MenuManager.MenuInfo _info) =>
		{
			CommonWindow window = _info.menu as CommonWindow;
			if (window == null)
			{
				return;
			}

			// はいを選んだら呼び出し元も閉じる
			window.PopNumYes = 2;
		};
		// On yes the dialog closes two menus (PopNumYes above), taking this window with it. Only
		// yes sets REPLAY mode, and the handler returns true for both answers.
		setting.on_select = (bool _is_yes) =>
		{
			if (_is_yes)
			{
				this.IsSelectedPlay = true;
				this.PlayMode = PuzzleConfig.eMode.REPLAY;
			}
			return true;
		};

		MenuUtil.ShowMenu(setting);
	}

	/// <summary>
	/// 実際の終了
	/// </summary>
	protected override void PostClose()
	{
		base.PostClose();

		// ボタンが押されたら閉じる
		if (OnSelectClosed != null)
		{
			// Runs after the base close, so the caller sees IsSelectedPlay and PlayMode already
			// final.
			OnSelectClosed(this);
		}
	}
	#endregion


	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Each window starts out closing only itself until PostPlayPuzzle applies
		// KillCallerWindow.
		m_popNum = 1;
		m_Mission = null;
	}

    /// <summary>
    /// ステージパラメータの設定
    /// </summary>
    /// <param name="_stage_masters_id"></param>
    protected void Setup(int _stage_masters_id)
    {
        m_stage_id = _stage_masters_id;

        // ステージIDからアイテムが貰えるか,スタミナ使用数を取得
        StageMastersBase stage_data = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(m_stage_id, Category);
        // An unknown stage ID leaves SpendHeartNum unchanged.
        if (stage_data != null)
        {
            SpendHeartNum = stage_data.SpendHeart;
        }
    }

	protected override void PreOpen()
	{
		// ステータスバーの開閉状態保持と星以外のキャラ表示
		MenuStatusBar statusbar = AbstractManager<MenuStatusBar>.GetInstance();
		if (statusbar != null)
		{
			m_statusbar_state = statusbar.InOutFlag;

			// If the bar was fully hidden, it is opened without the star section. In every case
			// the star section is then closed, and the bar is drawn above other UI while this
			// window is open.
			if (m_statusbar_state == MenuStatusBar.eInOutFlag.None)
			{
				statusbar.Open(MenuStatusBar.eInOutFlag.WithoutStar);
			}

			statusbar.SetDrawPriority(true);

			statusbar.Close(MenuStatusBar.eInOutFlag.Star);
		}

		base.PreOpen();
	}

	protected override void PreClose()
	{
		// ステータスバー開閉復元
		MenuStatusBar statusbar = AbstractManager<MenuStatusBar>.GetInstance();
		if (statusbar != null)
		{
			statusbar.SetDrawPriority(false);

			// Undoes PreOpen: a bar that was hidden before is closed again; otherwise the saved
			// state is reopened, which brings the star section back.
			if (m_statusbar_state == MenuStatusBar.eInOutFlag.None)
			{
				statusbar.Close();
			}
			else
			{
				statusbar.Open(m_statusbar_state);
			}

		}

		base.PreClose();
	}


	/// <summary>
	/// パズル挑戦開始の通信
	/// </summary>
	protected void PostPlayPuzzle(StageConfig.eCategory _ctgr, int[] _submission_item_id_array)
	{
		ConnectionClient client = new ConnectionClient();

		PlayPuzzlePost post = new PlayPuzzlePost();
		post.SetStageType(_ctgr);
		post.SetStageMastersID(m_stage_id);
		post.SetSubmissionItemMastersID(_submission_item_id_array);
        // The post forwards its response to the client, which then calls OnSuccessPlayPuzzle or
        // OnCancelPlayPuzzle.
        post.OnReceivedResponseEvent = client.OnReceivedPostResult;
		
		client.OnSuccessEvent = OnSuccessPlayPuzzle;
		client.OnCancelEvent  = OnCancelPlayPuzzle;
		client.WWWPost(post, post);

		// KillCallerWindow is read at request time, so changing it after this call does not alter
		// m_popNum.
		if (KillCallerWindow)
		{
			// 呼んだメニューを同時に消す
			m_popNum = 2;
		}
	}

	/// <summary>
	/// パズルを挑戦する通信成功時のコールバック
	/// </summary>
	private void OnSuccessPlayPuzzle(WWWReceivedBaseModel _receved)
	{
		// 受信内容
		PlayPuzzleReceieved tmp = _receved as PlayPuzzleReceieved;
		// An unexpected response type returns without updating any data or closing the window.
		if (tmp == null)
		{
			return;
		}

		// ステージ挑戦Keyの反映
		PlayData.StageStatus.StageKey = tmp.StageKey;
		// スタミナ数の設定
		PlayData.PlayerData.NowStamina = tmp.NowHeart;
		// コイン数の設定
		PlayData.PurchaseStatus.SetCoin(tmp.NowCoinFree, PurchaseStatus.eObtainType.FREE);
		// The server's free and purchased coin totals replace the local ones. The reservations
		// made while toggling items are cleared right after.
		PlayData.PurchaseStatus.SetCoin(tmp.NowCoinBuy, PurchaseStatus.eObtainType.PURCHASE);
		// ボタンを押す前時点の消費予定コイン値へ戻す
		PlayData.PurchaseStatus.ClearReserveCoin();
	
		// セーブする
		SaveData.Save();
		
		// 挑戦データ記録
		PuzzleReturnData data = new PuzzleReturnData();
		// The return data records the attempt as in progress. Only MenuStageSelect adds its chosen
		// item IDs; other windows leave that field unset.
		data.phase = ePuzzlePhase.PLAYING;
		data.category = Category;
		data.stage_masters_id = m_stage_id;
		MenuStageSelect window = this as MenuStageSelect;
		if (window != null)
		{
			data.submission_item_id_array = window.SelectedSubmissionIDArray;
		}
		SaveData.SavePuzzleReturnData(data);

		

		// ステータスバーが表示されているならハートを飛ばす演出
		var statusbar = AbstractManager<MenuStatusBar>.GetInstance();
		// With the status bar open, all UI input is disabled while a heart flies from the play
		// button for twice the very-slow animation time. The callback restores the input state
		// before Play closes the window. Without the bar, Play runs at once.
		if( statusbar != null && statusbar.IsOpen == true )
		{
			UIStateController.PushState();
			UIStateController.SetUIState( UIStateController.UIType.All, UIStateController.UIState.Disable );
			statusbar.FlyHeartEff( m_TransPlayButton.position, UIUtility.ANM_TIME_VERY_SLOW * 2.0f, () =>
				{
					UIStateController.PopState();
					Play();
				}
			);
			
		}
		else
		{
			Play();
		}
	}

	/// <summary>
	/// パズルを挑戦する通信失敗(キャンセル)時のコールバック
	/// </summary>
	private void OnCancelPlayPuzzle(WWWReceivedBaseModel _receive)
	{
		// ゲームを始める時に開いたメニューを開いた数だけ閉じる
		Close(m_popNum);

		// エラーが出たらログインシーケンスへ飛ばす
		NetworkUtility.BackToTitleScene();
	}

	/// <summary>
	/// パズルを挑戦する通信を飛ばさずにオフラインで遊ぶ
	/// </summary>
	private void OnOfflinePlayPuzzle()
	{
		// スタミナ数を1減らす
		PlayData.PlayerData.ConsumeStamina(1);
		// 消費予定コインを消費する
		PurchaseStatus purchase_status = PlayData.PurchaseStatus;
		// Coins reserved for chosen items are spent locally, and the reservation is then cleared
		// so they are not counted twice. This path takes one unit of stamina.
		int consume_coin_num = purchase_status.UseReservedCoin;
		purchase_status.ConsumeCoin(consume_coin_num);
		purchase_status.ClearReserveCoin();

		// 遊ぶ
		Play();
	}

	protected void Play()
	{
		// Set before Close, so the values are in place when PostClose invokes OnSelectClosed.
		this.IsSelectedPlay = true;
		this.PlayMode = PuzzleConfig.eMode.PLAY;

		// ゲームを始める時に開いたメニューを開いた数だけ閉じる
		Close(m_popNum);
	}
}
