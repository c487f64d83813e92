// Stand-in of the Facebook SDK for Unity: FB, the sign-in state (no network; a login ends cancelled unless a test or the Player's --sns-account has set an account).
using System;

public static class FB
{
	static string s_test_user_id;
	static string s_test_user_name;
	static string s_test_access_token;
	static DateTime s_test_expires_at;

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; } = "";
	public static string UserName { get; private set; } = "";
	public static string AccessToken { get; private set; } = "";
	// UTC
	public static DateTime AccessTokenExpiresAt { get; private set; } = DateTime.MinValue;

	public static void Init(Action _on_init_complete)
	{
		if (_on_init_complete != null) {
			_on_init_complete();
		}
	}

	// Answers at once: the account a test has set, else cancelled by the user.
	public static void Login(string _scope, Action<FBResult> _callback)
	{
		if (s_test_user_id != null) {
			IsLoggedIn = true;
			UserId = s_test_user_id;
			UserName = s_test_user_name;
			AccessToken = s_test_access_token;
			AccessTokenExpiresAt = s_test_expires_at;
		}
		if (_callback != null) {
			_callback(new FBResult());
		}
	}

	// For tests only: the account the next logins sign in to (null id: logins are cancelled again).
	public static void SetAccountForTest(string _user_id, string _user_name, string _access_token, DateTime _expires_at_utc)
	{
		s_test_user_id = _user_id;
		s_test_user_name = _user_name;
		s_test_access_token = _access_token;
		s_test_expires_at = _expires_at_utc;
	}
}

public class FBResult { }
