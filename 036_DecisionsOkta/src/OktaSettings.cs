/*
 * Stores the Okta settings as a persisted module settings entity and pushes its single sign-on
 * part into the shared SAML settings. The edit screen is driven by the properties: each setter
 * raises change notifications, including ones for derived values such as ValidForEditing,
 * SLOValidForEditing and the AllGroups list, so dependent fields can be shown, hidden or reloaded.
 * AfterRead fills in defaults after loading, GetValidationIssues reports problems, and BeforeSave
 * either writes an Okta identity provider entry into the SAML settings or, when SSO is off,
 * restores the SAML state saved when Okta took over as primary provider. GetActions offers an edit
 * action only to administrators or to accounts that can edit the entity's folder.
 */
using System;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor.Utilities;
using Decisions.SAML;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.Okta
{
    /// <summary>
    /// Persisted settings entity; validation comes from GetValidationIssues, and the edit screen is
    /// kept up to date through the PropertyChanged event it raises.
    /// </summary>
    [Writable]
    [TorveNor.Data.ORMapper.ORMEntity]
    [ValidationRules]
    public class OktaSettings : AbstractModuleSettings, INotifyPropertyChanged, IValidationSource
    {
        /// <summary>
        /// Section titles split the properties into an SSO section and a management section on the
        /// edit screen.
        /// </summary>
        private const string SSO_SECTION_TITLE = "Okta SSO Settings";
        private const string MANAGE_SECTION_TITLE = "Okta Management Settings";
        /// <summary>
        /// Name of the SAML identity provider entry this class owns. BeforeSave uses it both to
        /// find that entry in the provider list and to tell whether Okta is the primary provider,
        /// so changing it would leave an entry saved under the old name unmatched and a new one
        /// created.
        /// </summary>
        private const string OKTA_PROVIDER_NAME = "Okta (Created by Okta Settings)";
        /// <summary>
        /// Flow ID set as the provider's NoUserFlowId when CreateUsersAutomatically is on.
        /// </summary>
        private const string OKTA_CREATE_USER_FLOW_ID = "9dd254d3-2b4b-11e7-85eb-fc54fd6e1dc7";
        /// <summary>
        /// Fallbacks that AfterRead puts into the sync flow IDs when the stored value is null or
        /// empty.
        /// </summary>
        public const string DEFAULT_SYNC_USER_FLOW_ID = "e5b41fc4-28f2-11e7-85eb-fc54fd6e1dc7";
        public const string DEFAULT_SYNC_GROUP_FLOW_ID = "a378989b-28f7-11e7-85eb-fc54fd6e1dc7";

        /// <summary>
        /// Snapshot of the SAML settings' Enabled, PrimaryIdentityProviderName and LogSAML values,
        /// taken when Okta becomes primary; stored with this entity so the disabled branch of
        /// BeforeSave can put them back on a later save.
        /// </summary>
        [ORMField]
        [WritableValue]
        bool samlSettingsPrevEnabled;
        [ORMField]
        [WritableValue]
        string samlSettingsPrevPrimary;
        [ORMField]
        [WritableValue]
        bool samlSettingsPrevLog;

        public OktaSettings()
        {
            EntityName = "Okta Settings";
        }

        /// <summary>
        /// Fetched once and cached in samlSettings; if the accessor returns null the cache stays
        /// null, so the next access asks again. BeforeSave edits this cached object and then saves
        /// it through the accessor.
        /// </summary>
        [PropertyHidden(true)]
        public SAMLSettings SamlSettings
        {
            get
            {
                if (samlSettings == null)
                    samlSettings = ModuleSettingsAccessor<SAMLSettings>.GetSettings();
                return samlSettings;
            }
        }
        SAMLSettings samlSettings;

        /// <summary>
        /// Feeds ValidForEditing and the Enabled field's visibility; nothing raises a change
        /// notification for it.
        /// </summary>
        [PropertyHidden(true)]
        public bool SamlSettingsFound { get { return SamlSettings != null; } }


        /// <summary>
        /// Changing the subdomain also signals AllGroups and GroupsToSync, so bound views re-read
        /// the group list, whose content depends on this value and the API token.
        /// </summary>
        [PropertyClassification(0, "Okta Subdomain or URL", MANAGE_SECTION_TITLE)]
        public string OktaSubdomain
        {
            get { return oktaSubdomain; }
            set
            {
                oktaSubdomain = value;
                OnPropertyChanged("OktaSubdomain");
                OnPropertyChanged("AllGroups");
                OnPropertyChanged("GroupsToSync");
            }
        }
        [ORMField]
        [WritableValue]
        string oktaSubdomain;

        /// <summary>
        /// Same notifications as OktaSubdomain, because AllGroups returns nothing until both values
        /// are set.
        /// </summary>
        [PropertyClassification(1, "Okta Api Token", MANAGE_SECTION_TITLE)]
        public string ApiToken
        {
            get { return apiToken; }
            set
            {
                apiToken = value;
                OnPropertyChanged("ApiToken");
                OnPropertyChanged("AllGroups");
                OnPropertyChanged("GroupsToSync");
            }
        }
        [ORMField]
        [WritableValue]
        string apiToken;

        /// <summary>
        /// Flow picker given OktaSyncUserFlowBehavior as its behavior type; AfterRead substitutes
        /// DEFAULT_SYNC_USER_FLOW_ID when this is empty.
        /// </summary>
        [PropertyClassification(2, "Sync User Flow", MANAGE_SECTION_TITLE)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(OktaSyncUserFlowBehavior), PickerActions.Pick | PickerActions.Edit | PickerActions.Create)]
        public string SyncUserFlowId
        {
            get 
            { 
                return syncUserFlowId; 
            }
            set 
            { 
                syncUserFlowId = value;
                OnPropertyChanged("SyncUserFlowId");
            }
        }
        [ORMField]
        [WritableValue]
        string syncUserFlowId;

        /// <summary>
        /// Flow picker given OktaSyncGroupFlowBehavior as its behavior type; AfterRead substitutes
        /// DEFAULT_SYNC_GROUP_FLOW_ID when this is empty.
        /// </summary>
        [PropertyClassification(3, "Sync Group Flow", MANAGE_SECTION_TITLE)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(OktaSyncGroupFlowBehavior), PickerActions.Pick | PickerActions.Edit | PickerActions.Create)]
        public string SyncGroupFlowId 
        {
            get 
            { 
                return syncGroupFlowId; 
            }
            set 
            { 
                syncGroupFlowId = value; 
                OnPropertyChanged("SyncGroupFlowId");
            }
        }
        [ORMField]
        [WritableValue]
        string syncGroupFlowId;

        /// <summary>
        /// Turning this on makes AllGroups perform the group lookup, so the setter signals
        /// AllGroups and GroupsToSync as well.
        /// </summary>
        [PropertyClassification(4, "Sync Only Chosen Groups", MANAGE_SECTION_TITLE)]
        public bool SyncOnlyTheseGroups
        {
            get { return syncOnlyTheseGroups; }
            set { syncOnlyTheseGroups = value; OnPropertyChanged("SyncOnlyTheseGroups"); OnPropertyChanged("AllGroups"); OnPropertyChanged("GroupsToSync"); }
        }
        [ORMField]
        [WritableValue]
        bool syncOnlyTheseGroups;

        /// <summary>
        /// Checkbox choices come from AllGroups, and the selection is stored through
        /// StringArrayFieldConverter.
        /// </summary>
        [PropertyClassification(5, "Groups To Sync", MANAGE_SECTION_TITLE)]
        [BooleanPropertyHidden("SyncOnlyTheseGroups", false)]
        [CheckboxListEditor("AllGroups")]
        public string[] GroupsToSync
        {
            get { return groupsToSync; }
            set { groupsToSync = value; OnPropertyChanged("GroupsToSync"); }
        }
        [ORMField(typeof(StringArrayFieldConverter))]
        [WritableValue]
        string[] groupsToSync;

        /// <summary>
        /// Source list for the GroupsToSync checkboxes, built on every read and never stored.
        /// </summary>
        [PropertyHidden]
        public string[] AllGroups
        {
            get
            {
                if (!syncOnlyTheseGroups)
                    return new string[] { };
                // Without both the subdomain and the token no lookup is attempted.
                if (string.IsNullOrEmpty(oktaSubdomain) || string.IsNullOrEmpty(apiToken))
                    return new string[] { };
                // Any exception from the lookup is swallowed and yields an empty list, so a failed
                // lookup shows no groups instead of throwing out of the getter.
                try
                {
                    // Each group contributes its profile name, in the order and with any repeats
                    // the lookup returns.
                    return
                        OktaGroupManagementMethods.GetAllSdkGroups().Select(x => x.Profile.Name).ToArray();
                }
                catch
                {
                    return new string[] { };
                }
            }
        }

        /// <summary>
        /// Master switch for the SSO section; the setter also signals ValidForEditing and
        /// SLOValidForEditing because both are computed from it.
        /// </summary>
        [PropertyClassification(0, "Enabled", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("SamlSettingsFound", false)]
        public bool Enabled 
        { 
            get 
            { 
                return isEnabled; 
            } 
            set 
            { 
                isEnabled = value;
                OnPropertyChanged("SLOValidForEditing");
                OnPropertyChanged("ValidForEditing");
                OnPropertyChanged("Enabled");
            } 
        }
        [ORMField]
        [WritableValue]
        bool isEnabled;

        /// <summary>
        /// True only when SAML settings exist and Enabled is on; the SSO fields' visibility is tied
        /// to this flag.
        /// </summary>
        [PropertyHidden(true)]
        public bool ValidForEditing { get { return SamlSettingsFound && Enabled; } }

        /// <summary>
        /// Chooses between the metadata path and manual entry: MetadataUrl and
        /// RefreshMetadataIfCertsFail are tied to it being on, LoginUrl, LogoutUrl, IdpIssuer and
        /// Certificates to it being off, and BeforeSave and GetValidationIssues branch on it the
        /// same way.
        /// </summary>
        [PropertyClassification(1, "Quick Configuration With Metadata", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public bool UseMetadata 
        { 
            get 
            { 
                return useMetadata; 
            } 
            set 
            { 
                useMetadata = value; 
                OnPropertyChanged("UseMetadata");
            }
        }
        [ORMField]
        [WritableValue]
        bool useMetadata;


        /// <summary>
        /// Passed to the provider on the metadata path; GetValidationIssues treats it as required
        /// there.
        /// </summary>
        [PropertyClassification(2, "Metadata URL", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        [BooleanPropertyHidden("UseMetadata", false)]
        public string MetadataUrl 
        { 
            get 
            { 
                return metadataUrl; 
            }
            set
            {
                metadataUrl = value;
                OnPropertyChanged("MetadataUrl");
            }
        }
        [ORMField]
        [WritableValue]
        string metadataUrl;



        /// <summary>
        /// Passed to the provider only on the metadata path of BeforeSave.
        /// </summary>
        [PropertyClassification(10, "Refresh Metadata If All Certificates Fail", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        [BooleanPropertyHidden("UseMetadata", false)]
        public bool RefreshMetadataIfCertsFail
        {
            get
            {
                return refreshMetadataIfCertsFail;
            }
            set
            {
                refreshMetadataIfCertsFail = value;
                OnPropertyChanged("RefreshMetadataIfCertsFail");
            }
        }
        [ORMField]
        [WritableValue]
        bool refreshMetadataIfCertsFail;

        /// <summary>
        /// Copied to the provider on the manual path; on the metadata path BeforeSave overwrites it
        /// with the provider's own login URL.
        /// </summary>
        [PropertyClassification(30, "Identity Provider Single Sign-On URL", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        [BooleanPropertyHidden("UseMetadata", true)]
        public string LoginUrl 
        { 
            get 
            { 
                return loginUrl; 
            } 
            set 
            { 
                loginUrl = value;
                OnPropertyChanged("LoginUrl");
            }
        }
        [ORMField]
        [WritableValue]
        string loginUrl;

        /// <summary>
        /// The setter also signals SLOValidForEditing, which is computed from this flag.
        /// </summary>
        [PropertyClassification(40, "Enable Single Logout", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public bool EnableSLO
        {
            get
            {
                return enableSLO;
            }
            set
            {
                enableSLO = value;
                OnPropertyChanged("EnableSLO");
                OnPropertyChanged("SLOValidForEditing");
            }
        }
        [ORMField]
        [WritableValue]
        bool enableSLO;

        /// <summary>
        /// Combines ValidForEditing and EnableSLO; the logout URL and PFX fields are tied to it.
        /// </summary>
        [PropertyHidden(true)]
        public bool SLOValidForEditing { get { return ValidForEditing && EnableSLO; } }




        /// <summary>
        /// Copied to the provider only when EnableSLO is on; on the metadata path BeforeSave first
        /// replaces it with the provider's logout URL, so the later copy writes back the same
        /// value.
        /// </summary>
        [PropertyClassification(50, "Identity Provider Single Logout URL", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("SLOValidForEditing", false)]
        [BooleanPropertyHidden("UseMetadata", true)]
        public string LogoutUrl
        {
            get
            {
                return logoutUrl;
            }
            set
            {
                logoutUrl = value;
                OnPropertyChanged("LogoutUrl");
            }
        }
        [ORMField]
        [WritableValue]
        string logoutUrl;

        /// <summary>
        /// Required by GetValidationIssues whenever EnableSLO is on, on both the metadata and
        /// manual paths.
        /// </summary>
        [PropertyClassification(60, "Filename of PFX / P12 / PKCS12 File To Sign With", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("SLOValidForEditing", false)]
        public string PfxFilename 
        { 
            get 
            { 
                return pfxFilename; 
            } 
            set 
            { 
                pfxFilename = value;
                OnPropertyChanged("PfxFilename");
            }
        }
        [ORMField]
        [WritableValue]
        string pfxFilename;

        /// <summary>
        /// Passed to the provider together with PfxFilename when EnableSLO is on; BeforeSave sets
        /// it to null on the provider when single logout is off.
        /// </summary>
        [PropertyClassification(70, "Password for PFX / P12 / PKCS12 File", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("SLOValidForEditing", false)]
        [PasswordText]
        [ExcludeInDescription]
        public string PfxPassword 
        { 
            get 
            { 
                return pfxPassword; 
            } 
            set 
            { 
                pfxPassword = value;
                OnPropertyChanged("PfxPassword");
            }
        }
        [ORMField]
        [WritableValue]
        string pfxPassword;


        /// <summary>
        /// Single certificate text kept in its own column; AfterRead moves it into the certificates
        /// array when that array is empty and then clears it.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        string certificate;

        /// <summary>
        /// Used on the manual path only; a blank value is a warning rather than a fatal issue in
        /// GetValidationIssues.
        /// </summary>
        [PropertyClassification(80, "Identity Provider Issuer", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        [BooleanPropertyHidden("UseMetadata", true)]
        public string IdpIssuer 
        { 
            get 
            { 
                return idpIssuer; 
            } 
            set 
            { 
                idpIssuer = value; 
                OnPropertyChanged("IdpIssuer");
            }
        }
        [ORMField]
        [WritableValue]
        string idpIssuer;

        /// <summary>
        /// Copied to the provider on both paths and required whenever SSO is enabled.
        /// </summary>
        [PropertyClassification(90, "SP Issuer ID", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public string Issuer 
        { 
            get 
            { 
                return issuer; 
            } 
            set 
            { 
                issuer = value; 
                OnPropertyChanged("Issuer");
            }
        }
        [ORMField]
        [WritableValue]
        string issuer;

        /// <summary>
        /// The User ID Attribute Name field's visibility depends on this being EmailAddress.
        /// </summary>
        [PropertyClassification(100, "Name ID Format", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public SAMLNameIDFormat NameIdFormat 
        { 
            get 
            { 
                return nameIdFormat; 
            } 
            set 
            { 
                nameIdFormat = value; 
                OnPropertyChanged("NameIdFormat");
            }
        }
        [ORMField]
        [WritableValue]
        SAMLNameIDFormat nameIdFormat;

        [PropertyClassification(110, "User ID Attribute Name", SSO_SECTION_TITLE)]
        [PropertyHiddenByValue("NameIdFormat", SAMLNameIDFormat.EmailAddress, true)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public string UserIDAttributeName 
        { 
            get 
            { 
                // With no stored value, reading writes "user_id" into the field, so that default
                // is what BeforeSave copies to the provider and what the next save stores.
                return userIdAttributeName ?? (userIdAttributeName = "user_id"); 
            } 
            set 
            { 
                userIdAttributeName = value;
                OnPropertyChanged("UserIDAttributeName");
            }
        }
        [ORMField]
        [WritableValue]
        string userIdAttributeName;

        [PropertyClassification(120, "Ignore Date Conditions", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public bool IgnoreDateConditions 
        { 
            get 
            { 
                return ignoreDateConditions; 
            } 
            set 
            { 
                ignoreDateConditions = value;
                OnPropertyChanged("IgnoreDateConditions");
            }
        }
        [ORMField]
        [WritableValue]
        bool ignoreDateConditions;

        /// <summary>
        /// Stored XML-serialized. Required on the manual path; on the metadata path BeforeSave
        /// replaces it with the provider's certificates.
        /// </summary>
        [PropertyClassification(130, "X.509 Certificates", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        [BooleanPropertyHidden("UseMetadata", true)]
        public X509Cert[] Certificates 
        { 
            get 
            { 
                return certificates; 
            } 
            set 
            { 
                certificates = value; 
                OnPropertyChanged("Certificates"); 
            }
        }
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [WritableValue]
        X509Cert[] certificates;

        /// <summary>
        /// Becomes the SAML settings' LogSAML value whenever SSO is saved as enabled; the earlier
        /// LogSAML value is kept in samlSettingsPrevLog.
        /// </summary>
        [PropertyClassification(140, "Log Okta Requests & Responses", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public bool LogOkta 
        { 
            get 
            { 
                return logOkta; 
            } 
            set 
            { 
                logOkta = value;
                OnPropertyChanged("LogOkta");
            }
        }
        [ORMField]
        [WritableValue]
        bool logOkta;

        [PropertyClassification(150, "User Role Attribute on Profile", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public string UserRoleAttributeName 
        { 
            get 
            { 
                return userRoleAttributeName; 
            } 
            set 
            { 
                userRoleAttributeName = value;
                OnPropertyChanged("UserRoleAttributeName");
            }
        }
        [ORMField]
        [WritableValue]
        string userRoleAttributeName;

        [PropertyClassification(160, "Different Role Attribute in Assertion", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public bool DifferentRoleAttributes 
        { 
            get 
            { 
                return differentRoleAttributes; 
            } 
            set 
            { 
                differentRoleAttributes = value; 
                OnPropertyChanged("DifferentRoleAttributes");
            }
        }
        [ORMField]
        [WritableValue]
        bool differentRoleAttributes;


        [PropertyClassification(170, "User Role Attribute in Assertion", SSO_SECTION_TITLE)]
        [PropertyHiddenByValue("DifferentRoleAttributes", false, true)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public string UserRoleAttributeNameInAssertion
        {
            get
            {
                return userRoleAttributeNameInAssertion;
            }
            set
            {
                userRoleAttributeNameInAssertion = value;
                OnPropertyChanged("UserRoleAttributeNameInAssertion");
            }
        }
        [ORMField]
        [WritableValue]
        string userRoleAttributeNameInAssertion;

        /// <summary>
        /// Setting this or ManagerAttributeNameInAssertion makes GetValidationIssues require
        /// OktaSubdomain and ApiToken.
        /// </summary>
        [PropertyClassification(200, "Manager Attribute on Profile", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public string ManagerAttributeName
        {
            get
            {
                return managerAttributeName;
            }
            set
            {
                managerAttributeName = value;
                OnPropertyChanged("ManagerAttributeName");
            }
        }
        [ORMField]
        [WritableValue]
        string managerAttributeName;

        [PropertyClassification(210, "Different Manager Attribute in Assertion", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public bool DifferentManagerAttributes
        {
            get
            {
                return differentManagerAttributes;
            }
            set
            {
                differentManagerAttributes = value;
                OnPropertyChanged("DifferentManagerAttributes");
            }
        }
        [ORMField]
        [WritableValue]
        bool differentManagerAttributes;


        [PropertyClassification(220, "Manager Attribute in Assertion", SSO_SECTION_TITLE)]
        [PropertyHiddenByValue("DifferentManagerAttributes", false, true)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public string ManagerAttributeNameInAssertion
        {
            get
            {
                return managerAttributeNameInAssertion;
            }
            set
            {
                managerAttributeNameInAssertion = value;
                OnPropertyChanged("ManagerAttributeNameInAssertion");
            }
        }
        [ORMField]
        [WritableValue]
        string managerAttributeNameInAssertion;

        [PropertyClassification(300, "Automatically Sync New Users on First Login", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        public bool CreateUsersAutomatically
        {
            get
            {
                return createUsersAutomatically;
            }
            set
            {
                createUsersAutomatically = value;
                OnPropertyChanged("CreateUsersAutomatically");
            }
        }
        [ORMField]
        [WritableValue]
        bool createUsersAutomatically = true;

        /// <summary>
        /// Fixed explanatory text shown read-only; the empty setter lets the editor write back
        /// without changing anything.
        /// </summary>
        [PropertyClassification(400, "Details:", SSO_SECTION_TITLE)]
        [BooleanPropertyHidden("ValidForEditing", false)]
        [ExcludeInDescription]
        [ReadonlyEditor]
        public string CreateUsersCheckboxInfo
        {
            get { return "If this setting is off, users that have not been synced into Decisions will not be able to log in until the next sync cycle."; }
            set { }
        }
        public override void AfterRead()
        {
            base.AfterRead();
            // When the single certificate field is set and the list is empty, it becomes the only
            // list entry, the field is cleared and the entity is stored at once, so the move
            // happens on one load and is not repeated on later loads.
            if(certificate != null && (certificates == null || certificates.Length == 0))
            {
                new TorveNor.Log("OktaSettings").Debug("Adding X509 cert to list during upgrade for Okta IdP");
                certificates = new X509Cert[] { new X509Cert { Certificate = certificate } };
                certificate = null;
                Store();
            }
            // Empty flow IDs get their defaults in memory only; they reach storage with the next
            // save.
            if (string.IsNullOrEmpty(syncUserFlowId))
                syncUserFlowId = DEFAULT_SYNC_USER_FLOW_ID;
            if (string.IsNullOrEmpty(syncGroupFlowId))
                syncGroupFlowId = DEFAULT_SYNC_GROUP_FLOW_ID;
        }
        /// <summary>
        /// Runs before this entity is stored; missing SAML settings throw and so block every save,
        /// even with SSO off.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            if (!SamlSettingsFound)
                throw new InvalidOperationException("SAML Settings not found");
            if(Enabled)
            {
                // The snapshot is taken only when Okta is not already primary; otherwise a second
                // save would record Okta's own state as the previous one, and disabling could not
                // return to the earlier provider.
                if(SamlSettings.PrimaryIdentityProviderName != OKTA_PROVIDER_NAME)
                {
                    samlSettingsPrevEnabled = SamlSettings.Enabled;
                    samlSettingsPrevPrimary = SamlSettings.PrimaryIdentityProviderName;
                    samlSettingsPrevLog = SamlSettings.LogSAML;
                }
                SamlSettings.Enabled = true;
                SamlSettings.PrimaryIdentityProviderName = OKTA_PROVIDER_NAME;
                SamlSettings.LogSAML = LogOkta;
                // Works on a list copy of the provider array, or a new list when there is none,
                // and writes it back as a whole further down.
                var idps = (SamlSettings.IdentityProviders?.ToList()) ?? new List<SAMLIdentityProvider>();
                // An existing entry with the Okta name is updated in place; otherwise a new one is
                // built. Example: with provider A and the Okta entry already present, the saved
                // array still holds two entries, not three.
                var idp = idps.FirstOrDefault(x => x.Name == OKTA_PROVIDER_NAME);
                if (idp == null)
                    idp = new SAMLIdentityProvider();
                idp.Name = OKTA_PROVIDER_NAME;
                // Metadata path: the provider is given the metadata URL and refresh option, and
                // its login URL, logout URL and certificates are then copied back into these
                // settings, the reverse direction of the manual path.
                if (UseMetadata)
                {
                    idp.MetadataPreference = SAMLMetadataDocumentPreference.Preferred;
                    idp.RefreshMetadataIfCertsFail = RefreshMetadataIfCertsFail;
                    idp.MetadataUrl = MetadataUrl;
                    LoginUrl = idp.LoginUrl;
                    LogoutUrl = idp.LogoutUrl;
                    Certificates = idp.Certificates;
                }
                else
                {
                    idp.MetadataPreference = SAMLMetadataDocumentPreference.NoMetadata;
                    idp.LoginUrl = LoginUrl;
                    idp.IdpIssuer = IdpIssuer;
                    idp.Certificates = Certificates;
                }
                // Without single logout the logout URL and PFX details are set to null on the
                // provider, so no earlier signing values remain on the entry.
                if (EnableSLO)
                {
                    idp.SignLogouts = true;
                    idp.LogoutUrl = LogoutUrl;
                    idp.PfxFilename = PfxFilename;
                    idp.PfxPassword = PfxPassword;
                }
                else
                {
                    idp.SignLogouts = false;
                    idp.LogoutUrl = null;
                    idp.PfxFilename = null;
                    idp.PfxPassword = null;
                }
                // These values are copied on both paths.
                idp.Issuer = Issuer;
                idp.NameIdFormat = NameIdFormat;
                idp.UserIDAttributeName = UserIDAttributeName;
                idp.IgnoreDateConditions = IgnoreDateConditions;
                // With automatic creation the provider gets the Flow type, the create-user flow as
                // NoUserFlowId and ReTryLoginAfterFlow on; otherwise only DefaultDenyAccess is
                // set, and any flow ID already on the entry is left as it was.
                if(CreateUsersAutomatically)
                {
                    idp.ProcessFlowType = ProcessFlowType.Flow;
                    idp.NoUserFlowId = OKTA_CREATE_USER_FLOW_ID;
                    idp.ReTryLoginAfterFlow = true;
                }
                else
                {
                    idp.ProcessFlowType = ProcessFlowType.DefaultDenyAccess;
                }

                // Only a newly created entry needs appending; the whole array is then written back
                // and the SAML settings saved.
                if (!idps.Contains(idp))
                    idps.Add(idp);
                SamlSettings.IdentityProviders = idps.ToArray();
                ModuleSettingsAccessor<SAMLSettings>.SaveSettings();
            }
            else
            {
                // Put back the SAML state captured when Okta was enabled. If Okta is not the
                // primary provider, the SAML settings are left untouched.
                if (SamlSettings.PrimaryIdentityProviderName == OKTA_PROVIDER_NAME)
                {
                    SamlSettings.Enabled = samlSettingsPrevEnabled;
                    SamlSettings.PrimaryIdentityProviderName = samlSettingsPrevPrimary;
                    SamlSettings.LogSAML = samlSettingsPrevLog;
                    ModuleSettingsAccessor<SAMLSettings>.SaveSettings();
                }
            }
        }

        /// <summary>
        /// Returns an empty array unless the account holds the portal administrator right or can
        /// edit the folder holding this entity; the single action opens the editor and is the
        /// grid's default action.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account account = userContext.GetAccount();
            if (account.GetUserRights<PortalAdministratorModuleRight>() != null || FolderPermissionHelper.VerifyAccountPermission(EntityFolderID, account, FolderPermission.CanEdit))
            {
                actions.AddRange(new BaseActionType[] { new EditEntityAction(GetType(), "Edit", "Edits the Okta settings object") { IsDefaultGridAction = true } });
            }
            return actions.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter here passes explicit names; a null or empty name is ignored rather than
        /// raised.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName)) return;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Builds a new list from the current values on each call.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> retVal = new List<ValidationIssue>();
            if(SamlSettingsFound)
            {
                
                // Nothing is checked while SSO is off. Example with SSO on, the manual path and
                // every field blank: the missing login URL, certificates and SP issuer give three
                // fatal issues, and the missing IdP issuer adds one warning.
                if (Enabled)
                {
                    // The metadata path needs only the URL; the manual fields are filled from the
                    // provider when saving.
                    if(UseMetadata)
                    {
                        if(string.IsNullOrEmpty(MetadataUrl))
                            retVal.Add(new ValidationIssue(this, "No metadata URL supplied", "", BreakLevel.Fatal));
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(LoginUrl))
                        {
                            retVal.Add(new ValidationIssue(this, "Login Url is required", "", BreakLevel.Fatal));
                        }
    
                        if (Certificates == null || Certificates.Length == 0)
                        {
                            retVal.Add(new ValidationIssue(this, "At least one certificate is required", "", BreakLevel.Fatal));
                        }
                        if (string.IsNullOrWhiteSpace(IdpIssuer))
                        {
                            retVal.Add(new ValidationIssue(this, "IdP-initiated login requires a valid Identity Provider Issuer", "", BreakLevel.Warning));
                        }
                    }
                    if (string.IsNullOrWhiteSpace(Issuer))
                    {
                        retVal.Add(new ValidationIssue(this, "SP Issuer ID is required", "", BreakLevel.Fatal));
                    }
                    if (EnableSLO)
                    {
                        // The logout URL is demanded only on the manual path, since the metadata
                        // path takes it from the provider; the PFX file is needed on either path.
                        if (string.IsNullOrWhiteSpace(LogoutUrl) && !UseMetadata)
                        {
                            retVal.Add(new ValidationIssue(this, "Single logout requires a logout URL", "", BreakLevel.Fatal));
                        }
                        if (string.IsNullOrWhiteSpace(PfxFilename))
                        {
                            retVal.Add(new ValidationIssue(this, "Single logout requires a PFX file to sign with", "", BreakLevel.Fatal));
                        }
                    }
                    // Either manager attribute setting also requires the management subdomain and
                    // API token.
                    if(!string.IsNullOrWhiteSpace(ManagerAttributeName) || !string.IsNullOrWhiteSpace(ManagerAttributeNameInAssertion))
                    {
                        if (string.IsNullOrWhiteSpace(OktaSubdomain))
                            retVal.Add(new ValidationIssue(this, "Subdomain/URL is required to use manager attribute", "", BreakLevel.Fatal));
                        if (string.IsNullOrWhiteSpace(ApiToken))
                            retVal.Add(new ValidationIssue(this, "API token is required to use manager attribute", "", BreakLevel.Fatal));
                    }
                }
            }
            else
            {
                // Missing SAML settings are fatal only when SSO is switched on; otherwise they
                // produce a warning.
                if(Enabled)
                    retVal.Add(new ValidationIssue(this, "Can't find SAML Settings. Verify that the Decisions.SAML module is installed.", "", BreakLevel.Fatal));
                else
                    retVal.Add(new ValidationIssue(this, "Can't find SAML Settings. Okta SSO requires the Decisions.SAML module.", "", BreakLevel.Warning));
            }
            return retVal.ToArray();
        }
    }
}
