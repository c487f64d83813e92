/// <summary>
/// ユーザデータ管理クラス
/// NOTE
/// 　セーブはstaticでできるようにしてほしい。
/// i.e.
/// 　SaveData.Save();
/// </summary>
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using GameSaveData;

/// <summary>
/// Static methods that write and read each save file under the sandbox's SaveData folder through
/// MsgPackLoader, copying data between the files and PlayData. Each kind of data has its own file,
/// and only the network file keeps a backup copy.
/// </summary>
public class SaveData
{
    public SaveData() { }

    /// <summary>
    /// File names are relative to GetFolderPath. SOLUTION_DATA_PATH adds a Solution subfolder and a
    /// seven-digit zero-padded puzzle ID. BACKUP_EXTENSION is appended to a full path to name the
    /// backup copy.
    /// </summary>
    private static readonly string BASIC_DATA_PATH          = "PDLsu6ejjcEND.bin";
    private static readonly string SOLUTION_DATA_PATH       = "Solution/sln_{0:D7}.bin";
    private static readonly string GAME_MANAGEMENT_DATA_PATH= "GBgZiFUPBc5Ge.bin";
    private static readonly string NETWORK_DATA_PATH        = "NERvVWnm77AHF.bin";
    private static readonly string SNS_DATA_PATH            = "SgVZjGwz9LuhD.bin";
    private static readonly string PUZZLE_RETURN_DATA_PATH  = "Pere2isCmh7v5.bin";
    private static readonly string BACKUP_EXTENSION         = ".bck";

    //セーブデータ(プレイヤーの情報)
    public static void Save(bool _is_flush = true)
    {
        // Gathers seven sections from PlayData into one BasicData, so they are all written
        // together in one file; Load assigns the same set back.
        BasicData data = new BasicData();

        data.player_data        = PlayData.PlayerData.Data;
        data.stage_status       = PlayData.StageStatus.Data;
        data.purchase_status    = PlayData.PurchaseStatus.Data;
        data.inventory_data     = PlayData.ItemInventory.Data;
        data.file_version_data  = PlayData.FileVersionStatus.Data;
        data.flag_data          = PlayData.FlagStatus.Data;
        data.setting_data       = PlayData.SettingStatus.Data;

        //データの保存
        __Save(GetFolderPath(), BASIC_DATA_PATH, data, false);
    }

    /// <summary>
    /// ソリューションデータ保存
    /// </summary>
    /// <param name="_data"></param>
    /// <param name="_world"></param>
    /// <param name="_stage"></param>
    public static void SaveSolutionData(PuzzleSolutionConfig.SolutionInfo[] _data, int _world, int _stage)
    {
        GameSaveData.SolutionStatus data = new GameSaveData.SolutionStatus();
        data.SetSolutionInfo(_data);
        // Example: if CreatePuzzleID returns 1203, the file is Solution/sln_0001203.bin inside the
        // save folder.
        int list_num = StageConfig.CreatePuzzleID(_world, _stage);
        string file_path = string.Format(SOLUTION_DATA_PATH, list_num);

        //データの保存
        __Save(GetFolderPath(), file_path, data, false);
    }

    /// <summary>
    /// ゲーム管理情報データ保存
    /// </summary>
    public static void SaveGameManagementData()
    {
        GameSaveData.GameManagementData data = PlayData.GameStatus.Data;
        __Save(GetFolderPath(), GAME_MANAGEMENT_DATA_PATH, data, false);
    }

    /// <summary>
    /// 通信情報データ保存
    /// </summary>
    public static void SaveNetworkData()
    {
        NetworkStatus status = PlayData.NetworkStatus;

        // Reads the two values from PlayData.NetworkStatus into a fresh NetworkData, because the
        // status exposes them as separate properties.
        GameSaveData.NetworkData data = new GameSaveData.NetworkData();
        data.UserID  = status.UserID;
        data.Authkey = status.AuthKey;

        // 通信情報はバックアップを作る必要がある
        __Save(GetFolderPath(), NETWORK_DATA_PATH, data, true);
    }

    /// <summary>
    /// SNS情報データ保存
    /// </summary>
    public static void SaveSNSData()
    {
        GameSaveData.SNSData data = PlayData.SNSStatus.Data;

        __Save(GetFolderPath(), SNS_DATA_PATH, data, false);
    }

    /// <summary>
    /// 中断データ保存
    /// </summary>
    public static void SavePuzzleReturnData(GameSaveData.PuzzleReturnData _data)
    {
        __Save(GetFolderPath(), PUZZLE_RETURN_DATA_PATH, _data, false);
    }

    /// <summary>
    /// データ保存共通関数
    /// </summary>
    /// <param name="_path">セーブデータパス</param>
    /// <param name="_file_name">セーブフォルダ名(フォルダ名に使用する為のリテラルに起こすとロードできないので注意)</param>
    /// <param name="_data">セーブするデータ</param>
    /// <param name="_is_create_backup">バックアップ作成するか</param>
    /// <typeparam name="T">セーブデータと指定した型と違った時にエラー</typeparam>
    static void __Save<T> ( string _path, string _file_name, T _data, bool _is_create_backup ) where T : class
    { 
        // _path must end with a slash, as GetFolderPath's result does, because the two parts are
        // joined by plain concatenation.
        string full_path = _path + _file_name;

        // フォルダの存在をチェックして、なければ作る
        CheckExistDirectory(full_path);

        // MsgPackCSを使用したオブジェクトデータ
        bool is_success = MsgPackLoader.SaveObject(full_path, _data);

        // セーブ成功でバックアップを作る
        if ( _is_create_backup && is_success ) CreateBackup( full_path, GetBackupPath(full_path) );
    }

    /// <summary>
    /// 入出力が正確かによらず、セーブデータをロード可能にする状態を作る
    /// </summary>
    /// <param name="_original_path">元根幹のパス</param>
    /// <param name="_backup_path">バックアップ先のパス</param>
    static void CreateBackup( string _original_path, string _backup_path )
    {
        // Copies the freshly written file to the .bck path; this runs after a successful network
        // save and when a loaded network file has no backup yet.
        FileManager.Copy(_original_path, _backup_path);
    }

    /// <summary>
    /// ユーザセーブデータに依存する基本データをロード
    /// </summary>
    public static void Load()
    {
        // If the data is missing or unreadable, data stays null and PlayData keeps its current
        // sections.
        BasicData data = __Load<BasicData>(GetFolderPath() + BASIC_DATA_PATH);

        if (data != null)
        {
            // Replaces any null section with a new empty object before assignment, so PlayData
            // gets no null section from here.
            data.CheckInvalid();

            PlayData.PlayerData.Data      = data.player_data;
            PlayData.StageStatus.Data     = data.stage_status;
            PlayData.PurchaseStatus.Data  = data.purchase_status;
            PlayData.ItemInventory.Data   = data.inventory_data;
            PlayData.FileVersionStatus.Data= data.file_version_data;
            PlayData.FlagStatus.Data      = data.flag_data;
            PlayData.SettingStatus.Data   = data.setting_data;
        }
    }

    /// <summary>
    /// ソリューションデータ読み込み
    /// </summary>
    /// <param name="_world"></param>
    /// <param name="_stage"></param>
    public static GameSaveData.SolutionStatus LoadSolutionData(int _world, int _stage)
    {
        // Uses the same path that SaveSolutionData writes and returns whatever __Load gives, null
        // included.
        string file_path = GetSolutionPath(_world, _stage);
        return __Load<GameSaveData.SolutionStatus>(file_path);
    }

    /// <summary>
    /// ユーザデータに依存しないゲーム管理データ
    /// </summary>
    public static void LoadGameManagementData()
    {
        string                                  combined_path   = GetFolderPath() + GAME_MANAGEMENT_DATA_PATH;
        GameSaveData.GameManagementData data = __Load<GameSaveData.GameManagementData>(combined_path);
        // When loading fails, PlayData.GameStatus keeps its current data.
        if( data != null )
        {
            PlayData.GameStatus.Data = data;
        }
    }

    /// <summary>
    /// ユーザデータに依存しない通信情報
    /// </summary>
    public static void LoadNetworkData()
    {
        string combined_path = GetFolderPath() + NETWORK_DATA_PATH;
        GameSaveData.NetworkData data = __Load<GameSaveData.NetworkData>(combined_path);
        // is_backup records that the main file failed, and it decides both the backup load and the
        // resave below.
        bool is_backup = (data == null);

        // ロード失敗したらバックアップをトライ
        // 成功したら失敗時用バックアップを作る
        if ( is_backup )    data = __LoadBackup<GameSaveData.NetworkData>(combined_path);
        else
        {
            string backup_path = GetBackupPath( combined_path );
            // A good main file with no backup gets one now, so a later failure of the main file
            // has a copy to fall back on.
            if( ! File.Exists(backup_path) )  CreateBackup(combined_path, backup_path);
        }

        if ( data != null )
        {
            // These are assigned before the resave because SaveNetworkData reads them back from
            // PlayData.NetworkStatus; after a backup load, that resave rewrites the main file and,
            // on success, a fresh backup.
            PlayData.NetworkStatus.UserID  = data.UserID;
            PlayData.NetworkStatus.AuthKey = data.Authkey;

            // バックアップからロードできたということは 今後このケースになるのを防ぐ
            if ( is_backup ) SaveNetworkData();
        }
    }

    /// <summary>
    /// SNSのデータ
    /// </summary>
    public static void LoadSNSData()
    {
        string combined_path = GetFolderPath() + SNS_DATA_PATH;
        GameSaveData.SNSData data = __Load<GameSaveData.SNSData>(combined_path);

        if( data != null )
        {
            // Replaces the whole SNS data object only when a file was read; otherwise the current
            // one stays.
            PlayData.SNSStatus.Data = data;
        }
    }

    /// <summary>
    /// 中断データ
    /// </summary>
    /// <returns>中断データがあったらデータ, ないならnull</returns>
    public static GameSaveData.PuzzleReturnData LoadPuzzleReturnData()
    {
        string combined_path = GetFolderPath() + PUZZLE_RETURN_DATA_PATH;
        // Returns null when there is no readable data.
        return __Load<GameSaveData.PuzzleReturnData>(combined_path);
    }
    
    /// <summary>
    /// データロード共通関数
    /// </summary>
    /// <param name="_path">セーブデータパス</param>
    /// <typeparam name="T">ロードしたデータをreturnと同時にキャストする型指定</typeparam>
    private static T __Load<T> ( string _path ) where T : class
    {
        // サイズなどのチェックをして正確に取れているか
        byte[] bin = FileManager.LoadFromFolderBin(_path);
        
        // The bytes serve only as a presence check; MsgPackLoader then reads the object again from
        // the path.
        if ( bin == null ) return null;

        // MsgPackCSを使用したオブジェクトデータ 復旧不能なデータならnull
        T data = MsgPackLoader.LoadObject<T>(_path);

        return data;
    }

    /// <summary>
    /// バックアップからロードする
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="_path"></param>
    /// <returns>バックアップから読み込んだデータ</returns>
    private static T __LoadBackup<T>(string _path) where T : class
    {
        // Reads the .bck file directly and skips the byte check that __Load does first.
        return MsgPackLoader.LoadObject<T>( GetBackupPath( _path ) );
    }

    /// <summary>
    /// セーブフォルダパス取得
    /// </summary>
    /// <returns></returns>
    private static string GetFolderPath()
    {
        // The trailing slash lets callers append file names directly.
        return FileManager.GetSandboxRootPath() + "SaveData/";
    }

    /// <summary>
    /// ソルーション保存登録パス 取得
    /// </summary>
    /// <param name="_world"></param>
    /// <param name="_stage"></param>
    /// <returns></returns>
    private static string GetSolutionPath(int _world, int _stage)
    {
        // Must match the naming in SaveSolutionData so that loads and existence checks find the
        // saved file.
        int list_num = StageConfig.CreatePuzzleID(_world, _stage);
        return GetFolderPath() + string.Format(SOLUTION_DATA_PATH, list_num);
    }

    /// <summary>
    /// フォルダが存在しなければ作成する
    /// </summary>
    private static void CheckExistDirectory(string _path)
    {
        // Takes the parent folder, for example SaveData/Solution for solution files;
        // Directory.CreateDirectory also creates any missing folders above it.
        string directory_path = Path.GetDirectoryName(_path);

        if( ! Directory.Exists(directory_path) )
        {
            Directory.CreateDirectory(directory_path);
        }
    }

    /// <summary>
    /// バックアップ用の拡張子が付加された引数の文字列を返す
    /// </summary>
    /// <param name="_full_path"></param>
    /// <returns></returns>
    private static string GetBackupPath(string _full_path)
    {
        // Example: a path ending in x.bin becomes one ending in x.bin.bck.
        return _full_path + BACKUP_EXTENSION;
    }

    /// <summary>
    /// ソリューションデータが存在しているかどう
    /// </summary>
    /// <param name="_world"></param>
    /// <param name="_stage"></param>
    /// <returns></returns>
    public static bool IsExistSolutionData(int _world, int _stage)
    {
        string file_path = GetSolutionPath(_world, _stage);
        // Checks only that the file exists, not that it can be loaded.
        return File.Exists(file_path);
    }

    /// <summary>
    /// Container serialized as the single basic save file; its seven fields match what Save
    /// collects and what Load hands out.
    /// </summary>
    private class BasicData
    {
        public GameSaveData.PlayerData             player_data;
        public GameSaveData.StageStatusData        stage_status;
        public GameSaveData.PurchaseStatusData     purchase_status;
        public GameSaveData.InventoryData          inventory_data;
        public List<GameSaveData.FileVersionData>  file_version_data;
        public List<GameSaveData.FlagData>         flag_data;
        public GameSaveData.SettingData            setting_data;

        public BasicData()
        {
        }

        /// <summary>
        /// Fills each missing section with a fresh default object; for example, a file without
        /// setting_data loads with a new SettingData whose flags are all false.
        /// </summary>
        public void CheckInvalid()
        {
            if( player_data == null )       player_data = new PlayerData();
            if( stage_status == null )      stage_status = new StageStatusData();
            if( purchase_status == null )   purchase_status = new PurchaseStatusData();
            if( inventory_data == null )    inventory_data = new InventoryData();
            if( file_version_data == null ) file_version_data = new List<GameSaveData.FileVersionData>();
            if( flag_data == null )         flag_data = new List<GameSaveData.FlagData>();
            if( setting_data == null )      setting_data = new SettingData();
        }
    }
}
