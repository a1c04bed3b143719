/*
 * Enumerates credential modes; each member carries a Description attribute giving a readable
 * label, such as UserId/PW for UserId.
 */
using System.ComponentModel;

namespace ZalvoVia.Mvc.Host.Models
{
    public enum Credential
    {
        [Description("Login")]
        Login, 
        [Description("UserId/PW")]
        UserId, 
        [Description("Named Session")]
        NamedSession, 
        [Description("Guest")]
        Guest,
        [Description("Current User Authentication")]
        AuthId,
        [Description("SessionId")]
        SessionId
    }
}
