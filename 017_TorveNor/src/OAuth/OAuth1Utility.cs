using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Decisions.OAuth;
using TorveNor.Data.ORMapper;

namespace TorveNor.OAuth
{
    /// <summary>
    /// Calls made with an OAuth 1.0a access token: each request is signed with HMAC-SHA1 from the
    /// provider's consumer key and secret and the token's key and secret, and the signature goes in
    /// the Authorization header.
    /// </summary>
    public static class OAuth1Utility
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The body of the response as text, read to the end and closed.
        /// </summary>
        public static string GetStringFromWebResponse(WebResponse response)
        {
            if (response == null)
                return null;
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Sends a signed request and returns the response body. postData (form encoded, for POST)
        /// and queryString ("a=1&amp;b=2") are signed with the request; a verifier, when given, is
        /// sent as oauth_verifier. A response that is not a success throws with its body.
        /// </summary>
        public static string oAuthWebRequest(string method, string url, string verifier, string postData, OAuthToken token, string queryString = null)
        {
            if (token == null)
                throw new ArgumentNullException("token");
            OAuthProvider provider = new ORM<OAuthProvider>().Fetch(token.ProviderId);
            if (provider == null)
                throw new BusinessRuleException("OAuth provider " + token.ProviderId + " of token " + token.EntityName + " was not found");

            var oauthParameters = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "oauth_consumer_key", provider.DefaultConsumerKey ?? string.Empty },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() },
                { "oauth_version", "1.0" }
            };
            if (!string.IsNullOrEmpty(token.TokenData))
                oauthParameters["oauth_token"] = token.TokenData;
            if (!string.IsNullOrEmpty(verifier))
                oauthParameters["oauth_verifier"] = verifier;

            // Query and form values are signed together with the oauth values.
            List<KeyValuePair<string, string>> signedParameters = oauthParameters.ToList();
            signedParameters.AddRange(ParseParameters(queryString));
            signedParameters.AddRange(ParseParameters(postData));

            string normalizedParameters = string.Join("&", signedParameters
                .Select(p => new KeyValuePair<string, string>(Encode(p.Key), Encode(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            string signatureBase = method.ToUpperInvariant() + "&" + Encode(url) + "&" + Encode(normalizedParameters);
            string signingKey = Encode(provider.DefaultConsumerSecretKey ?? string.Empty) + "&" + Encode(token.TokenSecretData ?? string.Empty);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(signingKey)))
            {
                oauthParameters["oauth_signature"] = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
            }

            string requestUrl = string.IsNullOrEmpty(queryString) ? url : url + (url.Contains("?") ? "&" : "?") + queryString;
            using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), requestUrl))
            {
                request.Headers.TryAddWithoutValidation("Authorization", "OAuth " + string.Join(", ", oauthParameters.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\"")));
                if (postData != null && !string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase))
                    request.Content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");

                using (HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                        throw new BusinessRuleException("OAuth request to " + url + " failed with " + (int)response.StatusCode + " " + response.ReasonPhrase + ": " + body);
                    return body;
                }
            }
        }

        private static IEnumerable<KeyValuePair<string, string>> ParseParameters(string encoded)
        {
            if (string.IsNullOrEmpty(encoded))
                yield break;
            foreach (string pair in encoded.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                yield return new KeyValuePair<string, string>(Uri.UnescapeDataString(key.Replace('+', ' ')), Uri.UnescapeDataString(value.Replace('+', ' ')));
            }
        }

        /// <summary>
        /// Percent-encoding of RFC 3986, which OAuth signatures require.
        /// </summary>
        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
