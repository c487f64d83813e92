/*
 * Displays one row of avatar icons in a conveyor list, with one AvatarObjects slot per column.
 * SetInfo first releases the textures loaded for the row's previous contents. For each slot it
 * then either hides the slot (a negative ID, the padding value from AvatarInfo.GetAvatarID) or
 * starts an asynchronous icon load and keeps its handle. The check mark follows the avatar number
 * stored in player data, and handles are released again when the item is destroyed.
 */
using UnityEngine;

public class AvatarItem : ConveyorItemBase<MenuAvatarContent.AvatarInfo>
{
	[System.Serializable]
	public class AvatarObjects
	{
		public GameObject ParentObject;
		public UITexture AvatarIcon;
		public UISprite CheckSprite;
	}

	[SerializeField]
	private AvatarObjects[] m_Objects;

    private MenuAvatarContent.AvatarInfo m_AvatarInfo;

    /// <summary>
    /// Holds one resource handle per slot, index-aligned with m_Objects; zero marks a slot with
    /// nothing loaded, so UnloadIcon skips it.
    /// </summary>
    private int[] m_resource_hdl_array = null;//リソースdlハンドル
    
    void Awake()
    {
        m_AvatarInfo = null;
        int objectcnt = Utility.GetArrayLength(m_Objects);
        m_resource_hdl_array = new int[objectcnt];
        for (int i = 0; i < objectcnt; ++i)
        {
            m_resource_hdl_array[i] = 0;
        }
    }

    void OnDestroy()
    {
        UnloadIcon();
    }

    void UnloadIcon()
    {
        // Each entry is reset to zero after unloading, so a later call (SetInfo followed by
        // OnDestroy) does not unload the same handle twice.
        int arg_len = Utility.GetArrayLength(m_resource_hdl_array);
        for (int i = 0; i < arg_len; ++i)
        {
            int hdl = m_resource_hdl_array[i];
            if (hdl != 0)
            {
                GameResourceManager.Unload(hdl);
            }
            m_resource_hdl_array[i] = 0;
        }
    }

	public override void SetInfo(MenuAvatarContent.AvatarInfo _info)
	{
        UnloadIcon();

		m_AvatarInfo = _info;

		int user_select_id = PlayData.PlayerData.AvaterNo;

        int arraycnt = Utility.GetArrayLength(m_Objects);
		for (int i = 0; i < arraycnt; ++i)
		{
			int avaterno = _info.GetAvatarID(i);
            SetIcon(i, _info.GetAvatarID(i));
			Check(avaterno == user_select_id, i);
		}
	}

    void SetIcon(int _idx,int _avatar_id)
    {
        int arraycnt = Utility.GetArrayLength(m_Objects);
        
        if (_idx >= arraycnt) { return; }

        if (_avatar_id < 0)
        {
            m_Objects[_idx].ParentObject.SetActive(false);
        }
        else
        {
            m_Objects[_idx].ParentObject.SetActive(true);
            m_resource_hdl_array[_idx] = GameResourceManager.LoadFromCacheOrDownload<Texture>(
            AssetVersionConfig.eAssetType.AVATAR_ICON,
            _avatar_id,
            eResGroup.None,
            (Texture x) =>
            {
                // The load callback can deliver null; in that case the texture already on the
                // widget stays in place.
                if (x == null) { return; }
                m_Objects[_idx].AvatarIcon.mainTexture = x;
            });
        }
    }

    public void Check(bool _is_select,int _idx)
    {
        if(_idx >= m_Objects.Length){return;}
        m_Objects[_idx].CheckSprite.gameObject.SetActive(_is_select);
    }
}
