/*
 * Static helpers shared by gimmick events. They split a grid vector into axis steps, run a move as
 * a coroutine, set flags on the gimmick control task, scan for the next object in a direction and
 * test which neighboring cells are free.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Puzzle;

namespace GimmickEvent
{
	// ギミックの共通ユーティリティー
	public class GimmickEventUtil {

		/// <summary>
		/// Splits a vector into its horizontal and vertical parts, larger magnitude first, with
		/// ties putting vertical first. For example, (3,-1) gives [(3,0),(0,-1)] and (2,2) gives
		/// [(0,2),(2,0)].
		/// </summary>
		public static IntVector2[] ResolveVector(IntVector2 _vec) {
			IntVector2[] result = null;
			
			if(System.Math.Abs(_vec.x) > System.Math.Abs(_vec.y)) {
				result = new IntVector2[] {new IntVector2(_vec.x, 0), new IntVector2(0, _vec.y)};
			}
			else {
				result = new IntVector2[] {new IntVector2(0, _vec.y), new IntVector2(_vec.x, 0)};
			}
			
			return result;
		}

		public static IEnumerator MovePuzzleObject(PuzzleStageController.PuzzleObjectData _pod, IntVector2 _area, PuzzleConfig.MoveAttr _type, System.Action _on_end) {
			// A null object ends the coroutine at once without calling _on_end.
			if(_pod == null) { yield break; }
			int handle = _pod.ObjectHandle;
			PuzzleStageController pzl_stg_ctrl = AbstractManager<PuzzleStageController>.GetInstance();
			pzl_stg_ctrl.MovePuzzleGameObject(handle, _area, _type);
			// Waits one frame per check until the stage controller reports the move finished.
			while(pzl_stg_ctrl.IsMovingObject(handle)) { yield return null; }
			if(_on_end != null) { _on_end(); }
		}
		
		// ギミックのドラッグを強制解除
		public static void AbortDragGimmick(TaskBase _task) {
			// A task of any other type, or null, is ignored; the same holds for the two Reserve
			// helpers below.
			PuzzleTask.PuzzleTaskControlGimmick task = _task as PuzzleTask.PuzzleTaskControlGimmick;
			if(task != null) {
				task.AbortTask();
			}
		}

		public static void ReserveFallTask(TaskBase _task) {
			PuzzleTask.PuzzleTaskControlGimmick task = _task as PuzzleTask.PuzzleTaskControlGimmick;
			if(task != null) {
				task.IsReserveFallTask = true;
			}
		}
		
		public static void ReserveUseGimmick(TaskBase _task) {
			PuzzleTask.PuzzleTaskControlGimmick task = _task as PuzzleTask.PuzzleTaskControlGimmick;
			if(task != null) {
				task.IsReserveUseGimmick = true;
			}
		}

		// 開始エリアの次のエリアから_vec方向に探索し、最初に見つかったオブジェクトを返す
		public static PuzzleStageController.PuzzleObjectData SearchPuzzleObjectData(IntVector2 _bgn_area, IntVector2 _vec) {
			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
			PuzzleStageController.PuzzleObjectData pod = null;
			// The start cell is skipped because the step comes before the lookup. The existence
			// test runs before the step, so the last lookup is on the first cell past the edge.
			// _vec must be non-zero: with (0,0) and an empty start cell the loop never ends.
			for(IntVector2 test_area = _bgn_area; (pod == null && psc.IsExistArea(test_area)); ) {
				test_area += _vec;
				pod = psc.GetPuzzleObjectDataArea(test_area, PuzzleConfig.Layer.Front);
			}
			return pod;
		}

		// _area周辺に移動可能かどうかを確認して結果を返す
		public static UIInputGuide.eArrow FindArrowBlank(IntVector2 _area, UIInputGuide.eArrow _check_arrow) {
			UIInputGuide.eArrow result = UIInputGuide.eArrow.NONE;
			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
			// UP is tested against _area + IntVector2.down and DOWN against _area + IntVector2.up;
			// left and right match their vectors. Only arrows set in _check_arrow can appear in
			// the result, so UP|LEFT with only the left cell free gives LEFT.
			if((_check_arrow & UIInputGuide.eArrow.UP) > 0 && psc.IsExistAndBlankArea(_area + IntVector2.down, PuzzleConfig.Layer.Front)) {
				result |= UIInputGuide.eArrow.UP;
			}
			if((_check_arrow & UIInputGuide.eArrow.DOWN) > 0 && psc.IsExistAndBlankArea(_area + IntVector2.up, PuzzleConfig.Layer.Front)) {
				result |= UIInputGuide.eArrow.DOWN;
			}
			if((_check_arrow & UIInputGuide.eArrow.LEFT) > 0 && psc.IsExistAndBlankArea(_area + IntVector2.left, PuzzleConfig.Layer.Front)) {
				result |= UIInputGuide.eArrow.LEFT;
			}
			if((_check_arrow & UIInputGuide.eArrow.RIGHT) > 0 && psc.IsExistAndBlankArea(_area + IntVector2.right, PuzzleConfig.Layer.Front)) {
				result |= UIInputGuide.eArrow.RIGHT;
			}
			
			return result;
		}
	}
}
