/// <summary>
/// WWW通信のエラーコード.
/// </summary>
class WWWErrorCode
{
	/// <summary>
	/// Each member has an explicit value, so reordering or inserting members does not renumber
	/// existing codes, which skip from 0 to 11.
	/// </summary>
	public enum eErrorCode
	{
        Cancel = 0,                                                                                         // キャンセル.
		LoadAssetFailed = 11,																				// WWWエラー.
        LoadAssetAreaFailed = 12,                                                                           // エリアファイルロードエラー

    }
}
