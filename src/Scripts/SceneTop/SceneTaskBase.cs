/*
 * Base for per-scene tasks: SceneManager stores the scene's pre-delete and pre-open coroutines
 * here, polls them through the OnPre methods each frame, and calls OnDeleteScene and OnCreateScene
 * around teardown and creation.
 */
using System.Collections;

using UnityEngine;


//===================================================
// シーンタスクの基底クラス
//===================================================
public abstract class SceneTaskBase
{
    public IEnumerator PreDeleteItr = null;

    /// <summary>
    /// A missing coroutine counts as done; otherwise each call runs one step and returns true once
    /// MoveNext reports the end.
    /// </summary>
    public virtual bool OnPreDeleteScene()
    {
        if (PreDeleteItr == null)
        {
            return true;
        }
        return !PreDeleteItr.MoveNext();
    }

    public virtual void OnDeleteScene(ChangeSceneParamBase _param, SceneTaskBase _next_task) { }

    public virtual void OnCreateScene(ChangeSceneParamBase _param) { }

    public IEnumerator PreOpenItr = null;

    public virtual bool OnPreOpenScene()
    {
        if (PreOpenItr == null)
        {
            return true;
        }
        return !PreOpenItr.MoveNext();
    }
}
