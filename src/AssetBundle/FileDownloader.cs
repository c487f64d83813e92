using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ファイルをダウンロードするクラス
/// </summary>
/// <remarks>
/// 【仕様】
/// タイムアウトの検知はしますが、リトライはしません。
/// リトライ処理はメソッド外で行ってください。
/// http/https以外のプロトコルはサポートしていません。
/// </remarks>

public class FileDownloader : MonoBehaviour
{
	/// <summary>
	/// 処理終了時に呼ばれるデリゲート
	/// </summary>
	/// <param name="_is_success">DL成功時(第一引数)、エラー時(第二引数)</param>
	/// <param name="_www">www, DL失敗の場合は null </param>
	public delegate void OnEnd(bool _is_success, WWW _www);

	/// <summary>
	/// 進捗
	/// </summary>
	/// <value>The progress time.</value>
	public float ProgressTime { private set; get; }

	// 保存先のディレクトリ
	public enum eSaveDirectry
	{
		/// <summary>
		/// With NONE the data stays in memory: GetSavePath returns an empty string and DownloadImpl
		/// skips SaveFile.
		/// </summary>
		NONE=0,
		CACHE=1,
		SAND_BOX=2
	};
	
	private string m_url;
	private eSaveDirectry m_save_dir;
	/// <summary>
	/// The root directory followed by the relative path, with no separator added between them.
	/// SaveFile appends "/" and the file name.
	/// </summary>
	private string m_save_path;
	private OnEnd m_on_end;
	/// <summary>
	/// Measured in seconds of TimeManager.ElapsedTime. The static Download sets it to 20.
	/// </summary>
	private float m_time_out;
	/// <summary>
	/// When true, a timeout shows a dialog and the request is made again. When false, a timeout
	/// ends the download and reports failure.
	/// </summary>
	private bool  m_time_out_retry;
	/// <summary>
	/// The outer loop resets these three flags before each attempt. DownloadImpl or the dialog's
	/// close callback sets them, and the outer loop reads them to choose between stopping, waiting
	/// and retrying.
	/// </summary>
	private bool m_download_success;
	private bool m_open_retry_window;
	private bool m_close_retry_window;

	private enum eWWWResult
	{
		SUCCESS = 0,
		FAILURE = 1,
		TIMEOUT = 2
	}
	
	/// <summary>
	/// DownloadImpl writes this on every attempt, and the outer loop reads it after DownloadImpl
	/// returns.
	/// </summary>
	private eWWWResult m_www_result;

	/// <summary>
	/// ダウンロード開始
	/// </summary>
	/// <returns>自身の参照.</returns>
	/// <param name="_url">URL[http://が無い場合には付ける]</param>
	/// <param name="_save_dir">保存先の[FileDownloader.eSaveDirectry.NONE]の場合は保存しない。オンメモリでのデータ操作が可能。サンドボックスだとiCloudへの格納に注意で使用不可.</param>
	/// <param name="_relative_path">保存先のディレクトリからの相対パス[保存先指定時のみ有効] _save_datry を任意に指定した場合には必須</param>
	/// <param name="_is_lock_ctrl">true : UIStateControllerでのLock状態を作る / false : 作らない</param>
	/// <param name="_on_end">終了時のデリゲート</param>
	/// <param name="_time_out_retry">タイムアウトしたらダイアログ表示するかどうか。</param>
	public static FileDownloader Download(string _url, eSaveDirectry _save_dir, string _relative_path, bool _is_lock_ctrl, OnEnd _on_end, bool _time_out_retry = true)
	{
		// A null or empty URL returns null before any GameObject is made, so OnEnd is never called
		// for it.
		if (string.IsNullOrEmpty(_url))
		{
			return null;
		}

		GameObject go = new GameObject("FileDownloader");
		FileDownloader fd = go.AddComponent<FileDownloader>();
		
		fd.m_url = (_url.Contains("http://") || _url.Contains("https://")) ? _url : "http://" + _url;
		fd.m_save_dir = _save_dir;
		fd.m_save_path = GetSavePath(_save_dir, _relative_path);
		fd.m_on_end = _on_end;
		fd.m_time_out = 20.0f;
		fd.m_time_out_retry = _time_out_retry;

		// The coroutine runs on the new component, so it lives until the outer Download destroys
		// the GameObject.
		fd.StartCoroutine(fd.Download(_is_lock_ctrl));
		return fd;
	}

	/// <summary>
	/// 簡易ダウンロード
	/// </summary>
	public static FileDownloader Download(string _url, bool _is_lock_ctrl, OnEnd _on_end)
	{
		// Data stays in memory only, and a timeout leads to a dialog and a retry.
		return FileDownloader.Download(_url, eSaveDirectry.NONE, null, _is_lock_ctrl, _on_end, true);
	}

	/// <summary>
	/// ダウンロード
	/// </summary>
	/// <returns>The download.</returns>
	IEnumerator Download(bool _is_lock_ctrl)
	{
		// Matched by the PopState at the end. Every attempt runs with the whole UI disabled.
		UIStateController.PushState();
		UIStateController.SetUIState(UIStateController.UIType.All, UIStateController.UIState.Disable);

		while(true)
		{
			// Cleared on each pass so that a retry never sees the previous attempt's flags.
			m_download_success = false;
			m_open_retry_window = false;
			m_close_retry_window = false;

			// Resumes only after DownloadImpl has finished, including any OnEnd call it made.
			yield return StartCoroutine(DownloadImpl(_is_lock_ctrl));

			// Success and error both end the loop immediately. Only a timeout can lead to another
			// attempt.
			if(m_download_success || m_www_result == eWWWResult.FAILURE)
			{
				break;
			}
			else if(m_www_result == eWWWResult.TIMEOUT)
			{
				// リトライ Popup が出ている場合にはリトライ回数のカウントを行わない
				if(m_time_out_retry)
				{
					// Always true at this point, because DownloadImpl sets it on every timeout
					// when m_time_out_retry is true.
					if(m_open_retry_window)
					{
						// Checks once per frame until the dialog's on_closed callback sets
						// m_close_retry_window. The outer loop then requests again.
						while(true)
						{
							if(m_close_retry_window)
							{
								break;
							}
							
							yield return null;
						}
						
						// Removes the state DownloadImpl pushed to enable the UI for the dialog.
						// This returns the UI to the disabled state before the next attempt.
						UIStateController.PopState();
					}
				}
				else
				{
					break;
				}
			}
		}
		
		// Unity defers Destroy until the end of the frame, so the PopState below still runs.
		GameObject.Destroy(gameObject);
		UIStateController.PopState();
	}
	
	/// <summary>
	/// 実装部分
	/// </summary>
	IEnumerator DownloadImpl(bool _is_lock_ctrl)
	{
		// The WWW is disposed when this block ends, so the instance passed to OnEnd is only usable
		// inside the callback.
		using(WWW www = new WWW(m_url))
		{
			m_www_result = eWWWResult.SUCCESS;
			
			// Start time for the timeout check. For example, a request made at 100.0 times out on
			// the first frame after 120.0, such as 120.1; at exactly 120.0 it does not.
			float request_time = TimeManager.ElapsedTime;;
			
			while(www.isDone == false)
			{
				float elapsed_time = TimeManager.ElapsedTime;
				// Stores the WWW progress fraction, from 0 to 1, rather than a time.
				ProgressTime = www.progress;
				
				// 接続がタイムアウトしているかどうか
				if((elapsed_time - request_time) > m_time_out)
				{
					// Leaves the loop while the request is still unfinished. The error check below
					// is skipped for this case.
					m_www_result = eWWWResult.TIMEOUT;
					break;
				}
				
				yield return null;
			}
			
			// 接続がタイムアウトしていたらループを抜けたので、まだ通信中で続きがある
			if(m_www_result == eWWWResult.TIMEOUT)
			{
				// なにもしない
			}
			else if(www.error != null)
			{
				// Any non-null error text counts as failure, and the outer loop treats failure as
				// final.
				m_www_result = eWWWResult.FAILURE;
			}
			
			switch(m_www_result)
			{
			case eWWWResult.SUCCESS:
				
				// 保存先のDifrectryがnoneでない場合には、ファイルを保存を行う
				if (m_save_dir != eSaveDirectry.NONE)
				{
					// Reached only when the request completed without an error.
					this.SaveFile(www.bytes);
				}
				
				m_download_success = true;
				break;
			case eWWWResult.FAILURE:
				
				// エラー時は何もしない
				break;
			case eWWWResult.TIMEOUT:
				
				// タイムアウトしていた場合
				if(m_time_out_retry)
				{
					// Makes the outer loop wait for the dialog to close before it retries.
					m_open_retry_window = true;
					
					// Enables the UI on top of the disabled state so the dialog can be tapped. The
					// outer loop pops this state after the dialog closes.
					UIStateController.PushState();
					UIStateController.SetUIState(UIStateController.UIType.All, UIStateController.UIState.Enable);
					
					MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting()
					{
						win_type	= CommonWindow.eWinType.Yes,
						text_id		= "win_net_timeout",
						is_immediate = true,
						on_closed	= ()=>
						{
							// Runs when the player closes the dialog, which ends the outer loop's
							// wait.
							m_close_retry_window = true;
						}
					});
				}
				
				break;
			}
			
			// タイムアウトでリトライする場合は終了時のデリゲートを呼ばない
			if(m_www_result == eWWWResult.TIMEOUT && m_time_out_retry)
			{
			}
			else if(m_on_end != null)
			{
				// Reached on success, on failure, and on a timeout without retry. The first
				// argument is true only on success.
				m_on_end(m_www_result == eWWWResult.SUCCESS, www);
			}
		}
	}
	
	
	// ファイルの保存
	void SaveFile(byte[] _bytes)
	{
		string file_name = GetFileName(m_url);
		// Uses the same path layout that IsDownloadedFile checks.
		string save_path = string.Format("{0}/{1}", m_save_path, file_name);
		FileManager.Save(_bytes, save_path);
	}
	
	// ファイル名を取得
	static string GetFileName(string _url)
	{
		// http://* から / で分割した後、後ろからとってくる
		string[] split = _url.Split('/');
		// A URL that ends in '/' gives an empty file name.
		return split[ split.Length-1 ];
	}

	// 保存先のファイル名
	static string GetSavePath(eSaveDirectry _save_dir, string _relative_path)
	{
		if (_save_dir == eSaveDirectry.NONE)
		{
			return string.Empty;
		}
		
		// Every value other than CACHE, including SAND_BOX, uses the sandbox root.
		string root_path = (_save_dir == eSaveDirectry.CACHE) ? FileManager.GetCachePath() : FileManager.GetSandboxRootPath();
		return string.Format("{0}{1}", root_path, _relative_path);
	}

	/// <summary>
	/// ダウンロードするファイルがダウンロード済みかどうか
	/// </summary>
	/// <returns>true：ダウンロード済み / false：ダウンロードしていない</returns>
	public static bool IsDownloadedFile(string _url, eSaveDirectry _save_dir, string _relative_path)
	{
		string file_name = FileDownloader.GetFileName(_url);
		string save_path = FileDownloader.GetSavePath(_save_dir, _relative_path);
		// Builds the path in the same way as SaveFile, so a file saved with the same URL,
		// directory and relative path is found here.
		string load_path = save_path + "/" + file_name;
		
		return FileManager.Exists(load_path);
	}
}
