/*
 * Base for request models: each instance collects string form fields for a POST and holds the
 * received model its response is parsed into. The constructor seeds each request with the shared
 * user id and key set by Initialize plus platform, app version and language, so Initialize has to
 * run before models are built for those values to be sent. Subclasses add or overwrite fields
 * through AddParam, and Response parses the body only on success but notifies
 * OnReceivedResponseEvent either way.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// HTTP通信用モデル.
/// </summary>
[System.Serializable]
public abstract class WWWPostBaseModel
{
    public abstract string ApiName { get; }
    
    protected static int data_version;
    
    protected const int PlatformType = 2; // インスタンスのプラットフォーム.
    
    /// <summary>
    /// 受信データの格納先モデル.
    /// </summary>
    private WWWReceivedBaseModel receive;
    
    /// <summary>
    /// POST送信時のデータ格納用Dictionary.
    /// </summary>
    private Dictionary<string, string> postData;

    public WWWPostBaseModel( WWWReceivedBaseModel _receive )
    {
        this.receive = _receive;
        this.postData = new Dictionary<string, string>();
        
        // The auth values are copied into the fields as strings here, so a later Initialize does
        // not change models already built.
        this.AddParam( "user_masters_id", user_id );
        this.AddParam( "key", key );
        this.AddParam( "platform", PlatformType );                                     // プラットホーム
        this.AddParam( "app_ver", Version.GetVersionText() );                // バージョン
        this.AddParam( "language_type", (int)AbstractManager<ApplicationManager>.GetInstance().Language );               // 言語
    }

    /// <summary>
    /// 認証情報.
    /// </summary>
    protected static int user_id = -1;
    protected static string key = string.Empty;

    /// <summary>
    /// POST送信時のデータ格納用Dictionary.
    /// </summary>
    public Dictionary<string, string> PostData
    {
        get{ return postData; }
    }

    public System.Action<HttpTransaction, WWWReceivedBaseModel> OnReceivedResponseEvent { get; set; }

    public delegate void ResponseHandler( HttpTransaction tr, WWWReceivedBaseModel received );
    
    /// <summary>
    /// 初期化 一応、ログインと認証ができた後にセットするように作りました.
    /// </summary>
    public static void Initialize( int userID, string userKey )
    {
        // A zero id or empty key is ignored, so earlier values stay in place, and before any
        // accepted call the id is -1.
        if( userID == 0 || string.IsNullOrEmpty( userKey ) )
        {
            return;
        }
        
        user_id = userID;
        key = userKey.Clone() as string;
    }
    
    /// <summary>
    /// パラメータを設定する
    /// </summary>
    protected void AddParam( string key, string value )
    {
        // Adding an existing key overwrites its value, so subclasses can replace any default field
        // set in the constructor.
        if( postData.ContainsKey( key ) )
        {
            postData[key] = value;
            return;
        }
        postData.Add( key, value );
    }

    protected void AddParam( string key, bool value )
    {
        // Booleans are sent as "1" for true and "0" for false.
        int val = ( value == true ) ? 1 : 0;
        this.AddParam( key, val );
    }
    public void AddParam( string key, int value )
    {
        if( postData.ContainsKey( key ) )
        {
            postData[key] = value.ToString();
            return;
        }
        postData.Add( key, value.ToString() );
    }
    
    /// <summary>
    /// レスポンス受信時の処理.
    /// </summary>
    public virtual void Response( HttpTransaction transaction, UnityEngine.WWW www )
    {
        if( transaction.State == eHttpState.Success )
        {
            if( receive != null )
            {
                receive.ConvertToModel( www.text, true );
            }
        }

        // The event fires on failure as well, and then receive still holds whatever it held before
        // this response.
        if( OnReceivedResponseEvent != null )
        {
            OnReceivedResponseEvent( transaction, receive );
        }
    }
    
    /// <summary>
    /// Progress the specified p.
    /// </summary>
    /// <param name="p">P.</param>
    public virtual void Progress( float p ){}
}
