/*
 * Resolves a reward master ID into the list of rewards it grants, using two master tables that
 * must both be set before searching. A plain reward becomes a one-element array built from its own
 * row. A reward of type SET is expanded into every reward group row that shares its group ID.
 * Reward pairs an ID with a RewardData, and CreateRewardSpriteName builds the sprite name for a
 * reward type.
 */
using System.Linq;

//================================================================================
// ステージ報酬コンフィグ
//================================================================================
public class StageRewardConfig : IConfig
{
    /// <summary>
    /// Pairs an ID with a RewardData and exposes the data's fields through read-only properties.
    /// </summary>
    public struct Reward
    {
		private int   m_id;
        private RewardData m_reward;

        // 初期化処理
        public Reward(int _id, eRewardType _type, int _puzzle_item_masters_id, int _val, int _avatar_no)
        {
            m_id = _id;
            // The reward fields are held in one RewardData, which Data returns whole and the other
            // properties read from.
            m_reward = new RewardData(_type, _puzzle_item_masters_id, _val, _avatar_no);
        }

        // プロパティゲッター
		public int         ID                   { get { return m_id; } }
        public eRewardType RewardType           { get { return m_reward.RewardType; } }
		public int         PuzzleItemMastersID  { get { return m_reward.PuzzleItemMastersID; } }
        public int         Value                { get { return m_reward.Value; } }
        public int         AvatarNo             { get { return m_reward.AvatarNo; } }
        public RewardData  Data                 { get { return m_reward; } }
    }

	//============================================================
	// メンバー変数宣言
	//============================================================
    private SimpleMasterData<RewardMasters>      m_reward_masters;
    private SimpleMasterData<RewardGroupMasters> m_reward_group_masters;

	//============================================================
	// 初期化処理
	//============================================================
    public StageRewardConfig() : base()
	{
        m_reward_masters  = new SimpleMasterData<RewardMasters>();
        m_reward_group_masters = new SimpleMasterData<RewardGroupMasters>();
	}
	
	//============================================================
	// セッター
	//============================================================
    public void SetRewardMasters(RewardMasters[] _reward_masters)
    {
        m_reward_masters.Table = _reward_masters;
    }

    public void SetRewardGroupMasters(RewardGroupMasters[] _reward_group_masters)
    {
        m_reward_group_masters.Table = _reward_group_masters;
    }

    //============================================================
    // ゲッター
    //============================================================
    // 報酬検索
    public RewardData[] SearchReward(int _reward_masters_id)
    {
        // An unknown ID returns null before any array is built.
        RewardMasters rm_data = m_reward_masters.SearchData(_reward_masters_id);
        if (rm_data == null) { return null; }
        RewardData[] res_data = null;

        // A SET row grants nothing itself; its RewardGroupMastersGroupId names the group whose
        // rows are the actual contents.
        if (rm_data.Type == eRewardType.SET)
        {
            // セット報酬指定なら内容物リストを検索
            res_data = SearchRewardSet(rm_data.RewardGroupMastersGroupId);
        }
        else
        {
            res_data = new RewardData[] { new RewardData(rm_data) };
        }

        return res_data;
    }

    // 報酬セット検索
    private RewardData[] SearchRewardSet(int _reward_group_masters_group_id)
    {
        // 同じグループIDのデータを取得
        RewardGroupMasters[] rgm_array = m_reward_group_masters.Table.
                                            Where(x => x.GroupId == _reward_group_masters_group_id).
                                            ToArray();

        int length = Utility.GetArrayLength(rgm_array);
        // A group with no rows gives null rather than an empty array, so SearchReward also returns
        // null for a SET whose group is empty.
        if (length <= 0) { return null; }

        RewardData[] reward_set = new RewardData[length];

        for (int i = 0; i < length; ++i)
        {
        	RewardGroupMasters data = rgm_array[i];
            // Contents keep table order, with one RewardData per group row.
            reward_set[i] = new RewardData(data);
        }

        return reward_set;
    }

    //============================================================
    // その他関数
    //============================================================
    // 報酬画像名を作る
    public static string CreateRewardSpriteName(eRewardType _type)
    {
        // The numeric enum value is padded to at least two digits: type 3 gives "reward_03" and
        // type 12 gives "reward_12".
        return "reward_" + ((int)_type).ToString("D2");
    }

    // アンロード
    public void Unload()
    {
        m_reward_masters.Unload();
        m_reward_group_masters.Unload();
    }
//------------------------------------------------------------
}
