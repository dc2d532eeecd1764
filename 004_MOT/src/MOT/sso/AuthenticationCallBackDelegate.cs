/*
 * Callback type carrying an authentication outcome as username, profile, session token and error
 * strings.
 */
namespace MOT.sso
{
    public delegate void AuthenticationCallBackDelegate(string username, string profile, string sessionToken, string error);
}
