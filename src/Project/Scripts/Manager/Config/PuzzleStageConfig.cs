/*
 * Keeps two stage master tables, one for normal stages and one for event or daily stages, and
 * answers lookups on them. Callers fill each table through its setter, then search by id and
 * category or ask which event stage is open at a given time. SearchPuzzleStageData sends the
 * category to the matching table. The opening-event search scans the event table for an entry
 * whose open and close times enclose the time. Unload releases both tables.
 */
using System;

public class PuzzleStageConfig : IConfig
{
	private SimpleMasterData<NormalStageMasters> m_normal_stage_masters;			// [master]ノーマルパズルステージデータ
	private SimpleMasterData<EventStageMasters> m_event_stage_masters;				// [master]イベントパズルステージデータ
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public PuzzleStageConfig()
	{
		m_normal_stage_masters = new SimpleMasterData<NormalStageMasters>();
		m_event_stage_masters = new SimpleMasterData<EventStageMasters>();
	}

	/// <summary>
	/// パズルステージリストの設定
	/// </summary>
	/// <param name="_normal_stage_masters">ノーマルパズルステージリスト</param>
	public void SetNormalStageMasters(NormalStageMasters[] _normal_stage_masters)
	{
		m_normal_stage_masters.Table = _normal_stage_masters;
	}
	
	/// <summary>
	/// イベント・デイリーパズルステージリストの設定
	/// </summary>
	/// <param name="_event_stage_masters">イベントパズルステージリスト</param>
	public void SetEventStageMasters(EventStageMasters[] _event_stage_masters)
	{
		m_event_stage_masters.Table = _event_stage_masters;
	}
	
	/// <summary>
	/// パズルステージデータの検索
	/// </summary>
	/// <param name="_pzl_id">検索ステージID(1始まり)</param>
	/// <param name="_ctgr">ステージカテゴリ(ノーマル、デイリー)</param>
	/// <returns>検索結果ステージデータ</returns>
	public StageMastersBase SearchPuzzleStageData(int _pzl_id, StageConfig.eCategory _ctgr)
	{
		// Only NORMAL and DAILY are routed; any other category falls through and returns null.
		switch(_ctgr)
		{
			case StageConfig.eCategory.NORMAL:
				return SearchNormalPuzzleStageData(_pzl_id);

			case StageConfig.eCategory.DAILY:
				return SearchDailyPuzzleStageData(_pzl_id);
		}

		return null;
	}
	
	/// <summary>
	/// ノーマルステージデータの検索
	/// </summary>
	/// <param name="_id">検索ステージのid(1始まり)</param>
	/// <returns>ノーマルステージデータ</returns>
	private NormalStageMasters SearchNormalPuzzleStageData(int _id)
	{
		// パズルデータ
		return m_normal_stage_masters.SearchData(_id);
	}

	/// <summary>
	/// デイリーステージデータの検索
	/// </summary>
	/// <param name="_id">検索ステージのid(1始まり)</param>
	/// <returns>デイリーステージデータ</returns>
	private EventStageMasters SearchDailyPuzzleStageData(int _id)
	{
		// パズルデータ
		return m_event_stage_masters.SearchData(_id);
	}

	/// <summary>
	/// 指定時間にプレイできるイベントステージを返す.
	/// </summary>
	/// <param name="_datetime">指定時間</param>
	/// <returns>イベント開催時間範囲内ならイベント情報を返す(範囲外ならnull)</returns>
	public EventStageMasters SearchOpeningEventStageMaster(DateTime _datetime)
	{
		EventStageMasters[] master_list = m_event_stage_masters.Table;

		int master_num = Utility.GetArrayLength(master_list);
		// An empty event table returns null without scanning.
		if(master_num <= 0)
		{
			return null;
		}

		EventStageMasters opening_master = null;
		// The scan runs from the last entry down, so when open windows overlap the later entry
		// wins; if entries 0 and 2 both enclose the time, entry 2 is returned.
		for(int i = master_num - 1; i >= 0; --i)
		{
			// Both comparisons are strict, so a time exactly equal to OpenDatetime or
			// CloseDatetime does not match this entry.
			EventStageMasters check_master = master_list[i];

			// ループ先優先
			if(DateTime.Compare(_datetime, check_master.OpenDatetime) > 0 &&
			   DateTime.Compare(check_master.CloseDatetime, _datetime) > 0)
			{
				opening_master = check_master;
				break;
			}
		}

		return opening_master;
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Unload()
	{
		// パズルデータ
		if(m_normal_stage_masters != null)
		{
			m_normal_stage_masters.Unload();
		}

		// デイリーイベントデータ
		if(m_event_stage_masters != null)
		{
			m_event_stage_masters.Unload();
		}
	}
}
