/*
 * Holds one stage's puzzle data, filled by script tags, along with shared rules for grid geometry,
 * directions and naming. A ScriptInterpreter dispatches each tag named in TAG_FUNC to a static
 * handler, and passes this config in as the generic argument. The handlers must run in order: each
 * list-begin tag creates the container that its data tags then fill, and CLR_DATA must come before
 * the mission tags. Game code then reads the results through the Search methods and the list
 * properties, and Unload clears them. The static helpers convert between grid areas and world
 * coordinates, rotate direction bit masks and build sprite and text names.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleConfig : IConfig
{
	/// <summary>
	/// Keyed by object id. It is created only by PZL_OBJ_LIST_BGN, so it is null until that tag
	/// runs.
	/// </summary>
	private Dictionary<int, PuzzleObjectInfo> m_pzl_obj_info_list;
	private ClearInfo m_clear_info;
	private StageSetting m_stage_setting;
	private Dictionary<int, EffectInfo> m_eff_info_list;
	private int m_world;
	private int m_stage;
	/// <summary>
	/// This starts out empty, unlike the two dictionaries, so Unload and LayoutList work even when
	/// no layout tags were read.
	/// </summary>
	private List<LayoutInfo> m_layout_list = new List<LayoutInfo>();

	public PuzzleConfig()
	{
	}

	public static readonly int[] DEFAULT_SUBMISSION_ITEM_SELECT = new int[3];
	public static readonly int MISSION_NUM = 3;
	public static readonly int REMAIN_LIFE_NUM = 3;
	public static readonly byte MISSION_PERFECT_BIT = 7;
	public static readonly int AREA_LENGTH = 58;
	/// <summary>
	/// With AREA_LENGTH 58, this gives 29 as the half size and 3364 as the squared size.
	/// </summary>
	public static readonly float AREA_LENGTH_HALF = 0.5f * AREA_LENGTH;
	public static readonly int AREA_LENGTH_SQR = AREA_LENGTH * AREA_LENGTH;
	public static readonly Vector2 AREA_SIZE = new Vector2((float)AREA_LENGTH, (float)AREA_LENGTH);
	public static readonly int STAGE_LENGTH = 11;
	public static readonly int WATER_HEIGHT_MAX = STAGE_LENGTH;
	public static readonly IntVector2 STAGE_SIZE = new IntVector2(STAGE_LENGTH, STAGE_LENGTH);
	/// <summary>
	/// Integer division of 11 by 2 gives 5, so the center cell is (5,5) on a grid from 0 to 10.
	/// </summary>
	public static readonly IntVector2 STAGE_CENTER = new IntVector2(STAGE_LENGTH / 2, STAGE_LENGTH / 2);
	public static readonly float PLAYER_POS_Z = -100f;
	public static readonly float EFFECT_POS_Z = -150f;
	public static readonly Quaternion OBJ_SHAKE_QUAT = Quaternion.Euler(0f, 0f, 30f);
	public static readonly int SWITCH_COLOR_NUM = 3;
	public static readonly int MOVES_MAX = 999;

	/// <summary>
	/// These pairs are in the order Up, Left, Down, Right. SearchEffectArea walks them in that
	/// order, so the output groups cells by direction in the same order.
	/// </summary>
	private static EffectVector[] EFFECT_VECTORS = new EffectVector[] {
		new EffectVector(EffectDirect.Up, IntVector2.down),
		new EffectVector(EffectDirect.Left, IntVector2.left),
		new EffectVector(EffectDirect.Down, IntVector2.up),
		new EffectVector(EffectDirect.Right, IntVector2.right),
	};

	/// <summary>
	/// Maps each tag name in a script to its handler. Every handler returns false when it gets too
	/// few arguments, and returns true when it has stored its data.
	/// </summary>
	public static TagFunc[] TAG_FUNC = new TagFunc[] {
		new TagFunc("PZL_OBJ_LIST_BGN", new CmdFunc(PZL_OBJ_LIST_BGN)),
		new TagFunc("PZL_OBJ_DATA", new CmdFunc(PZL_OBJ_DATA)),
		new TagFunc("CLR_DATA", new CmdFunc(CLR_DATA)),
		new TagFunc("STG_MSN_DATA_LIST_BGN", new CmdFunc(STG_MISSION_DATA_LIST_BGN)),
		new TagFunc("STG_MSN_DATA", new CmdFunc(STG_MISSION_DATA)),
		new TagFunc("STAGE_SETTING", new CmdFunc(STAGE_SETTING)),
		new TagFunc("LAYOUT_LIST_BGN", new CmdFunc(LAYOUT_LIST_BGN)),
		new TagFunc("LAYOUT_DATA", new CmdFunc(LAYOUT_DATA)),
		new TagFunc("PZL_EFF_LIST_BGN", new CmdFunc(PZL_EFF_LIST_BGN)),
		new TagFunc("PZL_EFF_DATA", new CmdFunc(PZL_EFF_DATA)),
	};

	public StageSetting StageSettings {
		get { return m_stage_setting; }
	}

	/// <summary>
	/// Each call builds a new array. The LayoutInfo objects inside are the same ones this config
	/// holds, so changes made through them reach the config.
	/// </summary>
	public LayoutInfo[] LayoutList {
		get { return m_layout_list.ToArray(); }
	}

	/// <summary>
	/// Copies the dictionary values into a new array, in dictionary enumeration order. This throws
	/// if PZL_OBJ_LIST_BGN has not run, because the dictionary is still null.
	/// </summary>
	public PuzzleObjectInfo[] PuzzleObjectList {
		get {
			PuzzleObjectInfo[] list = new PuzzleObjectInfo[m_pzl_obj_info_list.Values.Count];
			m_pzl_obj_info_list.Values.CopyTo(list, 0);
			return list;
		}
	}

	public int World { get; set; }

	public int Stage { get; set; }

	/// <summary>
	/// Looks the value up in parameter data on every access. Nothing is cached here.
	/// </summary>
	public static int PIECE_MAX {
		get { return GameDataManager.ParamData.SearchParameterInt("pzl_piece_max", 0, 0); }
	}

	/// <summary>
	/// Hands back the stored instance itself, so any change the caller makes, for example to
	/// mission_array, changes this config. The result is null before CLR_DATA runs and after
	/// Unload.
	/// </summary>
	public ClearInfo GetClearInfo()
	{
		ClearInfo info = m_clear_info;
		return info;
	}

	/// <summary>
	/// Returns null for an unknown id, so callers must check the result. The static GetLayer,
	/// GetPuzzleObjectType and IsValidAttribute overloads turn that null into a fallback value.
	/// </summary>
	public PuzzleObjectInfo SearchPuzzleObjectInfo(int _id)
	{
		return m_pzl_obj_info_list.ContainsKey(_id) ? m_pzl_obj_info_list[_id] : null;
	}

	public EffectInfo SearchEffectInfo(int _id)
	{
		return m_eff_info_list.ContainsKey(_id) ? m_eff_info_list[_id] : null;
	}

	public EffectInfo SearchEffectInfo(EffectType _type)
	{
		return SearchEffectInfo((int)_type);
	}

	/// <summary>
	/// Clears every loaded table. The two dictionaries only exist after their list-begin tags have
	/// run, so Unload needs a config that has already loaded object and effect lists. The stage
	/// setting is a struct field, so it is reset in place.
	/// </summary>
	public void Unload()
	{
		m_clear_info = null;
		m_stage_setting.Reset();
		UnloadPuzzleObjectInfo();
		UnloadLayout();
		UnloadEffInfo();
	}

	public void UnloadPuzzleObjectInfo()
	{
		m_pzl_obj_info_list.Clear();
	}

	public void UnloadLayout()
	{
		m_layout_list.Clear();
	}

	public void UnloadEffInfo()
	{
		m_eff_info_list.Clear();
	}

	private static bool PZL_OBJ_LIST_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 1) {
			return false;
		}
		PuzzleConfig config = (PuzzleConfig)_generic;
		// The argument only sets the starting capacity. A new dictionary replaces any earlier one,
		// which drops every object read before this tag.
		config.m_pzl_obj_info_list = new Dictionary<int, PuzzleObjectInfo>(_args[0].GetIntValue());
		return true;
	}

	private static bool PZL_OBJ_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		// 19 is the 10 fixed fields plus one event name for each of the 9 GimmickEventType values
		// below Num.
		if (_args == null || _args.Length < 19) {
			return false;
		}
		int idx = 0;
		PuzzleObjectInfo info = new PuzzleObjectInfo();
		info.id = _args[idx++].GetIntValue();
		info.pzl_obj_type = (PuzzleObjectType)_args[idx++].GetIntValue();
		info.res_type = (ResourceType)_args[idx++].GetIntValue();
		info.res_name = _args[idx++].GetStringValue();
		info.is_turn = _args[idx++].GetBoolValue();
		info.layer = _args[idx++].GetIntValue();
		info.effect_direct = (EffectDirect)_args[idx++].GetIntValue();
		info.eternal_eff_id = _args[idx++].GetIntValue();
		info.generic_param_num = _args[idx++].GetIntValue();
		info.attribute = (Attribute)_args[idx++].GetIntValue();
		// Reads one event class name for each event slot, OnCreate through OnGoOutside. An empty
		// name leaves that slot with no handler.
		for (GimmickEventType type = GimmickEventType.OnCreate; type < GimmickEventType.Num; type++) {
			string evt_name = _args[idx++].GetStringValue();
			if (string.IsNullOrEmpty(evt_name)) {
				continue;
			}
			info.SetEvent(evt_name, type);
		}
		PuzzleConfig config = (PuzzleConfig)_generic;
		// Dictionary.Add throws on a duplicate id. The list-begin tag must have created the
		// dictionary first.
		config.m_pzl_obj_info_list.Add(info.id, info);
		return true;
	}

	private static bool CLR_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 2) {
			return false;
		}
		int idx = 0;
		// A new ClearInfo replaces the old one, so a CLR_DATA tag after the mission tags throws
		// away the missions already read.
		ClearInfo info = new ClearInfo();
		info.clear_cond = (ClearCond)_args[idx++].GetIntValue();
		info.turn_limit = _args[idx++].GetIntValue();
		PuzzleConfig config = (PuzzleConfig)_generic;
		config.m_clear_info = info;
		return true;
	}

	private static bool STG_MISSION_DATA_LIST_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 1) {
			return false;
		}
		PuzzleConfig config = (PuzzleConfig)_generic;
		// This writes into m_clear_info, so CLR_DATA must run first. The slot count is always
		// MISSION_NUM (3); the argument is only checked for presence.
		config.m_clear_info.mission_array = new Mission[MISSION_NUM];
		return true;
	}

	private static bool STG_MISSION_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 2) {
			return false;
		}
		Mission mission = new Mission();
		mission.type = (MissionType)_args[0].GetIntValue();
		// Everything after the mission type becomes the value list, and each value is read as an
		// int. For example, the args (4, 7, 2) give type UseGimmickLimit with values [7, 2].
		int value_num = _args.Length - 1;
		mission.m_value_list = new CValue[value_num];
		for (int i = 1; i <= value_num; i++) {
			mission.m_value_list[i - 1] = new CValue(_args[i].GetIntValue());
		}
		PuzzleConfig config = (PuzzleConfig)_generic;
		// Puts the mission in the first empty slot. Once all 3 slots are filled, any later mission
		// tag is dropped but still returns true.
		for (int i = 0; i < config.m_clear_info.mission_array.Length; i++) {
			if (config.m_clear_info.mission_array[i] == null) {
				config.m_clear_info.mission_array[i] = mission;
				break;
			}
		}
		return true;
	}

	private static bool STAGE_SETTING(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 2) {
			return false;
		}
		PuzzleConfig config = (PuzzleConfig)_generic;
		if (config == null) {
			return false;
		}
		int idx = 0;
		// m_stage_setting is a struct field, so these assignments change the stored setting
		// itself, not a copy.
		config.m_stage_setting.map_type = _args[idx++].GetIntValue();
		config.m_stage_setting.water_height = _args[idx++].GetIntValue();
		return true;
	}

	private static bool LAYOUT_LIST_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 1) {
			return false;
		}
		PuzzleConfig config = (PuzzleConfig)_generic;
		if (config.m_layout_list != null) {
			config.m_layout_list.Clear();
		}
		// Replaces the list and uses the argument as its starting capacity, so layouts read
		// earlier in the same load are dropped.
		config.m_layout_list = new List<LayoutInfo>(_args[0].GetIntValue());
		return true;
	}

	private static bool LAYOUT_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		// The 6 fixed fields are area x, area y, object id, direction, group id and effect range.
		// Any arguments after these become generic_param.
		if (_args == null || _args.Length < 6) {
			return false;
		}
		int idx = 0;
		LayoutInfo layout = new LayoutInfo();
		layout.area.x = _args[idx++].GetIntValue();
		layout.area.y = _args[idx++].GetIntValue();
		layout.pzl_obj_id = _args[idx++].GetIntValue();
		layout.direction = (GimmickDirection)_args[idx++].GetIntValue();
		layout.group_id = _args[idx++].GetIntValue();
		layout.eff_param.effect_range = _args[idx++].GetIntValue();
		PuzzleConfig config = (PuzzleConfig)_generic;
		// Object data must already be loaded to resolve the effect direction. If the id is
		// unknown, effect_direct keeps its default of None.
		PuzzleObjectInfo info = config.SearchPuzzleObjectInfo(layout.pzl_obj_id);
		if (info != null) {
			layout.eff_param.effect_direct = CalculateEffectDirect(info.effect_direct, layout.direction);
		}
		// The layout is a reference type, so generic_param can still be filled after the Add. If
		// there are exactly 6 arguments, generic_param stays null.
		config.m_layout_list.Add(layout);
		if (_args.Length > idx) {
			layout.generic_param = new CValue[_args.Length - idx];
			int param_idx = 0;
			for (; idx < _args.Length; idx++) {
				layout.generic_param[param_idx] = _args[idx];
				param_idx++;
			}
		}
		return true;
	}

	private static bool PZL_EFF_LIST_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 1) {
			return false;
		}
		PuzzleConfig config = (PuzzleConfig)_generic;
		// Creates the effect dictionary, which PZL_EFF_DATA fills and SearchEffectInfo reads. Like
		// the object list, it replaces any earlier one.
		config.m_eff_info_list = new Dictionary<int, EffectInfo>(_args[0].GetIntValue());
		return true;
	}

	private static bool PZL_EFF_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 9) {
			return false;
		}
		int idx = 0;
		EffectInfo info = new EffectInfo();
		info.id = _args[idx++].GetIntValue();
		info.type = (EffectType)_args[idx++].GetIntValue();
		info.res_eff_name = _args[idx++].GetStringValue();
		info.place_type = (EffPlaceType)_args[idx++].GetIntValue();
		info.life_time = (EffLifeTime)_args[idx++].GetIntValue();
		info.IsThroughWall = _args[idx++].GetBoolValue();
		info.mix_type = (EffectType)_args[idx++].GetIntValue();
		info.weak_type = (EffectType)_args[idx++].GetIntValue();
		info.OnCollidePlayerFunc = _args[idx++].GetStringValue();
		PuzzleConfig config = (PuzzleConfig)_generic;
		// A duplicate effect id throws. SearchEffectInfo(EffectType) finds entries by casting the
		// type to an int, so an effect type can only be found that way if it was stored under the
		// matching id.
		config.m_eff_info_list.Add(info.id, info);
		return true;
	}

	public static string GetPuzzleObjectName(int _pzl_obj_id)
	{
		return GameDataManager.SystemText.SearchTextString("pzl_obj_name", _pzl_obj_id);
	}

	/// <summary>
	/// For example, UseGimmickLimit with sub id 7 gives "mission_icon_gimmick_0007". ObtainPiece
	/// (5) with sub id 1 gives "mission_icon_05_1". TurnLimit gives "mission_icon_01".
	/// </summary>
	public static string GetMissionSpriteName(MissionType _type, int _sub_id = 0)
	{
		string name = "mission_icon_";
		switch (_type) {
		case MissionType.UseGimmickLimit:
			name = name + "gimmick_" + _sub_id.ToString("D4");
			break;
		case MissionType.ObtainPiece:
			name = name + ((int)_type).ToString("D2") + "_" + _sub_id.ToString();
			break;
		default:
			name += ((int)_type).ToString("D2");
			break;
		}
		return name;
	}

	/// <summary>
	/// Looks up the text by mission type and fills in its placeholders. Count-type missions put
	/// their value in {0}. The gimmick missions put the gimmick name in {0} and the value in {1}.
	/// Any other type returns the text unformatted.
	/// </summary>
	public static string CreateMissionText(Mission _mission)
	{
		string text = GameDataManager.SystemText.SearchTextString("mission_info", (int)_mission.type);
		switch (_mission.type) {
		case MissionType.TurnLimit:
		case MissionType.TimeLimit:
		case MissionType.ObtainPiece:
		case MissionType.StepLimit:
			text = string.Format(text, _mission.value.ToString());
			break;
		case MissionType.UnuseGimmick:
		case MissionType.UseGimmickLimit:
			string gimmick = GameDataManager.SystemText.SearchTextString("unuse_gimmick_type", _mission.object_type);
			text = string.Format(text, gimmick, _mission.value.ToString());
			break;
		}
		return text;
	}

	/// <summary>
	/// For example, world 1 and stage 12 give "stg_001_0012", or "stg_001_0012.bytes" when
	/// _with_ext is true.
	/// </summary>
	public static string CreateStageFileName(int _world, int _stage, bool _with_ext = false)
	{
		string name = "stg_" + _world.ToString("D3") + "_" + _stage.ToString("D4");
		if (_with_ext) {
			name += ".bytes";
		}
		return name;
	}

	public static MoveAttr GetMaskedMoveAttr(MoveAttr _attr, MoveAttr _mask)
	{
		return _attr & _mask;
	}

	/// <summary>
	/// True if the two masks share any bit. For example, Gravity|Water checked against Water is
	/// true.
	/// </summary>
	public static bool IsValidAttribute(Attribute _src_attr, Attribute _check_attr)
	{
		return ((int)_src_attr & (int)_check_attr) > 0;
	}

	public static bool IsValidAttribute(int _pzl_obj_id, Attribute _check_attr)
	{
		PuzzleObjectInfo info = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(_pzl_obj_id);
		return info != null ? IsValidAttribute(info.attribute, _check_attr) : false;
	}

	public static bool IsValidAttribute(MoveAttr _src_attr, MoveAttr _check_attr)
	{
		return ((int)_src_attr & (int)_check_attr) > 0;
	}

	public static Layer GetLayer(int _pzl_obj_id)
	{
		PuzzleObjectInfo info = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(_pzl_obj_id);
		return info != null ? info.Layer : Layer.Invalid;
	}

	public static PuzzleObjectType GetPuzzleObjectType(int _pzl_obj_id)
	{
		PuzzleObjectInfo info = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(_pzl_obj_id);
		return info != null ? info.pzl_obj_type : PuzzleObjectType.None;
	}

	/// <summary>
	/// Front gives 2. Back and Invalid both give 1.
	/// </summary>
	public static int GetLayerDepth(Layer _layer)
	{
		int depth = 1;
		if (_layer == Layer.Front) {
			depth = 2;
		}
		return depth;
	}

	public static string CreateSpriteName(int _pzl_obj_id)
	{
		return GameDataManager.SystemText.SearchTextString("pzl_obj_spr", 0) + _pzl_obj_id.ToString("D4");
	}

	/// <summary>
	/// For example, id 1045 and sub id 3 give the prefix followed by "1045_03".
	/// </summary>
	public static string CreateSpriteName(int _pzl_obj_id, int _sub_id)
	{
		string prefix = GameDataManager.SystemText.SearchTextString("pzl_obj_spr", 0);
		return string.Format("{0}{1}_{2}", prefix, _pzl_obj_id.ToString("D4"), _sub_id.ToString("D2"));
	}

	public static string CreateNumberSprite(int _number)
	{
		string prefix = GameDataManager.SystemText.SearchTextString("pzl_obj_spr", 0);
		// For example, number 5 gives the prefix followed by "0090_05".
		return string.Format("{0}{1}_{2}", prefix, "0090", _number.ToString("D2"));
	}

	/// <summary>
	/// Drops the last three digits to get the category of a type. BlockFire (60) maps to Block (0),
	/// Number_5 (1045) to Gimmick (1000), and PlayerShadow (3020) to Player (3000).
	/// </summary>
	public static PuzzleObjectType ConvertTypeBase(PuzzleObjectType _type)
	{
		return (PuzzleObjectType)(1000 * ((int)_type / 1000));
	}

	/// <summary>
	/// Index 0 gives Number_1 (1041) and index 8 gives Number_9 (1049). The index is not
	/// range-checked.
	/// </summary>
	public static PuzzleObjectType ConvertIndexToNumberBallType(int _idx)
	{
		return (PuzzleObjectType)(_idx + (int)PuzzleObjectType.Number_1);
	}

	/// <summary>
	/// Only 1041 to 1049 count. The plain Number (1040) does not.
	/// </summary>
	public static bool IsNumberBall(PuzzleObjectType _type)
	{
		return _type >= PuzzleObjectType.Number_1 && _type <= PuzzleObjectType.Number_9;
	}

	/// <summary>
	/// Returns the center of the cell, not its corner. For example, area (2,3) becomes the corner
	/// (116,-174) and then the center (145,-203).
	/// </summary>
	public static Vector2 ConvertAreaToCoordinate(IntVector2 _area)
	{
		Vector2 coord = ConvertAreaToVector(_area);
		coord.x += AREA_LENGTH_HALF;
		coord.y -= AREA_LENGTH_HALF;
		return coord;
	}

	/// <summary>
	/// Divides by the cell length and flips y back to a positive row. This undoes the y negation in
	/// ConvertAreaToVector.
	/// </summary>
	public static IntVector2 ConvertCoordinateToArea(Vector2 _coord)
	{
		IntVector2 area = (IntVector2)(_coord / AREA_SIZE.x);
		area.y = -area.y;
		return area;
	}

	/// <summary>
	/// Scales the area by 58 and negates y, so each step down a row moves toward more negative
	/// world y.
	/// </summary>
	public static Vector2 ConvertAreaToVector(IntVector2 _area)
	{
		Vector2 vec = Vector2.Scale(_area.ToVector2(), AREA_SIZE);
		vec.y *= -1f;
		return vec;
	}

	/// <summary>
	/// Scales by three cells. For example, a length of 1 gives 174.
	/// </summary>
	public static float ConvertLengthToStageLength(float _length)
	{
		return _length * 3f * AREA_SIZE.x;
	}

	/// <summary>
	/// Each step of the enum adds a quarter turn. Left (1) gives 90 and Right (3) gives 270.
	/// </summary>
	public static float ConvertDirectToRotation(GimmickDirection _dir)
	{
		return (int)_dir * 90f;
	}

	/// <summary>
	/// Turns the direction left once for each step of the gimmick direction. For example, an Up
	/// effect on a Down (2) gimmick turns Up to Left to Down.
	/// </summary>
	public static EffectDirect CalculateEffectDirect(EffectDirect _eff_dir, GimmickDirection _gmk_dir)
	{
		EffectDirect dir = _eff_dir;
		int turn_num = (int)_gmk_dir;
		for (int i = 0; i < turn_num; i++) {
			dir = CalculateEffectDirect(dir, TurnDirection.Left);
		}
		return dir;
	}

	/// <summary>
	/// Rotates the 4-bit direction mask as a whole, so combined masks rotate too. None and Around
	/// pass through unchanged.
	/// </summary>
	public static EffectDirect CalculateEffectDirect(EffectDirect _eff_dir, TurnDirection _turn_dir)
	{
		EffectDirect dir = _eff_dir;
		switch (dir) {
		case EffectDirect.None:
		case EffectDirect.Around:
			break;
		default:
			// A right turn is three left turns, which is a shift by 3 within the 4 bits.
			int shift = _turn_dir == TurnDirection.Left ? 1 : 3;
			int bits = (int)dir << shift;
			// Wraps any bit shifted past bit 3 back to the low end. For example, Right (8) turned
			// left becomes 16, which wraps to Up (1). Horizonal (10) turned left becomes 20, which
			// wraps to 4 plus 1, giving Vertical (5).
			bits = (bits & 15) | (bits >> 4);
			dir = (EffectDirect)bits;
			break;
		}
		return dir;
	}

	/// <summary>
	/// Lists the cells an effect reaches from the origin. The result can include cells outside the
	/// stage, since nothing here clips to STAGE_SIZE.
	/// </summary>
	public static IntVector2[] SearchEffectArea(IntVector2 _origin_area, EffectDirect _eff_dir, int _length)
	{
		List<IntVector2> areas = new List<IntVector2>();
		// Around covers the full square including the origin: (2L+1) by (2L+1) cells, so 9 cells
		// when L is 1. This test uses equality, so Around combined with other bits takes the else
		// branch.
		if (_eff_dir == EffectDirect.Around) {
			for (int y = _origin_area.y - _length; y <= _origin_area.y + _length; y++) {
				for (int x = _origin_area.x - _length; x <= _origin_area.x + _length; x++) {
					areas.Add(new IntVector2(x, y));
				}
			}
		} else {
			// For each direction bit set in _eff_dir, adds L cells, starting one step from the
			// origin. For example, Vertical (Up|Down) with length 2 gives 4 cells. A length of 0
			// or less adds none.
			foreach (EffectVector eff_vec in EFFECT_VECTORS) {
				if (((int)eff_vec.eff_dir & (int)_eff_dir) > 0) {
					for (int i = 1; i <= _length; i++) {
						IntVector2 area = _origin_area + eff_vec.vec * i;
						areas.Add(area);
					}
				}
			}
		}
		return areas.ToArray();
	}

	public static IntVector2 ConvertEffectDirToVector(EffectDirect _dir)
	{
		IntVector2 vec = IntVector2.zero;
		switch (_dir) {
		case EffectDirect.Up:
			vec = IntVector2.down;
			break;
		case EffectDirect.Left:
			vec = IntVector2.left;
			break;
		case EffectDirect.Down:
			vec = IntVector2.up;
			break;
		case EffectDirect.Right:
			vec = IntVector2.right;
			break;
		default:
			break;
		}
		return vec;
	}

	/// <summary>
	/// A left turn adds 1 and a right turn adds 3, all modulo 4. So Up turned left is Left, and Up
	/// turned right is Right. Any turn value other than Left acts as a right turn.
	/// </summary>
	public static GimmickDirection TurnGimmickDirection(GimmickDirection _gmk_dir, TurnDirection _turn_dir)
	{
		int turn = _turn_dir == TurnDirection.Left ? 1 : 3;
		return (GimmickDirection)(((int)_gmk_dir + turn) % 4);
	}

	/// <summary>
	/// Returns the sign of the x difference: 1 when the target is to the right, -1 when it is to
	/// the left, and 0 when x is equal.
	/// </summary>
	public static float CalcDirection(IntVector2 _origin_area, IntVector2 _trg_area)
	{
		float dir = 0f;
		IntVector2 diff = _trg_area - _origin_area;
		if (diff.x > 0) {
			dir = 1f;
		} else if (diff.x < 0) {
			dir = -1f;
		}
		return dir;
	}

	/// <summary>
	/// Returns the negated sign of the y difference, because area rows grow downward. A target with
	/// a larger y gives -1.
	/// </summary>
	public static float CalcHeight(IntVector2 _origin_area, IntVector2 _trg_area)
	{
		float height = 0f;
		IntVector2 diff = _trg_area - _origin_area;
		if (diff.y > 0) {
			height = -1f;
		} else if (diff.y < 0) {
			height = 1f;
		}
		return height;
	}

	/// <summary>
	/// True if the two effect masks share any bit. For example, Water|Fire and Fire overlap.
	/// </summary>
	public static bool IsOverlapEffect(EffectType _eff01, EffectType _eff02)
	{
		return (_eff01 & _eff02) != 0;
	}

	/// <summary>
	/// Compares the raw integer bits of an Attribute and an EffectType. The result depends on the
	/// numeric values of the two enums, not on their names.
	/// </summary>
	public static bool IsEnableEffect(Attribute _attr, EffectType _eff)
	{
		return ((int)_attr & (int)_eff) != 0;
	}

	/// <summary>
	/// A mission read by STG_MISSION_DATA. What the value list holds depends on the type.
	/// </summary>
	public class Mission
	{
		public MissionType type;
		public CValue[] m_value_list;

		public Mission()
		{
		}

		/// <summary>
		/// UseGimmickLimit keeps the gimmick type at index 0 and the limit at index 1. The
		/// count-type missions keep their value at index 0. Any other type gives 0.
		/// </summary>
		public int value {
			get {
				switch (type) {
				case MissionType.TurnLimit:
				case MissionType.TimeLimit:
				case MissionType.ObtainPiece:
				case MissionType.StepLimit:
					return m_value_list[0].GetIntValue();
				case MissionType.UseGimmickLimit:
					return m_value_list[1].GetIntValue();
				default:
					return 0;
				}
			}
		}

		public float time {
			get {
				if (type == MissionType.TimeLimit) {
					return m_value_list[0].GetFloatValue();
				}
				return 0f;
			}
		}

		/// <summary>
		/// Only UseGimmickLimit carries an object type. Every other type gives 0.
		/// </summary>
		public int object_type {
			get {
				if (type == MissionType.UseGimmickLimit) {
					return m_value_list[0].GetIntValue();
				}
				return 0;
			}
		}

		public int sprite_id {
			get {
				switch (type) {
				case MissionType.UseGimmickLimit:
					return m_value_list[0].GetIntValue();
				case MissionType.ObtainPiece:
					return 1;
				default:
					return 0;
				}
			}
		}
	}

	public class ClearInfo
	{
		public ClearCond clear_cond;
		public int turn_limit;
		public Mission[] mission_array;

		public ClearInfo()
		{
		}

		public bool IsContainsClearCond(ClearCond _cond)
		{
			return (clear_cond & _cond) != 0;
		}
	}

	/// <summary>
	/// Keeps the move counters, each capped at MOVES_MAX (999), so Moves can reach at most 2997.
	/// Every setter and ResetParameter raises ChangeMovesEvent with the total and all three parts.
	/// </summary>
	public struct MovesInfo
	{
		private int m_turn_num;
		private int m_move_num;
		private int m_gimmick_num;

		public event OnChangeMoves ChangeMovesEvent;

		public int TurnNum {
			get { return m_turn_num; }
			set {
				m_turn_num = Mathf.Min(value, PuzzleConfig.MOVES_MAX);
				ExecuteChangeMovesEvent();
			}
		}

		public int MoveNum {
			get { return m_move_num; }
			set {
				m_move_num = Mathf.Min(value, PuzzleConfig.MOVES_MAX);
				ExecuteChangeMovesEvent();
			}
		}

		public int GimmickNum {
			get { return m_gimmick_num; }
			set {
				m_gimmick_num = Mathf.Min(value, PuzzleConfig.MOVES_MAX);
				ExecuteChangeMovesEvent();
			}
		}

		public int Moves {
			get { return TurnNum + MoveNum + GimmickNum; }
		}

		private void ExecuteChangeMovesEvent()
		{
			if (ChangeMovesEvent != null) {
				ChangeMovesEvent(Moves, m_turn_num, m_move_num, m_gimmick_num);
			}
		}

		public void ResetParameter()
		{
			m_turn_num = 0;
			m_move_num = 0;
			m_gimmick_num = 0;
			ExecuteChangeMovesEvent();
		}

		public delegate void OnChangeMoves(int _moves, int _turn_num, int _move_num, int _gimmick_num);
	}

	/// <summary>
	/// Filled by STAGE_SETTING and zeroed by Unload.
	/// </summary>
	public struct StageSetting
	{
		public int map_type;
		public int water_height;

		public void Reset()
		{
			map_type = 0;
			water_height = 0;
		}
	}

	public class PuzzleObjectInfo
	{
		public int id;
		public ResourceType res_type;
		public bool is_turn;
		public int layer;
		public Attribute attribute;
		public EffectDirect effect_direct;
		public int eternal_eff_id;
		public int generic_param_num;
		/// <summary>
		/// Holds one resolved event class for each GimmickEventType slot. A null slot means there
		/// is no handler.
		/// </summary>
		private System.Type[] m_event_class_array;
		public PuzzleObjectType pzl_obj_type = PuzzleObjectType.None;
		public string res_name = string.Empty;

		public PuzzleObjectInfo()
		{
			m_event_class_array = new System.Type[(int)GimmickEventType.Num];
		}

		public Layer Layer {
			get { return (Layer)layer; }
			set { layer = (int)value; }
		}

		public bool ValidGravity {
			get { return PuzzleConfig.IsValidAttribute(attribute, Attribute.Gravity); }
		}

		public bool IsTouchable {
			get {
				return IsExistEvent(GimmickEventType.OnTouch) || IsExistEvent(GimmickEventType.OnClick) || IsExistEvent(GimmickEventType.OnDrag);
			}
		}

		public string GetSpriteName()
		{
			// An empty res_name falls back to the sprite name built from the id.
			return string.IsNullOrEmpty(res_name) ? PuzzleConfig.CreateSpriteName(id) : res_name;
		}

		public System.Type GetEventType(GimmickEventType _type)
		{
			return m_event_class_array[(int)_type];
		}

		/// <summary>
		/// Adds the "GimmickEvent." prefix and resolves the name with Type.GetType. If the name
		/// does not resolve, the slot keeps its earlier value, which is null for a new info.
		/// </summary>
		public void SetEvent(string _evt_name, GimmickEventType _type)
		{
			string class_name = string.Format("GimmickEvent.{0}", _evt_name);
			System.Type event_class = System.Type.GetType(class_name);
			if (event_class == null) {
				return;
			}
			m_event_class_array[(int)_type] = event_class;
		}

		public bool IsExistEvent(GimmickEventType _type)
		{
			return GetEventType(_type) != null;
		}
	}

	private struct EffectVector
	{
		public EffectDirect eff_dir;
		public IntVector2 vec;

		public EffectVector(EffectDirect _eff_dir, IntVector2 _vec)
		{
			eff_dir = _eff_dir;
			vec = _vec;
		}
	}

	/// <summary>
	/// One placed object, built by LAYOUT_DATA.
	/// </summary>
	public class LayoutInfo
	{
		private int m_pzl_obj_id;
		private PuzzleObjectType m_pzl_obj_type;
		public GimmickDirection direction;
		public int group_id;
		public CValue[] generic_param;
		public EffectParameter eff_param;
		public IntVector2 area = IntVector2.zero;

		public LayoutInfo()
		{
		}

		public int pzl_obj_id {
			get { return m_pzl_obj_id; }
			// The object type is resolved once, when the id is set, through
			// GameDataManager.PuzzleConfig, not the config being loaded. If the id is unknown at
			// that time, the type is None.
			set {
				m_pzl_obj_id = value;
				m_pzl_obj_type = PuzzleConfig.GetPuzzleObjectType(value);
			}
		}

		public PuzzleObjectType PuzzleObjectType {
			get { return m_pzl_obj_type; }
		}
	}

	public class EffectInfo
	{
		public int id;
		public EffectType type;
		public EffPlaceType place_type;
		public EffLifeTime life_time;
		public bool IsThroughWall;
		public EffectType mix_type;
		public EffectType weak_type;
		public string res_eff_name = string.Empty;
		public string OnCollidePlayerFunc = string.Empty;

		public EffectInfo()
		{
		}

		/// <summary>
		/// An empty name falls back to "eo" plus the id as four digits. For example, id 12 gives
		/// "eo0012".
		/// </summary>
		public string ResourceName {
			get { return string.IsNullOrEmpty(res_eff_name) ? "eo" + id.ToString("D4") : res_eff_name; }
		}
	}

	public class MoveEndParam
	{
		public MoveAttr MoveAttr;
		public IntVector2 MovedArea = IntVector2.zero;
		public IntVector2 MoveVec = IntVector2.zero;

		public MoveEndParam(IntVector2 _area, IntVector2 _move, MoveAttr _attr)
		{
			MovedArea = _area;
			MoveVec = _move;
			this.MoveAttr = _attr;
		}

		/// <summary>
		/// For example, moving to (3,4) with a move of (1,0) gives a previous area of (2,4).
		/// </summary>
		public IntVector2 PrevArea {
			get { return MovedArea - MoveVec; }
		}
	}

	[System.Flags]
	public enum Attribute
	{
		None = 0,
		Gravity = 1,
		Water = 2,
		Wind = 4,
		Fire = 8,
		Electric = 16,
		Bright = 32,
		Ice = 256,
		Crushable = 512,
	}

	[System.Flags]
	public enum ClearCond
	{
		None = 0,
		Door = 1,
		Apple = 2,
		Number = 4,
		Flower = 8,
		Key = 16,
		Num = 5,
	}

	public enum EffLifeTime
	{
		Forever = 0,
		UntilTurn = 1,
		UntilIdle = 2,
		OneFrame = 4,
	}

	public enum EffPlaceType
	{
		One = 0,
		AllArea = 1,
	}

	/// <summary>
	/// The four single directions occupy bits 0 to 3, and Quarter (15) sets all of them. Around
	/// (16) lies outside these bits, so rotation leaves it as it is.
	/// </summary>
	[System.Flags]
	public enum EffectDirect
	{
		None = 0,
		Up = 1,
		Left = 2,
		Down = 4,
		Right = 8,
		OneWayMax = 8,
		Horizonal = 10,
		Vertical = 5,
		Quarter = 15,
		Around = 16,
	}

	public struct EffectParameter
	{
		public EffectDirect effect_direct;
		public int effect_range;
	}

	[System.Flags]
	public enum EffectType
	{
		None = 0,
		Water = 1,
		Fire = 2,
		Electric = 4,
		Petrified = 8,
		All = 65535,
		Num = 4,
	}

	public enum GimmickDirection
	{
		Up = 0,
		Left = 1,
		Down = 2,
		Right = 3,
		Num = 4,
	}

	/// <summary>
	/// Num (9) is the size of the event slot array and the bound of the loop in PZL_OBJ_DATA.
	/// AllControll (10) lies past it.
	/// </summary>
	public enum GimmickEventType
	{
		OnCreate = 0,
		OnSameAreaWithPlayer = 1,
		OnWalkPlayer = 2,
		OnCollide = 3,
		OnTouch = 4,
		OnDrag = 5,
		OnClick = 6,
		OnUndo = 7,
		OnGoOutside = 8,
		Num = 9,
		Max = Num,
		AllControll = 10,
	}

	public enum Layer
	{
		Invalid = -1,
		Front = 0,
		Back = 1,
	}

	public enum MissionType
	{
		None = 0,
		TurnLimit = 1,
		TimeLimit = 2,
		UnuseGimmick = 3,
		UseGimmickLimit = 4,
		ObtainPiece = 5,
		StepLimit = 6,
		Num = 7,
	}

	public static class eMission { public const MissionType NONE = MissionType.None; }

	[System.Flags]
	public enum MoveAttr
	{
		None = 0,
		Walk = 1,
		Ice = 2,
		Fall = 4,
		Swipe = 8,
		Frog = 16,
		Float = 32,
		Ball = 64,
		MaskMove = 255,
		FloorIce = 256,
	}

	/// <summary>
	/// Types are grouped by the thousand: blocks, gimmicks, frames and players. ConvertTypeBase
	/// uses this grouping.
	/// </summary>
	public enum PuzzleObjectType
	{
		None = -1,
		Block = 0,
		BlockNormal = 10,
		BlockIce = 20,
		BlockLight = 30,
		BlockDraw = 40,
		BlockElectric = 50,
		BlockFire = 60,
		BlockGorgon = 70,
		BlockMirror = 80,
		BlockWarp = 90,
		BlockSwipe = 100,
		BlockSwitch = 110,
		BlockSwitchHard = 120,
		BlockMaker = 130,
		BlockPropeller = 140,
		BlockCowntDown = 150,
		Gimmick = 1000,
		Key = 1010,
		Jewel = 1015,
		Goal = 1020,
		Flower = 1025,
		Apple = 1030,
		PoisonApple = 1035,
		Number = 1040,
		Number_1 = 1041,
		Number_2 = 1042,
		Number_3 = 1043,
		Number_4 = 1044,
		Number_5 = 1045,
		Number_6 = 1046,
		Number_7 = 1047,
		Number_8 = 1048,
		Number_9 = 1049,
		Spike = 1080,
		Ball = 1090,
		SwitchArea = 1100,
		Frame = 2000,
		FrameNormal = 2010,
		FrameIce = 2010,
		Player = 3000,
		PlayerNormal = 3010,
		PlayerShadow = 3020,
	}

	public enum ResourceType
	{
		Sprite = 0,
		Prefab = 1,
	}

	public enum TurnDirection
	{
		None = 0,
		NONE = None,
		Left = 1,
		Right = 2,
	}

	public enum eMode
	{
		PLAY = 0,
		NORMAL = PLAY,
		NONE = PLAY,
		HELP = 1,
		AUTO_CLEAR = 2,
		REPLAY = 3,
	}
}
