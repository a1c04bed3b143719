/*
 * Holds the stored settings that a designer uses to reach a repository server, along with the
 * options a repository server uses for itself, and exposes them to a property editor. Fields
 * marked for the ORM are stored, and the public properties wrap them. Many setters raise
 * PropertyChanged, so the computed visibility flags are re-read when the SSO proxy switch changes.
 * GetActions offers an edit action only to folder administrators or administrator accounts,
 * GetValidationIssues checks the values, and AfterSave clears credential caches, folder view
 * caches and the repository proxy. RepositoryClientData is one allowed client entry, and
 * RepositoryClientProxyAccessInfo pairs a repository URL with a user context to produce a proxy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.DesignerRepository.Actions;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.CompilerServices;
using System.Linq;
using TorveNor.ServiceLayer.Services.Administration;

namespace Decisions.DesignerRepository.Client.Service
{
    /// <summary>
    /// Settings entity grouped into three editor categories; the global ServerType decides which
    /// properties are visible, so one class serves both designer clients and the repository server.
    /// </summary>
    [TorveNor.Data.ORMapper.ORMEntity]
    [CategoryClassification(0, new string[] { "Repository Server" })]
    [CategoryClassification(1, new string[] { "Advanced" })]
    [CategoryClassification(2, new string[] { "Repository Server Action Handlers" })]
    public class DesignerRepositorySettings : AbstractModuleSettings, IValidationSource, INotifyPropertyChanged
    {
        // The default points at a local instance named Primary, which passes both URL checks in
        // GetValidationIssues.
        [ORMField]
        private string serviceLocation = "http://localhost:8081/Primary";
        [ORMField]
        private bool showRepositoryActions = false;
        [ORMField]
        private bool excludeUnitTestsFromRepository = false;
        [ORMField]
        private bool excludeGeneratedDataStructuresFromRepository = false;
        [ORMField]
        private bool allowDeleteDependencies = false;
        // Count threshold for listing resources in checkin and checkout; by its editor label, 0
        // means the list is always shown.
        [ORMField]
        private int detailDisplayLimit = 250;
        // Minutes; GetValidationIssues reports anything below 1 as fatal, so the default is the
        // smallest accepted value.
        [ORMField]
        private int repoApiTimeoutInMinutes = 1;
        // Each of the four flow fields holds the value chosen in an element picker limited to
        // flows, and each is shown only on a repository server.
        [ORMField]
        private string preProjectCreateFlow;
        [ORMField]
        private string postProjectCreateFlow;
        [ORMField]
        private string preCheckinFlow;
        [ORMField]
        private string postCheckinFlow;
        // Not marked for the ORM, so it is not stored; OnPropertyChanged sets it when one of three
        // credential-related property names is raised.
        private bool needClearUserCache = false;
        // Stored as an XML-serialized array through the field converter; it starts as an empty
        // array, though the setter accepts null and validation then skips the duplicate check.
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private RepositoryClientData[] allowedClients = new RepositoryClientData[0];
        [ORMField]
        private bool useSSOAuthenticationProxy = false;
        [ORMField]
        private string authenticationKey = null;

        // A constant so it can appear in the attribute arguments below; it matches the class's
        // third category name, so the flow properties land in that group.
        private const string ACTION_HANDLER_SECTION = "Repository Server Action Handlers";

        [WritableValue]
        [PropertyClassification(new string[] { "Repository Server" }, "Repository Server", 1)]
        [PropertyHiddenByValue("NotRepository", false, true)]
        public string ServiceLocation
        {
            get
            {
                return serviceLocation;
            }
            set
            {
                if (serviceLocation != value)
                {
                    serviceLocation = value?.Trim() ?? "";
                    this.OnPropertyChanged("ServiceLocation");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Advanced" }, "Show Repository Actions", 4)]
        public bool ShowRepositoryActions
        {
            get
            {
                return showRepositoryActions;
            }
            set
            {
                // Returns early so PropertyChanged is not raised when the value is unchanged.
                if (showRepositoryActions == value)
                    return;
                showRepositoryActions = value;
                this.OnPropertyChanged("ShowRepositoryActions");
            }
        }

        [PropertyClassification(new string[] { "Advanced" }, "Exclude Unit Tests from Repository", 5)]
        [WritableValue]
        public bool ExcludeUnitTestsFromRepository
        {
            get
            {
                return excludeUnitTestsFromRepository;
            }
            set
            {
                excludeUnitTestsFromRepository = value;
            }
        }

        [PropertyClassification(new string[] { "Advanced" }, "Exclude Generated Data Structures from Repository", 6)]
        [WritableValue]
        public bool ExcludeGeneratedDataStructuresFromRepository
        {
            get
            {
                return excludeGeneratedDataStructuresFromRepository;
            }
            set
            {
                excludeGeneratedDataStructuresFromRepository = value;
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Advanced" }, "Allow Checkout to Delete Dependencies", 7)]
        public bool AllowDeleteDependencies
        {
            get
            {
                return allowDeleteDependencies;
            }
            set
            {
                allowDeleteDependencies = value;
                this.OnPropertyChanged("AllowDeleteDependencies");
            }
        }
        [WritableValue]
        [PropertyClassification(new string[] { "Advanced" }, "Do not display detailed list if checkin/checkout resources greater than (0 = always show list)", 8)]
        public int DetailDisplayLimit
        {
            get
            {
                return detailDisplayLimit;
            }
            set
            {
                detailDisplayLimit = value;
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Advanced" }, "Repository API Timeout (in minutes)", 9)]
        public int RepoApiTimeoutInMinutes
        {
            get
            {
                return repoApiTimeoutInMinutes;
            }
            set
            {
                repoApiTimeoutInMinutes = value;
                this.OnPropertyChanged("RepoApiTimeoutInMinutes");
            }
        }

        // Read by name from the visibility attributes on ServiceLocation and the four flow
        // properties; it queries the global server type on every read rather than keeping it.
        [PropertyHidden]
        public bool NotRepository
        {
            get
            {
                return Settings.GetSettings().GetServerType() != ServerType.Repository;
            }
        }

        [PropertyClassification(10, "Run Flow Before Project Creation", new string[] { ACTION_HANDLER_SECTION })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, "TorveNor.ServiceLayer.Services.DesignerRepository.Actions.BeforeProjectCreationFlowBehavior", "REPOSITORY ACTION FLOWS", false, "Pick Element", PickerActions.All, ShowEditorWithLinks = true)]
        [BooleanPropertyHidden("NotRepository")]
        public string PreProjectCreateFlow
        {
            get
            {
                return preProjectCreateFlow;
            }
            set
            {
                preProjectCreateFlow = value;
            }
        }

        [PropertyClassification(11, "Run Flow After Project Creation", new string[] { ACTION_HANDLER_SECTION })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, "TorveNor.ServiceLayer.Services.DesignerRepository.Actions.AfterProjectCreationFlowBehavior", "REPOSITORY ACTION FLOWS", false, "Pick Element", PickerActions.All, ShowEditorWithLinks = true)]
        [BooleanPropertyHidden("NotRepository")]
        public string PostProjectCreateFlow
        {
            get
            {
                return postProjectCreateFlow;
            }
            set
            {
                postProjectCreateFlow = value;
            }
        }

        [PropertyClassification(20, "Run Flow Before Checkin", new string[] { ACTION_HANDLER_SECTION })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, "TorveNor.ServiceLayer.Services.DesignerRepository.Actions.BeforeCheckinFlowBehavior", "REPOSITORY ACTION FLOWS", false, "Pick Element", PickerActions.All, ShowEditorWithLinks = true)]
        [BooleanPropertyHidden("NotRepository")]
        public string PreCheckinFlow
        {
            get
            {
                return preCheckinFlow;
            }
            set
            {
                preCheckinFlow = value;
            }
        }

        [PropertyClassification(21, "Run Flow After Checkin", new string[] { ACTION_HANDLER_SECTION })]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, "TorveNor.ServiceLayer.Services.DesignerRepository.Actions.AfterCheckinFlowBehavior", "REPOSITORY ACTION FLOWS", false, "Pick Element", PickerActions.All, ShowEditorWithLinks = true)]
        [BooleanPropertyHidden("NotRepository")]
        public string PostCheckinFlow
        {
            get
            {
                return postCheckinFlow;
            }
            set
            {
                postCheckinFlow = value;
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "SSO Proxy" }, "Use Authentication SSO Proxy", 4)]
        public bool UseSSOAuthenticationProxy
        {
            get
            {
                return useSSOAuthenticationProxy;
            }
            set
            {
                if (useSSOAuthenticationProxy == value)
                    return;

                // Both Show properties are computed from this field, so their change events are
                // raised too, letting listeners re-read which SSO field to display.
                useSSOAuthenticationProxy = value;
                this.OnPropertyChanged("UseSSOAuthenticationProxy");
                this.OnPropertyChanged("ShowClientIpsSetter");
                this.OnPropertyChanged("ShowAuthenticationKey");
            }
        }

        // Shown only when ShowAuthenticationKey is true, which means a non-repository server with
        // the proxy turned on.
        [PropertyHiddenByValue("ShowAuthenticationKey", false, true)]
        [WritableValue]
        [PropertyClassification(new string[] { "SSO Proxy" }, "SSO Authentication Key", 5)]
        public string AuthenticationKey
        {
            get
            {
                return authenticationKey;
            }
            set
            {
                if (authenticationKey == value)
                    return;

                authenticationKey = value;
                this.OnPropertyChanged("AuthenticationKey");
            }
        }

        // Shown only on a repository server with the proxy turned on; GetValidationIssues rejects
        // duplicate IP addresses in this list.
        [PropertyHiddenByValue("ShowClientIpsSetter", false, true)]
        [WritableValue]
        [PropertyClassification(new string[] { "SSO Proxy" }, "Allowed Clients", 6)]
        public RepositoryClientData[] AllowedClients
        {
            get
            {
                return allowedClients;
            }
            set
            {
                allowedClients = value;
                this.OnPropertyChanged("AllowedClients");
            }
        }

        // True only when the proxy is on and this is not a repository server; it and
        // ShowClientIpsSetter are never both true, because they test opposite server types.
        [PropertyHidden]
        public bool ShowAuthenticationKey
        {
            get
            {
                // is display? and is not repo
                return useSSOAuthenticationProxy && Settings.GetSettings().GetServerType() != ServerType.Repository;
            }
            // The assigned value is ignored; setting it only raises the change event, since the
            // result is always computed.
            set
            {
                this.OnPropertyChanged("ShowAuthenticationKey");
            }
        }

        [PropertyHidden]
        public bool ShowClientIpsSetter
        {
            get
            {
                // is display? and is repo
                return useSSOAuthenticationProxy && Settings.GetSettings().GetServerType() == ServerType.Repository;
            }
            set
            {
                this.OnPropertyChanged("ShowClientIpsSetter");
            }
        }

        /// <summary>
        /// Settings Actions
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // The permission is looked up under a SystemUserContext for the caller's account on
            // this entity's folder, so the lookup itself does not run with the caller's own
            // rights.
            Account currentUser = userContext.GetAccount();
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, currentUser.AccountID);
            // This is a mask test, so it is true only when every CanAdministrate bit is present in
            // the combined permission.
            bool canSeeValue = FolderPermission.CanAdministrate == (FolderPermission.CanAdministrate & permission);
            // A permission holding only some of the CanAdministrate bits fails the mask test, and
            // access then depends on the portal administrator right or the administrator check.
            // Any one of the three grants the single edit action. Its load callback fetches the
            // settings from the module accessor, and its save callback ignores the context and
            // object it receives and calls SaveSettings. Otherwise an empty array is returned, not
            // null.
            if (canSeeValue || currentUser.GetUserRights<PortalAdministratorModuleRight>() != null || currentUser.IsAdministrator())
                return new BaseActionType[] { new EditObjectAction(typeof(DesignerRepositorySettings), "Edit", "Edits repository settings", "Repository Settings", () => ModuleSettingsAccessor<DesignerRepositorySettings>.GetSettings(), (uc, o) => ModuleSettingsAccessor<DesignerRepositorySettings>.SaveSettings()) { IsDefaultGridAction = true, OkActionName = "SAVE SETTINGS", CancelActionName = null } };
            return new BaseActionType[] { };
        }

        public override void AfterSave()
        {
            // The base save work runs first; the three calls after it clear the current user's
            // cached repository credentials, send a client event to drop folder view data, and
            // clear the stored repository proxy.
            base.AfterSave();
            DesignerRepositoryClientService.Instance.ResetCachedCredentials(UserContextHolder.GetCurrent());
            ClientEventsService.SendEvent("ClearAllFolderViewDataCache", new DataPair());
            DesignerRepositoryClientService.ClearDesignerRepositoryProxy();
        }

        public ValidationIssue[] GetValidationIssues()
        {
            // Issues are either Fatal or Warning; each check runs on its own, so one call can
            // return several issues for the same property.
            List<ValidationIssue> list = new List<ValidationIssue>();

            // An empty or whitespace location gives one fatal issue and skips the two format
            // checks, which would otherwise also fire.
            if (string.IsNullOrWhiteSpace(ServiceLocation))
            {
                list.Add(new ValidationIssue(this, "Provide server details", null, BreakLevel.Fatal, "ServiceLocation"));
            }
            else
            {
                if (!ServiceLocation.StartsWith("http"))
                {
                    list.Add(new ValidationIssue(this, "The repository service should start with http / https", null, BreakLevel.Fatal, "ServiceLocation"));
                }
                // Only the final characters are compared, so both "/Primary" and "/primary" pass,
                // while "/Primary/" with a trailing slash gets this warning.
                if (!ServiceLocation.EndsWith("rimary"))
                {
                    list.Add(new ValidationIssue(this, "Please make sure your URL includes an instance name like 'Primary'", null, BreakLevel.Warning, "ServiceLocation"));
                }
            }

            if (allowedClients != null)
            {
                var groupedClients = allowedClients.GroupBy(ac => string.IsNullOrEmpty(ac.ClientIPAddress) ? ac.ClientIPAddress : ac.ClientIPAddress.Trim()).Where(x => x.Count() > 1);
                foreach (var repo in groupedClients)
                {
                    list.Add(new ValidationIssue(this, "Cannot have same client IP address " + repo.Key + " multiple times.", null, BreakLevel.Fatal, "AllowedClients"));
                }
            }

            // This warning is added on every validation while the actions are hidden, whatever the
            // other values are.
            if (!showRepositoryActions)
            {
                list.Add(new ValidationIssue(this, "Designer Repository actions will not be shown until you turn on 'Show Repository Actions'.", null, BreakLevel.Warning));
            }

            // Catches 0 and negative minutes; the field is read directly, which gives the same
            // value the property returns.
            if (repoApiTimeoutInMinutes < 1)
            {
                list.Add(new ValidationIssue(this, "Timeout value cannot be less than 1", null, BreakLevel.Fatal, "RepoApiTimeoutInMinutes"));
            }
            if (allowDeleteDependencies)
            {
                list.Add(new ValidationIssue(this, "Deleting dependencies can leave projects in an unusable state.", null, BreakLevel.Warning));
            }


            return list.ToArray();
        }

        // Trims again, so a value that reached the field without passing through the trimming
        // setter is still returned without surrounding spaces.
        internal string GetRemoteServiceUrl()
        {
            return ServiceLocation.Trim();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // CallerMemberName fills in the name when a caller leaves it out, though every call here
        // passes an explicit name; a null or empty name raises nothing.
        protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            // The flag is set whether or not anyone subscribed to the event.
            if (propertyName == "SharedPassword" || propertyName == "SharedAccount" || propertyName == "UseSharedCredentials")
                needClearUserCache = true;
        }
    }

    /// <summary>
    /// One allowed client of a repository server, kept inside the parent's XML-serialized array;
    /// each of its three string members carries a required-value rule for the editor.
    /// </summary>
    [Writable]
    [System.Runtime.Serialization.DataContract]
    [ValidationRules]
    public class RepositoryClientData
    {
        [System.Runtime.Serialization.DataMember]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule("Parameter Client IP Address is required")]
        [WritableValue]
        [PropertyClassification(new string[] { "Client" }, "Client IP Address", 1)]
        public string ClientIPAddress
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule("Parameter Authentication Key is required")]
        [WritableValue]
        [PropertyClassification(new string[] { "Client" }, "Authentication Key", 2)]
        public string AuthenticationKey
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule("Parameter Client Portal Base URL is required")]
        [WritableValue]
        [PropertyClassification(new string[] { "Client" }, "Client Portal Base URL", 3)]
        public string ClientPortalBaseURL
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the IP address, so client entries are labelled by their address.
        /// </summary>
        public override string ToString()
        {
            return ClientIPAddress;
        }
    }

    /// <summary>
    /// Bundles the repository URL with the caller's user context, so a proxy and a repository-side
    /// context can be produced when asked for.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class RepositoryClientProxyAccessInfo : AbstractRepositoryProxyAccessInfo
    {
        AbstractUserContext currentUser;
        string repositoryURL;

        public RepositoryClientProxyAccessInfo(string repositoryURL, AbstractUserContext currentUser)
        {
            this.currentUser = currentUser;
            this.repositoryURL = repositoryURL;
        }
        /// <summary>
        /// Asks the helper for a proxy built from the stored URL on each call; nothing is kept
        /// here.
        /// </summary>
        public override IDesignerRepositoryService GetProxy()
        {
            return RepositoryProxyHelper.GetProxy(repositoryURL);
        }

        public override AbstractUserContext GetUserContext()
        {
            // Maps the stored caller context to the context used against the repository, through
            // the client service.
            return DesignerRepositoryClientService.GetRepositoryUserContext(currentUser);
        }
    }
}
