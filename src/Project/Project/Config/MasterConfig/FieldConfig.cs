/*
 * Holds the field objects of each world, loaded by a script interpreter through the two tag
 * handlers in TAG_FUNC. FLD_OBJ_DATA_LIST_BGN starts a new list, and each FLD_OBJ_DATA then
 * appends one object with id, world, stage id and x/y position. Objects are found by world or by
 * id. Static helpers pack a world number and an index into one id and split it again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class FieldConfig : IConfig
{
	public struct FieldObjectData
	{
		private int m_id;

		private int m_world;

		private int m_stage_id;

		private IntVector2 m_pos;
		public FieldObjectData(int _id, int _world, int _stage_id, IntVector2 _pos)
		{
			m_id = _id;
			m_world = _world;
			m_stage_id = _stage_id;
			m_pos = _pos;
		}

		public int ID { get { return m_id; } }
		
		public int World { get { return m_world; } }

		public int StageID { get { return m_stage_id; } }

		public IntVector2 Position { get { return m_pos; } }

		/// <summary>
		/// Id 0 marks an empty entry, which is what SearchObject returns when no id matches.
		/// </summary>
		public bool IsValidData { get { return m_id != 0; } }
	}

	public enum eObjectType
	{
		None = 0,
		Stage,
		Barrier,
	}

	private List<FieldObjectData> m_normal_obj_info_list = new List<FieldObjectData>();

	public FieldConfig()
	{
	}

	public static TagFunc[] TAG_FUNC
		= new TagFunc[]
		{
			new TagFunc("FLD_OBJ_DATA_LIST_BGN" , FLD_OBJ_DATA_LIST_BGN),
			new TagFunc("FLD_OBJ_DATA" , FLD_OBJ_DATA),
		};

	public FieldObjectData[] SearchWorldObjectList(int _world)
	{
		return m_normal_obj_info_list.Where((x) => x.World == _world).ToArray();
	}

	public FieldObjectData SearchObject(int _id)
	{
		// Find on a list of structs returns default(FieldObjectData) when nothing matches, so
		// check IsValidData.
		return m_normal_obj_info_list.Find((x) => x.ID == _id);
	}

	public int SearchNextObjectInfo(int _id)
	{
		// The next object is just the following id, for example 20005 gives 20006; this does not
		// check that the id exists.
		return _id + 1;
	}

	public void Unload()
	{
		m_normal_obj_info_list.Clear();
	}

	private static bool FLD_OBJ_DATA_LIST_BGN(CValue[] _args, ScriptInterpreter _owner, System.Object _generic)
	{
		if (_args == null || _args.Length < 1)
		{
			return false;
		}

		int idx = 0;
		int elem_num = _args[idx++].GetIntValue();

		FieldConfig conf = (FieldConfig)_generic;
		// The list is replaced rather than cleared, so a second list start drops earlier objects.
		// The count only sets the initial capacity.
		conf.m_normal_obj_info_list = new List<FieldObjectData>(elem_num);

		return true;
	}

	private static bool FLD_OBJ_DATA(CValue[] _args, ScriptInterpreter _owner, System.Object _generic)
	{
		if (_args == null || _args.Length < 5)
		{
			return false;
		}

		int idx = 0;
		int id = _args[idx++].GetIntValue();
		int world = _args[idx++].GetIntValue();
		int stage_id = _args[idx++].GetIntValue();
		int pos_x = _args[idx++].GetIntValue();
		int pos_y = _args[idx++].GetIntValue();

		FieldObjectData data = new FieldObjectData(id, world, stage_id, new IntVector2(pos_x, pos_y));
		FieldConfig conf = (FieldConfig)_generic;
		conf.m_normal_obj_info_list.Add(data);

		return true;
	}

	public static int CreateFieldObjID(int _world, int _idx)
	{
		// For example, world 3 and index 12 give 30012, which converts back to world 3 and stage
		// 12. An index of 10000 or more would spill into the world part.
		return _world * 10000 + _idx;
	}

	public static int ConvertObjIDToWorld(int _id)
	{
		return _id / 10000;
	}

	public static int ConvertObjIDToStage(int _id)
	{
		return _id % 10000;
	}
}
