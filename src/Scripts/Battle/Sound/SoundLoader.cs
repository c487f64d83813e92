/*
 * Loads each sound bank named in the inspector through SoundManager when the scene starts.
 */
using UnityEngine;

/// <summary>
/// ゲーム開始直後に呼びだすサウンドローダークラス.
/// シーンにあらかじめ設置しインスペクタ上でロードしたいサウンドを指定する必要がある.
/// </summary>
public class SoundLoader : MonoBehaviour {
	public string[] BankName;
	void Start () {
		foreach( string name in BankName ) { 
			AbstractManager<SoundManager>.GetInstance().Load( name, null );
		}
	}
}
