/*
 * Base component that copies values from a subclass onto a UI element of this object every
 * LateUpdate. Start calls Setup once, which finds a target for the NGUI or uGUI type chosen in
 * m_Type and binds the matching Execute method; if no target is found, nothing runs. Subclasses
 * override the Find methods to change what is targeted, and AnimNGUI or AnimUGUI to apply their
 * values.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class AnimBase : CustomMonoBehaviour
{
    // フィールド
    //-----------------------------------------------------------------------
    [SerializeField] private eUIType m_Type = 0;

    // クラス
    //-----------------------------------------------------------------------
    public enum eUIType
    {
        NGUI = 0,
        UGUI,
    };

    private delegate void AnimFunc( object _obj );
    /// <summary>
    /// Holds a single component, or an array when AnimChildrenBase collects children; the bound
    /// function casts it back.
    /// </summary>
    private object m_object = null;
    private AnimFunc m_anim_func = null;


    // メソッド
    //-----------------------------------------------------------------------
    void Start()
    {
        Setup();
    }

    private void Setup()
    {
        // m_Type is read only here, at Start, so changing it later does not change the bound
        // function.
        switch( m_Type ) {
            case eUIType.NGUI: {
                    m_object = FindNGUIObject();
                    m_anim_func = (m_object != null) ? new AnimFunc( ExecuteAnimNGUI ) : null;
                }
                break;
            case eUIType.UGUI:
                {
                    m_object = FindUGUIObject();
                    m_anim_func = (m_object != null) ? new AnimFunc( ExecuteAnimUGUI ) : null;
                }
                break;
        }

        return;
    }

    protected virtual object FindNGUIObject() {
        UIWidget obj = GetComponent<UIWidget>();
        return obj;
    }

    protected virtual object FindUGUIObject()
    {
        UnityEngine.UI.Graphic obj = GetComponent<UnityEngine.UI.Graphic>();
        return obj;
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame; with ExecuteInEditMode it also runs in the
    /// editor.
    /// </summary>
    void LateUpdate()
    {
        ExecuteAnim();
    }

    private void ExecuteAnim()
    {
        if( m_anim_func != null ) {
            m_anim_func( m_object );
        }

        return;
    }

    protected virtual void ExecuteAnimNGUI( object _obj )
    {
        AnimNGUI( (UIWidget)_obj );
    }

    protected virtual void ExecuteAnimUGUI( object _obj )
    {
        AnimUGUI( ( UnityEngine.UI.Graphic )_obj );
    }

    protected virtual void AnimNGUI( UIWidget _widget )
    {
    }

    protected virtual void AnimUGUI( UnityEngine.UI.Graphic _graphic )
    {
    }
}
