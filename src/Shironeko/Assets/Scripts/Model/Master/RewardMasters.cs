using System.Collections;

/// <summary>
/// One row of the reward master. It holds a reward group number as well as its own type, item,
/// avatar and value fields.
/// </summary>
public class RewardMasters : IIDHolder, IMaster<RewardMasters> {

	//	メンバ変数.
	private int m_id;										//	マスタID.
	/// <summary>
	/// The reward type is an unchecked integer cast, so an unknown number stays as a raw
	/// eRewardType value.
	/// </summary>
	private eRewardType m_type;								//	報酬タイプ.
	private int m_reward_group_masters_group_id;			//	報酬グループマスタグループ番号.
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
	/// タイプを取得.
	/// </summary>
	/// <value>The type.</value>
	public eRewardType Type{ get { return this.m_type; } }
	/// <summary>
	/// 報酬グループマスタグループ番号を取得.
	/// </summary>
	/// <value>The reward group masters group identifier.</value>
	public int RewardGroupMastersGroupId { get { return this.m_reward_group_masters_group_id; } }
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
		get{ return "reward"; }
	}

	/// <summary>
	/// マスタデータをBaseModelへ格納する.
	/// </summary>
	/// <returns>BaseModel.</returns>
	/// <param name="dict">Dict.</param>
	public static RewardMasters[] CovertToModel(IDictionary dict)
	{
		// The key "reward_masters" must match the received data. The result keeps the list's order
		// and length.
		IList listData = WWWReceivedBaseModel.GetList(dict, "reward_masters");
		int listCount = listData.Count; 
		RewardMasters[] ret = new RewardMasters[listCount];
		for(int i=0;i<listCount; i++)
		{
			// A row that is not an IDictionary becomes null through "as".
			IDictionary rewardMasters = listData[i] as IDictionary;
			RewardMasters rewardData = new RewardMasters();
			rewardData.m_id									= WWWReceivedBaseModel.GetInteger(rewardMasters,"id");
			rewardData.m_type								= (eRewardType)WWWReceivedBaseModel.GetInteger(rewardMasters,"type");
			rewardData.m_reward_group_masters_group_id		= WWWReceivedBaseModel.GetInteger(rewardMasters,"reward_group_masters_group_id");
			rewardData.m_puzzle_item_masters_id				= WWWReceivedBaseModel.GetInteger(rewardMasters,"puzzle_item_masters_id");
			rewardData.m_avatar_no							= WWWReceivedBaseModel.GetInteger(rewardMasters,"avatar_no");
			rewardData.m_value								= WWWReceivedBaseModel.GetInteger(rewardMasters,"value");
			rewardData.m_description						= WWWReceivedBaseModel.GetString(rewardMasters,"description");
			ret[i] = rewardData;
		}
		return ret;
	}
}
