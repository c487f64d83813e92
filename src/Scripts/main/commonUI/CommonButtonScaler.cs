/**
 * @file 
 * @brief ボタンオブジェクトを親制御外のスケール情報に均一にしてしまう機能
 * @date 2014/09/09
 */

using UnityEngine;

[RequireComponent(typeof(CommonButton))]
[DisallowMultipleComponent]
public class CommonButtonScaler : CustomMonoBehaviour {
	/************************************************/
	#region DataDefine
	/************************************************/
  [SerializeField]
  private BoxCollider2D m_ColliderButton;

  [SerializeField]
  private UISprite m_SpriteButton;

  [SerializeField]
  private UILabel m_LabelButton;

	[SerializeField]
	private Vector2 m_BlankSize = new Vector2(35f,35f);

  
  /// <summary>
  /// Runs once. If any of the three references is missing, it returns early and the component stays
  /// on the object.
  /// </summary>
  void Start(){
    if( m_ColliderButton == null 
     || m_LabelButton == null 
     || m_SpriteButton == null ) return;

    // BoxCollider2D is padded by BlankSize on each side. Example: a 100x40 label with a 35x35
    // blank gives a 170x110 sprite, and the collider takes the sprite's size.
    Vector2 label_size = new Vector2(m_LabelButton.width, m_LabelButton.height) + 2.0f * m_BlankSize;
    m_SpriteButton.width  = (int)label_size.x;
    m_SpriteButton.height = (int)label_size.y;
    m_ColliderButton.size = m_SpriteButton.localSize;

    // Removes only this component after sizing, so later label changes do not resize the button.
    Destroy(this);

  }

	#endregion DataDefine	
}
