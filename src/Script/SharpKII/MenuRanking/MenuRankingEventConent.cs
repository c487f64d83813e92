/*
 * Shows an event's move ranking as a scrolling list with world and friend buttons, a player row
 * and a replay of the top play. Like the crown ranking, it keeps one RankerSet per type in three
 * slots. ChangeRankingList reuses a list younger than 30 seconds or posts a request, and the
 * success handler stores the result under m_ranking_type_order and shows it through Setup, which
 * makes that type the shown one. Each response also records the top play's replay text and stage
 * info. The replay button uses these to download the stage layout if it is missing and then start
 * the replay.
 */
using UnityEngine;
using System;
using APIStructures;

/// <summary>
/// ランキングメニュー-イベント.
/// </summary>
public class MenuRankingEventContent : MenuConveyorContentBase<EventRankerInfo,ScoreItem> {
	[Serializable]
	private class Objects {
		public UISprite m_SpriteFriend = null;
		public UISprite m_SpriteWorld = null;
        public ScoreItemImpl m_PlayerScore = null;
        public ScoreItem m_ItemTemplate = null;
	}
	[SerializeField]
	private Objects m_Objects = null;

    private APIStructures.eRankingType m_ranking_type       = APIStructures.eRankingType.WORLD;
    private APIStructures.eRankingType m_ranking_type_order = APIStructures.eRankingType.WORLD;
    /// <summary>
    /// Sent with every ranking request; SetLogType changes it.
    /// </summary>
    private APIStructures.eRankingLogType m_ranking_log_type = eRankingLogType.CURRENT;
    private RankerSet<EventRankerInfo>[] m_ranker_set_array = null;
    private static readonly string SPRITE_NAME_BUTTON_ENABLE  = "Gimmic_Button_03";  // ボタンが表示状態のスプライト名.
    private static readonly string SPRITE_NAME_BUTTON_DISABLE = "Gimmic_Button_05";  // ボタンが非表示状態のスプライト名.
    private static readonly int LIST_CACE_SEC                 = 30;

    /// <summary>
    /// Replay text of the top play and the stage it belongs to, both taken from the last non-empty
    /// response.
    /// </summary>
    private string m_replay_text = null;
    private StageInfo m_stage_info = default;

    #region ランキングリストキャッシュ
    
    /// <summary>
    /// ランキング情報取得.
    /// </summary>
    private RankerSet<EventRankerInfo> GetRankerSet( eRankingType _type ) {
        // The slot is the enum value minus one. Indexes past the three-slot array get a new set
        // that is not stored.
        int type_index = ( int )_type - 1;
        return ( type_index < Utility.GetArrayLength( m_ranker_set_array ) )? m_ranker_set_array[ type_index ] : new RankerSet<EventRankerInfo>();
    }
    
    /// <summary>
    /// ランキング情報設定.
    /// </summary>
    private void SetRankerSet( RankerSet<EventRankerInfo> _ranker_set, eRankingType _type ) {
        int type_index = ( int )_type - 1;
        if( type_index < Utility.GetArrayLength( m_ranker_set_array ) ) {
            m_ranker_set_array[ type_index ] = _ranker_set;
        }
    }

    #endregion

    /// <summary>
    /// コールバック-アイテムがタップされた時の処理.
    /// </summary>
    protected override void OnSelectItem( EventRankerInfo _info, ScoreItem _item ) {
        // 反転させる.
        if( _item != null ) {
            // Tapping a list row flips that row; the player row flips through OnClickButtonPlayer
            // instead.
            _item.Flip();
        }
    }
    
    /// <summary>
    /// フレンドボタンクリック.
    /// </summary>
    private void OnClickButtonFriend( CommonButton.ClickArg _arg ) {
        // SNS未連携.
        if( PlayData.SNSStatus.AccountType == SNSStatus.eAccountType.NONE ) {
            MenuUtil.ShowTextDialog( "need_connect_sns" );
            return;
        }
        // フレンドランキングボタンの状態遷移.
        if( m_ranking_type != eRankingType.FRIEND ) {
            m_ranking_type_order = eRankingType.FRIEND;
            // ランキングリスト変更.
            ChangeRankingList( m_ranking_type_order );
            // Passes the shown type, not the requested one. On a cache hit Setup has already
            // switched it, so the new button lights up; while a request is pending it still names
            // the previous type until the response's Setup runs.
            ChangeButtonSpriteEach( m_ranking_type );
        }
    }

    /// <summary>
    /// ワールドボタンクリック.
    /// </summary>
    private void OnClickButtonWorld( CommonButton.ClickArg _arg ) {
        // ワールドランキングボタンの状態遷移.
        if( m_ranking_type != eRankingType.WORLD ) {      
            m_ranking_type_order = eRankingType.WORLD;
            // ランキングリスト変更.
            ChangeRankingList( m_ranking_type_order );
            ChangeButtonSpriteEach( m_ranking_type );
        }
    }

	private void OnClickButtonPlayer( CommonButton.ClickArg _arg ) {
		m_Objects.m_PlayerScore.Flip();
	}

    /// <summary>
    /// ランキング一位のリプレイを再生するか確認する.
    /// </summary>
    private void OnClickButtonReplay( CommonButton.ClickArg _arg ) {
        MenuUtil.ShowMenu( new MenuUtil.CommonWindowSetting() { 
            text_id = "win_replay_confirm",
            priority = MenuManager.ePriority.IMMEDIATE,
            win_type = CommonWindow.eWinType.YesClose, 
            on_setup = (MenuManager.MenuInfo _info) => {
                var win = _info.menu as CommonWindow;
                win.PopNumYes = 4;
            },
            on_sel_closed = ( bool _ans ) => {
                // The replay fields are read when the window closes, so they hold whatever the
                // latest response set by then.
                if( _ans == true ) {
                    DownloadStageData( m_stage_info, m_replay_text );
                }
            }
        });    
    }
    
    /// <summary>
    /// ランキング報酬確認画面を表示.
    /// </summary>
    private void OnClickButtonRankingReward( CommonButton.ClickArg _arg ) {
        MenuUtil.ShowRankingRewardWindow( GameDataManager.RankingEventRewardMaster.Table );
    }
    
    /// <summary>
    /// ステージデータ取得実行して、プレイ開始.
    /// </summary>
    private static void DownloadStageData( StageInfo _stage_info, string _replay_text ) {

        // Without replay text there is nothing to play, so confirming does nothing.
        if( string.IsNullOrEmpty( _replay_text ) ) {
            return;
        }

        // 構成データ存在確認.
        bool is_exists_stage_data = GameDataManager.CheckExistsStageData( _stage_info.Path,  _stage_info.FileName, _stage_info.Version );
        // データが存在していたら, データ取得せずにプレイ開始.
        if( is_exists_stage_data == true ) {
            ReplayBestMoves( _stage_info.StageMastersID, _replay_text );
        // データがなかったら, ステージデータ取得指示.
        } else {
            // CDN上のパスを生成.
            string url = string.Format( "{0}{1}", _stage_info.Path, _stage_info.FileName );
            // Saves the file into the sandbox under the puzzle layout path; the callback starts
            // the replay on success and shows a failure dialog otherwise.
            FileDownloader.Download( url,
                                     FileDownloader.eSaveDirectry.SAND_BOX,
                                     GameDataManager.PATH_PUZZLE_LAYOUT,
                                     true,
                                     (bool _is_success, WWW _www ) =>  {
                                         if( _is_success == true ) {
                                             ReplayBestMoves( _stage_info.StageMastersID, _replay_text );
                                         } else {
                                             MenuUtil.ShowTextDialog( "common_data_dl_failed" );
                                         }
                                     },
                                     true );
        }
    }

    /// <summary>
    /// アクティブイベントステージを開始する.
    /// </summary>
    private static  void ReplayBestMoves( int _event_stage_masters_id, string _replay_text ) {
        FieldManager.GetInstance().ReplayStage( _event_stage_masters_id, StageConfig.eCategory.DAILY, _replay_text );
    }

    /// <summary>
    /// 最初のフレーム以前.
    /// </summary>
    void Awake () {
        m_ranking_type       = eRankingType.WORLD;
        m_ranking_type_order = m_ranking_type;
        m_ranking_log_type   = eRankingLogType.CURRENT;
        // Three cache slots, one per ranking type, each pre-filled so lookups for indexes 0 to 2
        // return a set.
        int type_num = 3;
        m_ranker_set_array   = new RankerSet<EventRankerInfo>[ type_num ];
        for( int i = 0; i < type_num; ++i ) {
            m_ranker_set_array[ i ]           = new RankerSet<EventRankerInfo>();
        }
		// The player row is initialised here so that Setup can later call SetInfo on it.
		m_Objects.m_PlayerScore.Initialize();
	}
    
	// Use this for initialization
	void Start () {
        ChangeRankingList( m_ranking_type );
	}

	#region メソッド

	/// <summary>
	/// 順位表設定.
	/// </summary>
	private void Setup( EventRankerInfo[] _items, EventRankerInfo _player_info ) {
		if( _items == null || _items.Length <= 0 ) {
			return;
		}
        // The requested type becomes the shown one only after the empty check, so an empty list
        // leaves the type, the player row and the sprites unchanged.
        m_ranking_type = m_ranking_type_order;
		Init( _items );
        m_Objects.m_PlayerScore.SetInfo( _player_info );
        ChangeButtonSpriteEach( m_ranking_type );
	}

    /// <summary>
    /// ログタイプ設定.
    /// </summary>
    public void SetLogType( eRankingLogType _type ) {
        // This changes the next request and the item template only; cached lists younger than 30 s
        // are still shown unchanged.
        m_ranking_log_type = _type;
        m_Objects.m_ItemTemplate.RankingLogType = _type;
    }
    
    /// <summary>
    /// ボタンのスプライトをランキングの種類によって変更する
    /// </summary>
    public void ChangeButtonSpriteEach( APIStructures.eRankingType _type ) {
        // フレンドランキング.
        if( _type == eRankingType.FRIEND ) {
            m_Objects.m_SpriteFriend.spriteName = SPRITE_NAME_BUTTON_ENABLE;
            m_Objects.m_SpriteWorld.spriteName = SPRITE_NAME_BUTTON_DISABLE;
        // ワールドランキング.
        } else if( _type == eRankingType.WORLD ) {
            m_Objects.m_SpriteFriend.spriteName = SPRITE_NAME_BUTTON_DISABLE;
            m_Objects.m_SpriteWorld.spriteName = SPRITE_NAME_BUTTON_ENABLE;
        // ローカルランキング.
        } else {
            m_Objects.m_SpriteFriend.spriteName = SPRITE_NAME_BUTTON_DISABLE;
            m_Objects.m_SpriteWorld.spriteName = SPRITE_NAME_BUTTON_DISABLE;
        }
    }
    
    /// <summary>
    /// ランキングリストを切り替える.
    /// </summary>
    private void ChangeRankingList( eRankingType _type ) {
        RankerSet<EventRankerInfo> ranker_set = GetRankerSet( _type );
            
        // A list fetched 40 s ago gives 40 > 30 and is requested again; one fetched 5 s ago is
        // reused along with its cached player row.
        double sec = ( DateTime.Now - ranker_set.UpdateTime ).TotalSeconds;
        // キャッシュを持ってなかったら通信をする.
        if( ranker_set.RankerInfoArray == null || sec > LIST_CACE_SEC ) {

            // フレンドランキング.
            if( _type == APIStructures.eRankingType.FRIEND ) {
                // Friend requests wait for a refreshed SNS token pair and are posted from the
                // callback; other types send null tokens.
                PlayData.SNSStatus.RefreshAccessToken( ( string _token, string _token_secret ) => {
                    PostGetEventRankingList( _type, _token, _token_secret );
                });
            } else {
                PostGetEventRankingList( _type, null, null );
            }
        } else {
            // 持ってたら, それを表示.
            Setup( ranker_set.RankerInfoArray, ranker_set.PlayerInfo );
        }
    }

    #endregion

    #region 通信メソッド

    /// <summary>
    /// イベントランキング情報取得通信.
    /// </summary>
    private void PostGetEventRankingList( eRankingType _type, string _sns_token, string _sns_token_secret ) {
        var client = new ConnectionClient();
        // リクエストを送る.
        var post = new GetEventRankingListPost();
        post.OnReceivedResponseEvent = client.OnReceivedPostResult;
        post.SetRankingType( _type );
        // The log type is sent, but it is not part of the cache slot, which is chosen by ranking
        // type alone.
        post.SetLogType( m_ranking_log_type );
        post.SetSNSUserToken( _sns_token );
        post.SetSNSUserTokenSecret( _sns_token_secret );
        // コールバックを登録.
        client.OnSuccessEvent   = OnSuccessGetEventRankingList;
        client.OnCancelEvent    = OnCancelGetEventRankingList;
        client.WWWPost( post, post, true, 0f );
    }

    /// <summary>
    /// イベントランキング情報取得レスポンス.
    /// </summary>
    private void OnSuccessGetEventRankingList( WWWReceivedBaseModel _receive ) {
        
        var receive = _receive as GetEventRankingListReceived;
        if( receive == null ) {
            return;
        }

        // ランキングリスト.
        EventRankerInfo[] ranker_info = receive.RankingList;
        // 情報がないウィンドウを表示して終わる.
        if( Utility.GetArrayLength( ranker_info ) <= 0 ) {
			// An empty list closes this content and queues a "ranker_not_found" window at NEXT
			// priority; the cache and the replay fields stay as they were.
			Close( 1 );
            MenuUtil.ShowMenu( new MenuUtil.CommonWindowSetting(){ priority = MenuManager.ePriority.NEXT, text_id = "ranker_not_found" } );
            return;
        }

        // Replay text and stage info are taken only from a non-empty response; a later cache hit
        // does not change them.
        m_replay_text = receive.TopPlayHistoryText;
        // Set on m_ItemTemplate before Setup, so the value is already in place when Init rebuilds
        // the list.
        m_Objects.m_ItemTemplate.IsExistReplayText = !string.IsNullOrEmpty( m_replay_text );
        m_stage_info = receive.StageInfo;

        // The player row takes the rank, moves, rotation, move and gimmick counts, and the update
        // time from the response, plus the local name, avatar and current SNS provider ID.
        EventRankerInfo player_info = new EventRankerInfo( receive.OrderNo, 
                                                           PlayData.PlayerData.Name, 
                                                           PlayData.PlayerData.AvaterNo,
                                                           receive.Moves,
                                                           receive.RotationCount,
                                                           receive.MoveCount,
                                                           receive.GimmickCount,
                                                           receive.UpdateDatetime,
                                                           PlayData.SNSStatus.CurrentProviderID );
         
        // ランキングリストを更新.
        RankerSet<EventRankerInfo> ranker_set = GetRankerSet( m_ranking_type_order );
        ranker_set.RankerInfoArray = ranker_info;
        ranker_set.PlayerInfo      = player_info;
        ranker_set.UpdateTime      = DateTime.Now;
        SetRankerSet( ranker_set, m_ranking_type_order );
        Setup( ranker_info, player_info );
    }
    
    /// <summary>
    /// イベントランキング情報取得をキャンセル.
    /// </summary>
    private void OnCancelGetEventRankingList( WWWReceivedBaseModel _receive ) {

    }
    
    /// <summary>
    /// イベントランキング情報取得オフライン用.
    /// </summary>
    private void OnOfflineGetEventRankingList() {
        // Builds 50 entries, where entry n (1 to 50) is named "player_n" and has moves n*3, the
        // value n for the three counts, and a random avatar from 0 to 9; for example, n=5 gives 15
        // moves. Unlike the success handler, it calls Setup before caching and uses the first
        // entry as the player row.
        const int DATA_NUM = 50;
        EventRankerInfo[] dummy_ranker = new EventRankerInfo[ DATA_NUM ];
        for( int i = 0; i < DATA_NUM; ++i ) {
            int player_n    = i + 1;
            dummy_ranker[i] = new APIStructures.EventRankerInfo( player_n, "player_" + player_n, UnityEngine.Random.Range( 0, 10 ), player_n * 3, player_n, player_n, player_n, DateTime.Now, string.Empty );
        }
        this.Setup( dummy_ranker, dummy_ranker[ 0 ] );
        
        // ランキングリストを更新.
        RankerSet<EventRankerInfo> ranker_set = GetRankerSet( m_ranking_type_order );
        ranker_set.RankerInfoArray = dummy_ranker;
        ranker_set.PlayerInfo      = dummy_ranker[ 0 ];
        ranker_set.UpdateTime      = DateTime.Now;
        SetRankerSet( ranker_set, m_ranking_type_order );
    }

    #endregion
}
