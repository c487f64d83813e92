// Stand-in of the Twitter OAuth plug-in: the response types and the sign-in (no network; it ends cancelled unless a test or the Player's --sns-account has set an account).
using System;

namespace Twitter
{
	public class RequestTokenResponse { }

	public class AccessTokenResponse
	{
		public string Token;
		public string TokenSecret;
		public string UserId;
		public string ScreenName;
	}

	public class UserShowResponse { }

	public static class API
	{
		static AccessTokenResponse s_test_account;

		// The whole sign-in (request token, the user's consent in the browser, access token), answered at once:
		// the account a test has set, else (false, null) as when the user cancels.
		public static void Authorize(string _consumer_key, string _consumer_secret, Action<bool, AccessTokenResponse> _callback)
		{
			AccessTokenResponse response = null;
			if (s_test_account != null) {
				response = new AccessTokenResponse { Token = s_test_account.Token, TokenSecret = s_test_account.TokenSecret, UserId = s_test_account.UserId, ScreenName = s_test_account.ScreenName };
			}
			if (_callback != null) {
				_callback(response != null, response);
			}
		}

		// For tests only: the account the next sign-ins get (null id: sign-ins are cancelled again).
		public static void SetAccountForTest(string _user_id, string _screen_name, string _token, string _token_secret)
		{
			s_test_account = _user_id == null ? null : new AccessTokenResponse { UserId = _user_id, ScreenName = _screen_name, Token = _token, TokenSecret = _token_secret };
		}
	}
}
