/*
 * Gets an access token for an application from Azure Active Directory through the client
 * credentials grant. GetDaemonToken builds an authentication context from the authority URL, pairs
 * the client id with the app key, and asks for a token for the given resource. A token error comes
 * back as a descriptive string, not as an exception.
 */
using System;
using TorveNor;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using System.Threading.Tasks;
using TorveNor.Design.Flow;

namespace Decisions.AzureServices
{
    [AutoRegisterMethodsOnClass(true, "Integration/Azure/Authentication")]
    public class AzureIdentitySteps
    {
        /// <summary>
        /// An empty resource falls back to the client id, so the token is issued for the
        /// application itself.
        /// </summary>
        public string GetDaemonToken(AzureServiceCredentials credentials, string resource)
        {
            AuthenticationContext authContext = GetAuthContext(credentials);
            ClientCredential clientCredential = new ClientCredential(credentials.ClientId, credentials.AppKey);
            if (String.IsNullOrEmpty(resource))
            {
                resource = credentials.ClientId;
            }
            return GetToken(authContext, clientCredential, resource);
        }

        private static AuthenticationContext GetAuthContext(AzureServiceCredentials credentials)
        {
            AuthenticationContext authContext = null;

            // A null or empty authority is rejected before any network call is made.
            if (String.IsNullOrEmpty(credentials.AuthorityUrl))
            {
                throw new BusinessRuleException("No Authority URL Specified in Step");
            } else
            {
                authContext = new AuthenticationContext(credentials.AuthorityUrl);
            }

            return authContext;
        }

        private static string GetToken(AuthenticationContext authContext, ClientCredential clientCredential, string resource)
        {
            try
            {
                Task<AuthenticationResult> authResult = authContext.AcquireTokenAsync(resource, clientCredential);
                // GetAwaiter().GetResult() blocks until the token arrives and rethrows the
                // original exception rather than an AggregateException.
                return authResult.GetAwaiter().GetResult().AccessToken;

            }
            catch (AdalException exceptionAdal)
            {                
                // Only ADAL errors are caught here, and the caller receives this text in place of
                // a token; other exceptions propagate.
                return string.Format("An error occurred while acquiring a token\nTime: {0}\nError: {1}\nRetry: Not Implemented\n",
                DateTime.Now.ToString(),
                exceptionAdal.ToString());
            }

        }
    }
}
