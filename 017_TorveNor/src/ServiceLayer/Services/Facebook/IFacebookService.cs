/*
 * WCF contract for signing in with Facebook through OAuth2. A caller builds an authorization URI
 * for a FacebookPermission scope and state, reads the response URI, exchanges the authorization
 * code for an access token, then fetches the user with that token.
 */
using System;
using System.ServiceModel;

using TorveNor.ServiceLayer;
using TorveNor.Utilities.Logging;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Facebook.GraphApi;
using TorveNor.ServiceLayer.Services.OAuth.OAuth2;

namespace TorveNor.ServiceLayer.Services.Facebook
{
    


    [ServiceContract]
    public interface IFacebookService : IAuthenticatedService
    {
        #region Auth

        [OperationContract]
        Uri GetAuthorizationUri(string redirectUrl, FacebookPermission scope, string state);

        [OperationContract]
        OAuth2AuthorizationResponse ProcessAuthorizationResponse(Uri responseUri);

        [OperationContract]
        Uri GetTokenUri(string redirectUrl, string authorizationCode, string state);

        [OperationContract]
        OAuth2TokenResponse GetAccessToken(string redirectUri, string authorizaitonCode, string state);

        /// <summary>
        /// Only this overload has OperationContract, so the two-argument GetUser below is not part
        /// of the WCF contract.
        /// </summary>
        [OperationContract]
        User GetUser(string accessToken);

        #endregion Auth
        #region User

        // Pulls some information about the gievn user from the graph API
        User GetUser(string identifier, string accessToken);

        #endregion User
    }
}
