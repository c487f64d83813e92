/*
 * Shows game dialogs by filling a CommonWindowSetting and passing it to ShowMenu, which picks one
 * of three MenuManager creation paths from which ids are set. For text and content windows, the
 * creation callback applies the shared settings in SetCommonParameter and then sets the texts,
 * with SystemText lookups supplying missing labels. The public Show* helpers are mostly presets.
 * Several of them chain windows: a shortage prompt opens a shop or recovery window at NEXT
 * priority, and stage selection opens a minimap whose selection opens the stage select menu. The
 * stamina recovery path also posts to the server and writes the result into PlayData before
 * saving.
 */
using System;

/// <summary>
/// メニューユーティリティ
/// </summary>
public class MenuUtil
{
	/// <summary>
	/// 共通ウィンドウ設定情報
	/// </summary>
	public class CommonWindowSetting
	{
		/// <summary>
		/// Defaults to LAST; the is_immediate setter below overwrites this field.
		/// </summary>
		public MenuManager.ePriority	priority						= MenuManager.ePriority.LAST;	// 優先度
		public CommonWindow.eWinType	win_type						= CommonWindow.eWinType.YesClose;// ウィンドウタイプ
		public int						sort_order						= 0;							// ソートオーダー
		public bool						enable_touch_in_fade			= false;						// フェード中にタッチ可能か

		/// <summary>
		/// Only used when cont_id is null or empty, because MenuType checks cont_id first.
		/// </summary>
		public string					menu_id							= null;							// メニューID
		public string					cont_id							= null;							// コンテンツID
		/// <summary>
		/// When non-empty, a common text window takes its title, body and button from SystemText
		/// under this id and ignores the three literal texts below; content windows never read it.
		/// </summary>
		public string					text_id							= null;							// テキストID

		public string					text_title						= null;							// テキスト(タイトル)
		/// <summary>
		/// Read only by common text windows; content windows show just the title and button.
		/// </summary>
		public string					text_body						= null;							// テキスト(ボディ)
		public string					text_button						= null;							// テキスト(ボタン)

		/// <summary>
		/// Write-only: assigning either true or false sets priority to IMMEDIATE, since the value
		/// is never read; in an object initializer, whichever of this and priority is assigned last
		/// wins.
		/// </summary>
		public bool						is_immediate
		{
			set
			{
				priority = MenuManager.ePriority.IMMEDIATE;
			}
		}

		/// <summary>
		/// Copied to the window's OnDestroyed in SetCommonParameter, so it has no effect on
		/// ORIGINAL menus.
		/// </summary>
		public Action					on_destroy						= null;							// 破棄時

		///タイトルテキスト変換時
		public System.Func<string, string>	on_pre_set_title_text		= null;
		///ボディテキスト変換時
		public System.Func<string, string>	on_pre_set_cont_text		= null;
		///クローズ時
		public Action						on_closed					= null;

		/// <summary>
		/// Every lambda in this file returns true from this callback.
		/// </summary>
		public System.Func<bool, bool>		on_select					= null;						// 選択時
		public System.Action<bool>			on_sel_closed				= null;						// 選択時(クローズ時)
		/// <summary>
		/// For ORIGINAL menus this is handed to CreateOriginalMenu; for common windows
		/// SetCommonParameter calls it once, before the select and close callbacks are assigned.
		/// </summary>
		public System.Action<MenuManager.MenuInfo>	on_setup			= null;						// セットアップ時

		/// <summary>
		/// True for both COMMON_TEXT and ORIGINAL, because it only checks that cont_id is null or
		/// empty.
		/// </summary>
		public bool						IsTextOnly
		{
			get { return string.IsNullOrEmpty(cont_id); }
		}
		public MenuManager.eMenuType	MenuType
		{
			get
			{
				// Precedence is cont_id, then menu_id, then plain text; e.g. cont_id
				// "win_cnt_mail" with menu_id "x" gives COMMON_CONTENT and menu_id is ignored.
				if (!string.IsNullOrEmpty(cont_id))	{ return MenuManager.eMenuType.COMMON_CONTENT; }
				if (!string.IsNullOrEmpty(menu_id))	{ return MenuManager.eMenuType.ORIGINAL;		}
				return MenuManager.eMenuType.COMMON_TEXT;
			}
		}
	}

	/// <summary>
	/// Hash of the animator parameter "State", computed once when the class is initialised so
	/// callers skip the string lookup.
	/// </summary>
	public static readonly int	ANM_PARAM_HASH_STATE	= UnityEngine.Animator.StringToHash("State");
	/// <summary>
	/// Text id whose button entry supplies the label when a window has no button text of its own.
	/// </summary>
	public static readonly string	CMN_WIN_TEXT_ID			= "win_cmn";
	/// <summary>
	/// Sub ids choose the entry under one text id: for "win_emp_coin" the title is (win_emp_coin,
	/// 0), the body (win_emp_coin, 1) and the button (win_emp_coin, 2).
	/// </summary>
	public static readonly int		WIN_TEXT_TITLE_SUB_ID	= 0;
	public static readonly int		WIN_TEXT_BODY_SUB_ID	= 1;
	public static readonly int		WIN_TEXT_BUTTON_SUB_ID	= 2;

	/// <summary>
	/// 共通ウィンドウの表示
	/// </summary>
	/// <param name="_setting">設定情報</param>
	public static void	ShowMenu(CommonWindowSetting _setting)
	{
		// Every window this class shows goes through this one manager instance.
		MenuManager mm = AbstractManager<MenuManager>.GetInstance();

		switch (_setting.MenuType)
		{
		case MenuManager.eMenuType.COMMON_TEXT:
			// Text windows pass no content id; the lambda captures the setting so it can be
			// applied when the manager calls back with the new menu.
			mm.CreateMenuOnWindow
			(
				(MenuManager.MenuInfo _menu_info)=>{ OnCreateCommonTextWindow(_menu_info, _setting); },
				_setting.priority,
				_setting.sort_order,
				_setting.enable_touch_in_fade
			);
			break;

		case MenuManager.eMenuType.COMMON_CONTENT:
			//シーン共通コンテンツウィンドウの作成。
			mm.CreateMenuOnWindow
			(
				_setting.cont_id,
				(MenuManager.MenuInfo _menu_info)=>{ OnCreateContentWindow(_menu_info, _setting); },
				_setting.priority,
				_setting.sort_order,
				_setting.enable_touch_in_fade
			);
			break;

		// Only menu_id, on_setup and priority are forwarded here, so sort_order,
		// enable_touch_in_fade, win_type, the texts and the select and close callbacks have no
		// effect on ORIGINAL menus.
		case MenuManager.eMenuType.ORIGINAL:
			//固有メニューの作成。
			mm.CreateOriginalMenu(_setting.menu_id, _setting.on_setup, _setting.priority);
			break;
		}
	}
	
	/// <summary>
	/// 作成時：共通テキストウィンドウ
	/// </summary>
	/// <param name="_menu_info">メニュー情報</param>
	private static void	OnCreateCommonTextWindow(MenuManager.MenuInfo _menu_info, CommonWindowSetting _setting)
	{
		// A null menu info ends the callback silently, so nothing from the setting is applied.
		if (_menu_info == null)	{ return; }
		
		// Shared parameters, including on_setup, are applied before the texts, so the texts below
		// are set after on_setup has run.
		SetCommonParameter(_menu_info, _setting);
		
		CommonTextWindow win = _menu_info.menu as CommonTextWindow;
		// If the menu is not a CommonTextWindow, the shared parameters are already applied but no
		// text is set.
		if (win == null)		{ return; }
		
		//テキストをセット
		if (_setting.on_pre_set_cont_text != null)
		{
			// Assigned before SetCommonWinText is called below; a null converter leaves whatever
			// the window already holds.
			win.OnPreSetContntText = _setting.on_pre_set_cont_text;
		}

		// The id-based overload is used whenever text_id is non-empty, even if literal texts are
		// also set.
		if (string.IsNullOrEmpty(_setting.text_id))
		{
			SetCommonWinText(win, _setting.text_title, _setting.text_body, _setting.text_button);
		}
		else
		{
			SetCommonWinText(win, _setting.text_id);
		}
	}
	
	/// <summary>
	/// 作成時：共通コンテンツウィンドウ
	/// </summary>
	/// <param name="_menu_info">メニュー情報</param>
	private static void	OnCreateContentWindow(MenuManager.MenuInfo _menu_info, CommonWindowSetting _setting)
	{
		if (_menu_info == null)	{ return; }

		SetCommonParameter(_menu_info, _setting);

		CommonContentWindow win = _menu_info.menu as CommonContentWindow;
		// Same order as the text window: shared parameters first, then the type check.
		if (win == null)		{ return; }
		
		//テキストをセット
		SetCommonWinContent(win, _menu_info.window_content, _setting.text_title, _setting.text_button);
	}
	
	/// <summary>
	/// コモンウィンドウの共通パラメータを設定
	/// </summary>
	/// <param name="_menu_info">メニュー情報</param>
	/// <param name="_setting">設定情報</param>
	private static void		SetCommonParameter(MenuManager.MenuInfo _menu_info, CommonWindowSetting _setting)
	{
		if (_menu_info == null)	{ return; }

		CommonWindow win = _menu_info.menu as CommonWindow;

		//ウィンドウタイプ
		win.WinType	= _setting.win_type;

		//タイトル文章の変換
		if (_setting.on_pre_set_title_text != null)
		{
			// Assigned before on_setup runs, so the converter is already on the window during
			// setup.
			win.OnPreSetTitleText = _setting.on_pre_set_title_text;
		}

		//セットアップ(必ず最初に呼ばれる)
		if (_setting.on_setup != null)
		{
			_setting.on_setup(_menu_info);
		}

		// Set on every text and content window created through ShowMenu.
		win.IsAutoDelete		= true;
		win.OnSelect			= _setting.on_select;
		win.OnSelectClosed		= _setting.on_sel_closed;
		win.OnClosed			= _setting.on_closed;
		win.OnDestroyed			= _setting.on_destroy;
	}

	/// <summary>
	/// 共通ウィンドウのテキストを設定
	/// </summary>
	/// <param name="_win">ウィンドウ</param>
	/// <param name="_text_id">文章ID</param>
	public static void		SetCommonWinText(CommonWindow _win, string _text_id)
	{
		if (_win == null)	{ return; }

		// Title, body and button all come from this table; only the button has a fallback.
		TextData td = GameDataManager.SystemText;
		_win.SetTitle(td.SearchTextString(_text_id, WIN_TEXT_TITLE_SUB_ID));
		_win.SetContent(td.SearchTextString(_text_id, WIN_TEXT_BODY_SUB_ID));
		string text_button = td.SearchTextString(_text_id, WIN_TEXT_BUTTON_SUB_ID);
		// Empty button text falls back to the common button label, so a text id with no button
		// entry still gets a label.
		if (string.IsNullOrEmpty(text_button))
		{
			text_button = td.SearchTextString(CMN_WIN_TEXT_ID, WIN_TEXT_BUTTON_SUB_ID);
		}
		_win.SetButton(text_button);
	}
	
	/// <summary>
	/// 共通ウィンドウのテキストを設定
	/// </summary>
	/// <param name="_win">ウィンドウ</param>
	/// <param name="_text_title">文章(タイトル)</param>
	/// <param name="_text_body">文章(ボディ)</param>
	/// <param name="_text_button">文章(ボタン)</param>
	public static void		SetCommonWinText(CommonWindow _win, string _text_title, string _text_body, string _text_button)
	{
		// The title and body are passed as given, even when null; only the button falls back to
		// the common label.
		if (_win == null)	{ return; }
		_win.SetTitle(_text_title);
		_win.SetContent(_text_body);
		string text_button = _text_button;
		if (string.IsNullOrEmpty(text_button))
		{
			// Same fallback as the id-based overload, read from the common text id.
			text_button = GameDataManager.SystemText.SearchTextString(CMN_WIN_TEXT_ID, WIN_TEXT_BUTTON_SUB_ID);
		}
		_win.SetButton(text_button);
	}

	/// <summary>
	/// 共通ウィンドウのテキストを設定
	/// </summary>
	/// <param name="_win">ウィンドウ</param>
	/// <param name="_content">コンテンツ</param>
	/// <param name="_text_title">文章(タイトル)</param>
	/// <param name="_text_button">文章(ボタン)</param>
	private static void		SetCommonWinContent(CommonWindow _win, UnityEngine.GameObject _content, string _text_title, string _text_button)
	{
		if (_win == null)	{ return; }
		_win.SetTitle(_text_title);
		_win.SetButton(_text_button);
	}

	/// <summary>
	/// シンプルな文章ウィンドウを表示
	/// </summary>
	public static void	ShowTextDialog(	string _text_id,
										MenuManager.ePriority _prio = MenuManager.ePriority.LAST,
										CommonWindow.eWinType _win_type = CommonWindow.eWinType.YesClose,
										Action _on_close = null	)
	{
		// No ids are set, so ShowMenu treats this as COMMON_TEXT; priority and win_type are filled
		// in by __ShowTextDialog.
		__ShowTextDialog(new CommonWindowSetting()
		{
			text_id = _text_id,
			on_closed = _on_close
		},
		_prio, _win_type);
	}

	/// <summary>
	/// シンプルな文章ウィンドウを表示
	/// </summary>
	public static void	ShowTextDialog(	string _text_id,
										int _sub_id,
										MenuManager.ePriority _prio = MenuManager.ePriority.LAST,
										CommonWindow.eWinType _win_type = CommonWindow.eWinType.YesClose	)
	{
		// The body is resolved here from any sub id, so the title stays null and the button uses
		// the common label; this overload takes no close callback.
		__ShowTextDialog(new CommonWindowSetting()
		{
			text_body = GameDataManager.SystemText.SearchTextString(_text_id, _sub_id)
		},
		_prio, _win_type);
	}
	
	/// <summary>
	/// シンプルな文章ウィンドウを表示
	/// </summary>
	private static void		__ShowTextDialog(	CommonWindowSetting _setting,
												MenuManager.ePriority _prio,
												CommonWindow.eWinType _win_type	)
	{
		// Overwrites whatever the caller's initializer set for these two fields.
		_setting.priority = _prio;
		_setting.win_type = _win_type;
		ShowMenu(_setting);
	}

	/// <summary>
	/// スタミナ回復ウィンドウの表示
	/// </summary>
	/// <param name="_on_closed">閉じた時(途中で回復可が選択された場合は true を返す)</param>
	public static void		ShowStaminaRecoveryWindow(Action<bool> _on_closed, MenuManager.ePriority _prio = MenuManager.ePriority.IMMEDIATE)
	{
		// The content window's YES starts a recovery request, and a text window opened after it
		// succeeds reports true; NO reports false through on_sel_closed.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id			= "win_cnt_rcv_stam",
			priority		= _prio,
			

			//コンテンツで「YES」が押下された場合
			on_select		= (x) =>
							{
								// On NO, nothing is posted here; on_sel_closed handles that case.
								if (x == false)
								{ return true; }
								
								// The follow-up window opens only from the request's success
								// callback, so _on_closed(true) runs once that second window
								// closes; if the request does not succeed, this branch never calls
								// _on_closed.
								PostHeartRecovery(() => ShowMenu(new CommonWindowSetting()
								{
									text_id = "win_rcv_stam",
									priority = MenuManager.ePriority.NEXT,
									on_closed = ()=>
									{
										if (_on_closed != null)
										{
											_on_closed(true);
										}
									}
								}));

								// Returns true whether or not the request later succeeds.
								return true;
							},
			
			//コンテンツで「NO」が押下された場合
			on_sel_closed	= (x) =>
							{
								// Only the false case reports here; the true case is reported by
								// the chain in on_select.
								if (x == false)
								{
									if (_on_closed != null)
									{
										_on_closed(false);
									}
								}
							},
		});
	}
	
	/// <summary>
	/// スタミナ回復の通信(成功したらスタミナとサファイアを反映)
	/// </summary>
	private static void		PostHeartRecovery(Action _on_success)
	{
		// Each request uses its own client and post objects, so nothing is shared between calls.
		ConnectionClient client = new ConnectionClient();
		HeartRecoveryPost post = new HeartRecoveryPost();
		// The post's response is routed to the client, whose OnSuccessEvent below receives the
		// parsed model.
		post.OnReceivedResponseEvent = client.OnReceivedPostResult;
		client.OnSuccessEvent = (WWWReceivedBaseModel _receive) =>
		{
			HeartRecoveryReceived re = _receive as HeartRecoveryReceived;
			// A response of another type updates nothing and skips _on_success.
			if (re == null) { return; }
			// Stamina and sapphire are written into PlayData and saved before _on_success runs, so
			// the follow-up window opens after the save.
			PlayData.PlayerData.NowStamina = re.NowHeart;
			PlayData.PurchaseStatus.SetSapphire(re.UserStones);
			SaveData.Save();
			_on_success();
		};
		client.WWWPost(post, post, true, 1f);
	}

	/// <summary>
	/// スタミナが空の場合のウィンドウ
	/// </summary>
	public static void	ShowEmptyStamina(Action<bool> _on_closed, MenuManager.ePriority _prio)
	{
		// Prompt shown before recovery: YES hands _on_closed on to ShowStaminaRecoveryWindow at
		// NEXT priority, which reports the final result; NO reports false here.
		ShowMenu(new CommonWindowSetting()
		{
			win_type	= CommonWindow.eWinType.YesClose,
			priority	= _prio,
			text_id = "win_suggest_recov_stam",
			on_select	= (x) =>
						{
							//回復を触媒した場合
							if (x)
							{
								ShowStaminaRecoveryWindow(_on_closed, MenuManager.ePriority.NEXT);
							}
							else if (_on_closed != null)
							{
								_on_closed(false);
							}
							return true;
						}	});
	}
	
	/// <summary>
	/// サファイアショップメニューの表示
	/// </summary>
	public static void	ShowSapphireShopMenu(Action _on_closed = null, MenuManager.ePriority _prio = MenuManager.ePriority.IMMEDIATE)
	{
		// Uses the age-auth content; _on_closed is handed to that content in on_setup and is also
		// called here when the window closes with false.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id			= "win_cnt_AgeAuth",
			priority		= _prio,
			
			on_setup		= (x) =>
							{
								// Components are read from window_content, the object created for
								// cont_id.
								MenuAgeAuthContent content = x.window_content.GetComponent<MenuAgeAuthContent>();
								if (content != null)
								{
									content.OnShopClosed = _on_closed;
								}
							},
			
			on_sel_closed	= (x) =>
							{
								if (x == false)
								{
									if (_on_closed != null)
									{
										_on_closed();
									}
								}
							},
		});
	}

	/// <summary>
	/// サファイア不足エラーメニュー
	/// </summary>
	public static void	ShowEmptySapphire(Action _on_closed, MenuManager.ePriority _prio)
	{
		// YES opens the sapphire shop at NEXT and passes _on_closed on to it; NO calls it here.
		ShowMenu(new CommonWindowSetting()
		{
			win_type	= CommonWindow.eWinType.YesClose,
			priority	= _prio,
			text_id		= "win_emp_sapphire",
			on_select	= (x) =>
						{
							if (x)
							{
								ShowSapphireShopMenu(_on_closed, MenuManager.ePriority.NEXT);
							}
							else if (_on_closed != null)
							{
								_on_closed();
							}
							return true;
						}	});
	}
	
	/// <summary>
	/// コインショップメニューの表示
	/// </summary>
	public static void	ShowCoinShopMenu(Action _on_closed = null, MenuManager.ePriority _prio = MenuManager.ePriority.IMMEDIATE)
	{
		// The braces only group the setup; they do not change scope for setting.
		CommonWindowSetting setting	= new CommonWindowSetting();
		{
			setting.cont_id			= "win_cnt_shop";
			
			string text_id = "win_shop_coin";
			// Title is resolved now from "win_shop_coin" sub id 0; the button text stays null
			// because the content path has no fallback.
			setting.text_title		= GameDataManager.SystemText.SearchTextString(text_id, WIN_TEXT_TITLE_SUB_ID);
			setting.priority		= _prio;
			setting.on_setup		= (x) =>
									{
										MenuShopContent content = x.window_content.GetComponent<MenuShopContent>();
										// The shop content is filled from the coin exchange rate
										// master table.
										content.Setup(GameDataManager.CoinExchangeRateMaster.Table);
									};
			// Goes straight to the window's OnClosed through SetCommonParameter.
			setting.on_closed		= _on_closed;
		}
		ShowMenu(setting);
	}

	/// <summary>
	/// コイン不足エラーメニュー
	/// </summary>
	public static void	ShowEmptyCoin(Action _on_closed, MenuManager.ePriority _prio)
	{
		// Same shape as ShowEmptySapphire, but opens the coin shop on YES.
		ShowMenu(new CommonWindowSetting()
		{
			win_type	= CommonWindow.eWinType.YesClose,
			priority	= _prio,
			text_id		= "win_emp_coin",
			on_select	= (x) =>
						{
							if (x)
							{
								ShowCoinShopMenu(_on_closed, MenuManager.ePriority.NEXT);
							}
							else if (_on_closed != null)
							{
								_on_closed();
							}
							return true;
						}	});
	}
	
	/// <summary>
	/// メールメニューの表示
	/// </summary>
	/// <param name="_items">メールデータ</param>
	public static void	ShowMailWindow(APIStructures.MailHeader[] _items)
	{
		// Uses the default LAST priority and YesClose type; the mail headers go to the content
		// only if a MailContent component exists.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id				= "win_cnt_mail",

			on_setup			= (x) =>
								{
									MailContent content = x.window_content.GetComponent<MailContent>();
									if (content != null)
									{
										content.Setup(_items);
									}
								},
		});
	}

	/// <summary>
	/// 招待ウィンドウの表示
	/// </summary>
	public static void	ShowInviteWindow()
	{
		// Every field except cont_id keeps its default.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id				= "win_cnt_Invite_Coop",
		});
	}

	/// <summary>
	/// 操作説明メニューの表示
	/// </summary>
	/// <param name="_tut_id">チュートリアルID</param>
	/// <param name="_is_enable_skip">スキップ可能フラグ</param>
	public static void	ShowTutorialWindow(int _tut_id, MenuManager.ePriority _prio, bool _is_enable_skip, System.Action _on_closed = null)
	{
		CommonWindowSetting setting	= new CommonWindowSetting();
		{
			setting.cont_id			= "win_cnt_tut";
			// CantTouch type and the caller's priority; the tutorial id and skip flag reach the
			// content in on_setup.
			setting.win_type		= CommonWindow.eWinType.CantTouch;
			setting.priority		= _prio;
			setting.on_closed		= _on_closed;	//ここに記述することでクローズ時に必ず呼ぶ
			setting.on_setup		= (x) =>
									{
										MenuTutorialContent content = x.window_content.GetComponent<MenuTutorialContent>();
										if (content == null)
										{ return; }
										content.Setup(_tut_id, _is_enable_skip);
									};
		}
		ShowMenu(setting);
	}

	/// <summary>
	/// オプションの表示
	/// </summary>
	public static void	ShowOptionWindow()
	{
		// Option content is set up with no arguments when the component is present.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id				= "win_cnt_option",
			on_setup			= (x) =>
								{
									MenuOptionContent content = x.window_content.GetComponent<MenuOptionContent>();
									if (content != null)
									{
										content.Setup();
									}
								},
		});
	}
	
	/// <summary>
	/// 特商法表記の表示
	/// </summary>
	public static void	ShowPurchaseInfoWindow()
	{
		// Same pattern as ShowOptionWindow, with the purchase info content.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id				= "win_cnt_Purchase",
			on_setup			= (x) =>
								{
									MenuPurchaseInfoContent content = x.window_content.GetComponent<MenuPurchaseInfoContent>();
									if (content != null)
									{
										content.Setup();
									}
								},
		});
	}

	/// <summary>
	/// このゲームについて操作説明メニューの表示
	/// </summary>
	public static void	ShowHowToWindow()
	{
		// No setup callback; the content is shown as it is.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id				= "win_cnt_rule",
		});
	}

	/// <summary>
	/// プレゼントコード入力ウィンドウの表示
	/// </summary>
	public static void ShowPresentCodeWindow()
	{
		// Same pattern as ShowOptionWindow, with the code entry content.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id = "win_cnt_Code",
			on_setup = (x) =>
			{
				MenuCodeContent content = x.window_content.GetComponent<MenuCodeContent>();
				if (content != null)
				{
					content.Setup();
				}
			},
		});
	}

	/// <summary>
	/// 通常ステージのステージ選択メニューの表示
	/// </summary>
	/// <param name="_stage_masters_id">ステージマスタID</param>
	/// <param name="_on_closed">閉じた際の遷移先</param>
	/// <param name="_on_open">演出実行時</param>
	/// <param name="_prio">ウィンドウのプライオリティ</param>
	public static void ShowNormalStageSelectMenu(int _stage_masters_id, Action<MenuStageSelectBase> _on_closed, Action<MenuStageSelect> _on_open = null, MenuManager.ePriority _prio = MenuManager.ePriority.LAST)
	{
		//ミニマップ -> 通常ステージ選択
		ShowMiniMapWindow
		(
			_stage_masters_id,
			_prio,
			(bool _sel) =>
			{
				// Selecting in the minimap opens the stage select at NEXT priority; any other
				// result reports null to _on_closed without opening it.
				if (_sel)
				{
					ShowStageSelectMenu<MenuStageSelect>
					(
						_stage_masters_id,
						StageConfig.eCategory.NORMAL,
						"win_stg_sel",
						_on_closed,
						(MenuStageSelect x) =>
						{
							// Either lookup missing skips Setup, leaving the menu open but not set
							// up.
							PuzzleConfig.ClearInfo info = GameDataManager.PuzzleConfig.GetClearInfo();
							if (info == null) { return; }
							GameSaveData.StageClearStatus clear_info = PlayData.StageStatus.SearchClearStatus(_stage_masters_id);
							if (clear_info == null) { return; }

							// The flag is read and then set, so the first open passes true and
							// every later open passes false; e.g. unset flag gives true, after
							// which the flag is stored as true.
							bool is_enable_baloon_tutorial = !(PlayData.FlagStatus.SearchFlag(FlagConfig.STARMISSION_BALOON_TUTORIAL_ID, false));
							PlayData.FlagStatus.SetFlag(FlagConfig.STARMISSION_BALOON_TUTORIAL_ID, true);

							x.Setup(_stage_masters_id, info, clear_info.ClearMissionBit, is_enable_baloon_tutorial);
						},
						_on_open,
						MenuManager.ePriority.NEXT
					);
				}
				else if (_on_closed != null)
				{
					_on_closed(null);
				}
			}
		);
	}

	/// <summary>
	/// イベントステージのステージ選択メニューの表示
	/// </summary>
	/// <param name="_event_stage_received">GetEventInfo受信検査データ</param>
	/// <param name="_on_closed">閉じた際の遷移先</param>
	/// <param name="_on_open">演出実行時</param>
	/// <param name="_prio">ウィンドウのプライオリティ</param>
	public static void ShowEventStageSelectMenu(GetEventInfoReceived _event_stage_received, Action<MenuStageSelectBase> _on_closed, Action<MenuStageSelectEvent> _on_open = null, MenuManager.ePriority _prio = MenuManager.ePriority.LAST)
	{
		// Without event data no window opens and the caller gets null at once.
		if (_event_stage_received == null)
		{
			if (_on_closed != null) { _on_closed(null); }
			return;
		}

		// StageInfo and PlayerRankingInfo are read without null checks.
		int stage_masters_id = _event_stage_received.StageInfo.StageMastersID;

		//ミニマップ -> イベントステージ選択
		ShowMiniMapWindowEvent
		(
			stage_masters_id,
			_event_stage_received.PlayerRankingInfo.Moves,
			_prio,
			(bool _sel) =>
			{
				if (_sel)
				{
					// Event stages are looked up under the DAILY category with the event menu id.
					ShowStageSelectMenu<MenuStageSelectEvent>
					(
						stage_masters_id,
						StageConfig.eCategory.DAILY,
						"win_stg_sel_Event",
						_on_closed,
						(MenuStageSelectEvent x) =>
						{
							PuzzleConfig.ClearInfo info = GameDataManager.PuzzleConfig.GetClearInfo();
							if (info == null) { return; }
							x.Setup(stage_masters_id, info, _event_stage_received);
						},
						_on_open,
						MenuManager.ePriority.NEXT
					);
				}
				else if (_on_closed != null)
				{
					_on_closed(null);
				}
			}
		);
	}

	/// <summary>
	/// ステージ選択メニューの表示
	/// </summary>
	/// <param name="_stage_masters_id">ステージマスタID</param>
	/// <param name="_ctgr">ステージカテゴリ</param>
	/// <param name="_menu_id">メニューID</param>
	/// <param name="_on_closed">閉じた際の遷移先</param>
	/// <param name="_on_setup">セットアップ時</param>
	/// <param name="_on_open">演出実行時</param>
	public static void ShowStageSelectMenu<T>(int _stage_masters_id, StageConfig.eCategory _ctgr, string _menu_id, Action<MenuStageSelectBase> _on_closed, Action<T> _on_setup, Action<T> _on_open, MenuManager.ePriority _prio = MenuManager.ePriority.LAST) where T : MenuStageSelectBase
	{
		// The stage master is looked up before any window is created; if it is missing, nothing
		// opens and _on_closed is not called.
		StageMastersBase stage_master = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(_stage_masters_id, _ctgr);
		if (stage_master == null) { return; }

		ShowMenu(new CommonWindowSetting()
		{
			menu_id = _menu_id,
			priority = _prio,
			on_setup = (x) =>
			{
				// The menu component of type T is taken from the created menu, not from
				// window_content.
				if (x == null) { return; }

				T menu_stg_sel = x.menu.GetComponent<T>();
				if (menu_stg_sel == null) { return; }

				//パズルレイアウトを再読込
				int world = stage_master.World;
				int stage = stage_master.Stage;
				GameDataManager.LoadExtention ext = new GameDataManager.LoadExtention();
				{
					ext.world = world;
					ext.stage = stage;
				}
				GameDataManager.LoadSyncGameData(GameDataManager.GameDataType.PuzzleLayout, ext);

				//クリア情報取得
				PuzzleConfig.ClearInfo info = GameDataManager.PuzzleConfig.GetClearInfo();
				// Without clear info, _on_setup, OnOpen and OnSelectClosed are all skipped.
				if (info == null) { return; }

				if (_on_setup != null)
				{
					// The caller's setup runs after the layout reload, so its own GetClearInfo
					// call sees the same loaded stage.
					_on_setup(menu_stg_sel);
				}
				if (_on_open != null)
				{
					// Wrapped so the handler gets the typed menu when OnOpen fires.
					menu_stg_sel.OnOpen = () => _on_open(menu_stg_sel);
				}
				// The caller's close handler is handed directly to the menu.
				menu_stg_sel.OnSelectClosed = _on_closed;
			}
		});
	}

	/// <summary>
	/// お知らせ画面の表示
	/// </summary>
	/// <param name="_notice_info">お知らせ情報</param>
	public static void	ShowNewsWindow(APIStructures.NoticeInfo _notice_info, Action _on_closed)
	{
		// Sets LAST explicitly, which is also the default.
		ShowMenu(new CommonWindowSetting()
		{
			priority		= MenuManager.ePriority.LAST,
			cont_id			= "win_cnt_News",
			on_closed		= _on_closed,

			on_setup		= (x) =>
							{
								MenuNewsContent content = x.window_content.GetComponent<MenuNewsContent>();
								if (content != null)
								{
									content.Setup(_notice_info);
								}
							},
		});
	}

	/// <summary>
	/// ランキング画面の表示
	/// </summary>
	/// <param name="_type">ランキングの種類</param>
	public static void	ShowEventRankingWindow(APIStructures.eRankingLogType _type)
	{
		// is_immediate sets priority to IMMEDIATE.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id			= "win_cnt_ranking_event",
			
			is_immediate	= true,

			on_setup		= (x) =>
							{
								MenuRankingEventContent content = x.window_content.GetComponent<MenuRankingEventContent>();
								if (content != null)
								{
									content.SetLogType(_type);
								}
							},
		});
	}

	/// <summary>
	/// イベントランキング報酬画面の表示
	/// </summary>
	/// <param name="_ranking_event_reward_masters">RankingEventRewardMastersの配列</param>
	public static void ShowRankingRewardWindow(RankingEventRewardMasters[] _ranking_event_reward_masters)
	{
		// Same as the ranking window: IMMEDIATE priority, with the reward masters passed to the
		// content.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id = "win_cnt_ranking_reward",

			is_immediate = true,

			on_setup = (x) =>
			{
				MenuRankingRewardContent content = x.window_content.GetComponent<MenuRankingRewardContent>();
				if (content != null)
				{
					content.Setup(_ranking_event_reward_masters);
				}
			},
		});
	}

	/// <summary>
	/// ミニマップのウィンドウの表示
	/// </summary>
	/// <param name="_on_selected">選択時</param>
	private static void	ShowMiniMapWindow(int _stage_masters_id, MenuManager.ePriority _prio, Action<bool> _on_selected)
	{
		// Uses the ORIGINAL path with menu id "win_stg_map"; _on_selected is set on the map only
		// if the component exists.
		ShowMenu(new CommonWindowSetting()
		{
			menu_id		 = "win_stg_map",
			priority = _prio,
			on_setup	= (x) =>
						{
							MenuStageSelectMap map = x.menu.GetComponent<MenuStageSelectMap>();
						
							if (map)
							{
								map.OnSeleted			= _on_selected;
								GameSaveData.StageClearStatus clear_info = PlayData.StageStatus.SearchClearStatus(_stage_masters_id);
								// A stage with no clear status gets a mission bit of 0.
								byte clear_bit = (clear_info != null) ? clear_info.ClearMissionBit : (byte)0;
								map.Setup(_stage_masters_id, clear_bit);
							}
						},
		});
	}

	/// <summary>
	/// ミニマップのウィンドウ(イベント用)の表示
	/// </summary>
	private static void ShowMiniMapWindowEvent(int _stage_masters_id, int _best_moves, MenuManager.ePriority _prio, Action<bool> _on_selected)
	{
		// Same menu id as ShowMiniMapWindow, but set up with the best move count instead of the
		// clear bits.
		ShowMenu(new CommonWindowSetting()
		{
			priority = _prio,
			menu_id = "win_stg_map",
		
			on_setup = (x) =>
			{
				MenuStageSelectMap map = x.menu.GetComponent<MenuStageSelectMap>();

				if (map)
				{
					map.OnSeleted = _on_selected;
					map.SetupEvent(_stage_masters_id, _best_moves);
				}
			},
		});
	}

	/// <summary>
	/// ログインボーナス表示
	/// </summary>
	public static void ShowLoginBonusWindow(int[] _reward_masters_id_array, bool _is_event_opening, int _login_count, System.Action _on_closed)
	{
		// The reward ids, event flag and login count go to the content; _on_closed goes to the
		// window's OnClosed.
		ShowMenu(new CommonWindowSetting()
		{
			cont_id = "win_cnt_LoginBonus",
			on_closed = _on_closed,
			on_setup = (x) =>
			{
				MenuLoginBonusContent content = x.window_content.GetComponent<MenuLoginBonusContent>();
				if (content == null) { return; }
				content.Setup(_reward_masters_id_array, _is_event_opening, _login_count);
			},
		});
	}
}
