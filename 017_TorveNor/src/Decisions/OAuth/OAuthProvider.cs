/*
 * Defines the stored record of an OAuth provider. The class attributes map it to the
 * oauth_provider table through the ORM, restrict it to the OAuth providers folder and mark it
 * writable and exportable, and DataContract serializes it. Each setting is a private field marked
 * ORMField and WritableValue, which is the stored column, behind a DataMember property. That
 * property's PropertyClassification places it in the Provider Information group of the property
 * grid at the given order. Reading or writing a property only touches its field: nothing here
 * validates URLs or checks that the settings fit the chosen version.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.OAuth
{
    /// <summary>
    /// A provider of OAuth tokens, kept in the providers folder: the consumer key and secret the
    /// platform is registered with and the URLs of the provider's token endpoints. With
    /// UseDynamicBaseUrl the endpoints are relative to a base URL that the authorization response
    /// names in DynamicBaseUrlFieldName.
    /// </summary>
    [DataContract]
    [ORMEntity("oauth_provider")]
    [RestrictEntityFolder(OAuthConstants.OAUTH_PROVIDERS_FOLDER)]
    [Writable]
    [Exportable]
    public class OAuthProvider : AbstractFolderEntity
    {
        /// <summary>
        /// The primary key of the stored row. Its property is hidden from the grid but is still a
        /// DataMember, so serialized and exported providers keep their identity.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string providerId;

        [DataMember]
        [PropertyHidden]
        public string ProviderId
        {
            get { return providerId; }
            set { providerId = value; }
        }

        /// <summary>
        /// Stored as the enum value; a provider created without setting it holds the enum's
        /// default.
        /// </summary>
        [ORMField]
        [WritableValue]
        private OAuthVersion oAuthVersion;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "OAuth Version", 0)]
        public OAuthVersion OAuthVersion
        {
            get { return oAuthVersion; }
            set { oAuthVersion = value; }
        }

        /// <summary>
        /// The consumer key and secret are plain ORM columns with no converter, unlike the token
        /// text fields of OAuthToken, which name TextFieldConverter.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string defaultConsumerKey;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Default Consumer Key", 1)]
        public string DefaultConsumerKey
        {
            get { return defaultConsumerKey; }
            set { defaultConsumerKey = value; }
        }

        [ORMField]
        [WritableValue]
        private string defaultConsumerSecretKey;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Default Consumer Secret Key", 2)]
        public string DefaultConsumerSecretKey
        {
            get { return defaultConsumerSecretKey; }
            set { defaultConsumerSecretKey = value; }
        }

        /// <summary>
        /// Null until set, like every string setting here; the bulk-copy reader writes such a null
        /// as DBNull.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string oAuth2CallbackURL;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Callback URL", 3)]
        public string OAuth2CallbackURL
        {
            get { return oAuth2CallbackURL; }
            set { oAuth2CallbackURL = value; }
        }

        /// <summary>
        /// The absolute token endpoint; in the dynamic base URL mode the class description places
        /// the endpoints under a base URL instead.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string tokenRequestURL;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Token Request URL", 4)]
        public string TokenRequestURL
        {
            get { return tokenRequestURL; }
            set { tokenRequestURL = value; }
        }

        [ORMField]
        [WritableValue]
        private string authorizeURL;

        /// <summary>
        /// Where the user grants access: OAuth 2 sends the user here for an authorization code,
        /// OAuth 1.x for the verifier of a request token.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Authorize URL", 4)]
        public string AuthorizeURL
        {
            get { return authorizeURL; }
            set { authorizeURL = value; }
        }

        [ORMField]
        [WritableValue]
        private string requestTokenURL;

        /// <summary>
        /// OAuth 1.x only: where the request token is got before the user authorizes it. The token
        /// request URL is then where it is exchanged for the access token.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Request Token URL (OAuth 1.x)", 4)]
        public string RequestTokenURL
        {
            get { return requestTokenURL; }
            set { requestTokenURL = value; }
        }

        [ORMField]
        [WritableValue]
        private string tokenRefreshURL;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Token Refresh URL", 5)]
        public string TokenRefreshURL
        {
            get { return tokenRefreshURL; }
            set { tokenRefreshURL = value; }
        }

        /// <summary>
        /// A bool column, so a provider where this is never set stores false.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool urlEncodeRefreshData;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "URL Encode Refresh Data", 6)]
        public bool UrlEncodeRefreshData
        {
            get { return urlEncodeRefreshData; }
            set { urlEncodeRefreshData = value; }
        }

        /// <summary>
        /// False by default, so a new provider uses the absolute URLs above until this is switched
        /// on.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool useDynamicBaseUrl;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Use Dynamic Base URL", 7)]
        public bool UseDynamicBaseUrl
        {
            get { return useDynamicBaseUrl; }
            set { useDynamicBaseUrl = value; }
        }

        /// <summary>
        /// Holds a field name, not a URL; nothing here requires it to be set when UseDynamicBaseUrl
        /// is on.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string dynamicBaseUrlFieldName;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Dynamic Base URL Field Name", 8)]
        public string DynamicBaseUrlFieldName
        {
            get { return dynamicBaseUrlFieldName; }
            set { dynamicBaseUrlFieldName = value; }
        }

        /// <summary>
        /// Not a complete address on its own: it is relative to the base URL named in the
        /// authorization response.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string tokenRequestRelativeUrl;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Token Request Relative URL", 9)]
        public string TokenRequestRelativeUrl
        {
            get { return tokenRequestRelativeUrl; }
            set { tokenRequestRelativeUrl = value; }
        }

        /// <summary>
        /// Follows the same rule as the token request path and is taken relative to the dynamic
        /// base URL.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string tokenRefreshRelativeUrl;

        [DataMember]
        [PropertyClassification(new string[] { "Provider Information" }, "Token Refresh Relative URL", 10)]
        public string TokenRefreshRelativeUrl
        {
            get { return tokenRefreshRelativeUrl; }
            set { tokenRefreshRelativeUrl = value; }
        }
    }
}
