/*
 * Records a version number per file in a list of save entries, keyed by a stable hash of the file
 * name rather than the name itself. Call Initialize or assign Data before SetVersion or
 * IsExistsFile, since both search m_data. SetVersion inserts the entry for a hash or overwrites
 * it. IsExistsFile returns true only when that entry's version equals the one asked for.
 */
using System.Collections.Generic;

/// <summary>
/// ファイルのバージョン管理情報
/// </summary>
public class FileVersionStatus : IPlayData {

	/// <summary>
	/// プロパティ
	/// </summary>
	private List<GameSaveData.FileVersionData> m_data = null;


	/// <summary>
	/// データ取得.
	/// </summary>
	public List<GameSaveData.FileVersionData> Data
	{
		get { return m_data;	}
		set { m_data = value;	}
	}

	/// <summary>
	/// ファイルは存在してるか
	/// </summary>
	/// <param name="_file_name"></param>
	/// <param name="_version"></param>
	/// <returns></returns>
	public bool IsExistsFile(string _file_name, int _version)
	{
		var data_optional = SearchData(HashFileName(_file_name));

		// A stored entry with a different version counts as absent: after SetVersion("a", 3),
		// IsExistsFile("a", 4) returns false.
		return data_optional.IsValid ? data_optional.Value.version == _version : false;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		m_data = new List<GameSaveData.FileVersionData>();
	}

	/// <summary>
	/// ファイルのバージョンを登録
	/// </summary>
	public void SetVersion(string _file_name, int _version)
	{
		var file_name_hash = HashFileName(_file_name);

		GameSaveData.FileVersionData new_data = new GameSaveData.FileVersionData();
		new_data.file_name_hash = file_name_hash;
		new_data.version = _version;

		// 検索する。
		var index = m_data.FindIndex( x => x.file_name_hash == file_name_hash );
		if ( index < 0) {
			// 要素なしなので追加
			m_data.Add( new_data );
		} else {
			// あるなら更新
			m_data[index] = new_data;
		}
	}

	/// <summary>
	/// ファイル名のハッシュ(セーブに残すので起動ごとに変わらない FNV-1a。string.GetHashCode は起動ごとに変わる)
	/// </summary>
	static int HashFileName(string _file_name)
	{
		uint hash = 2166136261;
		// Each char is XORed in before the multiply. The uint arithmetic wraps on overflow, and
		// the final cast keeps the same 32 bits as a signed int.
		foreach (char c in _file_name) { hash = (hash ^ c) * 16777619; }
		return (int)hash;
	}

	/// <summary>
	/// 検索
	/// </summary>
	Optional<GameSaveData.FileVersionData> SearchData( int _file_name_hash )
	{
		Optional<GameSaveData.FileVersionData> data = new Optional<GameSaveData.FileVersionData>();
		data.Invalide();

		int index = m_data.FindIndex( x => x.file_name_hash == _file_name_hash );
		if ( index >= 0 ) {
			data.Value = m_data[index];
			data.Valid();
		}
		
		return data;
	}
}
