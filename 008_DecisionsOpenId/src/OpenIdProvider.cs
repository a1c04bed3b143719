/*
 * Holds the stored, exportable settings for one OpenID identity provider: client credentials,
 * discovery URL, scopes, prompt flags, email-trust rules, logout and token-endpoint options. Each
 * setting is a private ORMField with a DataMember property, and most setters raise PropertyChanged
 * so the editor can re-evaluate BooleanPropertyHidden conditions; some also notify dependent
 * properties such as AskVerified and FlowId. Reading FlowId while RunFlowOnLogin is on and no flow
 * exists creates an OpenID login flow and stores the entity. The delete hooks refuse deletion
 * while accounts reference the provider and remove the flow afterwards, while BeforeSave renames
 * that flow and GetExportEntities exports it.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Decisions.OpenId
{
    [DataContract]
    [ORMEntity]
    [Writable]
    [Exportable]
    public class OpenIdProvider : BaseORMEntity, INotifyPropertyChanged, IValidationSource, IExportable
    {
        /// <summary>
        /// Shared by every PropertyClassification below, so all settings appear under one section
        /// heading in the editor.
        /// </summary>
        private const string OPENID_SECTION_TITLE = "OpenID Provider Settings";

        /// <summary>
        /// Primary key, filled by the constructor with a new Guid string; the FlowId getter also
        /// builds the flow id from it.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;
        /// <summary>
        /// Hidden from the editor, and its setter raises no PropertyChanged.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string Id { get { return this.id; } set { this.id = value; } }

        [ORMField]
        [WritableValue]
        private string name;
        [DataMember]
        [PropertyClassification(0, "IdP Name", OPENID_SECTION_TITLE)]
        public string Name { get { return this.name; } set { this.name = value; OnPropertyChanged(nameof(Name)); } }

        [ORMField]
        [WritableValue]
        private string clientId;
        [DataMember]
        [PropertyClassification(1, "Client ID", OPENID_SECTION_TITLE)]
        public string ClientId { get { return this.clientId; } set { this.clientId = value; OnPropertyChanged(nameof(ClientId)); } }

        [ORMField]
        [WritableValue]
        private string clientSecret;
        [DataMember]
        [PropertyClassification(2, "Client Secret", OPENID_SECTION_TITLE)]
        public string ClientSecret { get { return this.clientSecret; } set { this.clientSecret = value; OnPropertyChanged(nameof(ClientSecret)); } }

        [ORMField]
        [WritableValue]
        private string discoveryUrl;
        [DataMember]
        [PropertyClassification(3, "Discovery URL (Authority)", OPENID_SECTION_TITLE)]
        public string DiscoveryUrl { get { return this.discoveryUrl; } set { this.discoveryUrl = value; OnPropertyChanged(nameof(DiscoveryUrl)); } }

        [ORMField]
        [WritableValue]
        private string additionalScopes;
        [DataMember]
        [PropertyClassification(4, "Additional scopes to be requested (separated by spaces)", OPENID_SECTION_TITLE)]
        public string AdditionalScopes { get { return this.additionalScopes; } set { this.additionalScopes = value; OnPropertyChanged(nameof(AdditionalScopes)); } }

        public OpenIdProvider()
        {
            // Every construction gets a fresh Guid string as its id.
            this.id = Guid.NewGuid().ToString();
        }

        #region Prompt behavior configuration
        /// <summary>
        /// SpecifyPromptBehavior controls, through BooleanPropertyHidden, whether the prompt flags
        /// below are shown in the editor.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool specifyPromptBehavior;
        [DataMember]
        [PropertyClassification(5, "Specify IdP Prompt Behavior", OPENID_SECTION_TITLE)]
        public bool SpecifyPromptBehavior { get { return this.specifyPromptBehavior; } set { this.specifyPromptBehavior = value; OnPropertyChanged(nameof(SpecifyPromptBehavior)); } }

        [ORMField]
        [WritableValue]
        private bool promptNone;
        /// <summary>
        /// Turning None on clears Login, Consent and SelectAccount through their setters, so
        /// PropertyChanged fires for each of them before None. With Login and Consent true, setting
        /// PromptNone true leaves all three false. Those setters only touch PromptNone when given
        /// true, so this does not recurse.
        /// </summary>
        [DataMember]
        [PropertyClassification(6, "Prompt: None  (User must already be authenticated)", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden(nameof(SpecifyPromptBehavior), false)]
        public bool PromptNone { get { return this.promptNone; } set { this.promptNone = value; if (this.promptNone) { this.PromptLogin = false; this.PromptConsent = false; this.PromptSelectAccount = false; } OnPropertyChanged(nameof(PromptNone)); } }

        [ORMField]
        [WritableValue]
        private bool promptLogin;
        /// <summary>
        /// Turning Login on clears PromptNone; Login, Consent and SelectAccount may be on together,
        /// only None excludes them.
        /// </summary>
        [DataMember]
        [PropertyClassification(7, "Prompt: Login  (Always prompt for login credentials)", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden(nameof(SpecifyPromptBehavior), false)]
        public bool PromptLogin { get { return this.promptLogin; } set { this.promptLogin = value; if (this.promptLogin) { this.PromptNone = false; } OnPropertyChanged(nameof(PromptLogin)); } }

        [ORMField]
        [WritableValue]
        private bool promptConsent;
        /// <summary>
        /// Same rule as Login: true clears PromptNone and leaves the other non-None flags as they
        /// are.
        /// </summary>
        [DataMember]
        [PropertyClassification(8, "Prompt: Consent  (Always prompt for user consent)", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden(nameof(SpecifyPromptBehavior), false)]
        public bool PromptConsent { get { return this.promptConsent; } set { this.promptConsent = value; if (this.promptConsent) { this.PromptNone = false; } OnPropertyChanged(nameof(PromptConsent)); } }

        [ORMField]
        [WritableValue]
        private bool promptSelectAccount;
        /// <summary>
        /// Same rule as Login and Consent: true clears PromptNone.
        /// </summary>
        [DataMember]
        [PropertyClassification(9, "Prompt: Select Account  (Always prompt for account selection)", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden(nameof(SpecifyPromptBehavior), false)]
        public bool PromptSelectAccount { get { return this.promptSelectAccount; } set { this.promptSelectAccount = value; if (this.promptSelectAccount) { this.PromptNone = false; } OnPropertyChanged(nameof(PromptSelectAccount)); } }

        [ORMField]
        [WritableValue]
        private bool retryAfterPromptNoneError;
        /// <summary>
        /// Its two BooleanPropertyHidden attributes tie its visibility to both
        /// SpecifyPromptBehavior and PromptNone.
        /// </summary>
        [DataMember]
        [PropertyClassification(10, "Retry with Prompt: Login if Prompt: None fails", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden(nameof(SpecifyPromptBehavior), false)]
        [BooleanPropertyHidden(nameof(PromptNone), false)]
        public bool RetryAfterPromptNoneError { get { return this.retryAfterPromptNoneError; } set { this.retryAfterPromptNoneError = value; OnPropertyChanged(nameof(RetryAfterPromptNoneError)); } }
        #endregion Prompt behavior configuration

        /// <summary>
        /// Defaults to true for new providers.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool emailAddressesTrusted = true;
        /// <summary>
        /// Also notifies AskVerified, which is computed from this flag.
        /// </summary>
        [DataMember]
        [PropertyClassification(15, "Email addresses from IdP are trusted to be unique", OPENID_SECTION_TITLE)]
        public bool EmailAddressesTrusted { get { return this.emailAddressesTrusted; } set { this.emailAddressesTrusted = value; OnPropertyChanged(nameof(EmailAddressesTrusted)); OnPropertyChanged(nameof(AskVerified)); } }

        [ORMField]
        [WritableValue]
        private bool useAlternateTokenField;
        /// <summary>
        /// Also notifies AskVerified, because enabling the alternate field turns AskVerified off.
        /// </summary>
        [DataMember]
        [PropertyClassification(16, "Get email address from alternate token field", OPENID_SECTION_TITLE)]
        public bool UseAlternateTokenField { get { return this.useAlternateTokenField; } set { this.useAlternateTokenField = value; OnPropertyChanged(nameof(UseAlternateTokenField)); OnPropertyChanged(nameof(AskVerified)); } }

        [ORMField]
        [WritableValue]
        private OpenIdTokenChoice alternateToken;
        /// <summary>
        /// Shown as a dropdown of OpenIdTokenChoice values when the alternate field is in use.
        /// </summary>
        [DataMember]
        [PropertyClassification(17, "Alternate token", OPENID_SECTION_TITLE)]
        [EnumEditor(SelectStringEditorType.DropdownList, true)]
        [BooleanPropertyHidden(nameof(UseAlternateTokenField), false)]
        public OpenIdTokenChoice AlternateToken { get { return this.alternateToken; } set { this.alternateToken = value; OnPropertyChanged(nameof(AlternateToken)); } }

        /// <summary>
        /// GetValidationIssues warns when this is blank while UseAlternateTokenField is on.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string alternateTokenFieldName;
        [DataMember]
        [PropertyClassification(18, "Alternate token field name", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden(nameof(UseAlternateTokenField), false)]
        public string AlternateTokenFieldName { get { return this.alternateTokenFieldName; } set { this.alternateTokenFieldName = value; OnPropertyChanged(nameof(AlternateTokenFieldName)); } }

        /// <summary>
        /// True only when emails are trusted and no alternate field is used. With Trusted true and
        /// UseAlternate false it is true; switching UseAlternate to true makes it false and hides
        /// VerifiedEmailOnly.
        /// </summary>
        [PropertyHidden(true)]
        public bool AskVerified => EmailAddressesTrusted && !UseAlternateTokenField;

        /// <summary>
        /// Defaults to true; it is shown in the editor only while AskVerified is true.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool verifiedEmailOnly = true;
        [DataMember]
        [PropertyClassification(19, "Verified email addresses only", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden(nameof(AskVerified), false)]
        public bool VerifiedEmailOnly { get { return this.verifiedEmailOnly; } set { this.verifiedEmailOnly = value; OnPropertyChanged(nameof(VerifiedEmailOnly)); } }

        /// <summary>
        /// Defaults to true for new providers.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool canCreateAccounts = true;
        [DataMember]
        [PropertyClassification(22, "Create accounts during login if they don't already exist", OPENID_SECTION_TITLE)]
        public bool CanCreateAccounts { get { return this.canCreateAccounts; } set { this.canCreateAccounts = value; OnPropertyChanged(nameof(CanCreateAccounts)); } }

        /// <summary>
        /// Defaults to true for new providers.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool useEndSessionEndpoint = true;
        [DataMember]
        [PropertyClassification(25, "Log out using end session endpoint if present", OPENID_SECTION_TITLE)]
        public bool UseEndSessionEndpoint { get { return this.useEndSessionEndpoint; } set { this.useEndSessionEndpoint = value; OnPropertyChanged(nameof(UseEndSessionEndpoint)); } }

        [ORMField]
        [WritableValue]
        private bool omitIdTokenHintForLogout;
        [DataMember]
        [PropertyClassification(27, "Omit id_token_hint during logout", OPENID_SECTION_TITLE)]
        public bool OmitIdTokenHintForLogout { get { return this.omitIdTokenHintForLogout; } set { this.omitIdTokenHintForLogout = value; OnPropertyChanged(nameof(OmitIdTokenHintForLogout)); } }

        [ORMField]
        [WritableValue]
        private bool disablePkce;
        [DataMember]
        [PropertyClassification(30, "Disable PKCE", OPENID_SECTION_TITLE)]
        public bool DisablePkce { get { return this.disablePkce; } set { this.disablePkce = value; OnPropertyChanged(nameof(DisablePkce)); } }

        [ORMField]
        [WritableValue]
        private bool useBasicAuthForTokenEndpoint;
        [DataMember]
        [PropertyClassification(35, "Use Basic auth for token endpoint", OPENID_SECTION_TITLE)]
        public bool UseBasicAuthForTokenEndpoint { get { return this.useBasicAuthForTokenEndpoint; } set { this.useBasicAuthForTokenEndpoint = value; OnPropertyChanged(nameof(UseBasicAuthForTokenEndpoint)); } }

        [ORMField]
        [WritableValue]
        private bool omitClientSecret;
        [DataMember]
        [PropertyClassification(37, "Omit client secret when PKCE is used", OPENID_SECTION_TITLE)]
        public bool OmitClientSecret { get { return this.omitClientSecret; } set { this.omitClientSecret = value; OnPropertyChanged(nameof(OmitClientSecret)); } }

        [ORMField]
        [WritableValue]
        private bool skipIssuerNameCheck;
        [DataMember]
        [PropertyClassification(38, "Skip issuer name check for metadata", OPENID_SECTION_TITLE)]
        public bool SkipIssuerNameCheck { get { return this.skipIssuerNameCheck; } set { this.skipIssuerNameCheck = value; OnPropertyChanged(nameof(SkipIssuerNameCheck)); } }

        [ORMField]
        [WritableValue]
        private bool noUserInfoEndpoint;
        [DataMember]
        [PropertyClassification(39, "Do not use userinfo endpoint", OPENID_SECTION_TITLE)]
        public bool NoUserInfoEndpoint { get { return this.noUserInfoEndpoint; } set { this.noUserInfoEndpoint = value; OnPropertyChanged(nameof(NoUserInfoEndpoint)); } }

        /// <summary>
        /// The array is stored in a single field through the XML-serializing converter. Its setter
        /// raises no PropertyChanged.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [WritableValue]
        private string[] additionalEndpoints;
        [DataMember]
        [PropertyClassification(40, "Other allowed endpoints", OPENID_SECTION_TITLE)]
        public string[] AdditionalEndpoints { get { return this.additionalEndpoints; } set { this.additionalEndpoints = value; } }

        /// <summary>
        /// Its setter raises no PropertyChanged.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string postLogoutRedirectUri;
        [DataMember]
        [PropertyClassification(50, "Post-logout redirect URI", OPENID_SECTION_TITLE)]
        public string PostLogoutRedirectUri { get { return postLogoutRedirectUri; } set { this.postLogoutRedirectUri = value; } }

        [ORMField]
        [WritableValue]
        private string endSessionEndpoint;
        /// <summary>
        /// Hidden from the editor, but stored and serialized like the visible settings.
        /// </summary>
        [DataMember]
        [PropertyHidden(true)]
        public string EndSessionEndpoint { get { return this.endSessionEndpoint; } set { this.endSessionEndpoint = value; } }

        [ORMField]
        [WritableValue]
        private bool runFlowOnLogin;
        /// <summary>
        /// Also notifies FlowId, whose visibility depends on this flag and whose getter may create
        /// a flow once it is on.
        /// </summary>
        [DataMember]
        [PropertyClassification(60, "Run flow on user login", OPENID_SECTION_TITLE)]
        public bool RunFlowOnLogin { get { return this.runFlowOnLogin; } set { this.runFlowOnLogin = value; OnPropertyChanged(nameof(RunFlowOnLogin)); OnPropertyChanged(nameof(FlowId)); } }

        /// <summary>
        /// Null until a flow is created by the getter or assigned through the setter.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string flowId;
        /// <summary>
        /// The picker offers only Flow elements with OpenIdFlowBehavior and lets the user create,
        /// pick or edit one.
        /// </summary>
        [DataMember]
        [PropertyClassification(70, "Login Flow", OPENID_SECTION_TITLE)]
        [BooleanPropertyHidden(nameof(RunFlowOnLogin), false)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(OpenIdFlowBehavior), PickerActions.Create | PickerActions.Pick | PickerActions.Edit)]
        public string FlowId
        {
            get
            {
                // With an id already set, or with login flows off, nothing is created. Reading
                // FlowId while RunFlowOnLogin is false returns the stored value, possibly null.
                if (this.flowId != null || !this.runFlowOnLogin)
                    return this.flowId;

                // Id of the category folder under which the "OpenID" folder is looked up.
                const string CATEGORY_ID_OPENID_COMPONENTS = "40f1522a-a028-47b9-a1d5-6e58c0a1ee35";

                // The flow id is derived from the provider id, so provider "abc" gets the flow
                // "abc_flow".
                var newId = this.Id + "_flow";
                var parentFolder = FolderService.Instance.GetFolderByParentIDAndName(UserContextHolder.GetCurrent(), CATEGORY_ID_OPENID_COMPONENTS, "OpenID");
                // Throws before anything is created when the OpenID folder cannot be found.
                if (parentFolder == null)
                    throw new Exception("Could not find OpenID components folder");

                // Creates the flow registration under the fixed id, then reads it back so its
                // configuration data can be written.
                ConfigurationStorageService.Instance.CreateFlowWithId(UserContextHolder.GetCurrent(), newId, parentFolder.FolderID, this.GetFlowName());
                var element = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), newId);
                if (element == null)
                    throw new Exception(string.Format("flow '{0}' was not created", newId));

                // Gives the new flow OpenIdFlowBehavior, matching what the picker filters on, then
                // saves the serialized flow as the registration's data.
                Flow flow = element.CreateObject<Flow>();
                flow.SetFlowBehaviorType(typeof(OpenIdFlowBehavior));
                var data = ObjectGraphSerializer.Serialize(flow);
                ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), element, data);

                // The id is kept and the entity stored right away, so a later read returns this
                // flow instead of creating another. Reading this property can therefore write to
                // storage.
                this.flowId = newId;
                this.Store();
                return this.flowId;
            }
            // Assigning raises no PropertyChanged and neither creates nor deletes any flow.
            set => this.flowId = value;
        }

        /// <summary>
        /// Builds the flow's display name, used at creation and by BeforeSave. Name "Sales" gives
        /// "OpenID Login Flow (Sales)"; a null or empty Name gives "OpenID Login Flow".
        /// </summary>
        private string GetFlowName()
        {
            var baseName = "OpenID Login Flow";
            if (!string.IsNullOrEmpty(this.Name))
                baseName += " (" + this.Name + ")";

            return baseName;
        }

        /// <summary>
        /// Adds one Fatal issue per missing required field, with whitespace-only counting as
        /// missing. A Name of "  " with everything else set gives a single Fatal issue. A blank
        /// alternate field name only warns, and a valid provider returns an empty array.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (string.IsNullOrWhiteSpace(Name))
                issues.Add(new ValidationIssue(this, "IdP Name is required", "", BreakLevel.Fatal));
            if (string.IsNullOrWhiteSpace(ClientId))
                issues.Add(new ValidationIssue(this, "Client ID is required", "", BreakLevel.Fatal));
            if (string.IsNullOrWhiteSpace(ClientSecret))
                issues.Add(new ValidationIssue(this, "Client secret is required", "", BreakLevel.Fatal));
            if (string.IsNullOrWhiteSpace(DiscoveryUrl))
                issues.Add(new ValidationIssue(this, "Discovery URL is required", "", BreakLevel.Fatal));
            if(UseAlternateTokenField && string.IsNullOrWhiteSpace(AlternateTokenFieldName))
                issues.Add(new ValidationIssue(this, "Token field name is empty", "", BreakLevel.Warning));

            return issues.ToArray();
        }

        /// <summary>
        /// Keeps the linked flow's name in step with Name. The registration is stored only when its
        /// name differs, and a flow id without a registration is skipped.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            if (this.flowId != null)
            {
                var flowRegistration = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), flowId);
                var name = GetFlowName();
                if (flowRegistration != null && flowRegistration.EntityName != name)
                {
                    flowRegistration.EntityName = name;
                    flowRegistration.Store();
                }
            }
        }

        /// <summary>
        /// Refuses deletion while any Account has identity_provider_id equal to this Id. The throw
        /// comes before base.BeforeDelete, so the base hook does not run for a refused delete.
        /// </summary>
        public override void BeforeDelete()
        {
            if(Id != null)
            {
                // Fetches every matching account only to test whether there is at least one.
                var query = new ORM<Account>().Fetch(new WhereCondition[] { new FieldWhereCondition("identity_provider_id", QueryMatchType.Equals, this.Id) }, false, false);
                if (query.Length > 0)
                    throw new BusinessRuleException("IdP '" + this.Name + "' (" + this.Id + ") cannot be deleted: One or more accounts is configured to log in using this IdP.");
            }
            base.BeforeDelete();
        }

        public override void AfterDelete()
        {
            // Runs only after the provider itself is deleted, so the flow lives as long as its
            // provider; a missing registration is skipped.
            if(this.flowId != null)
            {
                var flowRegistration = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), flowId);
                if(flowRegistration != null)
                {
                    // Clears the registration's data, then deletes the registration.
                    flowRegistration.ClearData();
                    flowRegistration.Delete();
                }
            }
            base.AfterDelete();
        }

        public override string ToString()
        {
            // Falls back to "(no name)" so a provider without a name still shows readable text.
            return this.Name ?? "(no name)";
        }

        /// <summary>
        /// The entities argument is not used. The result holds the linked flow registration when it
        /// exists, otherwise it is empty; an empty flowId counts as no flow here.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> exportEntities = new List<IORMEntity>();
            if(!string.IsNullOrEmpty(this.flowId))
            {
                var flowRegistration = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), flowId);
                if (flowRegistration != null)
                    exportEntities.Add(flowRegistration);
            }
            return exportEntities.ToArray();
        }

        /// <summary>
        /// Raised by most property setters so the editor can refresh visibility and dependent
        /// values.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call means raising a change with no subscribers does nothing.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
