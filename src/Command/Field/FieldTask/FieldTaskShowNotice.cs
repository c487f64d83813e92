using UnityEngine;
using System;

namespace FieldTask{
/// <summary>
/// 新着お知らせ.
/// </summary>
public class FieldTaskShowNotice : TaskBase {
	private enum ePhase {
		PRE_GET_NOTICE,
		GETTING_NOTICE,
		PRE_SHOW_NOTICE,
		SHOWING_NOTICE,
		END,
	}

	private ePhase m_phase;
	private APIStructures.NoticeInfo[] m_notice_array;
	private int m_pre_showed_notice;

	public FieldTaskShowNotice() {
		m_phase		= ePhase.PRE_GET_NOTICE;
		m_notice_array = null;
		m_pre_showed_notice = 0;
	}

	public override bool Begin() {
		if(m_phase == ePhase.PRE_GET_NOTICE) {
			m_phase = ePhase.GETTING_NOTICE;
			this.PostGetNotice();
		}

		// Begin completes once either the response or a failure sets PRE_SHOW_NOTICE.
		return m_phase >= ePhase.PRE_SHOW_NOTICE;
	}

	public override bool Loop() {
		if(m_phase == ePhase.PRE_SHOW_NOTICE) {
			var length = Utility.GetArrayLength(m_notice_array);

			// The phase leaves PRE_SHOW_NOTICE on the first Loop, so the windows open only once.
			m_phase = length > 0 ? ePhase.SHOWING_NOTICE : ePhase.END;

			for(int i = 0; i < length; i++) {
				var info = m_notice_array[i];

				// 既読ならダイアログ開かない.
				if(PlayData.SettingStatus.IsIgnoreInformationMastersID(info.ID)) {
					continue;
				}

				// 表示するのでカウントアップ.
				m_pre_showed_notice++;

				MenuUtil.ShowNewsWindow(info, ()=>{
					// 表示終了なのでカウントダウン.
					m_pre_showed_notice--;
				});
			}
		}

		return m_pre_showed_notice <= 0;
	}

	public override bool End() {
		// Saves whatever read state the news windows recorded.
		SaveData.Save(true);

		return true;
	}

	// お知らせ情報取得.
	private void PostGetNotice() {

		var connection = new ConnectionClient();
		var api		   = new GetNoticePost();

		api.OnReceivedResponseEvent	= connection.OnReceivedPostResult;

		connection.OnSuccessEvent	= this.OnSuccessGetNotice;
		connection.OnCancelEvent	= this.OnCancelGetNotice;
		connection.WWWPost(api, api, isBackgroundCommunication:true);
	}

	// 通信が成功した.
	private void OnSuccessGetNotice(WWWReceivedBaseModel _receive){
		var received = _receive as GetNoticeReceived;
		if(received == null) {
			return;
		}

		// 保管.
		m_notice_array = received.NoticeInfoArray;

		// 次のフェイズへ.
		m_phase = FieldTaskShowNotice.ePhase.PRE_SHOW_NOTICE;

		// 更新日が新しい順にソート.
		if (m_notice_array != null) System.Array.Sort(m_notice_array, this.SortNoticeArray);
	}

	// 通信が失敗した.
	private void OnCancelGetNotice(WWWReceivedBaseModel _receive) {

		// offline.
		m_phase = FieldTaskShowNotice.ePhase.PRE_SHOW_NOTICE;
	}
	
	// オフライン.
	private void OnOfflineGetNotice() {

		// offline.
		m_phase = FieldTaskShowNotice.ePhase.PRE_SHOW_NOTICE;
	}

	// 更新日が新しい順にソート.
	private int SortNoticeArray(APIStructures.NoticeInfo _lhs, APIStructures.NoticeInfo _rhs) {
		return _rhs.PublishDatetime.Date.CompareTo(_lhs.PublishDatetime.Date);
	}
}

}	// FieldTask.
