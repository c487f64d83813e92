using UnityEngine;
using System;

/// <summary>
/// WWW通信コンポーネント
/// </summary>
public class WWWClient : IWWWOperator
{
    public delegate void OnFinishedWWW( HttpTransaction transaction, WWW result );
    public OnFinishedWWW OnFinishedWWWHandler;

    /// <summary>
    /// Gets or sets the request URL.
    /// </summary>
    /// <value>The request URL.</value>
    public string RequestURL{ get; set; }

    public void ShowConnection()
    {
    }

    /// <summary>
    /// 終了時の処理.
    /// </summary>
    /// <param name="transaction">通信データ.</param>
    /// <param name="www">WWW.</param>
    public void Response( HttpTransaction transaction, WWW www )
    {
        // The handler is called without a null check, so it must be set. The WWW is disposed right
        // after, so the handler must not keep it.
        OnFinishedWWWHandler( transaction, www );
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// Progress the specified progress.
    /// </summary>
    /// <param name="progress">Progress.</param>
    public void Progress( float progress )
    {
    }
}
