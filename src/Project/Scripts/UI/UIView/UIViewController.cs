/*
 * Base class for views that animate in and out over several frames. Show activates the object and
 * sets a flag, so Update calls ShowUpdate every frame with the frame's delta time. When its
 * animation ends, the subclass calls ShowFinish, which clears the flag and runs the stored
 * callback once. Hide works the same way through HideUpdate and HideFinish, and HideFinish also
 * deactivates the object.
 */
using UnityEngine;

/// <summary>
/// UIの抽象クラス.
/// アニメーション以外の実装、固定操作や表示物を実装するのはリスポンシビリティ違反な気がするので避ける.
/// </summary>
public abstract class UIViewController : MonoBehaviour
{
    public delegate void FinishedShowDelegate();
    public delegate void FinishedHideDelegate();
    protected FinishedShowDelegate finishedShowEvent;
    protected FinishedHideDelegate finishedHideEvent;

    protected bool isShowEvent;
    protected bool isHideEvent;

    protected float elapsedTime;
    protected int hashTag;

    protected bool IsAnimation
    {
        get
        {
			return (isShowEvent || isHideEvent);
        }
    }

    public int HashTag
    {
        get
        {
            return hashTag;
        }
    }

    protected virtual void Awake()
    {
        isShowEvent = false;
        isHideEvent = false;

        finishedShowEvent = null;
        finishedHideEvent = null;

        elapsedTime = 0.0f;
    }

    protected virtual void Start()
    {
        // An object that has not been shown by the time Start runs begins hidden; calling Show
        // before Start keeps it visible.
        if (!isShowEvent)
        {
            this.gameObject.SetActive(false);
        }
    }

    protected abstract void ShowUpdate(float deltaTime);
    protected abstract void HideUpdate(float deltaTime);

    public virtual void Show(FinishedShowDelegate finishedEvent, int hashTag = 0)
    {
        gameObject.SetActive(true);

        this.finishedShowEvent = finishedEvent;
        this.isShowEvent = true;
        this.hashTag = hashTag;
    }

    public virtual void Hide(FinishedHideDelegate finishedEvent, int hashTag = 0) 
    {
        // Clearing the show flag stops a running show animation without running its callback, and
        // Update switches to HideUpdate.
        isShowEvent = false;

        this.finishedHideEvent = finishedEvent;
        this.isHideEvent = true;
        this.hashTag = hashTag;
    }

    protected void ShowFinish()
    {
        this.isShowEvent = false;
        if(this.finishedShowEvent != null)
        {
            this.finishedShowEvent();
        }

        this.finishedShowEvent = null;
    }

    protected void HideFinish()
    {
        this.isHideEvent = false;
        // The object is deactivated before the callback runs, so the callback sees it inactive and
        // can show it again.
        this.gameObject.SetActive(false);
        if (this.finishedHideEvent != null)
        {
            this.finishedHideEvent();
        }

        this.finishedHideEvent = null;

    }

    protected virtual void OnAlwaysUpdate() { }
    protected virtual void OnUpdate() { }

    void Update()
    {
        OnAlwaysUpdate();

        if (isShowEvent)
        {
            ShowUpdate(Time.deltaTime);            
        }

        if (isHideEvent)
        {
            HideUpdate(Time.deltaTime);
        }

        OnUpdate();
    }
}
