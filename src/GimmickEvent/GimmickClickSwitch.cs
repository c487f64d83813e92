/*
 * Handles a click on a switch block. It toggles the button visual, then finds every back-layer
 * switch area whose stored color matches this switch's color and flips the front-layer block on
 * each. An empty area gets a new object whose id comes from the "switch_obj_id" game parameter; an
 * area holding a BlockSwitchHard object has it deleted; any other occupant is left alone. When at
 * least one area changed, fall and gimmick-use processing are reserved on the controlling task.
 */
using UnityEngine;
using System.Collections.Generic;

using Puzzle;
using GimmickParam = GimmickParamContainer;

namespace GimmickEvent
{
	// スイッチ押下イベント
	public class GimmickClickSwitch : GimmickEventBase {
		private List<IntVector2> m_area_list;
		public GimmickClickSwitch() : base() {
			m_area_list = new List<IntVector2>();
		}
		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			if(_info == null || _info.running_gimmick_data == null) {
				return true;
			}
			PuzzleStageController.PuzzleObjectData target_obj_data = _info.running_gimmick_data;

			SwitchButton();
			
			m_area_list.Clear();

			// Reads the color that GimmickCreateSwitch.SetSwitchColor stores under the same type
			// and key; this is 0 if none was set.
			int color_id = LocalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockSwitch, GimmickCreateSwitch.KEY_COLOR);
			
			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
			IntVector2 st_size = psc.CurStageSize;
			for(int yy = 0; yy < st_size.y; ++yy) {
				for(int xx = 0; xx < st_size.x; ++xx) {
					// This lookup takes row then column, while the list below stores (x, y).
					PuzzleStageController.PuzzleObjectData area_pod
                        = psc.GetPuzzleObjectDataArea(yy, xx, PuzzleConfig.Layer.Back);
					if(area_pod == null) { continue; }
					if(area_pod.LayoutInfo.PuzzleObjectType != PuzzleConfig.PuzzleObjectType.SwitchArea) { continue; }
					if(color_id != area_pod.PuzzleObject.LocalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.SwitchArea, GimmickCreateSwitchArea.KEY_COLOR)) { continue; }
					m_area_list.Add(new IntVector2(xx, yy));
				}
			}

			int switch_obj_id = GameDataManager.ParamData.SearchParameterInt("switch_obj_id", 0, 0);

			int area_num = m_area_list.Count;
			bool is_set_move_event = false;
			for(int ii = 0; ii < area_num; ++ii) {
	            IntVector2 area = m_area_list[ii];
                PuzzleStageController.PuzzleObjectData pod
                    = psc.GetPuzzleObjectDataArea(area, PuzzleConfig.Layer.Front);
                if (pod == null)
                {
                    psc.CreatePuzzleObjectData(switch_obj_id, area);
                    is_set_move_event = true;
                }
				else {
					if(pod.LayoutInfo.PuzzleObjectType != PuzzleConfig.PuzzleObjectType.BlockSwitchHard) { continue; }

					psc.DeletePuzzleObject(pod.ObjectHandle);
					is_set_move_event = true;
				}
			}
			
			// Follow-up work is reserved only if the board changed; the sound below plays on every
			// click.
			if (is_set_move_event)
			{
				ReserveFallTask(_ctrl);
                ReserveUseGimmick(_ctrl);
			}

			// SE再生
			AbstractManager<SoundManager>.GetInstance().PlaySE(1132, 0f);
			
			return true;
		}

		public void SwitchButton() {
			GimmickModelSwitch model = this.GetModel<GimmickModelSwitch>();
			if(model != null) {
				bool active = model.SwitchButton();
				// Stores the new button state so GimmickUndoSwitch can restore it; with no model,
				// nothing is stored.
				LocalSharedParam.SetParamBool(PuzzleConfig.PuzzleObjectType.BlockSwitch, GimmickCreateSwitch.KEY_BUTTON, active);
			}
		}
	}
}
