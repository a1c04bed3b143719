/*
 * Read-only view of REST authentication settings. It holds the AuthType selector and TLS options
 * with a PFX client certificate and its password. It also carries basic or static-token
 * credentials with an optional custom Authorization header tag, a signed OAuth1 consumer key,
 * initial token data, and a second PFX file name and password.
 */
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    public interface IRestServiceAuthConfig
    {
        RestServiceAuthType AuthType { get; }
        bool IgnoreCertificateErrors { get; }
        bool SslMutualAuthentication { get; }
        FileData PfxCertificate { get; }
        string MutualAuthPfxPassword { get; }
        
        bool PreAuthenticateRequest { get; }
        bool UseStaticBasicCreds { get; }
        string Username { get; }
        string Password { get; }
        bool UseCustomTagInAuthorizationHeader { get; }
        string CustomTagForAuthorizationHeader { get; }
        bool UseStaticTokenId { get; }
        string TokenId { get; }

        bool UseSignedOAuth1 { get; }
        string ConsumerKey { get; }
        
        string InitialTokenData { get; }

        string PfxFilename { get; }
        string PfxPassword { get; }
    }
}
