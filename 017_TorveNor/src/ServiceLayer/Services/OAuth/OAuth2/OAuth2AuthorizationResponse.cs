using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Web;

namespace TorveNor.ServiceLayer.Services.OAuth.OAuth2
{
    /// <summary>
    /// What an OAuth 2 provider sends back to the redirect address after the user's consent: the
    /// authorization code and state, or the error and its description when consent was refused.
    /// </summary>
    [DataContract]
    public class OAuth2AuthorizationResponse
    {
        public OAuth2AuthorizationResponse()
        {
        }

        /// <summary>
        /// Reads the response from the query string of the redirect address ("?code=...&amp;state=...").
        /// </summary>
        public OAuth2AuthorizationResponse(string query)
        {
            NameValueCollection values = HttpUtility.ParseQueryString(query ?? string.Empty);
            Code = values["code"];
            State = values["state"];
            Error = values["error"];
            ErrorDescription = values["error_description"];
        }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string State { get; set; }

        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public string ErrorDescription { get; set; }

        /// <summary>
        /// True when the provider granted a code.
        /// </summary>
        public bool IsAuthorized
        {
            get { return string.IsNullOrEmpty(Error) && !string.IsNullOrEmpty(Code); }
        }
    }
}
