/*
 * Names which token an email or alternate claim is read from.
 */
namespace Decisions.OpenId
{
    public enum OpenIdTokenChoice
    {
        id_token,
        access_token
    }
}
