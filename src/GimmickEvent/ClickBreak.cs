/*
 * Runs a confirm-then-delete flow for one clicked block. Begin opens a yes/no item confirmation
 * window and marks the block's area with a destination circle. The window's buttons set m_phase to
 * EXECUTING or END. Loop returns false while the window is still showing, so the controller calls
 * it on every update until the player answers; once EXECUTING is reached, Loop deletes the block
 * and reserves a fall. OnEventBusy has to run before each use to reset the phase.
 */
using Puzzle;

namespace GimmickEvent
{
	/// <summary>
	/// 破壊できるブロッククリック用イベント
	/// </summary>
	public class GimmickClickBreakableHard : GimmickEventBase
	{
		enum ePhase
		{
			PRE_SHOW_CONFIRM = 0,  // 破壊確認ウィンドウが表示される前状態
			SHOWING_CONFIRM,       // 破壊確認ウィンドウが表示されている状態
			EXECUTING,             // 破壊中
			END,                   // 破壊完了
		};
		ePhase m_phase = ePhase.PRE_SHOW_CONFIRM;

		private static readonly int ITEM_ID = 2;  // 名前テキストのID

		public override void OnEventBusy(CEventInfo _info, GimmickEventController _ctrl)
		{
			// Without this reset, a later click would find END and skip the window, and Loop would
			// end the event at once.
			m_phase = ePhase.PRE_SHOW_CONFIRM;
		}

		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			if (_info == null || _info.running_gimmick_data == null)
			{
				return true;
			}

			// 確認前なら
			if (m_phase == ePhase.PRE_SHOW_CONFIRM)
			{
				// 確認ウィンドウ表示
				m_phase = ePhase.SHOWING_CONFIRM;
				UIPuzzle puzzle_ui = PuzzleManager.GetInstance().PuzzleUI;
				string item_name = GameDataManager.SystemText.SearchTextString("item_name", ITEM_ID);
				string confirm   = GameDataManager.SystemText.SearchTextString("break_block_confirm", 0);
				string notEnough = GameDataManager.SystemText.SearchTextString("break_block_confirm", 1);
				puzzle_ui.SetItemConfirmOnClickYes(() =>
				{
					m_phase = ePhase.EXECUTING;
				});
				puzzle_ui.SetItemConfirmOnClickNo(() =>
				{
					m_phase = ePhase.END;
				});
				puzzle_ui.OpenItemConfirm(ITEM_ID, item_name, confirm, notEnough);

				// 消したい場所に印をつける。
				AbstractManager<UIInputGuide>.GetInstance().ShowCircle(_info.running_gimmick_data.CurrentArea, UIInputGuide.Circle.DESTINATION);
			}
			return true;
		}

		public override bool Loop(CEventInfo _info, GimmickEventController _ctrl)
		{
			if (m_phase == ePhase.EXECUTING)
			{
				// The phase is set before the deletion, so this call returns true and the
				// controller moves on to End.
				m_phase = ePhase.END;
				// 消してよさそう
				PuzzleStageController.PuzzleObjectData pzl_obj_data = _info.running_gimmick_data;
				AbstractManager<PuzzleStageController>.GetInstance().DeletePuzzleObject(pzl_obj_data.ObjectHandle);
				ReserveFallTask(_ctrl);
			}

			// 終了は終了状態かどうか
			return m_phase == ePhase.END;
		}

		public override bool End(CEventInfo _info, GimmickEventController _ctrl)
		{
			AbstractManager<UIInputGuide>.GetInstance().HideCircle();
			return true;	// 終了
		}
	}
}
