/*
 * Holds the player's stage progress: per-stage clear records, the normal phase and a star total
 * derived from them, plus event ranking data. Setting Data, replacing the clear list or recording
 * a clear all run CalculateStatus. It sets the phase to the number of cleared stages plus one and
 * the star total to the sum of cleared missions, and a change in stars fires OnChangeStarNum.
 * Stage and barrier checks compare world IDs with the phase, and UpdatePhase advances the phase by
 * one and records any newly reached world.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using P31RestKit;

/// <summary>
/// ステージ情報クラス.
/// </summary>
public class StageStatus : IPlayData
{
    private GameSaveData.StageStatusData m_data;

    /// <summary>
    /// ステージ情報保存データ.
    /// </summary>
    public GameSaveData.StageStatusData Data
    {
        get { return m_data; }
        // Recomputes the phase and stars so the derived values match the newly assigned data.
        set { m_data = value; CalculateStatus(); }
    }

    /// <summary>
    /// 通常マスタースデーターフェーズ.
    /// </summary>
    public       int NormalPhase { get { return m_data.normal_world_phase; } private set { this.m_data.normal_world_phase = value; } }
    /// <summary>
    /// 現在通常フェーズ.
    /// </summary>
    public       int CurPhase { get { return NormalPhase; } }

    /// <summary>
    /// Keeps the phase between 1 and WorldMastersIdMax; for example, a phase one past the last
    /// world maps to the last world.
    /// </summary>
    public int ClampedCurPhase { get { return Mathf.Clamp(CurPhase, 1, GameDataManager.StageConfig.WorldMastersIdMax); } }

    /// <summary>
    /// クリア状態リスト.
    /// </summary>
    private List<GameSaveData.StageClearStatus> ClearStatusList { get { return m_data.clear_status_list; } set { m_data.clear_status_list = value; } }
    /// <summary>
    /// 所持スター数.
    /// </summary>
    private int m_star_num;
    /// <summary>
    /// Sums cleared missions over stages whose IDs fall in the inclusive range min to max. Unlike
    /// StarNum, it is computed on each call and not stored.
    /// </summary>
    public int CalcurateStarNum(int _normal_masters_id_min, int _normal_masters_id_max)
    {
        int count = 0;
        var ans = ClearStatusList.Where(x =>
        {
            return x.StageID >= _normal_masters_id_min && x.StageID <= _normal_masters_id_max;
        });

        foreach (var a in ans)
        {
            count += a.GetClearMissionNum();
        }

        return count;
    }

    public int StarNum
    {
        get { return m_star_num; }
        set
        {
            // The event fires only on an actual change, so a recalculation that gives the same
            // total stays silent.
            if (m_star_num != value)
            {
                m_star_num = value;
                // スター数が変更されたら
                ExecuteChangeStarNumEvent();
            }
        }
    }

    /// <summary>
    /// 最後にクリアしたワールドマスターID
    /// </summary>
    public int LastestClearWorldMastersID
    {
        get { return m_data.lastest_clear_world_masters_id; }
        set { m_data.lastest_clear_world_masters_id = value; }
    }

    public string StageKey
    {
        get { return m_data.stage_key; }
        set { m_data.stage_key = value; }
    }

    GetEventInfoReceived m_event_info_received;
    public GetEventInfoReceived EventInfo { get { return m_event_info_received; } set { m_event_info_received = value; } }

    APIStructures.EventRankingLog[] m_event_ranking_log_list = null;
    public APIStructures.EventRankingLog[] EventRankingLogList { get { return m_event_ranking_log_list; } set { m_event_ranking_log_list = value; } }

    public bool IsNeedShowRankingLog
    {
        get
        {
            // True when at least one ranking log belongs to an event not yet marked as read; false
            // when the array is null.
            return m_event_ranking_log_list != null &&
                m_event_ranking_log_list.Any(x => !IsReadEventRankingResult(x.EventMastersID));
        }
    }

    /// <summary>
    /// スターイベント.
    /// </summary>
    public System.Action<int> OnChangeStarNum { get; set; }
    /// <summary>
    /// 解放されたワールド.
    /// </summary>
    public int OpenWorldNo { get; set; }

    /// <summary>
    /// クリア状態を取得.
    /// </summary>
    /// <param name="_normal_stage_masters_id">通常ステージマスターID.</param>
    /// <returns>クリア状態.</returns>
    public GameSaveData.StageClearStatus SearchClearStatus(int _normal_stage_masters_id)
    {
        // A missing stage gets a fresh record appended to the list. Lookups therefore never return
        // null, but they do grow the list.
        GameSaveData.StageClearStatus ret = this.ClearStatusList.Find(x => x.StageID == _normal_stage_masters_id);
        if (ret == null)
        {
            // Moves and seconds start at int.MaxValue, so the first recorded clear is always
            // smaller and replaces them.
            ret = new GameSaveData.StageClearStatus(_normal_stage_masters_id, int.MaxValue, int.MaxValue, GameSaveData.StageState.UNCLEARED, 0);
            this.ClearStatusList.Add(ret);
        }
        return ret;
    }

    public bool IsClearNormalStage(int _normal_stage_masters_id)
    {
        var clear_status = this.SearchClearStatus(_normal_stage_masters_id);
        return clear_status != null ? clear_status.IsCleared : false;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Initialize()
    {
        // Phase 1 matches what CalculateStatus gives for zero cleared stages.
        m_data = new GameSaveData.StageStatusData();
        this.m_data.normal_world_phase = 1;
    }

    private void ExecuteChangeStarNumEvent()
    {
        if (OnChangeStarNum != null)
        {
            OnChangeStarNum(this.StarNum);
        }
    }
    /// <summary>
    /// ステージ状況の更新および所持スター数を更新する.
    /// </summary>
    /// <param name="_stage_masters_id">ステージマスターID.</param>
    /// <param name="_clear_sec">クリアの秒数.</param>
    /// <param name="_clear_mission">クリアしたミッションビット</param>
    public void UpdataStageStatus(int _stage_masters_id, int _moves, int _clear_sec, byte _clear_mission)
    {
        // ステージ状態判定
        GameSaveData.StageState state = (_clear_mission == PuzzleConfig.MISSION_PERFECT_BIT) ? GameSaveData.StageState.CLEARED_NO_CONTINUE : GameSaveData.StageState.CLEARED;

        // 過去のクリデータ取得
        GameSaveData.StageClearStatus stage_status = this.SearchClearStatus(_stage_masters_id);
        // The stored state is replaced only by one with a higher enum value, so a lower-valued
        // state never overwrites it.
        stage_status.State = ((int)state > (int)stage_status.State) ? state : stage_status.State;
        // Moves and seconds keep the smallest values seen; for example, a stored 12 moves and a
        // new clear in 15 keeps 12.
        stage_status.Moves = _moves < stage_status.Moves ? _moves : stage_status.Moves;
        stage_status.ClearSec = _clear_sec < stage_status.ClearSec ? _clear_sec : stage_status.ClearSec;
        // Mission bits are OR-merged across plays, so missions cleared in different runs all
        // count.
        stage_status.ClearMissionBit |= _clear_mission;

        // ステータス計算
        CalculateStatus();
    }

    public void SetStageClearStatusArray(GameSaveData.StageClearStatus[] _stage_clear_status_array)
    {
        // Null or empty input leaves the current list and the derived values unchanged instead of
        // clearing them.
        if (Utility.IsNullOrEmpty(_stage_clear_status_array)) return;

        ClearStatusList.Clear();
        ClearStatusList.AddRange(_stage_clear_status_array);
        CalculateStatus();
    }

    /// <summary>
    /// 所持スター数、フェーズ数を再計算
    /// </summary>
    private void CalculateStatus()
    {
        int clear_stage_count = 0;
        int mission_num = 0;

        var clear_status_list = ClearStatusList;
        for (int i = 0, max = clear_status_list.Count; i < max; ++i)
        {
            var cs = clear_status_list[i];
            // Example: three cleared stages whose missions total 7 give phase 4 and 7 stars.
            if (cs.IsCleared) clear_stage_count++;

            mission_num += cs != null ? cs.GetClearMissionNum() : 0;
        }

        // The phase depends only on how many stages are cleared, not on which ones.
        this.NormalPhase = clear_stage_count + 1;

        // スター数更新
        this.StarNum = mission_num;
    }
    /// <summary>
    /// 既に開放しているステージかどうかを調べる.
    /// </summary>
    /// <param name="_world_master_id">ワールドマスターID.</param>
    /// <returns>ステージが開放されていればtrue.</returns>
    public bool IsOpenedStage(int _world_master_id)
    {
        // Example with phase 4: worlds 1 to 4 are open as stages, but only worlds 1 to 3 have open
        // barriers, because IsOpenedBarrier uses a strict comparison.
        int open_master_id = NormalPhase;
        return _world_master_id <= open_master_id;
    }
    /// <summary>
    /// バリアが開放になっているかどうかを調べる
    /// </summary>
    /// <param name="_world_master_id">ワールドマスターID</param>
    /// <returns>バリアが開放されていればture</returns>
    public bool IsOpenedBarrier(int _world_master_id)
    {
        int open_master_id = NormalPhase;
        return _world_master_id < open_master_id;
    }
    /// <summary>
    /// フェーズを更新する
    /// </summary>
    /// <param name="_ctgr">ステージカテゴリー</param>
    /// <returns>フェーズ更新が行われたかどうか.</returns>
    public bool UpdatePhase(StageConfig.eCategory _ctgr)
    {
        // 通常ステージ以外はフェーズの更新は行わない.
        if (_ctgr != StageConfig.eCategory.NORMAL) return false;
        // World numbers are compared before and after the increment. OpenWorldNo changes only when
        // the new phase falls in a higher world; otherwise it keeps its earlier value.
        int old_master_id = NormalPhase;
        // 通常フェーズを更新する.
        this.NormalPhase++;

        int new_master_id = NormalPhase;
        int old_world_no = GameDataManager.StageConfig.SearchWorldNo(old_master_id);
        int new_world_no = GameDataManager.StageConfig.SearchWorldNo(new_master_id);
        // 開放されたワールドがあればその情報を保存する.
        if (old_world_no < new_world_no)
        {
            OpenWorldNo = new_world_no;   // 新規ワールド開放.
        }
        return true;
    }

    public void AddReadEventRankingResult(int _event_stage_masters_id)
    {
        m_data.AddReadEventRankingResult(_event_stage_masters_id);
    }

    public bool IsReadEventRankingResult(int _event_stage_masters_id)
    {
        return m_data.IsReadEventRankingResult(_event_stage_masters_id);
    }

    public static bool IsCleared(GameSaveData.StageState _stg_state)
    {
        // Any state with a value above UNCLEARED counts as cleared.
        return (int)_stg_state > (int)GameSaveData.StageState.UNCLEARED;
    }
}
