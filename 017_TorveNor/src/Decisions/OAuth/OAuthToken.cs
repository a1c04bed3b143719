/*
 * Defines the stored record of one OAuth token. Like OAuthProvider, it maps to an ORM table (here
 * oauth_token), is restricted to the tokens folder, and is writable, exportable and
 * DataContract-serialized. Each value is a private ORMField and WritableValue field behind a
 * DataMember property. Only the version, instance URL and issue time appear in the property grid;
 * the token material, verifier, signature and raw responses are hidden but still serialized.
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
    /// A token got from an OAuth provider, kept in the tokens folder. For OAuth 1.x TokenData and
    /// TokenSecretData are the token and its secret; for OAuth 2 TokenData is the access token,
    /// RefreshData the refresh token and TokenSecretData the authorization code it was got with.
    /// </summary>
    [DataContract]
    [ORMEntity("oauth_token")]
    [RestrictEntityFolder(OAuthConstants.OAUTH_TOKENS_FOLDER)]
    [Writable]
    [Exportable]
    public class OAuthToken : AbstractFolderEntity
    {
        /// <summary>
        /// The token's own primary key. ProviderId below is a plain column holding the key of the
        /// OAuthProvider it belongs to, and no reference between them is enforced here.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string tokenId;

        [DataMember]
        [PropertyHidden]
        public string TokenId
        {
            get { return tokenId; }
            set { tokenId = value; }
        }

        [ORMField]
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
        /// Stored with the token itself, so the token's version is known without loading its
        /// provider.
        /// </summary>
        [ORMField]
        [WritableValue]
        private OAuthVersion oAuthVersion;

        [DataMember]
        [PropertyClassification(new string[] { "Token Information" }, "OAuth Version", 1)]
        public OAuthVersion OAuthVersion
        {
            get { return oAuthVersion; }
            set { oAuthVersion = value; }
        }

        /// <summary>
        /// The token values and the two raw responses name TextFieldConverter. The ORM therefore
        /// passes them through that converter when binding, as the bulk-copy reader does with
        /// ConvertParameterValue; the shorter fields use the default mapping.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string tokenData;

        [DataMember]
        [PropertyHidden]
        public string TokenData
        {
            get { return tokenData; }
            set { tokenData = value; }
        }

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string tokenSecretData;

        [DataMember]
        [PropertyHidden]
        public string TokenSecretData
        {
            get { return tokenSecretData; }
            set { tokenSecretData = value; }
        }

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string refreshData;

        [DataMember]
        [PropertyHidden]
        public string RefreshData
        {
            get { return refreshData; }
            set { refreshData = value; }
        }

        [ORMField]
        [WritableValue]
        private string verifierText;

        [DataMember]
        [PropertyHidden]
        public string VerifierText
        {
            get { return verifierText; }
            set { verifierText = value; }
        }

        [ORMField]
        [WritableValue]
        private string signature;

        [DataMember]
        [PropertyHidden]
        public string Signature
        {
            get { return signature; }
            set { signature = value; }
        }

        [ORMField]
        [WritableValue]
        private string instanceUrl;

        [DataMember]
        [PropertyClassification(new string[] { "Token Information" }, "Instance Url", 7)]
        public string InstanceUrl
        {
            get { return instanceUrl; }
            set { instanceUrl = value; }
        }

        /// <summary>
        /// Kept as a string: nothing here parses it into a date, so whatever format arrives is
        /// stored unchanged.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string issuedAt;

        [DataMember]
        [PropertyClassification(new string[] { "Token Information" }, "Issued At", 8)]
        public string IssuedAt
        {
            get { return issuedAt; }
            set { issuedAt = value; }
        }

        /// <summary>
        /// Keeps the full response text alongside the separate token fields, so values that have no
        /// column of their own are still stored.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string fullAccessTokenResponse;

        [DataMember]
        [PropertyHidden]
        public string FullAccessTokenResponse
        {
            get { return fullAccessTokenResponse; }
            set { fullAccessTokenResponse = value; }
        }

        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string fullAuthorizationResponse;

        [DataMember]
        [PropertyHidden]
        public string FullAuthorizationResponse
        {
            get { return fullAuthorizationResponse; }
            set { fullAuthorizationResponse = value; }
        }
    }
}
