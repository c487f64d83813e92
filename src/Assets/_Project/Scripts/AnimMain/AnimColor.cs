/*
 * Applies a serialized color, alpha included, to the target NGUI widgets or uGUI graphics each
 * frame.
 */
using UnityEngine;

public class AnimColor : AnimChildrenBase
{
  // フィールド
  //-----------------------------------------------------------------------
  [SerializeField] private Color
      m_Color = Color.white;


  // メソッド
  //-----------------------------------------------------------------------
  protected override void AnimNGUI( UIWidget _widget )
  {
    _widget.color = m_Color;
    return;
  }

  protected override void AnimUGUI( UnityEngine.UI.Graphic _graphic )
  {
    // The whole color is replaced, so an alpha set elsewhere on this graphic is overwritten.
    _graphic.color = m_Color;
    return;
  }
}
