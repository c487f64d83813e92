using System.Collections;

/// <summary>
/// One row of the submission_item master, filled only by CovertToModel.
/// </summary>
public class SubmissionItemMasters : IIDHolder, IMaster<SubmissionItemMasters> {

	//	メンバ変数.
	private int m_id;								//	マスタID.
	private int m_submission_item_no;				//	提出項目番号.
	/// <summary>
	/// The mission type reuses PuzzleConfig.MissionType and is cast from an integer without a range
	/// check.
	/// </summary>
	private PuzzleConfig.MissionType m_type;		//	種類.
	private int m_value;							//	値.
	private int m_spend_coin_number;				//	消費コイン数.
	private string m_description;					//	説明.
	
	#region プロパティ.
	/// <summary>
	/// IDを取得.
	/// </summary>
	/// <returns>The identifier.</returns>
	public int Id{ get { return this.m_id; } }
	/// <summary>
	/// 提出項目番号を取得.
	/// </summary>
	/// <value>The submission item no.</value>
	public int SubmissionItemNo{ get { return this.m_submission_item_no; } }
	/// <summary>
	/// 種類を取得.
	/// </summary>
	/// <value>The type.</value>
	public PuzzleConfig.MissionType Type { get { return this.m_type; } }
	/// <summary>
	/// 値を取得.
	/// </summary>
	/// <value>The value.</value>
	public int Value { get { return this.m_value; } }
	/// <summary>
	/// 消費コイン数を取得.
	/// </summary>
	/// <value>The spend coin number.</value>
	public int SpendCoinNumber { get { return this.m_spend_coin_number; } }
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
		get{ return "submission_item"; }
	}

	/// <summary>
	/// マスタデータをBaseModelへ格納する.
	/// </summary>
	/// <returns>BaseModel.</returns>
	/// <param name="dict">Dict.</param>
	public static SubmissionItemMasters[] CovertToModel(IDictionary dict)
	{
		// The key "submission_item_masters" must match the received data. The result keeps the
		// list's order and length.
		IList listData = WWWReceivedBaseModel.GetList(dict, "submission_item_masters");
		int listCount = listData.Count; 
		SubmissionItemMasters[] ret = new SubmissionItemMasters[listCount];
		for(int i=0;i<listCount; i++)
		{
			// A row that is not an IDictionary becomes null through "as".
			IDictionary submissionItemMasters = listData[i] as IDictionary;
			SubmissionItemMasters subMissionItemData = new SubmissionItemMasters();
			subMissionItemData.m_id						    = WWWReceivedBaseModel.GetInteger(submissionItemMasters,"id");
			subMissionItemData.m_submission_item_no			= WWWReceivedBaseModel.GetInteger(submissionItemMasters,"submission_item_no");
			// An unknown type number is kept as a raw MissionType value rather than rejected.
			subMissionItemData.m_type						= (PuzzleConfig.MissionType)WWWReceivedBaseModel.GetInteger(submissionItemMasters,"type");
			subMissionItemData.m_value						= WWWReceivedBaseModel.GetInteger(submissionItemMasters,"value");
			subMissionItemData.m_spend_coin_number			= WWWReceivedBaseModel.GetInteger(submissionItemMasters,"spend_coin_number");
			subMissionItemData.m_description				= WWWReceivedBaseModel.GetString(submissionItemMasters,"description");
			ret[i] = subMissionItemData;
		}
		return ret;
	}
}
