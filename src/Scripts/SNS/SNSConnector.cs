/*
 * Wraps Facebook and Twitter login behind one Login call and reports the outcome through the two
 * public delegates. Facebook needs FB.Init to have completed, which Initialize or Login performs
 * on demand. Twitter authorizes directly.
 */
using UnityEngine;

namespace SNS
{
	//================================================================================
	// SNS接続（Facebook / Twitter の SDK をまとめて扱う）
	// ログイン結果は OnLoginSucceeded / OnLoginFailed で返す（キャンセルも失敗扱い）
	//================================================================================
	public class SNSConnector : AbstractManager<SNSConnector>
	{
		//============================================================
		// 定数
		//============================================================
		private const string	FB_SCOPE			= "public_profile";
		private const string	TW_CONSUMER_KEY		= "";
		private const string	TW_CONSUMER_SECRET	= "";

		//============================================================
		// メンバー変数宣言
		//============================================================
		private bool	m_is_fb_initialized	= false;

		// ログイン結果（呼び出し側が毎回設定する）
		public OnLoginSucceededEvent	OnLoginSucceeded;
		public OnLoginFailedEvent		OnLoginFailed;

		//============================================================
		// 初期化
		//============================================================
		public void Initialize()
		{
			// The flag is set only in the FB.Init callback, so it stays false until initialization
			// has actually finished.
			if( m_is_fb_initialized ) return;
			FB.Init(() => { m_is_fb_initialized = true; });
		}

		//============================================================
		// ログイン
		//============================================================
		public void Login(eProvider _provider)
		{
			switch( _provider )
			{
			case eProvider.FACEBOOK:
				if( m_is_fb_initialized )
				{
					LoginFacebook();
				}
				else
				{
					// If Facebook is not ready yet, the login is chained to run inside the init
					// callback.
					FB.Init(() => { m_is_fb_initialized = true; LoginFacebook(); });
				}
				break;

			case eProvider.TWITTER:
				Twitter.API.Authorize(TW_CONSUMER_KEY, TW_CONSUMER_SECRET, (bool _success, Twitter.AccessTokenResponse _response) =>
				{
					// Success needs a true result, a response and a non-empty user ID; anything
					// else goes to Failed.
					if( _success && _response != null && string.IsNullOrEmpty(_response.UserId) == false )
					{
						Succeeded(eProvider.TWITTER, _response.UserId, _response.Token, _response.TokenSecret, _response.ScreenName);
					}
					else
					{
						Failed(eProvider.TWITTER);
					}
				});
				break;

			default:
				// Providers other than Facebook and Twitter fail at once.
				Failed(_provider);
				break;
			}
		}

		private void LoginFacebook()
		{
			FB.Login(FB_SCOPE, (_result) =>
			{
				if( FB.IsLoggedIn )
				{
					// Facebook has no token secret, so an empty string is passed in its place.
					Succeeded(eProvider.FACEBOOK, FB.UserId, FB.AccessToken, string.Empty, FB.UserName);
				}
				else
				{
					Failed(eProvider.FACEBOOK);
				}
			});
		}

		private void Succeeded(eProvider _provider, string _user_id, string _token, string _token_secret, string _display_name)
		{
			// A null token, secret or name is replaced with an empty string, so handlers get
			// non-null text. Without a handler, the result is dropped.
			if( OnLoginSucceeded != null ) OnLoginSucceeded(_provider, _user_id, _token ?? string.Empty, _token_secret ?? string.Empty, _display_name ?? string.Empty);
		}

		private void Failed(eProvider _provider)
		{
			if( OnLoginFailed != null ) OnLoginFailed(_provider);
		}

		//============================================================
		// アイコン取得
		// この版ではSNSのプロフィール画像を取りに行かないので、画像なし(null)で返す
		//============================================================
		public void GetIcon(eProvider _provider, string _user_id, string _token, string _token_secret, eIconSize _size, OnGetIconEndEvent _on_end)
		{
			// The callback runs synchronously and passes back the same user ID.
			if( _on_end != null ) _on_end(_provider, null, _user_id);
		}

		// 期限切れのアイコンキャッシュ解放（保持しているアイコンが無いので何もしない）
		public void UnloadExpiredCache()
		{
		}
	}
}
