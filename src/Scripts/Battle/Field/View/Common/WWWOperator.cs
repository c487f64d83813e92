/*
 * Runs one HTTP request per worker and reports it to an IWWWOperator. Run, RunDownloadOrCache and
 * Post wait until Caching.ready, store the operator, create the WWW and start UpdateWWW.
 * CheckWWWState reports progress each frame until the request is done or the timeout passes.
 * UpdateWWW then builds an HttpTransaction, calls Response once and calls Kill. Kill waits for the
 * request to finish, then disposes it and destroys the worker's game object, so each worker
 * handles one request.
 */
using System;
using System.Collections;
using UnityEngine;

public class WWWWorker : MonoBehaviour
{
	WWW mWWW;
	IWWWOperator operation;

	/// <summary>
	/// Relative request URLs are joined to the manager's host URL.
	/// </summary>
	public IEnumerator Run(IWWWOperator wwwOperator, Optional<float> timeOut)
	{
		while(!Caching.ready)
		{
			yield return 0;
		}
		operation = wwwOperator;
		mWWW = new WWW(AbstractManager<WWWManager>.GetInstance().GetHostURL() + wwwOperator.RequestURL);
		StartCoroutine(UpdateWWW(wwwOperator,timeOut));
	}

	/// <summary>
	/// The URL is used as given, and the version selects the Unity cache entry.
	/// </summary>
	public IEnumerator RunDownloadOrCache(IWWWOperator wwwOperator, int version, Optional<float> timeOut)
	{
		
		while(!Caching.ready)
		{
			yield return 0;
		}
		operation = wwwOperator;
		string url = string.Empty;
		url = wwwOperator.RequestURL;
		mWWW = WWW.LoadFromCacheOrDownload(url, version);
		StartCoroutine(UpdateWWW(wwwOperator,timeOut));
	}

	public IEnumerator Post(IWWWOperator wwwOperator, WWWForm form,Optional<float> timeOut)
	{
		while(!Caching.ready)
		{
			yield return 0;
		}
		operation = wwwOperator;
		string url = string.Empty;
		// Any URL containing "http" is used as given. Every other URL is prefixed with the API
		// host.
		if( wwwOperator.RequestURL.Contains("http"))
		{
			url = wwwOperator.RequestURL;
		}
		else
		{
			url = AbstractManager<WWWManager>.GetInstance().APIHostURL() + wwwOperator.RequestURL;
		}
		mWWW = new WWW(url,form);
		StartCoroutine(UpdateWWW(wwwOperator,timeOut));
	}

	private IEnumerator UpdateWWW(IWWWOperator wwwOperator,Optional<float> timeOut)
	{
		yield return StartCoroutine(CheckWWWState(wwwOperator,timeOut));
		wwwOperator.Progress(mWWW.progress);
		StopCoroutine("CheckProgress");

		HttpTransaction tr = new HttpTransaction();
		// The request is still pending only when the timeout cut the wait short.
		if(!mWWW.isDone){
			tr.State = eHttpState.TimeOut;
			tr.RetCode = "TimeOut";
			tr.Reason = "TimeOut";
		}
		else if(mWWW.error == null)
		{
			tr.State = eHttpState.Success;
		}
		else
		{
			tr.State = eHttpState.Failed;
			tr.Reason = mWWW.error;
			tr.RetCode = string.Empty;
			if(!string.IsNullOrEmpty(tr.Reason))
			{
				// RetCode is the first space-separated word of the error. For example, "404 Not
				// Found" gives "404".
				string[] split = tr.Reason.Split(new char[]{' '});
				tr.RetCode = split[0];
			}
		}
			
		yield return 0;
		// Stops the progress loop and any other coroutines on this worker before the single
		// Response call.
		StopAllCoroutines();
		wwwOperator.Response(tr, mWWW);
		Kill();
	}
	
	private IEnumerator CheckWWWState(IWWWOperator wwwOperator,Optional<float> timeOut)
	{
		float elapsedTime = 0.0f;
		while (!mWWW.isDone)
		{
			wwwOperator.Progress(mWWW.progress);
			// Time.deltaTime is scaled frame time, so Time.timeScale changes how fast the timeout
			// is reached. With no valid timeout, the loop waits until the request is done.
			elapsedTime+= Time.deltaTime;
			if( timeOut.IsValid && timeOut.Value <= elapsedTime )
			{
				break;
			}
			else
			{
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Destruction waits for isDone, so a timed-out or cancelled worker stays alive until the
	/// request itself ends.
	/// </summary>
	void Kill()
	{
		StartCoroutine (Utility.Enumerator.CondAction (
			()=>{
				return mWWW.isDone;
			},
			()=>{
				mWWW.Dispose();
				mWWW = null;
				Destroy(this.gameObject);
			}
		));
	}

	/// <summary>
	/// Reports a Cancel transaction with no RetCode or Reason. It needs a prior Run,
	/// RunDownloadOrCache or Post, because operation is only set there.
	/// </summary>
	public void Cancel()
	{
		StopAllCoroutines();
		var tr = new HttpTransaction();
		tr.State = eHttpState.Cancel;
		operation.Response(tr, mWWW);
		Kill();
	}

	void OnDestroy()
	{
		mWWW = null;
		operation = null;
	}
}
