/*
 * Lists three ways to log in: password, Facebook credentials, or session ID.
 */
namespace ZalvoVia.Security.Security
{
    public enum LoginMode
    {
        PasswordCredentials,
        FacebookCredentials,
        SessionID
    }
}
