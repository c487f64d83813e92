/*
 * Restores a switch area after undo by reapplying its saved color through its create event; a
 * missing model reports not done.
 */
using UnityEngine;

using Puzzle;
using GimmickParam = GimmickParamContainer;

namespace GimmickEvent
{
	// UNDOによりスイッチエリアの状態を復帰させるために
	// スイッチエリアの色と状態を保存しておく
	// スイッチエリアの色はスイッチエリア作成イベントに格納

	public class GimmickUndoSwitchArea : GimmickEventBase {
		public GimmickUndoSwitchArea() : base() {
		}
		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			if(!IsExistsModel) {
				return false;
			}

			PuzzleStageController.PuzzleObjectData target_obj_data = _info.running_gimmick_data;

			// スイッチエリア作成イベント
			GimmickCreateSwitchArea create_switch_area
				= target_obj_data.PuzzleObject.GetEvent(PuzzleConfig.GimmickEventType.OnCreate) as GimmickCreateSwitchArea;

			// スイッチエリアの色
			int color = LocalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.SwitchArea, GimmickCreateSwitchArea.KEY_COLOR);
			// The OnCreate event must be a GimmickCreateSwitchArea; the color is 0 when none was
			// saved.
			create_switch_area.SetSwitchColor(color);

			return true;
		}
	}
}
