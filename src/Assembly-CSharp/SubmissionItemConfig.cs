/*
 * Holds the submission item master table and answers lookups either by master ID or by
 * SubmissionItemNo. ConvertNoToID uses the number lookup to turn a number into an ID.
 * SetSubmissionMasters must supply the table before any search or conversion runs. The static
 * CreateSubmissionItemNo derives the number for a puzzle mission, which can then be matched
 * against this table through ConvertNoToID.
 */
using System.Linq;

//================================================================================
// 提出アイテム　マスタコンフィグ
//================================================================================
public class SubmissionItemConfig : IConfig
{
	//============================================================
	// メンバー変数宣言
	//============================================================
    private SimpleMasterData<SubmissionItemMasters> m_submission_item_masters;

	//============================================================
	// 初期化処理
	//============================================================
    public SubmissionItemConfig() : base()
	{
        m_submission_item_masters = new SimpleMasterData<SubmissionItemMasters>();
	}
	
	//============================================================
	// セッター
	//============================================================
	public void SetSubmissionMasters(SubmissionItemMasters[] _submission_masters)
	{
		m_submission_item_masters.Table = _submission_masters;
	}
	
	//============================================================
	// ゲッター
	//============================================================
	// 提出アイテム検索ID
	public SubmissionItemMasters SearchItemID(int _id)
	{
        return m_submission_item_masters.SearchData(_id);
	}

	// 提出アイテム検索No
    public SubmissionItemMasters SearchItemNo(int _no)
    {
        // Scans the table in row order, so the first row with a matching number wins; null comes
        // back when no row matches.
        return m_submission_item_masters.Table.FirstOrDefault(x => x.SubmissionItemNo == _no);
    }

    // Noを与えてIDへ変換
    public int ConvertNoToID(int _no)
    {
        SubmissionItemMasters data = SearchItemNo(_no);
        // A number with no row gives 0 here, so callers get 0 rather than null.
        return (data != null) ? data.Id : 0;
    }

    // アンロード
    public void Unload()
    {
        m_submission_item_masters.Unload();
    }

    //============================================================
    // 静的関数
    //============================================================
    // 提出アイテムナンバー作成
    public static int CreateSubmissionItemNo(PuzzleConfig.Mission _mission)
    {
        if (_mission == null) { return 0; }

        int no = 0;
        PuzzleConfig.MissionType type = _mission.type;

        // UseGimmickLimit is checked first, so it always takes the offset branch even if its enum
        // value is 4 or less. Example: object_type 7 gives 10007.
        if (type == PuzzleConfig.MissionType.UseGimmickLimit)
        {
            no = (int)_mission.object_type + 10000;
        }
        else if ((int)type <= 4)
        {
            // Types up to 4 keep their value and higher types drop by 2, so type 3 gives 3 and
            // type 8 gives 6.
            no = (int)type;
        }
        else
        {
            no = (int)type - 2;
        }

        return no;
    }
//------------------------------------------------------------
}
