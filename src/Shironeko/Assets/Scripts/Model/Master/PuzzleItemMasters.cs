using System.Collections;

/// <summary>
/// One row of the puzzle_item master, filled only by CovertToModel.
/// </summary>
public class PuzzleItemMasters : IIDHolder, IMaster<PuzzleItemMasters> {

	//	メンバ変数.
	private int m_id;							//	マスタID.
	private PuzzleItemConfig.eItemType m_type;	//	種類.
	private int m_appearance_condition_progress;//	出現条件（進捗）.
	private int m_appearance_condition_gimmick;	//	出現条件（ギミックキー）.
	private int m_spend_stone_number;			//	消費石数.
	private int m_units_purchased;				//	購入時単位.
	private string m_description;				//	説明.
	
	#region プロパティ.
	/// <summary>
	/// IDを取得.
	/// </summary>
	/// <returns>The identifier.</returns>
	public int Id{ get { return this.m_id; } }
	/// <summary>
	/// 種類を取得.
	/// </summary>
	/// <value>The type.</value>
	public PuzzleItemConfig.eItemType Type{ get { return this.m_type; } }
	/// <summary>
	/// 出現条件（進捗）を取得.
	/// </summary>
	/// <value>The appearance condition progress.</value>
	public int AppearanceConditionProgress{ get { return this.m_appearance_condition_progress; } }
	/// <summary>
	/// 出現条件（ギミックキー）を取得.
	/// </summary>
	/// <value>The appearance condition gimmick.</value>
	public int AppearanceConditionGimmick { get { return this.m_appearance_condition_gimmick; } }
	/// <summary>
	/// 消費石数を取得.
	/// </summary>
	/// <value>The spend stone number.</value>
	public int SpendStoneNumber { get { return this.m_spend_stone_number; } }
	/// <summary>
	/// 購入時単位を取得.
	/// </summary>
	/// <value>The units purchased.</value>
	public int UnitsPurchased { get { return this.m_units_purchased; } }
	/// <summary>
	/// 説明を取得.
	/// </summary>
	/// <value>The description.</value>
	public string Description { get { return this.m_description; } }
	#endregion

	/// <summary>
	/// マスタファイルパスを取得.
	/// </summary>
	/// <value>The file path.</value>
	public static string FilePath
	{
		get{ return "puzzle_item"; }
	}

	/// <summary>
	/// マスタデータをBaseModelへ格納する.
	/// </summary>
	/// <returns>BaseModel.</returns>
	/// <param name="dict">Dict.</param>
	public static PuzzleItemMasters[] CovertToModel(IDictionary dict)
	{
		// The key "puzzle_item_masters" must match the received data. The result keeps the list's
		// order and length.
		IList listData = WWWReceivedBaseModel.GetList(dict, "puzzle_item_masters");
		int listCount = listData.Count; 
		PuzzleItemMasters[] ret = new PuzzleItemMasters[listCount];
		for(int i=0;i<listCount; i++)
		{
			// A row that is not an IDictionary becomes null through "as".
			IDictionary puzzleItemMasters = listData[i] as IDictionary;
			PuzzleItemMasters puzzleItemData = new PuzzleItemMasters();
			puzzleItemData.m_id									= WWWReceivedBaseModel.GetInteger(puzzleItemMasters,"id");
			// The integer is cast without a range check, so an unknown type number stays in m_type
			// as a raw value.
			puzzleItemData.m_type								= (PuzzleItemConfig.eItemType)WWWReceivedBaseModel.GetInteger(puzzleItemMasters,"type");
			puzzleItemData.m_appearance_condition_progress		= WWWReceivedBaseModel.GetInteger(puzzleItemMasters,"appearance_condition_progress");
			puzzleItemData.m_appearance_condition_gimmick		= WWWReceivedBaseModel.GetInteger(puzzleItemMasters,"appearance_condition_gimmick");
			puzzleItemData.m_spend_stone_number					= WWWReceivedBaseModel.GetInteger(puzzleItemMasters,"spend_stone_number");
			puzzleItemData.m_units_purchased					= WWWReceivedBaseModel.GetInteger(puzzleItemMasters,"units_purchased");
			puzzleItemData.m_description						= WWWReceivedBaseModel.GetString(puzzleItemMasters,"description");
			ret[i] = puzzleItemData;
		}
		return ret;
	}

	/// <summary>
	/// 使用の可否を調べる.
	/// </summary>
	/// <returns><c>true</c>, if usable, <c>false</c> otherwise.</returns>
	/// <param name="_stage_id">ステージID.</param>
	/// <param name="_ctgr">カテゴリ.</param>
	/// <param name="_gmk_id_ary">ギミックIDリスト.</param>
	public bool IsUsable(int _stage_id, StageConfig.eCategory _ctgr, int[] _gmk_id_ary)
	{
		// デイリーは１つめのもののみ使用可.
		if(_ctgr == StageConfig.eCategory.DAILY
			&& this.m_type != PuzzleItemConfig.eItemType.Undo){
			// On daily stages only Undo is allowed, and this is checked before every other rule.
			return false;
		}

		// ワープはシャドー不可.
		if (this.m_type == PuzzleItemConfig.eItemType.WarpHole)
		{
			int gimmick_id_len = Utility.GetArrayLength(_gmk_id_ary);
			for (int i = 0; i < gimmick_id_len; i++)
			{
				var gimmick_info = GameDataManager.PuzzleConfig.SearchPuzzleObjectInfo(_gmk_id_ary[i]);
				// Gimmick IDs with no object info are skipped. One PlayerShadow gimmick is enough
				// to block WarpHole.
				if (gimmick_info != null && gimmick_info.pzl_obj_type == PuzzleConfig.PuzzleObjectType.PlayerShadow)
				{
					return false;
				}
			}
		}

		//存在するかの前提を作る
		bool _base_is_usable;

		// デイリーは開放条件なし.
		// 現在ステージが施錠条件ステージと比較する.
		_base_is_usable = (_ctgr == StageConfig.eCategory.DAILY) || (_stage_id >= this.AppearanceConditionProgress);
		// Daily stages skip the progress check. Elsewhere the stage ID must be at least the
		// progress value, e.g. progress 30 rejects stage 29 and allows stage 30. A gimmick key of
		// 0 needs no gimmick. Because of short-circuiting, Enumerable.Any, which throws on a null
		// array, only runs when the key is nonzero.
		int _gimmick_id = AppearanceConditionGimmick;

		// ギミックキーID
		bool _is_usable_gimmick = AppearanceConditionGimmick == 0 
			|| System.Linq.Enumerable.Any(_gmk_id_ary, x => x == _gimmick_id);

		//ギミックと施錠条件を合わせてレス
		return _base_is_usable && _is_usable_gimmick;
	}
}
