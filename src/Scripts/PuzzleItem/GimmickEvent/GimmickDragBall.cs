/*
 * Moves a ball one cell sideways toward the touched area, rolls its model, and carries along a
 * player character standing beneath it. Begin checks the move, claims the new cells with
 * SetPuzzleObjectAreaData, and creates move enumerators whose callbacks lower m_move_cnt. Loop
 * steps those enumerators once per update until the count reaches zero. End reserves a fall if one
 * was flagged and registers the new cell as controllable. PreBegin resets this state before each
 * run.
 */
using System.Collections;
using Puzzle;
using UnityEngine;

namespace GimmickEvent
{
	/// <summary>
	/// ボールのドラッグイベント
	/// </summary>
	public class GimmickDragBall : GimmickEventBase
	{
		public override void PreBegin(CEventInfo _info, GimmickEventController _ctrl)
		{
			// 移動カウント初期化
			m_move_cnt = 0;
			// 次の場所
			m_next_area = IntVector2.zero;
			// 移動イテレータ初期化
			m_enm_move_ball = null;
			m_enm_move_chara = null;
			// 落下予約を行う
			m_is_rsv_fall = false;

			// 回転オブジェ
			// gimmick側.rotationを使用するため、propertyは使用さない
			m_ball_object = _info.running_gimmick_data.PuzzleObject.GimmickObject;
			// 回転
			m_rot_from = Vector3.zero;
			m_rot_to = Vector3.zero;
		}

		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			// 情報がない場合は、何もできないため、終了
			if (_info == null || _info.running_gimmick_data == null)
			{
				return true;
			}

			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();

			// プズルオブジェクトデータ
			PuzzleStageController.PuzzleObjectData pzlobj_data = _info.running_gimmick_data;

			// ボールの現在場所
			IntVector2 ball_cur = PuzzleStageController.ConvertTurnedAreaToArea
					(
						PuzzleConfig.ConvertCoordinateToArea(pzlobj_data.PuzzleObject.CachedTransform.localPosition)
					);

			// 指を触れた場所
			IntVector2 trg_area = _info.ctrl_gmk_param.cur_touch_area;

			// 矢印を表示
			UIInputGuide.eArrow arrow = GimmickEventUtil.FindArrowBlank(ball_cur, UIInputGuide.eArrow.HORIZON);
			float degree = -psc.ConvertStageRotationToDegree();
			AbstractManager<UIInputGuide>.GetInstance().SetArrowType(arrow, degree);

			// 現在場所は動かす必要がないため、終了
			if (ball_cur == trg_area)
			{
				// Returning false keeps the controller in Begin, so the arrows update and the move
				// is checked again on each update until the touch leaves the ball's cell.
				return false;
			}

			// ボールの移動範囲を確認
			IntVector2 dir = new IntVector2(Mathf.Clamp((trg_area - ball_cur).x, -1, 1), 0);

			// 到達可能場所を非表示にする
			psc.HideReachableArea(true);

			// 次の場所を確認し、空かでなければ終了
			IntVector2 ball_next = ball_cur + dir;
			// Only horizontal steps are allowed: the x offset of the touch is clamped to one cell
			// and y is ignored. Example: ball (3,1) with touch (6,4) gives next cell (4,1). An
			// occupied front-layer cell there cancels the move.
			if (psc.GetPuzzleObjectDataArea(ball_next, PuzzleConfig.Layer.Front) != null)
			{
				return false;
			}

			m_next_area = ball_next;

			// ボールの上にオブジェがないか、潰れるオブジェがある
			PuzzleStageController.PuzzleObjectData ball_ride_data =
								psc.GetPuzzleObjectDataArea(m_next_area + IntVector2.up, PuzzleConfig.Layer.Front);
			// The move also needs a non-crushable object in the cell above the destination. If
			// that cell is empty or holds something crushable, Begin returns false.
			if (ball_ride_data == null ||
				PuzzleConfig.IsValidAttribute(ball_ride_data.ID, PuzzleConfig.Attribute.Crushable))
			{
				return false;
			}

			// ボールの下に何かオブジェがあるならば
			IntVector2 ball_down = ball_cur + IntVector2.down;
			PuzzleStageController.PuzzleObjectData ball_down_data = psc.GetPuzzleObjectDataArea(ball_down);
			if (ball_down_data != null)
			{
				// 重力有り属性にのみ変動を起こす
				if (PuzzleConfig.IsValidAttribute(ball_down_data.ID, PuzzleConfig.Attribute.Gravity))
				{
					// おりる場所が空港チェック
					if (ball_down_data.IsPlayerType)
					{
						// おりる場所
						IntVector2 ball_down_trg = m_next_area + IntVector2.down;
						// A gravity-bound player under the ball moves to the cell under the
						// destination if that cell can be claimed, and counts as a second move.
						// Otherwise, and for any other gravity object, a fall is flagged for End.
						if (psc.SetPuzzleObjectAreaData(ball_down_data.ObjectHandle, ball_down_trg, PuzzleConfig.Layer.Front))
						{
							m_move_cnt++;
							m_enm_move_chara = GimmickEventUtil.MovePuzzleObject(
													ball_down_data,
													ball_down_trg,
													PuzzleConfig.MoveAttr.Ball,
													() =>
													{
														// 移動カウント更新
														m_move_cnt--;
													});
						}
						else
						{
							// 落下予約
							m_is_rsv_fall = true;
						}
					}
					else
					{
						// おりられない場合は落下予約
						m_is_rsv_fall = true;
					}
				}
			}


			// 土台の回転
			{
				// 移動時間
				float time = GameDataManager.ParamData.SearchParameterFloat("pzl_sec_walk", (int)PuzzleConfig.GetMaskedMoveAttr(PuzzleConfig.MoveAttr.Swipe, PuzzleConfig.MoveAttr.MaskMove), 0.15f);

				GameObject ball_obj = pzlobj_data.PuzzleObject.GimmickObject;
				// Adds a quarter turn about z opposite to the step: a step right (dir.x 1) adds
				// -90 degrees. The turn takes the swipe walk time, 0.15 seconds by default.
				Vector3 to = ball_obj.transform.localRotation.eulerAngles + new Vector3(0.0f, 0.0f, -dir.x * 90.0f);
				iTween.RotateTo(pzlobj_data.PuzzleObject.GimmickObject, iTween.Hash(
														"islocal", true,
														"rotation", to,
														"time", time,
														"easetype", iTween.EaseType.linear
													));
			}


			// 親の移動
			ReserveUseGimmick(_ctrl);
			// The cell is claimed before the enumerator is created, and the counter rises before
			// its callback can lower it.
			psc.SetPuzzleObjectAreaData(pzlobj_data.ObjectHandle, m_next_area, PuzzleConfig.Layer.Front);
			m_move_cnt++;
			m_enm_move_ball = GimmickEventUtil.MovePuzzleObject(
									pzlobj_data,
									m_next_area,
									PuzzleConfig.MoveAttr.Swipe,
									() =>
									{
										// 移動カウント更新
										m_move_cnt--;
									});
			AbstractManager<SoundManager>.GetInstance().PlaySE(1128, 0f);

			// プルは常に終了のため、終了
			return true;
		}

		public override bool Loop(CEventInfo _info, GimmickEventController _ctrl)
		{
			if (m_enm_move_ball != null)
			{
				// The enumerators advance one step per update here rather than running as
				// coroutines.
				m_enm_move_ball.MoveNext();
			}

			if (m_enm_move_chara != null)
			{
				m_enm_move_chara.MoveNext();
			}

			// 移動カウントが終了条件を満たす場合は終了
			return m_move_cnt <= 0;
		}

		public override bool End(CEventInfo _info, GimmickEventController _ctrl)
		{
			// 落下予約
			if (m_is_rsv_fall)
			{
				// A flagged fall reserves a fall task and also ends the current drag through the
				// task.
				ReserveFallTask(_ctrl);
				AbortDragGimmick(_ctrl);
			}

			// 再度移動可能なように、登録しておく
			AddGimmickMove(_ctrl, m_next_area);

			return true;
		}


		int m_move_cnt;
		IntVector2 m_next_area;
		IEnumerator m_enm_move_ball;
		IEnumerator m_enm_move_chara;
		bool m_is_rsv_fall;

		// 視覚情報
		// ボールの物体
		GameObject m_ball_object;
		// 回転
		Vector3 m_rot_from;
		Vector3 m_rot_to;
	}
}
