/*
 * Fetches a stage's info from the server, makes sure the stage data file is present locally, and
 * then calls an optional callback with the stage id. Begin sends the request. The connection and
 * download callbacks move the phase forward, and Loop reports the task finished once the phase
 * leaves COMMUNICATING and DOWNLOADING. If the local copy does not match, the file is downloaded
 * while all UI is disabled, and the new version is saved. End calls the callback only when the
 * phase reached PRE_SHOW_STAGE, so on FAILED the task ends without selecting a stage.
 */
using UnityEngine;
using System;
using System.Linq;
using SaveDataDefine;
namespace FieldTask
{
	public class FieldTaskGetStageInfo : TaskBase
	{
		private enum ePhase
		{
			PRE_COMMUNICATE = 0,
			COMMUNICATING,
			DOWNLOADING,
			PRE_SHOW_STAGE,
			FAILED
		}
		#region PrivateMember

		private ePhase m_phase; // 現在のフェーズ

		private int m_world_masters_id;

		private int m_stage_masters_id;

		private Action<int> m_on_select_stage;

		private APIStructures.StageInfo m_stage_info;

		#endregion

		#region ConstructorDestructor

		public FieldTaskGetStageInfo(
									int _world_masters_id,
									int _stage_masters_id,
									Action<int> _on_select_stage = null
									)
		{
			m_phase = ePhase.PRE_COMMUNICATE;
			m_world_masters_id = _world_masters_id;
			m_stage_masters_id = _stage_masters_id;
			m_on_select_stage = _on_select_stage;
		}

		#endregion

		#region PublicMethod

		public override bool Begin()
		{
			m_phase = ePhase.COMMUNICATING;

			// ここで通信
			PostGetStageInfo(m_stage_masters_id);

			return true;
		}

		public override bool Loop()
		{
			// Finished means PRE_SHOW_STAGE or FAILED; only the asynchronous callbacks below set
			// either of those.
			return ((m_phase != ePhase.COMMUNICATING) && (m_phase != ePhase.DOWNLOADING));
		}

		public override bool End()
		{
			// ステージセレクトはここ
			if (m_phase == ePhase.PRE_SHOW_STAGE && (m_on_select_stage != null))
			{
				m_on_select_stage(m_stage_masters_id);
			}

			return true;
		}

		#endregion


		#region PrivateMethod

		private void PostGetStageInfo
			(
			int _stage_mastars_id
			)
		{
			ConnectionClient connect_client = new ConnectionClient();
			var _post = new GetStageInfoPost();

			// The post hands its response to the client, which then raises OnSuccessEvent or
			// OnCancelEvent set below.
			_post.OnReceivedResponseEvent = connect_client.OnReceivedPostResult;
			_post.SetStageMastersID
				(
				_stage_mastars_id
				);

			connect_client.OnSuccessEvent = OnSuccessGetStageInfo;
			connect_client.OnCancelEvent = OnCancelGetStageInfo;
			connect_client.WWWPost(_post, _post, isJsonParse: true);
		}

		private void OnSuccessGetStageInfo(WWWReceivedBaseModel _receive)
		{
			GetStageInfoReceived get_stage_info_received = _receive as GetStageInfoReceived;

			if( get_stage_info_received == null )
			{
				return;
			}

			m_stage_info = get_stage_info_received.StageInfo;

			// The local file is checked against the path, file name and version just received from
			// the server.
			bool downloaded = GameDataManager.CheckExistsStageData(m_stage_info.Path, m_stage_info.FileName, m_stage_info.Version); 
			if (downloaded)
			{
				m_phase = ePhase.PRE_SHOW_STAGE;
			}
			else
			{
				// ここでダウンロード
				UIStateController.PushState();
				// The UI state pushed here is popped in OnEndFileDownload on both success and
				// failure.
				UIStateController.SetUIState(UIStateController.UIType.All, UIStateController.UIState.Disable);
				// Path and FileName are joined with no separator added between them.
				string path = string.Format("{0}{1}",m_stage_info.Path,m_stage_info.FileName);
				m_phase = ePhase.DOWNLOADING;
				FileDownloader.Download(path,
					FileDownloader.eSaveDirectry.SAND_BOX, GameDataManager.PATH_PUZZLE_LAYOUT, true, OnEndFileDownload, true);
			}
		}

		private void OnCancelGetStageInfo
			(
			WWWReceivedBaseModel _receive
			)
		{
			m_phase = ePhase.FAILED;
		}

		private void OnOfflineGetStageInfo()
		{
			m_phase = ePhase.PRE_SHOW_STAGE;
		}

		// ダウンロードが終了したら呼ばれる
		private void OnEndFileDownload(bool _is_success, WWW _www)
		{
			UIStateController.PopState();

			if (!_is_success)
			{
				m_phase = ePhase.FAILED;
				return;
			}
			// The version is recorded and saved before the phase moves on, so the stored version
			// matches the file just downloaded.
			PlayData.FileVersionStatus.SetVersion(m_stage_info.FileName, m_stage_info.Version);
			SaveData.Save(true);
			m_phase = ePhase.PRE_SHOW_STAGE;
		}

		#endregion
	}
}
