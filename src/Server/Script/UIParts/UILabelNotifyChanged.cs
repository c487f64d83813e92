/*
 * A UILabel that, after NGUI's own MarkAsChanged, invokes the single OnMarkAsChanged callback;
 * UILabelShadowOutline uses this to resync its shadow.
 */
using UnityEngine;

/// <summary>
/// 通知付きのラベルコンポーネント
/// </summary>
public class UILabelNotifyChanged : UILabel {

	public delegate void OnChanged();

	bool	m_is_changed;
	Color	m_color;

	public OnChanged OnMarkAsChanged { set; get; }

	protected override void OnStart()
	{
		base.OnStart ();

		m_color = this.color;
	}

	public override void MarkAsChanged(){
		
		base.MarkAsChanged ();

		if (OnMarkAsChanged != null) {
			OnMarkAsChanged();
		}

	}
}
