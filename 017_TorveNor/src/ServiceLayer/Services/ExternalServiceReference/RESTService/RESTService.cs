/*
 * Holds the persisted settings for an external REST service attached to a folder: base URL, URL
 * variable encoding, authentication mode and credentials, client certificate and extra HTTP
 * headers. Each property setter stores its backing field and raises PropertyChanged. Setting the
 * URL also sends a test GET request and publishes the outcome through PingResult. Validation
 * combines the shared auth checks with checks on the URL and on duplicate variable names. The
 * entity actions and the static callbacks open an editor on a blended context provider and store
 * the service as the ExtensionData of a new or existing Folder through DynamicORM.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    /// <summary>
    /// Each CategoryClassification groups the editor properties by its category text, and the
    /// number orders the groups. Basic Authentication and OAuth share position 30.
    /// </summary>
    [ORMEntity, Writable]
    [DataContract]
    [Exportable]
    [ExtensionForType(typeof(Folder.Folder))]
    [CategoryClassification(0, "Service Definition")]
    [CategoryClassification(10, "Service Definition [Advanced]")]
    [CategoryClassification(20, "Authentication")]
    [CategoryClassification(30, "Basic Authentication")]
    [CategoryClassification(30, "OAuth")]
    [CategoryClassification(40, "SSL Mutual Authentication")]
    public class RESTService : AbstractEntityExtensionData, IValidationSource, IRestServiceAuthConfig, INotifyPropertyChanged, IWritable
    {
        /// <summary>
        /// These strings must stay identical to the CategoryClassification literals on the class,
        /// because each PropertyClassification refers to a group by its text.
        /// </summary>
        internal const string MAIN_CATEGORY = "Service Definition";
        internal const string ADVANCED_CATEGORY = "Service Definition [Advanced]";
        internal const string AUTH_CATEGORY = "Authentication";
        internal const string BASIC_AUTH_CATEGORY = "Basic Authentication";
        internal const string OAUTH_CATEGORY = "OAuth";
        internal const string MUTUAL_AUTH_CATEGORY = "SSL Mutual Authentication";

        /// <summary>
        /// Base URL, which may contain {Name} placeholders. Those placeholders become flow step
        /// inputs and are listed by VarsFromUrl.
        /// </summary>
        [ORMField(typeof(TextFieldConverter)), WritableValue]
        private string restServiceURL;

        [ORMField("token_encode_type"), WritableValue]
        private TokenEncodingType tokenEncodingType;

        [ORMField, WritableValue]
        private RestServiceAuthType authType;

        [ORMField("ignore_cert_errs"), WritableValue]
        private bool ignoreCertificateErrors;

        [ORMField("ssl_mutual_auth"), WritableValue]
        private bool sslMutualAuthentication;

        /// <summary>
        /// Holds the certificate after EncipherFileDataContents has run on it. The PfxCertificate
        /// getter deciphers it on every read.
        /// </summary>
        [ORMField(typeof(ORMBinaryFieldConverter)), WritableValue]
        private FileData pfxCertificate;

        /// <summary>
        /// Holds the output of HttpUtilities.EncipherString, not the password as typed. Read it
        /// through MutualAuthPfxPassword.
        /// </summary>
        [ORMField, WritableValue]
        private string mutualAuthPfxPassword;

        [ORMField, WritableValue]
        private bool preAuthenticateRequest;

        [ORMField, WritableValue]
        private bool useStaticBasicCreds;

        [ORMField, WritableValue]
        private string username;

        /// <summary>
        /// Unlike mutualAuthPfxPassword, this and pfxPassword are stored exactly as assigned, with
        /// no encipher step.
        /// </summary>
        [ORMField, WritableValue]
        private string password;

        [ORMField, WritableValue]
        private bool useCustomTagInAuthorizationHeader;

        [ORMField, WritableValue]
        private string customTagForAuthorizationHeader;

        [ORMField, WritableValue]
        private bool useStaticTokenId;

        [ORMField, WritableValue]
        private string tokenId;

        [ORMField, WritableValue]
        private bool useSignedOAuth1;

        [ORMField, WritableValue]
        private string consumerKey;

        [ORMField, WritableValue]
        private string initialTokenData;

        [ORMField, WritableValue]
        private string pfxFilename;

        [ORMField, WritableValue]
        private string pfxPassword;

        [ORMField, WritableValue]
        private bool showAdvanced;

        /// <summary>
        /// Persisted as serialized XML through ORMXmlSerializedFieldConverter. Headers whose
        /// UseConstantValue is false also supply variable names to the duplicate check in
        /// GetValidationIssues.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter)), WritableValue]
        private RestHttpHeader[] additionalHeaders;

        [DataMember]
        [PropertyClassification(10, "Service URL", MAIN_CATEGORY)]
        public string RestServiceUrl
        {
            get => restServiceURL;
            // The setter probes the new URL at once and waits for the result, so PingResult is
            // final when the setter returns. Listeners are told about the URL, PingResult and
            // VarsFromUrl, because the last one is derived from the URL.
            set {
                restServiceURL = value;

                // For a null or empty URL no request is sent. PingResult goes back to its initial
                // prompt text.
                if (string.IsNullOrEmpty(restServiceURL))
                {
                    PingResult = "(Change Service URL above)";
                    OnPropertyChanged(nameof(RestServiceUrl));
                    OnPropertyChanged(nameof(PingResult));
                    OnPropertyChanged(nameof(VarsFromUrl));
                    return;
                }

                // Raised before the request so a bound editor can show the waiting message while
                // the call is in progress.
                PingResult = "Waiting for response from " + restServiceURL;
                OnPropertyChanged(nameof(PingResult));

                try
                {
                    // Sends a GET with requestTimeout 2000 and keeps only the numeric status code.
                    // The response is closed right away because its body is never read.
                    HttpWebResponse response = HttpUtilities.CreateRequest(restServiceURL, "GET", requestTimeout: 2000).GetResponse() as HttpWebResponse;
                    int statusCode = (int)response.StatusCode;
                    response.Close();
                    PingResult = string.Format("Received a response ({0}) from {1}", statusCode, restServiceURL);
                }
                catch (WebException webEx)
                {
                    // A non-success HTTP status also arrives as a WebException that carries the
                    // server's response. A 404, for example, gives "Received a response (404) from
                    // …". When there is no response object, such as a failed connection, the code
                    // is left out and only "Received a response from …" is shown.
                    if(webEx.Status == WebExceptionStatus.Timeout)
                    {
                        PingResult = "Request timed out to " + restServiceURL;
                    }
                    else
                    {
                        int? statusCode = (int?)(webEx.Response as HttpWebResponse)?.StatusCode;
                        string statusCodeFormatted = statusCode == null ? "" : string.Format(" ({0})", statusCode);
                        PingResult = "Received a response" + statusCodeFormatted + " from " + restServiceURL;
                    }
                }
                catch (System.UriFormatException uriEx)
                {
                    // Raised when the text is not a valid absolute URI. The parser message is
                    // shown to the user in place of a status.
                    PingResult = "URL format error: " + uriEx.Message;
                }
                catch(System.Exception ex)
                {
                    // Any other failure is logged with the full exception text, and only a short
                    // pointer to the logs is shown.
                    LogConstants.HTTP_REST_STEPS.Warn("Unexpected error while pinging " + restServiceURL + ": " + ex.ToString());
                    PingResult = "Unexpected error during request. See logs for more details.";
                }

                OnPropertyChanged(nameof(RestServiceUrl));
                OnPropertyChanged(nameof(PingResult));
                OnPropertyChanged(nameof(VarsFromUrl));
            }
        }

        /// <summary>
        /// Not an ORM field, so it is only set by the URL setter and its initializer. The same text
        /// is used when the URL is emptied.
        /// </summary>
        [DataMember]
        [PropertyClassification(15, "Ping Result", MAIN_CATEGORY)]
        [ReadonlyEditor]
        [ExcludeInDescription]
        public string PingResult { get; set; } = "(Change Service URL above)";

        /// <summary>
        /// Fixed help text for the editor. The empty setter throws away any value assigned to it.
        /// </summary>
        [PropertyClassification(20, "Note", MAIN_CATEGORY)]
        [ReadonlyEditor]
        [ExcludeInDescription]
        public string Note
        {
            get => "Use {} to set URL variables that will be flow step inputs, like {PatientId}.  No spaces allowed.";
            set { }
        }

        [DataMember]
        [PropertyClassification(25, "Flow Step Variables from URL", MAIN_CATEGORY)]
        [ReadonlyEditor]
        [ExcludeInDescription]
        [PropertyHiddenByValue(nameof(VarsFromUrl), null, true)]
        public string VarsFromUrl
        {
            // Reads the brace placeholders again from the current URL on every get. For
            // "…/patients/{PatientId}/visits/{VisitId}" it returns "PatientId, VisitId".
            get
            {
                List<string> varNames = RestServiceMethodStep.GetVarNamesFromBraces(RestServiceUrl);
                // Returns null rather than an empty string when there are no placeholders. Null is
                // the value that the PropertyHiddenByValue attributes on this property and on
                // TokenEncodingType compare against.
                return varNames.Count == 0 ? null : string.Join(", ", varNames);
            }
            set { }
        }

        /// <summary>
        /// Chooses how values substituted into the URL's {} placeholders are encoded. It is shown
        /// under the same condition as VarsFromUrl.
        /// </summary>
        [DataMember]
        [PropertyClassification(40, "Encoding Type for {} Values Above", MAIN_CATEGORY)]
        [PropertyHiddenByValue(nameof(VarsFromUrl), null, true)]
        public TokenEncodingType TokenEncodingType
        {
            get => tokenEncodingType;
            set
            {
                tokenEncodingType = value;
                OnPropertyChanged(nameof(TokenEncodingType));
            }
        }
        
        /// <summary>
        /// Decides which group of credential properties is shown, through the PropertyHiddenByValue
        /// attributes, and which checks GetAuthConfigValidationIssues runs.
        /// </summary>
        [DataMember]
        [PropertyClassification(10, "Authentication", AUTH_CATEGORY)]
        [EnumEditor(SelectStringEditorType.RadioList, true)]
        public RestServiceAuthType AuthType
        {
            get => authType;
            set
            {
                authType = value;
                OnPropertyChanged(nameof(AuthType));
            }
        }

        [DataMember]
        [PropertyClassification(20, "Ignore Server Certificate Errors", AUTH_CATEGORY)]
        public bool IgnoreCertificateErrors
        {
            get => ignoreCertificateErrors;
            set
            {
                ignoreCertificateErrors = value;
                OnPropertyChanged(nameof(IgnoreCertificateErrors));
            }
        }

        [DataMember]
        [PropertyClassification(30, "Enable Mutual Authentication", AUTH_CATEGORY)]
        public bool SslMutualAuthentication
        {
            get => sslMutualAuthentication;
            set
            {
                sslMutualAuthentication = value;
                OnPropertyChanged(nameof(SslMutualAuthentication));
            }
        }

        [DataMember]
        [PropertyClassification(10, "P12/PFX Certificate", MUTUAL_AUTH_CATEGORY)]
        [BooleanPropertyHidden("SslMutualAuthentication", false)]
        public FileData PfxCertificate
        {
            // Returns the deciphered certificate. A null field gives null without calling
            // HttpUtilities.
            get
            {
                if (pfxCertificate == null)
                {
                    return null;
                }
                try
                {
                    // A new value is returned on each read, so callers always get the deciphered
                    // contents and the field stays enciphered.
                    return HttpUtilities.DecipherFileDataContents(pfxCertificate);
                }
                catch (System.Exception ex)
                {
                    LogConstants.INTEGRATIONS.Error(ex);
                    // If deciphering fails, the error is logged and the stored, still-enciphered
                    // data is returned in its place.
                    return pfxCertificate;
                }
            }
            set
            {
                if (value == null)
                {
                    pfxCertificate = null;
                }
                else
                {
                    // The instance passed in is the one stored and the one handed to
                    // EncipherFileDataContents. The method's result is not assigned back.
                    pfxCertificate = value;
                    HttpUtilities.EncipherFileDataContents(pfxCertificate);
                }
                OnPropertyChanged(nameof(PfxCertificate));
            }
        }
        
        [DataMember]
        [PropertyClassification(11, "P12/PFX Password", MUTUAL_AUTH_CATEGORY)]
        [PasswordText]
        [BooleanPropertyHidden("SslMutualAuthentication", false)]
        public string MutualAuthPfxPassword
        {
            get
            {
                if (mutualAuthPfxPassword == null)
                {
                    return null;
                }
                try
                {
                    // Same pattern as PfxCertificate. If deciphering fails, the error is logged
                    // and the stored enciphered text is returned.
                    return HttpUtilities.DecipherString(mutualAuthPfxPassword);
                }
                catch (System.Exception ex)
                {
                    LogConstants.INTEGRATIONS.Error(ex);
                    return mutualAuthPfxPassword;
                }
            }
            set
            {
                if (value == null)
                {
                    mutualAuthPfxPassword = null;
                }
                else
                {
                    // Null is kept as null so the getter can return null without trying to
                    // decipher it.
                    mutualAuthPfxPassword = HttpUtilities.EncipherString(value);
                }
                OnPropertyChanged(nameof(MutualAuthPfxPassword));
            }
        }

        [DataMember]
        [PropertyClassification(10, "Pre-Authenticate Request", BASIC_AUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.Basic, false)]
        public bool PreAuthenticateRequest
        {
            get => preAuthenticateRequest;
            set
            {
                preAuthenticateRequest = value;
                OnPropertyChanged(nameof(PreAuthenticateRequest));
            }
        }

        [DataMember]
        [PropertyClassification(20, "Use Static Credentials", BASIC_AUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.Basic, false)]
        public bool UseStaticBasicCreds
        {
            get => useStaticBasicCreds;
            set
            {
                useStaticBasicCreds = value;
                OnPropertyChanged(nameof(UseStaticBasicCreds));
            }
        }

        /// <summary>
        /// Hidden unless AuthType is Basic and UseStaticBasicCreds is set. Without static
        /// credentials, Username and Password are treated as step variables in GetValidationIssues.
        /// </summary>
        [DataMember]
        [PropertyClassification(21, "Username", BASIC_AUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.Basic, false)]
        [BooleanPropertyHidden("UseStaticBasicCreds", false)]
        public string Username
        {
            get => username;
            set
            {
                username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        [DataMember]
        [PropertyClassification(22, "Password", BASIC_AUTH_CATEGORY)]
        [PasswordText]
        [ExcludeInDescription]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.Basic, false)]
        [BooleanPropertyHidden("UseStaticBasicCreds", false)]
        public string Password
        {
            get => password;
            set
            {
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        [DataMember]
        [PropertyClassification(10, "Use Custom Tag in Auth Header (OAuth is Default)", OAUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.OAuth, false)]
        public bool UseCustomTagInAuthorizationHeader
        {
            get => useCustomTagInAuthorizationHeader;
            set
            {
                useCustomTagInAuthorizationHeader = value;
                OnPropertyChanged(nameof(UseCustomTagInAuthorizationHeader));
            }
        }

        [DataMember]
        [PropertyClassification(11, "Custom Tag for Auth Header", OAUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.OAuth, false)]
        [BooleanPropertyHidden("UseCustomTagInAuthorizationHeader", false)]
        public string CustomTagForAuthorizationHeader
        {
            get => customTagForAuthorizationHeader;
            set
            {
                customTagForAuthorizationHeader = value;
                OnPropertyChanged(nameof(CustomTagForAuthorizationHeader));
            }
        }

        [DataMember]
        [PropertyClassification(20, "Use Static OAuth Token", OAUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.OAuth, false)]
        public bool UseStaticTokenId
        {
            get => useStaticTokenId;
            set
            {
                useStaticTokenId = value;
                OnPropertyChanged(nameof(UseStaticTokenId));
            }
        }

        /// <summary>
        /// The chosen token is only checked when UseStaticTokenId is set. Otherwise "OAuth Token"
        /// becomes a step variable name.
        /// </summary>
        [DataMember]
        [PropertyClassification(21, "OAuth Token", OAUTH_CATEGORY)]
        [TokenPicker]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.OAuth, false)]
        [BooleanPropertyHidden("UseStaticTokenId", false)]
        public string TokenId
        {
            get => tokenId;
            set
            {
                tokenId = value;
                OnPropertyChanged(nameof(TokenId));
            }
        }

        /// <summary>
        /// Turns on the consumer key and PFX fields below. GetAuthConfigValidationIssues then
        /// requires ConsumerKey and PfxFilename.
        /// </summary>
        [DataMember]
        [PropertyClassification(30, "Direct OAuth1 Signed Request", OAUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.OAuth, false)]
        public bool UseSignedOAuth1
        {
            get => useSignedOAuth1;
            set
            {
                useSignedOAuth1 = value;
                OnPropertyChanged(nameof(UseSignedOAuth1));
            }
        }

        [DataMember]
        [PropertyClassification(31, "Consumer Key", OAUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.OAuth, false)]
        [BooleanPropertyHidden(nameof(UseSignedOAuth1), false)]
        public string ConsumerKey
        {
            get => consumerKey;
            set
            {
                consumerKey = value;
                OnPropertyChanged(nameof(ConsumerKey));
            }
        }

        [DataMember]
        [PropertyClassification(32, "Initial Token Data", OAUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.OAuth, false)]
        [BooleanPropertyHidden(nameof(UseSignedOAuth1), false)]
        public string InitialTokenData
        {
            get => initialTokenData;
            set
            {
                initialTokenData = value;
                OnPropertyChanged(nameof(InitialTokenData));
            }
        }

        [DataMember]
        [PropertyClassification(33, "PFX Filename", OAUTH_CATEGORY)]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.OAuth, false)]
        [BooleanPropertyHidden(nameof(UseSignedOAuth1), false)]
        public string PfxFilename
        {
            get => pfxFilename;
            set
            {
                pfxFilename = value;
                OnPropertyChanged(nameof(PfxFilename));
            }
        }

        [DataMember]
        [PropertyClassification(34, "PFX Password", OAUTH_CATEGORY)]
        [PasswordText]
        [PropertyHiddenByValue(nameof(AuthType), RestServiceAuthType.OAuth, false)]
        [BooleanPropertyHidden(nameof(UseSignedOAuth1), false)]
        public string PfxPassword
        {
            get => pfxPassword;
            set
            {
                pfxPassword = value;
                OnPropertyChanged(nameof(PfxPassword));
            }
        }

        [DataMember]
        [PropertyClassification(50, "Show Advanced Options", MAIN_CATEGORY)]
        public bool ShowAdvanced
        {
            get => showAdvanced;
            set
            {
                showAdvanced = value;
                OnPropertyChanged(nameof(ShowAdvanced));
            }
        }

        [DataMember]
        [PropertyClassification(10, "Additional HTTP Headers", ADVANCED_CATEGORY)]
        [BooleanPropertyHidden(nameof(ShowAdvanced), false)]
        public RestHttpHeader[] AdditionalHeaders
        {
            get => additionalHeaders;
            set
            {
                additionalHeaders = value;
                OnPropertyChanged(nameof(AdditionalHeaders));
            }
        }

        public override bool IsUserSettable => false;

        /// <summary>
        /// Collects the shared auth issues first, then a Warning for a missing base URL, then one
        /// Warning for each variable name that would be supplied more than once.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validations = new List<ValidationIssue>();

            validations.AddRange(GetAuthConfigValidationIssues(this));

            if (string.IsNullOrEmpty(RestServiceUrl))
            {
                validations.Add(new ValidationIssue(this, "Base URL not specified", "", BreakLevel.Warning, nameof(RestServiceUrl)));
            }
            

            // Gathers every name a flow step would have to supply, so a name that two sources
            // share can be found.
            List<string> varNamesToCheck = new List<string>();
            // Dynamic Basic credentials add "Username" and "Password". OAuth with neither a static
            // token nor signed OAuth1 adds "OAuth Token". A static or signed setup adds no auth
            // variables.
            if (AuthType == RestServiceAuthType.Basic && !UseStaticBasicCreds)
            {
                varNamesToCheck.Add(nameof(Username));
                varNamesToCheck.Add(nameof(Password));
            }
            else if (AuthType == RestServiceAuthType.OAuth && !UseStaticTokenId && !UseSignedOAuth1)
            {
                varNamesToCheck.Add("OAuth Token");
            }

            // Brace placeholders from the URL. Without a URL or placeholders this adds nothing.
            foreach(string v in RestServiceMethodStep.GetVarNamesFromBraces(RestServiceUrl))
            {
                varNamesToCheck.Add(v);
            }

            if(AdditionalHeaders != null)
            {
                // Only headers that take their value from a variable count. Constant headers take
                // part in no name clash.
                foreach(RestHttpHeader h in AdditionalHeaders.Where(x => !x.UseConstantValue))
                {
                    varNamesToCheck.Add(h.VariableName);
                }
            }

            // GroupBy uses default, case-sensitive string equality, so "userId" and "UserId" do
            // not count as a duplicate.
            foreach(var grp in varNamesToCheck.GroupBy(x => x))
            {
                int ct = grp.Count();
                if (ct > 1)
                {
                    // Sets the wording for the group. For Basic without static credentials and a
                    // URL containing {Username}, the count is 2 and the title ends "used for
                    // both." With three occurrences it ends "used for all 3.".
                    string allX = ct == 2 ? "both" : "all " + ct;
                    string validationTitle = string.Format("Variable '{0}' appears {1} times. (The same value will be used for {2}.)", new object[] { grp.Key, ct, allX });
                    // Unlike the other issues, this one names no property, because the clash spans
                    // several sources.
                    validations.Add(new ValidationIssue(this, validationTitle, "", BreakLevel.Warning));
                }
            }


            return validations.ToArray();
        }

        /// <summary>
        /// Works only through IRestServiceAuthConfig, so any other type with the same auth settings
        /// can be checked with the same rules. A missing Basic credential is a Warning. The OAuth
        /// and client certificate problems are Fatal.
        /// </summary>
        internal static ValidationIssue[] GetAuthConfigValidationIssues(IRestServiceAuthConfig authConfig)
        {
            List<ValidationIssue> validations = new List<ValidationIssue>();

            // Basic credentials are only checked when they are static. Dynamic ones come from step
            // variables.
            if(authConfig.AuthType == RestServiceAuthType.Basic)
            {
                if (authConfig.UseStaticBasicCreds)
                {
                    if (string.IsNullOrEmpty(authConfig.Username))
                    {
                        validations.Add(new ValidationIssue(authConfig, "Username not specified", "", BreakLevel.Warning, nameof(authConfig.Username)));
                    }

                    if (string.IsNullOrEmpty(authConfig.Password))
                    {
                        validations.Add(new ValidationIssue(authConfig, "Password not specified", "", BreakLevel.Warning, nameof(authConfig.Password)));
                    }
                }
            }
            else if(authConfig.AuthType == RestServiceAuthType.OAuth)
            {
                // The three OAuth checks are independent, so one configuration can raise several
                // Fatal issues at once.
                if (authConfig.UseStaticTokenId && string.IsNullOrEmpty(authConfig.TokenId))
                {
                    validations.Add(new ValidationIssue(authConfig, "No token chosen", "", BreakLevel.Fatal, nameof(authConfig.TokenId)));
                }

                if (authConfig.UseCustomTagInAuthorizationHeader && string.IsNullOrEmpty(authConfig.CustomTagForAuthorizationHeader))
                {
                    validations.Add(new ValidationIssue(authConfig, "No auth header tag specified", "", BreakLevel.Fatal, nameof(authConfig.CustomTagForAuthorizationHeader)));
                }

                if (authConfig.UseSignedOAuth1)
                {
                    if (string.IsNullOrEmpty(authConfig.ConsumerKey))
                    {
                        validations.Add(new ValidationIssue(authConfig, "No consumer key specified", "", BreakLevel.Fatal, nameof(authConfig.ConsumerKey)));
                    }

                    if (string.IsNullOrEmpty(authConfig.PfxFilename))
                    {
                        validations.Add(new ValidationIssue(authConfig, "No private key filename specified", "", BreakLevel.Fatal, nameof(authConfig.PfxFilename)));
                    }
                }
            }

            // Checked whatever AuthType is, since mutual TLS can be combined with any auth mode.
            if(authConfig.SslMutualAuthentication && authConfig.PfxCertificate == null)
            {
                validations.Add(new ValidationIssue(authConfig, "No client certificate specified", "Mutual authentication certificate is missing for this service", BreakLevel.Fatal, nameof(authConfig.PfxCertificate)));
            }

            return validations.ToArray();
        }

        /// <summary>
        /// Keeps the proposed actions and appends Add Method, Edit Service and Delete Service with
        /// Order 10, 20 and 30.
        /// </summary>
        public override BaseActionType[] GetEntityActions(BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>(proposedActions);
            // The new method's EntityFolderID is this service's EntityId, which places it under
            // the service folder. SaveRestMethod persists it.
            actions.Add(new EditObjectAction(typeof(RESTMethod), "Add Method to Service", "", "", "New REST Service Method", new RESTMethod
            {
                EntityFolderID = EntityId
            }, SaveRestMethod) { Order = 10 });

            // Edits this same instance through GetRESTServiceProvider. The callback then stores it
            // back onto its existing folder.
            actions.Add(new EditUserProviderAction("Edit Service", "", "", GetRESTServiceProvider(EntityId, this), EditRESTServiceCallback, null)
            {
                Order = 20,
                RefreshScope = ActionRefreshScope.Self,
                OkActionName = "SAVE INTEGRATION",
                CancelActionName = null
            });

            // Deletes through FolderService.Instance.Delete. The refresh scope covers the tree and
            // the owning folder, since the folder itself goes away.
            actions.Add(new YesNoAction("Delete Service", "", new InvokeServiceMethod(FolderService.Instance.Delete), "Delete Service", "Are you sure you want to delete this REST service and all its methods?")
            {
                Order = 30,
                RefreshScope = ActionRefreshScope.TreeAndOwningFolder
            });

            return actions.ToArray();
        }

        /// <summary>
        /// Anything that is not a RESTMethod, null included, is ignored without an error.
        /// </summary>
        void SaveRestMethod(AbstractUserContext userContext, object obj)
        {
            (obj as RESTMethod)?.Store();
        }


        /// <summary>
        /// Entry point for creation. It builds a new folder instead of loading the existing one.
        /// </summary>
        internal static void CreateRESTServiceCallback(IContextProvider sender)
        {
            EditRESTServiceCallback(sender, true);
        }

        internal static void EditRESTServiceCallback(IContextProvider sender)
        {
            EditRESTServiceCallback(sender, false);
        }

        /// <summary>
        /// Expects the blended provider built by GetRESTServiceProvider. Any other sender type
        /// returns without doing anything.
        /// </summary>
        static void EditRESTServiceCallback(IContextProvider sender, bool create)
        {
            RESTService rs = null;
            RESTServiceSetupData setupData = null;

            BlenderContextProvider blender = sender as BlenderContextProvider;
            if (blender == null)
                return;

            // If more than one provider targets the same type, the last one wins.
            foreach (IContextProvider provider in blender.GetProviders())
            {
                ReflectionContextProvider reflector = provider as ReflectionContextProvider;
                if (reflector != null)
                {
                    if (reflector.Target is RESTService)
                    {
                        rs = (RESTService)reflector.Target;
                    }
                    if (reflector.Target is RESTServiceSetupData)
                    {
                        setupData = (RESTServiceSetupData)reflector.Target;
                    }
                }
            }
            // Both the service and its setup data are needed. Without them there is no folder name
            // or parent to store.
            if (setupData == null || rs == null)
                throw new LoggedException("Couldn't find data in context provider");

            Folder.Folder folder;
            // A new folder gets its parent from the setup data and the RESTServiceFolderBehavior
            // type name as its behavior.
            if (create)
            {
                folder = new Folder.Folder();
                folder.EntityFolderID = setupData.ParentFolderId;
                folder.FolderBehaviorType = typeof(RESTServiceFolderBehavior).FullName;
            }
            else
            {
                // An edit must resolve to an existing Folder. Otherwise it stops with a
                // LoggedException that names the ExtensionId.
                folder = rs.GetEntity() as Folder.Folder;
                if (folder == null)
                {
                    throw new LoggedException("Folder not found for " + rs.ExtensionId);
                }
            }

            // The name typed in the setup data always replaces the folder name, for creation and
            // for edits alike.
            folder.EntityName = setupData.ServiceName;
            folder.ExtensionData = rs;

            // One Store writes the folder and the service attached as its ExtensionData.
            DynamicORM orm = new DynamicORM();
            orm.Store(folder);

            // Navigation comes only after Store, so the new folder exists when it is opened.
            if (create)
                NavigateCurrentSession.NavigateToFolder(folder.FolderID, null);
        }

        /// <summary>
        /// Pairs the service (a fresh one when rs is null) with setup data that
        /// EditRESTServiceCallback reads back. A folderId that is not a string gives a null
        /// ParentFolderId.
        /// </summary>
        internal static IContextProvider GetRESTServiceProvider(object folderId, RESTService rs = null)
        {
            BlenderContextProvider provider = new BlenderContextProvider();
            provider.AddProvider(new ReflectionContextProvider(rs ?? new RESTService()));
            // For a new service there is no entity yet, so ServiceName starts as null.
            provider.AddProvider(new ReflectionContextProvider(new RESTServiceSetupData
            {
                ParentFolderId = folderId as string,
                ServiceName = rs?.GetEntity()?.EntityName
            }));

            return provider;
        }

        /// <summary>
        /// Restores the backing fields straight from the stream, so no setter runs: there is no
        /// ping, enciphering or change notification.
        /// </summary>
        public void Read(ReadStream stream)
        {
            // Nothing is read unless "ShowAdvanced" is present. Inside the block each key is
            // optional, and a missing key leaves its field unchanged.
            if (stream.ContainsValue("ShowAdvanced"))
            {
                showAdvanced = stream.GetValue<bool>("ShowAdvanced");

                if (stream.ContainsValue("TokenEncodingType"))
                {
                    tokenEncodingType = stream.GetValue<TokenEncodingType>("TokenEncodingType");
                }

                if (stream.ContainsValue("AuthType"))
                {
                    authType = stream.GetValue<RestServiceAuthType>("AuthType");
                }

                if (stream.ContainsValue("IgnoreCertificateErrors"))
                {
                    ignoreCertificateErrors = stream.GetValue<bool>("IgnoreCertificateErrors");
                }

                if (stream.ContainsValue("PreAuthenticateRequest"))
                {
                    preAuthenticateRequest = stream.GetValue<bool>("PreAuthenticateRequest");
                }

                if (stream.ContainsValue("UseStaticBasicCreds"))
                {
                    useStaticBasicCreds = stream.GetValue<bool>("UseStaticBasicCreds");
                }

                if (stream.ContainsValue("Username"))
                {
                    username = stream.GetValue<string>("Username");
                }

                if (stream.ContainsValue("Password"))
                {
                    password = stream.GetValue<string>("Password");
                }

                if (stream.ContainsValue("UseCustomTagInAuthorizationHeader"))
                {
                    useCustomTagInAuthorizationHeader = stream.GetValue<bool>("UseCustomTagInAuthorizationHeader");
                }

                if (stream.ContainsValue("CustomTagForAuthorizationHeader"))
                {
                    customTagForAuthorizationHeader = stream.GetValue<string>("CustomTagForAuthorizationHeader");
                }

                if (stream.ContainsValue("UseStaticTokenId"))
                {
                    useStaticTokenId = stream.GetValue<bool>("UseStaticTokenId");
                }

                if (stream.ContainsValue("TokenId"))
                {
                    tokenId = stream.GetValue<string>("TokenId");
                }

                if (stream.ContainsValue("UseSignedOAuth1"))
                {
                    useSignedOAuth1 = stream.GetValue<bool>("UseSignedOAuth1");
                }

                if (stream.ContainsValue("ConsumerKey"))
                {
                    consumerKey = stream.GetValue<string>("ConsumerKey");
                }

                if (stream.ContainsValue("InitialTokenData"))
                {
                    initialTokenData = stream.GetValue<string>("InitialTokenData");
                }

                if (stream.ContainsValue("PfxFilename"))
                {
                    pfxFilename = stream.GetValue<string>("PfxFilename");
                }

                if (stream.ContainsValue("PfxPassword"))
                {
                    pfxPassword = stream.GetValue<string>("PfxPassword");
                }

                if (stream.ContainsValue("AdditionalHeaders"))
                {
                    additionalHeaders = stream.GetValue<RestHttpHeader[]>("AdditionalHeaders");
                }
            }
        }

        public void Save(WriteStream stream)
        {
            
        }
        
        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller in this class passes the name explicitly. CallerMemberName only fills it in
        /// when the argument is left out.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
