/*
 * Task that fetches in-field information from the server. Begin disables UI and refreshes the SNS
 * access token, then uses the new token and secret for a background GetPlayingInfo post. Success
 * and cancel both end the wait in Loop. End restores UI state and passes the received data to the
 * callback.
 */
using System;

namespace FieldTask{

/// <summary>
/// フィールド中に必要な情報を取得するタスク.
/// </summary>
public class FieldTaskGetPlayingInfo : TaskBase {
	private Action<GetPlayingInfoReceived>	m_on_end;
	private GetPlayingInfoReceived 			m_received;
	private bool 							m_is_end_communicate;

	// 終了コールバック.
	public FieldTaskGetPlayingInfo(Action<GetPlayingInfoReceived> _on_end) {
		m_on_end			= _on_end;
		m_received			= null;
		m_is_end_communicate = false;
	}


	public override bool Begin() {
		UIStateController.PushAndDisable();

		// サーバーとの通信は最新のトークンが必要なのでリフレッシュする.
		PlayData.SNSStatus.RefreshAccessToken((_token, _token_secret)=>{
			this.PostGetPlayingInfo(_token, _token_secret);
		});

		return true;
	}

	public override bool Loop() {
		return m_is_end_communicate;
	}

	public override bool End() {
		// After a cancelled post, or a reply of another type, m_received is still null, so the
		// callback must accept null.
		UIStateController.PopState();

		if (m_on_end != null) {
			m_on_end(m_received);
		}
		return true;
	}

	// サーバーと通信.
	private void PostGetPlayingInfo(string _token, string _token_secret) {
		var connection		= new ConnectionClient();
		var api				= new GetPlayingInfoPost();

		api.OnReceivedResponseEvent	= connection.OnReceivedPostResult;
		api.SetSNSUserToken(_token);
		api.SetSNSUserTokenSecret(_token_secret);
		connection.DontCheckMasterVersion = true;	// サーバーから受け取るデータ内にバージョンのタグがないので無効にする.
		
		connection.OnSuccessEvent	= this.OnSuccessGetPlayingInfo;
		connection.OnCancelEvent	= this.OnCancelGetPlayingInfo;
		connection.WWWPost(api, api, isBackgroundCommunication:true);
	}

	// 通信成功.
	private void OnSuccessGetPlayingInfo(WWWReceivedBaseModel _receive) {
		// The flag is set before the type check, so a reply of the wrong type still ends the task
		// instead of leaving it waiting.
		m_received = _receive as GetPlayingInfoReceived;
		m_is_end_communicate = true;

		if (m_received == null) {
			return;
		}

		// 保管.
		PlayData.PlayerData.MailUnreadCount = m_received.MailUnreadCount;
	}

	// 通信エラー.
	private void OnCancelGetPlayingInfo(WWWReceivedBaseModel _receive) {
		m_is_end_communicate = true;
	}

	// オフライン.
	private void OnOfflineGetPlayingInfo() {
		m_is_end_communicate = true;
	}
}

}	// FieldTask.
