/*
 * Lets a warp block take in the player standing next to it and later release the player from a
 * warp. The phase, the held player and the source warp are static, so every instance shares them.
 * After one warp's take-in, all warps are in the release phase, and the next successful click on
 * any warp puts the player out beside that warp. PreBegin snapshots the global "using" flag, Begin
 * changes a local copy, and End writes it back only if it differs, which triggers the listeners
 * registered by GimmickCreateWarp.
 */
using UnityEngine;
using Puzzle;

namespace GimmickEvent
{
	public class GimmickClickWarp : GimmickEventBase {

		private enum ePhase {
			Idle = 0,
			Busy,
		}


		/// <summary>
		/// Idle means no player is held; Busy means a player has been taken off the stage.
		/// </summary>
		private static ePhase sm_phase = ePhase.Idle;
		private static PuzzleStageController.PuzzleObjectData sm_target_pod	= null;
		private static PuzzleStageController.PuzzleObjectData sm_takein_warp_pod = null;

		private bool m_is_old_using = false;
		private bool m_is_cur_using	= false;

		public GimmickClickWarp() : base() {
			// Constructing any instance clears the shared phase and the held player.
			ResetStatisFields();
		}

		public static bool IsWorking {
			get {
				return (sm_phase == ePhase.Busy);
			}
		}

		private static void ResetStatisFields() {
			sm_phase = ePhase.Idle;
			sm_target_pod = null;
			sm_takein_warp_pod = null;
		}

		public override void PreBegin(CEventInfo _info, GimmickEventController _ctrl) {
			m_is_old_using = GrobalSharedParam.GetParamBool(PuzzleConfig.PuzzleObjectType.BlockWarp, GimmickParamWarp.KEY_USING);
			m_is_cur_using = m_is_old_using;
		}

		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl) {
			if(_info == null || _info.running_gimmick_data == null) {
				return true;
			}
			PuzzleStageController.PuzzleObjectData target_obj_data = _info.running_gimmick_data;
			bool executed = false;
			if(sm_phase == ePhase.Idle) {
				executed = this.TakeIn(target_obj_data, _ctrl);
				if(executed) {
					UIStateController.SetUIState(UIStateController.UIType.PuzzleItem, UIStateController.UIState.Disable);
					m_is_cur_using = true;
				}
			}
			else if(sm_phase == ePhase.Busy) {
				executed = this.TakeOut(target_obj_data, _ctrl);
				if(executed) {
					UIStateController.SetUIState(UIStateController.UIType.PuzzleItem, UIStateController.UIState.Enable);
					m_is_cur_using = false;
				}
			}

			if(executed) {
				// SE再生
				AbstractManager<SoundManager>.GetInstance().PlaySE(1129, 0f);
			}

			return true;
		}

		public override bool End(CEventInfo _info, GimmickEventController _ctrl) {
			if(m_is_old_using != m_is_cur_using) {
				// Writing only on change matters because each set fires the change listeners.
				GrobalSharedParam.SetParamBool(PuzzleConfig.PuzzleObjectType.BlockWarp, GimmickParamWarp.KEY_USING, m_is_cur_using);
			}
			return true;
		}

		private bool TakeIn(PuzzleStageController.PuzzleObjectData _pod, GimmickEventController _ctrl) {
			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
			IntVector2 vec = PuzzleConfig.ConvertEffectDirToVector(_pod.EffStatus.effect_direct);
			// Only the front-layer cell one step in the warp's facing direction is checked; if
			// that cell holds anything that is not a player, the take-in ends with no change.
			PuzzleStageController.PuzzleObjectData target_pod = psc.GetPuzzleObjectDataArea(_pod.CurrentArea + vec, PuzzleConfig.Layer.Front);
			if(target_pod == null || !target_pod.IsPlayerType) { return false; }
			// Player movement and turns stay disabled until TakeOut re-enables them.
			psc.SetDisablePlayerMove();
			psc.SetDisableTurn();
			psc.HideReachableArea(true);
			if(target_pod.OnRelease != null) { target_pod.OnRelease(); }
			// The player leaves the stage grid but is kept by handle so TakeOut can put it back.
			psc.ExcludePuzzleObject(target_pod.ObjectHandle);

			GimmickModelWarp model = this.GetModel<GimmickModelWarp>();
			if(model != null) {
				model.ShowEffect();
			}

			ReserveFallTask(_ctrl);
			sm_phase = ePhase.Busy;
			sm_target_pod = target_pod;
			sm_takein_warp_pod = _pod;

			return true;
		}

		private bool TakeOut(PuzzleStageController.PuzzleObjectData _pod, GimmickEventController _ctrl) {
			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
			IntVector2 vec = PuzzleConfig.ConvertEffectDirToVector(_pod.EffStatus.effect_direct);
			IntVector2 area = _pod.CurrentArea + vec;
			PuzzleStageController.PuzzleObjectData target_pod = psc.GetPuzzleObjectDataArea(area, PuzzleConfig.Layer.Front);
			// Release fails if the exit cell holds anything other than the held player; an empty
			// cell passes.
			if(target_pod != null && target_pod.ObjectHandle != sm_target_pod.ObjectHandle) { return false; }

			GimmickModelWarp model = this.GetModel<GimmickModelWarp>();
			if(model != null) {
				model.ShowEffect();
			}
			// The player re-enters at the exit cell of the warp clicked now, which may differ from
			// the warp that took it in.
			psc.IncludePuzzleObject(sm_target_pod.ObjectHandle, area);
			psc.RunMoveSameAreaWithPlayer(sm_target_pod.ObjectHandle);
			psc.SetEnablePlayerMove();
			psc.SetEnableTurn();

			ReserveFallTask(_ctrl);
            ReserveUseGimmick(_ctrl);
			// Returning to Idle means the next click on a warp tries a take-in again.
			ResetStatisFields();
			
			return true;
		}
	}
}
