/*
 * Base for scene root components: a derived class keeps one instance by passing its own static
 * field by ref to Awake and OnDestroy, and may override the pre-open and pre-delete coroutines
 * that SceneManager steps through.
 */
using System.Collections;

using UnityEngine;


//===================================================
// シーンオブジェクトの基底クラス
// なるべく今シーン直下の方向け管理クラス
//===================================================
public abstract class SceneBase : MonoBehaviour
{
    protected SceneBase()
    {
    }

    // 本来はプロパティ使いたいが、使っている側が派生クラスを使っていて、ここから設定ができないのでInstanceを参照渡しにしている
    protected bool Awake(ref SceneBase _instance)
    {
        // A second copy destroys its own game object and returns false, so the caller should stop
        // initialising.
        if (_instance != null)
        {
            Destroy(this.gameObject);
            return false;
        }
        _instance = this;
        return true;
    }

    protected void OnDestroy(ref SceneBase _instance)
    {
        _instance = null;
    }

    public virtual IEnumerator OnPreOpenScene()
    {
        yield break;
    }

    public virtual IEnumerator OnPreDeleteScene()
    {
        yield break;
    }
}
