using UnityEngine;
using System.Collections.Generic;
using System;

public class URLSchemeReceiver : AbstractManager<URLSchemeReceiver> {
	private const string AndroidScheme = "jp.example.mat://";
	private const string IPhoneScheme = "jp.example.mat://";
	private const string GameObjectName = "Manager";
	private string receiveQuery = string.Empty;

	public System.Action OnReceivedQuery { get; set; }
	public System.Action OnDontReceivedQuery { get; set; }

	private void Awake()
	{
	}

	public void ReceiveQuery ( string _query )
	{
		this.receiveQuery = _query;
		if ( !string.IsNullOrEmpty( this.receiveQuery ) )
		{
			if( this.OnReceivedQuery != null )
			{
				this.OnReceivedQuery();
			}
		}
		else
		{
			if( this.OnDontReceivedQuery != null )
			{
				this.OnDontReceivedQuery();
			}
		}
	}

	void OnApplicationPause( bool pause )
	{
		if ( pause == false )
		{
#if UNITY_ANDROID
			using ( AndroidJavaClass jc = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ) )
			{
				using ( AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>( "currentActivity" ) )
				{
					using ( AndroidJavaObject intent = activity.Call<AndroidJavaObject>( "getIntent" ) )
					{
						string query = null;
						try
						{
							using ( AndroidJavaObject data = intent.Call<AndroidJavaObject>( "getData" ) )
							{
								string scheme = data.Call<string>( "getScheme" );
								query 		  = data.Call<string>( "getQuery" );
							}
						}catch( AndroidJavaException ) {}
						finally
						{
							this.ReceiveQuery( query );
						}
					}
				}
			}
#elif UNITY_IPHONE
#endif
		}
	}

	public bool GetTwitterAuthToken ( ref string _auth_token, ref string _auth_verifier )
	{
		if ( string.IsNullOrEmpty( receiveQuery ) )
		{
			return false;
		}

		string[] querys = receiveQuery.Split(new string[]{ "&" }, System.StringSplitOptions.None );
		Dictionary<string, string> queryParams = new Dictionary<string, string>();
		foreach ( string query in querys )
		{
			string[] keyValue = query.Split(new string[]{ "=" }, System.StringSplitOptions.None );
			if ( keyValue.Length != 2 )
			{
				continue;
			}

			if ( queryParams.ContainsKey( keyValue[0] ) == false )
			{
				queryParams.Add( keyValue[0], keyValue[1] );
			}
		}

		bool ret = ( queryParams.ContainsKey( "oauth_token" ) ) && ( queryParams.ContainsKey( "oauth_verifier" ) );
		if ( ret )
		{
			_auth_token		= queryParams[ "oauth_token" ];
			_auth_verifier	= queryParams[ "oauth_verifier" ];
		}

		return ret;
	}

	public void SendFriendInvite ()
	{
	}
}
