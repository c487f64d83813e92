/*
 * Restores a switch block after undo from its local parameters. It reapplies the saved color
 * through the create event and, when the saved button state is on, toggles the button through the
 * click event.
 */
using UnityEngine;

using Puzzle;
using GimmickParam = GimmickParamContainer;

namespace GimmickEvent
{
	public class GimmickUndoSwitch : GimmickEventBase {
		
		public GimmickUndoSwitch() : base() {
		}

		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			if(!IsExistsModel) {
				return false;
			}
			
			PuzzleStageController.PuzzleObjectData target_obj_data = _info.running_gimmick_data;

			// スイッチ作成イベント
			GimmickCreateSwitch create_switch
				= target_obj_data.PuzzleObject.GetEvent(PuzzleConfig.GimmickEventType.OnCreate) as GimmickCreateSwitch;

			// スイッチの色
			int color = LocalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockSwitch, GimmickCreateSwitch.KEY_COLOR);
			// The object's OnCreate event must be a GimmickCreateSwitch; otherwise the cast yields
			// null.
			create_switch.SetSwitchColor(color);

			// スイッチの状態
			bool is_actv = LocalSharedParam.GetParamBool(PuzzleConfig.PuzzleObjectType.BlockSwitch, GimmickCreateSwitch.KEY_BUTTON);
			if(is_actv) {
				GimmickClickSwitch click_switch
					= target_obj_data.PuzzleObject.GetEvent(PuzzleConfig.GimmickEventType.OnClick) as GimmickClickSwitch;
				// SwitchButton toggles rather than sets, and it writes the toggled result back to
				// the button key.
				click_switch.SwitchButton();
			}
			
			return true;
		}
	}
}
