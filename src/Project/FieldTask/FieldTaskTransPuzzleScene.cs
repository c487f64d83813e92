/*
 * Switches to the puzzle scene, first downloading the stage's map and BGM assets when they are not
 * cached. One constructor sets up normal play with submitted items and a tutorial flag. The other
 * sets up a replay from replay text in REPLAY mode. Begin looks up the stage. If any required
 * asset needs downloading, it shows an untouchable progress window and waits in DOWNLOADING_ASSET
 * until that window closes; otherwise it goes straight to END. End builds the scene parameters
 * from every stored field and changes the scene.
 */
using UnityEngine;
using SaveDataDefine;

namespace FieldTask
{
	public class FieldTaskTransPuzzleScene : TaskBase
	{
		private enum ePhase
		{
			PRE_DOWNLOAD_ASSET,
			DOWNLOADING_ASSET,
			END
		}

		private StageConfig.eCategory m_stg_ctgr;

		private int m_stg_id;

		private PuzzleConfig.eMode m_play_mode;

		private string m_replay_text;

		private int[] m_submission_item_id_array;

		private bool m_is_tutorial_play;

		private ePhase m_phase;

		public FieldTaskTransPuzzleScene(
			StageConfig.eCategory _ctgr,
			int _stage_masters_id,
			PuzzleConfig.eMode _play_mode,
			int[] _submission_item_id_array,
			bool _is_tutorial_play
			)
		{
			m_stg_ctgr = _ctgr;
			m_stg_id = _stage_masters_id;
			m_play_mode = _play_mode;
			m_submission_item_id_array = _submission_item_id_array;
			m_is_tutorial_play = _is_tutorial_play;
			m_phase = ePhase.PRE_DOWNLOAD_ASSET;
		}

		public FieldTaskTransPuzzleScene(
			StageConfig.eCategory _ctgr,
			int _stage_masters_id,
			string _replay_text
			)
		{
			m_stg_ctgr = _ctgr;
			m_stg_id = _stage_masters_id;
			m_replay_text = _replay_text;
			m_play_mode = PuzzleConfig.eMode.REPLAY;
			m_submission_item_id_array = null;
			m_phase = ePhase.PRE_DOWNLOAD_ASSET;
		}

		public override bool Begin()
		{
			if (m_phase == ePhase.PRE_DOWNLOAD_ASSET)
			{
				// END is set first, so an unknown stage or an empty download list finishes at
				// once.
				m_phase = ePhase.END;
				// If the stage is not found, no asset check happens, but End still changes the
				// scene.
				StageMastersBase stage_masters = GameDataManager.PuzzleStageConfig.SearchPuzzleStageData(m_stg_id, m_stg_ctgr);
				if (stage_masters != null)
				{
					// プレイ開始時の時点で必要なアセットのバージョンデータを取得
					AssetVersionMasters[] require_asset_versions = new AssetVersionMasters[]
						{
							// マップロード
							GameDataManager.AssetVersionConfig.Search(
								AssetVersionConfig.eAssetType.PUZZLE_MAP,
								stage_masters.MapId
								),
							// bgmロード
							GameDataManager.AssetVersionConfig.Search(
								AssetVersionConfig.eAssetType.PUZZLE_BGM,
								stage_masters.BGMAssetId
								)
						};
					// 各アセットが最新かチェックしキャッシュされていないアセットのバージョンデータを取得
					require_asset_versions = GameResourceManager.ExtractNotCachedAssets(require_asset_versions);
					// ダウンロードが必要なアセットがあればダウンロードシーンへ進む
					int download_length = Utility.GetArrayLength(require_asset_versions);
					// For example, if only the BGM entry comes back uncached, the length is 1 and
					// the progress window opens. With nothing returned the length is 0 and the
					// phase stays END.
					if (download_length > 0)
					{
						m_phase = ePhase.DOWNLOADING_ASSET;
						MenuUtil.CommonWindowSetting common_win_setup = new MenuUtil.CommonWindowSetting()
						{
							win_type = CommonWindow.eWinType.CantTouch,
							cont_id = "win_cnt_ProgressBar",
							on_setup = (_info) =>
							{
								MenuDownloadContent download_content = _info.window_content.GetComponent<MenuDownloadContent>();
								download_content.Setup(require_asset_versions);
							},
							on_closed = () =>
							{
								// Closing the progress window is the only way out of
								// DOWNLOADING_ASSET; the next Begin then returns true.
								m_phase = ePhase.END;
							},
						};
						MenuUtil.ShowMenu(common_win_setup);
					}
				}
			}

			return (m_phase == ePhase.END);
		}

		public override bool Loop()
		{
			return true;
		}

		public override bool End()
		{
			// The replay constructor leaves the tutorial flag false and the item array null, and
			// the normal constructor leaves the replay text null.
			ChangeSceneParamField parameter = new ChangeSceneParamField()
			{
				stg_ctgr = m_stg_ctgr,
				stg_id = m_stg_id,
				play_mode = m_play_mode,
				replay_text = m_replay_text,
				submission_item_id_array = m_submission_item_id_array,
				is_tutorial_play = m_is_tutorial_play,
			};
			SceneManager.GetInstance().ChangeScene(SceneManager.eSceneType.Puzzle, parameter);

			return true;
		}
	}
}
