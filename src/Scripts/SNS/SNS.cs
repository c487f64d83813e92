/*
 * Shared SNS types: callback signatures for login, logout and icon download results, each tagged
 * with the provider, plus icon sizes and the provider list.
 */
using UnityEngine;

namespace SNS
{
	public delegate void OnGetIconEndEvent(eProvider _provider, Texture2D _texture, string _user_id);
	public delegate void OnLoginFailedEvent(eProvider _provider);
	/// <summary>
	/// On success the callback receives the user id, the token and token secret, and the display
	/// name.
	/// </summary>
	public delegate void OnLoginSucceededEvent(eProvider _provider, string _user_id, string _token, string _token_secret, string _display_name);
	public delegate void OnLogoutFailedEvent(eProvider _provider);
	public delegate void OnLogoutSucceededEvent(eProvider _provider);

	public enum eIconSize
	{
		SMALL,
		MEDIUM,
		LARGE,
	}

	public enum eProvider
	{
		NONE,
		FACEBOOK,
		TWITTER,
	}
}
