using System.Collections;

/// <summary>
/// One row of the reward_group master. The group number is a separate field from the row ID, so
/// rows are grouped by m_group_id, not by Id.
/// </summary>
public class RewardGroupMasters : IIDHolder, IMaster<RewardGroupMasters> {

	//	メンバ変数.
	private int m_id;										//	マスタID.
	private int m_group_id;									//	グループ番号.
	/// <summary>
	/// The reward type is an unchecked integer cast, so an unknown number stays as a raw
	/// eRewardType value.
	/// </summary>
	private eRewardType m_type;								//	報酬タイプ.
	private int m_puzzle_item_masters_id;					//	パズルアイテムマスタID.
	private int m_avatar_no;								//	アバター番号.
	private int m_value;									//	値.
	private string m_description;							//	説明.
	
	#region プロパティ.
	/// <summary>
	/// IDを取得.
	/// </summary>
	/// <returns>The identifier.</returns>
	public int Id{ get { return this.m_id; } }
	/// <summary>
	/// グループ番号を取得.
	/// </summary>
	/// <value>The group identifier.</value>
	public int GroupId{ get { return this.m_group_id; } }
	/// <summary>
	/// 報酬タイプを取得.
	/// </summary>
	/// <value>The type.</value>
	public eRewardType Type{ get { return this.m_type; } }
	/// <summary>
	/// パズルアイテムマスタIDを取得.
	/// </summary>
	/// <value>The puzzle item masters identifier.</value>
	public int PuzzleItemMastersId { get { return this.m_puzzle_item_masters_id; } }
	/// <summary>
	/// アバター番号を取得.
	/// </summary>
	/// <value>The avatar no.</value>
	public int AvatarNo { get { return this.m_avatar_no; } }
	/// <summary>
	/// 値を取得.
	/// </summary>
	/// <value>The value.</value>
	public int Value { get { return this.m_value; } }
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
		get{ return "reward_group"; }
	}

	/// <summary>
	/// マスタデータをBaseModelへ格納する.
	/// </summary>
	/// <returns>BaseModel.</returns>
	/// <param name="dict">Dict.</param>
	public static RewardGroupMasters[] CovertToModel(IDictionary dict)
	{
		// The key "reward_group_masters" must match the received data. The result keeps the list's
		// order and length.
		IList listData = WWWReceivedBaseModel.GetList(dict, "reward_group_masters");
		int listCount = listData.Count; 
		RewardGroupMasters[] ret = new RewardGroupMasters[listCount];
		for(int i=0;i<listCount; i++)
		{
			// A row that is not an IDictionary becomes null through "as".
			IDictionary rewardGroupMasters = listData[i] as IDictionary;
			RewardGroupMasters rewardGroupData = new RewardGroupMasters();
			rewardGroupData.m_id									= WWWReceivedBaseModel.GetInteger(rewardGroupMasters,"id");
			rewardGroupData.m_group_id								= WWWReceivedBaseModel.GetInteger(rewardGroupMasters,"group_id");
			rewardGroupData.m_type									= (eRewardType)WWWReceivedBaseModel.GetInteger(rewardGroupMasters,"type");
			rewardGroupData.m_puzzle_item_masters_id				= WWWReceivedBaseModel.GetInteger(rewardGroupMasters,"puzzle_item_masters_id");
			rewardGroupData.m_avatar_no								= WWWReceivedBaseModel.GetInteger(rewardGroupMasters,"avatar_no");
			rewardGroupData.m_value									= WWWReceivedBaseModel.GetInteger(rewardGroupMasters,"value");
			rewardGroupData.m_description							= WWWReceivedBaseModel.GetString(rewardGroupMasters,"description");
			ret[i] = rewardGroupData;
		}
		return ret;
	}
}
