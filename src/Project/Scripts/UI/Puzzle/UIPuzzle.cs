/*
 * Controls the puzzle screen's HUD: turn and move counters, mission panels, input-count labels,
 * the remaining-life label, the auto-solve gauge, result plates, the item bar and the item and
 * continue dialogs. Game code calls its public setters, which forward to the serialized widgets
 * held in m_Objects. Item icons are cloned from a template under that template's parent, so hiding
 * the parent hides the whole bar. The bar and the pause button are hidden while either
 * confirmation dialog is open, through the callbacks registered in Start. The sapphire label
 * follows PlayData through an event registered in Start and removed in OnDestroy.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

//=============================================================================
// パズルの UIControl.
//=============================================================================
public class UIPuzzle : MonoBehaviour
{
    //---------------------------------------------------------
    // define.
    //---------------------------------------------------------
	/// <summary>
	/// パズルの状態.
	/// </summary>
	public enum eMode
	{
		NORMAL,		// 通常.
		AUTO_SOLVE,	// 自動解答
	}

	/// <summary>
	/// 自動解答時に必要なオブジェクト.
	/// @attention この構造体にアクセスするときは null チェックが必要.
	/// </summary>
	[Serializable]
	public class AutoSolveObjects
	{
		public GameObject[] ActivateObjects;		// 自動解答時にアクティブにするオブジェクト.
		public GameObject[] DeactivateObjects;		// 自動解答時に非アクティブにするオブジェクト.

		/// <summary>
		/// Sets every non-null entry of ActivateObjects to the given state and every non-null entry
		/// of DeactivateObjects to the opposite state, so true gives the auto-solve layout and
		/// false gives the normal one.
		/// </summary>
		public void SetActive(bool _is_actv)
		{
			bool is_actv;
			int cnt;
			GameObject obj;

			is_actv = _is_actv;
			cnt = Utility.GetArrayLength(ActivateObjects);
			for (int i = 0; i < cnt; i++)
			{
				obj = ActivateObjects[i];
				if (obj == null) { continue; }
				obj.SetActive(is_actv);
			}
            
			is_actv = !_is_actv;
			cnt = Utility.GetArrayLength(DeactivateObjects);
			for (int i = 0; i < cnt; i++)
			{
				obj = DeactivateObjects[i];
				if (obj == null) { continue; }
				obj.SetActive(is_actv);
			}
		}
	}

    [Serializable]
	class Objects
	{
		public UIPlate PlateOpening;
		public UIPlate PlateCleared;
		public UIPlate PlateFailed;

		public UIPlate PlateRanking;
		public UILabel LabelPlateRanking;

		// 自動解答実行中のUI.
		public AutoSolveObjects AutoSolveObject;

		// ミッション用UI.
        public UIMission[] UIMissions;
		// 入力種類ごとの操作回数.
		public UILabel[] LabelControlCount;
		public TweenScale[] TweenScaleLabelControlCount;
	
		// どれくらい残ったかを表示するUI.
        public UILabel LabelLife;
        public TweenScale TweenScaleLabelLife;

		// ステージカテゴリーに対応するUI.
		public GameObject ObjectNormalStage;
		public GameObject ObjectEventStage;

		// ターンカウンター.
        public UILabel TurnLimit;
        public TweenScale TweenScaleTurnLimit;
		public TweenColor TweenColorTurnLimit;

		// 自動解答を一時停止するボタン.
		public CommonButton ButtonPauseAS;
		public UISprite SpriteGauge;
		public Transform TransGaugeCurrent;
		/// <summary>
		/// Gauge width in UI units at full progress; OnChangeASProgress scales both the gauge
		/// sprite's width and the marker's x position by it.
		/// </summary>
		public float GaugeWidth = 100f;
		public UILabel LabelGauge;

        // 一時停止ボタン
        public CommonButton ButtonPause;

        // アイテム.
        public UIItem ItemTemplate; // 複製してやりくりするので.
		public UITurn TurnUI;

        // アイテム使用確認ダイアログ.
        public UIItemConfirm ItemConfirm = null;

		// 続けて挑戦できるか確認ダイアログ.
		public UIContinueConfirm ContinueConfirm = null;

		//サファイア購入ボタン
		public GameObject ObjSapphireRoot;
		public UILabel LabelSapphire = null;
	}


	//---------------------------------------------------------
	// serializedFiled.
	//---------------------------------------------------------
	[SerializeField]
	private Objects m_Objects = null;

	//---------------------------------------------------------
	// protected field.
	//---------------------------------------------------------
    UIMission[] m_ui_mission = null;
    /// <summary>
    /// Clones made by CreateItemObject; DeleteItemObject destroys them before the next setup.
    /// </summary>
    UIItem[] m_items = null;

    // 一時停止ボタン押下.
    private delegate void OnClickPause(bool _pause);

    //---------------------------------------------------------
    // function.
    //---------------------------------------------------------
	void Start()
	{
		// アイテム確認ダイアログにコールバック設定.
		UIItemConfirm ic = m_Objects.ItemConfirm;
		ic.AddOpenEvent (OnOpenItemConfirm);
		ic.AddCloseEvent(OnCloseItemConfirm);

		// 続けるか確認ダイアログにコールバック設定.
		UIContinueConfirm cc = m_Objects.ContinueConfirm;
		cc.OnOpen  = OnOpenContinueConfirm;
		cc.OnClose = OnCloseContinueConfirm;

		//サファイアの表示部分
		m_Objects.ObjSapphireRoot.SetActive(false);
		OnChangeSapphireNum(PlayData.PurchaseStatus.SapphireNum);
		PlayData.PurchaseStatus.AddChangeSapphireNumEvent(OnChangeSapphireNum);
	}
	
	void OnDestroy()
	{
		// Removes the handler added in Start so PlayData no longer holds a reference to this
		// destroyed component.
		PlayData.PurchaseStatus.RemoveChangeSapphireNumEvent(OnChangeSapphireNum);
	}

	public void SetCategory(StageConfig.eCategory _category)
	{
		m_Objects.ObjectNormalStage.SetActive(_category == StageConfig.eCategory.NORMAL);
		// Only NORMAL and DAILY have a layout; any other category hides both objects.
		m_Objects.ObjectEventStage.SetActive( _category == StageConfig.eCategory.DAILY);
	}

	void OnClickButtonPuase(MenuLauncher.AgentArg _arg)
	{
		PuzzleManager pzl_mngr = PuzzleManager.GetInstance();

        // 一時停止.
		pzl_mngr.Pause(true);
        // The puzzle is paused before the menu opens and resumed from the menu's on_closed
        // callback, which has to be assigned before ShowMenu.
        _arg.Setting.on_closed = delegate()
        {
			// 再開.
			pzl_mngr.Pause(false);
        };

		MenuUtil.ShowMenu(_arg.Setting);
	}

	/** サファイア数値に変化があった場合. */
	void OnChangeSapphireNum(int _now_sapphire)
	{
		m_Objects.LabelSapphire.text = _now_sapphire.ToString();
	}

	void OnChangeASProgress(int _cur_step, int _max_step)
	{
		// ゲージ変化.
		float progr = (_max_step > 0) ? (float)_cur_step / (float)_max_step : 0f;
		float width = m_Objects.GaugeWidth;
		int gauge_val = (int)(progr * width);

		TweenWidth tween;

		tween = TweenWidth.Begin(m_Objects.SpriteGauge, UIUtility.ANM_TIME_FAST, gauge_val);
		tween.method = UITweener.Method.EaseOut;

		// ゲージ値で移動.
		Vector3 pos = m_Objects.TransGaugeCurrent.localPosition;
		// The marker is tweened to an x equal to the new width and keeps its y and z.
		pos.x = gauge_val;
		TweenPosition pos_tween = TweenPosition.Begin(m_Objects.TransGaugeCurrent.gameObject, UIUtility.ANM_TIME_FAST, pos);
		pos_tween.method = UITweener.Method.EaseOut;
        
        // ラベル変更.
        m_Objects.LabelGauge.text = string.Format("{0}/{1}", _cur_step, _max_step);
	}

    /** アイテム確認が出たとき. */
    void OnOpenItemConfirm()
    {
        m_Objects.ButtonPause.gameObject.SetActive(false);
        // Hiding the template's parent also hides every cloned item, because CreateItemObject
        // parents the clones there.
        m_Objects.ItemTemplate.transform.parent.gameObject.SetActive(false);
    }

    /** アイテム確認が閉じたとき. */
    void OnCloseItemConfirm()
    {
        m_Objects.ButtonPause.gameObject.SetActive(true);
        m_Objects.ItemTemplate.transform.parent.gameObject.SetActive(true);
    }

	/// <summary>
	/// Hides the same controls as the item dialog does and also shows the sapphire panel, which
	/// OnCloseContinueConfirm hides again.
	/// </summary>
	void OnOpenContinueConfirm()
	{
        m_Objects.ButtonPause.gameObject.SetActive(false);
        m_Objects.ItemTemplate.transform.parent.gameObject.SetActive(false);
		//サファイア表示
		m_Objects.ObjSapphireRoot.SetActive(true);
	}

	void OnCloseContinueConfirm()
	{
        m_Objects.ButtonPause.gameObject.SetActive(true);
        m_Objects.ItemTemplate.transform.parent.gameObject.SetActive(true);
		//サファイア非表示
		m_Objects.ObjSapphireRoot.SetActive(false);
	}

	/**
	 * モード設定.
	 */
	public void SetMode(eMode _mode)
	{
		switch (_mode)
		{
			// 通常.
			case eMode.NORMAL:
				m_Objects.AutoSolveObject.SetActive(false);
				break;
	
			// 自動解答モード.
			case eMode.AUTO_SOLVE:
				m_Objects.AutoSolveObject.SetActive(true);
				// Subscribes to auto-solve progress, then resets the gauge to width 0 and the
				// label to "0/0" until the first progress event arrives.
				PuzzleManager.GetInstance().AddChangeASProgressEvent(OnChangeASProgress);
				OnChangeASProgress(0, 0);
                break;
        }
    }

	/**
	 * チュートリアルのプレイモードを変更
	 */
	public void SetTutorialPlayMode()
	{
		// This only blocks touches on the pause button; nothing in this class makes it touchable
		// again.
		m_Objects.ButtonPause.IsTouchable = false;
	}

    /** 残存ターン数を変える. */
    public void SetTurnLimit(int _num, bool _is_moves = false)
    {
		// 最大数を丸める
		m_Objects.TurnLimit.text = Mathf.Min(_num, PuzzleConfig.MOVES_MAX).ToString();
        // The text is capped at MOVES_MAX, while the pinch test below uses the uncapped value. The
        // scale tween replays on every call, even when the number is unchanged.
        TweenScale scale = m_Objects.TweenScaleTurnLimit;
        scale.ResetToBeginning();
        scale.PlayForward();

		// movesの場合は色替えはしない.
		if (!_is_moves)
		{
			// 赤色にするターン数以外は白で表示.
			bool is_pinch = (_num < 10);
			// Turns red below 10, so 9 is red and 10 is white; the color tween restarts only when
			// the target color changes.
			Color color = is_pinch ? new Color(1f, 0.33f, 0.33f) : Color.white;
	        TweenColor t_color = m_Objects.TweenColorTurnLimit;
	        if (t_color.to != color)
	        {
	            t_color.ResetToBeginning();
	            t_color.to = color;
	            t_color.PlayForward();
	        }
		}
    }

	public void SetMoves(int _num)
	{
		// Moves share the turn label but skip the red warning.
		SetTurnLimit(_num, true);
	}

	/**
	 * ミッションを作り、初期化する.
	 */
    public void SetupMission(MissionStatus[] _msn_sts_ary)
    {
        // A null or empty array leaves m_ui_mission as it was. Otherwise panel i of UIMissions is
        // paired with status i, and a null panel leaves a null slot.
        int cnt = (_msn_sts_ary != null) ? _msn_sts_ary.Length : 0;
        if (cnt > 0)
        {
            m_ui_mission = new UIMission[cnt];
            for (int i = 0; i < cnt; ++i)
            {
                UIMission msn = m_Objects.UIMissions[i];
                if (msn != null)
                {
                    msn.gameObject.SetActive(true);
                    msn.Setup(_msn_sts_ary[i]);
                    m_ui_mission[i] = msn;
                }
            }
        }
    }

    /**
	 * ミッションを更新.
	 */
    public void UpdateMission(MissionStatus _msn_sts, int _idx)
    {
        // Negative or too-large indices, and any call made before SetupMission, are ignored.
        if (_idx < 0 || m_ui_mission == null || _idx >= m_ui_mission.Length)
        {
            return;
        }

        m_ui_mission[_idx].UpdateUI(_msn_sts);
    }

	/**
	 * 操作回数のカウント更新.
	 * いわゆる入力リストを作る.
	 */
	public void SetControlCount(PuzzleSolutionConfig.eInputType _input_type, int _num)
	{
		// 一旦ここでリターン.
		if (_input_type == PuzzleSolutionConfig.eInputType.NONE)
		{
			return;
		}

		// Maps the input type to its label slot as the enum value minus one; for example, a value
		// of 2 uses LabelControlCount[1] and TweenScaleLabelControlCount[1].
		int index = (int)_input_type - 1; // enum値は 0始まり.
		string cur_str = m_Objects.LabelControlCount[index].text;
		string input_str = _num.ToString(); // これを避けたかったけど、比較できないという有り様.
		// Comparing against the label text skips both the assignment and the scale tween when the
		// count has not changed.
		if ( string.Equals(cur_str, input_str))
		{
			return;
		}

		m_Objects.LabelControlCount[index].text = _num.ToString();

		// 演出.
		TweenScale scale = m_Objects.TweenScaleLabelControlCount[index];
		scale.ResetToBeginning();
		scale.PlayForward();
	}

    /**
	 * 生存数を更新.
	 */
    public void SetRemainLife(int _num)
    {
        // The number format comes from GameUtility; the scale tween replays on every call.
        string fmt = GameUtility.GetNumberTextFormat();
        m_Objects.LabelLife.text = string.Format(fmt, _num);

        // 演出.
        TweenScale scale = m_Objects.TweenScaleLabelLife;
        scale.ResetToBeginning();
        scale.PlayForward();
    }

    /**
     * UIアイテムの設定
	 * 開始前に呼び出され、パズルアイテムマスタからどのアイテムを表示するかを決める.
	 * @param	_stage_id		ステージID
	 * @param	_stg_ctgr		ステージカテゴリ
	 * @param	_gimmick_id_ary	ステージにあるギミックIDの配列
	 * @return	表示するアイテムIDリスト
     */
    public int[] SetupItemUI(int _stage_id, StageConfig.eCategory _stg_ctgr, int[] _gimmick_id_ary)
    {
		// 一度削除する.
		DeleteItemObject();
		// 作成して、その戻り値（使用アイテムリスト）を返す.
		int[] item_ids = CreateItemObject(_stage_id, _stg_ctgr, _gimmick_id_ary);
		return item_ids;
    }

	/** アイテム表示UIが残っている場合は削除する */
	void DeleteItemObject()
	{
		int cnt;
		if (m_items == null)
		{
			return;
		}

		cnt = m_items.Length;
		for (int i = 0; i < cnt; i++)
		{
			UIItem item = m_items[i];
			if (item == null)
			{
				continue;
			}
			// Unity destroys the objects at the end of the frame, but m_items is cleared right
			// away so the array stops referring to them.
			UnityEngine.Object.Destroy(item.gameObject);
		}
		m_items = null;
	}

	/** アイテム表示UIを作る. */
	int[] CreateItemObject(int _stage_id, StageConfig.eCategory _stg_ctgr, int[] _gimmick_id_ary)
	{
		// アイテムのカウントが0の場合は、ウィンドウを表示する必要はない.
		// 1つでもアイテムがあったらテンプレートを複製して
		// 表示する.
		UIItem item_templ = m_Objects.ItemTemplate;
		if (item_templ == null)
		{
			return null;
		}
		// The template stays inactive and serves only as the prototype for the clones.
		item_templ.gameObject.SetActive(false);


		// マスタから使えるパズルアイテムを算出する.
		PuzzleItemMasters[] table = GameDataManager.PuzzleItemMaster.Table;

		// Keeps the master rows whose IsUsable accepts this stage id, category and gimmick list; a
		// null or empty table yields no items and the method returns null.
		var tbl = (table != null && table.Count() > 0) ? table.Where(
				delegate(PuzzleItemMasters x)
				{
					return x.IsUsable(_stage_id, _stg_ctgr, _gimmick_id_ary);
				} ) : null;
		List<PuzzleItemMasters> list = (tbl != null) ? tbl.ToList() : null;
		int item_num = (list != null) ? list.Count : 0;
        
		if (item_num <= 0)
		{
			// 1つも表示するアイテムがないままだったら、処理終わっていい.
			return null;
		}

		// ソート.
		list.Sort(
				delegate(PuzzleItemMasters x, PuzzleItemMasters y)
				{
					// ギミックが対象のやつは優先的に前に回す.
					bool x_gmk = (x.AppearanceConditionGimmick > 0);
					bool y_gmk = (y.AppearanceConditionGimmick > 0);
					// Items with a gimmick appearance condition sort before items without one, and
					// ties sort by ascending Id; for example, Ids 5 (gimmick), 2 and 3 are ordered
					// 5, 2, 3.
					return (x_gmk != y_gmk) ? (x_gmk ? -1 : 1) : x.Id - y.Id;
				}
			);

		int[] item_ids = list.Select(x => x.Id).ToArray();

		m_items = new UIItem[item_num];
		Vector3 offset = Vector3.zero;

		for (int i = 0; i < item_num; i++)
		{
			// アイテムのＩＤを参照する.
			int item_id = item_ids[i];

			// インスタンス化する.
			UIItem item = Instantiate(item_templ) as UIItem;
			item.gameObject.SetActive(true);
			m_items[i] = item;

			Transform item_trans = item.transform;
			// Each clone goes under the template's parent and sits 100 units left of the previous
			// one, at x 0, -100, -200 and so on.
			item_trans.Reset(item_templ.transform.parent);
			item_trans.localPosition = offset;
			offset.x -= 100f; // ずらす.

			// プレイデータからアイテムの所持数を取得する.
			int num = PlayData.ItemInventory.GetItemNum(item_id);

			// 管理しているスプライト描画処理を呼ぶ.
			item.Setup(item_id, num);
        }

		return item_ids;
	}

    /**
	 * パズルアイテムの選択確認を開く.
	 * 
	 * @param	_item_id	アイテムのid
	 */
    public void OpenItemConfirmToUse(int _item_id)
    {
        // Both callbacks are assigned after the texts and before Open, and this has to happen on
        // every call because the dialog's Close clears them.
        UIItemConfirm item_cfm = m_Objects.ItemConfirm;

		// 選んだアイテムをダイアログに表示.
		item_cfm.SetItemIcon(_item_id);

        // テキスト類をぶっこむ.
		string title = GameDataManager.SystemText.SearchTextString("item_name", _item_id);
		string body  = GameDataManager.SystemText.SearchTextString("item_use", _item_id);
		// The yes-button text is looked up with id 0 instead of the item id, so it is the same for
		// every item.
		string yes_btn = GameDataManager.SystemText.SearchTextString("item_use_btn", 0);
		item_cfm.SetText(title, body, yes_btn);

        // 選んだアイテムを決定コールを開く.
        item_cfm.OnClickYes = delegate()
        {
			// 決定ボタンを押したばあい.
			PuzzleManager.GetInstance().DecideItem();
        };

        // キャンセルボタンを押したら、パズルを動けるようにする.
        item_cfm.OnClickNo = delegate()
        {
			PuzzleManager.GetInstance().CancelItem();
        };

        // ダイアログを開く.
		item_cfm.Open(true);
    }

	/**
	 * 確認ダイアログを開く.
	 */
	public void OpenItemConfirm(int _item_id, string _title, string _body, string _yes_btn)
	{
        // Sets no callbacks; callers assign them with SetItemConfirmOnClickYes and
        // SetItemConfirmOnClickNo before each opening, since Close clears them. Open(false) keeps
        // PuzzleButton enabled instead of the menu button.
        UIItemConfirm item_cfm = m_Objects.ItemConfirm;

		// 選んだアイテムをダイアログに表示.
		item_cfm.SetItemIcon(_item_id);
		// テキスト類をぶっこむ.
		item_cfm.SetText(_title, _body, _yes_btn);
        // ダイアログを開く.
		item_cfm.Open(false);
	}

	public void SetItemConfirmOnClickYes(Action _on_click)
	{
		m_Objects.ItemConfirm.OnClickYes = _on_click;
	}

	public void SetItemConfirmOnClickNo(Action _on_click)
	{
		m_Objects.ItemConfirm.OnClickNo = _on_click;
	}
	
	public void SetEnableItemConfirmOKButton(bool _enable)
	{
		m_Objects.ItemConfirm.SetEnableOKButton(_enable);
	}
	
    /** 続けるか確認（UIContinueConfirm）を表示する. */
	public void OpenContinueConfirm(bool _enable_video, Action<UIContinueConfirm.eContinueType> _on_selected)
	{
		m_Objects.ContinueConfirm.Open(_enable_video, _on_selected);
	}
  
	// Widgetの子供いじって指定色にする.
	void SetColorWidgets(Color _color, Transform _root)
	{
		// Collects the widget on _root itself as well as those on its children, and only from
		// active objects.
		UIWidget[] widgets = _root.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget w in widgets)
		{
			w.color = _color;
		}
	}

	public void SetPauseAutoSolve(bool _is_pause)
	{
		TweenScale tween_s = null;
		if (_is_pause)
		{
			// 一時停止.
			tween_s = TweenScale.Begin(m_Objects.ButtonPause.gameObject, 0.5f, 1.2f * Vector3.one);
			tween_s.method = UITweener.Method.EaseInOut;
			tween_s.style = UITweener.Style.PingPong;
		}
		else
		{
			// 解除.
			tween_s = m_Objects.ButtonPause.gameObject.GetComponent<TweenScale>();
			tween_s.enabled = false;
		}
	}
	
	/** ターン表示.
	* @param	_is_ready	入力受け付け中かどうか.（入力可能なら強調して表示する）
	*/
	public void ShowTurnUI(bool _is_ready, bool _is_flip)
	{
		m_Objects.TurnUI.Show(_is_ready, _is_flip);
	}

	public void HideTurnUI()
	{
		m_Objects.TurnUI.Hide();
	}

    /**
	 * タイトルプレートのテキストを設定する.
	 * 
	 * @param	_clear_cond	こういう条件をクリアするパズルですよ
	 */
    public void SetupOpeningPlate(PuzzleConfig.ClearCond _clear_cond)
    {
        // If the opening plate has no OpeningTitlePlate component, the clear condition is ignored.
        OpeningTitlePlate opening = m_Objects.PlateOpening.GetComponent<OpeningTitlePlate>();
        if (opening != null)
        {
            opening.Setup(_clear_cond);
        }
    }

    /** タイトルプレートを表示. */
    public void OpenOpeningPlate(Action _on_closed)
    {
		// The callback is stored before Open so it is in place when the plate closes.
		m_Objects.PlateOpening.OnClosed = _on_closed;		// プレートを閉じた後のアクション.
		m_Objects.PlateOpening.Open();
    }

	/** パズルクリアのプレートを開く. */
	public void OpenClearedPlate(Action _on_closed)
	{
		var sound_manager = AbstractManager<SoundManager>.GetInstance();
	    sound_manager.PlaySE(1108);
		sound_manager.PlaySE(1139);

		m_Objects.PlateCleared.OnClosed	= _on_closed;
		m_Objects.PlateCleared.Open();
	}

	/** パズル失敗のプレートを開く. */
	public void OpenFailedPlate(Action _on_closed)
	{
        //日本語時は声優のセリフ
        if(AbstractManager<ApplicationManager>.GetInstance().Language == eLanguage.JAPANESE)
        {
            AbstractManager<SoundManager>.GetInstance().PlaySE(1140);
        }

		m_Objects.PlateFailed.OnClosed	= _on_closed;
		m_Objects.PlateFailed.Open();
	}

	/** ランキングプレートを開く. */
	public void OpenRankingPlate(int _rank, Action _on_closed)
	{
        var sound_manager = AbstractManager<SoundManager>.GetInstance();
        sound_manager.PlaySE(1123);

		// GameUtility turns the rank into display text before the plate opens.
		m_Objects.LabelPlateRanking.text = GameUtility.GetRankText(_rank);
		m_Objects.PlateRanking.OnClosed	= _on_closed;
		m_Objects.PlateRanking.Open();
	}

    /** メニュー開閉. */
	void SetActiveMenu(bool _actv)
	{
		// Changes only the PuzzleMenu UI type through UIStateController, enabling it for true and
		// disabling it for false.
		if (_actv)
		{
			UIStateController.SetUIState(UIStateController.UIType.PuzzleMenu, UIStateController.UIState.Enable);
		}
		else
		{
			UIStateController.SetUIState(UIStateController.UIType.PuzzleMenu, UIStateController.UIState.Disable);
		}
	}
}
