/*
 * Holds one value tagged as int, float, bool or string, or as unset, in a separate field for each
 * type, and converts between types on read. String values are parsed with the invariant culture,
 * falling back from int to float to bool. Reading an unset value gives 0, false, an empty string
 * or null.
 */
using System.Globalization;

//================================================================================
// スクリプト引数・パラメータ用の型付き値
// MsgPackで保存するので、値は型ごとのフィールドで持つ（object型のメンバは持たない）
//================================================================================
public class CValue
{
	//============================================================
	// 定数
	//============================================================
	private enum eType
	{
		NONE = 0,
		INT,
		FLOAT,
		BOOL,
		STRING,
	}

	//============================================================
	// メンバー変数宣言
	//============================================================
	private eType	m_type;
	private int		m_int;
	private float	m_float;
	private bool	m_bool;
	private string	m_string;

	//============================================================
	// 初期化処理
	//============================================================
	public CValue()					{ m_type = eType.NONE; }
	public CValue(int _val)			{ SetValue(_val); }
	public CValue(float _val)		{ SetValue(_val); }
	public CValue(bool _val)		{ SetValue(_val); }
	public CValue(string _val)		{ SetValue(_val); }
	public CValue(CValue _src)
	{
		// A null source leaves the copy unset.
		if( _src == null ) return;
		m_type		= _src.m_type;
		m_int		= _src.m_int;
		m_float		= _src.m_float;
		m_bool		= _src.m_bool;
		m_string	= _src.m_string;
	}

	//============================================================
	// セッター
	//============================================================
	public void SetValue(int _val)		{ m_type = eType.INT;		m_int = _val; }
	public void SetValue(float _val)	{ m_type = eType.FLOAT;		m_float = _val; }
	public void SetValue(bool _val)		{ m_type = eType.BOOL;		m_bool = _val; }
	public void SetValue(string _val)	{ m_type = eType.STRING;	m_string = _val; }

	//============================================================
	// ゲッター（型が違っても変換して返す）
	//============================================================
	public int GetIntValue()
	{
		switch( m_type )
		{
		case eType.INT:		return m_int;
		// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
		case eType.FLOAT:	return (int)m_float;
		case eType.BOOL:	return m_bool ? 1 : 0;
		case eType.STRING:
			int i;
			// A string tries int, then float truncated, then bool: "3.7" gives 3, "true" gives 1,
			// and anything else gives 0.
			if( int.TryParse(m_string, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ) return i;
			float f;
			if( float.TryParse(m_string, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ) return (int)f;
			bool b;
			if( bool.TryParse(m_string, out b) ) return b ? 1 : 0;
			return 0;
		}
		return 0;
	}

	public float GetFloatValue()
	{
		switch( m_type )
		{
		case eType.INT:		return m_int;
		case eType.FLOAT:	return m_float;
		case eType.BOOL:	return m_bool ? 1.0f : 0.0f;
		case eType.STRING:
			float f;
			if( float.TryParse(m_string, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ) return f;
			// An unparsable float string falls back to GetIntValue, which can still read "true" as
			// 1.
			return GetIntValue();
		}
		return 0.0f;
	}

	public bool GetBoolValue()
	{
		switch( m_type )
		{
		case eType.INT:		return m_int != 0;
		case eType.FLOAT:	return m_float != 0.0f;
		case eType.BOOL:	return m_bool;
		case eType.STRING:
			bool b;
			if( bool.TryParse(m_string, out b) ) return b;
			// A non-bool string is true when its number is non-zero: "2" is true, while "0.0" and
			// "abc" are false.
			return GetFloatValue() != 0.0f;
		}
		return false;
	}

	public string GetStringValue()
	{
		switch( m_type )
		{
		case eType.INT:		return m_int.ToString(CultureInfo.InvariantCulture);
		case eType.FLOAT:	return m_float.ToString(CultureInfo.InvariantCulture);
		// Booleans become "1" or "0", not "True", and they still read back correctly through
		// GetBoolValue's numeric path.
		case eType.BOOL:	return m_bool ? "1" : "0";
		case eType.STRING:	return m_string ?? string.Empty;
		}
		return string.Empty;
	}

	// 型に応じた値をそのまま返す（int/float/bool/string、未設定ならnull）
	public object GetObject()
	{
		switch( m_type )
		{
		case eType.INT:		return m_int;
		case eType.FLOAT:	return m_float;
		case eType.BOOL:	return m_bool;
		case eType.STRING:	return m_string;
		}
		return null;
	}
}
