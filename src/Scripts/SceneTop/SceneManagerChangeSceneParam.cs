/*
 * Parameter objects passed to SceneManager.ChangeScene, which fills in the previous and next scene
 * types itself. The subclass is read by the task of the scene being left, in its OnDeleteScene,
 * and copied into the incoming task; for example ChangeSceneParamField is read by SceneTaskField
 * when the field hands stage data to a puzzle.
 */
using UnityEngine;

//===================================================
// シーンチェンジのパラメータ（基底クラス）
//===================================================
public class ChangeSceneParamBase
{
    /// <summary>
    /// Both default to None and are overwritten by ChangeScene, so callers need not set them.
    /// </summary>
    public SceneManager.eSceneType prev_scene_type = SceneManager.eSceneType.None;
    public SceneManager.eSceneType next_scene_type = SceneManager.eSceneType.None;
}

//===================================================
// シーンチェンジのパラメータ Title用（クラス）
//===================================================
public class ChangeSceneParamTitle : ChangeSceneParamBase
{
    public bool is_first_play;
    public bool is_prologue;
    public StageConfig.eCategory stg_ctgr;
    public int stage_masters_id;
    /// <summary>
    /// Becomes the puzzle task's ReturnData when the title starts a puzzle.
    /// </summary>
    public GameSaveData.PuzzleReturnData return_data = null;
}

//===================================================
// シーンチェンジのパラメータ Field用（クラス）
//===================================================
public class ChangeSceneParamField : ChangeSceneParamBase
{
    public StageConfig.eCategory stg_ctgr;
    public int stg_id;
    public PuzzleConfig.eMode play_mode;
    public string replay_text;
    /// <summary>
    /// Passed through to PuzzleManager as is; null stays null.
    /// </summary>
    public int[] submission_item_id_array = null;
    public bool is_tutorial_play = false;
}

//===================================================
// シーンチェンジのパラメータ Puzzle用（クラス）
//===================================================
public class ChangeSceneParamPuzzle : ChangeSceneParamBase
{
    public StageConfig.eCategory stg_ctgr;
    public int stg_id;
    public bool is_clear;

    /// <summary>
    /// Becomes the field task's SelectObjectID when a puzzle returns to the field.
    /// </summary>
    public int sel_fld_obj_id;
}
