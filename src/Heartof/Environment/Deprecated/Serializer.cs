/*
 * Saves and loads objects as XML through XmlSerializer, at FileManager.GetSandboxRootPath() joined
 * to the file name by plain concatenation. Save and Load always use the secure variants, because
 * bSecure is fixed to true: SecureSave serializes to memory, passes the bytes through
 * Sa1faEIE.Encrypt and writes them; SecureLoad reads the whole file, decrypts it and deserializes
 * it as UTF-8 text. Serialization errors come back as false, with default(T) for loads.
 * LoadFromString deserializes XML held in a string and does not touch the file system.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Eclair.Security;

class SerializeHelper
{
    // 汎用セーブデータ
    public static bool Save<T>(T instance, string fileName)
    {
        bool bSecure = true;
        string savePath = FileManager.GetSandboxRootPath() + fileName;
        if (bSecure) {
            return SecureSave<T>(instance, savePath);
        }
        return NormalSave<T>(instance, savePath);
    }
    public static bool Load<T>(out T instance, string fileName)
    {
        bool bSecure = true;
        string savePath = FileManager.GetSandboxRootPath() + fileName;
        instance = default(T);
        // A missing file is reported as false before either load path opens it, leaving instance
        // at default(T).
        if (!File.Exists(savePath)) {
            return false;
        }
        if (bSecure) {
            return SecureLoad<T>(out instance, savePath);
        }
        return NormalLoad<T>(out instance, savePath);
    }
    static bool NormalSave<T>(T instance, string filePath)
    {
        try {
            var serializer = new XmlSerializer(typeof(T)); 
            // FileMode.Create replaces the contents of any existing file.
            var stream = new FileStream(filePath, FileMode.Create);
            if (stream == null) {
                return false;
            }
            serializer.Serialize(stream, instance);
            stream.Flush();
            stream.Close();
            stream.Dispose();
        }
        catch (IOException) {
            return false;
        }
        catch (Exception) {
            return false;
        }
        return true;
    }
    static bool NormalLoad<T>(out T instace, string filePath)
    {
        bool ret = true;
        instace = default(T);
        try {
            var serializer = new XmlSerializer(typeof(T));
            var stream = new FileStream(filePath, FileMode.Open);
            if (stream == null) {
                return false;
            }
            instace = (T)serializer.Deserialize(stream);
            stream.Dispose();
        }
        catch (IOException) {
            ret = false;
        }
        catch (Exception) {
            ret = false;
        }
        return ret;
    }
    public static bool LoadFromString<T>(out T instance, string data)
    {
        bool ret = true;
        instance = default(T);
        try {
            MemoryStream stream = new MemoryStream();
            // StreamWriter's default encoding is UTF-8, so the string reaches the serializer as
            // UTF-8 bytes.
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(data);
            writer.Flush();
            // Rewinds to the start; after writing, the position is at the end and Deserialize
            // would find no data.
            stream.Position = 0;
            var serializer = new XmlSerializer(typeof(T));
            instance = (T)serializer.Deserialize(stream);
            writer.Dispose();
            stream.Dispose();
        }
        catch (Exception) {
            ret = false;
        }
        return ret;
    }
    static bool SecureSave<T>(T data, string fileName)
    {
        bool ret = true;
        var serializer = new XmlSerializer(typeof(T)); 
        MemoryStream ms = new MemoryStream();
        try {
            // Serializing into memory first means a serialization error returns false before the
            // target file is opened, so an existing save is left as it was.
            serializer.Serialize(ms, data);
        }
        catch (IOException) {
            return false;
        }
        catch (Exception) {
            return false;
        }
        byte[] bytes = ms.ToArray();
        // Encrypts the whole XML byte stream; SecureLoad applies Sa1faEIE.Decrypt to the same
        // bytes.
        bytes = Sa1faEIE.Encrypt(bytes);
        using (FileStream stream = new FileStream(fileName, FileMode.Create)) {
            // Write(byte[]) writes raw bytes without a length prefix, so the file length equals
            // the encrypted length that SecureLoad reads.
            using (var bwriter = new BinaryWriter(stream, Encoding.UTF8)) {
                try {
                    bwriter.Write(bytes);
                    bwriter.Flush();
                }
                catch (Exception) {
                    ret = false;
                }
            }
        }
        ms.Dispose();
        return ret;
    }
    static bool SecureLoad<T>(out T data, string fileName)
    {
        bool ret = true;
        data = default(T);
        using (FileStream stream = new FileStream(fileName, FileMode.Open)) {
            try {
                using (var breader = new BinaryReader(stream, Encoding.UTF8)) {
                    // The buffer is sized to the whole file so that the decryption covers the full
                    // save.
                    byte[] bytes = new byte[stream.Length];
                    breader.Read(bytes, 0, (int)stream.Length);
                    bytes = Sa1faEIE.Decrypt(bytes);
                    var serializer = new XmlSerializer(typeof(T));
                    using (MemoryStream ms = new MemoryStream(bytes)) {
                        // Decrypted bytes are read as UTF-8, matching the encoding XmlSerializer
                        // uses by default when writing to a stream.
                        using (var reader = new StreamReader(ms, Encoding.UTF8)) {
                            try {
                                // A deserialization failure sets false and leaves data at
                                // default(T); the outer handlers cover read and decrypt errors.
                                data = (T)serializer.Deserialize(reader);
                            }
                            catch (Exception) {
                                ret = false;
                            }
                        }
                        serializer = null;
                    }
                }
            }
            catch (IOException) {
                ret = false;
            }
            catch (Exception) {
                ret = false;
            }
        }
        return ret;
    }
}
