/*
 * Sets up a switch area: its color comes from generic parameter 0 and is stored locally under the
 * SwitchArea type, where GimmickClickSwitch compares it with a switch's color.
 */
using UnityEngine;

using Puzzle;
using GimmickParam = GimmickParamContainer;

namespace GimmickEvent
{
	// スイッチエリア作成イベント
	public class GimmickCreateSwitchArea : GimmickEventBase {

		/// <summary>
		/// This is the same text as the switch's key, but stored keys are prefixed by object type,
		/// so the two do not collide.
		/// </summary>
		public static readonly string KEY_COLOR = "col"; // スイッチ色

		public GimmickCreateSwitchArea() : base() {
		}
		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			if(_info == null || _info.running_gimmick_data == null) {
				return true;
			}
			if(!IsExistsModel) {
				return false;
			}

			int color_id = _info.running_gimmick_data.PuzzleObject.GetGenericParamInt(0);
			SetSwitchColor(color_id);
			
			return true;
		}

		public void SetSwitchColor(int _color_id) {
			LocalSharedParam.SetParamInt(PuzzleConfig.PuzzleObjectType.SwitchArea, KEY_COLOR, _color_id);
			GimmickModelSwitchArea model = this.GetModel<GimmickModelSwitchArea>();
			if(model != null)  {
				model.SetColorID(_color_id);
			}
		}
	}
}
