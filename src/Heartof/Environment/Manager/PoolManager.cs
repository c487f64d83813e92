using System.Collections.Generic;

/// <summary>
/// オブジェクトプール
/// </summary>
/// <typeparam name="T">プールするオブジェクトの型</typeparam>
public class PoolManager<T> where T : class
{
	/// <summary>プール中のオブジェクト</summary>
	private List<T>	m_pool_list	= new List<T>();

	/// <summary>
	/// プールにオブジェクトが追加された時のイベント
	/// </summary>
	public System.Action<T> OnAdd { get; set; }

	/// <summary>
	/// プールにオブジェクトを追加
	/// </summary>
	/// <param name="_obj">追加するオブジェクト</param>
	public void AddObjectToPool(T _obj)
	{
		if (_obj == null || m_pool_list.Contains(_obj))
		{
			return;
		}
		m_pool_list.Add(_obj);

		if (OnAdd != null)
		{
			OnAdd(_obj);
		}
	}

	/// <summary>
	/// プールからオブジェクトを取り出す
	/// </summary>
	/// <returns>取り出したオブジェクト(空ならnull)</returns>
	public T ReleaseObjectFromPool()
	{
		int cnt = m_pool_list.Count;
		if (cnt <= 0)
		{
			return null;
		}
		T obj = m_pool_list[cnt - 1];
		m_pool_list.RemoveAt(cnt - 1);
		return obj;
	}
}
