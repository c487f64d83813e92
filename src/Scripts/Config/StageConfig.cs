/*
 * Loads the world master rows, one per stage, and builds lookups from them at load time. These are
 * the display number of each stage within its world, the first name seen for each world, the
 * highest world number and the highest row ID. Searches by row ID, by normal stage master ID or by
 * world read either the table or these dictionaries. SetWorldMasters must run before GetWorldName
 * or SearchNumber, because both dictionaries stay null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

//================================================================================
// ステージ世界マスタコンフィグ
//================================================================================
public class StageConfig : IConfig
{
    //============================================================
    // 定数宣言
    //============================================================
    public enum eCategory
    {
        NONE = 0,
        NORMAL,
        DAILY,
    }

    public enum eStageType
    {
        NONE = 0,
        PUZZLE,
        BARRIER,
    }

    // エキストラ・データ
	private struct ExtData
	{
		/// <summary>
		/// Display number of the stage inside its world, counted separately for puzzle and barrier
		/// stages; it stays 0 for any other type.
		/// </summary>
		public int StageNo;
	}

	//============================================================
	// メンバー変数宣言
	//============================================================
	private SimpleMasterData<WorldMasters> m_world_masters;

    // エキストラdict
    private Dictionary<int, ExtData> m_ext_data_dict;
    private Dictionary<int, string> m_world_name_dict;

    // ワールド数
    private int m_world_num;

    /// <summary>
    /// Raised only in SetWorldMasters and used as the upper bound in ClampWorldMastersId.
    /// </summary>
    private int m_world_masters_id_max;     // ID最大値

    //============================================================
    // プロパティゲッター
    //============================================================
    public int WorldNum { get { return m_world_num; } }
    public int WorldMastersIdMax { get { return m_world_masters_id_max; } }

	//============================================================
	// 初期化処理
	//============================================================
    public StageConfig() : base()
	{
        m_world_masters = new SimpleMasterData<WorldMasters>();

        m_ext_data_dict = null;
        m_world_name_dict = null;
        m_world_num = 0;
	}
	
	//============================================================
	// セッター
	//============================================================
    public void SetWorldMasters(WorldMasters[] _world_masters)
    {
        // A null array returns early and leaves the previous table and dictionaries as they were.
        if (_world_masters == null) { return; }

        m_world_masters.Table = _world_masters;

        int length = Utility.GetArrayLength(_world_masters);

        // エキストラデータ辞書登録
        m_ext_data_dict = new Dictionary<int, ExtData>(length);
        m_world_name_dict = new Dictionary<int, string>();

        // chk_wno starts at 0, so the first row whose WorldNo differs from it opens a new world
        // and resets both counters.
        int chk_wno = 0;
        int stage_counter = 0;
        int barrier_counter = 0;

        // エキストラデータ付与
        for (int i = 0; i < length; ++i)
        {
            WorldMasters data = _world_masters[i];
            m_world_num = Mathf.Max(m_world_num, data.WorldNo);
            m_world_masters_id_max = Mathf.Max(m_world_masters_id_max, data.Id);

            // The counters reset whenever WorldNo differs from the previous row, so rows must be
            // grouped by world. A world split into two runs restarts its numbering at 1 on the
            // second run.
            if (chk_wno != data.WorldNo)
            {
                chk_wno = data.WorldNo;
                stage_counter = 0;
                barrier_counter = 0;

                // Only the first name met for a world is kept; ContainsKey stops a second run of
                // the same world from adding it twice.
                if (m_world_name_dict.ContainsKey(chk_wno) == false)
                {
                    m_world_name_dict.Add(chk_wno, data.WorldName);
                }
            }

            ExtData _ext_data = new ExtData();

            // パズルステージだったら
            if (data.Type == eStageType.PUZZLE)
            {
                // Example for one world with rows puzzle, puzzle, barrier, puzzle: the display
                // numbers come out 1, 2, 1, 3.
                ++stage_counter;
                _ext_data.StageNo = stage_counter;
            }
            // 障害物ステージだったら
            else if (data.Type == eStageType.BARRIER)
            {
                ++barrier_counter;
                _ext_data.StageNo = barrier_counter;
            }

            // Dictionary.Add throws on a repeated key, so every row Id must be unique.
            m_ext_data_dict.Add(data.Id, _ext_data);
        }
    }

    

    //============================================================
    // ゲッター
    //============================================================
    // ワールドマスタ検索
    public WorldMasters SeachStageData(int _world_masters_id)
    {
        return m_world_masters.SearchData(_world_masters_id);
    }

    // 通常ステージマスターIDからステージマスター情報取得
    public WorldMasters SeachStageDataFromNormalStageMastersID(int _normal_stage_masters_id)
    {
        // Returns the first row in table order whose MastersId matches, or null.
        return m_world_masters.Table.FirstOrDefault(x => x.MastersId == _normal_stage_masters_id);
    }

    // 指定ワールド内ステージマスター情報群検索
    public WorldMasters[] SearchWorldMasters(int _world)
    {
        var arr = m_world_masters.Table.Where(x => x.WorldNo == _world);
        // Rows keep table order; a world with no rows yields an empty array.
        return arr != null ? arr.ToArray() : null;
    }

    // 引数で与えられたワールドマスタIDを内部的に適正な値にクランプする
    public int ClampWorldMastersId(int _world_mastes_id)
    {
        // Keeps an ID between 1 and the largest Id loaded; for example 0 becomes 1, and anything
        // above the maximum becomes the maximum.
        return Mathf.Clamp(_world_mastes_id, 1, m_world_masters_id_max);
    }


    // ワールドNo検索
    public int SearchWorldNo(int _world_masters_id)
    {
        WorldMasters data = SeachStageData(_world_masters_id);
        return (data != null) ? data.WorldNo : 0;
    }

    // 次のステージマスタIDを検索する
    public int SearchNextWorldMastersID(int _world_masters_id)
    {
    	// IDが被らない仕様
        return _world_masters_id + 1;
    }

    // ステージ表記番号を検索
    public int SearchNumber(int _world_masters_id)
    {
        Optional<ExtData> opt = SearchExtData(_world_masters_id);
        // Returns 0 when the row ID has no extra data, that is, when it was never loaded.
        return opt.IsValid ? opt.Value.StageNo : 0;
    }

    // ワールド名取得
	public string GetWorldName(int _world_no)
	{
        // An unknown world number gives an empty string.
        return (m_world_name_dict.ContainsKey(_world_no)) ? m_world_name_dict[_world_no] : string.Empty;
	}


    //============================================================
    // その他関数
    //============================================================
    // エキストラデータ検索
    private Optional<ExtData> SearchExtData(int _world_masters_id)
    {
        // Starts invalid and becomes valid only when SetWorldMasters registered the ID. This lets
        // callers tell a missing row apart from a stored StageNo of 0.
        Optional<ExtData> opt = new Optional<ExtData>();
        opt.Invalide();

        if (m_ext_data_dict.ContainsKey(_world_masters_id))
        {
            opt.Value = m_ext_data_dict[_world_masters_id];
            opt.Valid();
        }

        return opt;
    }

    // アンロード
    public void Unload()
    {
        // Only the master table is unloaded; the extra-data and name dictionaries and both maxima
        // keep their contents.
        m_world_masters.Unload();
    }

    //============================================================
    // 静的関数
    //============================================================
    // パズルＩＤ作成
    public static int CreatePuzzleID(int _world, int _stage)
    {
        // Example: world 3, stage 12 gives 30012. Stage numbers must stay below 10000 so that IDs
        // of different worlds don't overlap.
        return 10000 * _world + _stage;
    }

//------------------------------------------------------------
}
