/*
 * SameSite cookie modes; the default value is None, because Unspecified is set to -1.
 */
namespace TorveNor.ServiceLayer
{
    public enum SameSiteCookieMode
    {
        Unspecified = -1,
        None = 0,
        Lax = 1,
        Strict = 2,
    }
}
