/*
 * Relays the NGUI press, drag and scroll events that reach this object to the assigned
 * UIDragScrollView. Each handler does nothing while no target is assigned.
 */
using UnityEngine;

/// <summary>
/// ドラッグ可能なスクロールビューを生成するコンポーネント
/// ※NGUIのUIDragScrollView/UIDraggablePanel/UIScrollBarの組み合わせによる
///   スクロールビューを生成するコンポーネント
/// </summary>
public class DraggableContent : MonoBehaviour
{
	[SerializeField]
	UIDragScrollView m_DragScrollView = null;

	/// <summary>
	/// ドラッグスクロールプロパティ
	/// </summary>
	public UIDragScrollView DragScrollView
	{
		get
		{
			return m_DragScrollView;
		}
		set
		{
			m_DragScrollView = value;
		}
	}

	void OnPress(bool pressed)
	{
		if( m_DragScrollView == null ){
			return ;
		}
		// SendMessage calls the method of that name on every script on the target's GameObject.
		m_DragScrollView.SendMessage("OnPress", pressed );
	}

	void OnDrag(Vector2 delta)
	{
		if( m_DragScrollView == null ){
			return ;
		}

		m_DragScrollView.SendMessage("OnDrag", delta);
	}

	void OnScroll(float delta)
	{
		if( m_DragScrollView == null ){
			return ;
		}
		m_DragScrollView.SendMessage("OnScroll", delta);
	}
}
