/*
 * Sends one request through WWWManager and turns the response into a call to the caller's success,
 * retry or cancel event. WWWPost stores the operation, the post and the display settings so that
 * Retry can resend the same request without the caller's help. OnReceivedPostResult is wired in as
 * the post's response handler. It updates the server time on success, then either hides the
 * communicating icon and runs a chain of dialogs, or, when no icon was shown, goes straight to
 * Success or Cancel. Each dialog pushes and enables UI state, and pops that state when it closes,
 * before any further call.
 */
using System;
using UnityEngine;

public class ConnectionClient
{
	/// <summary>
	/// Called with the parsed response when no error is found. Nothing happens if it is null.
	/// </summary>
	public Action<WWWReceivedBaseModel> OnSuccessEvent;
	/// <summary>
	/// When set, Retry calls this instead of resending the request itself.
	/// </summary>
	public Action OnRetryEvent;
	/// <summary>
	/// Called on cancel, and on an error when no retry is offered. Nothing happens if it is null.
	/// </summary>
	public Action<WWWReceivedBaseModel> OnCancelEvent;
	private Action mOnOfflineEvent;

	/// <summary>
	/// When true, an error dialog has one button, and closing it cancels. When false, the dialog
	/// offers a retry.
	/// </summary>
	public bool IsDontRetry = true;
	/// <summary>
	/// Used only when a retry is offered: true gives a one-button dialog, and false adds a second
	/// button that cancels.
	/// </summary>
	public bool IsDontCancel = false;
	/// <summary>
	/// Skips the master data version comparison in OnReceivedPostResult. The nested requests in
	/// this class and in MasterDownloader set it, so those requests never start another master
	/// download.
	/// </summary>
	public bool DontCheckMasterVersion = false;
	/// <summary>
	/// Decides which path OnReceivedPostResult takes. It holds the value computed when the request
	/// was sent.
	/// </summary>
	private bool isShowConnection = true;

	/// <summary>
	/// Kept together with post so that Retry can resend them unchanged.
	/// </summary>
	private IWWWOperator operation;
	private WWWPostBaseModel post;
	private float delay = 1.0f;

	// enableProgress: 通信中アイコンを出す. isBackgroundCommunication: アイコンもエラー表示もなし. isJsonParse: 応答は常に JSON として解析される.
	public void WWWPost(IWWWOperator operation, WWWPostBaseModel post, bool isShowConnection = true, float delay = 1.0f, bool enableProgress = true, bool isBackgroundCommunication = false, bool isJsonParse = true)
	{
		this.operation = operation;
		this.post = post;
		// The icon and the dialogs are used only if all three settings allow it. For example,
		// isShowConnection true with isBackgroundCommunication true gives false, so the response
		// goes straight to Success or Cancel.
		this.isShowConnection = isShowConnection && enableProgress && !isBackgroundCommunication;
		this.delay = delay;

		__WWWPost(this.operation, this.post, this.isShowConnection, this.delay);
	}

	/// <summary>
	/// 通信待機中、通信終了を判定をして、
	/// 待機アイコンを抜ける。
	/// 
	/// 渡すOperatorのPostはメンバ変数として、WWWManager中に残さなければならないので、
	/// 注意する
	/// </summary>
	void __WWWPost(IWWWOperator operation, WWWPostBaseModel post, bool isShowConnection , float delay)
	{

		// The delay is passed to the icon. MasterDownloader passes 0 for its master request.
		if(isShowConnection)
		{
			NetworkUtility.ShowCommunicatingIcon(delay);
		}

		// The manager reports back through the post's response handler, which callers point at
		// OnReceivedPostResult.
		AbstractManager<WWWManager>.GetInstance().RequestPost(operation, post);
	}

	public virtual void OnReceivedPostResult(HttpTransaction transaction, WWWReceivedBaseModel received)
	{

		// Returns before any callback runs or any icon handling happens.
		if (received == null)
		{
			return;
		}

		if( transaction.State == eHttpState.Success )
		{
			// A server time of zero is treated as absent and leaves TimeManager unchanged.
			if (received.Header.servertime != 0)
			{
				AbstractManager<TimeManager>.GetInstance().ServerTime = received.Header.servertime;
			}
		}

		// The branches are checked in order. A delete or update code takes precedence over a
		// pending master update, and all three take precedence over a timeout.
		if (this.isShowConnection)
		{
			NetworkUtility.HideCommunicatingIcon(() =>
			{
				// After the message closes, a new client requests the client download list and
				// opens the URL it returns. This client's own events are not called.
				if (received.Header.resCode == (int)eResponseCode.DELETE)
				{
					UIStateController.PushAndEnable();
					MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting()
					{
						win_type = CommonWindow.eWinType.Yes,
						is_immediate = true,
						text_body = received.Header.msg,
						text_button = GameDataManager.SystemText.SearchTextString(MenuUtil.CMN_WIN_TEXT_ID, MenuUtil.WIN_TEXT_BUTTON_SUB_ID),							
						on_closed = () =>
						{
							UIStateController.PopState();

							var client = new ConnectionClient();
							var post = new ClientDownloadListPost();
							client.DontCheckMasterVersion = true;
							client.IsDontRetry = false;
							client.IsDontCancel = true;
							// Routes the nested response to the nested client's own handler.
							post.OnReceivedResponseEvent	= client.OnReceivedPostResult;
							client.OnSuccessEvent			= (w) =>
							{
								ClientDownloadListReceived receivd = w as ClientDownloadListReceived;
								// クライアントのストア版へ push 
								Application.OpenURL( receivd.URL );
							};
							client.WWWPost( post, post, true, 1.0f);
						}
					});
				}
				else if(
						received.Header.resCode == (int)eResponseCode.APP_NEW_VERSION  ||
						received.Header.resCode == (int)eResponseCode.APP_FORCE_UPDATE
					)
				{
					// アプリの更新
					UIStateController.PushAndEnable();
					// Both update codes end in Cancel once the message is closed.
					MenuUtil.ShowMenu( new MenuUtil.CommonWindowSetting()
					{
						win_type				= CommonWindow.eWinType.Yes,
						is_immediate			= true,
						text_body				= received.Header.msg,
						text_button				= GameDataManager.SystemText.SearchTextString(MenuUtil.CMN_WIN_TEXT_ID, MenuUtil.WIN_TEXT_BUTTON_SUB_ID),
						on_closed				= () =>
						{
							UIStateController.PopState();
							// クライアントに対するイベント処理を行う
							// 基本的にはCANCEL扱いになる
							this.Cancel( received );
						},
					} );
				}
				else if(PlayData.GameStatus.MasterVersion < received.Header.data_update && DontCheckMasterVersion == false)
				{
					// Runs when the server's data_update is newer than the stored MasterVersion.
					// After the message, the masters are downloaded, and then the original
					// response is checked for errors as usual.
					UIStateController.PushAndEnable();
					MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting()
					{
						text_id = "win_net_dat_upd",
						win_type = CommonWindow.eWinType.Yes,
						on_closed = () =>
						{
							UIStateController.PopState();
							var downloader = MasterDownloader.Factory();
							downloader.DownloadMasters((isSuccess) =>
							{
					    		GameObject.Destroy(downloader.gameObject);

								// The same error test as in the final branch, run after the master
								// download finishes.
								Optional<MenuUtil.CommonWindowSetting> setting = ErrorViewer.GetConnectionError(transaction, received.Header);
								if (setting.IsValid)
								{
									ShowError(setting.Value, received);
								}
								else
								{
									this.Success(received);
								}
							});
						}
					});
				}
				else if( transaction.State == eHttpState.TimeOut )
				{

					// タイムアウトエラー
					UIStateController.PushAndEnable();
					// Drawn one sort order above the fade layer, and accepts touches while a fade
					// is showing.
					MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting()
					{
						win_type	= CommonWindow.eWinType.Yes,
						text_id		= "win_net_timeout",
						sort_order	= AbstractManager<FadeManager>.GetInstance().SortOrder + 1,
						enable_touch_in_fade	= true,
						on_closed	= () =>
						{
							// Retry either calls OnRetryEvent or resends the stored request with
							// the same icon setting.
							UIStateController.PopState();
							Retry();
						}
						
					});
				}
				else
				{
					// An Optional with no value means there is no error to show.
					Optional<MenuUtil.CommonWindowSetting> setting = ErrorViewer.GetConnectionError(transaction, received.Header);
					if (setting.IsValid)
					{
						ShowError(setting.Value, received);
					}
					else
					{
						Success(received);
					}
				}
			});
		}
		else
		{
			// Without the icon, no dialog is shown. Any error goes straight to Cancel, so
			// IsDontRetry and IsDontCancel have no effect on this path.
			if (ErrorViewer.IsError(transaction, received.Header))
			{
				Cancel(received);
			}
			else
			{
				Success (received);
			}
		}
	}
	
	/// <summary>
	/// 成功時のコールバック
	/// </summary>
	/// <param name="received">Received.</param>
	protected void Success(WWWReceivedBaseModel received)
	{
		if(this.OnSuccessEvent != null)
		{
			OnSuccessEvent(received);
		}
	}

	/// <summary>
	/// リトライ処理
	/// </summary>
	protected void Retry()
	{
		// If OnRetryEvent is set, it is called instead of resending, so the caller decides what to
		// send.
		if(this.OnRetryEvent != null)
		{
			OnRetryEvent();
		}
		else
		{
			// Resends using the values stored by WWWPost.
			__WWWPost(this.operation, this.post, this.isShowConnection, this.delay);
		}
	}
	
	/// <summary>
	/// キャンセル処理
	/// </summary>
	protected void Cancel(WWWReceivedBaseModel received)
	{
		if(this.OnCancelEvent != null)
		{
			OnCancelEvent(received);
		}
	}

	/// <summary>
	/// Calls to this method are left out of builds where DEBUG is not defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public void SetOfflineEvent(Action offlineEvent)
	{
		mOnOfflineEvent = offlineEvent;
	}

	[System.Diagnostics.Conditional("DEBUG")]
	protected void Offline()
	{
		if(this.mOnOfflineEvent != null)
		{
			mOnOfflineEvent();
		}
	}

	protected void ShowError(MenuUtil.CommonWindowSetting setting, WWWReceivedBaseModel _received)
	{
		UIStateController.PushAndEnable();
		// When IsDontRetry is true, the dialog has a single Yes button, and closing it always
		// cancels.
		if(this.IsDontRetry != false)
		{
			setting.win_type	= CommonWindow.eWinType.Yes;
			setting.on_closed	= () =>
			{
				UIStateController.PopState();
				Cancel(_received);
			};
		}
		else
		{
			// One button when cancel is disallowed, otherwise two buttons. The button text is
			// looked up under "win_net_err".
			setting.win_type		= this.IsDontCancel ? CommonWindow.eWinType.One : CommonWindow.eWinType.Two;
			setting.text_button		= GameDataManager.SystemText.SearchTextString("win_net_err", MenuUtil.WIN_TEXT_BUTTON_SUB_ID);
			// A true choice runs Retry, and a false choice runs Cancel. Both first pop the state
			// pushed above.
			setting.on_sel_closed	= (bool x) =>
			{
				UIStateController.PopState();
				if (x)
				{
					// Retry
					Retry();
				}
				else
				{
					// Cancel
					Cancel(_received);
				}
			};
		}

		setting.is_immediate	= true;
		MenuUtil.ShowMenu(setting);

	}
}
