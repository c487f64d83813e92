/*
 * Saves and loads objects as MessagePack binaries on disk. LoadObject and SaveObject always take
 * the secure path, because is_secure is fixed to true: saving packs with MsgPack.ObjectPacker,
 * passes the bytes through Sa1faEIE.Encrypt and writes them; loading reads the whole file, runs
 * Sa1faEIE.Decrypt and unpacks. Failures do not reach the caller as exceptions: a missing or
 * unreadable file, or data that fails to unpack, gives default(T), and a failed write gives false.
 */
using System.IO;
using System.Text;
using Eclair.Security;

/// <summary>
/// ポータブルバイナリを生成してロードするやつ
/// </summary>
public static class MsgPackLoader
{
    /// <summary>
    /// サーバーから動的に持ってくるバイナリ用
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="_path"></param>
    /// <returns></returns>
    public static T LoadObject<T>(string _path) {
        bool is_secure = true;
        T data = is_secure ? LoadObjectSecure<T>(_path) : LoadObjectPlain<T>(_path);
        return data;
    }
    static T LoadObjectPlain<T>(string _path)
    {
        var bin = LoadBinaryData(_path);
        T data = default(T);
        if(bin != null)
        {
            data = Unpack<T>(bin);
        }
        return data;
    }
    static T LoadObjectSecure<T>(string _path)
    {
        var bin = LoadBinaryData(_path);
        T data = default(T);
        if (bin != null) {
            bin = Sa1faEIE.Decrypt(bin);
            data = Unpack<T>(bin);
        }
        return data;
    }
    static byte[] LoadBinaryData(string _path)
    {
        // A missing file returns null, which the callers turn into default(T) without logging.
        if (!File.Exists(_path)) {
            return null;
        }

        byte[] data = null;
        try {
            using (var fs = new FileStream(_path, FileMode.Open)) {
                using (var binaryReader = new BinaryReader(fs, new UTF8Encoding(false))) {
                    // Reads the whole file in one call; the reader's encoding only affects
                    // character reads and plays no part here.
                    data = binaryReader.ReadBytes((int)fs.Length);
                }
            }
        }
        catch (System.Exception e) {
            UnityEngine.Debug.LogError(e);
        }
        return data;
    }
    static T Unpack<T>(byte[] _bin)
    {
        MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
        T data = default(T);
        try {
            // Unpack errors are swallowed, so corrupt data cannot be told apart from a stored
            // default value.
            data = packer.Unpack<T>(_bin);
        }
        catch {
        }
        return data;
    }

    public static bool SaveObject<T>(string _full_path, T _data)
    {
        bool is_success = false;
        bool is_secure = true;
        if (is_secure) {
            is_success = SaveObjectSecure<T>(_full_path, _data);
        }
        else{
            is_success = SaveObjectPlain<T>(_full_path, _data);
        }
        return is_success;
    }
    static bool SaveObjectPlain<T>(string _full_path, T _data)
    {
        // MessagePack化してバイナリ書き換え
        byte[] bin = Pack(_data);
        return SaveBinary(_full_path, bin);
    }
    static bool SaveObjectSecure<T>(string _full_path, T _data)
    {
        // MessagePack化してバイナリ書き換え
        byte[] bin = Pack(_data);
        bin = Sa1faEIE.Encrypt(bin);
        return SaveBinary(_full_path, bin);
    }
    static byte[] Pack(object _data)
    {
        MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
        return packer.Pack(_data);
    }
    static bool SaveBinary(string _full_path, byte[] _bin)
    {
        // ディレクトリがなかったら作る
        string dir_path = Path.GetDirectoryName(_full_path);
        if (!Directory.Exists(dir_path)) {
            // Creates any missing parent folders before the file is opened.
            Directory.CreateDirectory(dir_path);
        }
        // ファイルモードを追加か新規かを判別
        FileMode mode = FileMode.Create;  // 既存のファイルも新規に書き直す(追加では古い内容の後ろに書かれる)

        bool ret = true;
        try {
            using (var fs = new FileStream(_full_path, mode)) {
                using (var bw = new BinaryWriter(fs, Encoding.UTF8)) {
                    // Write(byte[]) writes the raw bytes with no length prefix, so the file holds
                    // exactly the data that LoadBinaryData reads back by file length.
                    bw.Write(_bin);
                    bw.Flush();
                }
            }
        }
        catch (System.Exception e) {
            UnityEngine.Debug.LogError(e);
            ret = false;
        }
        return ret;
    }

}
