/*
 * Six ways a user account can be authenticated, local or external.
 */
namespace TorveNor.ServiceLayer.Services.Accounts
{
    public enum UserAuthenticationType
    {
        ActiveDirectory,
        Password,
        Facebook,
        SAML,
        OpenID,
        RepositorySSO
    }
}
