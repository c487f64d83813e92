/*
 * Lets an animation target either its own widget or graphic, or those on all children, inactive
 * ones included. The Find overrides return one component or an array depending on
 * m_IsIncludeChildren. The Execute overrides cast back to the same shape and apply AnimNGUI or
 * AnimUGUI to each element. The overrides are sealed, so subclasses only supply the per-element
 * hooks.
 */
using UnityEngine;

public class AnimChildrenBase : AnimBase
{
  // フィールド
  //-----------------------------------------------------------------------
  [SerializeField] private bool
      m_IsIncludeChildren = false;


  // メソッド
  //-----------------------------------------------------------------------
  protected sealed override object FindNGUIObject()
  {
    object obj;
    // Targets are collected once, at Start: children added later are not animated, and
    // m_IsIncludeChildren must keep its Start value or the casts in the Execute methods fail.
    if( m_IsIncludeChildren )
    {
      obj = GetComponentsInChildren<UIWidget>( true );
    }
    else
    {
      obj = GetComponent<UIWidget>();
    }
    return obj;
  }

  protected sealed override object FindUGUIObject()
  {
    object obj;
    if( m_IsIncludeChildren )
    {
      obj = GetComponentsInChildren<UnityEngine.UI.Graphic>( true );
    }
    else
    {
      obj = GetComponent<UnityEngine.UI.Graphic>();
    }
    return obj;
  }

  protected sealed override void ExecuteAnimNGUI( object _obj )
  {
    if( m_IsIncludeChildren )
    {
      ExecuteAnimChildren<UIWidget>( (UIWidget[])_obj, this.AnimNGUI );
    }
    else
    {
      AnimNGUI( (UIWidget)_obj );
    }
    return;
  }

  protected sealed override void ExecuteAnimUGUI( object _obj )
  {
    if( m_IsIncludeChildren )
    {
      ExecuteAnimChildren<UnityEngine.UI.Graphic>( (UnityEngine.UI.Graphic[])_obj, this.AnimUGUI );
    }
    else
    {
      AnimUGUI( (UnityEngine.UI.Graphic)_obj );
    }
    return;
  }

  private void ExecuteAnimChildren<T>( T[] _objects, System.Action<T> _anim_func)
  {
    if( _objects == null ) { return; }
    int len = _objects.Length;
    for( int i = 0; i < len; ++i ) {
      _anim_func( _objects[i] );
    }
    return;
  }

}
