/*
 * Announces a newly opened world. Open sets the world name, disables UI input and loads the world
 * icon through GameResourceManager. The load callback sets the texture, restores UI input and
 * opens the plate with a sound effect. Closing the plate unloads the icon and forwards OnClosed. A
 * handle of 0 means no icon is loaded, and UnloadIcon resets it to 0 after releasing.
 */
using System;
using UnityEngine;

public class WorldOpenPlate : MonoBehaviour
{
    [SerializeField] UIPlate m_Plate = null;              // プレート

    [SerializeField] UITexture m_TextureWorldIcon = null; // ワールドアイコン
    [SerializeField] UILabel m_LabelWorldName = null;     // ワールド名

    //-----------------------------
    // public.
    public Action OnClosed { get; set; }

    //-----------------------------
    // private.
    int m_icon_res_hdl;

    //-----------------------------
    void Awake()
    {
        m_icon_res_hdl = 0;
    }

    void OnDestroy()
    {
        UnloadIcon();
    }

    void UnloadIcon()
    {
        /// テクスチャ参照を外すこと
        if (m_icon_res_hdl != 0)
        {
            // The texture reference is cleared before the resource is unloaded, so the UI does not
            // keep a released texture.
            m_TextureWorldIcon.mainTexture = null;
            GameResourceManager.Unload(m_icon_res_hdl);
            m_icon_res_hdl = 0;
        }
    }

    public void Open(int _world_no)
    {
        // Input stays disabled until the load callback pops the state.
        UIStateController.PushAndDisable();         // 再開時のことを考慮して、UIを停止

        m_LabelWorldName.text = GameDataManager.StageConfig.GetWorldName(_world_no);

        m_TextureWorldIcon.mainTexture = null;
        // Releases an icon left from an earlier Open before loading the new one.
        UnloadIcon();

        m_icon_res_hdl = GameResourceManager.LoadFromCacheOrDownload<UnityEngine.Object>(
            AssetVersionConfig.eAssetType.WORLD_ICON,
            _world_no,
            eResGroup.None,
            (_tex) =>
            {
                // When the texture is null or the widget is gone, the icon is skipped but the
                // plate still opens, so the flow never stalls.
                if (m_TextureWorldIcon != null && _tex != null)
                {
                    m_TextureWorldIcon.mainTexture = _tex as Texture;
                    m_TextureWorldIcon.MakePixelPerfect();
                }

                // プレート描画.
                UIStateController.PopState();   // 再開

                // 表示位置をセットしてからＯＮ
                OpenPlate();
            }
        );
    }

    /// <summary>
    /// プレート開始.
    /// </summary>
    private void OpenPlate()
    {
        // 表示
        m_Plate.Open();

        // SE.
        AbstractManager<SoundManager>.GetInstance().PlaySE(3106, 0f);

        // The handler is assigned right after Open; the plate reaches OnClosed only when its close
        // finishes.
        m_Plate.OnClosed = () =>
        {
            UnloadIcon();

            if (OnClosed != null)
            {
                OnClosed();
            }
        };
    }
}
