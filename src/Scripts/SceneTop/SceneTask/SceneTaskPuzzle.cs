/*
 * Task for the puzzle scene. Its properties are filled by the title or field task during teardown
 * of the old scene, then copied onto PuzzleManager once the puzzle scene object exists. On
 * leaving, it saves and, when the next scene is the field, hands over the selected object, the
 * clear flag and a playing phase.
 */
using UnityEngine;

//===================================================
// シーンタスク Puzzle用
//===================================================
public class SceneTaskPuzzle : SceneTaskBase
{
    public StageConfig.eCategory StageCategory { get; set; }
    public int StageID { get; set; }
    public PuzzleConfig.eMode PuzzleMode { get; set; }
    public string ReplayText { get; set; }
    public int[] SubmissionItemIDArray { get; set; }
    public bool IsTutorialPlay { get; set; }
    public GameSaveData.PuzzleReturnData ReturnData { get; set; }

    /// <summary>
    /// The save runs first and on every exit, whatever the next scene is.
    /// </summary>
    public override void OnDeleteScene(ChangeSceneParamBase _param, SceneTaskBase _next_task)
    {
        // パズルの情報をセーブしてから削除
        SaveData.Save(true);

        ChangeSceneParamPuzzle param = _param as ChangeSceneParamPuzzle;
        if (param != null && _param.next_scene_type == SceneManager.eSceneType.Field)
        {
            SceneTaskField task = _next_task as SceneTaskField;
            if (task != null)
            {
                task.SelectObjectID = param.sel_fld_obj_id;
                task.IsClearStage = param.is_clear;

                // Only normal stages set PlayingPhase, from the Id of the stage data found for
                // StageID, or 0 when none is found; for other categories the fresh field task
                // keeps its default of 0.
                if( StageCategory == StageConfig.eCategory.NORMAL )
                {
                    WorldMasters data = GameDataManager.StageConfig.SeachStageDataFromNormalStageMastersID(StageID);
                    task.PlayingPhase = (data != null) ? data.Id : 0;
                }
            }
        }

        AbstractManager<MenuStatusBar>.GetInstance().Close();
    }

    public override void OnCreateScene(ChangeSceneParamBase _param)
    {
        // A StageID of 0 means no previous task filled it in; it falls back to normal stage 1.
        if (StageID == 0) {
            StageCategory = StageConfig.eCategory.NORMAL;
            StageID = 1;
        }

        PuzzleManager instance = PuzzleManager.GetInstance();

        instance.Mode = PuzzleMode;
        instance.IsTutorialPlay = IsTutorialPlay;
        instance.ReplayText = ReplayText;

        instance.SetStage(StageCategory, StageID);
        instance.SubmissionItemIDArray = SubmissionItemIDArray;
        instance.ReturnData = ReturnData;
    }
}
