/*
 * Shows the crown ranking as a scrolling list with world and friend buttons and a separate table
 * for the player. Each ranking type has its own cached RankerSet in a three-slot array.
 * ChangeRankingList shows a set straight from the cache when it holds a list no older than 30
 * seconds; otherwise it posts a request, and OnSuccess fills the set for m_ranking_type_order and
 * shows it. m_ranking_type_order holds the type asked for and m_ranking_type the type on screen.
 * Setup copies the first into the second only when it shows a non-empty list, and the button
 * sprites follow from that.
 */
using UnityEngine;
using System;
using APIStructures;
using System.Linq;

/// <summary>
/// ランキングメニュー-クラウン.
/// </summary>
public class MenuRankingCrownContent : MenuConveyorContentBase<MenuRankingCrownContent.CrownRankerInfoEx,ScoreItemCrown> {

    /// <summary>
    /// Wraps a server CrownRankerInfo by passing its seven fields to the base constructor and adds
    /// ViewType, which nothing here sets.
    /// </summary>
    public class CrownRankerInfoEx : CrownRankerInfo {
        public CrownRankerInfoEx( CrownRankerInfo _info ) : base(  _info.OrderNo, 
                                                                   _info.PlayerName, 
                                                                   _info.AvatarNo, 
                                                                   _info.CrownCount, 
                                                                   _info.UpdateDateTime,
                                                                   _info.WorldMastersID,
                                                                   _info.AccountID ) {
        }
        public ScoreItemCrown.eViewType ViewType { set; get; }
    }

	[Serializable]
	private class Objects {
		public UISprite m_SpriteFriend = null;
		public UISprite m_SpriteWorld = null;
        public ScoreItemCrown m_PlayerTable = null;
	}
    [SerializeField]
    private Objects m_Objects = null;

    /// <summary>
    /// Type on screen; it changes only in Setup.
    /// </summary>
    private APIStructures.eRankingType m_ranking_type       = APIStructures.eRankingType.WORLD;
    /// <summary>
    /// Type most recently asked for; the response handler files its result under this type rather
    /// than under the type the request was sent with.
    /// </summary>
    private APIStructures.eRankingType m_ranking_type_order = APIStructures.eRankingType.WORLD;
    private RankerSet<CrownRankerInfoEx>[] m_ranker_set_array = null;
    private static readonly string SPRITE_NAME_BUTTON_ENABLE  = "Gimmic_Button_03";  // ボタンが表示状態のスプライト名.
    private static readonly string SPRITE_NAME_BUTTON_DISABLE = "Gimmic_Button_05";  // ボタンが非表示状態のスプライト名.
    /// <summary>
    /// Age in seconds after which a cached list is requested again.
    /// </summary>
    private static readonly int LIST_CACE_SEC                 = 30;

    #region ランキングリストキャッシュ
    
    /// <summary>
    /// ランキング情報取得.
    /// </summary>
    private RankerSet<CrownRankerInfoEx> GetRankerSet( eRankingType _type ) {
        // The enum value minus one is the slot, so a type with value 1 reads slot 0. An index at
        // or past the array length gets a new set that is not kept in the array.
        int type_index = ( int )_type - 1;
        return ( type_index < Utility.GetArrayLength( m_ranker_set_array ) )? m_ranker_set_array[ type_index ] : new RankerSet<CrownRankerInfoEx>();
    }
    
    /// <summary>
    /// ランキング情報設定.
    /// </summary>
    private void SetRankerSet( RankerSet<CrownRankerInfoEx> _ranker_set, eRankingType _type ) {
        int type_index = ( int )_type - 1;
        // Types whose index falls outside the array are not stored.
        if( type_index < Utility.GetArrayLength( m_ranker_set_array ) ) {
            m_ranker_set_array[ type_index ] = _ranker_set;
        }
    }

    #endregion

    /// <summary>
    /// コールバック-アイテムがタップされた時の処理.
    /// </summary>
    protected override void OnSelectItem( CrownRankerInfoEx _info, ScoreItemCrown _item ) {
        _item.SwitchObject();
    }
    
    /// <summary>
    /// フレンドボタンクリック.
    /// </summary>
    private void OnClickButtonFriend( CommonButton.ClickArg _arg ) {
        // SNS未連携.
        if( PlayData.SNSStatus.AccountType == SNSStatus.eAccountType.NONE ) {
            // Friend ranking needs a linked SNS account; without one only a dialog appears and the
            // current list stays.
            MenuUtil.ShowTextDialog( "need_connect_sns" );
            return;
        }
        // フレンドランキングボタンの状態遷移.
        if( m_ranking_type != eRankingType.FRIEND ) {
            m_ranking_type_order = eRankingType.FRIEND;
            // ランキングリスト変更.
            ChangeRankingList( m_ranking_type_order );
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
        }
    }
	
	/// <summary>
	/// 最初のフレーム以前.
	/// </summary>
	void Awake () {
        m_ranking_type       = eRankingType.WORLD;
        m_ranking_type_order = m_ranking_type;
        // One slot per ranking type, each pre-filled so GetRankerSet returns a set rather than
        // null for indexes 0 to 2.
        int type_num = 3; 
        m_ranker_set_array   = new RankerSet<CrownRankerInfoEx>[ type_num ];
        for( int i = 0; i < type_num; ++i ) {
            m_ranker_set_array[ i ]           = new RankerSet<CrownRankerInfoEx>();
        }
	}

	// Use this for initialization
	void Start () {
        // Loads the world ranking, the type Awake selected; Awake has already built the cache by
        // the time Start runs.
        ChangeRankingList( m_ranking_type );
	}

	#region メソッド

	/// <summary>
	/// 順位表設定.
	/// </summary>
	private void Setup( CrownRankerInfoEx[] _items ) {
		if( _items == null || _items.Length <= 0 ) {
			return;
		}
        // Because this follows the empty check, an empty list leaves the shown type and the button
        // sprites unchanged.
        m_ranking_type = m_ranking_type_order;
		Init( _items );
        ChangeButtonSpriteEach( m_ranking_type );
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
        // ローカルランキング
        } else {
            m_Objects.m_SpriteFriend.spriteName = SPRITE_NAME_BUTTON_DISABLE;
            m_Objects.m_SpriteWorld.spriteName = SPRITE_NAME_BUTTON_DISABLE;
        }
    }
    
    /// <summary>
    /// プレイヤーのスコアを設定.
    /// </summary>
    /// <param name="_ranekr_info"></param>
    private void SetMyScore( CrownRankerInfoEx _ranekr_info ) {
        m_Objects.m_PlayerTable.SetInfo( _ranekr_info );
    }
    
    /// <summary>
    /// ランキングリストを切り替える.
    /// </summary>
    private void ChangeRankingList( eRankingType _type ) {
        RankerSet<CrownRankerInfoEx> ranker_set = GetRankerSet( _type );
            
        // A list updated 45 s ago gives 45 > 30 and is requested again; one updated 10 s ago is
        // shown from the cache together with its player row.
        double sec = ( DateTime.Now - ranker_set.UpdateTime ).TotalSeconds;
        // キャッシュを持ってなかったら通信をする.
        if( ranker_set.RankerInfoArray == null || sec > LIST_CACE_SEC ) {

            // フレンドランキング.
            if( _type == APIStructures.eRankingType.FRIEND ) {
                // Friend requests need a refreshed SNS token pair, so the post is sent from the
                // refresh callback; other types send null tokens.
                PlayData.SNSStatus.RefreshAccessToken( ( string _token, string _token_secret ) => {
                    PostGetCrownRankingList( _type, _token, _token_secret );
                });
            } else {
                PostGetCrownRankingList( _type, null, null );
            }
        } else {
            // 持ってたら, それを表示.
            Setup( ranker_set.RankerInfoArray );
            SetMyScore( ranker_set.PlayerInfo );
        }

    }

    #endregion

    #region 通信メソッド

    /// <summary>
    /// クラウンランキング情報取得通信.
    /// </summary>
    private void PostGetCrownRankingList( eRankingType _type, string _sns_token, string _sns_token_secret ) {
        var client = new ConnectionClient();
        // リクエストを送る.
        var post = new GetCrownRankingListPost();
        post.OnReceivedResponseEvent = client.OnReceivedPostResult;
        post.SetRankingType( _type );
        post.SetSNSUserToken( _sns_token );
        post.SetSNSUserTokenSecret( _sns_token_secret );
        // コールバックを登録.
        client.OnSuccessEvent = OnSuccess;
        client.OnCancelEvent  = OnCancel;
        client.WWWPost( post, post, true, 0f );
    }

    /// <summary>
    /// クラウンランキング取得レスポンス.
    /// </summary>
    private void OnSuccess( WWWReceivedBaseModel _receive ) {
        
        var receive = _receive as GetCrownRankingListReceived;
        if( receive == null ) {
            return;
        }

        // ランキングリスト.
        APIStructures.CrownRankerInfo[] ranker_info = receive.RankingList;
        // 情報がないウィンドウを表示して終わる.
        if( Utility.GetArrayLength( ranker_info ) <= 0 ) {
			// An empty list closes this content and queues a "ranker_not_found" window at NEXT
			// priority; the cache is left as it was.
			Close( 1 );
            MenuUtil.ShowMenu( new MenuUtil.CommonWindowSetting(){ priority = MenuManager.ePriority.NEXT, text_id = "ranker_not_found" } );
            return;
        }

        // The player row combines the rank, crown count, update time and world ID from the
        // response with the local name, avatar and current SNS provider ID.
        APIStructures.CrownRankerInfo player_data = new APIStructures.CrownRankerInfo( receive.OrderNo, 
                                                                                        PlayData.PlayerData.Name,
                                                                                        PlayData.PlayerData.AvaterNo,
                                                                                        receive.CrownCount,
                                                                                        receive.UpdateDatetime,
                                                                                        receive.WorldMastersID,
                                                                                        PlayData.SNSStatus.CurrentProviderID );
        // ランキング情報に変換.
        CrownRankerInfoEx player_ranker_info = new CrownRankerInfoEx( player_data );
            
        // ランキングリストを更新.
        RankerSet<CrownRankerInfoEx> ranker_set = GetRankerSet( m_ranking_type_order );
        // Each server entry is wrapped in CrownRankerInfoEx, and the new time stamp starts the
        // 30-second cache window.
        ranker_set.RankerInfoArray = ranker_info.Select( x => new CrownRankerInfoEx( x ) ).ToArray();
        ranker_set.UpdateTime = DateTime.Now;
        ranker_set.PlayerInfo = player_ranker_info;
        // 自分のスコア表示.
        SetMyScore( player_ranker_info );
        // The updated set is written back to its slot before Setup shows it.
        SetRankerSet( ranker_set, m_ranking_type_order );
        Setup( ranker_set.RankerInfoArray );
    }
    
    /// <summary>
    /// クラウンランキング取得をキャンセル.
    /// </summary>
    private void OnCancel( WWWReceivedBaseModel _receive ) {
		// A cancelled request closes this content; the cache and the shown type stay as they were.
		Close( 1 );
    }

    /// <summary>
    /// クラウンランキング取得オフライン用.
    /// </summary>
    private void OnOffline() {
        // Fills the cache for the requested type with six fixed entries and treats the second as
        // the player row. Unlike OnSuccess, it does not call SetMyScore, so the player table is
        // only filled when ChangeRankingList later shows this cache.
        APIStructures.CrownRankerInfo[] dummy_data = {
            new APIStructures.CrownRankerInfo( 1, "プレイヤー1", 1, 100, System.DateTime.Now, 10, string.Empty ),
            new APIStructures.CrownRankerInfo( 2, "プレイヤー2", 2, 90, System.DateTime.Now, 9, string.Empty ),
            new APIStructures.CrownRankerInfo( 3, "プレイヤー3", 3, 88, System.DateTime.Now, 8, string.Empty ),
            new APIStructures.CrownRankerInfo( 4, "プレイヤー4", 4, 80, System.DateTime.Now, 7, string.Empty ),
            new APIStructures.CrownRankerInfo( 5, "プレイヤー5", 5, 70, System.DateTime.Now, 6, string.Empty ),
            new APIStructures.CrownRankerInfo( 6, "プレイヤー6", 6, 1, System.DateTime.Now, 5, string.Empty ),
        };
            
        // ランキングリストを更新.
        RankerSet<CrownRankerInfoEx> ranker_set = GetRankerSet( m_ranking_type_order ); 
        ranker_set.RankerInfoArray = dummy_data.Select( x => new CrownRankerInfoEx( x ) ).ToArray();
        ranker_set.UpdateTime = DateTime.Now;
        ranker_set.PlayerInfo = new CrownRankerInfoEx( dummy_data[ 1 ] );
        SetRankerSet( ranker_set, m_ranking_type_order );
        Setup( ranker_set.RankerInfoArray );
    }

    #endregion
}
