/*
 * Serves as the ranking menu's top page, with an event-ranking button and a crown-ranking button.
 * Start greys out and disables the event button when no event stage master is open at the current
 * server time. The event handler shows the ranking for the event info cached in PlayData. If none
 * is cached, it first requests event info from the server and shows the ranking from the response,
 * storing that response so later taps skip the request.
 */
using UnityEngine;
using System;
using Eclair;

/// <summary>
/// ランキングメニュー-コンテント.
/// </summary>
public class MenuRankingContent : MenuContentBase {
	[Serializable]
	private class Objects {
        public CommonButton ButtonEventButton = null;
        public CommonButton ButtonCrownButton = null;
	}

	[SerializeField]
	private Objects m_Objects = null;

	// Use this for initialization
	void Start () {
        TimeManager time_mng      = AbstractManager<TimeManager>.GetInstance();
        // ServerTime is converted from Unix time to a DateTime so the open event stage master can
        // be looked up for that moment.
        DateTime    unix_time     = UnixTime.UnixTimeToDateTime( time_mng.ServerTime, false );
        EventStageMasters info    = GameDataManager.PuzzleStageConfig.SearchOpeningEventStageMaster( unix_time );
        if( info == null ) {
            m_Objects.ButtonEventButton.IsTouchable = false;
            UIUtility.SetUIColorChildren( m_Objects.ButtonEventButton.gameObject, UIUtility.DisableButtonColor );
        }
	}
    
    /// <summary>
    /// イベント-ボタンが押された際のコールバック.
    /// </summary>
    private void OnClickButtonEvent( MenuLauncher.AgentArg _arg ) {
        // The cached event info is filled by OnSuccessGetEventInfo, so only the first tap after it
        // is empty sends a request.
        if( PlayData.StageStatus.EventInfo != null ) {
            ShowEventRankingList( PlayData.StageStatus.EventInfo.StageInfo.StageMastersID );
        } else {
            // イベント情報更新通信.
            PostGetEventInfo();
        }
    }

	private void OnClickButtonCrown( MenuLauncher.AgentArg _arg ) {
		MenuUtil.ShowMenu( new MenuUtil.CommonWindowSetting() { cont_id = "win_cnt_ranking_crown", is_immediate = true } );
	}
    
    /// <summary>
    ///  ランキング画面を表示.
    /// </summary>
    private void ShowEventRankingList( int _cur_event_stage_masters_id ) {
        MenuUtil.ShowMenu( new MenuUtil.CommonWindowSetting() { 
            cont_id = "win_cnt_ranking_data", 
            is_immediate = true,
            on_setup = ( MenuManager.MenuInfo _info ) => {
                MenuRankingSelectorContent cont = _info.window_content.GetComponent<MenuRankingSelectorContent>();
                if( cont != null ) {
                    cont.Setup( _cur_event_stage_masters_id );
                }
            }
        });   
    }

    #region 通信メソッド.

    /// <summary>
    /// イベント情報取得リクエストを送る.
    /// </summary>
    private void PostGetEventInfo() {
        var client  = new ConnectionClient();
        var post    = new GetEventInfoPost();
        post.OnReceivedResponseEvent = client.OnReceivedPostResult;
        // コールバックを登録.
        client.OnSuccessEvent = OnSuccessGetEventInfo;
        client.OnCancelEvent  = OnCancelGetEventInfo;
        client.WWWPost( post, post, true, 1f );
    }
    
    /// <summary>
    /// イベント情報取得レスポンス.
    /// </summary>
    private void OnSuccessGetEventInfo( WWWReceivedBaseModel _receive ) {
        var receive = _receive as GetEventInfoReceived;
        if( receive == null ) {
            return;
        }
        // Stored before the list is shown so the next tap on the event button takes the cached
        // path.
        PlayData.StageStatus.EventInfo = receive;
        ShowEventRankingList( receive.StageInfo.StageMastersID );
    }
    
    /// <summary>
    /// イベント情報取得を取消.
    /// </summary>
    private void OnCancelGetEventInfo( WWWReceivedBaseModel _receive ) {

    }

    private void OnOfflineGetEventInfo() {
    }

    #endregion
}
