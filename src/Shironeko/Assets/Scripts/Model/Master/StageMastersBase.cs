/// <summary>
/// Shared stage fields. There is no loader here; the fields are protected so derived classes fill
/// them.
/// </summary>
public class StageMastersBase {

    //	メンバ変数.
    protected int m_id;							//	マスタID.
    protected int m_map_id;						//  マップID.
    protected int m_bgm_asset_id;				//	BGMアセットID.
    /// <summary>
    /// The layout number packs world and stage: World is layout/10000 and Stage is layout%10000,
    /// e.g. 30012 gives world 3, stage 12. Stage numbers of 10000 or more spill into World. C#
    /// truncates toward zero, so -10005 gives world -1, stage -5.
    /// </summary>
    protected int m_layout_no;					//	レイアウト番号.
    protected int m_reward_masters_id;			//	報酬マスタID.
    protected int m_spend_heart;				//	消費ハート数.
    protected int m_version;					//	管理バージョン.
    protected string m_file_name;				//	パズルファイル名.
													
    #region プロパティ.
    /// <summary>
    /// IDを取得.
    /// </summary>
    /// <returns>The identifier.</returns>
    public int Id { get { return this.m_id; } }
    /// <summary>
    /// マップIDを取得.
    /// </summary>
    /// <value>The map identifier.</value>
    public int MapId { get { return this.m_map_id; } }
    /// <summary>
    /// BGMアセットIDを取得.
    /// </summary>
    /// <value>The bgm asset identifier.</value>
    public int BGMAssetId { get { return this.m_bgm_asset_id; } }
    /// <summary>
    /// レイアウト番号を取得.
    /// </summary>
    /// <value>The layout no.</value>
    public int LayoutNo { get { return this.m_layout_no; } }
    /// <summary>
    /// 報酬マスタIDを取得.
    /// </summary>
    /// <value>The reward masters identifier.</value>
    public int RewardMastersId { get { return this.m_reward_masters_id; } }
    /// <summary>
    /// 消費ハート数を取得.
    /// </summary>
    /// <value>The spend heart.</value>
    public int SpendHeart { get { return this.m_spend_heart; } }
    /// <summary>
    /// 管理バージョンを取得.
    /// </summary>
    /// <value>The management version.</value>
    public int Version { get { return this.m_version; } }
    /// <summary>
    /// パズルファイル名を取得.
    /// </summary>
    /// <value>The name of the file.</value>
    public string FileName { get { return this.m_file_name; } }
    /// <summary>
    /// ワールド値を取得.
    /// </summary>
    public int World {get {return this.m_layout_no/10000;}}
    /// <summary>
    /// ステージ値を取得.
    /// </summary>
    public int Stage {get {return this.m_layout_no%10000;}}
    #endregion
}
