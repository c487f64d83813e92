/*===========================================================================*/
/**
 * @file    SoundAssetData.cs
 * @brief   ゲーム内サウンドアセット情報クラス(for エディタ)
 */
//===========================================================================*/
using UnityEngine;

/*===========================================================================*/
/*! ゲーム内サウンドアセット情報クラス(for エディタ)
 */
public class SoundAssetData : MonoBehaviour {

	//------------------------------------
	// 設定
	//------------------------------------
	/// クリップ
	[SerializeField] private AudioClip m_AudioClip;
	/// サウンド情報
	[SerializeField] private SoundConfig.SoundData m_SoundData;


	//------------------------------------
	// アクセサ
	//------------------------------------
	/// クリップ
	public AudioClip AudioClip{ get{ return m_AudioClip; } set{ m_AudioClip = value; } }
	/// サウンド情報
	public SoundConfig.SoundData SoundData{ get{ return m_SoundData; } set{ m_SoundData = value; } }


	/*=========================================================================*/
	// ■ 初期化処理関連
	/*=========================================================================*/
	/*-------------------------------------------------------------------------*/
	/*! 初期化処理
	 */
	private void Awake(){
		// データロジックを追加
		var go = Utility.CreateGameObject("logic", this.transform);
		// Awake creates a child object named "logic" under this object's transform and attaches
		// the logic component to it.
		SoundAssetDataLogic logic = go.AddComponent<SoundAssetDataLogic>();
		// Gives the logic component a back-reference to this data component so it can reach the
		// serialized clip and sound data; the logic side holds nothing else.
		logic.Data = this;
	}
}

/*===========================================================================*/
/*! ゲーム内サウンドアセット情報クラス(ロジック側)
 */
public class SoundAssetDataLogic : MonoBehaviour{

	/// データ
	private SoundAssetData m_data;


	//------------------------------------
	// アクセサ
	//------------------------------------
	/// データ
	public SoundAssetData Data{ get{ return m_data; } set{ m_data = value; } }
	
}
