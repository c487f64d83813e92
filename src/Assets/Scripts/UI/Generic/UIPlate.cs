/*
 * A plate opened and closed by setting the Animator's "State" integer: 1 opens it and 2 closes it.
 * OnButtonClickClose closes it only when the Touch flag is set. OnFinishedClose, when it is
 * called, first invokes OnClosed and then destroys or deactivates the object, depending on
 * m_IsAutoDelete. Other plates chain their sequences through OnClosed.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(ScreenCollider2D))]
[RequireComponent(typeof(CommonButton))]
public class UIPlate : MonoBehaviour
{
    [Flags]
    public enum eCloseCondition
    {
        None = 0,
        Touch = 1 << 0,
        Time = 1 << 1,

        Both = Touch | Time,
    }

    //-------------------------------
    // public.
    public Action OnClosed { get; set; }

    //-------------------------------
    // private.
    [SerializeField]
    eCloseCondition m_CloseCond = eCloseCondition.None;
    [SerializeField]
    bool m_IsAutoDelete = false;

    Animator m_animator = null;

    static private int ANM_ID_STATE = Animator.StringToHash("State");

    static private int ANM_VALUE_OPEN = 1;
    static private int ANM_VALUE_CLOSE = 2;

    //------------------------------.
    // privateメソッド

    Animator GetAnimator()
    {
        // Lazy lookup, so Open or Close also works when called before Awake.
        if (m_animator == null)
        {
            m_animator = GetComponent<Animator>();
        }

        return m_animator;
    }

    void Awake()
    {
        GetAnimator();
    }

    void OnButtonClickClose(CommonButton.ClickArg _arg)
    {
        // Tests the Touch bit, so Both also closes on touch.
        if ((m_CloseCond & eCloseCondition.Touch) > 0)
        {
            Close();
        }
    }

    void OnFinishedOpen()
    {
    }

    void OnFinishedClose()
    {
        // OnClosed runs before the object is destroyed or deactivated, so a handler can still open
        // the next plate.
        if (OnClosed != null)
        {
            OnClosed();
        }

        if (m_IsAutoDelete)
        {
            Destroy(this.gameObject);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void Open()
    {
        Animator animator = GetAnimator();
        // Without an Animator, Open returns early and leaves the object's active state as it was.
        // Close likewise does nothing, so the close finish that fires OnClosed is never reached.
        if (animator == null)
        {
            // 存在しない.
            return;
        }

        // The object is activated before the State is set, so the Animator is running when it
        // receives the open value.
        this.gameObject.SetActive(true);

        animator.SetInteger(ANM_ID_STATE, ANM_VALUE_OPEN);
    }

    public void Close()
    {
        Animator animator = GetAnimator();
        if (animator == null)
        {
            // 存在しない.
            return;
        }

        animator.SetInteger(ANM_ID_STATE, ANM_VALUE_CLOSE);
    }
}
