/*
 * Holds one array of master rows; SearchData returns the first row whose Id matches, or default
 * when the table is null or has no match.
 */
using System.Linq;

public class SimpleMasterData<T> : IConfig where T : IIDHolder
{
	// テーブル
	private T[] m_table;

	public SimpleMasterData()
	{
		m_table = null;
	}

	public T[] Table
	{
		get
		{
			return m_table;
		}

		set
		{
			m_table = value;
		}
	}

	public T SearchData( int _id )
	{
		return m_table != null ? m_table.FirstOrDefault(x => (x.Id == _id)) : default(T);
	}

	public void Unload()
	{
		m_table = null;
	}
}
