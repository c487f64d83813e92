/*
 * Shows a "communicating" indicator, either at once or after a delay. State moves from IDLE to
 * PRE_SHOW to SHOWING. While in PRE_SHOW, Update counts the delay down with
 * TimeManager.DeltaRealTime until __Show activates the root. Hide returns any state to IDLE,
 * clears the delay and invokes OnHide.
 */
using System;
using UnityEngine;

public class CommunicatingIcon : AbstractManager<CommunicatingIcon>
{
    [SerializeField] GameObject m_ObjRoot = null;
    [SerializeField] UITexture m_SpriteBack = null;

    float m_show_delay_sec;
    eState m_state;
    Action m_on_hide;

    enum eState
    {
        IDLE,
        PRE_SHOW,
        SHOWING,
    }

    public bool IsBusy
    {
        get
        {
            // Also true while waiting out the delay, before anything is visible.
            return m_state != eState.IDLE;
        }
    }
    public Action OnHide
    {
        get
        {
            return m_on_hide;
        }
        set
        {
            m_on_hide = value;
        }
    }

    void Awake()
    {
        m_show_delay_sec = 0f;
        m_state = eState.IDLE;

        // 表示OFF
        m_ObjRoot.SetActive(false);
    }

    void Start()
    {
        m_SpriteBack.mainTexture = Texture2D.whiteTexture;
    }

    /// <summary>
    /// 表示開始.
    /// </summary>
    /// <param name="_delay">指定時間後に表示開始.</param>
    public void Show(float _delay)
    {
        // A delay of zero or less shows at once. Calling Show again during PRE_SHOW restarts the
        // countdown with the new delay.
        if (_delay <= 0f)
        {
            __Show();
        }
        else
        {
            m_show_delay_sec = _delay;
            m_state = eState.PRE_SHOW;
        }
    }

    void __Show()
    {
        if (m_state == eState.SHOWING)
        {
            return;
        }

        m_ObjRoot.SetActive(true);
        m_state = eState.SHOWING;
    }

    /// <summary>
    /// 表示終了.
    /// </summary>
    public void Hide()
    {
        // Hiding during PRE_SHOW cancels the pending show and still fires OnHide. Hiding while
        // IDLE does nothing.
        if (m_state == eState.IDLE)
        {
            return;
        }

        m_ObjRoot.SetActive(false);
        m_show_delay_sec = 0f;
        m_state = eState.IDLE;

        if (OnHide != null)
        {
            OnHide();
        }
    }

    void Update()
    {
        switch (m_state)
        {
            case eState.PRE_SHOW:
                UpdatePreShow();
                break;
        }
    }

    void UpdatePreShow()
    {
        if (m_show_delay_sec <= 0f)
        {
            return;
        }

        // 表示ディレイ更新.
        m_show_delay_sec -= TimeManager.DeltaRealTime;
        if (m_show_delay_sec <= 0f)
        {
            __Show();
        }
    }
}
