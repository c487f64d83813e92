/*
 * Stores boolean flags by ID in a save list and accepts only IDs that GameDataManager.FlagConfig
 * knows. Reading or setting a known ID first adds a false entry for it if none exists, so even
 * SearchFlag can grow the list.
 */
using System.Collections.Generic;

using GameSaveData;

/// <summary>
/// フラグステータス
/// </summary>
public class FlagStatus : IPlayData {

	/// <summary>
	/// プロパティ
	/// </summary>
	private List<GameSaveData.FlagData> m_data = null;


	/// <summary>
	/// データ取得.
	/// </summary>
	public List<GameSaveData.FlagData> Data
	{
		get { return m_data;	}
		set { m_data = value;	}
	}
	
	/// <summary>
	/// フラグを取得
	/// </summary>
	/// <returns>フラグ</returns>
	public bool SearchFlag(int _id, bool _default_flag = false)
	{
		int index = SearchFlagIndex(_id);
		// An ID missing from FlagConfig, or a null list, gives _default_flag. A known ID that was
		// never set gives false.
		return index >= 0 ? m_data[index].Flag : _default_flag;
	}

	/// <summary>
	/// フラグを設定
	/// </summary>
	public void SetFlag(int _id, bool _flag)
	{
		int index = SearchFlagIndex(_id);
		if (index >= 0) {
			FlagData data = m_data[index];
			data.Flag = _flag;
			// The entry is copied out, changed and stored back, so the list keeps the change
			// whether FlagData is a value type or a reference type.
			m_data[index] = data;
		}
	}
	

	/// <summary>
	/// フラグ検索.
	/// </summary>
	/// <returns>フラグの合致するインデックス. 合致なければ -1</returns>
	/// <param name="_id">_id.</param>
	private int SearchFlagIndex(int _id)
	{
		bool is_valid = (m_data != null) && GameDataManager.FlagConfig.IsExistFlag(_id);
		if(is_valid == false)
		{
			return -1;
		}

		int hit_index = m_data.FindIndex( x => x.ID == _id );

		if (hit_index < 0) {
			hit_index = m_data.Count;
			FlagData new_data = new FlagData();
			new_data.ID = _id;
			new_data.Flag = false;
			m_data.Add(new_data);
		}

		return hit_index;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		m_data = new List<GameSaveData.FlagData>();
	}
}
