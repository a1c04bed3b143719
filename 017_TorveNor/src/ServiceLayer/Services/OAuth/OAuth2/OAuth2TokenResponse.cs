using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.OAuth.OAuth2
{
    /// <summary>
    /// The JSON body an OAuth 2 token endpoint answers with; the member names are the JSON names.
    /// </summary>
    [DataContract]
    public class OAuth2TokenResponse
    {
        [DataMember]
        public string access_token { get; set; }

        [DataMember]
        public string refresh_token { get; set; }

        [DataMember]
        public string token_type { get; set; }

        [DataMember]
        public string scope { get; set; }

        [DataMember]
        public string signature { get; set; }

        [DataMember]
        public string instance_url { get; set; }

        [DataMember]
        public string issued_at { get; set; }

        /// <summary>
        /// The access token, under the name the Facebook service uses.
        /// </summary>
        public string Token
        {
            get { return access_token; }
            set { access_token = value; }
        }

        /// <summary>
        /// When the access token expires, for endpoints that give its lifetime; null otherwise.
        /// </summary>
        [DataMember]
        public System.DateTime? Exprires { get; set; }
    }
}
