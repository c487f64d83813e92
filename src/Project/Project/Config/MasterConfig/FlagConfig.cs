/*
 * Holds a list of flag ids loaded through script tags. FLAG_DATA_BGN creates the list, each
 * FLAG_DATA appends one id, and IsExistFlag searches the list by id.
 */
using System.Linq;
using System.Collections.Generic;

public class FlagConfig : IConfig
{
	public readonly static int STARMISSION_BALOON_TUTORIAL_ID = 300;

	public struct FlagInfo
	{
		public FlagInfo(int _id)
		{
			ID = _id;
		}

		public int ID { get; private set; }
	}

	public static TagFunc[] TAG_FUNC
		= new TagFunc[]
		{
			new TagFunc("FLAG_DATA_BGN" , FLAG_DATA_BGN),
			new TagFunc("FLAG_DATA" , FLAG_DATA),
		};

	/// <summary>
	/// The list stays null until FLAG_DATA_BGN runs, so FlagArray, IsExistFlag and Unload need that
	/// tag to have been processed first.
	/// </summary>
	private List<FlagInfo> m_flag_list;

	public FlagInfo[] FlagArray
	{
		get { return m_flag_list.ToArray(); }
	}

	public FlagConfig()
	{
	}

	public bool IsExistFlag(int _id)
	{
		return m_flag_list.FindIndex((x) => x.ID == _id) >= 0;
	}

	public void Unload()
	{
		m_flag_list.Clear();
	}

	private static bool FLAG_DATA_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 1)
		{
			return false;
		}

		FlagConfig _conf = (FlagConfig)_generic;
		// The first argument only sets the list's initial capacity.
		_conf.m_flag_list = new List<FlagInfo>(_args[0].GetIntValue());

		return true;
	}

	private static bool FLAG_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 1)
		{
			return false;
		}

		int idx = 0;
		int _id = _args[idx++].GetIntValue();

		FlagInfo flag = new FlagInfo(_id);
		FlagConfig _conf = (FlagConfig)_generic;
		_conf.m_flag_list.Add(flag);

		return true;
	}
}
