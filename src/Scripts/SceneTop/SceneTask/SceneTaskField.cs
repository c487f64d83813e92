/*
 * Task for the field scene. Its properties are filled by the title or puzzle task while the old
 * scene is torn down, then copied onto FieldManager in OnCreateScene after the field scene object
 * exists. When leaving the field for a puzzle, it moves stage, mode, replay and item data from the
 * Field parameter into the puzzle task.
 */
using UnityEngine;

//===================================================
// シーンタスク フィールド用
//===================================================
public class SceneTaskField : SceneTaskBase
{
    public int PlayingPhase { get; set; }
    public int SelectObjectID { get; set; }
    public bool IsPrologue { get; set; }
    public bool IsClearStage { get; set; }
    public bool IsShowNotice { get; set; }

    public override void OnDeleteScene(ChangeSceneParamBase _param, SceneTaskBase _next_task)
    {
        ChangeSceneParamField param = _param as ChangeSceneParamField;
        SceneTaskPuzzle task = _next_task as SceneTaskPuzzle;
        // Data is copied only for a Field parameter whose next scene is Puzzle with a puzzle task;
        // the status bar is closed in every case.
        if (param != null && param.next_scene_type == SceneManager.eSceneType.Puzzle && task != null)
        {
            task.StageCategory = param.stg_ctgr;
            task.StageID = param.stg_id;
            task.PuzzleMode = param.play_mode;
            task.ReplayText = param.replay_text;
            task.SubmissionItemIDArray = param.submission_item_id_array;
            task.IsTutorialPlay = param.is_tutorial_play;
        }

        AbstractManager<MenuStatusBar>.GetInstance().Close();
    }

    public override void OnCreateScene(ChangeSceneParamBase _param)
    {
        FieldManager instance = FieldManager.GetInstance();
        instance.IsPrologue = IsPrologue;
        instance.IsClearedStage = IsClearStage;
        // SelectObjectID is handed on as FieldManager's AutoSelectWorldMastersID.
        instance.AutoSelectWorldMastersID = SelectObjectID;
        instance.PlayingPhase = this.PlayingPhase;
        instance.IsShowNotice = this.IsShowNotice;

    }
}
