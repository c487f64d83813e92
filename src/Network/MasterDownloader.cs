/*
 * Fetches master data with two chained requests and reports the result once, through the callback
 * passed to DownloadMasters. The first request returns the master URL and version, which are kept
 * in m_receivedDataBase. Its success starts the second request, sent to that URL. The stored
 * version is written to PlayData and saved only when the second request succeeds, so a failed run
 * keeps the old version. A cancel from either request ends in Finish(false). Factory creates the
 * GameObject, but nothing in this class destroys it.
 */
using System;
using UnityEngine;

public class MasterDownloader : MonoBehaviour
{
	GetDataBaseReceived m_receivedDataBase;
	Action<bool> m_onFinishedEvent;
	bool m_isMasterExists;

	public static MasterDownloader Factory()
	{
		GameObject obj = new GameObject("Downloader");
		MasterDownloader component = obj.AddComponent<MasterDownloader>(); 
		return component;
	}

	public void DownloadMasters(Action<bool> onFinished)
	{
		// Matched by the PopState in Finish.
		UIStateController.PushAndDisable();
		m_isMasterExists = GameDataManager.IsExistsAllMasters();
		m_onFinishedEvent = onFinished;
		GetDataBaseRetry();
	}

	void Finish(bool result)
	{
		UIStateController.PopState();
		// The state is popped before the callback, so the callback runs with the UI state
		// restored.
		m_onFinishedEvent(result);
	}

	void GetDataBaseRetry()
	{
		var client = new ConnectionClient();
		var post	  = new GetDataBasePost();
		client.OnSuccessEvent		  = GetDataBaseSuccess;
		client.OnCancelEvent		  = (r) => Finish(false);
		client.DontCheckMasterVersion = true;
		client.IsDontRetry			  = false;
		client.IsDontCancel			  = true;
		post.OnReceivedResponseEvent  = client.OnReceivedPostResult;

		// No icon is shown, so ConnectionClient skips its dialogs, and any error goes straight to
		// OnCancelEvent.
		client.WWWPost( post, post, false, 1.0f );
	}


	void GetDataBaseSuccess(WWWReceivedBaseModel received)
	{
		m_receivedDataBase = received as GetDataBaseReceived;

		MasterDownloadRetry();
	}

	void MasterDownloadRetry()
	{
		var post = new MasterDownloadPost();
		// The API name is the master URL from the first response, so this request can only be
		// built after GetDataBaseSuccess has stored it.
		post.SetApiName = m_receivedDataBase.MasterUrl;
		var client				 = new ConnectionClient();
		client.IsDontRetry		 = false;
		client.IsDontCancel      = true;
		client.OnSuccessEvent	 = MasterDownloadSuccess;
		client.OnCancelEvent	 = (r) => Finish(false);
		client.DontCheckMasterVersion = true;
		post.OnReceivedResponseEvent = client.OnReceivedPostResult;
		// Shows the communicating icon with no delay. Because IsDontRetry is false, an error shows
		// a retry dialog.
		client.WWWPost( post, post, true, 0.0f );
	}
	
	void MasterDownloadSuccess(WWWReceivedBaseModel receive)
	{
		// Master DLが成功したら、適応したマスターのVersionにDLしたVersionを設定する。
		PlayData.GameStatus.MasterVersion = m_receivedDataBase.MasterVersion;
		// Saves the updated version so that the ConnectionClient version check stops prompting.
		SaveData.SaveGameManagementData();
		Finish(true);
	}


}
