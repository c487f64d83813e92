/*
 * Applies a serialized width and height each frame, to this object's NGUI widget or, for uGUI, to
 * its RectTransform; children are not covered.
 */
using UnityEngine;

public class AnimSize : AnimBase
{
  // フィールド
  //-----------------------------------------------------------------------
  [SerializeField] private Vector2
      m_Size = Vector2.one;


  // メソッド
  //-----------------------------------------------------------------------
  protected override void AnimNGUI( UIWidget _widget )
  {
    // The size is truncated to whole units, so 100.7 becomes 100.
    _widget.width = (int)m_Size.x;
    _widget.height = (int)m_Size.y;
    return;
  }

  protected override void AnimUGUI( UnityEngine.UI.Graphic _graphic )
  {
    // The graphic argument is not used; the size goes to CachedRectTransform.sizeDelta.
    CachedRectTransform.sizeDelta = m_Size;
    return;
  }
}
