/*
 * Base for response models: ConvertToModel(string) parses a JSON response, fills the shared header
 * and passes the body dictionary to the subclass's abstract ConvertToModel only when the result
 * code is zero. Empty text or text that does not deserialize to a dictionary sets res to
 * DefaultErrorCode with resCode 66, and an exception thrown by the subclass sets Code to
 * ParseErrorCode instead of propagating. The static Get helpers give converters a tolerant way to
 * read fields: a missing key, a null value or a parse failure returns 0, an empty string, null or
 * the current time.
 */
using System.Collections;
using System;
using System.Text;

[System.Serializable]
public abstract class WWWReceivedBaseModel : IWWWModel
{
    public struct ReceivedHeader
    {
        public int res;                                                                     // API処理結果コード
        public int resCode;                                                                 // エラーコード下二桁
        public long servertime;                                                             // サーバー日時
        public string msg;                                                                  // メッセージ
        public int data_update;                                                             // マスター修正
    }

    // 共通部分.
    protected ReceivedHeader header;
    public ReceivedHeader Header { get { return header; } }

    protected abstract void ConvertToModel( IDictionary body );
    /// <summary>
    /// Sentinel res used when the response cannot be read; in those cases resCode is set to 66
    /// directly rather than derived from res.
    /// </summary>
    public readonly int DefaultErrorCode = -66666;
    public readonly string ParseErrorCode = "999999";
    public string Code { get; set; }

    private string masterJson;
    public string MasterJson { get { return masterJson; } }

    /// <summary>
    /// The raw text is stored in MasterJson before any check, so it is available even when parsing
    /// fails.
    /// </summary>
    public void ConvertToModel( string cryptData, bool showLog = true )
    {
        // シリアライズしたデータを戻す.
        masterJson = cryptData;
        
        // 受信データの構築.
        if( string.IsNullOrEmpty( cryptData ) )
        {
            header.res = DefaultErrorCode;
            header.resCode = 66;
            header.msg = string.Empty;
            return;
        }
        byte[] iData = System.Text.Encoding.UTF8.GetBytes( cryptData );
        if( iData == null )
        {
            header.res = DefaultErrorCode;
            header.resCode = 66;
            return;
        }

        // デコード.
        string decoData = System.Text.Encoding.UTF8.GetString( iData );
        
        // In debug builds everything before the first {" is dropped, so "abc{\"res\":0}" becomes
        // "{\"res\":0}"; text without {" is left as it is.
        if( UnityEngine.Debug.isDebugBuild )               // リリース版以外ではセキュリティを簡易的に処理する
        {
            int idx = decoData.IndexOf( "{\"" );
            if( 0 <= idx )                                          // セキュリティ文字列とされる文字があった場合
            {
                decoData = decoData.Substring( idx, decoData.Length - idx );
            }
        }
        
        // Any result that is not a dictionary, such as a top-level JSON array, is handled like
        // unreadable text.
        IDictionary dict = MiniJSON.Json.Deserialize( decoData ) as IDictionary;
        if( dict == null )
        {
            header.res = DefaultErrorCode;
            header.resCode = 66;
            return;
        }
        
        // @memo res は mod100 のフォーマットで値が入ってくる. ステータスコード相当.
        if( dict.Contains( "res" ) )
        {
            // When res is absent the current header.res is kept; on a fresh instance that is 0,
            // which counts as success.
            header.res = GetInteger( dict, "res" );
        }
        
        // Only the last two digits decide success: res 40312 gives resCode 12, an error, while res
        // 200 gives 0, a success.
        header.resCode = ( header.res % 100 );
        header.servertime = GetLong( dict, "servertime" );
        header.msg = GetString( dict, "msg" );
        header.data_update = GetInteger( dict, "master_update" );
        
        // エラー時点で処理を終了する.
        if( this.IsError( header.resCode ) )
        {
            // The subclass body conversion runs only for resCode 0, so on an error the model's own
            // fields stay as they were.
            return;
        }
        
        // システムエラー（処理中のエラー）.
        try
        {
            this.ConvertToModel( dict );
        }
        catch( Exception )
        {
            // The exception is swallowed and the header still reports success, so callers have to
            // check Code against ParseErrorCode to notice a failed body conversion.
            Code = this.ParseErrorCode;
        }
    }

    /// <summary>
    /// 受信したデータ内容.
    /// IDictionary型のデータをエラー報告用に出力.
    /// </summary>
    protected string ReceivedData(IDictionary dict)
    {
        // Only key names are listed, not values.
        string received = String.Empty;
        foreach( string key in dict.Keys )
        {
            received += "Key:" + key + "\n";
        }
        return received;
    }

    /// <summary>
    /// レスポンスコードがエラーかを判定する.
    /// </summary>
    protected bool IsError( int resCode )
    {
        // サーバーから返ってくる正しい値
        // 0 … 成功
        // 未設定 … 成功
        // 0以外 .... 指定のエラーコード

        // エラー以外は成功.
        if( resCode == 0 )
        {
            // Any nonzero code, including negative ones, is treated as an error.
            return false;
        }
        return true;
    }

    public string BaseLog()
    {
        // servertime is formatted through UnixTimeToDateTime, while the other header fields are
        // printed as they are.
        return string.Format( "Res:{0}\nServerTime:{1}\nMsg:{2}\nUpdate:{3}\nResCode{4}", 
                             header.res, Eclair.UnixTime.UnixTimeToDateTime( header.servertime, false ).ToString(), header.msg, header.data_update, header.resCode ); 
    }
    
    public override string ToString()
    {
        // エラー判定はしていないのでこのクラスはそこら辺で叩かないことにしました.
        return BaseLog();
    }
    
    /// <summary>
    /// Dictionary 型から指定の要素を Int 型に変換して返す
    /// </summary>
    public static int GetInteger( IDictionary pair, string key )
    {
        // Values go through ToString and int.TryParse, so a number delivered as 3.0 prints as "3"
        // and parses, while 3.5, text or anything beyond the int range gives 0.
        if( pair.Contains( key ) )
        {
            // @memo 値がnullの場合は0を返す.
            if( pair[key] == null )
            {
                return 0;
            }

            string temp = pair[key].ToString();
            int value;
            if( int.TryParse( temp, out value ) )
            {
                return value;
            }
        }

        return 0;
    }
    
    /// <summary>
    /// Dictionary 型から指定の要素を Long 型に変換して返す
    /// </summary>
    public static long GetLong( IDictionary pair, string key )
    {
        // Same conversion as GetInteger but with long.TryParse, which the header uses for
        // servertime.
        if( pair.Contains( key ) )
        {
            // @memo 値がnullの場合は0を返す.
            if( pair[key] == null )
            {
                return 0;
            }
            
            string temp = pair[key].ToString();
            long value;
            if( long.TryParse( temp, out value ) )
            {
                return value;
            }
        }
        
        return 0;
    }
    
    /// <summary>
    /// Dictionary 型から指定の要素を String 型に変換して返す
    /// </summary>
    public static string GetString( IDictionary pair, string key )
    {
        // Missing keys and null values both give string.Empty, so callers cannot tell them apart.
        if( pair.Contains( key ) )
        {
            // @memo 値がnullの場合は空文字列を返す.
            if( pair[key] == null )
            {
                return string.Empty;
            }

            return pair[key].ToString();
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Dictionary 型から指定の要素を Float 型に変換して返す
    /// </summary>
    public static float GetFloat( IDictionary pair, string key )
    {
        if( pair.Contains( key ) )
        {
            // @memo 値がnullの場合は0を返す.
            if( pair[key] == null )
            {
                return 0.0f;
            }

            // Same ToString-then-TryParse path as GetInteger, with 0.0f for a missing key, a null
            // value or text that does not parse.
            string temp = pair[key].ToString();
            float value;
            if( float.TryParse( temp, out value ) )
            {
                return value;
            }
        }

        return 0.0f;
    }
    
    /// <summary>
    /// Dictionary 型から指定の要素を Double 型に変換して返す
    /// </summary>
    public static double GetDouble( IDictionary pair, string key )
    {
        if( pair.Contains( key ) )
        {
            // @memo 値がnullの場合は0を返す.
            if( pair[key] == null )
            {
                return 0.0;
            }

            string temp = pair[key].ToString();
            double value;
            if( double.TryParse( temp, out value ) )
            {
                return value;
            }
        }
        
        return 0.0;
    }
    
    /// <summary>
    /// Dictionary 型から指定の要素を IList 型に変換して返す
    /// </summary>
    public static IList GetList( IDictionary pair, string key )
    {
        if( pair.Contains( key ) )
        {
            // A present key whose value is not a list also returns null because of the as cast.
            var value = pair[key] as IList;
            return value;
        }
        
        return (IList)null;
    }

    /// <summary>
    /// Dictionary 型から指定の要素を IDictionary 型に変換して返す
    /// </summary>
    public static IDictionary GetDictionary( IDictionary pair, string key )
    {
        if( pair.Contains( key ) )
        {
            // A present key whose value is not a dictionary also returns null because of the as
            // cast.
            var value = pair[key] as IDictionary;
            return value;
        }
        
        return (IDictionary)null;
    }
    
    /// <summary>
    /// Dictionary 型から指定の要素を DateTime 型に変換して返す
    /// </summary>
    public static DateTime GetDateTime( IDictionary pair, string key )
    {
        // Missing, null and unparsable values all return DateTime.Now, so a fallback cannot be
        // told apart from a real current time.
        if( pair.Contains( key ) )
        {
            // @memo 値がnullの場合は現在日時を返す.
            if( pair[key] == null )
            {
                return System.DateTime.Now;
            }

            DateTime value;
            string temp = pair[key].ToString();
            if( System.DateTime.TryParse( temp, out value ) )
            {
                return value;
            }
            else
            {
                return System.DateTime.Now;
            }
        }
        
        return System.DateTime.Now;
    }
}
