/*
 * Static helpers that read, write, copy and delete files, with sandbox paths built under
 * Application.persistentDataPath. The root is normalised to end in a single "/", and relative
 * paths are appended to it as given. Save, LoadFromFolderBin and Copy catch exceptions, log them
 * and report failure as false or null.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// サンドボックス（Application.persistentDataPath）のファイル操作
/// パスを返す関数は末尾が "/"
/// </summary>
public static class FileManager
{
    /// <summary>
    /// サンドボックスのルート
    /// </summary>
    public static string GetSandboxRootPath()
    {
        // TrimEnd strips any trailing slashes or backslashes before one "/" is added, e.g.
        // "C:\data\" becomes "C:\data/".
        return Application.persistentDataPath.TrimEnd('/', '\\') + "/";
    }

    /// <summary>
    /// キャッシュ用フォルダ（サンドボックス内）
    /// </summary>
    public static string GetCachePath()
    {
        return GetSandboxRootPath() + "Cache/";
    }

    /// <summary>
    /// バイナリ保存（フォルダがなければ作る、既存ファイルは上書き）
    /// </summary>
    public static bool Save(byte[] _bytes, string _full_path)
    {
        try {
            string dir_path = Path.GetDirectoryName(_full_path);
            // A bare file name has an empty directory part, so folder creation is skipped and the
            // path is resolved against the current directory.
            if (!string.IsNullOrEmpty(dir_path) && !Directory.Exists(dir_path)) {
                Directory.CreateDirectory(dir_path);
            }
            // Null data writes an empty file rather than throwing.
            File.WriteAllBytes(_full_path, _bytes ?? new byte[0]);
        }
        catch (System.Exception e) {
            Debug.LogError(e);
            return false;
        }
        return true;
    }

    /// <summary>
    /// バイナリ読み込み（無ければ null）
    /// </summary>
    public static byte[] LoadFromFolderBin(string _full_path)
    {
        // A missing file returns null without logging; a read error also returns null but is
        // logged.
        if (!File.Exists(_full_path)) {
            return null;
        }
        try {
            return File.ReadAllBytes(_full_path);
        }
        catch (System.Exception e) {
            Debug.LogError(e);
            return null;
        }
    }

    public static bool Exists(string _full_path)
    {
        return File.Exists(_full_path);
    }

    public static bool ExistsSandbox(string _relative_path)
    {
        return Exists(GetSandboxRootPath() + _relative_path);
    }

    public static void DeleteSandbox(string _relative_path)
    {
        string path = GetSandboxRootPath() + _relative_path;
        if (File.Exists(path)) {
            File.Delete(path);
        }
    }

    public static void DeleteSandboxDirectory(string _relative_path)
    {
        string path = GetSandboxRootPath() + _relative_path;
        if (Directory.Exists(path)) {
            // The recursive flag deletes everything inside the folder as well.
            Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// コピー（コピー先は上書き）
    /// </summary>
    public static bool Copy(string _src_path, string _dst_path)
    {
        // A missing source returns false without logging, and an existing destination is
        // overwritten.
        if (!File.Exists(_src_path)) {
            return false;
        }
        try {
            File.Copy(_src_path, _dst_path, true);
        }
        catch (System.Exception e) {
            Debug.LogError(e);
            return false;
        }
        return true;
    }
}
