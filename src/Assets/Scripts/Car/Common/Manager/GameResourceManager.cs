/*
 * Static front end for scene resources that passes every call to the ResourceManager component
 * kept on the same GameObject. Resources are addressed in three ways. The first is an eResType and
 * a name, turned into a relative path by GetFullPath. The second is an asset type and id, looked
 * up in AssetVersionConfig and turned into a download URL by CreateAssetBundleURL. The third is
 * the int handle returned by the load methods. Id-based calls whose lookup finds no record answer
 * false, None or -1 without consulting ResourceManager. CreateObject instantiates whatever
 * SearchResource finds and returns null when nothing is found.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// シーン内で使用するリソース管理クラス
/// ※子クラスだと、AbstractManagerのGetInstance()が機能しない。
/// </summary>
[RequireComponent(typeof(ResourceManager))]
public class GameResourceManager : AbstractManager<GameResourceManager> {
    #region: constant
	// プラットフォーム名。
	static string PLATFORM_NAME = "android";
    #endregion //{constant}
    #region: field and property
    private ResourceManager m_res_mngr;
    /// <summary>
    /// Resolved lazily with GetComponent and cached; RequireComponent makes Unity add the component
    /// alongside this one.
    /// </summary>
    private ResourceManager ResMngr {
        get{
            if(m_res_mngr == null) {
                m_res_mngr = GetComponent<ResourceManager>();
            }
            return m_res_mngr;
        }
    }
    #endregion //{property}{field}
    #region: public method
    public static bool IsLoaded(eResType _type, string _name) {
        GameResourceManager inst = AbstractManager<GameResourceManager>.GetInstance();
        return inst.ResMngr.IsLoaded(GetFullPath(_type, _name));
    }
    public static bool IsLoaded(AssetVersionConfig.eAssetType _asset_type, int _asset_id) {
        GameResourceManager inst = AbstractManager<GameResourceManager>.GetInstance();
        AssetVersionMasters ver_master = GameDataManager.AssetVersionConfig.Search(_asset_type, _asset_id);
        // Bundle entries are tracked by URL. Building the URL through CreateAssetBundleURL here
        // and in LoadFromCacheOrDownload keeps the keys the same, as long as the download URL and
        // language have not changed in between.
        return (ver_master != null) ? inst.ResMngr.IsLoaded(CreateAssetBundleURL(ver_master.FileName)) : false;
    }
    public static bool IsLoaded(int _hdl) {
        return AbstractManager<GameResourceManager>.GetInstance().ResMngr.IsLoaded(_hdl);
    }

    public static bool IsLoading(eResType _type, string _name) {
        GameResourceManager inst = AbstractManager<GameResourceManager>.GetInstance();
        return inst.ResMngr.IsLoading(GetFullPath(_type, _name));
    }
    public static bool IsLoading(AssetVersionConfig.eAssetType _asset_type, int _asset_id) {
        GameResourceManager inst = AbstractManager<GameResourceManager>.GetInstance();
        
        AssetVersionMasters ver_master = GameDataManager.AssetVersionConfig.Search(_asset_type, _asset_id);
        return (ver_master != null) ? inst.ResMngr.IsLoading(CreateAssetBundleURL(ver_master.FileName)) : false;
    }
    public static bool IsLoading(int _hdl) {
        return AbstractManager<GameResourceManager>.GetInstance().ResMngr.IsLoading(_hdl);
    }

    public static ResourceManager.eResourceState GetResourceState(eResType _type, string _name) {
        GameResourceManager inst = AbstractManager<GameResourceManager>.GetInstance();
        return inst.ResMngr.GetResourceState(GetFullPath(_type, _name));
    }
    public static ResourceManager.eResourceState GetResourceState(AssetVersionConfig.eAssetType _asset_type, int _asset_id) {
        GameResourceManager inst = AbstractManager<GameResourceManager>.GetInstance();
        AssetVersionMasters ver_master = GameDataManager.AssetVersionConfig.Search(_asset_type, _asset_id);
        // An id with no version record reports eResourceState.None without asking ResourceManager.
        return (ver_master != null) ? inst.ResMngr.GetResourceState(CreateAssetBundleURL(ver_master.FileName)) : ResourceManager.eResourceState.None;
    }
    public static ResourceManager.eResourceState GetResourceState(int _hdl) {
        return AbstractManager<GameResourceManager>.GetInstance().ResMngr.GetResourceState(_hdl);
    }

    public static bool IsLoadedGroup(eResGroup _group_id) {
        return AbstractManager<GameResourceManager>.GetInstance().ResMngr.IsLoadedGroup((int)_group_id);
    }

    public static bool IsAssetBundleVersionCached(AssetVersionMasters _asset_version_master) {
        if(_asset_version_master == null) return false;

        string url = CreateAssetBundleURL(_asset_version_master.FileName);
        // Unity's cache check needs both the URL and the version from the master record; a cached
        // copy with a different version counts as not cached.
        return Caching.IsVersionCached(url, _asset_version_master.Version);
    }
    public static AssetVersionMasters[] ExtractNotCachedAssets(AssetVersionMasters[] _asset_version_masters) {
        if(_asset_version_masters == null) return null;

        var a = from x in _asset_version_masters where !IsAssetBundleVersionCached(x) select x;
        // Returns null instead of an empty array when every entry is already cached, so null means
        // nothing to download as well as null input.
        return (a != null) && (a.Count() > 0) ? a.ToArray() : null;
    }

    public static int Load(eResType _type, string _name, eResGroup _group_id = eResGroup.None, System.Action<Object> _on_end = null) {
        string path = GetFullPath(_type, _name);
        // The returned handle can later be passed to IsLoaded, SearchResource, CreateObject or
        // Unload in place of the type and name.
        return AbstractManager<GameResourceManager>.GetInstance().ResMngr.Load(path, (int)_group_id, _on_end);
	}
	private static string GetFullPath(eResType _type, string _name) {
		// A null or empty name gives an empty path for every type. Examples: Chara "c_0001" gives
		// "Chara/c_0001", Effect "e" gives "Effect/Puzzle/e", and Scene "s" gives the language
		// prefix plus "Scene/s".
		if(string.IsNullOrEmpty(_name)) return string.Empty;

		string path = string.Empty;
		switch(_type) {
		case eResType.Sound:
			path = "Sound/" + _name;
			break;
		case eResType.Scene:
			path = GetPathPrefix()+ "Scene/" + _name;
			break;
		case eResType.Menu:
			// Menu paths come from MenuConfig and get no language prefix here, unlike Scene and
			// TutorialPgae.
			path = GameDataManager.MenuConfig.SearchPath(_name);
			break;
		case eResType.TutorialPgae:
			path = GetPathPrefix()+ "Menu/Tutorial/" + _name;
			break;
		case eResType.Chara:
			path = "Chara/" + _name;
			break;
		case eResType.Gimmick:
			path = _name;
			break;
		case eResType.Effect:
			path = "Effect/Puzzle/" + _name;
			break;
		default:
			// Gimmick and any unlisted type, including the eResType.None used for resident menus,
			// use the name itself as the path.
			path = _name;
			break;
		}
		return path;
	}

	/// <summary>
	/// 言語ディレクトリ名称取得
	/// </summary>
	/// <returns>The path prefix.</returns>
	private static string GetPathPrefix()
	{
		// An empty language text gives an empty prefix, so the path has no language folder.
		// Otherwise a trailing slash is added: text L gives "L/".
		string end_str = ApplicationManager.GetLanguageText(AbstractManager<ApplicationManager>.GetInstance().Language);
		if(!string.IsNullOrEmpty(end_str)) {
			end_str += "/";
		}
		return end_str;
	}

    /// <summary>
    /// AssetBundleVersion.csvの一覧を参照して、ロード処理を呼び出す
    /// </summary>
    public static int LoadFromCacheOrDownload<T>(AssetVersionConfig.eAssetType _asset_type, int _asset_id, eResGroup _group_id = eResGroup.None, System.Action<T> _on_end = null) where T : Object {
        int ret = -1;

        AssetVersionMasters avm = GameDataManager.AssetVersionConfig.Search(_asset_type, _asset_id);
        // With no version record the callback still fires, with null, and -1 is returned in place
        // of a handle.
        if(avm == null) {
            if(_on_end != null) _on_end(null);
            return -1;
        }
        string url = CreateAssetBundleURL(avm.FileName);
        // The wrapper casts the loaded Object with as, so a result of another type reaches _on_end
        // as null.
        ret = AbstractManager<GameResourceManager>.GetInstance().ResMngr.LoadFromCacheOrDownload(url, avm.Version, (int)_group_id, delegate(Object x) { if(_on_end != null) _on_end(x as T); });
        return ret;
    }
	public static string CreateAssetBundleURL(string _file_name) {
		if(string.IsNullOrEmpty(_file_name)) return string.Empty;

		string dwn_url = AbstractManager<WWWManager>.GetInstance().GetDownloadsURL();
		string lng = GetLanguage(AbstractManager<ApplicationManager>.GetInstance().Language);
		string fn = _file_name;
		// The download URL gets "asset" appended directly, so it is expected to end with a slash.
		// The language suffix follows the platform name with no separator. Example: URL "D/",
		// suffix "S" and file "f" give "D/asset/androidS/f".
		return string.Format("{0}asset/{1}{2}/{3}", dwn_url, PLATFORM_NAME, lng, fn);
	}
	/// <summary>
	/// 言語名称取得
	/// </summary>
	/// <param name="_language">Language.</param>
	private static string GetLanguage(eLanguage _language)
	{
		return ApplicationManager.GetServerDirectorySuffix(_language);
	}

    public static void Unload(eResType _type, string _name) {
        AbstractManager<GameResourceManager>.GetInstance().ResMngr.Unload(GetFullPath(_type, _name));
    }
    public static void Unload(AssetVersionConfig.eAssetType _type, int _asset_id) {
        GameResourceManager inst = AbstractManager<GameResourceManager>.GetInstance();

        AssetVersionMasters avm = GameDataManager.AssetVersionConfig.Search(_type, _asset_id);
        if(avm == null) return;

        string url = CreateAssetBundleURL(avm.FileName);
        inst.ResMngr.Unload(url);
    }
    public static void Unload(int _hdl) {
        AbstractManager<GameResourceManager>.GetInstance().ResMngr.Unload(_hdl);
    }

    public static void UnloadGroup(eResGroup _group_id) {
        AbstractManager<GameResourceManager>.GetInstance().ResMngr.UnloadGroup((int)_group_id);
    }

    // リソース取得
    public static T SearchResource<T>(eResType _type, string _name) where T : Object {
        string path = GetFullPath(_type, _name);
        // The as cast returns null both when nothing is found and when the resource is of another
        // type.
        return AbstractManager<GameResourceManager>.GetInstance().ResMngr.SearchResource(path) as T;
    }
    public static T SearchResource<T>(int _hdl) where T : Object {
        return AbstractManager<GameResourceManager>.GetInstance().ResMngr.SearchResource(_hdl) as T;
    }

    // インスタンス 生成
    public static GameObject CreateObject(eResType _type, string _name) {
        return __CreateObject(SearchResource<GameObject>(_type, _name));
    }
    public static GameObject CreateObject(int _hdl) {
        return __CreateObject(SearchResource<GameObject>(_hdl));
    }
    public static T CreateObject<T>(eResType _type, string _name) where T : MonoBehaviour {
        return __CreateObject<T>(SearchResource<GameObject>(_type, _name));
    }
    public static T CreateObject<T>(int _hdl) where T : MonoBehaviour {
        return __CreateObject<T>(SearchResource<GameObject>(_hdl));
    }
    #endregion //{method}{public method}
    #region: private proc
    private static GameObject __CreateObject(Object _rsc) {
        // Returns null when the search found nothing; otherwise each call creates a new instance.
        return (_rsc != null) ? Object.Instantiate(_rsc) as GameObject : null;
    }
    private static T __CreateObject<T>(Object _rsc) where T : MonoBehaviour {
        // T is looked up only on the root of the new instance; if the root has no T, the result is
        // null.
        return (_rsc != null) ? (Object.Instantiate(_rsc) as GameObject).GetComponent<T>() : null;
    }
    #endregion //{Method}{proc}
}
