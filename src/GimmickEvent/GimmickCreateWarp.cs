/*
 * When a warp block is created, sets its body type from the object's id and subscribes it to the
 * global "using" flag, so its model shows whether a warp holds a player.
 */
using UnityEngine;
using Puzzle;

namespace GimmickEvent
{
	public class GimmickCreateWarp : GimmickEventBase {
		public GimmickCreateWarp() : base() {
		}

		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl) {
			// Unlike the other Begin methods, this one needs _info and its running data to be
			// non-null.
			PuzzleStageController.PuzzleObjectData target_obj_data = _info.running_gimmick_data;
			
			GimmickModelWarp model = this.GetModel<GimmickModelWarp>();
			if(model == null) {
				return false;
			}
			model.SetBodyType(target_obj_data.ID);

			// Each call adds another handler; nothing here removes one.
			GrobalSharedParam.AddChangeValueEvent(PuzzleConfig.PuzzleObjectType.BlockWarp, GimmickParamWarp.KEY_USING, OnUseWarp);

			return true;
		}

		private void OnUseWarp(object _is_actv) {
			GimmickModelWarp model = this.GetModel<GimmickModelWarp>();
			if(model != null) {
				// The cast expects a bool, as GimmickClickWarp.End stores the flag with
				// SetParamBool.
				model.SetUsingState((bool)_is_actv);
			}
		}
	}
}
