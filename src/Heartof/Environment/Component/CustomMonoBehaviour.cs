/*
 * Base component that looks up its Transform and RectTransform on first access and keeps the
 * references for later reads.
 */
using UnityEngine;

/// <summary>
/// 共通MonoBehaviour
/// Transformなどのコンポーネント参照をキャッシュする
/// </summary>
public class CustomMonoBehaviour : MonoBehaviour
{
	private Transform		m_cached_transform		= null;
	private RectTransform	m_cached_rect_transform	= null;

	/// <summary>
	/// キャッシュしたTransform
	/// </summary>
	public Transform CachedTransform
	{
		get
		{
			if (m_cached_transform == null)
			{
				m_cached_transform = this.transform;
			}
			return m_cached_transform;
		}
	}

	/// <summary>
	/// キャッシュしたRectTransform(無ければnull)
	/// </summary>
	public RectTransform CachedRectTransform
	{
		get
		{
			if (m_cached_rect_transform == null)
			{
				// Without a RectTransform the field stays null, so GetComponent runs again on
				// every access.
				m_cached_rect_transform = GetComponent<RectTransform>();
			}
			return m_cached_rect_transform;
		}
	}

	/// <summary>
	/// 起動処理
	/// </summary>
	protected virtual void Awake()
	{
	}
}
