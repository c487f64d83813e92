/*
 * Twitter callback signatures for request token, access token, user lookup and tweet posting, each
 * starting with a success flag.
 */
namespace Twitter
{
	public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
	public delegate void PostTweetCallback(bool success);
	public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
	public delegate void UserShowCallback(bool success, UserShowResponse response);
}
