/*
 * Static helpers for the client's HTTP layer: a paired show and hide of the communicating icon
 * that also disables and restores UI input, converters that turn deserialized JSON dictionaries
 * and lists into API structures, and a jump back to the title scene. The converters read fields
 * through WWWReceivedBaseModel's static getters, so inside a non-null dictionary a missing or null
 * field becomes 0, an empty string, null or the current time instead of throwing. Single-record
 * converters return an Optional that is invalid only for a null dictionary, and every array
 * converter funnels its list through ConvertToArrayOptional. ShowCommunicatingIcon pushes a UI
 * state that only the matching HideCommunicatingIcon pops, so the two must be called in pairs.
 */
using UnityEngine;
using System;
using System.Collections;
using Eclair.UI;

/// <summary>
/// ネットワーク関連のユーティリティクラス.
/// </summary>
public class NetworkUtility
{

    #region // 通信アイコン関連処理

    /// <summary>
    /// 通信エフェクトを開始する.
    /// </summary>
    public static void ShowCommunicatingIcon( float _delay )
    {
        // Returns before touching any UI state when there is no icon manager or the icon already
        // reports busy, so a second call while the icon is up pushes no extra state and the single
        // pop in HideCommunicatingIcon stays balanced.
        CommunicatingIcon comm_icon = AbstractManager<CommunicatingIcon>.GetInstance();
        if( comm_icon == null || comm_icon.IsBusy )
        {
            return;
        }

        // The current UI state is saved before every UI type is disabled, giving the PopState
        // inside HideCommunicatingIcon a matching entry to restore; dropping the push would leave
        // that pop unbalanced.
        UIStateController.PushState();
        UIStateController.SetUIState( UIStateController.UIType.All, UIStateController.UIState.Disable );
        comm_icon.Show( _delay );
    }

    /// <summary>
    /// 通信エフェクトを終了する.
    /// </summary>
    public static void HideCommunicatingIcon( Action _on_end )
    {
        CommunicatingIcon comm_icon = AbstractManager<CommunicatingIcon>.GetInstance();
        // No icon or an idle icon means ShowCommunicatingIcon pushed nothing, so the callback runs
        // at once and no state is popped.
        if( comm_icon == null || !( comm_icon.IsBusy ) )
        {
            if( _on_end != null ) { _on_end(); }    // アイコンを出していない通信も終了を返す.
            return;
        }

        // Popping the UI state and calling _on_end are deferred until the icon finishes hiding, so
        // input stays disabled for the whole hide and the callback only sees the restored UI
        // state.
        comm_icon.OnHide = 
            () =>
            {
                UIStateController.PopState();
                if( _on_end != null )
                {
                    _on_end();
                }
            };
        // Hide is started after OnHide is set, so the handler is in place before the hide can
        // complete.
        comm_icon.Hide();
    }

    #endregion // 通信アイコン関連処理

    #region // ConvertTo系

    /// <summary>
    /// Reads the comma-separated string under _key and parses each piece into an int; the result is
    /// sized by Utility.GetArrayLength of the split pieces, and any piece that fails to parse, such
    /// as x in "3,x,7", leaves its slot at 0 because TryParse writes 0 on failure.
    /// </summary>
    public static int[] ConvertToAvatarNoArray( IDictionary _dict, string _key )
    {
        string array_string = WWWReceivedBaseModel.GetString( _dict, _key );
        string[] split_array = array_string.Split( ',' );
        int array_num = Utility.GetArrayLength( split_array );
        int[] convert_array = new int[array_num];
        for( int i = 0; i < array_num; i++ )
        {
            int.TryParse( split_array[i], out convert_array[i] );
        }
        return convert_array;
    }

    /// <summary>
    /// 開始ステージ情報のConvert.
    /// </summary>
    public static APIStructures.StageInfo ConvertToEventStageInfo( IDictionary _dict )
    {
        // Event stages go through the DAILY category, which makes the shared converter read
        // event_stage_masters_id as the id and read a real close_datetime.
        return ConvertToStageInfo( _dict, StageConfig.eCategory.DAILY );
    }

    /// <summary>
    /// 開始ステージ情報のConvert.
    /// </summary>
    public static APIStructures.StageInfo ConvertToStageInfo( IDictionary _dict )
    {
        // Normal stages go through the NORMAL category, which reads stage_masters_id and gives the
        // stage DateTime.MaxValue as its close time.
        return ConvertToStageInfo( _dict, StageConfig.eCategory.NORMAL );
    }

    /// <summary>
    /// 開始ステージ情報のConvert.
    /// </summary>
    public static APIStructures.StageInfo ConvertToStageInfo( IDictionary _dict, StageConfig.eCategory _ctgr )
    {
        APIStructures.StageInfo info = default;

        // Every field comes from the nested stage_info object; when it is missing or not a
        // dictionary, a default-constructed StageInfo is returned instead.
        IDictionary stage_info = WWWReceivedBaseModel.GetDictionary( _dict, "stage_info" );
        if( stage_info != null )
        {
            // Only DAILY switches the id key; every other category, not just NORMAL, reads
            // stage_masters_id.
            string world_id_name = ( _ctgr == StageConfig.eCategory.DAILY ) ? "event_stage_masters_id" : "stage_masters_id";
            int world_id = WWWReceivedBaseModel.GetInteger( stage_info, world_id_name );
            string path = WWWReceivedBaseModel.GetString( stage_info, "path" );
            // The layout folder is appended to the server path, so "base/" becomes
            // "base/stage_layout/" and a missing path yields just "stage_layout/"; no separator is
            // added, so the server path must end with one.
            path += "stage_layout/";
            string file_name = WWWReceivedBaseModel.GetString( stage_info, "filename" );
            int version = WWWReceivedBaseModel.GetInteger( stage_info, "version" );
            int pazzle_layput_no = WWWReceivedBaseModel.GetInteger( stage_info, "layout_no" );
            int required_heart = WWWReceivedBaseModel.GetInteger( stage_info, "spend_heart" );
            // Only DAILY reads close_datetime, and a missing or unparsable value there becomes the
            // current time through GetDateTime; all other categories get DateTime.MaxValue.
            DateTime close_date_time = ( _ctgr == StageConfig.eCategory.DAILY ) ? WWWReceivedBaseModel.GetDateTime( stage_info, "close_datetime" ) : DateTime.MaxValue;
            info = new APIStructures.StageInfo( world_id, path, file_name, version, pazzle_layput_no, required_heart, close_date_time );
        }
        else
        {
            info = new APIStructures.StageInfo();
        }

        return info;
    }

    /// <summary>
    /// ステージクリア情報のConvert.
    /// </summary>
    public static GameSaveData.StageClearStatus[] ConvertToStageClearStatusArray( IDictionary _dict )
    {
        GameSaveData.StageClearStatus[] clear_status_info = null;
        // The value under stage_information_ssv is a list of ';'-separated records of
        // comma-separated fields, in the order stage DB id, high score, the value stored as
        // _crown_cnr, clear flag, crown flag and challenge count.
        string clear_status_ssv = WWWReceivedBaseModel.GetString( _dict, "stage_information_ssv" );
        if( clear_status_ssv != null )
        {
            // One output entry is made per record at the same index; a missing key reads as an
            // empty string, which splits into one empty record and so yields a single default
            // entry rather than an empty array.
            string[] split_ssv = clear_status_ssv.Split( ';' );
            int array_length = split_ssv.Length;

            clear_status_info = new GameSaveData.StageClearStatus[array_length];

            for( int i = 0; i < array_length; i++ )
            {
                string[] split_csv = split_ssv[i].Split( ',' );
                int info_length = Utility.GetArrayLength( split_csv );
                GameSaveData.StageClearStatus info_log = null;

                // Records with fewer than six fields become a default StageClearStatus, and fields
                // past the sixth are ignored.
                if( info_length >= 6 )
                {
                    int stage_db_id = 0;
                    int.TryParse( split_csv[0], out stage_db_id );
                    // Field 0 is a DB id that is translated to a masters id through the stage
                    // config; an id the config cannot find, or one that fails to parse, is stored
                    // as 0.
                    WorldMasters masters = GameDataManager.StageConfig.SeachStageData( stage_db_id );
                    int _stage_masters_id = ( masters != null ) ? masters.MastersId : 0;

                    int _hi_score = 0;
                    int.TryParse( split_csv[1], out _hi_score );

                    int _crown_cnr = 0;
                    int.TryParse( split_csv[2], out _crown_cnr );

                    // クリア状態.
                    int temp_clear_flag = 0;
                    int.TryParse( split_csv[3], out temp_clear_flag );
                    // クラウン状態.
                    int temp_crown_flag = 0;
                    int.TryParse( split_csv[4], out temp_crown_flag );

                    byte _challenge_count = 0;
                    // byte.TryParse fails for anything outside 0 to 255 or non-numeric, leaving
                    // the challenge count at 0.
                    byte.TryParse( split_csv[5], out _challenge_count );

                    // A crown only counts together with a clear: the record "12,3400,2,1,0,5"
                    // gives CLEAR, "12,3400,2,1,1,5" gives CROWN_CLEAR, and a clear flag of 0
                    // gives UNKNOWN whatever the crown flag says.
                    GameSaveData.StageState state = ( temp_clear_flag > 0 ) ? ( ( temp_crown_flag > 0 )
                                                                                            ? GameSaveData.StageState.CROWN_CLEAR : GameSaveData.StageState.CLEAR )
                                                    : GameSaveData.StageState.UNKNOWN;
                    info_log = new GameSaveData.StageClearStatus( _stage_masters_id, _hi_score, _crown_cnr, state, _challenge_count );
                }
                else
                {
                    info_log = new GameSaveData.StageClearStatus();
                }

                clear_status_info[i] = info_log;
            }
        }
        return clear_status_info;
    }

    /// <summary>
    /// UserStonesのConvert.
    /// </summary>
    public static APIStructures.UserStones ConvertToUserStones( IDictionary _dict )
    {
        // The plural and singular response keys share one parser and differ only in the name of
        // the nested object.
        return __ConvertToUserStones( _dict, "user_stones" );
    }

    /// <summary>
    /// UserStoneのConvert.
    /// </summary>
    public static APIStructures.UserStones ConvertToUserStone( IDictionary _dict )
    {
        return __ConvertToUserStones( _dict, "user_stone" );
    }

    /// <summary>
    /// Reads possess_number and possess_number_free from the nested object under _name; a field
    /// missing inside that object reads as 0.
    /// </summary>
    private static APIStructures.UserStones __ConvertToUserStones( IDictionary _dict, string _name )
    {
        APIStructures.UserStones stones_info = new APIStructures.UserStones();
        IDictionary stones = WWWReceivedBaseModel.GetDictionary( _dict, _name );
        stones_info.PossessNumber = WWWReceivedBaseModel.GetInteger( stones, "possess_number" );
        stones_info.PossessNumberFree = WWWReceivedBaseModel.GetInteger( stones, "possess_number_free" );

        return stones_info;
    }

    /// <summary>
    /// GameSaveData.ItemDataのConvert.
    /// </summary>
    public static Optional<GameSaveData.ItemData> ConvertToPuzzleItemData( IDictionary _body )
    {
        Optional<GameSaveData.ItemData> optional = new Optional<GameSaveData.ItemData>();
        // The Optional is marked invalid first, so a null body returns it invalid, and Valid is
        // only reached after the value is built; the converters below follow the same pattern.
        optional.Invalide();
        if( _body == null )
        {
            return optional;
        }
        // Missing keys read as 0, so any non-null body yields a valid item, possibly with id 0 and
        // count 0.
        int ItemID = WWWReceivedBaseModel.GetInteger( _body, "puzzle_item_masters_id" );
        int Num = WWWReceivedBaseModel.GetInteger( _body, "puzzle_item_count" );
        GameSaveData.ItemData itemdata = new GameSaveData.ItemData();
        itemdata.ItemID = ItemID;
        itemdata.Num = Num;

        optional.Value = itemdata;
        optional.Valid();
        return optional;
    }

    /// <summary>
    /// GameSaveData.ItemData配列のConvert.
    /// </summary>
    public static GameSaveData.ItemData[] ConvertToItemDataArray( IList _item_list )
    {
        // Each list element goes through ConvertToPuzzleItemData; elements that are not
        // dictionaries leave a default slot in the result.
        return ConvertToArrayOptional<GameSaveData.ItemData>( _item_list, ConvertToPuzzleItemData );
    }

    /// <summary>
    /// PlayerInfoのConvert.
    /// </summary>
    private static Optional<APIStructures.PlayerInfo> ConvertToPlayerInfo( IDictionary _body )
    {
        Optional<APIStructures.PlayerInfo> optional = new Optional<APIStructures.PlayerInfo>();
        optional.Invalide();
        if( _body == null )
        {
            return optional;
        }
        // A missing name reads as an empty string and missing numbers as 0, so a non-null body
        // always produces a valid PlayerInfo.
        string SetName = WWWReceivedBaseModel.GetString( _body, "name" );
        int AvatarNo = WWWReceivedBaseModel.GetInteger( _body, "avatar_no" );
        int Value = WWWReceivedBaseModel.GetInteger( _body, "value" );
        APIStructures.PlayerInfo info = new APIStructures.PlayerInfo( SetName, AvatarNo, Value );

        optional.Value = info;
        optional.Valid();
        return optional;
    }

    /// <summary>
    /// PlayerInfo配列のConvert.
    /// </summary>
    public static APIStructures.PlayerInfo[] ConvertToPlayerInfoList( IList _player_list )
    {
        return ConvertToArrayOptional<APIStructures.PlayerInfo>( _player_list, ConvertToPlayerInfo );
    }

    /// <summary>
    /// FriendInfoのConvert.
    /// </summary>
    private static Optional<APIStructures.FriendInfo> ConvertToFriendInfo( IDictionary _body )
    {
        Optional<APIStructures.FriendInfo> optional = new Optional<APIStructures.FriendInfo>();
        optional.Invalide();
        if( _body == null )
        {
            return optional;
        }
        // The friend is identified by the account_id string and the world_masters_id number, both
        // read from the entry itself.
        string friend_account_id = WWWReceivedBaseModel.GetString( _body, "account_id" );
        int world_masters_id = WWWReceivedBaseModel.GetInteger( _body, "world_masters_id" );
        APIStructures.FriendInfo info = new APIStructures.FriendInfo( friend_account_id, world_masters_id );

        optional.Value = info;
        optional.Valid();
        return optional;
    }

    /// <summary>
    /// FriendInfo配列のConvert.
    /// </summary>
    public static APIStructures.FriendInfo[] ConvertToFriendInfoList( IList _friend_list )
    {
        return ConvertToArrayOptional<APIStructures.FriendInfo>( _friend_list, ConvertToFriendInfo );
    }

    /// <summary>
    /// PresentFriendInfoのConvert.
    /// </summary>
    private static Optional<APIStructures.PresentFriendInfo> ConvertToPresentFriendInfo( IDictionary _body )
    {
        Optional<APIStructures.PresentFriendInfo> optional = new Optional<APIStructures.PresentFriendInfo>();
        optional.Invalide();
        if( _body == null )
        {
            return optional;
        }
        string friend_account_id = WWWReceivedBaseModel.GetString( _body, "account_id" );
        int user_masters_id = WWWReceivedBaseModel.GetInteger( _body, "user_masters_id" );
        string player_name = WWWReceivedBaseModel.GetString( _body, "player_name" );
        // Any send_flag above 0 counts as true; a missing, null or non-numeric value reads as 0
        // and so as false.
        bool send_flag = ( WWWReceivedBaseModel.GetInteger( _body, "send_flag" ) > 0 ) ? true : false;

        APIStructures.PresentFriendInfo info = new APIStructures.PresentFriendInfo( friend_account_id, user_masters_id, player_name, send_flag );

        optional.Value = info;
        optional.Valid();
        return optional;
    }

    /// <summary>
    /// PresentFriendInfo配列のConvert.
    /// </summary>
    public static APIStructures.PresentFriendInfo[] ConvertToPresentFriendInfoList( IList _friend_list )
    {
        return ConvertToArrayOptional<APIStructures.PresentFriendInfo>( _friend_list, ConvertToPresentFriendInfo );
    }

    /// <summary>
    /// RewardDataのConvert.
    /// </summary>
    public static Optional<RewardData> ConvertToRewardData( IDictionary _body )
    {
        Optional<RewardData> optional = new Optional<RewardData>();
        optional.Invalide();
        if( _body == null )
        {
            return optional;
        }
        // The type is read as a plain integer and cast to eRewardType without a range check, so an
        // unknown type number still produces a RewardData carrying that value.
        int type = WWWReceivedBaseModel.GetInteger( _body, "type" );
        int item_id = WWWReceivedBaseModel.GetInteger( _body, "puzzle_item_masters_id" );
        int count = WWWReceivedBaseModel.GetInteger( _body, "value" );
        int avater_no = WWWReceivedBaseModel.GetInteger( _body, "avatar_no" );

        RewardData reward = new RewardData( (eRewardType)type, item_id, count, avater_no );

        optional.Value = reward;
        optional.Valid();
        return optional;
    }

    /// <summary>
    /// RewardData配列のConvert.
    /// </summary>
    public static RewardData[] ConvertToRewardDaraArray( IList _reward_list )
    {
        return ConvertToArrayOptional<RewardData>( _reward_list, ConvertToRewardData );
    }

    /// <summary>
    /// CrownRankerInfoのConvert.
    /// </summary>
    public static Optional<APIStructures.CrownRankerInfo> ConvertToCrownRankerInfo( IDictionary _body )
    {
        Optional<APIStructures.CrownRankerInfo> optional = new Optional<APIStructures.CrownRankerInfo>();
        optional.Invalide();
        if( _body == null )
        {
            return optional;
        }
        // order_no is copied as sent; the array order comes from the list order, not from this
        // number.
        int order_no = WWWReceivedBaseModel.GetInteger( _body, "order_no" );
        string player_name = WWWReceivedBaseModel.GetString( _body, "player_name" );
        int avatar_no = WWWReceivedBaseModel.GetInteger( _body, "avatar_no" );
        int crown_count = WWWReceivedBaseModel.GetInteger( _body, "crown_count" );
        // A missing or unparsable update_datetime becomes the current time through GetDateTime.
        DateTime update_datetime = WWWReceivedBaseModel.GetDateTime( _body, "update_datetime" );
        int world_masters_id = WWWReceivedBaseModel.GetInteger( _body, "world_masters_id" );
        string account_id = WWWReceivedBaseModel.GetString( _body, "account_id" );

        APIStructures.CrownRankerInfo info = new APIStructures.CrownRankerInfo( order_no, player_name,
                                                                                                avatar_no, crown_count, update_datetime,
                                                                                                world_masters_id, account_id );

        optional.Value = info;
        optional.Valid();
        return optional;
    }

    /// <summary>
    /// CrownRankerInfo配列のConvert.
    /// </summary>
    public static APIStructures.CrownRankerInfo[] ConvertToCrownRankerInfoArray( IList _ranking_list )
    {
        return ConvertToArrayOptional<APIStructures.CrownRankerInfo>( _ranking_list, ConvertToCrownRankerInfo );
    }

    /// <summary>
    /// EventRankerInfoのConvert.
    /// </summary>
    public static Optional<APIStructures.EventRankerInfo> ConvertToEventRankerInfo( IDictionary _body )
    {
        Optional<APIStructures.EventRankerInfo> optional = new Optional<APIStructures.EventRankerInfo>();
        optional.Invalide();
        if( _body == null )
        {
            return optional;
        }
        // The event ranking entry adds moves, rotation, move and gimmick counts to the fields the
        // crown ranking uses, each defaulting to 0 when absent.
        int order_no = WWWReceivedBaseModel.GetInteger( _body, "order_no" );
        string player_name = WWWReceivedBaseModel.GetString( _body, "player_name" );
        int avatar_no = WWWReceivedBaseModel.GetInteger( _body, "avatar_no" );
        int moves = WWWReceivedBaseModel.GetInteger( _body, "moves" );
        int rotation_count = WWWReceivedBaseModel.GetInteger( _body, "rotation_count" );
        int move_count = WWWReceivedBaseModel.GetInteger( _body, "move_count" );
        int gimmick_count = WWWReceivedBaseModel.GetInteger( _body, "gimmick_count" );
        DateTime update_datetime = WWWReceivedBaseModel.GetDateTime( _body, "update_datetime" );
        string account_id = WWWReceivedBaseModel.GetString( _body, "account_id" );
        APIStructures.EventRankerInfo info = new APIStructures.EventRankerInfo( order_no, player_name, avatar_no,
                                                                                                    moves, rotation_count, move_count, gimmick_count, update_datetime, account_id );
        optional.Value = info;
        optional.Valid();
        return optional;
    }

    /// <summary>
    /// EventRankerInfo配列のConvert.
    /// </summary>
    public static APIStructures.EventRankerInfo[] ConvertToEventRankerInfoArray( IList _ranking_list )
    {
        return ConvertToArrayOptional<APIStructures.EventRankerInfo>( _ranking_list, ConvertToEventRankerInfo );
    }

    /// <summary>
    /// イベントランキング配列のConvert.
    /// </summary>
    public static Optional<APIStructures.SimpleEventRankerInfo> ConvertToSimpleEventRankerInfo( IDictionary _body )
    {
        Optional<APIStructures.SimpleEventRankerInfo> optional = new Optional<APIStructures.SimpleEventRankerInfo>();
        optional.Invalide();
        if( _body == null )
        {
            return optional;
        }
        // Reads only the first columns of an event ranking entry plus account_id, for lists that
        // need no per-move breakdown.
        int order_no = WWWReceivedBaseModel.GetInteger( _body, "order_no" );
        string player_name = WWWReceivedBaseModel.GetString( _body, "player_name" );
        int avatar_no = WWWReceivedBaseModel.GetInteger( _body, "avatar_no" );
        int moves = WWWReceivedBaseModel.GetInteger( _body, "moves" );
        string account_id = WWWReceivedBaseModel.GetString( _body, "account_id" );
        APIStructures.SimpleEventRankerInfo info = new APIStructures.SimpleEventRankerInfo( order_no, player_name, avatar_no, moves, account_id );

        optional.Value = info;
        optional.Valid();
        return optional;
    }

    /// <summary>
    /// イベントランキング配列のConvert.
    /// </summary>
    public static APIStructures.SimpleEventRankerInfo[] ConvertToSimpleEventRankerInfoArray( IList _ranking_list )
    {
        return ConvertToArrayOptional<APIStructures.SimpleEventRankerInfo>( _ranking_list, ConvertToSimpleEventRankerInfo );
    }

    /// <summary>
    /// イベントランキングログ情報のConvert.
    /// </summary>
    public static Optional<APIStructures.EventRankingLog> ConvertToEventRaningLog( IDictionary _body )
    {
        Optional<APIStructures.EventRankingLog> optional = new Optional<APIStructures.EventRankingLog>();
        optional.Invalide();
        if( _body == null )
        {
            return optional;
        }
        // log_type is cast from its integer without a range check, and read_flag is true only for
        // values above 0.
        APIStructures.eRankingLogType log_type = (APIStructures.eRankingLogType)WWWReceivedBaseModel.GetInteger( _body , "log_type" );
        bool read_flag = ( WWWReceivedBaseModel.GetInteger( _body , "read_flag" ) > 0 ) ? true : false;
        int event_db_id = WWWReceivedBaseModel.GetInteger( _body, "event_masters_id" );
        int order_no = WWWReceivedBaseModel.GetInteger( _body , "order_no" );
        
        APIStructures.EventRankingLog info = new APIStructures.EventRankingLog( log_type, read_flag, event_db_id, order_no );
        optional.Value = info;
        optional.Valid();

        return optional;
    }

    /// <summary>
    /// イベントランキングログ情報のConvert.
    /// </summary>
    public static APIStructures.EventRankingLog[] ConvertToSEventRaningLogArray( IDictionary _dict )
    {
        // A missing or non-list event_ranking_log_list makes the result null rather than an empty
        // array.
        IList event_ranking_log_list = WWWReceivedBaseModel.GetList( _dict, "event_ranking_log_list" );

        return ConvertToArrayOptional<APIStructures.EventRankingLog>( event_ranking_log_list, ConvertToEventRaningLog );
    }

    /// <summary>
    /// MailHeader情報のConvert.
    /// </summary>
    private static Optional<APIStructures.MailHeader> ConvertToMailHeader( IDictionary _dict )
    {
        Optional<APIStructures.MailHeader> optional = new Optional<APIStructures.MailHeader>();
        optional.Invalide();
        if( _dict == null )
        {
            return optional;
        }

        // mailID, title and limit come straight from the entry; view_flag above 0 means true, and
        // both datetimes fall back to the current time when missing or unparsable.
        int mailID = WWWReceivedBaseModel.GetInteger( _dict, "id" );
        string title = WWWReceivedBaseModel.GetString( _dict, "title" );
        DateTime limit_datetime = WWWReceivedBaseModel.GetDateTime( _dict, "limit_datetime" );
        bool view_flag = ( WWWReceivedBaseModel.GetInteger( _dict, "view_flag" ) > 0 ) ? true : false;
        int reward_id = WWWReceivedBaseModel.GetInteger( _dict, "reward_masters_id" );
        DateTime send_date_time = WWWReceivedBaseModel.GetDateTime( _dict, "send_date_time" );

        APIStructures.MailHeader info = new APIStructures.MailHeader( mailID, title, limit_datetime, view_flag, reward_id, send_date_time );

        optional.Value = info;
        optional.Valid();

        return optional;
    }

    /// <summary>
    /// MailHeader配列のConvert.
    /// </summary>
    public static APIStructures.MailHeader[] ConvertToMailHeaderArray( IDictionary _dict )
    {
        // A missing user_mail_list yields null instead of an empty array.
        IList user_mail_list = WWWReceivedBaseModel.GetList( _dict, "user_mail_list" );

        return ConvertToArrayOptional<APIStructures.MailHeader>( user_mail_list, ConvertToMailHeader );
    }

    /// <summary>
    /// MailDetail情報のConvert.
    /// </summary>
    private static Optional<APIStructures.MailDetail> ConvertToMailDetails( IDictionary _dict )
    {
        Optional<APIStructures.MailDetail> optional = new Optional<APIStructures.MailDetail>();
        optional.Invalide();
        if( _dict == null )
        {
            return optional;
        }

        int mailID = WWWReceivedBaseModel.GetInteger( _dict, "id" );
        string title = WWWReceivedBaseModel.GetString( _dict, "title" );
        string message = WWWReceivedBaseModel.GetString( _dict, "message" );

        APIStructures.MailDetail info = new APIStructures.MailDetail( mailID, title, message );

        optional.Value = info;
        optional.Valid();

        return optional;
    }

    /// <summary>
    /// MailDetail配列のConvert.
    /// </summary>
    public static APIStructures.MailDetail[] ConvertToMailDetailsArray( IDictionary _dict )
    {
        // Reads the same user_mail_list key as ConvertToMailHeaderArray but keeps only id, title
        // and message from each entry.
        IList user_mail_list = WWWReceivedBaseModel.GetList( _dict, "user_mail_list" );

        return ConvertToArrayOptional<APIStructures.MailDetail>( user_mail_list, ConvertToMailDetails );
    }

    /// <summary>
    /// NoticeInfo配列のConvert.
    /// </summary>
    public static APIStructures.NoticeInfo[] ConvertToNoticeInfoArray( IDictionary _dict )
    {
        // A missing information_masters list yields null instead of an empty array.
        IList information_masters = WWWReceivedBaseModel.GetList( _dict, "information_masters" );

        return ConvertToArrayOptional<APIStructures.NoticeInfo>( information_masters, ConvertNoticeInfo );
    }

    /// <summary>
    /// NoticeInfo情報のConvert.
    /// </summary>
    private static Optional<APIStructures.NoticeInfo> ConvertNoticeInfo( IDictionary _dict )
    {
        Optional<APIStructures.NoticeInfo> optional = new Optional<APIStructures.NoticeInfo>();
        optional.Invalide();
        if( _dict == null )
        {
            return optional;
        }

        int id = WWWReceivedBaseModel.GetInteger( _dict, "id" );
        // The notice type is cast from its integer without a range check.
        APIStructures.eNoticeType type = (APIStructures.eNoticeType)WWWReceivedBaseModel.GetInteger( _dict, "type" );
        string title = WWWReceivedBaseModel.GetString( _dict, "title" );
        string description = WWWReceivedBaseModel.GetString( _dict, "description" );
        string image_file_name = WWWReceivedBaseModel.GetString( _dict, "image_file_name" );

        // The publish time is a nested object holding date, timezone_type and timezone, and all
        // three are passed to PublishDateTime unchanged.
        IDictionary publish_datetime = WWWReceivedBaseModel.GetDictionary( _dict, "publish_datetime" );

        DateTime date = WWWReceivedBaseModel.GetDateTime( publish_datetime, "date" );
        int timezone_type = WWWReceivedBaseModel.GetInteger( publish_datetime, "timezone_type" );
        string timezone = WWWReceivedBaseModel.GetString( publish_datetime, "timezone" );

        APIStructures.PublishDateTime publish_date_time = new APIStructures.PublishDateTime( date, timezone_type, timezone );

        APIStructures.NoticeInfo info = new APIStructures.NoticeInfo( id, type, title, description, image_file_name, publish_date_time );

        optional.Value = info;
        optional.Valid();

        return optional;
    }

    /// <summary>
    /// IList型の配列をOptional付きの配列に.
    /// </summary>
    private static T[] ConvertToArrayOptional<T>( IList _list, Func<IDictionary, Optional<T>> _convert_func )
    {
        // The result stays null when either the list or the converter is null, while an empty list
        // gives a zero-length array, so callers must handle both.
        T[] convert_array = null;
        if( _list != null && _convert_func != null )
        {
            int list_num = _list.Count;
            // The output keeps the list's length and order, so slot i always corresponds to list
            // element i.
            convert_array = new T[list_num];
            for( int i = 0; i < list_num; i++ )
            {
                // An element that is not a dictionary becomes null here; every converter in this
                // class returns an invalid Optional for null, so that slot keeps default(T).
                IDictionary dict = _list[i] as IDictionary;

                Optional<T> optional = _convert_func( dict );
                if( optional.IsValid )
                {
                    convert_array[i] = optional.Value;
                }
            }
        }
        return convert_array;
    }

    #endregion // ConvertTo系

    #region // ワープ処理

    /// <summary>
    /// タイトルに戻る
    /// </summary>
    public static void BackToTitleScene()
    {
        // Asks SceneManager for the Title scene with null as the second argument; all further
        // handling is left to SceneManager.
        SceneManager scene_manager = AbstractManager<SceneManager>.GetInstance();
        scene_manager.ChangeScene( SceneManager.eSceneType.Title, null );
    }

    #endregion // ワープ処理
}
