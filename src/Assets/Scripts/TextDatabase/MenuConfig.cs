/// <summary>
/// メニュー定義.
/// </summary>
public class MenuConfig : IConfig
{
    /**
	 * 公開構造体.
	 */

    /// <summary>
    /// メニュー情報.
    /// </summary>
    public struct MenuInfo
    {
        /// <summary>
        /// パス.
        /// </summary>
        public string path;
        /// <summary>
        /// 常駐管理.
        /// </summary>
        public bool is_resident;
    }

    /**
	 * 公開プロパティ.
	 */
    public MenuInfo[] MenuInfoList {
        // Builds a new array sized to the current entry count and copies the stored values into
        // it, so callers get a snapshot of MenuInfo structs; editing that array leaves the table
        // unchanged. Order follows Dictionary enumeration, not necessarily tag order.
        get {
            MenuInfo[] ret = new MenuInfo[m_menu_list.Values.Count];
            m_menu_list.Values.CopyTo(ret, 0);
            return ret;
        }
    }

    /**
	 * 公開メソッド.
	 */

    /// <summary>
    /// パスを検索.
    /// </summary>
    /// <returns>The path.</returns>
    /// <param name="_key">Key.</param>
    public string SearchPath(string _key)
    {
        // An unknown key returns string.Empty, not null, so a missing key looks the same as an
        // entry whose path is empty.
        string ret = string.Empty;
        if (m_menu_list.ContainsKey (_key)) {
            ret = m_menu_list [_key].path;
        }
        return ret;
    }

    /// <summary>
    /// 破棄.
    /// </summary>
	public void Unload()
	{
		// Empties the table but keeps the dictionary instance; MENU_PATH_LIST_BGN must have
		// created it first.
		this.m_menu_list.Clear();
	}

    /**
	 * 実装.
	 */
    private System.Collections.Generic.Dictionary<string, MenuInfo> m_menu_list;

    /**
	 * 内部メソッド.
	 */

    /// <summary>
    /// メニューパスリスト開始.
    /// </summary>
    /// <returns>成功したら<c>true</c>.</returns>
    /// <param name="_args">_args.</param>
    /// <param name="_owner">_owner.</param>
    /// <param name="_generic">_generic.</param>
    private static bool MENU_PATH_LIST_BGN(CValue[] _args, ScriptInterpreter _owner, System.Object _generic)
    {
        // At least one argument is required; the first is read as an int and used only as the
        // initial capacity, so 20 reserves room for 20 entries without capping growth.
        if (_args == null || _args.Length < 1) {
            return false;
        }

        // The interpreter must pass the MenuConfig being filled as _generic; each call replaces
        // the table and drops earlier entries.
        MenuConfig instance = (MenuConfig)_generic;
        instance.m_menu_list = new System.Collections.Generic.Dictionary<string, MenuInfo> (_args [0].GetIntValue ());

        return true;
    }

    /// <summary>
    /// メニューパス.
    /// </summary>
    /// <returns>成功したら<c>true</c>.</returns>
    /// <param name="_args">_args.</param>
    /// <param name="_owner">_owner.</param>
    /// <param name="_generic">_generic.</param>
    private static bool MENU_PATH(CValue[] _args, ScriptInterpreter _owner, System.Object _generic)
    {
        // Arguments are key, path and resident flag in that order, read by advancing idx; fewer
        // than three returns false and adds nothing, extras are ignored.
        if (_args == null || _args.Length < 3) {
            return false;
        }

        int idx = 0;

        string key = _args [idx++].GetStringValue ();
        MenuInfo info;
        info.path = _args [idx++].GetStringValue ();
        info.is_resident = _args [idx++].GetBoolValue ();

        MenuConfig instance = (MenuConfig)_generic;
        // Add throws on a duplicate key, so each key may appear once.
        instance.m_menu_list.Add (key, info);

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
        new TagFunc("MENU_PATH_LIST_BGN", MENU_PATH_LIST_BGN),
        new TagFunc("MENU_PATH", MENU_PATH),
	};
}
