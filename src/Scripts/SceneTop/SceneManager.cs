/*
 * Drives scene changes as a state machine that Update advances once per frame. ChangeScene records
 * the previous and next scene types, builds the next scene's task, starts a fade-out and blocks
 * all UI. The states then wait for the fade, run the old scene's pre-delete coroutine, let the old
 * task hand data to the new one and destroy the old root, free memory and load the prefab named
 * "Scene" plus the type, instantiate it and let the new task configure it, run its pre-open
 * coroutine, and fade in. The fade-in callback returns to Idle and re-enables UI.
 */
using System;
using UnityEngine;

//===================================================
// シーン管理クラス
//===================================================
public class SceneManager : AbstractManager<SceneManager>
{
    /// <summary>
    /// None marks that no scene has loaded yet. The names feed GetResSceneName, so renaming one
    /// changes which resource is loaded.
    /// </summary>
    public enum eSceneType
    {
        None = -1,

        Title,
        Field,
        Puzzle,

        Num
    }

    //===================================================
    enum eState
    {
        Idle = 0,

        PreDeleteScene,
        DeleteScene,
        PreLoadScene,
        LoadScene,
        CreateScene,
        PreOpenScene,
        OpenScene
    }

    /// <summary>
    /// In Idle, Update does nothing; every other state runs its handler each frame until it moves
    /// on.
    /// </summary>
    private eState m_state = eState.Idle;

    public void ChangeScene(eSceneType _type, ChangeSceneParamBase _param = null)
    {
        // A request made while a change is running is dropped, not queued.
        if (m_is_changing) { return; }

        m_change_param = _param;
        if (m_change_param == null)
        {
            m_change_param = new ChangeSceneParamBase();
        }
        // On the first change this is None, as no scene has been created yet.
        m_change_param.prev_scene_type = m_cur_scene_type;
        m_change_param.next_scene_type = _type;

        m_is_changing = true;

        m_next_scene_task = GetSceneTask(_type);

        // Skipped when the screen is already faded out, so no second fade-out starts.
        if (!FadeManager.IsFadedOut())
        {
            FadeManager.FadeOut(null);
        }

        ChangeState(eState.PreDeleteScene);

        // UI操作
        AbstractManager<UIStateController>.GetInstance().SetEnableIgnoreAllUI();
    }

    private SceneTaskBase GetSceneTask(eSceneType _type)
    {
        SceneTaskBase task = null;
        // Title, Field and Puzzle each get a fresh task; any other value gives null.
        switch (_type)
        {
            case eSceneType.Title:
                task = new SceneTaskTitle();
                break;
                
            case eSceneType.Field:
                task = new SceneTaskField();
                break;

            case eSceneType.Puzzle:
                task = new SceneTaskPuzzle();
                break;
        }
        return task;
    }

    private void UpdatePreDeleteScene()
    {
        // Teardown waits until the fade-out finishes, so the old scene is hidden first.
        if (FadeManager.IsFading()) { return; }

        if (m_cur_scene != null && m_cur_scene_task != null)
        {
            // Only the coroutine object is made here; DeleteScene then steps it one MoveNext per
            // frame.
            m_cur_scene_task.PreDeleteItr = m_cur_scene.OnPreDeleteScene();
        }

        ChangeState(eState.DeleteScene);
    }

    private void UpdateDeleteScene()
    {
        if (m_cur_scene_task != null)
        {
            // The old scene stays until its pre-delete coroutine has finished.
            bool is_end = m_cur_scene_task.OnPreDeleteScene();
            if (!is_end) { return; }
        }

        if (m_cur_scene_obj != null)
        {
            if (m_cur_scene_task != null)
            {
                // Runs before Destroy, so the old task can copy its parameter data into the next
                // task while the old scene still exists; the UI state pop below matches the push
                // done on create.
                m_cur_scene_task.OnDeleteScene(m_change_param, m_next_scene_task);

                // ステート削除
                UIStateController.PopState();
            }

            GameObject.Destroy(m_cur_scene_obj);
            m_cur_scene_obj = null;
        }

        ChangeState(eState.PreLoadScene);
    }

    /// <summary>
    /// Runs in a single frame: frees unused assets, forces a garbage collection and clears expired
    /// SNS cache while no scene object exists, then starts loading the next scene and keeps the
    /// handle that LoadScene polls.
    /// </summary>
    private void UpdatePreLoadScene()
    {
        {
            // リソースアンロード
            Resources.UnloadUnusedAssets();

            // ガベージコレクト
            System.GC.Collect();

            // キャッシュクリア
            SNS.SNSConnector.GetInstance().UnloadExpiredCache();
        }

        // ロードステートに移行
        m_res_scene_hdl = GameResourceManager.Load(eResType.Scene, GetResSceneName(m_change_param.next_scene_type), eResGroup.None, null);
        ChangeState(eState.LoadScene);

        // Menu layers of the old scene are cleared before the new one appears.
        AbstractManager<MenuManager>.GetInstance().ClearLayer();
    }

    private void UpdateLoadScene()
    {
        if (GameResourceManager.IsLoaded(m_res_scene_hdl))
        {
            ChangeState(eState.CreateScene);
        }
    }

    private void UpdateCteateScene()
    {
        m_cur_scene_obj = GameResourceManager.CreateObject(m_res_scene_hdl);
        GameResourceManager.Unload(m_res_scene_hdl);
        if (m_cur_scene_obj == null) { return; }

        // The SceneBase may sit on the root or on any child; it supplies the pre-open coroutine
        // below.
        m_cur_scene = m_cur_scene_obj.GetComponentInChildren<SceneBase>();

        // The current type changes only here, so CurrentScene still reports the old scene for most
        // of the transition.
        m_cur_scene_type = m_change_param.next_scene_type;

        // The UI state is pushed only when a task exists, matching the pop in DeleteScene, which
        // also needs a task.
        if (m_next_scene_task != null)
        {
            // ステート追加
            UIStateController.PushState();

            m_next_scene_task.OnCreateScene(m_change_param);
        }

        // The new task becomes current and the next slot is cleared for the following change.
        m_cur_scene_task = m_next_scene_task;
        m_next_scene_task = null;
        m_cur_scene_task.PreOpenItr = m_cur_scene.OnPreOpenScene();

        ChangeState(eState.PreOpenScene);
    }

    private void UpdatePreOpenScene()
    {
        // The pre-open coroutine is stepped once per frame; the scene stays faded out until it
        // ends.
        bool is_end = m_cur_scene_task.OnPreOpenScene();
        if (is_end)
        {
            ChangeState(eState.OpenScene);
        }
    }

    private void UpdateOpenScene()
    {
        if (FadeManager.IsFading()) { return; }

        // フェードインする。
        FadeManager.FadeIn(() =>
        {
            // The flag is cleared only once the fade-in completes, so ChangeScene is ignored until
            // the whole transition is done.
            m_is_changing = false;
            ChangeState(eState.Idle);

            // UI操作
            AbstractManager<UIStateController>.GetInstance().SetDisableIgnoreAllUI();
        });
    }

    private GameObject m_cur_scene_obj = null;
    public eSceneType CurrentScene { get { return m_cur_scene_type; } }

    private SceneBase m_cur_scene = null;
    private SceneTaskBase m_cur_scene_task = null;
    private SceneTaskBase m_next_scene_task = null;
    private ChangeSceneParamBase m_change_param;

    /// <summary>
    /// Handle from GameResourceManager.Load, used to poll, instantiate and unload the scene
    /// resource.
    /// </summary>
    private int m_res_scene_hdl;

    eSceneType m_cur_scene_type = eSceneType.None;

    private bool m_is_changing = false;

    //===================================================
    void Start()
    {
    }

    void Update()
    {
        switch (m_state)
        {
            case eState.PreDeleteScene: UpdatePreDeleteScene(); break;
            case eState.DeleteScene: UpdateDeleteScene(); break;
            case eState.PreLoadScene: UpdatePreLoadScene(); break;
            case eState.LoadScene: UpdateLoadScene(); break;
            case eState.CreateScene: UpdateCteateScene(); break;
            case eState.PreOpenScene: UpdatePreOpenScene(); break;
            case eState.OpenScene: UpdateOpenScene(); break;
        }
    }

    /// <summary>
    /// Only the state is set; its handler runs on the next Update, so each step takes at least one
    /// frame.
    /// </summary>
    private void ChangeState(eState _state)
    {
        m_state = _state;
    }

    /// <summary>
    /// For example, Field gives "SceneField".
    /// </summary>
    private string GetResSceneName(eSceneType _type)
    {
        return "Scene" + _type.ToString();
    }
}
