/*===========================================================================*/
/**
 * @brief   サウンドバス情報
*/
//===========================================================================*/

/*===========================================================================*/
/**
 * @brief カテゴリー管理クラス.
*/
public class SoundBus {

	//------------------------------------
	// プロパティ
	//------------------------------------
	private int m_id;
	public int ID { get { return m_id; } }

	/// <summary>
	/// Category this bus belongs to, fixed at construction and read-only afterwards.
	/// </summary>
	private SoundConfig.eCategory m_category;
	public SoundConfig.eCategory Category { get { return m_category; } }

	/// <summary>
	/// Set only by the constructor and exposed read-only.
	/// </summary>
	private bool m_is_static;
	public bool IsStatic { get { return m_is_static; } }

	/// <summary>
	/// Starts at 1.0 in the constructor; the setter stores any value unchecked, with no clamping.
	/// </summary>
	private float m_volume;
	public float Volume { get { return m_volume; } set{ m_volume = value; } }

	/// <summary>
	/// Starts at 1.0 like Volume, and its setter likewise stores any value unchecked.
	/// </summary>
	private float m_pitch;
	public float Pitch { get { return m_pitch; } set{ m_pitch = value; } }

	private SoundConfig.DuckingData m_ducking_data;
	/// <summary>
	/// Ducking state is taken from the DuckingData passed in, not kept as a separate flag.
	/// </summary>
	public bool IsDucking { get { return m_ducking_data.IsEnable; } }

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public SoundBus(int _id, bool _is_static, SoundConfig.eCategory _ctgr, SoundConfig.DuckingData _ducking ){
		m_id = _id;
		m_category = _ctgr;
		m_is_static = _is_static;
		m_ducking_data = _ducking;

		// Volume and pitch do not come from constructor arguments; every new bus begins at 1.0 for
		// both.
		m_volume = 1.0f;
		m_pitch = 1.0f;
	}

}
