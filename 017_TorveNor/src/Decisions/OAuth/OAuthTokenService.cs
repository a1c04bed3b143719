using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.OAuth;
using TorveNor.ServiceLayer.Services.OAuth.OAuth2;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.OAuth
{
    /// <summary>
    /// Gets, keeps and refreshes OAuth tokens. A token being got is stored at once under its name
    /// in the tokens folder and completed when the provider's response comes back: for OAuth 2
    /// the portal's callback hands the redirect URL to ProcessTokenResponse (its state is the token
    /// id), for OAuth 1.x the user enters the verifier (ProcessManuallyEnteredResponse).
    /// </summary>
    public class OAuthTokenService : IOAuthTokenService
    {
        private static readonly ORM<OAuthProvider> providerORM = new ORM<OAuthProvider>();
        private static readonly ORM<OAuthToken> tokenORM = new ORM<OAuthToken>();

        public string StartTokenRequestAndGetAuthLink(string providerId, string tokenName, string resourceIdentifier, string scope,
            string additionalValues, string overrideResponseType)
        {
            OAuthProvider provider = GetProvider(providerId);
            if (string.IsNullOrWhiteSpace(tokenName))
                throw new BusinessRuleException("A token name is required");

            OAuthToken token = GetTokenByName(providerId, tokenName) ?? NewToken(provider, tokenName);
            token.OAuthVersion = provider.OAuthVersion;

            if (provider.OAuthVersion == OAuthVersion.OAuth1x)
            {
                if (string.IsNullOrEmpty(provider.RequestTokenURL))
                    throw new BusinessRuleException("OAuth provider " + provider.EntityName + " has no request token URL");

                // The request token is signed with the consumer key alone; "oob" asks for a
                // verifier the user copies, when no callback is set.
                token.TokenData = null;
                token.TokenSecretData = null;
                string postData = "oauth_callback=" + Uri.EscapeDataString(string.IsNullOrEmpty(provider.OAuth2CallbackURL) ? "oob" : provider.OAuth2CallbackURL);
                if (!string.IsNullOrEmpty(additionalValues))
                    postData += "&" + additionalValues;
                NameValueCollection response = HttpUtility.ParseQueryString(OAuth1Utility.oAuthWebRequest("POST", provider.RequestTokenURL, null, postData, token));
                token.TokenData = response["oauth_token"];
                token.TokenSecretData = response["oauth_token_secret"];
                if (string.IsNullOrEmpty(token.TokenData))
                    throw new BusinessRuleException("OAuth provider " + provider.EntityName + " returned no request token");
                tokenORM.Store(token);
                return token.TokenData;
            }

            if (string.IsNullOrEmpty(provider.AuthorizeURL))
                throw new BusinessRuleException("OAuth provider " + provider.EntityName + " has no authorize URL");

            // The token is stored before the user leaves, so the callback finds it by its id in
            // the state value. No PKCE verifier is used, so none may be sent with the code.
            token.VerifierText = null;
            tokenORM.Store(token);

            StringBuilder link = new StringBuilder(provider.AuthorizeURL);
            link.Append(provider.AuthorizeURL.Contains("?") ? "&" : "?");
            link.Append("response_type=").Append(HttpUtility.UrlEncode(string.IsNullOrEmpty(overrideResponseType) ? "code" : overrideResponseType));
            link.Append("&client_id=").Append(HttpUtility.UrlEncode(provider.DefaultConsumerKey));
            link.Append("&redirect_uri=").Append(HttpUtility.UrlEncode(provider.OAuth2CallbackURL));
            link.Append("&state=").Append(HttpUtility.UrlEncode(token.TokenId));
            if (!string.IsNullOrEmpty(scope))
                link.Append("&scope=").Append(HttpUtility.UrlEncode(scope));
            if (!string.IsNullOrEmpty(resourceIdentifier))
                link.Append("&resource=").Append(HttpUtility.UrlEncode(resourceIdentifier));
            // Given form encoded, as "prompt=consent&access_type=offline".
            if (!string.IsNullOrEmpty(additionalValues))
                link.Append("&").Append(additionalValues);
            return link.ToString();
        }

        public void CreateClientCredentialsToken(string providerId, string tokenName, string resourceIdentifier, string scope,
            string clientId, string clientSecret, string additionalValues)
        {
            OAuthProvider provider = GetProvider(providerId);
            OAuthToken received = OAuth2Utility.GetAccessTokenWithClientCredentials(provider, clientId, clientSecret, resourceIdentifier, scope, tokenName, additionalValues);
            StoreReceived(provider, tokenName, received);
        }

        public void CreatePasswordGrantToken(string providerId, string tokenName, string resourceIdentifier, string scope,
            string clientId, string clientSecret, string userName, string password, string additionalValues)
        {
            OAuthProvider provider = GetProvider(providerId);
            OAuthToken received = OAuth2Utility.GetAccessTokenWithPassword(provider, clientId, clientSecret, resourceIdentifier, scope, tokenName, userName, password, additionalValues);
            StoreReceived(provider, tokenName, received);
        }

        /// <summary>
        /// The provider's redirect after the user granted access: its state names the token, its
        /// code is exchanged for the access token. An error in the redirect throws with its text.
        /// </summary>
        public void ProcessTokenResponse(string tokenResponseData)
        {
            if (string.IsNullOrEmpty(tokenResponseData))
                throw new ArgumentNullException("tokenResponseData");

            NameValueCollection query = ParseResponse(tokenResponseData);
            if (!string.IsNullOrEmpty(query["error"]))
                throw new BusinessRuleException("OAuth provider refused the token: " + query["error"] + " " + query["error_description"]);

            if (!string.IsNullOrEmpty(query["oauth_token"]) && !string.IsNullOrEmpty(query["oauth_verifier"]))
            {
                // OAuth 1.x callback: the request token names the token.
                OAuthToken pending = tokenORM.Fetch().FirstOrDefault(t => t.OAuthVersion == OAuthVersion.OAuth1x && t.TokenData == query["oauth_token"]);
                if (pending == null)
                    throw new BusinessRuleException("No OAuth token is waiting for request token " + query["oauth_token"]);
                CompleteOAuth1(GetProvider(pending.ProviderId), pending, query["oauth_verifier"]);
                return;
            }

            string state = query["state"];
            OAuthToken token = string.IsNullOrEmpty(state) ? null : tokenORM.Fetch(state);
            if (token == null)
                throw new BusinessRuleException("No OAuth token is waiting for this response");
            if (string.IsNullOrEmpty(query["code"]))
                throw new BusinessRuleException("The OAuth response holds no authorization code");

            token.TokenSecretData = query["code"];
            token.FullAuthorizationResponse = tokenResponseData;
            OAuthProvider provider = GetProvider(token.ProviderId);
            CopyReceived(OAuth2Utility.GetAccessToken(provider, token), token);
            tokenORM.Store(token);
        }

        /// <summary>
        /// A response the user copied from the provider: for OAuth 1.x the verifier of the request
        /// token, for OAuth 2 the authorization code or the whole redirect URL. The override key
        /// and secret replace the provider's for this exchange (OAuth 2).
        /// </summary>
        public void ProcessManuallyEnteredResponse(string providerId, string tokenName, string data, string overrideConsumerKey, string overrideConsumerSecret)
        {
            OAuthProvider provider = GetProvider(providerId);
            OAuthToken token = GetTokenByName(providerId, tokenName);
            if (token == null)
                throw new BusinessRuleException("No OAuth token named " + tokenName + " is waiting for a response");
            if (string.IsNullOrWhiteSpace(data))
                throw new BusinessRuleException("The response is empty");

            if (provider.OAuthVersion == OAuthVersion.OAuth1x)
            {
                // Requests are signed with the stored provider's consumer key, so another one
                // cannot be used here.
                if (!string.IsNullOrEmpty(overrideConsumerKey) || !string.IsNullOrEmpty(overrideConsumerSecret))
                    throw new BusinessRuleException("OAuth 1.x tokens are got with the provider's consumer key and secret");
                CompleteOAuth1(provider, token, data.Trim());
                return;
            }

            string code = data.Trim();
            if (code.Contains("code="))
            {
                token.FullAuthorizationResponse = code;
                code = ParseResponse(code)["code"];
            }
            token.TokenSecretData = code;

            if (!string.IsNullOrEmpty(overrideConsumerKey))
                provider.DefaultConsumerKey = overrideConsumerKey;
            if (!string.IsNullOrEmpty(overrideConsumerSecret))
                provider.DefaultConsumerSecretKey = overrideConsumerSecret;
            CopyReceived(OAuth2Utility.GetAccessToken(provider, token), token);
            tokenORM.Store(token);
        }

        public OAuthProvider[] GetAllProviders()
        {
            return providerORM.Fetch();
        }

        public OAuthToken[] GetAllTokens()
        {
            return tokenORM.Fetch();
        }

        /// <summary>
        /// Gets a new OAuth 2 access token with the refresh token and returns it. OAuth 1.x tokens
        /// do not expire and are returned as they are.
        /// </summary>
        public string RefreshAccessToken(AbstractUserContext user, string tokenId)
        {
            OAuthToken token = GetToken(tokenId);
            if (token.OAuthVersion == OAuthVersion.OAuth1x)
                return token.TokenData;

            OAuthProvider provider = GetProvider(token.ProviderId);
            CopyReceived(OAuth2Utility.RefreshAccessToken(provider, token), token);
            tokenORM.Store(token);
            return token.TokenData;
        }

        public void ResetClientCredentialsToken(string tokenId, string resourceIdentifier, string scope, string clientId, string clientSecret, string additionalValues)
        {
            OAuthToken token = GetToken(tokenId);
            OAuthProvider provider = GetProvider(token.ProviderId);
            CopyReceived(OAuth2Utility.GetAccessTokenWithClientCredentials(provider, clientId, clientSecret, resourceIdentifier, scope, token.EntityName, additionalValues), token);
            tokenORM.Store(token);
        }

        public void ResetPasswordGrantToken(string tokenId, string resourceIdentifier, string scope, string clientId, string clientSecret,
            string userName, string password, string additionalValues)
        {
            OAuthToken token = GetToken(tokenId);
            OAuthProvider provider = GetProvider(token.ProviderId);
            CopyReceived(OAuth2Utility.GetAccessTokenWithPassword(provider, clientId, clientSecret, resourceIdentifier, scope, token.EntityName, userName, password, additionalValues), token);
            tokenORM.Store(token);
        }

        private static void CompleteOAuth1(OAuthProvider provider, OAuthToken token, string verifier)
        {
            if (string.IsNullOrEmpty(provider.TokenRequestURL))
                throw new BusinessRuleException("OAuth provider " + provider.EntityName + " has no token request URL");

            string body = OAuth1Utility.oAuthWebRequest("POST", provider.TokenRequestURL, verifier, null, token);
            NameValueCollection response = HttpUtility.ParseQueryString(body);
            if (string.IsNullOrEmpty(response["oauth_token"]))
                throw new BusinessRuleException("OAuth provider " + provider.EntityName + " returned no access token");

            token.TokenData = response["oauth_token"];
            token.TokenSecretData = response["oauth_token_secret"];
            token.VerifierText = verifier;
            token.FullAccessTokenResponse = body;
            tokenORM.Store(token);
        }

        private static OAuthProvider GetProvider(string providerId)
        {
            OAuthProvider provider = string.IsNullOrEmpty(providerId) ? null : providerORM.Fetch(providerId);
            if (provider == null)
                throw new BusinessRuleException("OAuth provider " + providerId + " was not found");
            return provider;
        }

        private static OAuthToken GetToken(string tokenId)
        {
            OAuthToken token = string.IsNullOrEmpty(tokenId) ? null : tokenORM.Fetch(tokenId);
            if (token == null)
                throw new BusinessRuleException("OAuth token " + tokenId + " was not found");
            return token;
        }

        private static OAuthToken GetTokenByName(string providerId, string tokenName)
        {
            return tokenORM.Fetch().FirstOrDefault(t => t.ProviderId == providerId && t.EntityName == tokenName);
        }

        private static OAuthToken NewToken(OAuthProvider provider, string tokenName)
        {
            return new OAuthToken
            {
                TokenId = Guid.NewGuid().ToString(),
                EntityName = tokenName,
                ProviderId = provider.ProviderId,
                OAuthVersion = provider.OAuthVersion,
                EntityFolderID = OAuthConstants.OAUTH_TOKENS_FOLDER
            };
        }

        /// <summary>
        /// A token of that name is replaced in place; otherwise the received one is stored as new.
        /// </summary>
        private static void StoreReceived(OAuthProvider provider, string tokenName, OAuthToken received)
        {
            OAuthToken token = GetTokenByName(provider.ProviderId, tokenName) ?? NewToken(provider, tokenName);
            CopyReceived(received, token);
            tokenORM.Store(token);
        }

        private static void CopyReceived(OAuthToken received, OAuthToken token)
        {
            token.OAuthVersion = received.OAuthVersion;
            token.TokenData = received.TokenData;
            token.RefreshData = received.RefreshData;
            token.Signature = received.Signature;
            token.InstanceUrl = received.InstanceUrl;
            token.IssuedAt = received.IssuedAt;
            token.TokenSecretData = received.TokenSecretData;
            token.FullAccessTokenResponse = received.FullAccessTokenResponse;
            token.FullAuthorizationResponse = received.FullAuthorizationResponse;
        }

        private static NameValueCollection ParseResponse(string response)
        {
            // A redirect URL carries the values in its query (or, for implicit grants, fragment).
            int start = response.IndexOfAny(new[] { '?', '#' });
            return HttpUtility.ParseQueryString(start < 0 ? response : response.Substring(start + 1).Replace('#', '&'));
        }
    }
}
