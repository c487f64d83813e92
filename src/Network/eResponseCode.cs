/// <summary>
/// サーバー応答コード（Header.resCode = res % 100）のうち、クライアント側で特別に扱うもの
/// </summary>
public enum eResponseCode
{
	APP_FORCE_UPDATE	= 3,	// アプリの強制更新（ResCodeDefine.ERROR_CODE_OLD_VERSION）
	APP_NEW_VERSION		= 33,	// 新しいバージョンのアプリがある
	DELETE				= 34,	// このクライアントは配信終了（ストアのURLへ誘導）
}
