/*
 * Keeps a capped list of board snapshots for undo and converts between snapshots and the live
 * stage. CreateUndoInfo reads each puzzle object's current area, layout values and shared gimmick
 * parameters from a PuzzleStageController into an UndoInfo, and Push appends it. Pop discards the
 * newest entry and returns the one below it. A snapshot can be passed to RebuildStage, which
 * rebuilds the layout, restores rotation and parameters, and then fires each gimmick's undo or
 * create event. ToArray and SetArray move the whole list in and out as plain arrays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//===================================================
// パズルの手戻し(UNDO)管理
// 操作ごとに盤面の状態を記録し、ひとつ前の状態へ盤面を作り直す
// 記録は中断データ(PuzzleReturnData.undo_info_array)にもそのまま保存される
//===================================================
public class UndoManager
{
	//========================================
	// 定義
	//----------------------------------------
	// 記録する最大数
	public static readonly int UNDO_INFO_MAX = 100;

	// パズルオブジェクト1つ分の記録
	public class UndoObjectInfo
	{
		public int pzl_obj_id;
		public IntVector2 area;
		public PuzzleConfig.GimmickDirection direction;
		public int group_id;
		public CValue[] generic_param;
		public PuzzleConfig.EffectParameter eff_param;
		public Dictionary<string, CValue> local_param;		// ギミックごとのパラメータ
	}

	// 1手分の記録
	public class UndoInfo
	{
		public UndoObjectInfo[] object_array;
		public Dictionary<string, CValue> grobal_param;		// 全ギミック共有のパラメータ
		public int turn_num;
		public int move_num;
		public int gimmick_num;
		public CValue[] mission_value_array;
		public PuzzleManager.ClearElement progress;
		public int solution_num;
		public float stage_rotation;						// ステージの回転(度)
		public IntVector2 stage_size;
	}

	//========================================
	// メンバ変数
	//----------------------------------------
	private List<UndoInfo> m_undo_list = new List<UndoInfo>();

	//========================================
	// プロパティ
	//----------------------------------------
	public int Count { get { return m_undo_list.Count; } }

	// 最新の記録
	public UndoInfo Current { get { return m_undo_list.Count > 0 ? m_undo_list[m_undo_list.Count - 1] : null; } }

	//========================================
	// 記録
	//----------------------------------------
	public void Clear()
	{
		m_undo_list.Clear();
	}

	/// <summary>
	/// Null snapshots are ignored. Adding a 101st entry removes index 0, so the oldest snapshot is
	/// lost and the new one is always kept.
	/// </summary>
	public void Push(UndoInfo _info)
	{
		if (_info == null) { return; }

		m_undo_list.Add(_info);
		if (m_undo_list.Count > UNDO_INFO_MAX)
		{
			m_undo_list.RemoveAt(0);
		}
	}

	// 最新の記録を破棄し、ひとつ前の記録を返す
	public UndoInfo Pop()
	{
		// The newest entry is the board as it stands, so undoing means discarding it and returning
		// the one below. With only one entry, that entry is kept and returned, so the first
		// snapshot survives repeated undos; with none, Current gives null. Example: with A, B, C,
		// Pop removes C and returns B.
		if (m_undo_list.Count >= 2)
		{
			m_undo_list.RemoveAt(m_undo_list.Count - 1);
		}
		return Current;
	}

	public UndoInfo[] ToArray()
	{
		return m_undo_list.ToArray();
	}

	public void SetArray(UndoInfo[] _info_array)
	{
		m_undo_list.Clear();
		if (_info_array != null)
		{
			// Null elements are dropped, and the rest are taken in order without an UNDO_INFO_MAX
			// trim.
			m_undo_list.AddRange(_info_array.Where(x => x != null));
		}
	}

	//========================================
	// 盤面の記録を作る
	//----------------------------------------
	public static UndoInfo CreateUndoInfo(PuzzleStageController _psc)
	{
		UndoInfo info = new UndoInfo();
		List<UndoObjectInfo> obj_list = new List<UndoObjectInfo>();

		foreach (PuzzleStageController.PuzzleObjectData pod in _psc.PuzzleObjectList)
		{
			if (pod == null || pod.LayoutInfo == null) { continue; }

			PuzzleConfig.LayoutInfo layout = pod.LayoutInfo;
			UndoObjectInfo obj = new UndoObjectInfo();
			obj.pzl_obj_id = pod.ID;
			// The position is the object's current area, not the one stored in its layout, so a
			// moved object is rebuilt where it is now.
			obj.area = pod.CurrentArea;
			obj.direction = layout.direction;
			obj.group_id = layout.group_id;
			obj.generic_param = layout.generic_param;
			obj.eff_param = layout.eff_param;

			PuzzleObjectBase pzl_obj = pod.PuzzleObject;
			if (pzl_obj != null)
			{
				if (pzl_obj.LocalSharedParam != null)
				{
					obj.local_param = pzl_obj.LocalSharedParam.GetParamDictionary();
				}
				// Only the first object that has a global container supplies grobal_param; later
				// objects are not read for it again.
				if (info.grobal_param == null && pzl_obj.GrobalSharedParam != null)
				{
					info.grobal_param = pzl_obj.GrobalSharedParam.GetParamDictionary();
				}
			}
			obj_list.Add(obj);
		}

		info.object_array = obj_list.ToArray();
		info.stage_rotation = _psc.ConvertStageRotationToDegree();
		info.stage_size = _psc.CurStageSize;

		return info;
	}

	//========================================
	// 記録から盤面を作り直す
	// OnUndoイベントを持つギミックはOnCreateの代わりにOnUndoで見た目を戻す
	//----------------------------------------
	public static void RebuildStage(PuzzleStageController _psc, UndoInfo _info)
	{
		if (_psc == null || _info == null) { return; }

		// 記録からレイアウトを作る
		UndoObjectInfo[] obj_array = _info.object_array ?? new UndoObjectInfo[0];
		// Each record becomes a fresh LayoutInfo whose position is the saved area.
		PuzzleConfig.LayoutInfo[] layout = obj_array
			.Select(x => new PuzzleConfig.LayoutInfo()
				{
					pzl_obj_id = x.pzl_obj_id,
					area = x.area,
					direction = x.direction,
					group_id = x.group_id,
					generic_param = x.generic_param,
					eff_param = x.eff_param,
				})
			.ToArray();
		_psc.BuildPuzzleObject(layout, false);
		// Degrees become quarter turns, e.g. 180 → 2 and 270 → 3; rounding also absorbs float
		// error, so 89.6 → 1.
		_psc.SetTurnNum(Mathf.RoundToInt(_info.stage_rotation / 90f));

		// ギミックのパラメータを戻す
		GimmickParamContainer grobal_param = _psc.GrobalSharedParam;
		grobal_param.SetParamDictionary(_info.grobal_param);

		// Each record can match only one object, because a matched record is removed; two objects
		// with the same ID and area therefore take separate records.
		List<UndoObjectInfo> rest = new List<UndoObjectInfo>(obj_array);
		// The loops walk a copy of PuzzleObjectList, so changes to that list during restoring or
		// gimmick runs don't disturb them.
		List<PuzzleStageController.PuzzleObjectData> pod_list = _psc.PuzzleObjectList.ToList();
		foreach (PuzzleStageController.PuzzleObjectData pod in pod_list)
		{
			PuzzleObjectBase pzl_obj = pod.PuzzleObject;
			UndoObjectInfo obj = rest.FirstOrDefault(x => x.pzl_obj_id == pod.ID && x.area == pod.CurrentArea);
			if (obj == null || pzl_obj == null) { continue; }
			rest.Remove(obj);

			pzl_obj.SetUndoData(grobal_param, obj.local_param);
		}

		// 戻したことを各ギミックに通知
		foreach (PuzzleStageController.PuzzleObjectData pod in pod_list)
		{
			// This runs only after every object's parameters are restored, so each gimmick sees
			// the final state of the others. OnUndo takes priority and OnCreate is the fallback;
			// an object with neither runs nothing.
			PuzzleConfig.GimmickEventType type = pod.IsExistEvent(PuzzleConfig.GimmickEventType.OnUndo)
				? PuzzleConfig.GimmickEventType.OnUndo
				: PuzzleConfig.GimmickEventType.OnCreate;
			if (pod.IsExistEvent(type))
			{
				_psc.RunGimmick(pod, type, null);
			}
		}
	}
}
