/*
 * Loads, holds, saves and releases the game's data as static state shared across the program.
 * Start first builds every holder in CreateGameData and then fills the holders in LoadGameData;
 * the static load methods assign into those holders, so they need CreateGameData to have run.
 * Script-style data is read by a ScriptInterpreter that writes into the holder given as its
 * target. Master tables go through MsgPackLoader to .bin files under the sandbox GameData/Master/
 * folder, which SaveMasters writes, IsExistsAllMasters checks and DeleteMasterAll removes.
 */
using System.Linq;
using System.IO;
using UnityEngine;


public class GameDataManager : AbstractManager<GameDataManager>
{
    /// <summary>
    /// Stage layout folder under the sandbox root; PuzzleLayout loading, CheckExistsStageData and
    /// DeleteStageData all use it.
    /// </summary>
    public static string PATH_PUZZLE_LAYOUT = "GameData/Puzzle/Stage/";
    /// <summary>
    /// Used only to build PuzzleSolution paths under Application.dataPath.
    /// </summary>
    public static string PATH_PUZZLE_LAYOUT_EDITOR = "StageEditor/LayoutData/";
    public static string PATH_USER_SOLVE = "StageEditor/UserSolve/";

    // マスタデータのエクセルファイル一覧
    private static string[] MASTER_FILE_PATHS = new string[] 
    {
        CoinExchangeRateMasters.FilePath,
        InfinityHeartTimeMasters.FilePath,
        LoginBonusMasters.FilePath,
        EventLoginBonusMasters.FilePath,
        EventLoginBonusTermMasters.FilePath,
        WorldMasters.FilePath,
        NormalStageMasters.FilePath,
        EventStageMasters.FilePath,
        GateMasters.FilePath,
        RewardMasters.FilePath,
        RewardGroupMasters.FilePath,
        RankingEventRewardMasters.FilePath,
        PuzzleItemMasters.FilePath,
        SubmissionItemMasters.FilePath,
        AssetVersionMasters.FilePath,
    };


    // ------------------------------------------
    // 静的メンバ変数

    // テキストデータ
    static TextData m_system_text = null;

    // パラメータデータ
    static ParamData m_param_data = null;

    // サウンドデータ
    static SoundConfig m_sound_config = null;

    // メニュー情報データ
    static MenuConfig m_menu_config = null;

    // フラグ情報データ
    static FlagConfig m_flag_config = null;

    // チュートリアル情報データ
    static TutorialConfig m_tutorial_config = null;

    // パズル情報データ
    static PuzzleConfig m_puzzle_config = null;

    // パズル答情報データ
    static PuzzleSolutionConfig m_puzzle_solution_config = null;



    // コイン交換レートマスター
    static SimpleMasterData<CoinExchangeRateMasters> m_coin_exchange_rate_master = null;

    // ハートの回復時間マスターデータ
    static SimpleMasterData<InfinityHeartTimeMasters> m_infinity_heart_time_master = null;

    // ログインボーナスマスター
    static SimpleMasterData<LoginBonusMasters> m_login_bonus_master = null;

    // イベントログインボーナスマスター
    static SimpleMasterData<EventLoginBonusMasters> m_event_login_bonus_master = null;

    // イベントログインボーナス期間マスター
    static SimpleMasterData<EventLoginBonusTermMasters> m_event_login_bonus_term_master = null;





    // ステージ情報
    static PuzzleStageConfig m_puzzle_stage_congfig = null;

    // 障害物ステージ情報
    static BarrierStageConfig m_barrier_stage_congfig = null;

    // ステージ報酬情報
    static StageRewardConfig m_stage_reward_config = null;





    // ランキングイベント報酬マスター
    static SimpleMasterData<RankingEventRewardMasters> m_ranking_event_reward_master = null;





    // ワールドステージ情報
    static StageConfig	m_stage_config = null;

    // パズルアイテム情報マスター
    static SimpleMasterData<PuzzleItemMasters> m_puzzle_item_master = null;

    // 在庫アイテム情報
    static SubmissionItemConfig m_submission_item_config = null;

    // アセットバージョンマスター
    static AssetVersionConfig	m_asset_version_config = null;








    // ------------------------------------------
    // プロパティ

    // テキストデータ
    public static TextData SystemText
    {
        // Null until Start has called CreateGameData; the same holds for every static getter in
        // this class.
        get{return m_system_text;}
    }

    // パラメータデータ
    public static ParamData ParamData
    {
        get{return m_param_data;}
    }

    // サウンドデータ
    public static SoundConfig SoundConfig
    {
        get{return m_sound_config;}
    }

    // メニュー情報データ
    public static MenuConfig MenuConfig
    {
        get{return m_menu_config;}
    }

    // フラグ情報データ
    public static FlagConfig FlagConfig
    {
        get{return m_flag_config;}
    }

    // チュートリアル情報データ
    public static TutorialConfig TutorialConfig
    {
        get{return m_tutorial_config;}
    }

    // パズル情報データ
    public static PuzzleSolutionConfig PuzzleSolutionConfig
    {
        get{return m_puzzle_solution_config;}
    }





    // コイン交換レートマスター
    public static SimpleMasterData<CoinExchangeRateMasters> CoinExchangeRateMaster
    {
        get{return m_coin_exchange_rate_master;}
    }

    // ハートの回復時間マスターデータ
    public static SimpleMasterData<InfinityHeartTimeMasters> InfinityHeartTimeMaster
    {
        get{return m_infinity_heart_time_master;}
    }

    // ログインボーナスマスター
    public static SimpleMasterData<LoginBonusMasters> LoginBonusMaster
    {
        get{return m_login_bonus_master;}
    }

    // イベントログインボーナスマスター
    public static SimpleMasterData<EventLoginBonusMasters> EventLoginBonusMaster
    {
		get{return m_event_login_bonus_master;}
    }

    // イベントログインボーナス期間マスター
    public static SimpleMasterData<EventLoginBonusTermMasters> EventLoginBonusTermMaster
    {
        get{return m_event_login_bonus_term_master;}
    }





    // ワールドステージ情報
    public static StageConfig StageConfig
    {
        get{return m_stage_config;}
    }

    // パズルアイテム情報マスター
    public static SimpleMasterData<PuzzleItemMasters> PuzzleItemMaster
	{
		get{ return m_puzzle_item_master;}
	}

    // 在庫アイテム情報
    public static SubmissionItemConfig SubmissionItemConfig
    {
        get{return m_submission_item_config;}
    }

    // アセットバージョンマスター
    public static AssetVersionConfig AssetVersionConfig
    {
        get{return m_asset_version_config;}
    }





    // ステージ情報
    public static PuzzleStageConfig PuzzleStageConfig
    {
        get{return m_puzzle_stage_congfig;}
    }

    // 障害物ステージ情報
    public static BarrierStageConfig BarrierStageConfig
    {
        get{return m_barrier_stage_congfig;}
    }

    // ステージ報酬情報
    public static StageRewardConfig StageRewardConfig
    {
        get{return m_stage_reward_config;}
    }





    // ランキングイベント報酬マスター
    public static SimpleMasterData<RankingEventRewardMasters> RankingEventRewardMaster
    {
        get{return m_ranking_event_reward_master;}
    }

    // パズル情報データ
    public static PuzzleConfig PuzzleConfig 
    {
        get{ return m_puzzle_config;}
    }






    // ------------------------------------------
    // メソッド

    void Start()
    {
        // マスターデータを作成
        CreateGameData();

        // ロード
        LoadGameData();
    }


    // マスターデータを作成
    void CreateGameData()
    {
        // Each holder is a new empty object, so calling this again drops whatever the previous
        // holders had loaded.
        m_system_text			= new TextData();
        m_param_data			= new ParamData();
        m_sound_config			= new SoundConfig();
        m_menu_config			= new MenuConfig();
        m_flag_config			= new FlagConfig();
        m_tutorial_config		= new TutorialConfig();
        m_puzzle_config			= new PuzzleConfig();
        m_puzzle_solution_config = new PuzzleSolutionConfig();

        // These holders start with a null Table until LoadSyncGameData(MasterType) or SaveMasters
        // assigns one.
        m_coin_exchange_rate_master	= new SimpleMasterData<CoinExchangeRateMasters>();
		m_infinity_heart_time_master= new SimpleMasterData<InfinityHeartTimeMasters>();
		m_login_bonus_master			= new SimpleMasterData<LoginBonusMasters>();
		m_event_login_bonus_master		= new SimpleMasterData<EventLoginBonusMasters>();
		m_event_login_bonus_term_master	= new SimpleMasterData<EventLoginBonusTermMasters>();

        // These configs get their master arrays through Set methods instead of a Table property.
        m_stage_config				= new StageConfig();
        m_submission_item_config	= new SubmissionItemConfig();
        m_asset_version_config		= new AssetVersionConfig();

        m_puzzle_stage_congfig		= new PuzzleStageConfig();
        m_barrier_stage_congfig		= new BarrierStageConfig();
        m_stage_reward_config		= new StageRewardConfig();

        m_ranking_event_reward_master	= new SimpleMasterData<RankingEventRewardMasters>();

        m_puzzle_item_master		= new SimpleMasterData<PuzzleItemMasters>();
    }


    // ロード開始
    void LoadGameData()
    {
        // Ver.1.8.0 パスのディレクトリを取得
        var extention = new LoadExtention();
        // Only SystemText and MenuPath receive this extension, so only they resolve under a
        // language folder; the other kinds pass null and load from plain GameData/.
        extention.langauge = ApplicationManager.GetInstance().Language;
        // テキストの読み込み
        LoadSyncGameData( GameDataType.SystemText , extention );
        // パラメータの読み込み
        LoadSyncGameData( GameDataType.Parameter , null );
        // サウンドバンクデータの読み込み
        LoadSyncGameData( GameDataType.SoundBank , null );
        // サウンドバスデータの読み込み
        LoadSyncGameData( GameDataType.SoundBus , null );
        // メニューパスの読み込み
        LoadSyncGameData( GameDataType.MenuPath , extention );
        // フラグ情報の読み込み
        LoadSyncGameData( GameDataType.FlagData , null );
        // チュートリアル情報の読み込み
        LoadSyncGameData( GameDataType.TutorialData , null );




        // コイン交換レートマスター
        LoadSyncGameData( MasterType.CoinExchangeRateMasters );

        // ハートの回復時間マスターデータ
        LoadSyncGameData( MasterType.InfinityHeartTimeMasters );

        // ログインボーナスマスター
        LoadSyncGameData( MasterType.LoginBonusMasters );

        // イベントログインボーナスマスター
        LoadSyncGameData( MasterType.EventLoginBonusMasters );

        // イベントログインボーナス期間マスター
        LoadSyncGameData( MasterType.EventLoginBonusTermMasters );




        // ワールドステージマスター
        LoadSyncGameData( MasterType.WorldMasters );

        // ノーマルステージマスター
        LoadSyncGameData( MasterType.NomalStageMasters );

        // イベントステージマスター
        LoadSyncGameData( MasterType.EventStageMasters );

        // 障害物ステージ情報
        LoadSyncGameData( MasterType.GateMasters );

        // 報酬マスター
        LoadSyncGameData( MasterType.RewardMasters );

        // 獲得アイテムグループマスター
        LoadSyncGameData( MasterType.RewardGroupMasters );




        // ランキングイベント報酬マスター
        LoadSyncGameData( MasterType.RankingEventRewardMasters );

        // パズルアイテムマスター
        LoadSyncGameData( MasterType.PuzzleItemMasters );

        // 在庫アイテムマスター
        LoadSyncGameData( MasterType.SubmissionItemMasters );

        // アセットバージョンマスター
        LoadSyncGameData( MasterType.AssetVersionMasters );




        // パズルオブジェクト情報
        LoadSyncGameData( GameDataType.PuzzleObject , null );

        // パズルオブジェクトエフェクト情報
        LoadSyncGameData( GameDataType.PuzzleEffect , null );
    }
    /// <summary>
    /// Optional load parameters: world and stage choose the file for PuzzleLayout and
    /// PuzzleSolution, and langauge selects the folder prefix in GetDirectory.
    /// </summary>
    public class LoadExtention
    {
        public int type   = 0;
        public int world  = 0;
        public int stage  = 0;
        /// <summary>
        /// JAPANESE is the language when a caller does not set one.
        /// </summary>
        public eLanguage langauge = eLanguage.JAPANESE;

        public LoadExtention() { }
    }

    //----------------------------------------------------
    // 種類別同期読み込み

    // 同期読み込み
    public enum GameDataType
    {
        SystemText = 0,					// システムテキスト
        Parameter,						// 調整用バラメータ
        SoundBank,						// サウンドデータ
        SoundBus,						// サウンドバス
        MenuPath,						// メニューパス
        FlagData,						// フラグデータ
        TutorialData,					// チュートリアルデータ

        PuzzleObject,					// パズルオブジェクトデータ
        PuzzleEffect,					// パズルエフェクトデータ

        /// <summary>
        /// LoadGameData does not load PuzzleLayout or PuzzleSolution; callers load them on demand
        /// and must pass an extension that carries world and stage.
        /// </summary>
        PuzzleLayout,					// パズルレイアウト
        PuzzleSolution,					// パズルの解答
    }

    /// <summary>
    /// Chooses a path, a tag table and a target holder for the given kind, then hands all three to
    /// __LoadSyncGameData. Most kinds append a fixed name to GetDirectory's result; for example,
    /// SystemText with a language text of en gives en/GameData/Common/sys_text. PuzzleLayout and
    /// PuzzleSolution replace the path entirely and read outside Resources. An unlisted value falls
    /// to default and still runs the interpreter, with null tags and a null target.
    /// </summary>
    public static void LoadSyncGameData( GameDataType _type , LoadExtention _ext)
    {
        // パス取得
        string path = GetDirectory(_ext);

        // Ver.1.5.0
        // パズルデータの読み込みは Resources ディレクトリではなくなった
        bool is_load_resources = true;
        // タグ
        TagFunc[] tag_func = null;
        // Target object that the interpreter writes into. Several kinds share one target: both
        // sound files fill SoundConfig, and object, effect and layout files all fill PuzzleConfig.
        object generic = null;

        switch (_type) {
        default:
            break;

        case GameDataType.SystemText:
            // テキストデータのパスを作成
            path += "Common/sys_text";

            // タグの設定
            tag_func = TextData.TAG_FUNC;
            // SystemText is the static getter, so the interpreter writes into the object that
            // CreateGameData made; before CreateGameData, this target is null.
            generic = SystemText;
            break;

        case GameDataType.Parameter:
            // パラメータデータのパスを作成
            path += "Common/param_data";

            // タグの設定
            tag_func = ParamData.TAG_FUNC;
            generic = ParamData;
            break;

        case GameDataType.SoundBank:
            // サウンドデータのパスを作成
            path += "Sound/snd_bnk";

            // タグの設定
            tag_func = SoundConfig.TAG_FUNC;
            generic = SoundConfig;
            break;

        case GameDataType.SoundBus:
            // サウンドデータのパスを作成
            path += "Sound/snd_bus";

            // タグの設定
            tag_func = SoundConfig.TAG_FUNC;
            // Same tag table and target as SoundBank; only the file differs, so both files feed
            // one SoundConfig.
            generic = SoundConfig;
            break;

        case GameDataType.MenuPath:
            // メニューデータのパスを作成
            path += "Menu/menu_path";

            // タグの設定
            tag_func = MenuConfig.TAG_FUNC;
            generic = MenuConfig;
            break;

        case GameDataType.FlagData:
            // フラグデータのパスを作成
            path += "Common/flag_data";

            // タグの設定
            tag_func = FlagConfig.TAG_FUNC;
            generic = FlagConfig;
            break;

        case GameDataType.TutorialData:
            // チュートリアルデータのパスを作成
            path += "Tutorial/tut_data";

            // タグの設定
            tag_func = TutorialConfig.TAG_FUNC;
            generic = TutorialConfig;
            break;

        case GameDataType.PuzzleObject:
            // パズルオブジェクトデータのパスを作成
            path += "Puzzle/puzzle_object";

            // タグの設定
            tag_func = PuzzleConfig.TAG_FUNC;
            generic = PuzzleConfig;
            break;

        case GameDataType.PuzzleEffect:
            // パズルエフェクトデータのパスを作成
            path += "Puzzle/puzzle_effect";

            // タグの設定
            tag_func = PuzzleConfig.TAG_FUNC;
            // Shares PuzzleConfig and its tag table with PuzzleObject; LoadGameData reads object
            // data before effect data.
            generic = PuzzleConfig;
            break;

        // Reads from the sandbox, not from GetDirectory's path. _ext must not be null here because
        // world and stage are read from it.
        case GameDataType.PuzzleLayout:
            // 1.9.0で使われるバイナリデータのパスを取得
            path = FileManager.GetSandboxRootPath();
            string sub = PATH_PUZZLE_LAYOUT + PuzzleConfig.CreateStageFileName(_ext.world, _ext.stage, false);
            string end = ".bytes";
            // With a root R and a stage file name N, the path is R + GameData/Puzzle/Stage/ + N +
            // .bytes; no separator is added after R.
            path = string.Format("{0}{1}{2}", path, sub, end);
            // パズルデータの読み込みはサンドボックスから取得するので falseにしておく
            is_load_resources = false;
            // タグの設定
            tag_func = PuzzleConfig.TAG_FUNC;
            generic = PuzzleConfig;

            // World and stage are stored on PuzzleConfig before the interpreter runs, so both are
            // already set while the layout is read.
            PuzzleConfig.World = _ext.world;
            PuzzleConfig.Stage = _ext.stage;
            break;

        // Also needs a non-null _ext for world and stage.
        case GameDataType.PuzzleSolution:
            // パズル答データのパスを作成
            is_load_resources = false;
            // The format puts a slash after dataPath, giving dataPath/StageEditor/LayoutData/ +
            // file name + .bytes.
            path = string.Format("{0}/{1}{2}.bytes" , Application.dataPath , PATH_PUZZLE_LAYOUT_EDITOR , PuzzleSolutionConfig.CreateFileName( _ext.world , _ext.stage , false ) );
            // タグの設定
            tag_func = PuzzleSolutionConfig.TAG_FUNC;
            generic = PuzzleSolutionConfig;
            break;
        }

        // is_load_resources is true for every kind except PuzzleLayout and PuzzleSolution.
        __LoadSyncGameData( path , is_load_resources , tag_func , generic );






    }

    /// <summary>
    /// Ver.1.8.0 パスの生成
    /// </summary>
    /// <param name="_ext"></param>
    /// <returns></returns>
    static string GetDirectory(LoadExtention _ext)
    {
        // Returns GameData/ for a null _ext or an empty language text; otherwise the language text
        // is put in front, so a text of en gives en/GameData/.
        string directory = "GameData/";

        // 拡張データが指定されていない場合はデフォルトのパスを返す
        if (_ext == null)
        {
            return directory;
        }

        // 言語情報を取得
        string lang = ApplicationManager.GetLanguageText(_ext.langauge);
        // 空文字であればGameDataで返す
        if (!string.IsNullOrEmpty(lang))
        {
            directory = lang + "/GameData/";
        }
        return directory;
    }







	/// <summary>
	/// Each member has one case in LoadSyncGameData and one in UnloadMaster, and one file in
	/// MASTER_FILE_PATHS.
	/// </summary>
	public enum MasterType
	{
        CoinExchangeRateMasters =0,				// コイン交換レートマスター
        InfinityHeartTimeMasters,				// ハートの回復時間マスターデータ
        LoginBonusMasters,						// ログインボーナスマスター
        EventLoginBonusMasters,					// イベントログインボーナスマスター
        EventLoginBonusTermMasters,				// イベントログインボーナス期間マスター

        WorldMasters,							// ワールドステージマスター
        NomalStageMasters,						// ノーマルステージマスター
        EventStageMasters,						// イベントステージマスター
        GateMasters,							// 障害物ステージ情報
        RewardMasters,							// 報酬マスター
        RewardGroupMasters,						// 獲得アイテムグループマスター

        RankingEventRewardMasters,				// ランキングイベント報酬マスター

        PuzzleItemMasters,						// パズルアイテムマスター

        SubmissionItemMasters,					// 在庫アイテムマスター
        AssetVersionMasters,					// アセットバージョンマスター
	}

	/// <summary>
	/// Loads one master table from its sandbox .bin file into the matching holder; Table holders
	/// get the new array assigned directly. The holder fields must already exist, so this throws a
	/// NullReferenceException if CreateGameData has not run. NomalStageMasters and
	/// EventStageMasters each use their own setter on the same puzzle stage config, and
	/// RewardMasters and RewardGroupMasters do the same on the reward config. A value with no case
	/// does nothing.
	/// </summary>
	public static void LoadSyncGameData( MasterType _type)
	{
        switch( _type)
        {
        case MasterType.CoinExchangeRateMasters:
            m_coin_exchange_rate_master.Table= __LoadSyncMaster<CoinExchangeRateMasters>(CoinExchangeRateMasters.FilePath);
            break;

        case MasterType.InfinityHeartTimeMasters:
            m_infinity_heart_time_master.Table= __LoadSyncMaster<InfinityHeartTimeMasters>(InfinityHeartTimeMasters.FilePath);
            break;

        case MasterType.LoginBonusMasters:
            m_login_bonus_master.Table= __LoadSyncMaster<LoginBonusMasters>(LoginBonusMasters.FilePath);
            break;

        case MasterType.EventLoginBonusMasters:
            m_event_login_bonus_master.Table= __LoadSyncMaster<EventLoginBonusMasters>(EventLoginBonusMasters.FilePath);
            break;

        case MasterType.EventLoginBonusTermMasters:
            m_event_login_bonus_term_master.Table= __LoadSyncMaster<EventLoginBonusTermMasters>(EventLoginBonusTermMasters.FilePath);
            break;

        case MasterType.WorldMasters:
            // World masters go into the world stage config through its setter, not into a
            // SimpleMasterData table.
            m_stage_config.SetWorldMasters( __LoadSyncMaster<WorldMasters>(WorldMasters.FilePath) );
            break;

        case MasterType.NomalStageMasters:
            m_puzzle_stage_congfig.SetNormalStageMasters( __LoadSyncMaster<NormalStageMasters>(NormalStageMasters.FilePath) );
            break;

        case MasterType.EventStageMasters:
            m_puzzle_stage_congfig.SetEventStageMasters( __LoadSyncMaster<EventStageMasters>(EventStageMasters.FilePath) );
            break;

        case MasterType.GateMasters:
            m_barrier_stage_congfig.SetGateMasters( __LoadSyncMaster<GateMasters>(GateMasters.FilePath) );
            break;

        case MasterType.RewardMasters:
            m_stage_reward_config.SetRewardMasters( __LoadSyncMaster<RewardMasters>(RewardMasters.FilePath) );
            break;

        case MasterType.RewardGroupMasters:
            m_stage_reward_config.SetRewardGroupMasters( __LoadSyncMaster<RewardGroupMasters>(RewardGroupMasters.FilePath) );
            break;

        case MasterType.RankingEventRewardMasters:
            m_ranking_event_reward_master.Table= __LoadSyncMaster<RankingEventRewardMasters>(RankingEventRewardMasters.FilePath);
            break;

        case MasterType.PuzzleItemMasters:
            m_puzzle_item_master.Table= __LoadSyncMaster<PuzzleItemMasters>(PuzzleItemMasters.FilePath) ;
            break;

        case MasterType.SubmissionItemMasters:
            m_submission_item_config.SetSubmissionMasters( __LoadSyncMaster<SubmissionItemMasters>(SubmissionItemMasters.FilePath) );
            break;

        case MasterType.AssetVersionMasters:
			m_asset_version_config.SetAssetVersionMasters( __LoadSyncMaster<AssetVersionMasters>(AssetVersionMasters.FilePath) );
            break;
        }
	}

	/// <summary>
	/// A new interpreter is made on every call, so tag tables from one load never carry into the
	/// next. The target object is shared static state, though, so two loads aimed at the same
	/// holder, such as SoundBank and SoundBus, both write into it.
	/// </summary>
	static void __LoadSyncGameData( string _path ,bool is_load_resources , TagFunc[] _tag_func , object _generic )
    {
        // スクリプトインタープリター
        ScriptInterpreter interpreter = new ScriptInterpreter();

        // 数値パラメータデータの読み込み
        interpreter.Load(_path , is_load_resources);


        // タグ関数の設定
        interpreter.SetTagFunc( _tag_func );

        // ジェネリックの設定 … interpreter.Set ***関数を使わずに、内部のメンバを 参照で持つようにしてある
        interpreter.SetGeneric( _generic );


        // スクリプトインタープリター実行
        interpreter.Run();

    }

    /// <summary>
    /// Reads an array of T from the sandbox file that CreateMasterPath builds for _path.
    /// __SaveMaster writes to that same path with the same IMaster&lt;T&gt; constraint, so a table
    /// saved by SaveMasters can be read back here.
    /// </summary>
    static T[] __LoadSyncMaster<T>(string _path) where T : IMaster<T>
    {
        // ディレクトリ取得
		string path = CreateMasterPath(_path);

		if( string.IsNullOrEmpty(path) == true ){
			return null;
		}

        //マスターデータを読み込む
        T[] result = MsgPackLoader.LoadObject<T[]>(path);

        return result;
    }




    //----------------------------------------------------
    // 種類別開放処理

    // 開放
    public static void UnloadGameData( GameDataType _type)
    {
        // Releases one kind through its holder's own unload method, and the holder object itself
        // stays allocated for a later reload. SoundBank and SoundBus both call the same
        // SoundConfig.Unload, while the three puzzle kinds each call a different PuzzleConfig
        // method.
        switch( _type) {
        case GameDataType.SystemText:
            // テキストの開放
            SystemText.Unload();
            break;

        case GameDataType.Parameter:
            // パラメータの開放
            ParamData.Unload();
            break;

        case GameDataType.SoundBank:
        case GameDataType.SoundBus:
            // サウンドデータの開放
            SoundConfig.Unload();
            break;

        case GameDataType.MenuPath:
            // メニューパスの開放
            MenuConfig.Unload();
            break;

        case GameDataType.FlagData:
            // フラグ情報の開放
            FlagConfig.Unload();
            break;

        case GameDataType.TutorialData:
            // チュートリアル情報の開放
            TutorialConfig.Unload();
            break;

        case GameDataType.PuzzleObject:
            // パズルオブジェクト情報の開放
            PuzzleConfig.UnloadPuzzleObjectInfo();
            break;

        case GameDataType.PuzzleEffect:
            // パズルエフェクト情報の開放
            PuzzleConfig.UnloadEffInfo();
            break;

        case GameDataType.PuzzleLayout:
            // パズルレイアウト情報の開放
            PuzzleConfig.UnloadLayout();
            break;

        case GameDataType.PuzzleSolution:
            // パズル答え情報の開放
            PuzzleSolutionConfig.Unload();
            break;
        }
    }

	/// <summary>
	/// Clears one master through its holder. NomalStageMasters and EventStageMasters share the
	/// puzzle stage config's Unload, and RewardMasters and RewardGroupMasters share the reward
	/// config's Unload.
	/// </summary>
	public static void UnloadMaster( MasterType _type)
	{
        switch (_type) {
        case MasterType.CoinExchangeRateMasters:
            // For SimpleMasterData holders this sets Table to null, after which SearchData returns
            // default for every id.
            m_coin_exchange_rate_master.Unload();
            break;

        case MasterType.InfinityHeartTimeMasters:
            m_infinity_heart_time_master.Unload();
            break;

        case MasterType.LoginBonusMasters:
            m_login_bonus_master.Unload();
            break;

        case MasterType.EventLoginBonusMasters:
            m_event_login_bonus_master.Unload();
            break;

        case MasterType.EventLoginBonusTermMasters:
            m_event_login_bonus_term_master.Unload();
            break;

        case MasterType.WorldMasters:
            m_stage_config.Unload();
            break;

        case MasterType.NomalStageMasters:
        case MasterType.EventStageMasters:
            m_puzzle_stage_congfig.Unload();
            break;

        case MasterType.GateMasters:
            m_barrier_stage_congfig.Unload();
            break;

        case MasterType.RewardMasters:
        case MasterType.RewardGroupMasters:
            m_stage_reward_config.Unload();
            break;

        case MasterType.RankingEventRewardMasters:
            m_ranking_event_reward_master.Unload();
            break;

        case MasterType.PuzzleItemMasters:
            m_puzzle_item_master.Unload();
            break;

        case MasterType.SubmissionItemMasters:
            m_submission_item_config.Unload();
            break;

        case MasterType.AssetVersionMasters:
            m_asset_version_config.Unload();
            break;
        }

	}











    //------------------------------------
    // マスターファイル管理


    // 必要なマスターデータがそろってるか
    public static bool IsExistsAllMasters()
    {
        // エクセルファイルを全て見て
        bool is_exists_all_masters = MASTER_FILE_PATHS.Any( x => {
            // ファイルが無ければtrue
            string path = CreateMasterPath( x );
            // Any stops at the first missing file, so the method returns false as soon as one
            // master file is absent and true only when all are present. The paths come from
            // CreateMasterPath, the same ones that saving and loading use.
            return FileManager.Exists( path ) == false;
        });

        // エクセルファイルが全て存在していればtrue
        return !is_exists_all_masters;
    }

    // マスターファイルを保存
    public static void SaveMasters( MasterParser _parser )
    {
        // マスターに値を入れておく 
        m_coin_exchange_rate_master.Table = _parser.CoinExchangeRateMaster;
        m_infinity_heart_time_master.Table = _parser.InfinityHeartTimeMaster;
        m_login_bonus_master.Table = _parser.LoginBonusMaster;
        m_event_login_bonus_master.Table = _parser.EventLoginBonusMaster;
        m_event_login_bonus_term_master.Table = _parser.EventLoginBonusTermMaster;
        // Needs CreateGameData to have run, because each line here assigns into an existing
        // holder.
        m_stage_config.SetWorldMasters( _parser.WorldMaster );
        m_puzzle_stage_congfig.SetNormalStageMasters( _parser.NomalStageMaster );
        m_puzzle_stage_congfig.SetEventStageMasters( _parser.EventStageMaster );
        m_barrier_stage_congfig.SetGateMasters( _parser.GateMaster );
        // StageRewardConfig here, and RankingEventRewardMaster below, are the public getters; they
        // return the same static holders as the fields used on the other lines.
        StageRewardConfig.SetRewardMasters( _parser.RewardMaster );
        StageRewardConfig.SetRewardGroupMasters( _parser.RewardGroupMaster );
        RankingEventRewardMaster.Table = _parser.RankingEventRewardMaster;
        m_puzzle_item_master.Table = _parser.PuzzleItemMaster;
        m_submission_item_config.SetSubmissionMasters( _parser.SubmissionItemMaster );
        m_asset_version_config.SetAssetVersionMasters( _parser.AssetVersionMaster );


        // マスターデータを保存する
        __SaveMaster<CoinExchangeRateMasters>( CoinExchangeRateMasters.FilePath , _parser.CoinExchangeRateMaster );
        // Each table is written to the same sandbox path its loader reads, so a later
        // LoadSyncGameData(MasterType) gets back what was saved. The in-memory tables above are
        // already set and are not reloaded.
        __SaveMaster<InfinityHeartTimeMasters>( InfinityHeartTimeMasters.FilePath , _parser.InfinityHeartTimeMaster );
        __SaveMaster<LoginBonusMasters>( LoginBonusMasters.FilePath , _parser.LoginBonusMaster );
        __SaveMaster<EventLoginBonusMasters>( EventLoginBonusMasters.FilePath , _parser.EventLoginBonusMaster );
        __SaveMaster<EventLoginBonusTermMasters>( EventLoginBonusTermMasters.FilePath , _parser.EventLoginBonusTermMaster );
        __SaveMaster<WorldMasters>( WorldMasters.FilePath , _parser.WorldMaster );
        __SaveMaster<NormalStageMasters>( NormalStageMasters.FilePath , _parser.NomalStageMaster );
        __SaveMaster<EventStageMasters>( EventStageMasters.FilePath , _parser.EventStageMaster );
        __SaveMaster<GateMasters>( GateMasters.FilePath , _parser.GateMaster );
        __SaveMaster<RewardMasters>( RewardMasters.FilePath , _parser.RewardMaster );
        __SaveMaster<RewardGroupMasters>( RewardGroupMasters.FilePath , _parser.RewardGroupMaster );
        __SaveMaster<RankingEventRewardMasters>( RankingEventRewardMasters.FilePath , _parser.RankingEventRewardMaster );
        __SaveMaster<PuzzleItemMasters>( PuzzleItemMasters.FilePath , _parser.PuzzleItemMaster );
        __SaveMaster<SubmissionItemMasters>( SubmissionItemMasters.FilePath , _parser.SubmissionItemMaster );
        __SaveMaster<AssetVersionMasters>( AssetVersionMasters.FilePath , _parser.AssetVersionMaster );
    }
    /// <summary>
    /// Writes one table to GameData/Master/&lt;name&gt;.bin under the sandbox root, the file that
    /// __LoadSyncMaster reads.
    /// </summary>
    static void __SaveMaster<T>( string _file_name , T[] _table) where T : IMaster<T>
    {
        string path = CreateMasterPath( _file_name );
        MsgPackLoader.SaveObject<T[]>( path , _table );
    }


    // マスターファイルを削除する
    public static void DeleteMasterAll()
    {
        // Same folder that CreateMasterPath writes into, so this removes every file that
        // IsExistsAllMasters checks. In-memory tables are left as they are.
        string path = string.Format( "{0}GameData/Master" , FileManager.GetSandboxRootPath() );
        // Directory.Delete throws for a missing folder, so the check avoids that; passing true
        // makes the delete recursive.
        if (Directory.Exists(path) == true)
        {
            Directory.Delete( path , true );
        }
    }
    /// <summary>
    /// Builds sandbox root + GameData/Master/ + name + .bin; for a root R and a name x the result
    /// is RGameData/Master/x.bin, with no separator inserted after R.
    /// </summary>
    static string CreateMasterPath( string _file_name ) 
    {
        string path = FileManager.GetSandboxRootPath();
        string sub = "GameData/Master/";
        string end = ".bin";
        path = string.Format("{0}{1}{2}{3}", path, sub, _file_name, end);
        return path;
    }



	/// <summary>
	/// Ver.1.9.0 指定したGAMEDATAが存在するか
	/// </summary>
	/// <returns><c>true</c>, if exists game data was checked, <c>false</c> otherwise.</returns>
	/// <param name="_path">パス名</param>
	/// <param name="_file_name">ファイル名</param>
	/// <param name="_version">バージョン</param>
	public static bool CheckExistsStageData(string _path, string _file_name, int _version)
	{
		// Joins the caller's folder and file name with no separator between them.
		string path = string.Format("{0}{1}", _path, _file_name);

		// PATH_PUZZLE_LAYOUT is passed as the sub folder. Both the recorded file version and the
		// downloaded file must be present, and && skips the download check when the version check
		// fails.
		string sub = PATH_PUZZLE_LAYOUT;
		// パス名とバージョンが一致か
		return PlayData.FileVersionStatus.IsExistsFile(_file_name, _version) &&
			FileDownloader.IsDownloadedFile(path, FileDownloader.eSaveDirectry.SAND_BOX, sub);
	}

	/// <summary>
	/// Ver.1.9.0 ゲームで使われるステージデータの削除
	/// </summary>
	public static void DeleteStageData()
	{
		// Removes the sandbox folder that PuzzleLayout loading reads stage files from.
		FileManager.DeleteSandboxDirectory(PATH_PUZZLE_LAYOUT);
	}
}
