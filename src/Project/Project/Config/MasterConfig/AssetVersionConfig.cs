/*
 * Holds the asset version master table and finds a row by asset type together with asset id.
 */
using System;
using System.Linq;

public class AssetVersionConfig : IConfig
{
	public enum eAssetType
	{
		NONE = 0,

		AVATAR_ICON,

		WORLD_MAP,

		WORLD_ICON,

		PUZZLE_MAP,

		EVENT_RANKING_BANNER,

		PUZZLE_BGM,
	}

	private SimpleMasterData<AssetVersionMasters> m_asset_version_masters;

	public AssetVersionConfig()
	{
		m_asset_version_masters = new SimpleMasterData<AssetVersionMasters>();
	}

	public void SetAssetVersionMasters(AssetVersionMasters[] _asset_version_masters)
	{
		m_asset_version_masters.Table = _asset_version_masters;
	}

	public AssetVersionMasters Search(eAssetType _type, int _asset_id)
	{
		// If several rows share the same type and id, the first one in table order is returned.
		return m_asset_version_masters.Table.FirstOrDefault((x) => ((x.Type == _type) && (x.AssetId == _asset_id)));
	}

	public void Unload()
	{
		m_asset_version_masters.Unload();
	}
}
