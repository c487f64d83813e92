/*
 * Applies a serialized alpha to the target NGUI widgets or uGUI graphics each frame through the
 * AnimChildrenBase hooks.
 */
using UnityEngine;

public class AnimAlpha : AnimChildrenBase
{
  // フィールド
  //-----------------------------------------------------------------------
  [SerializeField] private float
      m_Alpha = 1.0f;

  // メソッド
  //-----------------------------------------------------------------------
  protected override void AnimNGUI( UIWidget _widget )
  {
    _widget.alpha = m_Alpha;
    return;
  }

  protected override void AnimUGUI( UnityEngine.UI.Graphic _graphic )
  {
    // Color is a struct, so it is copied, changed and written back; only its alpha changes.
    Color color = _graphic.color;
    color.a = m_Alpha;
    _graphic.color = color;

    return;
  }

}
