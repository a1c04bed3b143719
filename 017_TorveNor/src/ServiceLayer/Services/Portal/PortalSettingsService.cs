/*
 * Serves portal configuration to callers: administrators on the local machine can read the full
 * stored portal settings, and anonymous callers can read a few display values such as the theme,
 * title and self-registration switch. Most methods read the one shared settings object from
 * ModuleSettingsAccessor<PortalSettings>. The few writers change that object in place and then
 * call SaveSettings, so a change is visible to every later reader. GetPortalSetupInfo builds the
 * startup package for a signed-in user from portal settings, designer settings, folder, assignment
 * and account services, and the server's instance settings. Two small data-contract types carry
 * server settings and culture names to the client.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;

namespace TorveNor.ServiceLayer.Services.Portal
{
    /// <summary>
    /// Callers get the running service through Instance. Every method reads or writes the same
    /// settings object through ModuleSettingsAccessor rather than keeping state of its own.
    /// </summary>
    [AutoRegisterService(nameof(PortalSettings), typeof(IPortalSettingsService), StartPolicy.OnInitialization)]
    [RegisterUser]
    [LogBeforeMethod]
    [LogAfterMethod]
    [RecordReplay]
    [HoldEvents]
    public class PortalSettingsService : AuthenticatedService, IPortalSettingsService, IInitializableService
    {
        private Log logger = new Log(nameof(PortalSettingsService));

        /// <summary>
        /// Reads the portal settings once and discards the result, so they are fetched when the
        /// service is built rather than on the first call.
        /// </summary>
        public PortalSettingsService()
        {
            ModuleSettingsAccessor<PortalSettings>.GetSettings();
        }

        /// <summary>
        /// On first use with nothing registered, a new service is created and registered. After
        /// that the call returns whatever ServicesHolder holds for the interface, which may be an
        /// instance registered elsewhere.
        /// </summary>
        public static IPortalSettingsService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IPortalSettingsService)))
                {
                    ServicesHolder.RegisterService(typeof(IPortalSettingsService), new PortalSettingsService());
                }
                return ServicesHolder.GetService<IPortalSettingsService>();
            }
        }
       
        public PortalSettings GetPortalSettings(AbstractUserContext userContext)
        {
            // The call is rejected only when a caller IP is known and is not a local address. A
            // call with no caller IP passes this check and goes on to the administrator check.
            string callerIpAddress = UserContextHolder.GetCallerIpAddress();
            bool checkIpAddress = !string.IsNullOrEmpty(callerIpAddress) && !IPVerifier.IPIsLocalHost(callerIpAddress);
            if (checkIpAddress)
            {
                throw new LoggedException("This method can only be used from localhost");
            }

            // Only administrator accounts get the full settings object. Any other account falls
            // through to the exception below.
            if (userContext.GetAccount().IsAdministrator())
            {
                return ModuleSettingsAccessor<PortalSettings>.GetSettings();
            }

            throw new LoggedException("User does not have permissions to access Portal Settings.");
        }

        /// <summary>
        /// Has no user or access check, so the anonymous endpoints below can read display values
        /// through it.
        /// </summary>
        public static PortalSettings GetInternalPortalSettings()
        {
            return ModuleSettingsAccessor<PortalSettings>.GetSettings();
        }
        
        [CheckAuthorizationSettingIsTrue("CanAddUsers")]
        public void SetDefaultEmailAddress(AbstractUserContext context, string emailAddress)
        {
            // A null or empty address is rejected, but a whitespace-only address is accepted and
            // saved as is.
            if (string.IsNullOrEmpty(emailAddress))
            {
                throw new ArgumentNullException("EmailAddress");
            }
            // The shared settings object is changed in place. SaveSettings then stores whatever
            // that object holds, including any other unsaved edits made to it.
            PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            settings.DefaultEmailAddress = emailAddress;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
            
        }
        
        [IgnoreAccessRestrictions]
        public bool CanRegisterUsers()
        {
            PortalSettings internalPortalSettings = GetInternalPortalSettings();
            // Missing settings count as self-registration being off.
            return internalPortalSettings != null && internalPortalSettings.AllowSelfRegisterUsers;
        }

        [IgnoreAccessRestrictions]
        public string GetDefaultTheme()
        {
            PortalSettings internalPortalSettings = GetInternalPortalSettings();
            // With no settings there is no theme name, and the caller receives null.
            if (internalPortalSettings != null)
            {
                return internalPortalSettings.Theme;
            }
            return null;
        }

        /// <summary>
        /// Returns Default for a null context, a null account, or an account whose group list is
        /// null or empty.
        /// </summary>
        public GroupBrowserSilverlightBehavior GetDefaultBrowserBehaviorFromUserOrGroup(AbstractUserContext userContext)
        {
            //if the user is not null then it is a set portal and we should pull the rule from there            
            if (userContext != null)
            {
                Account account = userContext.GetAccount();
                if (account != null)
                {
                    //then we have to pick the most liberal behavior in their group
                    var groups = account.GetGroupsForCurrentAccount();
                    if (groups != null && groups.Any())
                    {
                        // Picks the largest numeric BrowserBehavior among the account's groups.
                        // For example, groups with values 0 and 2 yield 2.
                        return (GroupBrowserSilverlightBehavior) groups.Max(group => group.BrowserBehavior);
                    }
                }
            }
            return GroupBrowserSilverlightBehavior.Default;
        }

        [IgnoreAccessRestrictions]
        public string GetTitle()
        {
            PortalSettings internalPortalSettings = GetInternalPortalSettings();
            if (internalPortalSettings != null)
            {
                // With no settings, a fixed fallback title is returned instead.
                return internalPortalSettings.DefaultWebPageTitle;
            }
            else
            {
                return "Decisions";
            }
        }

        [IgnoreAccessRestrictions]
        public bool ShowRememberMe()
        {
            PortalSettings settings = GetInternalPortalSettings();
            // Missing settings mean the remember-me option is shown; only an explicit
            // HideRememberMe hides it.
            return settings == null || !settings.HideRememberMe;
        }

        /// <summary>
        /// The full setup includes folder data, global actions, accounts the user can impersonate
        /// and the startup popup.
        /// </summary>
        public UserPortalSetupInfo GetPortalSetupInfo(AbstractUserContext context)
        {
            return GetPortalSetupInfo(context, true);
        }

        /// <summary>
        /// Run-flow setup skips every block guarded by forPortal, but it still gets the settings,
        /// branding and socket port.
        /// </summary>
        public UserPortalSetupInfo GetPortalSetupInfoForRunFlow(AbstractUserContext context)
        {
            return GetPortalSetupInfo(context, false);
        }

        private UserPortalSetupInfo GetPortalSetupInfo(AbstractUserContext context, bool forPortal)
        {
            // Two independent switches control statistics. One only increments a running counter,
            // and the other queues a detailed record.
            if (ClientStatisticsSettings.Instance.PortalSessionStartedSummary)
            {
                RecordStatThreadJob.SessionStartedSummary++;
            }
            if(ClientStatisticsSettings.Instance.PortalSessionStarted)
            {
                // The statistic describes the root user context, which may differ from the context
                // passed in.
                ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(), new ClientStatistic()
                {
                    ActionName = "Portal Startup",
                    DateTime = DateUtilities.Now(),
                    EmailAddress = UserContextHolder.GetRootUserContext() == null ? null : UserContextHolder.GetRootUserContext().GetAccount().EmailAddress,
                    SessionId = UserContextHolder.GetRootUserContext()?.SessionId,
                    UserId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID,
                    SectionName = "Start Portal"
                });
            }

            UserPortalSetupInfo info = new UserPortalSetupInfo();
            info.StartupFormInstruction = StartupInstructionHolder.GetInstruction(context);
            info.Settings = GetInternalPortalSettings();
            info.DesignerSettings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            info.BasicSetupInfo = GetBasicSetupInfo(context);

            info.UserAccount = context.GetAccount();
            info.UserDisplayName = context.GetAccount().EmailAddress;

            if (Settings.GetSettings().IsMultiTenantServer)
            {
                info.UserDisplayName += string.Format(" [{0}]", Settings.InstanceSettings.AppDomainName);
            }

            info.TimeZoneInformation = context.GetAccount().TimezoneName;
            info.UseTimeZoneTranslation = Settings.GetSettings().UseTimeZoneTranslation;
            
            // This runs after the tenant suffix is added and replaces the whole display name with
            // the real user's email. UserAccount and the time zone still come from the
            // impersonated account.
            if (context is ImpersonateUserContext)
            {
                info.UserDisplayName = ((ImpersonateUserContext) context).RealUserContext.GetAccount().EmailAddress;
            }

            if (forPortal)
            {
                // The home folder node is built only when the settings ask for it, using the
                // account's HomeFolderID.
                if ( info.Settings.ShowHomeFolder )
                {
                    info.HomeFolder = new FolderForTree( FolderService.Instance.GetByID( context, info.UserAccount.HomeFolderID ), FolderService.Instance.HasSubFoldersInTree( context, info.UserAccount.HomeFolderID ) );
                }
                
                 info.RootFolders = FolderService.Instance.GetMyRootFoldersForTree(context);
                 info.GlobalActions = FolderService.Instance.GetGlobalActions(context, new[] { default(EntityActionType) });
                 info.GlobalActionHeaders = FolderService.Instance.GetGlobalActions(context, new[] { default(EntityActionType) }).Select(item => item.GetHeaderData()).ToArray();
                 info.DefaultFolderID = FolderService.Instance.GetMyDefaultFolderID(context);
                // Existence is checked as the system user, so a folder the user cannot see still
                // reaches the load attempt. Any failure to load its view data is swallowed,
                // leaving the view data null so setup still completes.
                if (info.DefaultFolderID != null && FolderService.Instance.Exists(new SystemUserContext(), info.DefaultFolderID))
                {
                    try
                    {
                        info.DefaultFolderViewData = FolderService.Instance.GetFolderViewData(context,
                            info.DefaultFolderID, new[] { default(EntityActionType) });
                    }
                    catch
                    {
                        info.DefaultFolderViewData = null;
                    }
                }

                info.AccountsCanImpersonate = AccountService.Instance.GetAccountIdsICanImpersonate(context);
            }
            
            info.SocketPort = Settings.InstanceSettings.SocketsPort;

            if (forPortal)
            {
                // The startup popup is set only when a startup assignment page is configured and
                // the user has at least one startup assignment.
                if(ConfigurationStorageService.GetInternal(new SystemUserContext(), InboxFolderBehavior.STARTUPASSIGNPAGEID, false) != null 
                    && !ArrayUtilities.IsEmpty(AssignmentService.Instance.GetMyStartupAssignments(context)))
                {
                    info.StartupPopUpPage = new PopUpFolderPage() { FolderID = "INBOX_FOLDER_ID", PageName = InboxFolderBehavior.STARTUPASSIGNPAGENAME };
                }
                info.StartupFormInstruction = StartupInstructionHolder.GetInstruction(context);
            }

            // A null group list becomes an empty array, so the designer check below never sees
            // null.
            string[] groupNames = info.UserAccount.GetGroupsForCurrentAccount()?.Select(g => g.EntityName)?.ToArray() ?? new string[]{};

            DesignerSettings designerSettings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            // Inline page editing is allowed when there are no designer settings or no restriction
            // list. Otherwise the user must belong to at least one listed group. For example,
            // restricted ["Designers"] with user groups ["Admins","Designers"] gives true, and
            // with ["Admins"] alone gives false.
            info.CanUseInlinePageDesigner = designerSettings == null || designerSettings.InlinePageEditingRestrictedGroups == null || designerSettings.InlinePageEditingRestrictedGroups.Length == 0 ||
                designerSettings.InlinePageEditingRestrictedGroups.Any(g => groupNames.Contains(g));

            info.Initializers = PortalInitializer.Instance.GetRegisteredInitializers();
            info.InstanceName = Settings.InstanceSettings.AppDomainName;

            info.DefaultFolderName = info.Settings.MyTasksNodeName;

            // The suffix begins with two spaces. It is added when visibility is Always, or when it
            // is MultiTenant and this server is multi-tenant; otherwise it stays empty.
            string bracketedInstanceName = "";
            if (info.Settings.ShowInstanceName == InstanceNameVisibility.Always)
            {
                bracketedInstanceName = "  [" + Settings.InstanceSettings.AppDomainName + "]";
            }
            if (info.Settings.ShowInstanceName == InstanceNameVisibility.MultiTenant && (Settings.GetSettings().IsMultiTenantServer))
            {
                bracketedInstanceName = "  [" + Settings.InstanceSettings.AppDomainName + "]";
            }

            // Studio sessions take their branding from the designer settings and leave ThemeName
            // unset. Other sessions use the portal theme and branding.
            if (UserContextHolder.GetRootUserContext().StudioPortal)
            {
                info.Slogan = designerSettings.StudioSlogan + bracketedInstanceName;
                info.BrowserWebPageName = designerSettings.StudioWebPageTitle + bracketedInstanceName;
                info.Logo = designerSettings.StudioLogo;
            }
            else
            {
                info.ThemeName = info.Settings.Theme;
                info.Slogan = info.Settings.SloganText + bracketedInstanceName;
                info.BrowserWebPageName = info.Settings.BrowsePageName + bracketedInstanceName;
                info.Logo = info.Settings.Logo;
            }

            return info;
        }

        

        /// <summary>
        /// The UserCheck attribute is applied; the settings object is returned as stored.
        /// </summary>
        [UserCheck]
        public DesignerSettings GetDesignerSettings(AbstractUserContext context)
        {
            return ModuleSettingsAccessor<DesignerSettings>.GetSettings();
        }
        
        [UserCheck]
        public DecisionsSettingInfo GetDecisionsSettingInfo(AbstractUserContext userContext)
        {
            DecisionsSettingInfo info = new DecisionsSettingInfo();
            Settings settings = Settings.GetSettings();
            info.PortalBaseURL = settings.PortalBaseUrl;
            info.ServerName = settings.ServerName;
            info.ServerType = settings.GetServerType();
            if (settings.Mail != null)
            {
                info.ByPassSmtpServer = settings.Mail.ByPassSmtpServer;
                if (settings.Mail.SmtpServer != null)
                {
                    info.EMailServerAddress = settings.Mail.SmtpServer.ServerAddress;
                    info.EmailPort = settings.Mail.SmtpServer.Port;
                    info.EmailRequiresAuthentication = settings.Mail.SmtpServer.RequiresAuthentication;
                    info.EmailUseSSL = settings.Mail.SmtpServer.UseSSL;
                    // Of the SMTP credentials, only the username is copied here.
                    info.EmailUsername = settings.Mail.SmtpServer.Username;
                }
            }
            info.HideSystemValidationWarning = settings.HideSystemValidationWarning;
            info.FileStorageLocation = settings.FileStorageLocation;
            info.UseLuceneFullTextSearch = settings.UseLuceneFullTextSearch;
            info.UseTimeZoneTranslation = settings.UseTimeZoneTranslation;
            info.CurrentDatabase = settings.GetCurrentDatabaseName();
            info.DatabaseType = settings.DataBaseType.ToString();
            return info;
        }

        /// <summary>
        /// A SearchFolderThreshold of zero or below is reset to 100 and saved. Any positive value
        /// is left untouched and nothing is saved.
        /// </summary>
        public void Initialize()
        {
            PortalSettings settings = GetInternalPortalSettings();
            if (settings.SearchFolderThreshold < 1)
            {
                settings.SearchFolderThreshold = 100;
                ModuleSettingsAccessor<PortalSettings>.SaveSettings();
            }
        }

        /// <summary>
        /// Returns zone IDs, not display names, sorted with the default string comparer.
        /// </summary>
        public string[] GetTimeZoneList()
        {
            List<string> list = new List<string>();
            
            foreach (var zone in System.TimeZoneInfo.GetSystemTimeZones())
            {
                list.Add(zone.Id);
            }

            list.Sort();
            
            return list.ToArray();

        }

        public UserCultureInfo[] GetAllCulture()
        {
            // The list covers every culture the framework knows, in the order it gives them.
            return CultureInfo.GetCultures(CultureTypes.AllCultures).Select(ci => new UserCultureInfo()
            {
                Name = ci.Name,
                DisplayName = ci.DisplayName
            }).ToArray();
        }

        /// <summary>
        /// Returns the raw stored logo bytes from the portal settings, whatever the user.
        /// </summary>
        public byte[] GetLogoImage(AbstractUserContext userContext)
        {
            return GetInternalPortalSettings().Logo;
        }

        /// <summary>
        /// Builds the small setup payload that GetPortalSetupInfo also embeds. Its values come from
        /// the caller's account and the portal settings.
        /// </summary>
        public BasicPortalSetupInfo GetBasicSetupInfo(AbstractUserContext userContext)
        {
            BasicPortalSetupInfo basicSetupInfo = new BasicPortalSetupInfo();
            PortalSettings portalSettings = GetInternalPortalSettings();
            Account account = userContext.GetAccount();
            // Modification times are sent as tick counts in string form, which the client can
            // compare against values it stored earlier.
            basicSetupInfo.AccountTimeStamp = account.ModifiedDate.Ticks.ToString();
            basicSetupInfo.PortalSettingsTimeStamp = portalSettings.ModifiedDate.Ticks.ToString();
            // The account's own culture wins, and the instance default culture is used only when
            // it is null.
            basicSetupInfo.CurrentCulture = account.UserCulture ?? portalSettings.InstanceDefaultCulture;
            basicSetupInfo.AccountName = account.EntityName;
            basicSetupInfo.LanguageName = account.LanguageName;
            basicSetupInfo.DefineNumberFormat = portalSettings.NumberFormatSource == NumberFormatSource.Define;
            basicSetupInfo.NumberOfDecimalDigits = portalSettings.DefaultNumberDecimalDigits;
            // When group separators are turned off, an empty separator is sent rather than the
            // configured one.
            basicSetupInfo.NumberGroupSeparator = portalSettings.UseNumberGroupSeparator ? portalSettings.NumberGroupSeparator : string.Empty;
            basicSetupInfo.TimeFormat = portalSettings.TimeFormat;
            basicSetupInfo.DateFormat = portalSettings.DateFormat;
            basicSetupInfo.AutoSubmitEditorValue = portalSettings.AutoSubmitEditorValue;
            basicSetupInfo.AutoSubmitEditorOnFirstType = portalSettings.AutoSubmitEditorOnFirstType;
            basicSetupInfo.AutoSubmitEditorOnClear = portalSettings.AutoSubmitEditorOnClear;
            basicSetupInfo.AutoSubmitInterval = portalSettings.AutoSubmitInterval;
            basicSetupInfo.AllowAutoAdd = portalSettings.AllowAutoAdd;
            basicSetupInfo.ShowContactOrder = portalSettings.ShowContactOrder;
            basicSetupInfo.ShowDeveloperLevelErrors = portalSettings.ShowDeveloperLevelErrors;
            basicSetupInfo.NotificationTimeout = portalSettings.NotificationTimeout;
            basicSetupInfo.NotificationItemsTimeout = portalSettings.NotificationItemsTimeout;
            // This is the same studio-or-portal branding choice as in GetPortalSetupInfo, but
            // without the instance-name suffix.
            if (UserContextHolder.GetRootUserContext().StudioPortal)
            {
                var designerSettings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
                basicSetupInfo.Slogan = designerSettings.StudioSlogan;
                basicSetupInfo.BrowserWebPageName = designerSettings.StudioWebPageTitle;
                basicSetupInfo.Logo = designerSettings.StudioLogo;
            }
            else
            {
                basicSetupInfo.Slogan = portalSettings.SloganText;
                basicSetupInfo.BrowserWebPageName = portalSettings.BrowsePageName;
                basicSetupInfo.Logo = portalSettings.Logo;

            }


            // The theme timestamp is looked up only when a theme name is present on the result.
            if (basicSetupInfo.ThemeName != null)
            {
                basicSetupInfo.ThemeTimestamp = ThemeService.Instance.GetThemeDataByName(userContext, basicSetupInfo.ThemeName).Timestamp.ToString();
            }
            return basicSetupInfo;
        }

        public FlowExecutionStateInstruction GetStartupInstruction(AbstractUserContext userContext)
        {
            return StartupInstructionHolder.GetInstruction(userContext);
        }

        public string GetLoginUserUIFlowId()
        {
            return GetInternalPortalSettings().LoginUserUIFlowId;
        }

        /// <summary>
        /// Any exception while reading the settings, like missing settings, gives false.
        /// </summary>
        internal static bool ShouldShowDevelopmentActions()
        {
            bool retVal = false;
            try
            {
                var portalSettings = GetInternalPortalSettings();
                retVal = portalSettings != null && portalSettings.ShowDevelopmentActions;
            }
            catch { }

            return retVal;
        }
    }

    /// <summary>
    /// Carries server, mail, storage and database settings to the client as a data contract.
    /// </summary>
    [DataContract]
    public class DecisionsSettingInfo
    {
        [DataMember]
        public string PortalBaseURL { get; set; }
        [DataMember]
        public string EMailServerAddress { get; set; }
        [DataMember]
        public bool EmailRequiresAuthentication { get; set; }
        [DataMember]
        public string EmailUsername { get; set; }
        [DataMember]
        public bool EmailUseSSL { get; set; }
        [DataMember]
        public int EmailPort { get; set; }
        [DataMember]
        public bool ByPassSmtpServer { get; set; }
        [DataMember]
        public string ServerName { get; set; }
        [DataMember]
        public string FileStorageLocation { get; set; }
        [DataMember]
        public bool UseLuceneFullTextSearch { get; set; }
        [DataMember]
        public bool UseTimeZoneTranslation { get; set; }
        [DataMember]
        public ServerType ServerType { get; set; }
        [DataMember]
        public string CurrentDatabase { get; set; }
        [DataMember]
        public string DatabaseType { get; set; }
        [DataMember]
        public bool HideSystemValidationWarning { get; set; }
    }

    /// <summary>
    /// Pairs a culture's name with its display name for the culture list.
    /// </summary>
    [DataContract]
    public class UserCultureInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
    }
}
