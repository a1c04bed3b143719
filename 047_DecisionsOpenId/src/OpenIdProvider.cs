/*
 * Stores the settings for one OpenID identity provider as a persisted entity edited through a
 * property grid, where change notifications decide which fields are shown. The prompt flags keep
 * each other consistent in their setters, and AskVerified is derived from two other settings to
 * control whether the verified-email option appears. When a login flow is needed, the FlowId
 * getter creates, configures and saves one on first use and records its id. The save and delete
 * hooks then keep that flow's name in step, block deletion while accounts still use the provider,
 * and remove the flow afterwards. Export includes the linked flow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Data.ORMapper.SearchConditions;
using TorveNor.Design.ConfigurationStorage;
using System.Security.Authentication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Configuration;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Decisions.OpenId;
using TorveNor.ServiceLayer.Services.Directory;
using TorveNor.ServiceLayer.Services.Directory.Types;
using TorveNor.Design.Properties.Attributes.DependencyAttributes.UIVisibilityDependData;
using TorveNor.Design.Properties.Attributes.DependencyAttributes;
using TorveNor.ServiceLayer.Services.Directory.Exceptions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Common.LogActionProperty;

namespace Decisions.OpenId
{
    /// <summary>
    /// Persisted through the ORM as editable, exportable configuration. IValidationSource is met by
    /// GetValidationIssues and IExportable by GetExportEntities.
    /// </summary>
    [DataContract]
    [ORMEntity]
    [Writable]
    [Exportable]
    public class OpenIdProvider : BaseORMEntity, INotifyPropertyChanged, IValidationSource, IExportable
    {
        private const string OPENID_SECTION_TITLE = "OpenID Provider Settings";

        /// <summary>
        /// Each new instance gets a fresh GUID string as its primary key, so a newly created
        /// provider already has an Id before its first save.
        /// </summary>
        public OpenIdProvider()
        {
            id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Primary key. It is also the prefix of the generated login flow's id, and it is matched
        /// against accounts' identity_provider_id before deletion.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;
        [DataMember]
        [PropertyHidden]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [ORMField]
        [WritableValue]
        private string name;
        [DataMember]
        [PropertyClassification(0, "IdP Name", OPENID_SECTION_TITLE)]
        public string Name
        {
            get { return name; }
            // A new name reaches the linked flow's display name only at the next save, through
            // BeforeSave and GetFlowName.
            set { name = value; OnPropertyChanged("Name"); }
        }

        [ORMField]
        [WritableValue]
        private string clientId;
        [DataMember]
        [PropertyClassification(1, "Client ID", OPENID_SECTION_TITLE)]
        public string ClientId { 
            get { return clientId; } 
            set { clientId = value; OnPropertyChanged("ClientId"); } 
        }

        [ORMField]
        [WritableValue]
        private string clientSecret;
        [DataMember]
        [PropertyClassification(2, "Client Secret", OPENID_SECTION_TITLE)]
        public string ClientSecret 
        {
            get { return clientSecret; } 
            set { clientSecret = value; OnPropertyChanged("ClientSecret"); }
        }

        [ORMField]
        [WritableValue]
        private string discoveryUrl;
        [DataMember]
        [PropertyClassification(3, "Discovery URL (Authority)", OPENID_SECTION_TITLE)]
        public string DiscoveryUrl 
        {
            get { return discoveryUrl; } 
            set { discoveryUrl = value; OnPropertyChanged("DiscoveryUrl"); }
        }

        [ORMField]
        [WritableValue]
        private string additionalScopes;
        [DataMember]
        [PropertyClassification(4, "Additional scopes to be requested (separated by spaces)", OPENID_SECTION_TITLE)]
        public string AdditionalScopes 
        {
            get { return additionalScopes; } 
            set { additionalScopes = value; OnPropertyChanged("AdditionalScopes"); }
        }

        /// <summary>
        /// Only controls whether the prompt options below are shown. The prompt flags keep their
        /// stored values when this is turned off.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool specifyPromptBehavior;
        [DataMember]
        [PropertyClassification(5, "Specify IdP Prompt Behavior", OPENID_SECTION_TITLE)]
        public bool SpecifyPromptBehavior 
        {
            get { return specifyPromptBehavior; } 
            set { specifyPromptBehavior = value; OnPropertyChanged("SpecifyPromptBehavior"); }
        }

        [ORMField]
        [WritableValue]
        private bool promptNone;
        [DataMember]
        [PropertyClassification(6, "Prompt: None  (User must already be authenticated)", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden("SpecifyPromptBehavior", false)]
        public bool PromptNone { 
            get { return promptNone; } 
            // Turning None on clears the other three prompt flags through their setters. Those
            // setters only touch PromptNone when set to true, so passing false does not loop back.
            // Example: with Login and Consent on, setting PromptNone to true raises change events
            // for PromptLogin, PromptConsent and PromptSelectAccount, then for PromptNone, leaving
            // only None set. Turning None off leaves the others unchanged.
            set 
            { 
                promptNone = value; 
                if (promptNone) 
                { 
                    PromptLogin = false; 
                    PromptConsent = false; 
                    PromptSelectAccount = false; 
                } 
                OnPropertyChanged("PromptNone"); 
            } 
        }

        [ORMField]
        [WritableValue]
        private bool promptLogin;
        [DataMember]
        [PropertyClassification(7, "Prompt: Login  (Always prompt for login credentials)", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden("SpecifyPromptBehavior", false)]
        public bool PromptLogin 
        { 
            get { return promptLogin; } 
            set 
            { 
                promptLogin = value; 
                // Login and None exclude each other. Setting this to true clears PromptNone, whose
                // setter changes nothing else when given false. Setting this to false leaves
                // PromptNone as it is.
                if (promptLogin) PromptNone = false; 
                OnPropertyChanged("PromptLogin"); 
            } 
        }

        [ORMField]
        [WritableValue]
        private bool promptConsent;
        [DataMember]
        [PropertyClassification(8, "Prompt: Consent  (Always prompt for user consent)", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden("SpecifyPromptBehavior", false)]
        public bool PromptConsent 
        { 
            get { return promptConsent; } 
            set 
            { 
                promptConsent = value; 
                // Same rule as PromptLogin: Consent and None cannot both be on.
                if (promptConsent) PromptNone = false; 
                OnPropertyChanged("PromptConsent"); 
            } 
        }

        [ORMField]
        [WritableValue]
        private bool promptSelectAccount;
        [DataMember]
        [PropertyClassification(9, "Prompt: Select Account  (Always prompt for account selection)", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden("SpecifyPromptBehavior", false)]
        public bool PromptSelectAccount 
        {
            get { return promptSelectAccount; } 
            set 
            { 
                promptSelectAccount = value; 
                // Same rule again: Select Account turns None off, but not the reverse.
                if (promptSelectAccount) PromptNone = false;
                OnPropertyChanged("PromptSelectAccount"); 
            } 
        }

        [ORMField]
        [WritableValue]
        private bool retryAfterPromptNoneError;
        /// <summary>
        /// Shown only while prompt behavior is specified and PromptNone is on; both hidden
        /// conditions must allow it.
        /// </summary>
        [DataMember]
        [PropertyClassification(10, "Retry with Prompt: Login if Prompt: None fails", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden("SpecifyPromptBehavior", false)]
        [BooleanPropertyHidden("PromptNone", false)]
        public bool RetryAfterPromptNoneError 
        {
            get { return retryAfterPromptNoneError; } 
            set { retryAfterPromptNoneError = value; OnPropertyChanged("RetryAfterPromptNoneError"); } 
        }

        [ORMField]
        [WritableValue]
        private bool emailAddressesTrusted = true;
        [DataMember]
        [PropertyClassification(15, "Email addresses from IdP are trusted to be unique", OPENID_SECTION_TITLE)]
        public bool EmailAddressesTrusted 
        { 
            get { return emailAddressesTrusted; } 
            // Also raises AskVerified, because that computed property depends on this value and
            // governs whether VerifiedEmailOnly is displayed.
            set { emailAddressesTrusted = value; OnPropertyChanged("EmailAddressesTrusted"); OnPropertyChanged("AskVerified"); } 
        }

        [ORMField]
        [WritableValue]
        private bool useAlternateTokenField;
        [DataMember]
        [PropertyClassification(16, "Get email address from alternate token field", OPENID_SECTION_TITLE)]
        public bool UseAlternateTokenField { 
            get { return useAlternateTokenField; } 
            // Raises AskVerified for the same reason as EmailAddressesTrusted does.
            set { useAlternateTokenField = value; OnPropertyChanged("UseAlternateTokenField"); OnPropertyChanged("AskVerified"); } 
        }

        [ORMField]
        [WritableValue]
        private OpenIdTokenChoice alternateToken;
        [DataMember]
        [PropertyClassification(17, "Alternate token", OPENID_SECTION_TITLE)]
        [EnumEditor(SelectStringEditorType.RadioList, suppressSorting: true)]
        [BooleanPropertyHidden("UseAlternateTokenField", false)]
        public OpenIdTokenChoice AlternateToken 
        {
            get { return alternateToken; } 
            set { alternateToken = value; OnPropertyChanged("AlternateToken"); } 
        }

        [ORMField]
        [WritableValue]
        private string alternateTokenFieldName;
        [DataMember]
        [PropertyClassification(18, "Alternate token field name", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden("UseAlternateTokenField", false)]
        public string AlternateTokenFieldName 
        {
            get { return alternateTokenFieldName; } 
            set { alternateTokenFieldName = value; OnPropertyChanged("AlternateTokenFieldName"); } 
        }

        /// <summary>
        /// Computed, not stored: true only when emails are trusted and no alternate token field is
        /// used. For example, trusted emails with the alternate field on gives false, which hides
        /// VerifiedEmailOnly.
        /// </summary>
        [PropertyHidden(true)]
        public bool AskVerified
        {
            get { return EmailAddressesTrusted && !UseAlternateTokenField; }
        }

        [ORMField]
        [WritableValue]
        private bool verifiedEmailOnly = true;
        [DataMember]
        [PropertyClassification(19, "Verified email addresses only", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden("AskVerified", false)]
        public bool VerifiedEmailOnly
        { 
            get { return verifiedEmailOnly; } 
            set { verifiedEmailOnly = value; OnPropertyChanged("VerifiedEmailOnly"); }
        }


        [ORMField]
        [WritableValue]
        private bool canCreateAccounts = true;
        [DataMember]
        [PropertyClassification(22, "Create accounts during login if they don't already exist", OPENID_SECTION_TITLE)]
        public bool CanCreateAccounts { 
            get { return canCreateAccounts; } 
            set { canCreateAccounts = value; OnPropertyChanged("CanCreateAccounts"); }
        }

        [ORMField]
        [WritableValue]
        private bool useEndSessionEndpoint = true;
        [DataMember]
        [PropertyClassification(25, "Log out using end session endpoint if present", OPENID_SECTION_TITLE)]
        public bool UseEndSessionEndpoint 
        { 
            get { return useEndSessionEndpoint; } 
            set { useEndSessionEndpoint = value; OnPropertyChanged("UseEndSessionEndpoint"); }
        }

        [ORMField]
        [WritableValue]
        private bool omitIdTokenHintForLogout;
        [DataMember]
        [PropertyClassification(27, "Omit id_token_hint during logout", OPENID_SECTION_TITLE)]
        public bool OmitIdTokenHintForLogout 
        { 
            get { return omitIdTokenHintForLogout; } 
            set { omitIdTokenHintForLogout = value; OnPropertyChanged("OmitIdTokenHintForLogout"); }
        }

        [ORMField]
        [WritableValue]
        private bool disablePkce;
        [DataMember]
        [PropertyClassification(30, "Disable PKCE", OPENID_SECTION_TITLE)]
        public bool DisablePkce { 
            get { return disablePkce; } 
            set { disablePkce = value; OnPropertyChanged("DisablePkce"); }
        }

        [ORMField]
        [WritableValue]
        private bool useBasicAuthForTokenEndpoint;
        [DataMember]
        [PropertyClassification(35, "Use Basic auth for token endpoint", OPENID_SECTION_TITLE)]
        public bool UseBasicAuthForTokenEndpoint 
        {
            get { return useBasicAuthForTokenEndpoint; } 
            set { useBasicAuthForTokenEndpoint = value; OnPropertyChanged("UseBasicAuthForTokenEndpoint"); }
        }

        [ORMField]
        [WritableValue]
        private bool omitClientSecret;
        [DataMember]
        [PropertyClassification(37, "Omit client secret when PKCE is used", OPENID_SECTION_TITLE)]
        public bool OmitClientSecret
        {
            get { return omitClientSecret; }
            set { omitClientSecret = value; OnPropertyChanged("OmitClientSecret"); }
        }

        /// <summary>
        /// Stored in one column as XML through the converter passed to ORMField, since it is an
        /// array rather than a single value.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [WritableValue]
        private string[] additionalEndpoints;
        [DataMember]
        [PropertyClassification(40, "Other allowed endpoints", OPENID_SECTION_TITLE)]
        public string[] AdditionalEndpoints 
        {
            get { return additionalEndpoints; }
            // Unlike most setters here, this one raises no PropertyChanged event. The same holds
            // for PostLogoutRedirectUri, EndSessionEndpoint and FlowId.
            set { additionalEndpoints = value; }
        }

        [ORMField]
        [WritableValue]
        private string postLogoutRedirectUri;
        [DataMember]
        [PropertyClassification(50, "Post-logout redirect URI", OPENID_SECTION_TITLE)]
        public string PostLogoutRedirectUri
        {
            get { return postLogoutRedirectUri; }
            set { postLogoutRedirectUri = value; }
        }

        [ORMField]
        [WritableValue]
        private string endSessionEndpoint;
        /// <summary>
        /// Hidden from the editor, but still persisted and serialized like the visible settings.
        /// </summary>
        [DataMember]
        [PropertyHidden(true)]
        public string EndSessionEndpoint
        {
            get { return endSessionEndpoint; }
            set { endSessionEndpoint = value; }
        }

        [ORMField]
        [WritableValue]
        private bool runFlowOnLogin;
        [DataMember]
        [PropertyClassification(60, "Run flow on user login", OPENID_SECTION_TITLE)]
        public bool RunFlowOnLogin 
        {
            get { return runFlowOnLogin; } 
            set { runFlowOnLogin = value; OnPropertyChanged("RunFlowOnLogin"); }
        }

        [ORMField]
        [WritableValue]
        private string flowId;
        [DataMember]
        [PropertyClassification(70, "Login Flow", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden("RunFlowOnLogin", false)]
        [ElementRegistrationPickerEditor(
            new ElementType[] { ElementType.Flow },
            typeof(OpenIdFlowBehavior),
            PickerActions.All,
            Actions = PickerActions.Edit
        )]
        public string FlowId
        {
            // Creates the login flow lazily, only when no id is stored and RunFlowOnLogin is on.
            // Otherwise it returns the stored id, which is null if a flow was never needed. Once
            // an id is recorded, later calls skip creation even if RunFlowOnLogin is turned off.
            get
            {
                if (flowId == null && runFlowOnLogin)
                {
                    // The flow id follows from the provider id; for example, Id "abc" gives
                    // "abc.flow".
                    string thisFlowId = Id + ".flow";
                    // Looks for a folder named OpenID beneath a fixed parent folder id. If that
                    // folder is absent, creation stops with an exception and nothing is created.
                    var folder = FolderService.Instance.GetFolderByParentIDAndName(UserContextHolder.GetCurrent(), "40f1522a-a028-47b9-a1d5-6e58c0a1ee35", "OpenID");
                    if (folder == null)
                        throw new Exception("Could not find OpenID components folder");
                    // The flow is created first and then read back by id. A null read throws
                    // rather than recording an id for a flow that cannot be found.
                    ConfigurationStorageService.Instance.CreateFlowWithId(UserContextHolder.GetCurrent(), thisFlowId, folder.FolderID, GetFlowName());
                    var flow = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), thisFlowId);
                    if (flow == null)
                        throw new Exception(string.Format("flow '{0}' was not created", thisFlowId));
                    var flowObj = flow.CreateObject<Flow>();
                    // Marks the flow with OpenIdFlowBehavior so it gets that behavior's hidden,
                    // fixed inputs. The serialized flow is then saved as the stored record's data.
                    flowObj.SetFlowBehaviorType(typeof(OpenIdFlowBehavior));
                    var bytes = ObjectGraphSerializer.Serialize(flowObj);

                    ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), flow, bytes);

                    // The id is assigned before Store so that persisting this provider records the
                    // link. A later call then returns this id without creating another flow.
                    flowId = thisFlowId;
                    Store();

                    return flowId;
                }

                return flowId;
            }
            set
            {
                flowId = value;
            }
        }

        /// <summary>
        /// Example: Name "Corp" gives "OpenID Login Flow (Corp)", while a null or empty Name gives
        /// just "OpenID Login Flow". BeforeSave compares the flow's name against this value to
        /// rename it.
        /// </summary>
        private string GetFlowName()
        {
            var flowName = "OpenID Login Flow";
            if (!string.IsNullOrEmpty(Name))
                flowName = flowName + " (" + Name + ")";
            return flowName;
        }

       
        /// <summary>
        /// Whitespace-only values count as missing. The four basic settings only produce warnings,
        /// while an enabled alternate token field with no name is the one Fatal issue.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            var result = new List<ValidationIssue>();
            if (string.IsNullOrWhiteSpace(Name))
                result.Add(new ValidationIssue(this, "IdP Name is required", "", BreakLevel.Warning));
            if (string.IsNullOrWhiteSpace(ClientId))
                result.Add(new ValidationIssue(this, "Client ID is required", "", BreakLevel.Warning));
            if (string.IsNullOrWhiteSpace(ClientSecret))
                result.Add(new ValidationIssue(this, "Client secret is required", "", BreakLevel.Warning));
            if (string.IsNullOrWhiteSpace(DiscoveryUrl))
                result.Add(new ValidationIssue(this, "Discovery URL is required", "", BreakLevel.Warning));
            if (UseAlternateTokenField)
            {
                if (string.IsNullOrWhiteSpace(AlternateTokenFieldName))
                    result.Add(new ValidationIssue(this, "Token field name is empty", "", BreakLevel.Fatal));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads the flowId field rather than FlowId, so saving never triggers the flow creation in
        /// the getter. The flow is stored only when its name differs, and a flow that cannot be
        /// found is skipped.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            if (flowId != null)
            {
                var flow = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), flowId);
                var flowName = GetFlowName();
                if (flow != null && flow.EntityName != flowName)
                {
                    flow.EntityName = flowName;
                    flow.Store();
                }
            }
        }

        /// <summary>
        /// Fetches accounts whose identity_provider_id equals this Id. If any exist, it throws a
        /// BusinessRuleException naming the provider, before the base hook runs.
        /// </summary>
        public override void BeforeDelete()
        {
            if (Id != null)
            {
                ORM<Account> orm = new ORM<Account>();
                Account[] accounts = orm.Fetch(new FieldWhereCondition("identity_provider_id", QueryMatchType.Equals, Id));
                if (accounts.Length > 0)
                    throw new BusinessRuleException("IdP '" + Name + "' (" + Id + ") cannot be deleted: One or more accounts is configured to log in using this IdP.");
            }
            base.BeforeDelete();
        }

        /// <summary>
        /// Runs after the provider is removed. If a flow id was recorded and that flow still
        /// exists, its data is cleared and then the flow itself is deleted.
        /// </summary>
        public override void AfterDelete()
        {
            if (flowId != null)
            {
                var flow = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), flowId);

                if (flow != null)
                {
                    flow.ClearData();
                    flow.Delete();
                }
            }

            base.AfterDelete();
        }

        public override string ToString()
        {
            // A null Name shows "(no name)"; an empty Name is returned as it is.
            return Name ?? "(no name)";
        }

        /// <summary>
        /// Returns the linked flow as an extra entity to export with this provider. The array is
        /// empty when no flow id is recorded or the flow is not found. The entities argument is not
        /// read.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            var returnList = new List<IORMEntity>();
            if (!string.IsNullOrEmpty(flowId))
            {
                var flow = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), flowId);
                if (flow != null)
                    returnList.Add(flow);
            }
            return returnList.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
