/*
 * Wraps a fixed-size two-dimensional array indexed as [y, x], with height as the first dimension.
 * Reads outside the bounds return default(T) and writes outside are dropped, so callers can probe
 * neighbours without range checks.
 */
using System.Collections.Generic;

/// <summary>
/// 2次元テーブル（[y, x] で引く盤面）
/// </summary>
public class Table<T>
{
	//========================================
	// メンバ変数
	//----------------------------------------
	private T[,]	m_table;	//!< 要素

	//========================================
	// 初期化
	//----------------------------------------
	public Table( int _height, int _width )
	{
		// Negative sizes throw; zero sizes give a table where every position is out of range.
		m_table = new T[ _height, _width ];
	}

	// 全要素を既定値に戻す
	public void Clear()
	{
		System.Array.Clear( m_table, 0, m_table.Length );
	}

	//========================================
	// 範囲チェック
	//----------------------------------------
	public bool IsExistElement( IntVector2 _area )
	{
		// IntVector2 is read as y then x to match the [y, x] layout.
		return IsExistElement( _area.y, _area.x );
	}

	public bool IsExistElement( int _y, int _x )
	{
		return 0 <= _y && _y < m_table.GetLength( 0 ) && 0 <= _x && _x < m_table.GetLength( 1 );
	}

	//========================================
	// 取得・設定（範囲外の取得は既定値、設定は無視）
	//----------------------------------------
	public T GetData( IntVector2 _area )
	{
		return GetData( _area.y, _area.x );
	}

	public T GetData( int _y, int _x )
	{
		return IsExistElement( _y, _x ) ? m_table[ _y, _x ] : default( T );
	}

	public void SetData( T _data, IntVector2 _area )
	{
		SetData( _data, _area.y, _area.x );
	}

	public void SetData( T _data, int _y, int _x )
	{
		if( IsExistElement( _y, _x ) ) {
			m_table[ _y, _x ] = _data;
		}
	}

	// 全要素（y, x の順）
	public IEnumerable<T> GetTable()
	{
		// Row by row: with height 2 and width 3 the order is [0,0], [0,1], [0,2], [1,0], [1,1],
		// [1,2].
		foreach( T data in m_table ) {
			yield return data;
		}
	}
}
