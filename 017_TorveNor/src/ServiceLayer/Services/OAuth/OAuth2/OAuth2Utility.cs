/*
 * Builds and sends OAuth 2 token requests and authenticated HTTP calls. GetAccessToken,
 * GetAccessTokenWithClientCredentials, GetAccessTokenWithPassword and RefreshAccessToken each
 * resolve a token endpoint through GetTokenRequestUrl or GetTokenRefreshUrl and form-encode a
 * body. They post it with HttpPost and no Authorization header, read the reply through
 * OAuth1Utility.GetStringFromWebResponse, and map its JSON onto a new OAuthToken. For providers
 * with a dynamic base URL, the endpoint host comes from the query string of the token's stored
 * authorization redirect. HttpPost and HttpGetWithMethod also act as general helpers: they add a
 * tag-plus-TokenData Authorization header and turn HTTP error responses into LoggedException
 * carrying the response body.
 */
using Decisions.OAuth;
using Newtonsoft.Json;
using System;

using System.Linq;
using System.Net;
using System.Web;
using System.Text;
using System.IO;

namespace TorveNor.ServiceLayer.Services.OAuth.OAuth2
{
    public static class OAuth2Utility
    {
        /// <summary>
        /// The body is sent with POST unless overrideMethod is given, and as form content unless
        /// overrideContentType is given. timeout is in seconds, and zero or less keeps the request
        /// default. A null token means no Authorization header, which is how every token-endpoint
        /// call below uses it. The caller receives the open WebResponse and is responsible for
        /// disposing it.
        /// </summary>
        public static WebResponse HttpPost(string URI, string postData, OAuthToken token, string overrideMethod = null, string overrideContentType = null, int timeout = 0, string AuthTag = "OAuth", bool checkForErrorResponse = true)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(URI);

            if (timeout > 0)
            {
                // Converts seconds to milliseconds, so timeout 30 becomes 30000.
                req.Timeout = timeout * 1000;
            }

            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] data = encoding.GetBytes(postData);

            if (!String.IsNullOrEmpty(overrideMethod))
            {
                req.Method = overrideMethod;
            }
            else
            {
                req.Method = "POST";
            }
            
            if (!String.IsNullOrEmpty(overrideContentType))
            {
                req.ContentType = overrideContentType;
            }
            else
            {
                req.ContentType = "application/x-www-form-urlencoded";
            }

            if (token != null)
            {
                // The header value is AuthTag, a space, then TokenData, the same string
                // GetOAuth2HeaderValue builds.
                req.Headers.Add("Authorization: " + AuthTag + " " + token.TokenData);
            }

            // ContentLength must be set before the request stream is opened. The body is fully
            // written and the stream closed before GetResponse sends the request.
            req.ContentLength = data.Length;
            using (Stream stream = req.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            try
            {
                WebResponse response = req.GetResponse();
                if (response == null)
                {
                    return null;
                }

                return response;
            }
            catch (WebException ex)
            {
                // With error handling turned off, the original WebException, including its
                // Response, reaches the caller unchanged.
                if (!checkForErrorResponse)
                    throw;
                
                // An error body is read as code page 1252 and appended to the exception message,
                // so a 400 from a token endpoint shows the provider's error text. A WebException
                // without a response, such as a timeout, is rethrown as is.
                Encoding enc = System.Text.Encoding.GetEncoding(1252);
                if (ex.Response != null)
                {
                    StreamReader loResponseStream = new StreamReader(ex.Response.GetResponseStream(), enc);
                    string Response = loResponseStream.ReadToEnd();
                    throw new LoggedException($"{ex.Message} {Response}");
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// This is the GET form of HttpGetWithMethod, passing a null method.
        /// </summary>
        public static WebResponse HttpGet(string URI, string Parameters, OAuthToken token, int timeout = 0, string AuthTag = "OAuth", bool checkForErrorResponse = true)
        {
            return HttpGetWithMethod(URI, Parameters, token, null, timeout, AuthTag, checkForErrorResponse);
        }

        /// <summary>
        /// Sends a request without a body, using GET when method is null or empty. Unlike HttpPost,
        /// token must not be null, because its TokenData is read unconditionally for the
        /// Authorization header.
        /// </summary>
        public static WebResponse HttpGetWithMethod(string URI, string Parameters, OAuthToken token, string method, int timeout = 0, string AuthTag = "OAuth", bool checkForErrorResponse = true)
        {
            WebRequest req = WebRequest.Create(URI);

            if (timeout > 0)
            {
                req.Timeout = timeout * 1000;
            }

            if (String.IsNullOrEmpty(method))
            {
                req.Method = "GET";
            }
            else
            {
                LogConstants.HTTP_REST_STEPS.Debug("USing override HTTP METHOD = {0}", method);
                req.Method = method;
            }

            req.Headers.Add("Authorization: " + AuthTag + " " + token.TokenData);
            // Headers are enumerated only when debug logging is on, and the Authorization value is
            // replaced by asterisks in the log.
            if (LogConstants.HTTP_REST_STEPS.IsDebugEnabled)
            {
                foreach (string key in req.Headers.AllKeys)
                    LogConstants.HTTP_REST_STEPS.Debug("Header - {0} = {1}", key, String.Equals(key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "********" : req.Headers[key]);
            }

            try
            {
                WebResponse response = req.GetResponse();
                if (response == null)
                {
                    return null;
                }

                return response;
            }
            catch (WebException ex)
            {
                if (!checkForErrorResponse)
                    throw;

   
                Encoding enc = System.Text.Encoding.GetEncoding(1252);
                if (ex.Response != null)
                {
                    StreamReader loResponseStream = new StreamReader(ex.Response.GetResponseStream(), enc);
                    string Response = loResponseStream.ReadToEnd();
                    // Here the exception message is only the response body, without the
                    // WebException message that HttpPost prepends.
                    throw new LoggedException(Response);
                }
                else
                    throw;
            }
        }
        /// <summary>
        /// Exchanges the authorization code held in TokenSecretData for tokens. code_verifier is
        /// sent only when VerifierText is set. These values are URL-encoded before they are
        /// appended.
        /// </summary>
        internal static OAuthToken GetAccessToken(OAuthProvider prv, OAuthToken oAuthToken)
        {

            // For a dynamic-base provider, this needs oAuthToken.FullAuthorizationResponse to hold
            // the redirect URL.
            string requestURL = GetTokenRequestUrl(prv, oAuthToken);
            StringBuilder builder = new StringBuilder();
            builder.Append("code=" + System.Web.HttpUtility.UrlEncode(oAuthToken.TokenSecretData) + "&");
            builder.Append("grant_type=authorization_code&");
            if (!string.IsNullOrEmpty(oAuthToken.VerifierText))
            {
                builder.Append("code_verifier=" + System.Web.HttpUtility.UrlEncode(oAuthToken.VerifierText) + "&");
            }
            builder.Append("client_id=").Append(System.Web.HttpUtility.UrlEncode(prv.DefaultConsumerKey)).Append("&");
            builder.Append("client_secret=").Append(System.Web.HttpUtility.UrlEncode(prv.DefaultConsumerSecretKey)).Append("&");
            builder.Append("redirect_uri=").Append(System.Web.HttpUtility.UrlEncode(prv.OAuth2CallbackURL));

            // The client id and secret travel in the form body. The token argument is null, so
            // HttpPost adds no Authorization header.
            string response = TorveNor.OAuth.OAuth1Utility.GetStringFromWebResponse(OAuth2Utility.HttpPost(requestURL, builder.ToString(), null, null, null));

            // The result keeps the entity name, the code and the authorization response, so a
            // later RefreshAccessToken can rebuild a dynamic refresh URL from them.
            return ParseAccessTokenString(response, oAuthToken.EntityName, oAuthToken.TokenSecretData, prv.ProviderId, oAuthToken.FullAuthorizationResponse);

        }

        private static string GetDynamicBaseApi(OAuthProvider prv, OAuthToken oAuthToken)
        {
            if (oAuthToken == null || String.IsNullOrEmpty(oAuthToken.FullAuthorizationResponse))
            {
                throw new LoggedException("Failed to get base API URL from the response. No Full Authorization Response. Make sure you use Authorization Code OAuth flow");
            }

            string uri = oAuthToken.FullAuthorizationResponse;
            int pos = uri.IndexOf('?');
            if (pos == -1)
            {
                throw new LoggedException("No query string found in response");
            }

            var queryString = HttpUtility.ParseQueryString(uri.Substring(pos+1));

            string loginApiUrl = queryString[prv.DynamicBaseUrlFieldName];
            if (loginApiUrl == null)
            {
                throw new LoggedException("Failed to get base API URL from the response. No " + prv.DynamicBaseUrlFieldName + " field in OAuthToken.FullAuthorizationResponse. ");
            }

            return loginApiUrl;
        }

        private static string GetTokenRequestUrl(OAuthProvider prv, OAuthToken oAuthToken)
        {
            if (prv.UseDynamicBaseUrl)
            {
                return $"{GetDynamicBaseApi(prv, oAuthToken).TrimEnd('/')}/{prv.TokenRequestRelativeUrl.TrimStart('/')}";
            }
            else
            {
                return prv.TokenRequestURL;
            }
        }

        /// <summary>
        /// Resolution order: with a dynamic base, TokenRefreshRelativeUrl is used, falling back to
        /// TokenRequestRelativeUrl when empty. Without one, TokenRefreshURL is used, or
        /// TokenRequestURL when that is empty.
        /// </summary>
        private static string GetTokenRefreshUrl(OAuthProvider prv, OAuthToken oAuthToken)
        {
            if (prv.UseDynamicBaseUrl)
            {
                string dynamicBaseApiUrl = GetDynamicBaseApi(prv, oAuthToken);
                string tokenRefreshRelativeUrl = !String.IsNullOrEmpty(prv.TokenRefreshRelativeUrl) ? prv.TokenRefreshRelativeUrl : prv.TokenRequestRelativeUrl;

                return $"{dynamicBaseApiUrl.TrimEnd('/')}/{tokenRefreshRelativeUrl.TrimStart('/')}";
            }

            if (!string.IsNullOrEmpty(prv.TokenRefreshURL))
            {
                return prv.TokenRefreshURL;
            }

            return prv.TokenRequestURL;
        }

        /// <summary>
        /// resource and scope are sent only when non-empty. additionalValues is appended raw after
        /// an '&amp;', so it must already be form-encoded, for example "audience=x". The URL is
        /// resolved with a null token, so a provider with UseDynamicBaseUrl set makes
        /// GetDynamicBaseApi throw.
        /// </summary>
        internal static OAuthToken GetAccessTokenWithClientCredentials(OAuthProvider prv, string clientId, string clientSecret, string resourceIdentifier,
            string scope, string tokenName, string additionalValues)
        {
            string requestURL = GetTokenRequestUrl(prv, null);
            StringBuilder builder = new StringBuilder();
            builder.Append("grant_type=client_credentials&");
            if (!string.IsNullOrEmpty(resourceIdentifier))
            {
                builder.Append("resource=").Append(System.Web.HttpUtility.UrlEncode(resourceIdentifier)).Append("&");
            }
            
            if (!string.IsNullOrEmpty(scope))
            {
                builder.Append("scope=").Append(System.Web.HttpUtility.UrlEncode(scope)).Append("&");
            }

            builder.Append("client_id=").Append(System.Web.HttpUtility.UrlEncode(clientId)).Append("&");
            builder.Append("client_secret=").Append(System.Web.HttpUtility.UrlEncode(clientSecret));
            if (!String.IsNullOrEmpty(additionalValues))
                builder.Append("&" + additionalValues);

            string response = TorveNor.OAuth.OAuth1Utility.GetStringFromWebResponse(OAuth2Utility.HttpPost(requestURL, builder.ToString(), null, null, null));

            // This grant has no code and no authorization redirect, so both are stored empty. As a
            // result, refreshing this token on a dynamic-base provider would also throw in
            // GetDynamicBaseApi.
            return ParseAccessTokenString(response, tokenName, "", prv.ProviderId, "");
        }
        /// <summary>
        /// Unlike the client-credentials grant, client_secret is optional here and left out when
        /// empty. resource and scope are likewise sent only when present. The username and password
        /// are encoded, while additionalValues is appended raw and must already be form-encoded.
        /// </summary>
        internal static OAuthToken GetAccessTokenWithPassword(OAuthProvider prv, string clientId, string clientSecret, string resourceIdentifier, 
            string scope, string tokenName, string userName, string password, string additionalValues)
        {
            string requestURL = GetTokenRequestUrl(prv, null);
            StringBuilder builder = new StringBuilder();
            builder.Append("grant_type=password&");
            builder.Append("client_id=").Append(System.Web.HttpUtility.UrlEncode(clientId)).Append("&");
            if (!string.IsNullOrEmpty(clientSecret))
            {
                builder.Append("client_secret=").Append(System.Web.HttpUtility.UrlEncode(clientSecret)).Append("&");
            }

            if (!string.IsNullOrEmpty(resourceIdentifier))
            {
                builder.Append("resource=").Append(System.Web.HttpUtility.UrlEncode(resourceIdentifier)).Append("&");
            }

            if (!string.IsNullOrEmpty(scope))
            {
                builder.Append("scope=").Append(System.Web.HttpUtility.UrlEncode(scope)).Append("&");
            }

            builder.Append("username=").Append(System.Web.HttpUtility.UrlEncode(userName)).Append("&");
            builder.Append("password=").Append(System.Web.HttpUtility.UrlEncode(password));
            if (!String.IsNullOrEmpty(additionalValues))
                builder.Append("&" + additionalValues);

            string response = TorveNor.OAuth.OAuth1Utility.GetStringFromWebResponse(OAuth2Utility.HttpPost(requestURL, builder.ToString(), null, null, null));

            return ParseAccessTokenString(response, tokenName, "", prv.ProviderId, "");

        }
        /// <summary>
        /// Deserializes the JSON reply into OAuth2TokenResponse, whose snake_case properties match
        /// the standard token fields. The raw reply is stored in FullAccessTokenResponse, and the
        /// supplied name, code and redirect are copied alongside it.
        /// </summary>
        private static OAuthToken ParseAccessTokenString(string response, string tokenName, string tokenSecretData, string providerId, string fullAuthorizationResponse)
        {
            OAuth2TokenResponse tokenResponse = JsonConvert.DeserializeObject<OAuth2TokenResponse>(response);
            return new OAuthToken()
            {
                EntityName = tokenName,
                TokenData = tokenResponse.access_token,
                RefreshData = tokenResponse.refresh_token,
                Signature = tokenResponse.signature,
                OAuthVersion = OAuthVersion.OAuth2,
                InstanceUrl = tokenResponse.instance_url,
                IssuedAt = tokenResponse.issued_at,
                ProviderId = providerId,
                TokenSecretData = tokenSecretData,
                FullAccessTokenResponse = response,
                FullAuthorizationResponse = fullAuthorizationResponse
            };
        }

        /// <summary>
        /// Builds a refresh_token grant with the provider's default client credentials against
        /// GetTokenRefreshUrl. The old token is not changed; a new OAuthToken is returned.
        /// </summary>
        internal static OAuthToken RefreshAccessToken(OAuthProvider prv, OAuthToken oAuthToken)
        {
            string requestURL = GetTokenRefreshUrl(prv, oAuthToken);
            StringBuilder builder = new StringBuilder();
            builder.Append("code=" + System.Web.HttpUtility.UrlEncode(oAuthToken.TokenSecretData) + "&");
            builder.Append("grant_type=refresh_token&");
            builder.Append("client_id=").Append(System.Web.HttpUtility.UrlEncode(prv.DefaultConsumerKey)).Append("&");
            builder.Append("client_secret=").Append(System.Web.HttpUtility.UrlEncode(prv.DefaultConsumerSecretKey)).Append("&");

            // When UrlEncodeRefreshData is false, the refresh token is inserted as is, so it must
            // already be valid inside a form body.
            if (prv.UrlEncodeRefreshData)
                builder.Append("refresh_token=").Append(System.Web.HttpUtility.UrlEncode(oAuthToken.RefreshData));
            else
                builder.Append("refresh_token=").Append(oAuthToken.RefreshData);

            string response = TorveNor.OAuth.OAuth1Utility.GetStringFromWebResponse(HttpPost(requestURL, builder.ToString(), null, null, null));
            
            OAuth2TokenResponse tokenResponse = JsonConvert.DeserializeObject<OAuth2TokenResponse>(response);
                        
            // Name, code and authorization response carry over from the old token. RefreshData
            // comes from the new response, or stays the old one when the provider returns no
            // refresh token.
            return new OAuthToken()
            {
                EntityName = oAuthToken.EntityName,
                TokenData = tokenResponse.access_token,
                RefreshData = string.IsNullOrEmpty(tokenResponse.refresh_token) ? oAuthToken.RefreshData : tokenResponse.refresh_token,
                Signature = tokenResponse.signature,
                OAuthVersion = OAuthVersion.OAuth2,
                InstanceUrl = tokenResponse.instance_url,
                IssuedAt = tokenResponse.issued_at,
                ProviderId = prv.ProviderId,
                TokenSecretData = oAuthToken.TokenSecretData,
                FullAccessTokenResponse = response,
                FullAuthorizationResponse = oAuthToken.FullAuthorizationResponse
            };
        }

        /// <summary>
        /// Builds an Authorization header value, for example tokenData "abc" with tag "Bearer"
        /// gives "Bearer abc".
        /// </summary>
        public static string GetOAuth2HeaderValue(string tokenData, string tag = "OAuth")
        {
            return tag + " " + tokenData;
        }
    }
}
