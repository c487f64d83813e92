/*
 * Stores display strings keyed by a string ID plus an integer sub ID. A script interpreter fills
 * the store through the two tags in TAG_FUNC. TEXT_DATA_LIST_BGN must be handled first because it
 * creates the dictionary; each TEXT_DATA tag then adds one entry. Lookups before that throw,
 * because the dictionary is still null.
 */
using UnityEngine;
using System.Collections.Generic;

//================================================================================
// 文字列データ
//================================================================================
public class TextData : IConfig
{
	//============================================================
	// メンバー変数宣言
	//============================================================
    private Dictionary<DataKey, string>	m_text_list;

	//============================================================
	// スクリプト用デリゲート定義
	//============================================================
	public static TagFunc[] TAG_FUNC =
	{
		new TagFunc("TEXT_DATA_LIST_BGN", TEXT_DATA_LIST_BGN),
		new TagFunc("TEXT_DATA",          TEXT_DATA),
	};


	//============================================================
	// 初期化処理
	//============================================================
	public TextData() : base()
	{
	}
	
	//============================================================
	// ゲッター
	//============================================================
	public string SearchTextString(string _id, int _sub_id=0)
	{
		DataKey key = new DataKey(_id,_sub_id);
        // A missing key yields an empty string, not null.
        return m_text_list.ContainsKey(key) ? m_text_list[key] : string.Empty;
	}

	//============================================================
	// スクリプト呼び出し型関数
	//============================================================
	private static bool TEXT_DATA_LIST_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if(_args == null || _args.Length < 1)
			return false;
		
		// The interpreter passes this TextData instance as _generic; the cast throws for any other
		// object.
		TextData wrapper =(TextData)_generic;
		// The first argument only sets the new dictionary's capacity; entries from any earlier
		// list are discarded.
		wrapper.m_text_list = new Dictionary<DataKey, string>( _args[0].GetIntValue() );
		
		return true;
	}

	private static bool TEXT_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if(_args == null || _args.Length < 3)
			return false;
		
		int argCount = 0;
		DataKey key = new DataKey();
		// Arguments are read in order: ID, sub ID, then the text.
		key.id     = _args[argCount++].GetStringValue();
		key.sub_id = _args[argCount++].GetIntValue();

		string val = _args[argCount++].GetStringValue();

		TextData wrapper =(TextData)_generic;
		// Add throws if the same ID and sub ID pair appears twice.
		wrapper.m_text_list.Add(key, val );
		
		return true;
	}
	
	//============================================================
	// その他の関数
	//============================================================
    // アンロード
    public void Unload()
    {
        if (m_text_list != null)
        {
            // The dictionary is emptied but kept, so later lookups return empty strings instead of
            // throwing.
            m_text_list.Clear();
        }
    }
}
