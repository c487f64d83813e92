/*
 * Sets up a switch block's state: reads the color from generic parameter 0 of the created object,
 * stores it in the local parameters and applies it to the switch model.
 */
using UnityEngine;

using Puzzle;
using GimmickParam = GimmickParamContainer;

namespace GimmickEvent
{
	// UNDOによりスイッチの状態を復帰させるために
	// スイッチの色と状態を保存しておく
	// スイッチの色はスイッチ作成イベントに格納
	// スイッチの状態はスイッチ押下イベントに格納

	// スイッチブロック作成イベント
	public class GimmickCreateSwitch : GimmickEventBase {

		public static readonly string KEY_COLOR = "col"; // スイッチの色
		public static readonly string KEY_BUTTON = "btn"; // スイッチの状態

		public GimmickCreateSwitch() : base() {
		}
		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			if(_info == null || _info.running_gimmick_data == null) {
				return true;
			}
			// Without a model the event reports not done; a missing event info counts as done.
			if(!IsExistsModel) {
				return false;
			}
			int color_id = _info.running_gimmick_data.PuzzleObject.GetGenericParamInt(0);
			SetSwitchColor(color_id);

			return true;
		}

		public void SetSwitchColor(int _color_id) {
			// The color is stored even without a model, so undo can reapply it later.
			LocalSharedParam.SetParamInt(PuzzleConfig.PuzzleObjectType.BlockSwitch, KEY_COLOR, _color_id);
			GimmickModelSwitch model = this.GetModel<GimmickModelSwitch>();
			if(model != null)  {
				model.SetColorID(_color_id);
			}
		}
	}
}
