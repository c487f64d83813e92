/*
 * Loads Unity objects from Resources or from cached or downloaded asset bundles, keeps one shared
 * entry per name, and reference-counts it by group id. Load or LoadFromCacheOrDownload returns a
 * handle, the name's hash code, and puts a PreLoading entry in m_resource_list and m_loading_list.
 * Each Update releases unused Ready entries, advances loads one step, drops finished ones from the
 * loading list and Failed ones from the resource list, then runs queued completion callbacks.
 * Apart from the empty-name case, callbacks arrive from Update, never inside the Load call.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : AbstractManager<ResourceManager>
{
    public enum eResourceType
    {
        NONE,
        RESOURCES,
        ASSET_BUNDLE,
    }
    /// <summary>
    /// The declared order is relied on: Update and UpdateLoadResource test state &gt;= Ready to
    /// mean Ready or Failed, so any new value must keep that comparison true only for finished
    /// states.
    /// </summary>
    public enum eResourceState
    {
        None,
        PreLoading,
        Loading,
        Ready,
        Failed,
    }

    /// <summary>
    /// One entry per distinct name hash, shared by every caller that loads that name; it holds the
    /// requests, the loaded object, a reference count and the callbacks still to run.
    /// </summary>
    class ResourceInfo
    {
        public eResourceType resource_type;
        /// <summary>
        /// Each IncrementReference appends one id, so a name loaded twice under group 3 lists 3
        /// twice; DecrementReference removes a single occurrence.
        /// </summary>
        public List<int> group_id_list;
        public string resource_name;
        /// <summary>
        /// The name's string hash code; it is also the handle returned to callers and the key
        /// GetResourceInfo searches by.
        /// </summary>
        public int crc_resource_name;

        public eResourceState state { get; private set; }

        /// <summary>
        /// Stays null until a load succeeds; Ready implies non-null, because UpdateLoad only moves
        /// to Ready when the object is present.
        /// </summary>
        public Object resource;

        /// <summary>
        /// Counts outstanding loads; IsNotUsed treats zero or below as unused, and
        /// UpdateUnloadResource then releases the entry at the next Update once it is also Ready.
        /// </summary>
        int m_reference_cnt;
        List<System.Action<Object>> m_on_end_list;

        ResourceRequest m_request;


        WWW m_www;

        int m_version;

        /// <summary>
        /// Second phase of a bundle load: created once the download finishes, it loads every asset
        /// in the bundle, and only the first becomes resource.
        /// </summary>
        AssetBundleRequest m_ab_request;

        public bool IsNotUsed {
            get { return m_reference_cnt <= 0; }
        }

        public ResourceInfo(int _version)
        {
            m_reference_cnt = 0;

            m_request = null;
            m_www = null;

            m_version = _version;
            m_ab_request = null;

            m_on_end_list = new List<System.Action<Object>>();
            // The actual request is issued later, by Load during Update, not here.
            state = eResourceState.PreLoading;
        }

        public void AddCallBack(System.Action<Object> _on_end)
        {
            m_on_end_list.Add(_on_end);
        }
        /// <summary>
        /// バックアップしているコールバックを全て実行する
        /// </summary>
        public void ExecuteCallack()
        {
            // Walks from the last callback to the first, so callbacks run in reverse registration
            // order: if A then B were added, B runs first. Null entries are skipped and left in
            // the list.
            int cnt = m_on_end_list.Count;
            for (int i = cnt - 1; i >= 0; --i)
            {
                System.Action<Object> callback = m_on_end_list[i];
                if (callback == null)
                {
                    continue;
                }
                // resource is null when the load failed, so callbacks must accept a null argument.
                callback(resource);
                m_on_end_list.RemoveAt(i);
            }
        }

        public void IncrementReference(int _group_id)
        {
            m_reference_cnt++;
            group_id_list.Add(_group_id);
        }
        public void DecrementReference(int _group_id)
        {
            m_reference_cnt--;
            group_id_list.Remove(_group_id);
        }

        public void Load()
        {
            // Only a PreLoading entry starts a request, so calling Load again on a Loading or
            // finished entry does nothing.
            if (state != eResourceState.PreLoading)
            {
                return;
            }

            // RESOURCES loads start at once; ASSET_BUNDLE loads also wait for Caching.ready, and
            // while it is false the state stays PreLoading, so UpdateLoadResource calls Load again
            // on the next frame.
            if (resource_type == eResourceType.RESOURCES)
            {
                m_request = Resources.LoadAsync(resource_name);

                state = eResourceState.Loading;
            }
            else if(resource_type == eResourceType.ASSET_BUNDLE && Caching.ready)
            {
                // Webからロード
                m_www = WWW.LoadFromCacheOrDownload(resource_name, m_version);

                state = eResourceState.Loading;
            }
        }
        /// <summary>
        /// ロードの状態更新
        /// </summary>
        /// <returns>ロード状態か</returns>
        public bool UpdateLoad()
        {
            // Returns true only on the frame the entry reaches Ready or Failed; outside Loading it
            // returns false, which keeps UpdateLoadResource from queuing the callbacks twice.
            if (state != eResourceState.Loading)
            {
                return false;
            }

            eResourceState next_state = state;

            if (resource_type == eResourceType.RESOURCES)
            {
                // A Resources request is finished at progress 1; a path with nothing behind it
                // yields a null asset and so Failed.
                if(m_request.progress >= 1.0f)
                {
                    resource = m_request.asset;

                    next_state = resource != null ? eResourceState.Ready : eResourceState.Failed;
                }
            }
            else if(resource_type == eResourceType.ASSET_BUNDLE)
            {
                // The bundle's asset request is checked before the download: once
                // LoadAllAssetsAsync has finished, its first asset becomes the resource, or the
                // entry fails when the bundle held no assets.
                if (m_ab_request != null && m_ab_request.progress >= 1.0f)
                {
                    if (Utility.GetArrayLength(m_ab_request.allAssets) > 0)
                    {
                        resource = m_ab_request.allAssets[0];
                    }

                    next_state = resource != null ? eResourceState.Ready : eResourceState.Failed;
                }
                else if (m_www.isDone)
                {
                    // A finished download with no bundle fails; otherwise the entry stays Loading
                    // while the assets are read over the following frames.
                    if(m_www.assetBundle != null)
                    {
                        m_ab_request = m_www.assetBundle.LoadAllAssetsAsync();
                    }
                    else
                    {
                        next_state = eResourceState.Failed;
                    }
                }
            }

            state = next_state;
            return state == eResourceState.Ready || state == eResourceState.Failed;
        }

        public void Unload()
        {
            // Only Ready entries hold something to release; UpdateUnloadResource calls this only
            // for Ready entries anyway.
            if (state != eResourceState.Ready)
            {
                return;
            }

            if (resource_type == eResourceType.RESOURCES)
            {
                Object res = m_request != null ? m_request.asset : null;
                // GameObjects are skipped because Resources.UnloadAsset accepts only individual
                // assets such as textures or meshes, not GameObjects or components.
                if (res != null && (res is GameObject) == false)
                {
                    Resources.UnloadAsset(res);
                }
            }
            else if (resource_type == eResourceType.ASSET_BUNDLE)
            {
                if (m_www != null && m_www.assetBundle != null)
                {
                    // Unload(false) frees the bundle's own data but keeps objects already loaded
                    // from it, such as resource, alive; the WWW is then disposed and dropped.
                    m_www.assetBundle.Unload(false);
                    m_www.Dispose();
                    m_www = null;
                }
            }
        }

        /// <summary>
        /// リソース名を見てマッチするかどうか
        /// </summary>
        /// <param name="_crc_name"></param>
        /// <param name="_group_id"></param>
        /// <returns></returns>
        public bool IsMatchResource(int _crc_name, int _group_id)
        {
            // A zero crc means match by group, which is what UnloadGroup passes; otherwise only
            // the entry with that hash matches, whatever its groups.
            return (_crc_name == 0) ? (group_id_list.Contains(_group_id)) : (crc_resource_name == _crc_name);
        }
    }
    /// <summary>
    /// Every live entry, loading or loaded; lookups by handle scan it linearly. Failed entries are
    /// removed in Update and unused Ready ones in UpdateUnloadResource.
    /// </summary>
    List<ResourceInfo> m_resource_list = new List<ResourceInfo>();

    /// <summary>
    /// ロード中のリソース
    /// </summary>
    List<ResourceInfo> m_loading_list = new List<ResourceInfo>();

    /// <summary>
    /// Entries whose callbacks are due; filled when a load finishes or when a callback is added to
    /// an entry that is already Ready, and emptied by UpdateLoadedCallback.
    /// </summary>
    List<ResourceInfo> m_callback_list = new List<ResourceInfo>();

    public Object SearchResource(string _name)
    {
        // Hashes the name the same way __Load does, so this finds the entry under the handle Load
        // returned.
        return SearchResource(_name.GetHashCode());
    }
    public Object SearchResource(int _hdl)
    {
        ResourceInfo hit_res_info = GetResourceInfo(_hdl);
        // Null both when no entry exists and when the entry is still loading.
        return hit_res_info != null ? hit_res_info.resource : null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_loading_list.Clear();
        m_resource_list.Clear();
    }

    /// <summary>
    /// リソースロード
    /// </summary>
    /// <param name="_name">リソースのファイル名(.bundleを含む all lowercase)</param>
    /// <param name="_group_id"></param>
    /// <param name="_on_end"></param>
    /// <returns></returns>
    public int Load(string _name, int _group_id = 0, System.Action<Object> _on_end = null)
    {
        // Version 0 is passed because the Resources path never reads it.
        return __Load(eResourceType.RESOURCES, _name, 0, _group_id, _on_end);
    }
    /// <summary>
    /// リソースロード
    /// </summary>
    /// <param name="_name">リソースのファイル名(.bundleを含む all lowercase)</param>
	/// <param name="_version">バージョン情報</param>
    /// <param name="_group_id"></param>
    /// <param name="_on_end"></param>
    /// <returns></returns>
    public int LoadFromCacheOrDownload(
        string _name,
        int _version,
        int _group_id = 0,
        System.Action<Object> _on_end = null
    )
    {
        return __Load(eResourceType.ASSET_BUNDLE, _name, _version, _group_id, _on_end);
    }

    int __Load(
        eResourceType   _type,
        string          _name,
        int             _version,
        int             _group_id = 0,
        System.Action<Object> _on_end = null
    )
    {
        // This is the only case where the callback runs at once; the returned handle 0, if passed
        // to Unload(int), matches entries by group 0 instead of by name.
        if (string.IsNullOrEmpty(_name))
        {
            if (_on_end != null) { _on_end(null); }    // 読むものがない: 失敗として返す
            return 0;
        }

        int crc_name = _name.GetHashCode();

        // An existing entry is reused whatever its type or version, so a second load of the same
        // name only adds a reference and a callback.
        ResourceInfo rsc_info = GetResourceInfo(crc_name);
        if (rsc_info == null)
        {
            rsc_info 
                = new ResourceInfo(_version)
                {
                    resource_type   = _type,
                    group_id_list   = new List<int>(),
                    resource_name   = _name, 
                    crc_resource_name = crc_name
                };
            m_resource_list.Add(rsc_info);
            m_loading_list.Add(rsc_info);
        }
        // Every call adds one reference, even for an existing entry: a name loaded twice needs two
        // Unload calls before it is released.
        rsc_info.IncrementReference(_group_id);
        if (_on_end != null)
        {
            rsc_info.AddCallBack(_on_end);

            // 既にロードが終わっている場合はコールバックを処理を用意する
            if (rsc_info.state == eResourceState.Ready)
            {
                // Queued instead of called so the callback still arrives from Update; an entry
                // still loading needs nothing here, since UpdateLoadResource queues it when the
                // load ends.
                AddLoadedCallback(rsc_info);
            }
        }
        // The handle is the name's hash code and works with the int overloads.
        return rsc_info.crc_resource_name;
    }

    public bool IsLoaded(string _name)
    {
        return IsLoaded(_name.GetHashCode());
    }
    public bool IsLoaded(int _hdl)
    {
        ResourceInfo info = GetResourceInfo(_hdl);
        return info != null && info.state == eResourceState.Ready;
    }
    public bool IsLoadedGroup(int _group_id)
    {
        // An empty or unknown group counts as loaded, and Failed entries have already left the
        // list, so they never hold the result false.
        bool bLoaded = true;
        for(int i = 0, size = m_resource_list.Count; i < size; ++i)
        {
            ResourceInfo info = m_resource_list[i];
            if (info.group_id_list.Contains(_group_id) && info.state != eResourceState.Ready)
            {
                bLoaded = false;
                break;
            }
        }
        return bLoaded;
    }

    public bool IsLoading(string _name)
    {
        return IsLoading(_name.GetHashCode());
    }
    public bool IsLoading(int _hdl)
    {
        ResourceInfo info = GetResourceInfo(_hdl);
        return info != null && info.state == eResourceState.Loading;
    }
    public eResourceState GetResourceState(string _name)
    {
        return GetResourceState(_name.GetHashCode());
    }
    public eResourceState GetResourceState(int _hdl)
    {
        ResourceInfo info = GetResourceInfo(_hdl);
        return info != null ? info.state : eResourceState.None;
    }
    ResourceInfo GetResourceInfo(string _rsc_name)
    {
        return GetResourceInfo(_rsc_name.GetHashCode());
    }
    ResourceInfo GetResourceInfo(int _rsc_name)
    {
        // Returns the first entry with that hash, or null.
        return m_resource_list.Find(x => x.crc_resource_name == _rsc_name);
    }

    void AddLoadedCallback(ResourceInfo _rsc_info)
    {
        // Keeps one entry from being queued twice, which would run ExecuteCallack again on a list
        // it has already emptied.
        if (!m_callback_list.Contains(_rsc_info))
        {
            m_callback_list.Add(_rsc_info);
        }
    }

    /// <summary>
    /// 指定した名前のリソースをアンロード
    /// </summary>
    /// <param name="_name"></param>
    public void Unload(string _name)
    {
        int crc_name = _name.GetHashCode();
        Unload(crc_name, 0);
    }

    /// <summary>
    /// 指定したハンドルのリソースをアンロード
    /// </summary>
    /// <param name="_hdl"></param>
    public void Unload(int _hdl)
    {
        Unload(_hdl, 0);
    }

    /// <summary>
    /// 指定したグループIDを持つリソースをアンロード
    /// </summary>
    /// <param name="_group_id"></param>
    public void UnloadGroup(int _group_id)
    {
        Unload(0, _group_id);
    }

    /// <summary>
    /// Only lowers reference counts; the release itself happens in the next Update's
    /// UpdateUnloadResource once a count reaches zero and the entry is Ready. Name-based calls pass
    /// group 0, so DecrementReference tries to remove group 0 from the list.
    /// </summary>
    void Unload(int _crc_name, int _group_id)
    {
        for(int i = 0, size = m_resource_list.Count; i < size; ++i)
        {
            ResourceInfo info = m_resource_list[i];
            if(info != null && info.IsMatchResource(_crc_name, _group_id))
            {
                info.DecrementReference(_group_id);
            }
        }
    }

    void Update()
    {
        // Unloading runs first, so an entry released this frame is gone before loads and callbacks
        // are handled.
        UpdateUnloadResource();

        if (m_loading_list.Count > 0)
        {
            UpdateLoadResource();

            // state >= Ready removes both Ready and Failed entries; Failed ones also leave
            // m_resource_list but stay in m_callback_list, so their callbacks still run below with
            // null.
            m_loading_list.RemoveAll(x => x.state >= eResourceState.Ready);
            m_resource_list.RemoveAll(x => x.state == eResourceState.Failed);
        }

        // コールバックはロード/アンロード処理が終わってから行う
        UpdateLoadedCallback();
    }
    void UpdateUnloadResource()
    {
        int cnt = m_resource_list.Count;
        for(int i = cnt - 1; i >= 0; --i)
        {
            ResourceInfo rsc_info = m_resource_list[i];
            if(rsc_info != null && rsc_info.IsNotUsed && rsc_info.state == eResourceState.Ready)
            {
                rsc_info.Unload();
                m_resource_list.RemoveAt(i);
            }
        }
    }
    void UpdateLoadResource()
    { 
        int cnt = m_loading_list.Count;

        // An entry moves from PreLoading to Loading in one frame and is first polled on the next.
        for(int i = cnt - 1; i >= 0; --i)
        {
            ResourceInfo rsc_info = m_loading_list[i];
            if(rsc_info.state >= eResourceState.Ready)
            {
                continue;
            }

            if(rsc_info.state == eResourceState.PreLoading)
            {
                rsc_info.Load();
            }
            else if (rsc_info.state == eResourceState.Loading)
            {
                bool is_end = rsc_info.UpdateLoad();
                if (is_end)
                {
                    AddLoadedCallback(rsc_info);
                }
            }
        }
    }

    void UpdateLoadedCallback()
    {
        int cnt = m_callback_list.Count;
        for(int i = cnt - 1; i >= 0; --i)
        {
            ResourceInfo info = m_callback_list[i];
            // Each entry is removed before its callbacks run; entries queued by those callbacks
            // are appended beyond the loop's range and wait for the next Update.
            m_callback_list.RemoveAt(i);
            info.ExecuteCallack();
        }
    }
}
