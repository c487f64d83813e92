using System.Collections;

/// <summary>
/// One rank range of a ranking event, tied to a reward master ID.
/// </summary>
public class RankingEventRewardMasters : IIDHolder, IMaster<RankingEventRewardMasters> {

	//	メンバ変数.
	private int m_id;							//	マスタID.
	/// <summary>
	/// Both limits are stored as received; nothing here checks that the lower limit is not above
	/// the upper one.
	/// </summary>
	private int m_order_number_lower_limit;		//	対象順位下限.
	private int m_order_number_upper_limit;		//	対象順位上限.
	private int m_reward_masters_id;			//	報酬マスタID.
	
	#region プロパティ.
	/// <summary>
	/// IDを取得.
	/// </summary>
	/// <returns>The identifier.</returns>
	public int Id{ get { return this.m_id; } }
	/// <summary>
	/// 対象順位下限を取得.
	/// </summary>
	/// <value>The order number lower limit.</value>
	public int OrderNumberLowerLimit{ get { return this.m_order_number_lower_limit; } }
	/// <summary>
	/// 対象順位上限を取得.
	/// </summary>
	/// <value>The order number upper limit.</value>
	public int OrderNumberUpperLimit{ get { return this.m_order_number_upper_limit; } }
	/// <summary>
	/// 報酬マスタIDを取得.
	/// </summary>
	/// <value>The reward masters identifier.</value>
	public int RewardMastersId{ get { return this.m_reward_masters_id; } }
	#endregion

	/// <summary>
	/// マスタファイルパスを取得.
	/// </summary>
	/// <value>The file path.</value>
	public static string FilePath
	{
		get{ return "ranking_event_reward"; }
	}

	/// <summary>
	/// マスタデータをBaseModelへ格納する.
	/// </summary>
	/// <returns>BaseModel.</returns>
	/// <param name="dict">Dict.</param>
	public static RankingEventRewardMasters[] CovertToModel(IDictionary dict)
	{
		// The key "ranking_event_reward_masters" must match the received data. The result keeps
		// the list's order and length.
		IList listData = WWWReceivedBaseModel.GetList(dict, "ranking_event_reward_masters");
		int listCount = listData.Count; 
		RankingEventRewardMasters[] ret = new RankingEventRewardMasters[listCount];
		for(int i=0;i<listCount; i++)
		{
			// A row that is not an IDictionary becomes null through "as".
			IDictionary rankingEventRewardMasters = listData[i] as IDictionary;
			RankingEventRewardMasters rankingEventRewardData = new RankingEventRewardMasters();
			rankingEventRewardData.m_id									= WWWReceivedBaseModel.GetInteger(rankingEventRewardMasters,"id");
			rankingEventRewardData.m_order_number_lower_limit			= WWWReceivedBaseModel.GetInteger(rankingEventRewardMasters,"order_number_lower_limit");
			rankingEventRewardData.m_order_number_upper_limit			= WWWReceivedBaseModel.GetInteger(rankingEventRewardMasters,"order_number_upper_limit");
			rankingEventRewardData.m_reward_masters_id					= WWWReceivedBaseModel.GetInteger(rankingEventRewardMasters,"reward_masters_id");
			ret[i] = rankingEventRewardData;
		}
		return ret;
	}
}
