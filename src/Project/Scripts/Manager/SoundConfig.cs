using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// サウンドデータ.CSV格納Configクラス
/// </summary>
public class SoundConfig : IConfig
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public SoundConfig()
	{
		// m_buses stays null until a BUS_BGN tag runs, so Buses returns null before a bus table is
		// loaded.
		m_bank_list	= new List<Bank>();
		m_buses	= null;
	}

	/// <summary>バンクリスト</summary>
	private List<Bank>	m_bank_list;
	/// <summary>使用バスリスト</summary>
	private Bus[] m_buses;
	/// <summary>データ構築用情報</summary>
	private BuildData	m_build_data;

	/// <summary>
	/// テーブル出力用タグ関数配列
	/// </summary>
	public static TagFunc[] TAG_FUNC	= new TagFunc[]
	{
		new TagFunc("BNK_BGN",	BNK_BGN),
		new TagFunc("SND_DATA",		SND_DATA),
		new TagFunc("BNK_END",	BNK_END),
		new TagFunc("BUS_BGN",	BUS_BGN),
		new TagFunc("BUS_DATA",		BUS_DATA),
	};

	/// <summary>
	/// 使用バスリストの取得
	/// </summary>
	public Bus[] Buses
	{
		get
		{
			return m_buses;
		}
	}

	/// <summary>
	/// バンクデータの検索
	/// </summary>
	/// <param name="_name">検索名の指定</param>
	/// <returns>検索結果バンク</returns>
	public Bank SearchBank(string _name)
	{
		// This is an exact, case-sensitive match on the name. The first bank with that name is
		// returned, or null if none matches.
		return m_bank_list.Find(x => string.Equals(_name, x.Name));
	}

	/// <summary>
	/// サウンドデータの検索
	/// </summary>
	/// <param name="_id">検索IDの指定</param>
	/// <returns>検索したサウンドデータ</returns>
	public SoundData SearchSoundData(int _id)
	{
		SoundData data	= null;
		int	num	= m_bank_list.Count;
		// Banks are searched in load order and the first bank holding the ID wins. A repeated ID
		// in a later bank is never returned.
		for (int i = 0; i < num; i++)
		{
			data	= m_bank_list[i].SearchSoundData(_id);
			if (data != null)
			{
				break;
			}
		}

		return data;
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Unload()
	{
		// The list object is kept and emptied, and the buses go back to null as after
		// construction.
		m_bank_list.Clear();
		m_buses	= null;
	}

	/// <summary>
	/// バンクデータ生成開始イベント
	/// </summary>
	/// <param name="_args">引数配列</param>
	/// <param name="_owner">出力結果格納先スクリプトインタープリタ</param>
	/// <param name="_generic">出力結果格納先オブジェクト</param>
	/// <returns>実行結果</returns>
	private static bool BNK_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		// The arguments are, in order: bank id, name, and number of sound slots.
		if (_args == null || _args.Length < 3)
		{
			return false;
		}

		SoundConfig	data	= (SoundConfig)_generic;

		int	arg_idx = 0;

		int	id		= _args[arg_idx++].GetIntValue();
		string	name	= _args[arg_idx++].GetStringValue();
		int	num		= _args[arg_idx++].GetIntValue();

		Bank	bank	= new Bank(id, name, num);

		data.m_bank_list.Add(bank);
		// Following SND_DATA rows go into this bank, starting at slot 0. Tags must therefore
		// arrive as BNK_BGN, SND_DATA rows, then BNK_END.
		data.m_build_data.Bank	= bank;
		data.m_build_data.SoundIndex	= 0;

		return true;
	}

	/// <summary>
	/// サウンドデータ生成イベント
	/// </summary>
	/// <param name="_args">引数配列</param>
	/// <param name="_owner">出力結果格納先スクリプトインタープリタ</param>
	/// <param name="_generic">出力結果格納先オブジェクト</param>
	/// <returns>実行結果</returns>
	private static bool SND_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		// The eleven arguments are, in order: id, category, resource name, bus id, simultaneous
		// limit, priority type, priority, loop count, volume, pitch and pan.
		if (_args == null || _args.Length < 11)
		{
			return false;
		}

		int	arg_idx	= 0;

		int	id		= _args[arg_idx++].GetIntValue();
		// Category and priority type are cast straight from the file's ints, so the numbers must
		// match the enum order.
		eCategory	category	= (eCategory)_args[arg_idx++].GetIntValue();
		string	res_name		= _args[arg_idx++].GetStringValue();
		int		bus_id			= _args[arg_idx++].GetIntValue();
		int		sim				= _args[arg_idx++].GetIntValue();
		ePrio	prio_type		= (ePrio)_args[arg_idx++].GetIntValue();
		int		prio			= _args[arg_idx++].GetIntValue();
		int		loop			= _args[arg_idx++].GetIntValue();
		float	volume			= _args[arg_idx++].GetFloatValue();
		float	pitch			= _args[arg_idx++].GetFloatValue();
		float	pan				= _args[arg_idx++].GetFloatValue();

		SoundConfig	_data	= (SoundConfig)_generic;
		SoundData	data	= new SoundData(	id, category, res_name,
												bus_id, sim, prio_type, prio,
												loop, volume, pitch, pan);

		// The post-increment places the first row in slot 0, the next in slot 1, and so on. Rows
		// beyond the count given in BNK_BGN are dropped by RegisterSoundData.
		_data.m_build_data.Bank.RegisterSoundData(data, _data.m_build_data.SoundIndex++);

		return true;
	}

	/// <summary>
	/// バンクデータ生成終了イベント
	/// </summary>
	/// <param name="_args">引数配列</param>
	/// <param name="_owner">出力結果格納先スクリプトインタープリタ</param>
	/// <param name="_generic">出力結果格納先オブジェクト</param>
	/// <returns>実行結果</returns>
	private static bool BNK_END(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		SoundConfig	data	= (SoundConfig)_generic;

		// This builds the reference list for the bank opened by the last BNK_BGN. It must run
		// after all of that bank's SND_DATA rows.
		data.m_build_data.Bank.FixData();

		return true;
	}

	/// <summary>
	/// 使用バス生成開始イベント
	/// </summary>
	/// <param name="_args">引数配列</param>
	/// <param name="_owner">出力結果格納先スクリプトインタープリタ</param>
	/// <param name="_generic">出力結果格納先オブジェクト</param>
	/// <returns>実行結果</returns>
	private static bool BUS_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 1)
		{
			return false;
		}

		int	arg_idx	= 0;

		int	num	= _args[arg_idx++].GetIntValue();

		SoundConfig	data	= (SoundConfig)_generic;

		// The array is sized from the count up front. Each BUS_DATA row then fills the next empty
		// slot.
		data.m_buses	= new Bus[num];

		return true;
	}

	/// <summary>
	/// 使用バス生成イベント
	/// </summary>
	/// <param name="_args">引数配列</param>
	/// <param name="_owner">出力結果格納先スクリプトインタープリタ</param>
	/// <param name="_generic">出力結果格納先オブジェクト</param>
	/// <returns>実行結果</returns>
	private static bool BUS_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 6)
		{
			return false;
		}

		int	arg_idx	= 0;

		int		id			= _args[arg_idx++].GetIntValue();
		eCategory	category	= (eCategory)_args[arg_idx++].GetIntValue();
		bool	is_static	= _args[arg_idx++].GetBoolValue();
		float	ducking_vol	= _args[arg_idx++].GetFloatValue();
		float	ducking_out	= _args[arg_idx++].GetFloatValue();
		float	ducking_in	= _args[arg_idx++].GetFloatValue();

		DuckingData	ducking	= new DuckingData(ducking_vol, ducking_out, ducking_in);
		Bus	bus	= new Bus(id, category, is_static, ducking);

		SoundConfig	data	= (SoundConfig)_generic;

		Bus[]	buses	= data.m_buses;
		int		num		= buses.Length;
		// A bus goes into the first null slot, so buses keep the order they appear in the file.
		for (int i = 0; i < num; i++)
		{
			if (buses[i] != null)
			{
				continue;
			}

			buses[i]	= bus;
			break;
		}

		return true;
	}


	/// <summary>
	/// パズル用BGMのサウンドID変換
	/// </summary>
	/// <param name="_bgm_id">パズルに登録されているBGMのID</param>
	/// <returns>サウンドデータベースのID</returns>
	public static int GetPuzzleBGMSoundID(int _bgm_id)
	{
		// Puzzle BGM IDs are offset by 4000 into the sound table, e.g. BGM 3 becomes sound ID
		// 4003.
		return (4000 + _bgm_id);
	}

	/// <summary>
	/// サウンドデータ
	/// </summary>
	[Serializable]
	public class SoundData
	{
		[UnityEngine.SerializeField]private int		m_id;					// サウンドデータ管理ID
		[UnityEngine.SerializeField]private eCategory	m_category;				// カテゴリ
		[UnityEngine.SerializeField]private string	m_res_name;				// リソース名
		[UnityEngine.SerializeField]private int		m_bus_id;				// バスID
		[UnityEngine.SerializeField]private int		m_simultaneous_streams;	// 制限数
		[UnityEngine.SerializeField]private ePrio		m_prio_type;			// 優先順序判断タイプ
		[UnityEngine.SerializeField]private int		m_prio;					// 優先順序
		[UnityEngine.SerializeField]private int		m_loop_num;				// ループ回数
		[UnityEngine.SerializeField]private float	m_volume;				// ボリューム
		[UnityEngine.SerializeField]private float	m_pitch;				// ピッチ
		[UnityEngine.SerializeField]private float	m_pan;					// パン

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_id">ID</param>
		/// <param name="_ctgr">音声の種類</param>
		/// <param name="_res_name">リソース名</param>
		/// <param name="_bus_id">バスID</param>
		/// <param name="_sml_num">同時発生数</param>
		/// <param name="_prio_type">優先順序判断タイプ</param>
		/// <param name="_prio">同タイプ内での優先順位</param>
		/// <param name="_loop_num">ループ回数</param>
		/// <param name="_volume">基準音量</param>
		/// <param name="_pitch">基準ピッチ</param>
		/// <param name="_pan">基準パン</param>
		public SoundData(int _id, eCategory _ctgr, string _res_name, int _bus_id,
						 int _sml_num, ePrio _prio_type, int _prio,
						 int _loop_num,
						 float _volume, float _pitch, float _pan)
		{
			m_id						= _id;
			m_category					= _ctgr;
			m_res_name					= _res_name;
			m_bus_id					= _bus_id;
			m_simultaneous_streams		= _sml_num;
			m_prio_type					= _prio_type;
			m_prio						= _prio;
			m_loop_num					= _loop_num;
			m_volume					= _volume;
			m_pitch						= _pitch;
			m_pan						= _pan;
		}

		/// <summary>
		/// ID
		/// </summary>
		public int	ID
		{
			get
			{
				return m_id;
			}
		}

		/// <summary>
		/// カテゴリ
		/// </summary>
		public eCategory	Category
		{
			get
			{
				return m_category;
			}
		}

		/// <summary>
		/// リソース名
		/// </summary>
		public string	ResouceName
		{
			get
			{
				return m_res_name;
			}
		}

		/// <summary>
		/// バスID
		/// </summary>
		public int BusID
		{
			get
			{
				return m_bus_id;
			}
		}

		/// <summary>
		/// 同時発生数
		/// </summary>
		public int SimultaneousStreams
		{
			get
			{
				return m_simultaneous_streams;
			}
		}

		/// <summary>
		/// 優先順序判断タイプ
		/// </summary>
		public ePrio	PritType
		{
			get
			{
				return m_prio_type;
			}
		}

		/// <summary>
		/// 同タイプ内での優先順位
		/// </summary>
		public int	Prio
		{
			get
			{
				return m_prio;
			}
		}

		/// <summary>
		/// ループ回数
		/// </summary>
		public int	LoopNum
		{
			get
			{
				return m_loop_num;
			}
		}

		/// <summary>
		/// ボリューム
		/// </summary>
		public float	Volume
		{
			get
			{
				return m_volume;
			}
		}

		/// <summary>
		/// ピッチ
		/// </summary>
		public float	Pitch
		{
			get
			{
				return m_pitch;
			}
		}

		/// <summary>
		/// パン
		/// </summary>
		public float	Pan
		{
			get
			{
				return m_pan;
			}
		}
	}

	/// <summary>
	/// バンク
	/// </summary>
	public class Bank
	{
		private int	m_id;
		private string	m_name;
		private SoundData[]	m_sounds;
		/// <summary>
		/// Null until FixData runs for this bank.
		/// </summary>
		private ReferenceInfo[]	m_ref_info;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_id">ID</param>
		/// <param name="_snd_num">サウンド数</param>
		public Bank(int _id, string _name, int _snd_num)
		{
			m_id		= _id;
			m_name		= _name;
			m_sounds	= new SoundData[_snd_num];
		}

		/// <summary>
		/// バンクデータID
		/// </summary>
		public int ID
		{
			get
			{
				return m_id;
			}
		}

		/// <summary>
		/// 名称
		/// </summary>
		public string Name
		{
			get
			{
				return m_name;
			}
		}

		/// <summary>
		/// サウンドデータ配列
		/// </summary>
		public SoundData[]	SoundDataArray
		{
			get
			{
				return m_sounds;
			}
		}

		/// <summary>
		/// リファレンス情報配列
		/// </summary>
		public ReferenceInfo[]	ReferenceInfoArray
		{
			get
			{
				return m_ref_info;
			}
		}

		/// <summary>
		/// サウンドデータ検索
		/// </summary>
		/// <param name="_id">検索ID</param>
		/// <returns>サウンドデータ</returns>
		public SoundData SearchSoundData(int _id)
		{
			if (m_sounds == null)
			{
				return null;
			}

			// The first match in slot order is returned, or null if no sound has the ID.
			return m_sounds.FirstOrDefault(x => x.ID == _id);
		}

		/// <summary>
		/// サウンドデータの登録
		/// </summary>
		/// <param name="_data">サウンドデータ</param>
		/// <param name="_idx">配列登録位置</param>
		public void RegisterSoundData(SoundData _data, int _idx)
		{
			// An index past the end is ignored without error, so surplus rows are lost.
			if (m_sounds == null || _idx >= m_sounds.Length)
			{
				return;
			}

			m_sounds[_idx]	= _data;
		}

		/// <summary>
		/// データ修正
		/// </summary>
		public void FixData()
		{
			// 複数のサウンドが同リソースを使うことがある
			// ロード単位をリソースにしたいのでレファレンスリストにはリファレンス毎に1要素作る
			string[]	ref_names	= m_sounds.Select(x => x.ResouceName)
												  .Distinct()
												  .ToArray();
			// Distinct keeps first-appearance order. For sounds A(res "x"), B(res "y"), C(res "x")
			// this gives two entries: "x" with IDs [A, C] and "y" with [B].
			int	num	= ref_names.Length;
			m_ref_info	= new ReferenceInfo[num];

			for (int i = 0; i < num; i++)
			{
				// このリソースを使っているサウンドのSoundID郡
				string	res_name	= ref_names[i];
				int[]	snd_id_ary	= m_sounds.Where(x => string.Equals(x.ResouceName, res_name))
											  .Select(x => x.ID)
											  .ToArray();
				// The category of the first sound using the resource picks the folder for every
				// sound sharing that resource.
				eCategory	ctgr	= SearchSoundData(snd_id_ary[0]).Category;
				// For example, category SE with resource "hit" gives the path "SE/hit".
				string	res_path	= GetPath(ctgr) + res_name;

				m_ref_info[i]	= new ReferenceInfo(res_path, snd_id_ary);
			}
		}

		/// <summary>
		/// カテゴリからパスを求める
		/// </summary>
		/// <param name="_ctgr">カテゴリ</param>
		/// <returns>パス</returns>
		private string GetPath(eCategory _ctgr)
		{
			// A category not listed below gives an empty prefix, so the path is the bare resource
			// name.
			string path	= string.Empty;
			switch(_ctgr)
			{
				case eCategory.BGM:
					path	= "BGM/";
					break;

				case eCategory.SE:
					path	= "SE/";
					break;

				case eCategory.VOICE:
					path	= "VOICE/";
					break;

				default:
					break;
			}

			return path;
		}

		/// <summary>
		/// リファレンス情報
		/// </summary>
		public struct ReferenceInfo
		{
			private string m_res_path;
			private int[] m_snd_id_ary;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="_res_path">リソースパス</param>
			/// <param name="_snd_id_ary">サウンドのID配列</param>
			public ReferenceInfo(string _res_path, int[] _snd_id_ary)
			{
				m_res_path	= _res_path;
				m_snd_id_ary	= _snd_id_ary;
			}

			/// <summary>
			/// リファレンスするリソースのパス
			/// </summary>
			public string	ResourcePath
			{
				get
				{
					return m_res_path;
				}
			}

			/// <summary>
			/// リファレンスするIDのアレイ
			/// </summary>
			public int[]	SoundIDArray
			{
				get
				{
					return m_snd_id_ary;
				}
			}
		}
	}

	/// <summary>
	/// ダッキングデータ
	/// </summary>
	public struct DuckingData
	{
		private float	m_volume_adjust;
		private float	m_fadeout_sec;
		private float	m_fadein_sec;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_vol_adj">ダッキング量</param>
		/// <param name="_fadeout">フェードアウト秒</param>
		/// <param name="_fadein">フェードイン秒</param>
		public DuckingData(float _vol_adj, float _fadeout, float _fadein)
		{
			m_volume_adjust	= _vol_adj;
			m_fadeout_sec	= _fadeout;
			m_fadein_sec	= _fadein;
		}

		/// <summary>
		/// ダッキング量
		/// </summary>
		public float	VolumeAdjust
		{
			get
			{
				return m_volume_adjust;
			}
		}

		/// <summary>
		/// フェードアウト秒
		/// </summary>
		public float	FadeOutSec
		{
			get
			{
				return m_fadeout_sec;
			}
		}

		/// <summary>
		/// フェードイン秒
		/// </summary>
		public float	FadeInSec
		{
			get
			{
				return m_fadein_sec;
			}
		}

		/// <summary>
		/// 有効かチェック
		/// </summary>
		public bool	IsEnable
		{
			get
			{
				// Ducking counts as enabled for any nonzero volume adjustment whatever the fade
				// times. Exactly 0 disables it.
				return	(m_volume_adjust != 0.0f);
			}
		}
	}

	/// <summary>
	/// 使用バスデータ
	/// </summary>
	public class Bus
	{
		private int	m_id;
		private eCategory	m_category;
		private bool	m_is_static;
		private DuckingData	m_ducking_data;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_id">ID</param>
		/// <param name="_is_static">静的FlaseならBankで注入</param>
		/// <param name="_ducking_data">ダッキングデータ</param>
		public Bus(int _id, eCategory _ctgr, bool _is_static, DuckingData _ducking_data)
		{
			m_id			= _id;
			m_category		= _ctgr;
			m_is_static		= _is_static;
			m_ducking_data	= _ducking_data;
		}

		/// <summary>
		/// ID
		/// </summary>
		public int ID
		{
			get
			{
				return m_id;
			}
		}

		/// <summary>
		/// カテゴリ
		/// </summary>
		public eCategory	Category
		{
			get
			{
				return m_category;
			}
		}

		/// <summary>
		/// 静的か
		/// </summary>
		public bool	IsStatic
		{
			get
			{
				return m_is_static;
			}
		}

		/// <summary>
		/// ダッキングデータ
		/// </summary>
		public DuckingData	DuckingData
		{
			get
			{
				return m_ducking_data;
			}
		}
	}

	/// <summary>
	/// データ構築用情報
	/// </summary>
	private struct BuildData
	{
		/// <summary>
		/// Holds the bank currently being filled and its next free slot. It is only used while tags
		/// are parsed.
		/// </summary>
		public Bank	Bank;
		public int	SoundIndex;
	}

	/// <summary>
	/// サウンドカテゴリー
	/// </summary>
	public enum eCategory
	{
		BGM = 0,	// BGM
		SE,			// SE
		VOICE,		// ボイス
	}

	/// <summary>
	/// 優先順序判断方式
	/// </summary>
	public enum ePrio
	{
		EARLY = 0,		// 生成時優先
		TARDY,			// 減衰優先
	}
}
