//================================================================================
// マスターデータの型（GameDataManager の __LoadSyncMaster / __SaveMaster の制約）
// 各マスターは static FilePath と static CovertToModel(IDictionary) を持つ
//================================================================================
public interface IMaster<T> where T : IMaster<T>
{
}
