/*
 * Shows tutorial windows, before play begins, for gimmicks, the water area and items the player
 * has not seen yet. Begin maps the IDs to tutorial IDs, keeping only unseen ones, queues the
 * windows and marks each one as seen right away. Loop waits until every queued window is closed.
 * End saves if any window was closed, shows the reachable-area guide, switches the puzzle to Play
 * and plays a sound. Auto-solve skips all windows.
 */
using UnityEngine;
using System.Linq;


public partial class PuzzleTask
{
    public class PuzzleTaskTutorial : TaskBase
    {
		private int[] m_gimmick_id_array;
		private int[] m_item_id_array;
		private PuzzleConfig.StageSetting m_stage_setting;

		/// <summary>
		/// Begin increments this for each queued window and the close callback increments
		/// m_closed_tuto_win_num; Loop ends when the two counts meet. With no windows queued, both
		/// stay 0 and Loop ends at once.
		/// </summary>
		private int m_reserved_tuto_win_num;
		private int m_closed_tuto_win_num;
		private bool m_is_auto_solve;

		public PuzzleTaskTutorial(int[] _gimmick_id_array, int[] _item_id_array, PuzzleConfig.StageSetting _stage_setting, bool _is_auto_solve)
		{
			m_gimmick_id_array = _gimmick_id_array;
			m_item_id_array = _item_id_array;
			m_stage_setting = _stage_setting;

			m_reserved_tuto_win_num = 0;
			m_is_auto_solve = _is_auto_solve;
		}

		public override bool Begin()
		{
			if (m_is_auto_solve)
			{
				return true;
			}

			// チュートリアルIDに変換
			m_gimmick_id_array = GetShowableTutorialIDArray(m_gimmick_id_array, TutorialConfig.eType.GIMMICK);
			m_item_id_array = GetShowableTutorialIDArray(m_item_id_array, TutorialConfig.eType.PUZZLE_ITEM);

			// ギミック、水場
			int gimmick_num = Utility.GetArrayLength(m_gimmick_id_array);
			bool is_show_water_tutorial = IsShowWaterTutorial();
			// The gimmick header dialog appears if gimmick tutorials remain or the water tutorial
			// applies; water is shown before the gimmicks.
			if (gimmick_num > 0 || is_show_water_tutorial)
			{
				// ギミックチュートリアル
				MenuUtil.ShowTextDialog("win_new_gimmick", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes);

				if (is_show_water_tutorial)
				{
					// 水場
					ShowTutorial(TutorialConfig.TOTORIAL_ID_WATER);
				}

				for (int i = 0; i < gimmick_num; i++)
				{
					// ギミック
					ShowTutorial(m_gimmick_id_array[i]);
				}
			}

			// アイテム
			int item_num = Utility.GetArrayLength(m_item_id_array);
			if (item_num > 0)
			{
				MenuUtil.ShowTextDialog("win_new_item", MenuManager.ePriority.LAST, CommonWindow.eWinType.Yes);

				for (int i = 0; i < item_num; i++)
				{
					ShowTutorial(m_item_id_array[i]);
				}
			}

			return true;
		}

		public override bool Loop()
		{
			if (m_is_auto_solve)
			{
				return true;
			}

			bool result = false;

			result = m_closed_tuto_win_num >= m_reserved_tuto_win_num;

			return result;
		}

		public override bool End()
		{
			// Saves only when at least one window was closed, so the flags set in ShowTutorial are
			// written.
			if (m_closed_tuto_win_num > 0)
			{
				SaveData.Save();
			}

			// 停止可能エリアを表示
			PuzzleStageController puzzle_stage_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
			puzzle_stage_ctrl.ShowReachableAreaGuide();

			PuzzleManager.GetInstance().SetState(PuzzleManager.State.Play);

			AbstractManager<SoundManager>.GetInstance().PlaySE(1138, 0f);

			return true;
		}

		/// <summary>
		/// 表示可能なチュートリアルか判定
		/// </summary>
		private bool IsShowableTutorial(int _id, TutorialConfig.eType _type)
		{
			TutorialConfig.TutorialData tutorial_data = GameDataManager.TutorialConfig.SearchTutorialData(_id, _type);

			if (tutorial_data == null)
			{
				return false;
			}

			// 未表示
			bool is_showed = PlayData.FlagStatus.SearchFlag(tutorial_data.FlagID);

			return !is_showed;
		}

		/// <summary>
		/// チュートリアルIDを取得
		/// </summary>
		private int GetTutorialID(int _id, TutorialConfig.eType _type)
		{
			TutorialConfig.TutorialData tutorial_data = GameDataManager.TutorialConfig.SearchTutorialData(_id, _type);

			return tutorial_data != null ? tutorial_data.ID : -1;
		}

		/// <summary>
		/// 表示可能なチュートリアルIDの配列を取得
		/// </summary>
		private int[] GetShowableTutorialIDArray(int[] _id_array, TutorialConfig.eType _type)
		{
			// Null or empty input gives null; otherwise unseen IDs are kept and mapped to tutorial
			// IDs. For example, IDs {4, 9} with 4 already seen give the tutorial ID of 9 only.
			int array_length = Utility.GetArrayLength(_id_array);
			if (array_length <= 0)
			{
				return null;
			}

			// IsShowableTutorial drops IDs that have no tutorial data, so GetTutorialID never
			// returns -1 here.
			return _id_array
				.Where(x => IsShowableTutorial(x, _type))
				.Select(x => GetTutorialID(x, _type))
				.ToArray();
		}

		/// <summary>
		/// チュートリアル表示
		/// </summary>
		/// <param name="_tuto_id"></param>
		private void ShowTutorial(int _tuto_id)
		{
			m_reserved_tuto_win_num++;

			MenuUtil.ShowTutorialWindow(
				_tuto_id,
				MenuManager.ePriority.LAST,
				false,
				() =>
				{
					m_closed_tuto_win_num++;
				}
			);

			// フラグ設定
			var tuto_mst = GameDataManager.TutorialConfig.SearchTutorialData(_tuto_id);
			// The seen flag is set when the window is requested, not when it closes.
			PlayData.FlagStatus.SetFlag(tuto_mst.FlagID, true);
		}

		/// <summary>
		/// 水場のチュートリアルが表示される条件が整っているか判定
		/// </summary>
		private bool IsShowWaterTutorial()
		{
			// The water tutorial applies only to stages with a positive water height and only
			// while its flag is unset.
			bool is_exist_water = m_stage_setting.water_height > 0;
			bool is_showable = IsShowableTutorial(TutorialConfig.TOTORIAL_ID_WATER, TutorialConfig.eType.OTHER);

			return is_exist_water && is_showable;
		}
	}// class
}// class
