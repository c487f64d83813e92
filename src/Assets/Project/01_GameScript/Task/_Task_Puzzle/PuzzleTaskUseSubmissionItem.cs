/*
 * Applies the submission items chosen before play. Each ID is looked up, unknown IDs are skipped,
 * and each known item's value is passed with its array index to UseSubmissionItem. End marks the
 * items as applied.
 */
using UnityEngine;
using System.Linq;

public partial class PuzzleTask
{
	public class PuzzleTaskUseSubmissionItem : TaskBase
	{
		private int[] m_submission_item_id_array;

		public PuzzleTaskUseSubmissionItem(int[] _submission_item_id_array)
		{
			m_submission_item_id_array = _submission_item_id_array;
		}

		public override bool Begin()
		{
			PuzzleManager puzzle_mgr = PuzzleManager.GetInstance();

			int list_length = Utility.GetArrayLength(m_submission_item_id_array);
			for(int i = 0; i < list_length; ++i)
			{
				int item_id = m_submission_item_id_array[i];
				SubmissionItemMasters item_mst = GameDataManager.SubmissionItemConfig.SearchItemID(item_id);
				if(item_mst == null) continue;

				// 宝石更新
				if(item_mst.Type == PuzzleConfig.MissionType.ObtainPiece)
				{
					PuzzleStageController psc = AbstractManager<PuzzleStageController>.GetInstance();

					// An ObtainPiece item also deletes one random jewel if any remain;
					// Random.Range with int bounds excludes the upper bound, so with 4 jewels the
					// index is 0 to 3.
					var p_target_list = AbstractManager<PuzzleStageController>.GetInstance().PuzzleObjectList.Where(x => x.ObjType == PuzzleConfig.PuzzleObjectType.Jewel);
					if(p_target_list != null)
					{
						PuzzleStageController.PuzzleObjectData[] po_list = p_target_list.ToArray();
						if(po_list.Length > 0)
						{
							int rand = Random.Range(0, po_list.Length);
							psc.DeletePuzzleObject(po_list[rand].ObjectHandle);
						}
					}
				}

				// The index i is passed rather than the item ID, so skipped IDs still keep their
				// slot numbers.
				puzzle_mgr.UseSubmissionItem(i, item_mst.Value);
			}

			return true;
		}

		public override bool Loop()
		{
			return true;
		}

		public override bool End()
		{
			PuzzleManager.GetInstance().IsRefrectedSubmissionItem = true;
			return true;
		}// func
	}// class
}// class
