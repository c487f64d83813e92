/*
 * Loads a key/value text table from Resources once in Awake and serves lookups from it. The system
 * language is read but then overwritten, so the asset loaded is always Languages/Japanese. GetText
 * returns the stored string, or an empty string for an unknown key, which covers every key when
 * the asset failed to load.
 */
using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// ローカライズテキストマネージャ
/// </summary>
public class LocalizedTextManager : AbstractManager<LocalizedTextManager> {
	#region: constant

	// パラメータ用キーコード
	const string KeyCode    = "KEY=";
	// パラメータ用ValueCode
	const string ValueCode = "VALUE=";
	#endregion	//{constant}

	#region: field and property
	
	private Hashtable mLocalizedTable;
	
	#endregion	//{field}{property}


	#region: method

	protected override void Awake() {
		SystemLanguage language = Application.systemLanguage;
		// Application.systemLanguage で取れる言語はかなり制限されているので  
		// 全て Japanese にするために設定しておく
		language = SystemLanguage.Japanese;
		
		mLocalizedTable = new Hashtable();

		LoadLanguage(language);
	}

	/// <summary>
	///  言語設定読み込み
	/// </summary>
	/// <param name='language'>言語.</param>
	private void LoadLanguage(SystemLanguage language) {
		string path = "Languages/" + language.ToString();
		TextAsset textasset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		if(textasset == null) {
			// 失敗
			return;
		}
		StringReader reader = new StringReader(textasset.text);
		
		string keyId = null;
		string valueString = null;
		string readLine = null;
		//コードの長さ
		int keyCodeLength = KeyCode.Length;
		int valueCodeLength = ValueCode.Length;
		while((readLine = reader.ReadLine()) != null) {
			if(readLine.StartsWith(KeyCode)) {
				// The file is line based: a KEY= line sets the pending key and a VALUE= line sets
				// the pending value, in either order, and other lines are skipped. If two KEY=
				// lines come before a value, the later key is used.
				keyId = readLine.Substring(keyCodeLength, readLine.Length - keyCodeLength);
			}
			else if(readLine.StartsWith(ValueCode)) {
				valueString = readLine.Substring(valueCodeLength, readLine.Length - valueCodeLength);
				// The two characters backslash and q in a value become a line break.
				valueString = valueString.Replace("\\q", "\n");
			}
			if((keyId != null) && (valueString != null)) {
				// For a duplicate key the first value is kept and later ones are dropped.
				if(!mLocalizedTable.ContainsKey(keyId)) {
					mLocalizedTable.Add(keyId, valueString);
				}
				valueString = null;
				keyId = null;
			}
		}
		reader.Close();
		
		// アンロードを忘れずに行う
		Resources.UnloadAsset(textasset);
	}

	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="key">Key.</param>
	public string GetText(string key) {
		// 見つかった
		if(mLocalizedTable.ContainsKey(key)) {
			// key must not be null, since Hashtable.ContainsKey throws on a null key.
			return (string)mLocalizedTable[key];
		}
		// 見つからなかった時　空っぽの文字列を返す
		return string.Empty;
	}

	#endregion //{method}{public method}
}
