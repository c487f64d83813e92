/*
 * Defines the order of puzzle task kinds and the task that loads a stage. Begin fetches the layout
 * for the given world and stage, loads resources for each distinct gimmick, loads the map, and
 * sets up items and missions. Loop waits until both the map and the puzzle resource group are
 * loaded. End builds the stage objects on its first call and starts the puzzle on its fourth.
 * Saved return data that holds undo entries makes End rebuild from that data instead of doing a
 * fresh build.
 */
using UnityEngine;
using System.Linq;

public partial class PuzzleTask
{
    /// <summary>
    /// Members are ordered by stage of a puzzle: before start, events during play, after the end,
    /// then player input.
    /// </summary>
    public enum Priority
    {
        //---------- Puzzle開始前 ----------//
        Load,               // ゲームデータロード

        Reset,              // パズルをリセット
        Undo,               // 手数を元に戻す
        UseSubmissionItem,  // 申請アイテムを使用
        GameStart,          // パズル開始演出

        //---------- パズル中 ----------//
        Tutorial,       // チュートリアル

        Death,          // 自機が死んでしまった時
        TurnOver,       // ターン数が0になった時
        Goal,           // ゴールに到達

        Giveup,         // ギブアップ

        //---------- パズル終了後 ----------//
        End,            // シーン変更

        //---------- パズル中 ----------//
        MoveChara,      // ユーザー操作に移動
        Turn,           // ユーザー操作で回転
        ControlGimmick, // ユーザー操作でギミックを制御
    }

    public class PuzzleTaskLoad : TaskBase
    {
        private int m_world;
        private int m_stage;
        private GameSaveData.PuzzleReturnData m_return_data;
        /// <summary>
        /// True only when return data exists and its undo array has a length above zero; null
        /// return data or an empty undo array both mean a fresh start.
        /// </summary>
        private bool m_is_exist_return_data;
        //
        private int m_wait_cnt_end;

        public PuzzleTaskLoad(
            int _world,
            int _stage,
            GameSaveData.PuzzleReturnData _return_data
        )
        {
            m_world = _world;
            m_stage = _stage;
            m_return_data = _return_data;
            m_is_exist_return_data = m_return_data != null && Utility.GetArrayLength(m_return_data.undo_info_array) > 0;
        }

        public override bool Begin()
        {
            //画面効果中のUIを再設定するのでスタックに残る可能性あり
            //そこでスタック情報を保存しておき終了時に保存一にスタックを戻す
            UIStateController.PushState();
            UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Disable);

            // パズルデータをサーバからロード
            GameDataManager.LoadExtention load_ext = new GameDataManager.LoadExtention();
            load_ext.world = m_world;
            load_ext.stage = m_stage;
            GameDataManager.LoadSyncGameData(GameDataManager.GameDataType.PuzzleLayout, load_ext);

            // リソース読み込みするギミックを設定
            PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
            PuzzleConfig.LayoutInfo[] layout = GameDataManager.PuzzleConfig.LayoutList;
            // Distinct keeps each gimmick ID once, so a layout with IDs 3, 3, 7 registers and
            // loads {3, 7}.
            int[] all_gimmick_id = layout
                .Select(x => x.pzl_obj_id)
                .Distinct()
                .ToArray();
            puzzle_mgr.SetAllGimmickID(all_gimmick_id);

            // ステージで使われるリソースをロード
            puzzle_mgr.LoadStageResource(all_gimmick_id);

            // ステージマスタがあればそのマップIDを優先
            int map_id = GameDataManager.PuzzleConfig.StageSettings.map_type;
            StageMastersBase puzzle_stage_master = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(puzzle_mgr.StageMastersID, puzzle_mgr.StageCategory);
            if (puzzle_stage_master != null)
            {
                map_id = puzzle_stage_master.MapId;
            }
            // マップをロード
            AbstractManager<PuzzleMapController>.GetInstance().LoadMap(map_id);

            puzzle_mgr.SetupItem();

            PuzzleConfig.ClearInfo clear_info = GameDataManager.PuzzleConfig.GetClearInfo();
            if(clear_info != null)
            {
                puzzle_mgr.SetMissions(clear_info.mission_array);
            }

            return true;
        }

        public override bool Loop()
        {
            // The non-short-circuit & evaluates both readiness checks on every call; Loop finishes
            // only when both are true.
            bool is_finished_load = 
                AbstractManager<PuzzleMapController>.GetInstance().IsLoadedMap()
                & GameResourceManager.IsLoadedGroup(eResGroup.Puzzle);

            return is_finished_load;
        }

        public override bool End()
        {
            bool is_ended = false;

            // When the counter is 0 the stage is built; when it is 1 or 2 only the increment runs;
            // when it is 3 the task finishes, so End returns true on its fourth call.
            if (m_wait_cnt_end <= 0)
            {
                PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

                // マスタからオブジェクトを生成
                if (m_is_exist_return_data)
                {
                    // ロード前に戻る情報がある場合のみ
                    PuzzleConfig.LayoutInfo[] layout = GameDataManager.PuzzleConfig.LayoutList;
                    AbstractManager<PuzzleStageController>.GetInstance().BuildPuzzleObject(layout);

                    // The saved state is applied after the objects have just been built from the
                    // layout.
                    puzzle_mgr.RebuildByReturnData(m_return_data);
                }
                else
                {
                    // GameDataManagerからパズルレイアウトを取得
                    PuzzleConfig.LayoutInfo[] layout = GameDataManager.PuzzleConfig.LayoutList;
                    //ステージ生成
                    AbstractManager<PuzzleStageController>.GetInstance().BuildPuzzleObject(layout);

                    //☆ミッション開始
                    PuzzleConfig.ClearInfo clear_info = GameDataManager.PuzzleConfig.GetClearInfo();
                    puzzle_mgr.ReadClearInfo(clear_info, layout);
                }
            }
            else if (m_wait_cnt_end >= 3)
            {
                // Pops the UI state pushed in Begin.
                UIStateController.PopState();

                PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
                // The state is set to Ready only for a fresh start; with return data it is left
                // unchanged here.
                if(!m_is_exist_return_data)
                {
                    puzzle_mgr.SetState(PuzzleManager.State.Ready);
                }

                // The second argument passes whether this start uses return data.
                puzzle_mgr.StartPuzzle(false, m_is_exist_return_data);
                is_ended = true;
            }

            m_wait_cnt_end++;

            return is_ended;
        }
    }// class
}// class
