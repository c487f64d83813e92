/*
 * Task for the title scene: it acts only on leaving, turning a Title parameter into settings for
 * the next field or puzzle task, and has nothing to configure on creation.
 */
using UnityEngine;

//===================================================
// シーンタスク Title用
//===================================================
public class SceneTaskTitle : SceneTaskBase
{
    public override void OnDeleteScene(ChangeSceneParamBase _param, SceneTaskBase _next_task)
    {
        ChangeSceneParamTitle param = _param as ChangeSceneParamTitle;
        if (param != null && param.next_scene_type == SceneManager.eSceneType.Field)
        {
            SceneTaskField task = _next_task as SceneTaskField;
            if (task != null)
            {
                task.IsPrologue = param.is_prologue;
                // A first play marks nothing as cleared: is_first_play true gives IsClearStage
                // false.
                task.IsClearStage = !param.is_first_play;
                task.IsShowNotice = true;
            }
        }

        SceneTaskPuzzle puzzleTask = _next_task as SceneTaskPuzzle;
        // A puzzle started from the title always runs in PLAY mode with the given category and
        // stage masters id.
        if (param != null && param.next_scene_type == SceneManager.eSceneType.Puzzle && puzzleTask != null)
        {
			puzzleTask.StageCategory = param.stg_ctgr;
			puzzleTask.StageID = param.stage_masters_id;
            puzzleTask.ReturnData = param.return_data;
            puzzleTask.PuzzleMode = PuzzleConfig.eMode.PLAY;
        }
    }

    public override void OnCreateScene(ChangeSceneParamBase _param)
    {
    }
}
