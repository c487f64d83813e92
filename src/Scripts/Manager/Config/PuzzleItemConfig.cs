using System.Collections.Generic;
using System.Linq;

/// <summary>
/// アイテムデータ.CSV格納Configクラス
/// </summary>
public class PuzzleItemConfig : IConfig
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public PuzzleItemConfig()
	{
		m_item_list = new List<ItemData>();
	}


	/// <summary>アイテムリスト</summary>
	private List<ItemData> m_item_list;

	/// <summary>
	/// テーブル出力用タグ関数配列
	/// </summary>
	public static TagFunc[] TAG_FUNC	= new TagFunc[]
	{
		new TagFunc("ITM_DATA_BGN",	ITM_DATA_BGN),
		new TagFunc("ITM_DATA",		ITM_DATA),
	};


	/// <summary>
	/// Itemデータ配列の取得
	/// </summary>
	/// <returns>Itemデータ配列</returns>
	public ItemData[] GetItemDataArray()
	{
		// Returns a copy, so changes to the array do not affect the stored list.
		return m_item_list.ToArray();
	}

	/// <summary>
	/// Itemデータの指定
	/// </summary>
	/// <param name="_id">指定ID</param>
	/// <returns>Itemデータ</returns>
	public ItemData SearchItem(int _id)
	{
		// object.Equals compares the boxed int values. The first matching item is returned, or
		// null if none matches.
		return m_item_list.Find(x => object.Equals(_id, x.ID));
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Unload()
	{
		m_item_list.Clear();
	}

	/// <summary>
	/// アイテムデータ生成開始イベント
	/// </summary>
	/// <param name="_args">引数配列</param>
	/// <param name="_owner">出力結果格納先スクリプトインタープリタ</param>
	/// <param name="_generic">出力結果格納先オブジェクト</param>
	/// <returns>実行結果</returns>
	private static bool ITM_DATA_BGN(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		if (_args == null || _args.Length < 1)
		{
			return false;
		}

		int	arg_idx	= 0;

		int	num	= _args[arg_idx++].GetIntValue();

		PuzzleItemConfig	data	= (PuzzleItemConfig)_generic;

		// Replaces the list with a new one whose capacity is num, discarding any items added
		// before this tag.
		data.m_item_list	= new List<ItemData>(num);

		return true;
	}

	/// <summary>
	/// アイテムデータ生成イベント
	/// </summary>
	/// <param name="_args">引数配列</param>
	/// <param name="_owner">出力結果格納先スクリプトインタープリタ</param>
	/// <param name="_generic">出力結果格納先オブジェクト</param>
	/// <returns>実行結果</returns>
	private static bool ITM_DATA(CValue[] _args, ScriptInterpreter _owner, object _generic)
	{
		// The six arguments are, in order: id, item type, unlock stage, required gimmick, price
		// and unit.
		if (_args == null || _args.Length < 6)
		{
			return false;
		}

		int	arg_idx	= 0;

		int		id		= _args[arg_idx++].GetIntValue();
		eItemType	type	= (eItemType)_args[arg_idx++].GetIntValue();
		int		stage	= _args[arg_idx++].GetIntValue();
		int		gmk_id	= _args[arg_idx++].GetIntValue();
		int		plice	= _args[arg_idx++].GetIntValue();
		int		unit	= _args[arg_idx++].GetIntValue();

		// The display name is looked up under "item_name" by item ID, so system text must be
		// loaded before this table is parsed.
		string	name	= GameDataManager.SystemText.SearchTextString("item_name", id);

		UseCond	use_cond	= new UseCond(stage, gmk_id);

		ItemData	data	= new ItemData(id, type, use_cond, plice, unit, name);

		PuzzleItemConfig	it_data	= (PuzzleItemConfig)_generic;
		it_data.m_item_list.Add(data);

		return true;
	}

	/// <summary>
	/// アイテム名生成
	/// </summary>
	/// <param name="_item_id">アイテムID</param>
	/// <returns>アイテム名</returns>
	public static string CreateSpriteName(int _item_id)
	{
		// For example, ID 7 gives "Item007". IDs of 1000 or more print all their digits.
		return string.Format("Item{0:D3}", _item_id);
	}

	/// <summary>
	/// アイテムID→アイテム情報に変換
	/// </summary>
	/// <param name="_item_id">アイテムID</param>
	/// <returns>アイテム情報</returns>
	public static eItemType ConvertItemIDToItemType(int _item_id)
	{
		// Item IDs equal the enum values, e.g. 1 is Undo.
		return (eItemType)_item_id;
	}

	/// <summary>
	/// アイテム情報→アイテムIDに変換
	/// </summary>
	/// <param name="_type">アイテム情報</param>
	/// <returns>アイテムID</returns>
	public static int ConvertItemTypeToItemID(eItemType _type)
	{
		return (int)_type;
	}

	/// <summary>
	/// 使用条件構造体
	/// </summary>
	public struct UseCond
	{
		private int	m_stage;
		private int	m_gimmick_id;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_stage">開放ステージ</param>
		/// <param name="_gmk_id">使用にギミックID</param>
		public UseCond(int _stage, int _gmk_id)
		{
			m_stage			= _stage;
			m_gimmick_id	= _gmk_id;
		}

		/// <summary>
		/// 使用可能ステージ数
		/// </summary>
		public int	StageID
		{
			get
			{
				return m_stage;
			}
		}

		/// <summary>
		/// 使用に必要なギミックのID
		/// </summary>
		public int	GimmickID
		{
			get
			{
				return m_gimmick_id;
			}
		}
	}

	/// <summary>
	/// アイテム情報
	/// </summary>
	public class ItemData
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_id">ID</param>
		/// <param name="_type">アイテム種類</param>
		/// <param name="_use_cond">使用条件</param>
		/// <param name="_plice">アイテム単価</param>
		/// <param name="_unit">購入/報酬数量</param>
		/// <param name="_name">アイテム名称</param>
		public ItemData(int _id, eItemType _type, UseCond _use_cond, int _plice, int _unit, string _name)
		{
			m_id		= _id;
			m_type		= _type;
			m_use_cond	= _use_cond;
			m_plice		= _plice;
			m_unit		= _unit;
			m_name		= _name;
		}

		private int	m_id;
		private eItemType m_type;
		private UseCond	m_use_cond;
		private int	m_plice;
		private int	m_unit;
		private	string	m_name;

		/// <summary>
		/// アイテムID
		/// </summary>
		public int	ID
		{
			get
			{
				return m_id;
			}
		}

		/// <summary>
		/// アイテム種類
		/// </summary>
		public eItemType ItemType
		{
			get
			{
				return m_type;
			}
		}

		/// <summary>
		/// 使用条件
		/// </summary>
		public UseCond UseCondition
		{
			get
			{
				return m_use_cond;
			}
		}

		/// <summary>
		/// アイテム単価
		/// </summary>
		public int	Plice
		{
			get
			{
				return m_plice;
			}
		}

		/// <summary>
		/// 購入単位
		/// </summary>
		public int	Unit
		{
			get
			{
				return m_unit;
			}
		}

		/// <summary>
		/// アイテム名称
		/// </summary>
		public string	Name
		{
			get
			{
				return m_name;
			}
		}

		/// <summary>
		/// このステージでアイテムが使用できるかチェック
		/// </summary>
		/// <param name="_stage_id">プレイ中ステージID番号</param>
		/// <param name="_gmk_id_ary">このステージに配置されているギミックIDリスト</param>
		/// <returns>true → 使用可</returns>
		public bool IsUsable(int _stage_id, StageConfig.eCategory _ctgr, int[] _gmk_id_ary)
		{
			// デイリーステージはundoのみ使用可
			if (_ctgr == StageConfig.eCategory.DAILY	&&
				m_type != eItemType.Undo)
			{
				return false;
			}

			// 開放済か
			bool	unlocked	= (_ctgr == StageConfig.eCategory.DAILY	||
								!(_stage_id < m_use_cond.StageID));

			// ギミック使用中？
			int	gimmick_id	= m_use_cond.GimmickID;
			// Gimmick 0 means no gimmick is needed, and the stage's gimmick list is then not read.
			// Any other value must appear in the list.
			bool	includeGmk	= (m_use_cond.GimmickID == 0	||
								  _gmk_id_ary.Any(x => x == gimmick_id));

			return	unlocked	&& includeGmk;
		}
	}

	/// <summary>
	/// アイテム種類
	/// </summary>
	public enum eItemType
	{
		/// <summary>
		/// Values double as item IDs, so the order must match the data.
		/// </summary>
		None = 0,
		Undo,			// 戻る
		CreateBlock,	// ブロック配置
		WarpHole,		// ワープホール配置
		SpareKey,		// スペアキー
		Blossom,		// ブロッサム開花
		GetApple,		// りんご配置
		GetNumber,		// 取得数変更
		BlockChange,	// ブロック配色変更
	}
}
