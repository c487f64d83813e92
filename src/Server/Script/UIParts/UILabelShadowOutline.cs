/*
 * Mirrors a base label into a shadow UILabel drawn one depth lower, and re-copies its settings
 * whenever the base label reports MarkAsChanged. When fields are unset, Start takes the base label
 * from this object and the shadow from a direct child named shadow, then hooks the callback and
 * syncs once. Each sync copies the base label's font, text, layout and effects, then applies this
 * component's colour, offset and effect settings on top.
 */
using UnityEngine;

/// <summary>
/// 影付きラベルコンポーネント
/// </summary>
[ExecuteInEditMode]
public class UILabelShadowOutline : MonoBehaviour
{
	[SerializeField]
	[Header("影ラベルのエフェクト設定")]
	UILabel.Effect m_Effect;

	/// <summary>BaceのUILabel</summary>
	[SerializeField]
	UILabelNotifyChanged m_base_label;

	/// <summary>ShadowのUILabel</summary>
	[SerializeField]
	UILabel m_shadow_label;

	/// <summary>影のテキストの表示の色</summary>
	[Header("影ラベルの設定")]
	[SerializeField]
	Color m_Color = new Color( Color.black.r, Color.black.g, Color.black.b, Color.black.a);
	/// <summary>影のテキストの位置アジャスト </summary>
	[SerializeField]
	Vector2 m_Distance = new Vector2(1.0f ,1.0f);
	/// <summary>縁取りの色</summary>
	[SerializeField]
	Color m_EffectColor = new Color( Color.black.r, Color.black.g, Color.black.b, Color.black.a);
	/// <summary>縁取りの位置アジャスト </summary>
	[SerializeField]
	Vector2 m_EffectDistance = new Vector2(1.0f ,1.0f);

	static readonly string SHADOW_NAME = "shadow";

	void Start()
	{
		if( m_base_label == null ){
			// なければ自分を参照しておく.
			m_base_label = GetComponent<UILabelNotifyChanged>();  
		}
		
		// 影テキストのGOを探しとく.
		if (m_shadow_label == null) {
			Transform shadow_tr = this.transform.FindChild(SHADOW_NAME);
			m_shadow_label = shadow_tr.GetComponent<UILabel>();
		}

		if (m_base_label != null) {
			// This assignment replaces any callback already on that label, so only one shadow can
			// follow it.
			m_base_label.OnMarkAsChanged = Reflesh;
			Reflesh ();
		}
		
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Reflesh ()
	{
		CopyBaseParameter(m_base_label, m_shadow_label);
		UpdateShadowParameter();
		return ;
	}

	/// <summary>
	/// ベースラベルのコンポーネント情報をコピー
	/// </summary>
	/// <param name="_src"></param>
	/// <param name="_dest"></param>
	void CopyBaseParameter(UILabel _src, UILabel _dest)
	{
		if (_src == null || _dest == null) { return ; }

		// 最低限が反映.
		_dest.bitmapFont	= _src.bitmapFont;
		_dest.material		= _src.material;
		_dest.fontStyle		= _src.fontStyle;
		_dest.fontSize		= _src.fontSize;
		_dest.text			= _src.text;
		_dest.overflowMethod = _src.overflowMethod;
		_dest.alignment		= _src.alignment;
		_dest.keepCrispWhenShrunk = _src.keepCrispWhenShrunk;
		_dest.applyGradient	= _src.applyGradient;
		_dest.gradientTop	= _src.gradientTop;
		_dest.gradientBottom = _src.gradientBottom;
		_dest.effectStyle	= _src.effectStyle;
		_dest.effectColor	= _src.effectColor;
		_dest.spacingX		= _src.spacingX;
		_dest.spacingY		= _src.spacingY;
		_dest.maxLineCount	= _src.maxLineCount;
		_dest.pivot			= _src.pivot;
		_dest.aspectRatio	= _src.aspectRatio;
		_dest.width			= _src.width;
		_dest.height		= _src.height;
		// One depth below the base, so the shadow renders behind it.
		_dest.depth			= _src.depth - 1;

		// 影追加なので.
		if (_dest.effectStyle == UILabel.Effect.Shadow) {
			_dest.effectStyle = UILabel.Effect.Outline;
		}
	}

	/// <summary>
	/// 子供UILabelに影パラメータを更新する
	/// </summary>
	void UpdateShadowParameter()
	{
		// The shadow's colour comes from m_Color, not from the base label.
		m_shadow_label.color		= m_Color;
		// The y offset is negated: the default (1, 1) places the shadow one unit right and one
		// unit down and keeps its z.
		m_shadow_label.cachedTransform.localPosition		= new Vector3( m_Distance.x,	-m_Distance.y,	m_shadow_label.cachedTransform.localPosition.z );
		// Overrides the effect style that was copied from the base label.
		m_shadow_label.effectStyle	= m_Effect;
		m_shadow_label.effectColor  = m_EffectColor;
		m_shadow_label.effectDistance = m_EffectDistance;
	}
}
