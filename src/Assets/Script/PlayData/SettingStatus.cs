/// <summary>
/// Holds the sound and notification switches in a SettingData record, plus the ignored information
/// master IDs, which the record handles. The BGM and SE setters push volume 1 when on and 0 when
/// off to SoundManager's bus for that category. Initialize writes the record directly, so Apply is
/// what pushes the stored switches into the sound system.
/// </summary>
public class SettingStatus : IPlayData
{
	//========================================
	// メンバ変数
	//========================================
	// データ
	GameSaveData.SettingData m_data;

	//========================================
	// プロパティ
	//========================================
	public GameSaveData.SettingData Data
	{
		get { return m_data; }
		set { m_data = value; }
	}

	// BGMを鳴らすか
	public bool IsPlayBGM
	{
		get { return m_data.IsPlayBGM; }
		set {
			m_data.IsPlayBGM = value;
			SetSoundVolume(SoundConfig.eCategory.BGM, value);
		}
	}

	// SEを鳴らすか
	public bool IsPlaySE
	{
		get { return m_data.IsPlaySE; }
		set {
			m_data.IsPlaySE = value;
			SetSoundVolume(SoundConfig.eCategory.SE, value);
		}
	}

	// 通知を鳴らすか
	public bool IsNotify
	{
		get { return m_data.IsNotify; }
		set {
			// Only stored; no sound or system call is made here.
			m_data.IsNotify = value;
		}
	}

	//========================================
	// パブリック関数
	//========================================
	public void Initialize()
	{
		m_data = new GameSaveData.SettingData();
		
		m_data.IsPlayBGM = true;
		m_data.IsPlaySE = true;
		m_data.IsNotify = true;
	}

	// 音量などの即時反映が必要な設定を適用する
	public void Apply()
	{
		// Assigning each value to itself runs its setter, which sends the stored choice to
		// SoundManager, for example after Data is replaced by a loaded record.
		IsPlayBGM = IsPlayBGM;
		IsPlaySE = IsPlaySE;
	}

	private void SetSoundVolume(SoundConfig.eCategory _ctgr, bool _is_play)
	{
		float volume = _is_play ? 1f : 0f;
		SoundManager.GetInstance().SetBusVolume(_ctgr, volume);
	}
	
	//========================================
	// パブリック関数
	//========================================
	// 存在しないお知らせマスターIDなら追加
	public void AddIgnoreInformationMastersID(int _information_masters_id)
	{
		m_data.AddIgnoreInformationMastersID(_information_masters_id);
	}
	
	// 無視したお知らせマスターIDならtrue
	public bool IsIgnoreInformationMastersID(int _information_masters_id)
	{
		return m_data.IsIgnoreInformationMastersID(_information_masters_id);
	}
}
