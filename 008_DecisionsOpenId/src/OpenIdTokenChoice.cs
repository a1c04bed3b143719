/*
 * Selects which returned token, identity or access, supplies the user's identifying claim.
 */
namespace Decisions.OpenId
{
    public enum OpenIdTokenChoice
    {
        id_token,
        access_token
    }
}
