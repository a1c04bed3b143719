/*
 * Declares a WCF service contract for OAuth tokens. It covers starting an authorization request,
 * creating tokens by client-credential or password grant, handling the responses that come back,
 * and listing providers and tokens. It also covers refreshing or resetting an existing token.
 * Create and start methods address a token by providerId and tokenName, while refresh and reset
 * take a tokenId.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace Decisions.OAuth
{
    [ServiceContract]
    public interface IOAuthTokenService
    {
        //start token refresh process 
        //returns requestToken if OAuthVersion is OAuth1x
        //returns url redirection link if OAuthVersion is OAuth2
        //additionalValues are specified as a string using this pattern: name1=value1&name2=value2&name3=value3
        [OperationContract]
        string StartTokenRequestAndGetAuthLink(
            string providerId, 
            string tokenName, 
            string resourceIdentifier,
            string scope,
            string additionalValues,
            string overrideResponseType
        );

        /// <summary>
        /// CreateClientCredentialsToken and CreatePasswordGrantToken share their leading
        /// parameters; the password variant adds userName and password before additionalValues.
        /// </summary>
        [OperationContract]
        void CreateClientCredentialsToken(
            string providerId,
            string tokenName,
            string resourceIdentifier,
            string scope,
            string clientId,
            string clientSecret,
            string additionalValues
        );

        [OperationContract]
        void CreatePasswordGrantToken(
            string providerId,
            string tokenName,
            string resourceIdentifier,
            string scope,
            string clientId,
            string clientSecret,
            string userName,
            string password,
            string additionalValues
        );

        /// <summary>
        /// ProcessTokenResponse takes one opaque string, whereas ProcessManuallyEnteredResponse
        /// names the provider and token and can override the consumer key and secret.
        /// </summary>
        [OperationContract]
        void ProcessTokenResponse(String tokenResponseData);

        [OperationContract]
        void ProcessManuallyEnteredResponse(String providerId, String tokenName, String data,String overrideConsumerKey, String overrideConsumerSecret );

        [OperationContract]
        OAuthProvider[] GetAllProviders();

        [OperationContract]
        OAuthToken[] GetAllTokens();

        /// <summary>
        /// RefreshAccessToken is the only operation here that takes an AbstractUserContext, and it
        /// returns a String.
        /// </summary>
        [OperationContract]
        String RefreshAccessToken( AbstractUserContext user, String tokenId );

        /// <summary>
        /// The Reset methods mirror the Create methods but identify an existing token by tokenId
        /// instead of providerId and tokenName.
        /// </summary>
        [OperationContract]
        void ResetClientCredentialsToken(
           string tokenId,
           string resourceIdentifier,
           string scope,
           string clientId,
           string clientSecret,
           string additionalValues
       );

        [OperationContract]
        void ResetPasswordGrantToken(
            string tokenId,
            string resourceIdentifier,
            string scope,
            string clientId,
            string clientSecret,
            string userName,
            string password,
            string additionalValues
        );
    }
}
