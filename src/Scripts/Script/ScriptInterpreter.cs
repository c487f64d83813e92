/*
 * Loads a text script from Resources or a file, splits it into lines, and runs each line by
 * looking up its first token in a table of tag functions set by SetTagFunc. Each call receives the
 * remaining tokens as CValue arguments, along with the interpreter itself and the object set by
 * SetGeneric. Load must succeed before Run, which otherwise returns false. A bad line is logged
 * with its path and line number, and the run moves on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

//================================================================================
// スクリプトインタープリター
// 1行1コマンド「TAG 引数 引数 ...」（空白区切り）を読み、TAGに対応するタグ関数を呼ぶ
// 引数は CValue（整数 / 小数 / 文字列）。空白を含む文字列は "" で囲む（\n \" \\ が使える）
// 空行と // で始まる行は読み飛ばす
//================================================================================
public class ScriptInterpreter
{
	//============================================================
	// メンバー変数宣言
	//============================================================
	private string							m_path		= string.Empty;
	private string[]						m_lines		= null;
	private Dictionary<string, CmdFunc>		m_tag_func	= new Dictionary<string, CmdFunc>();
	private object							m_generic	= null;

	//============================================================
	// 読み込み
	//============================================================
	// _is_load_resources : true なら Resources の TextAsset、false ならファイルのフルパス
	public bool Load(string _path, bool _is_load_resources)
	{
		m_path = _path;
		// Lines are cleared first, so a failed load leaves nothing for Run to execute.
		m_lines = null;

		string text = null;
		if( _is_load_resources )
		{
			TextAsset asset = Resources.Load(_path, typeof(TextAsset)) as TextAsset;
			if( asset != null )
			{
				text = asset.text;
			}
		}
		else if( File.Exists(_path) )
		{
			text = File.ReadAllText(_path, Encoding.UTF8);
		}

		if( text == null )
		{
			Debug.LogError("ScriptInterpreter : not found " + _path);
			return false;
		}

		// A leading byte-order mark is dropped, and CRLF or lone CR endings become LF, so lines
		// split the same way whatever the source.
		m_lines = text.TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
		return true;
	}

	//============================================================
	// 設定
	//============================================================
	public void SetTagFunc(TagFunc[] _tag_func)
	{
		m_tag_func.Clear();
		if( _tag_func == null ) return;

		foreach( TagFunc tf in _tag_func )
		{
			// A repeated tag keeps the function given last.
			m_tag_func[tf.Tag] = tf.Func;
		}
	}

	public void SetGeneric(object _generic)
	{
		m_generic = _generic;
	}

	//============================================================
	// 実行
	//============================================================
	// 全行を実行する。失敗した行があれば false（ログを出して続行）
	public bool Run()
	{
		if( m_lines == null ) return false;

		bool ret = true;
		for( int i = 0; i < m_lines.Length; i++ )
		{
			List<CValue> args = new List<CValue>();
			string tag = ParseLine(m_lines[i], args);
			if( tag == null ) continue;

			CmdFunc func;
			if( m_tag_func.TryGetValue(tag, out func) == false || func == null )
			{
				// Line numbers in the log count from 1.
				Debug.LogError(string.Format("ScriptInterpreter : unknown tag {0} ({1}:{2})", tag, m_path, i + 1));
				ret = false;
				continue;
			}

			if( func(args.ToArray(), this, m_generic) == false )
			{
				Debug.LogError(string.Format("ScriptInterpreter : {0} failed ({1}:{2})", tag, m_path, i + 1));
				ret = false;
			}
		}
		return ret;
	}

	//============================================================
	// 1行の解析（戻り値：タグ名、コマンドが無い行は null）
	//============================================================
	private static string ParseLine(string _line, List<CValue> _args)
	{
		string tag = null;
		int pos = 0;
		int len = _line.Length;
		while( true )
		{
			while( pos < len && char.IsWhiteSpace(_line[pos]) ) pos++;
			if( pos >= len ) break;
			// // starts a comment only at the start of a token, so abc//x stays one word.
			if( _line[pos] == '/' && pos + 1 < len && _line[pos + 1] == '/' ) break;

			CValue val;
			if( _line[pos] == '"' )
			{
				// 文字列
				StringBuilder sb = new StringBuilder();
				pos++;
				while( pos < len && _line[pos] != '"' )
				{
					char c = _line[pos++];
					// After a backslash, n and t become newline and tab; any other character, such
					// as a quote or a backslash, is kept as is.
					if( c == '\\' && pos < len )
					{
						c = _line[pos++];
						if( c == 'n' ) c = '\n';
						else if( c == 't' ) c = '\t';
					}
					sb.Append(c);
				}
				// Skips the closing quote; an unclosed string simply runs to the end of the line.
				pos++;
				val = new CValue(sb.ToString());
			}
			else
			{
				int start = pos;
				while( pos < len && char.IsWhiteSpace(_line[pos]) == false ) pos++;
				val = ParseToken(_line.Substring(start, pos - start));
			}

			if( tag == null )
			{
				// The first token names the command, so a number there is used as its text, e.g.
				// 10 → "10".
				tag = val.GetStringValue();
			}
			else
			{
				_args.Add(val);
			}
		}
		return tag;
	}

	// 引用符なしの語：整数、小数、それ以外は文字列（"007" のように数値に戻すと変わる語は文字列のまま）
	private static CValue ParseToken(string _token)
	{
		int i;
		// An integer must print back identically. "007" and "+5" fail this test and, having no dot
		// or exponent, stay strings.
		if( int.TryParse(_token, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) && i.ToString(CultureInfo.InvariantCulture) == _token )
		{
			return new CValue(i);
		}
		float f;
		// Requiring a dot or an e keeps plain words out of float parsing; "1.5" and "1e3" become
		// floats.
		if( _token.IndexOfAny(new char[] { '.', 'e', 'E' }) >= 0 && float.TryParse(_token, NumberStyles.Float, CultureInfo.InvariantCulture, out f) )
		{
			return new CValue(f);
		}
		return new CValue(_token);
	}
}
