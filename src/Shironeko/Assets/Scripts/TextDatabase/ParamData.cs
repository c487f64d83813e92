/// <summary>
/// 各種パラメータ.
/// </summary>
public class ParamData : IConfig
{
    /**
	 * 公開メソッド.
	 */

    /// <summary>
    /// パラメータ(Bool型)を取得.
    /// </summary>
    /// <param name="_id">指定ID.</param>
    /// <param name="_sub_id">指定サブID.</param>
    /// <param name="_defalt_val">デフォルト値.</param>
    public bool SearchParameterBool(string _id, int _sub_id = 0, bool _defalt_val = false)
    {
        // Looks up the (id, sub-id) pair; when absent the caller's default comes back, e.g.
        // SearchParameterBool("X") with no entry returns false. A found value is converted by
        // CValue, so the type written in the data is not checked here.
        bool ret = _defalt_val;
        DataKey key = new DataKey (_id, _sub_id);
        if (m_param_list.ContainsKey (key)) {
            ret = m_param_list[key].GetBoolValue();
        }

        return ret;
    }

    /// <summary>
    /// パラメータ(Int型)を取得.
    /// </summary>
    /// <param name="_id">指定ID.</param>
    /// <param name="_sub_id">指定サブID.</param>
    /// <param name="_defalt_val">デフォルト値.</param>
    public int SearchParameterInt(string _id, int _sub_id = 0, int _defalt_val = 0)
    {
        // Because sub-id defaults to 0, SearchParameterInt("X") and SearchParameterInt("X", 0)
        // read the same entry.
        int ret = _defalt_val;
        DataKey key = new DataKey (_id, _sub_id);
        if (m_param_list.ContainsKey (key)) {
            ret = m_param_list[key].GetIntValue();
        }

        return ret;
    }

    /// <summary>
    /// パラメータ(Float型)を取得.
    /// </summary>
    /// <param name="_id">指定ID.</param>
    /// <param name="_sub_id">指定サブID.</param>
    /// <param name="_defalt_val">デフォルト値.</param>
    public float SearchParameterFloat(string _id, int _sub_id = 0, float _defalt_val = 0.0f)
    {
        // Same lookup as the int and bool versions; only the CValue conversion differs.
        float ret = _defalt_val;
        DataKey key = new DataKey (_id, _sub_id);
        if (m_param_list.ContainsKey (key)) {
            ret = m_param_list[key].GetFloatValue();
        }

        return ret;
    }

    /// <summary>
    /// 破棄.
    /// </summary>
	public void Unload()
	{
		// Empties the table but keeps the dictionary instance; PARAM_DATA_LIST_BGN must have
		// created it first.
		this.m_param_list.Clear();
	}

    /**
	 * 実装.
	 */
    private System.Collections.Generic.Dictionary<DataKey, CValue> m_param_list;

    /**
	 * 内部メソッド.
	 */

    /// <summary>
    /// パラメータリスト開始.
    /// </summary>
    /// <returns>成功したら<c>true</c>.</returns>
    /// <param name="_args">_args.</param>
    /// <param name="_owner">_owner.</param>
    /// <param name="_generic">_generic.</param>
    private static bool PARAM_DATA_LIST_BGN(CValue[] _args, ScriptInterpreter _owner, System.Object _generic)
    {
        // The first argument sets only the initial capacity; the table still grows past it as
        // PARAM_DATA tags arrive.
        if (_args == null || _args.Length < 1) {
            return false;
        }

        // _generic must be the ParamData being filled; calling this again replaces the table and
        // discards earlier parameters.
        ParamData instance = (ParamData)_generic;
        instance.m_param_list = new System.Collections.Generic.Dictionary<DataKey, CValue> (_args [0].GetIntValue ());

        return true;
    }

    /// <summary>
    /// パラメータ.
    /// </summary>
    /// <returns>成功したら<c>true</c>.</returns>
    /// <param name="_args">_args.</param>
    /// <param name="_owner">_owner.</param>
    /// <param name="_generic">_generic.</param>
    private static bool PARAM_DATA(CValue[] _args, ScriptInterpreter _owner, System.Object _generic)
    {
        // Arguments are id, sub-id and value in that order; fewer than three returns false and
        // stores nothing.
        if (_args == null || _args.Length < 3) {
            return false;
        }

        int idx = 0;

        DataKey key = new DataKey ();
        key.id = _args [idx++].GetStringValue ();
        key.sub_id = _args [idx++].GetIntValue ();
        // The value argument is kept as a CValue without conversion, so one table can hold bool,
        // int and float parameters and each Search method converts on read.
        CValue val = _args [idx++];

        ParamData instance = (ParamData)_generic;
        // Add throws when a key equal to one already stored arrives, so each (id, sub-id) pair may
        // be defined once.
        instance.m_param_list.Add (key, val);

        return true;
    }

    /**
	 * デフォルトテーブル.
	 */

    /// <summary>
    /// このクラスに登録されている解析コマンドのリストです.
    /// 
    /// TAG_FUNC とは、ファイルから解析したタグの値（MENU_PATH_LIST_BGNなど）と、
    /// 実際に呼び出すメソッド(MENU_PATH_LIST_BGNなど)を紐付けるための構造体です.
    /// このリストはInitializeメソッド実行時にInitializeに渡され、各タグの解析の際に呼ばれます.
    /// </summary>
    public static TagFunc[] TAG_FUNC = new TagFunc[]
	{
        new TagFunc("PARAM_DATA_LIST_BGN", PARAM_DATA_LIST_BGN),
        new TagFunc("PARAM_DATA", PARAM_DATA),
	};
}
