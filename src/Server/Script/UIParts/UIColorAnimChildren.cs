/*
 * Keeps every child UIWidget, inactive ones included, tinted with m_Color. It re-applies the
 * colour in LateUpdate and on inspector edits, but only when the colour differs from the last one
 * applied.
 */
using UnityEngine;

/// <summary>
/// 子のWidgetに色設定するやつ.
/// </summary>
public class UIColorAnimChildren : MonoBehaviour {

	[SerializeField]
	Color m_Color = Color.white;

	UIWidget[] m_child_widgets;

	Color m_old_color = Color.white;

	void Start()
	{
		m_child_widgets = GetComponentsInChildren<UIWidget>(true);
	}

	void OnValidate(){
		ChangeColor(
			GetComponentsInChildren<UIWidget>(true),
			m_Color
		);
	}

	void LateUpdate()
	{
		ChangeColor(
			m_child_widgets,
			m_Color
		);
	}

	/// <summary>
	/// 子供UIWidgetを色変更
	/// </summary>
	void ChangeColor(UIWidget[] _widgets, Color _color)
	{
		// m_old_color starts as white, so while m_Color stays white nothing is applied and the
		// children keep their own colours.
		if (m_old_color == _color || _widgets == null) {
			return ;
		}

		for (int i = 0, imax = _widgets.Length; i < imax; ++i ) {
			_widgets[i].color = m_Color;
		}
		m_old_color = m_Color;
	}
}
