/*
 * Sends POST requests and supplies the API and download base URLs. The URLs are read once, on
 * first need, from a Resources text asset of key=value lines. RequestPost builds a form, wraps the
 * caller's operator in a PostOperation held in m_running, and starts the send as a coroutine on a
 * new WWWWorker object with a 30-second timeout. The worker reports back through the
 * PostOperation, which drops itself from m_running before forwarding, so IsRunning is true while
 * any request still awaits its response.
 */
using System.Collections.Generic;
using UnityEngine;

//================================================================================
// 通信マネージャー
// POSTを WWWWorker に渡して実行し、通信中はPostを保持しておく
// 接続先は Resources の ServerSetting（"api_url=..." / "download_url=..." の行）から読む
//================================================================================
public class WWWManager : AbstractManager<WWWManager>
{
	//============================================================
	// 定数
	//============================================================
	private const string	SETTING_PATH	= "ServerSetting";
	private const string	KEY_API_URL		= "api_url";
	private const string	KEY_DOWNLOAD_URL	= "download_url";
	/// <summary>
	/// Handed to each worker as the timeout for one request.
	/// </summary>
	private const float		TIME_OUT		= 30.0f;		// タイムアウト（秒）

	//============================================================
	// 通信中のPost（Workerからの応答を元のOperatorへ渡す）
	//============================================================
	private class PostOperation : IWWWOperator
	{
		/// <summary>
		/// Lets Response reach the manager's running list.
		/// </summary>
		private WWWManager			m_owner;
		private IWWWOperator		m_operation;
		private WWWPostBaseModel	m_post;

		public PostOperation(WWWManager _owner, IWWWOperator _operation, WWWPostBaseModel _post)
		{
			m_owner		= _owner;
			m_operation	= _operation;
			m_post		= _post;
		}

		/// <summary>
		/// Reports the wrapped operator's URL unchanged.
		/// </summary>
		public string RequestURL { get { return m_operation.RequestURL; } }

		public void Response(HttpTransaction _transaction, WWW _www)
		{
			// Removing first means IsRunning already counts this request as finished when the
			// caller's Response runs.
			m_owner.m_running.Remove(this);
			m_operation.Response(_transaction, _www);
			m_post = null;
		}

		public void Progress(float _progress)
		{
			m_operation.Progress(_progress);
		}
	}

	//============================================================
	// メンバー変数宣言
	//============================================================
	private List<PostOperation>	m_running	= new List<PostOperation>();
	/// <summary>
	/// Null marks the settings as not yet read; LoadSetting sets both to empty before parsing, so a
	/// missing asset or key leaves "" and is not read again.
	/// </summary>
	private string				m_api_url		= null;
	private string				m_download_url	= null;

	//============================================================
	// Awake( モノビヘイビア )
	//============================================================
	protected override void Awake()
	{
		base.Awake();
		LoadSetting();
	}

	//============================================================
	// ゲッター
	//============================================================
	// 通信中か
	public bool IsRunning
	{
		get { return m_running.Count > 0; }
	}

	// APIのURL（末尾 "/"）
	public string APIHostURL()
	{
		LoadSetting();
		return m_api_url;
	}

	// GET用のURL（APIと同じ）
	public string GetHostURL()
	{
		return APIHostURL();
	}

	// ダウンロード用のURL（末尾 "/"）
	public string GetDownloadsURL()
	{
		LoadSetting();
		return m_download_url;
	}

	//============================================================
	// POST通信
	//============================================================
	public void RequestPost(IWWWOperator _operation, WWWPostBaseModel _post)
	{
		WWWForm form = new WWWForm();
		foreach( KeyValuePair<string, string> pair in _post.PostData )
		{
			// Null values are sent as empty fields.
			form.AddField(pair.Key, pair.Value ?? string.Empty);
		}

		PostOperation operation = new PostOperation(this, _operation, _post);
		m_running.Add(operation);

		Optional<float> time_out = new Optional<float>();
		time_out.Value = TIME_OUT;
		time_out.Valid();

		// Each request gets its own worker GameObject, and its coroutine runs on that object.
		WWWWorker worker = new GameObject("WWWWorker").AddComponent<WWWWorker>();
		worker.StartCoroutine(worker.Post(operation, form, time_out));
	}

	//============================================================
	// 接続先の読み込み
	//============================================================
	private void LoadSetting()
	{
		if( m_api_url != null ) return;

		m_api_url = string.Empty;
		m_download_url = string.Empty;

		TextAsset asset = Resources.Load(SETTING_PATH, typeof(TextAsset)) as TextAsset;
		if( asset == null )
		{
			Debug.LogError("WWWManager : " + SETTING_PATH + " not found");
			return;
		}

		// Lines are split on '\n' only; the Trim calls below remove the '\r' left by CRLF endings,
		// and lines without '=' are skipped.
		foreach( string line in asset.text.Split('\n') )
		{
			int sep = line.IndexOf('=');
			if( sep < 0 ) continue;

			string key = line.Substring(0, sep).Trim();
			// The value is everything after the first '=', so "api_url = host/api" yields key
			// "api_url" and value "host/api/".
			string url = line.Substring(sep + 1).Trim();
			// An empty value stays empty and gets no slash.
			if( url.Length > 0 && url.EndsWith("/") == false ) url += "/";

			// A key repeated later in the file overwrites the earlier value.
			if( key == KEY_API_URL )			m_api_url = url;
			else if( key == KEY_DOWNLOAD_URL )	m_download_url = url;
		}
	}
}
