using GameSaveData;

/// <summary>
/// ゲームステータス
/// gamedatamanager側で生成すること
/// </summary>
public class GameStatus : IPlayData {

	/// <summary>
	/// プロパティ
	/// </summary>
	private GameManagementData m_data = null;
	public GameManagementData Data
	{
		get { return m_data;	}
		set { m_data = value;	}
	}

	public int MasterVersion
	{
		// Throws NullReferenceException until Initialize runs or Data is set to a non-null value.
		get{ return m_data.MasterVersion; }
		set{ m_data.MasterVersion = value; }
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		m_data = new GameManagementData();
	}
}
