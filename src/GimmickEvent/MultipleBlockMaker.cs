/*
 * Implements a block maker that lays a straight row of blocks while the player drags from it,
 * limited by shared counts. GimmickCreateBlockMaker stores the maker's effect range as the maximum
 * in LocalSharedParam. It also subscribes OnCreateBlock to the alive-block count in
 * GrobalSharedParam; that handler writes the remaining number to the model. GimmickDragBlockMaker
 * reads both counts when the drag becomes busy, rebuilds the row each time the touch area changes,
 * and adds the number of blocks created minus deleted to the alive count. GimmickUndoBlockMaker
 * subscribes that same handler again and refreshes the remaining number from the current count.
 */
using System.Collections.Generic;
using System.Linq;
using Puzzle;
using UnityEngine;

namespace GimmickEvent
{
	/// <summary>
	/// ブロック生成メーカーイベント
	/// </summary>
	public class GimmickCreateBlockMaker : GimmickEventBase
	{
		public static readonly string KEY_MAX_RANGE = "max_rng";
		public static readonly string KEY_ALIVE_NUM = "alv";

		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			PuzzleStageController.PuzzleObjectData p = _info.running_gimmick_data;
			if (p == null)
			{
				return true;
			}

			// モデルがなければ終了
			if (!IsExistsModel)
			{
				// Returning false keeps the controller in its Begin phase, so this check repeats
				// on each update until a model is set.
				return false;
			}

			// 最大数設定
			int max_rng = p.EffStatus.effect_range;
			LocalSharedParam.SetParamInt(PuzzleConfig.PuzzleObjectType.BlockMaker, KEY_MAX_RANGE, max_rng);

			// 未作成数 = maxrng をモデルに反映（テキスト更新用）
			GimmickModelBlockMaker model = GetModel<GimmickModelBlockMaker>();
			model.SetRemainNum(max_rng);

			// 生成コールバック
			GrobalSharedParam.AddChangeValueEvent(PuzzleConfig.PuzzleObjectType.BlockMaker, KEY_ALIVE_NUM, OnCreateBlock);

			// 終了
			return true;
		}

		/// <summary>
		/// ブロック生成時
		/// </summary>
		public void OnCreateBlock(System.Object _alive_num)
		{
			int alive_num = (int)_alive_num;
			int max_rng = LocalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockMaker, KEY_MAX_RANGE);
			// Example: a maximum of 3 with 1 block alive gives 2 remaining. The value is not
			// clamped at zero.
			int remain = max_rng - alive_num;

			GimmickModelBlockMaker model = GetModel<GimmickModelBlockMaker>();
			if (model != null)
			{
				model.SetRemainNum(remain);
			}
		}
	}



	/// <summary>
	/// ブロック生成メーカードラッグイベント
	/// </summary>
	public class GimmickDragBlockMaker : GimmickEventBase
	{
		public override void OnEventBusy(CEventInfo _info, GimmickEventController _ctrl)
		{
			int max_rng = LocalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockMaker, GimmickCreateBlockMaker.KEY_MAX_RANGE);
			int alive_num = GrobalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockMaker, GimmickCreateBlockMaker.KEY_ALIVE_NUM);
			// This is taken once per busy period, so blocks made during this drag do not shrink
			// its reach. A value of zero or less hides the arrows and gives an empty row.
			m_range = max_rng - alive_num;
		}

		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			// プルボックス生成メーカーの場所
			IntVector2 mkr_cur = _info.running_gimmick_data.CurrentArea;

			IntVector2 trg_area = _info.ctrl_gmk_param.cur_touch_area;

			// 矢印を表示
			UIInputGuide.eArrow arrow = m_range > 0 ? GimmickEventUtil.FindArrowBlank(mkr_cur, UIInputGuide.eArrow.ALL) : UIInputGuide.eArrow.NONE;
			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
			float degree = -psc.ConvertStageRotationToDegree();
			AbstractManager<UIInputGuide>.GetInstance().SetArrowType(arrow, degree);

			// 前と同じ場所ならば終了
			if (m_pre_touch_area == trg_area)
			{
				// An unchanged touch area returns false, which keeps the controller in Begin, so
				// the arrows are refreshed and this runs again on the next update.
				return false;
			}

			// 前回の場所を更新しておく
			m_pre_touch_area = trg_area;


			// 範囲を求める
			SearchRange(mkr_cur, trg_area);

			// 幅が減ったものを削除
			int del_num = 0;
			// Cells of the previous row that are not in the new row are deleted from the front
			// layer and counted. Example: the row (3,2),(4,2) shrinking to (3,2) deletes (4,2), so
			// del_num is 1.
			m_cur_area_list.RemoveAll(x =>
			{
				bool ret = !m_next_area_list.Contains(x);
				if (ret)
				{
					psc.DeletePuzzleObject(x, PuzzleConfig.Layer.Front);
					del_num++;
				}

				return ret;
			});


			// 幅が増えたものを作成
			var add_area_list = m_next_area_list.Where(x => !m_cur_area_list.Contains(x)).ToList();
			// Only cells missing from the pruned current row are created, so blocks kept from the
			// last update stay in place.
			foreach (IntVector2 area in add_area_list)
			{
				psc.CreatePuzzleObjectData(sm_create_obj_id, area);
			}


			// 作成数
			int create_num = add_area_list.Count();

			// ブロック生成分を増減
			AddAliveBlockNum(create_num - del_num);



			// The new row becomes the current one, and the next list is emptied because
			// SearchRange only appends to it.
			m_cur_area_list.Clear();
			m_cur_area_list.AddRange(m_next_area_list);
			m_next_area_list.Clear();
			
			if (create_num > 0)
			{
				AbstractManager<SoundManager>.GetInstance().PlaySE(1134, 0f);
			}
			
			return true;
		}

		public override bool End(CEventInfo _info, GimmickEventController _ctrl)
		{
			return true;
		}

		/// <summary>
		/// ドラッグ待機状態
		/// </summary>
		public override void OnEventIdle(GimmickEvent.CEventInfo _info, GimmickEvent.GimmickEventController _ctrl)
		{
			// タッチ終了したら、現在作成したブロックを追加
			int area_count = m_cur_area_list.Count;
			for (int i = 0; i < area_count; i++)
			{
				AddGimmickMove(_ctrl, m_cur_area_list[i]);
			}

			// Resetting to (-1,-1) makes the first touch of the next drag count as a change.
			// Clearing the list leaves the blocks on the stage, but the next drag will not delete
			// them.
			m_pre_touch_area = new IntVector2(-1, -1);
			m_cur_area_list.Clear();

			// 動いたならば
			if (area_count > 0)
			{
				ReserveFallTask(_ctrl);
				ReserveUseGimmick(_ctrl);
			}
		}

		/// <summary>
		/// Keeps only the longer axis of the drag, with y winning a tie, and clamps it to m_range.
		/// It then steps one cell at a time from the maker and stops at the end, at a cell off the
		/// stage, or at a front-layer object that is not part of the current row. Example: maker
		/// (2,2), touch (5,3), m_range 2: dist (3,1) becomes (3,0), then (2,0), which adds (3,2)
		/// and (4,2).
		/// </summary>
		private void SearchRange(IntVector2 _cur_area, IntVector2 _trg_area)
		{
			// 範囲を求める

			// 移動量
			IntVector2 dist = _trg_area - _cur_area;
			if (Mathf.Abs(dist.x) > Mathf.Abs(dist.y))
			{
				dist.y = 0;
			}
			else
			{
				dist.x = 0;
			}

			// 移動量を最大範囲で抑える
			int rng_max = Mathf.Max(m_range, 0);
			dist = IntVector2.Clamp(dist, -rng_max, rng_max);

			// 移動方向（１つずつ動く）
			IntVector2 dir = IntVector2.Clamp(dist, -1, 1);

			IntVector2 temp = _cur_area;
			IntVector2 area_end = _cur_area + dist;
			PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();
			while (temp != area_end)
			{
				temp += dir;
				bool is_out_of_range = !psc.IsExistArea(temp);
				bool is_collide = !m_cur_area_list.Contains(temp) &&
									psc.GetPuzzleObjectDataArea(temp, PuzzleConfig.Layer.Front) != null;

				// 範囲外か衝突したら終了
				if (is_out_of_range || is_collide)
				{
					break;
				}

				m_next_area_list.Add(temp);
			}
		}

		void AddAliveBlockNum(int _num)
		{
			// 生存数を更新する
			int alive_num = GrobalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockMaker, GimmickCreateBlockMaker.KEY_ALIVE_NUM);
			GrobalSharedParam.SetParamInt(PuzzleConfig.PuzzleObjectType.BlockMaker, GimmickCreateBlockMaker.KEY_ALIVE_NUM, alive_num + _num);
		}

		IntVector2 m_pre_touch_area = new IntVector2(-1, -1);
		List<IntVector2> m_cur_area_list = new List<IntVector2>();
		List<IntVector2> m_next_area_list = new List<IntVector2>();

		/// <summary>
		/// 作成可能な数
		/// </summary>
		int m_range;

		//---

		/// <summary>
		/// 作成物ID
		/// </summary>
		static int sm_create_obj_id;

		/// <summary>
		/// Reloads the static ID on every construction, so all instances share the most recently
		/// loaded value.
		/// </summary>
		public GimmickDragBlockMaker()
		{
			// 作成物ID
			sm_create_obj_id = GameDataManager.ParamData.SearchParameterInt("maker_obj_id", 0, 0);
		}
	}

	/// <summary>
	/// ブロック生成メーカー取消イベント
	/// </summary>
	public class GimmickUndoBlockMaker : GimmickEventBase
	{
		public override bool Begin(CEventInfo _info, GimmickEventController _ctrl)
		{
			// モデルがなければ終了
			if (!IsExistsModel)
			{
				return false;
			}

			// 生成コールバック
			PuzzleStageController.PuzzleObjectData mkr = _info.running_gimmick_data;
			// Reuses the maker's OnCreate event instance, so the handler works with that event's
			// model and stored maximum.
			GimmickCreateBlockMaker event_ = mkr.PuzzleObject.GetEvent(PuzzleConfig.GimmickEventType.OnCreate) as GimmickCreateBlockMaker;
			GrobalSharedParam.AddChangeValueEvent(PuzzleConfig.PuzzleObjectType.BlockMaker, GimmickCreateBlockMaker.KEY_ALIVE_NUM, event_.OnCreateBlock);

			// テキストを初期化
			int alive_num = GrobalSharedParam.GetParamInt(PuzzleConfig.PuzzleObjectType.BlockMaker, GimmickCreateBlockMaker.KEY_ALIVE_NUM);
			// Calling the handler directly with the current count refreshes the text without
			// waiting for a change.
			event_.OnCreateBlock(alive_num);

			return base.Begin(_info, _ctrl);
		}
	}
}
