/*
 * Restarts the current puzzle behind a fade. Begin disables the puzzle UI, sets the Loading state
 * and finishes when the fade-out callback fires. Loop rebuilds the stage in a single call,
 * restores the chosen submission items and starts the puzzle. End fades back in, waits for the
 * fade to finish, restores the UI and refreshes the return data.
 */
using UnityEngine;

public partial class PuzzleTask
{
	public class PuzzleTaskReset : TaskBase
	{
		private bool m_is_restart;

		private bool m_is_start_bgn;
		private bool m_is_finished_bgn;
		private int[] m_submission_item_id_array;
		private bool m_is_showed_video;

		/// <summary>
		/// _is_restart defaults to true and becomes StartPuzzle's first argument; PuzzleTaskLoad
		/// passes false there.
		/// </summary>
		public PuzzleTaskReset(int[] _submission_item_id_array, bool _is_showed_video, bool _is_restart = true)
		{
			m_submission_item_id_array = _submission_item_id_array;
			m_is_restart = _is_restart;
			m_is_showed_video = _is_showed_video;
		}

		public override bool Begin()
		{
			// The flag makes the push and fade-out happen once, even though Begin is called again
			// until the fade completes.
			if(!m_is_start_bgn)
			{
				m_is_start_bgn = true;

				UIStateController.PushState();
				UIStateController.SetUIState(UIStateController.UIType.PuzzleAll, UIStateController.UIState.Disable);

				PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

				// 状態をローディング中に設定
				puzzle_mgr.SetState(PuzzleManager.State.Loading);

				// フェードアウト
				FadeManager.FadeOut(
					() =>
					{
						m_is_finished_bgn = true;
					}
				);
			}

			return m_is_finished_bgn;
		}

		public override bool Loop()
		{
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
			puzzle_mgr.ResetPuzzle(m_is_showed_video);

			// パズルのレイアウトを取得
			PuzzleConfig.LayoutInfo[] layout = GameDataManager.PuzzleConfig.LayoutList;

			AbstractManager<PuzzleStageController>.GetInstance().BuildPuzzleObject(layout);

			//☆ミッション開始
			PuzzleConfig.ClearInfo clear_info = GameDataManager.PuzzleConfig.GetClearInfo();
			puzzle_mgr.ReadClearInfo(clear_info, layout);
			puzzle_mgr.SubmissionItemIDArray = m_submission_item_id_array;
			puzzle_mgr.StartPuzzle(m_is_restart, false);

			return true;
		}

		public override bool End()
		{
			// フェードイン
			if(FadeManager.IsFadedOut()) {
				FadeManager.FadeIn(null);
			}

			if(!FadeManager.IsFadedIn())
			{
				return false;
			}

			UIStateController.PopState();

			// リセット時にも戻る情報を更新する
			//今回はプレイ時にパズルデータを更新しないのでその代替
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();
			puzzle_mgr.UpdatePuzzleReturnData();

			return true;
		}// func
	}// class
}// class
