/**
 * @file 
 * @brief ボタン押し込みアニメの実装
 * @date 2014/09/16
 * @note CommonButtonの操作に関して、オブジェクトをスケールすればええやん。という単純さ故の
 * CommonButtonとの密な依存を除去して、それ以外は、CommonButtonだろうが、それ単体だろうが
 * 動作もぐ。というモノを作る。
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(CommonButton))]
[DisallowMultipleComponent]
public class CommonButtonAnimation : CustomMonoBehaviour {
	/********************************************//**
	 * @details   定数
	 ***********************************************/
	#region Define
  public enum eAnim
  {
    /// <summary>
    /// With NONE, or any value not handled in PlayPushAnim, pressing plays nothing.
    /// </summary>
    NONE=0,
    EXPAND,		//!< 拡大
    MOVE,		//!< 移動
    ANIMATION,
  }

  [System.Serializable]
	public class AnimParam
	{
    /// <summary>
    /// Tween time passed to iTween, in seconds.
    /// </summary>
    public float Duration = UIUtility.ANM_TIME_FAST;	//!< アニメーション時間
		/// <summary>
		/// Multiplies the rest scale recorded in Start; 1 gives no visible change.
		/// </summary>
		public float PushScale = 1.2f;	//!< 押し込み拡大率
    /// <summary>
    /// Added to the rest local position recorded in Start in MOVE mode.
    /// </summary>
    public Vector2 PushMove = Vector2.zero;	//!< 押し込み移動量
	}

	#endregion Define

	/********************************************//**
	 * @details   データメンバ
	 ***********************************************/
	#region DataMember
	/********************************************//**
	* @details  パブリック
	************************************************/
	#region SerializeField
	[SerializeField]
	private AnimParam m_AnimParam;	//!< アニメーションパラメータ	
  [SerializeField]
  private eAnim m_anim_type = eAnim.EXPAND;

  [SerializeField]
  private UIPanelUpdater m_PanelUpdater;

  /// <summary>
  /// When true, a new press stops running tweens and snaps back to the rest state before animating.
  /// FormerlySerializedAs keeps values that were saved under the old field name.
  /// </summary>
  [SerializeField]
  [FormerlySerializedAs("m_IsRestart")]
  private bool m_IsPushRestart = true;
	#endregion SerializeField

	/********************************************//**
	* @name         プライベート
	************************************************/
	#region Field
  private Vector3 m_pre_pressed_scale;
  private Vector3 m_pre_pressed_pos;

  private Animation m_animation;
	#endregion Field
	#endregion DataMember

	/********************************************//**
	 * @details   Anim
	 ***********************************************/
	#region Anim
  void Start(){
    // ここで初期スケールを拾っちゃっているので…
    // CachedTransormでは取れなくしてみました。
    // 取得元が信用できない可能性が出てきたため、下手に依存するよりはいいかなと。。。
    this.m_pre_pressed_scale = this.CachedTransform.localScale;
    // The rest values are recorded once; every tween returns to them. If the transform is changed
    // elsewhere after Start, releases still go back to the old values.
    this.m_pre_pressed_pos = this.CachedTransform.localPosition;
    if( m_anim_type == eAnim.ANIMATION ){
      // The Animation component is added only for ANIMATION mode, so m_animation stays null in the
      // other modes. It is left disabled here and handed to AnimationSampler.Play when pressed.
      m_animation = gameObject.AddComponentWithoutDupli<Animation>();
      m_animation.enabled = false;
    }
  }

  public void PlayPushAnim(bool _is_fwd){
    switch( this.m_anim_type ){
    case eAnim.EXPAND:  PlayExpand(_is_fwd);	break;
    case eAnim.MOVE:    PlayMove  (_is_fwd);	break;
    case eAnim.ANIMATION: PlayAnimation(_is_fwd); break;
    }
  }
  private void PlayExpand(bool _is_fwd){
    Vector3 end_scale = this.m_pre_pressed_scale;
    // 押されているかどうか
    if (_is_fwd){
      // Example: rest scale (1,1,1) and PushScale 1.2 give a press target of (1.2,1.2,1.2); a
      // release targets (1,1,1) again.
      end_scale = this.m_pre_pressed_scale * this.m_AnimParam.PushScale;

      // 再Pressのアニメ晒し済みなら、状態を戻しておきたい。
      if( m_IsPushRestart){
        // Stops every iTween on this object, including a release tween that is still running, so
        // the press always grows from the rest scale.
        iTween.Stop(this.gameObject);
        this.CachedTransform.localScale = m_pre_pressed_scale;
      }
    }
    // プレスの解除かプレスの瞬間なので、アニメーション
    iTween.ScaleTo(this.gameObject, end_scale, this.m_AnimParam.Duration);
  }
  private void PlayMove(bool _is_fwd){
    Vector3 end_pos = this.m_pre_pressed_pos;
    // プレスゥされてる？
    if( _is_fwd ){
      // Example: rest position (0,0,0) and PushMove (0,-5) give a press target of (0,-5,0);
      // islocal makes iTween use local position, the same space as the recorded rest value.
      end_pos = this.m_pre_pressed_pos + (Vector3)this.m_AnimParam.PushMove;
      // 再Pressのアニメ晒し済みなら、状態を戻しておきたい。
      if( m_IsPushRestart ){
        iTween.Stop(this.gameObject);
        this.CachedTransform.localPosition = m_pre_pressed_pos;
      }
    }

    // プレスの解除かプレスの瞬間なので、アニメーション
    iTween.MoveTo(this.gameObject, 
			iTween.Hash(
	      "islocal", true,
	      "position", end_pos,
	      "time", this.m_AnimParam.Duration));
  }

  private void PlayAnimation( bool _is_fwd ){
    // When a sampler is returned and a panel updater is set, the panel is asked to refresh for the
    // clip's length, so the panel follows the animated widgets.
    AnimationSampler animation_sampler = AnimationSampler.Play( m_animation, null, _is_fwd, m_IsPushRestart );

    if( ( animation_sampler != null ) && ( m_PanelUpdater != null ) )
    {
      m_PanelUpdater.UpdatePanel( animation_sampler.AnimationLength );
    }
  }
	#endregion Anim
}
