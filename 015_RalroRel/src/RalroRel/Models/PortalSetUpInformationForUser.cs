/*
 * Builds the per-user portal configuration sent to the client.
 * GeneratePortalSetUpInformationForUser copies display and behaviour flags from the portal
 * settings model, the support chat settings and the license settings into one
 * UserPortalSettingInformation, and it fills in account details such as e-mail, time zone and
 * folders. Logo, slogan and page title come from GetUserPortalSetupInfo, which uses designer
 * settings for a desktop studio session and portal settings otherwise. The user context is taken
 * once in the constructor and shared by every method. Root folder permission comes from a portal
 * setting or from the user's group membership.
 */
using RalroRel.Models.Home;
using RalroRel.Utilities;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using System.Linq;
using System.Threading.Tasks;
using TorveNor.ServiceLayer;

namespace RalroRel.Models
{
    public class PortalSetUpInformationForUser
    {
        private readonly IHttpContextAccessor contextAccessor;
        private readonly PortalSettingsModel portalSettingsModel;
        private readonly AccountService accountService;
        /// <summary>
        /// Captured once at construction from the context holder, so every later call on this
        /// instance uses this same context instead of asking the holder again.
        /// </summary>
        private readonly AbstractUserContext userContext;
        private readonly ContextHolder contextHolder;
        private readonly PortalSettingsService portalSettingsService;
        private readonly GroupService groupService;
        private readonly DeviceUtilities deviceUtilities;

        public PortalSetUpInformationForUser(
            IHttpContextAccessor contextAccessor,
            PortalSettingsModel portalSettingsModel,
            AccountService accountService,
            ContextHolder contextHolder,
            PortalSettingsService portalSettingsService,
            GroupService groupService,
            DeviceUtilities deviceUtilities)
        {
            this.contextHolder = contextHolder;
            this.contextAccessor = contextAccessor;
            this.portalSettingsModel = portalSettingsModel;
            this.accountService = accountService;
            // This reads the holder field that is assigned a few lines above; moving this line
            // before that assignment would dereference a null field.
            this.userContext = this.contextHolder.GetCurrentUserContext();
            this.portalSettingsService = portalSettingsService;
            this.groupService = groupService;
            this.deviceUtilities = deviceUtilities;
        }

        public async Task<UserPortalSettingInformation> GeneratePortalSetUpInformationForUser(bool runActionsInNewWindow = false)
        {
            PortalSettings portalSettings = this.portalSettingsModel.PortalSettings;
            UserPortalSettingInformation userPortalSetupInformationModel = new UserPortalSettingInformation();
            SupportChatSettings settings = ModuleSettingsAccessor<SupportChatSettings>.GetSettings();
            userPortalSetupInformationModel.Settings = new MvcPortalSetting();
            // This is resolved before the copying below because BrowsePageName, Logo and
            // SloganText take the studio-or-portal choice made there, not the raw portal settings.
            MvcUserPortalSetupInfo portalSetupInfo = this.GetUserPortalSetupInfo();
            userPortalSetupInformationModel.Settings.IsShowDevelopmentAction = portalSettings.ShowDevelopmentActions;
            userPortalSetupInformationModel.Settings.ActionLocation = portalSettings.ActionLocation;
            userPortalSetupInformationModel.Settings.AutoLockReloginAppearance = portalSettings.AutoLockReloginAppearance;
            userPortalSetupInformationModel.Settings.BrowsePageName = portalSetupInfo.DefaultWebPageTitle;
            userPortalSetupInformationModel.Settings.InlineSearchResultLimit = portalSettings.InlineSearchResultLimit;
            userPortalSetupInformationModel.Settings.LockPortalShortcut = portalSettings.LockPortalShortcut;
            userPortalSetupInformationModel.Settings.Logo = portalSetupInfo.Logo;
            userPortalSetupInformationModel.Settings.MinPortalHeight = portalSettings.MinPortalHeight;
            userPortalSetupInformationModel.Settings.MinPortalWidth = portalSettings.MinPortalWidth;
            userPortalSetupInformationModel.Settings.SloganText = portalSetupInfo.Slogan;
            // TimeSpan settings are sent as a double count of milliseconds, so a 5 second timeout
            // becomes 5000.
            userPortalSetupInformationModel.Settings.NotificationTimeout = portalSettings.NotificationTimeout.TotalMilliseconds;
            userPortalSetupInformationModel.Settings.NotificationItemsTimeout = portalSettings.NotificationItemsTimeout.TotalMilliseconds;
            userPortalSetupInformationModel.Settings.ShowLockPortalAction = portalSettings.ShowLockPortalAction;
            userPortalSetupInformationModel.Settings.ShowDetailLinkOnErrorDialog = portalSettings.ShowDetailLinkOnErrorDialog;
            userPortalSetupInformationModel.Settings.ExtensionsNotAllowed = portalSettings.ExtensionsNotAllowed;
            userPortalSetupInformationModel.Settings.ShowCurrentFolderNameInHeader = portalSettings.ShowCurrentFolderNameInHeader;
            userPortalSetupInformationModel.Settings.ShowFavorites = portalSettings.ShowFavorites;
            userPortalSetupInformationModel.Settings.HideWorkflowCatalog = portalSettings.HideWorkflowCatalog;
            userPortalSetupInformationModel.Settings.ShowFoldersCatalog = portalSettings.ShowFoldersCatalog;
            userPortalSetupInformationModel.Settings.ShowRecentFolder = portalSettings.ShowRecentFolder;
            userPortalSetupInformationModel.Settings.HideTopBarSearch = portalSettings.HideTopBarSearch;
            userPortalSetupInformationModel.Settings.PortalSideBarDefaultPanel = portalSettings.PortalSideBarDefaultPanel;
            userPortalSetupInformationModel.Settings.CollapsedTreeOnStartStudio = portalSettings.CollapsedTreeOnStartStudio;
            userPortalSetupInformationModel.Settings.CollapsedTreeOnStartUserPortal = portalSettings.CollapsedTreeOnStartUserPortal;
            userPortalSetupInformationModel.Settings.ShowCreateRootFolder = portalSettings.ShowCreateRootFolder;
            userPortalSetupInformationModel.Settings.UserBackAccountKey = portalSettings.UserBackAccountKey;
            userPortalSetupInformationModel.Settings.RootWorkflowCatalogItems = portalSettings.RootWorkflowCatalogItems;
            userPortalSetupInformationModel.Settings.DoNotAutoGenerateThemeCss = portalSettings.DoNotAutoGenerateThemeCss;
            userPortalSetupInformationModel.Settings.ShowLogoInHeader = portalSettings.ShowLogoInHeader;
            // The support chat values come from the module-wide SupportChatSettings read above,
            // not from the portal settings.
            userPortalSetupInformationModel.Settings.ChatServiceURL = settings.ChatServiceURL;
            userPortalSetupInformationModel.Settings.DisableSupportChat = settings.DisableSupportChat;
            userPortalSetupInformationModel.Settings.SupportEmailAddress = settings.SupportEmailAdress;
            userPortalSetupInformationModel.Settings.TimeFormat = portalSettings.TimeFormat;
            userPortalSetupInformationModel.Settings.AutoSubmitInterval = portalSettings.AutoSubmitInterval;
            bool flag = runActionsInNewWindow;
            var userContext = this.userContext;
            // This is the account of the effective context. When impersonating, it is the
            // impersonated user's account, and its time zone and folders are used below. Those
            // fields are read with no null check, so the context must resolve to an account.
            TorveNor.ServiceLayer.Services.Accounts.Account currentAccount = this.accountService.GetCurrentAccount(userContext);
            var impersonateUserContext = userContext as ImpersonateUserContext;
            // During impersonation both identities are recorded. ImpersonatedUser gets the
            // impersonated account's e-mail and CurrentUserEmail gets the real user's. Either one
            // stays unset when its account lookup returns null.
            if (impersonateUserContext != null)
            {
                TorveNor.ServiceLayer.Services.Accounts.Account account = this.accountService.GetCurrentAccount(impersonateUserContext);
                if (account != null)
                    userPortalSetupInformationModel.ImpersonatedUser = account.EmailAddress;
                TorveNor.ServiceLayer.Services.Accounts.Account realUserAccount = this.accountService.GetCurrentAccount(impersonateUserContext.RealUserContext);
                if (realUserAccount != null)
                    userPortalSetupInformationModel.CurrentUserEmail = realUserAccount.EmailAddress;
            }
            else
                userPortalSetupInformationModel.CurrentUserEmail = currentAccount.EmailAddress;
            // The display name is the e-mail chosen above, so under impersonation it names the
            // real user, not the impersonated one.
            userPortalSetupInformationModel.UserDisplayName = userPortalSetupInformationModel.CurrentUserEmail;
            userPortalSetupInformationModel.TimeZoneInformation = currentAccount.TimezoneName;
            userPortalSetupInformationModel.HomeFolderId = currentAccount.HomeFolderID;
            // Falls back to the home folder when no default folder is set. For example, a null
            // DefaultFolderId with HomeFolderID "f1" gives "f1".
            userPortalSetupInformationModel.DefaultFolderId = currentAccount.DefaultFolderId == null ? currentAccount.HomeFolderID : currentAccount.DefaultFolderId;
            userPortalSetupInformationModel.ShowSettingsInHeader = portalSettings.ShowSettingsInHeader;
            userPortalSetupInformationModel.ShowAccountInHeader = portalSettings.ShowAccountInHeader;
            userPortalSetupInformationModel.ShowAboutInHeader = portalSettings.ShowAboutInHeader;
            userPortalSetupInformationModel.ShowLockInHeader = portalSettings.ShowLockInHeader;
            userPortalSetupInformationModel.ShowLogoutInHeader = portalSettings.ShowLogoutInHeader;
            // The || short-circuits, so the group lookup in CanAddRootFolder runs only when the
            // portal does not already let every user create root folders.
            userPortalSetupInformationModel.CanAddRootFolder = portalSettings.AnyUserCreateRootFolder || CanAddRootFolder();
            userPortalSetupInformationModel.CanSetFavoriteForAllUsers = TorveNor.ServiceLayer.Services.FavoritesManager.CanSetFavoriteForAllUsers();
            userPortalSetupInformationModel.UseTimeZoneTranslation = Settings.GetSettings().UseTimeZoneTranslation;
            var licenseType = ModuleSettingsAccessor<LicenseServerSettings>.GetSettings().LicenseType;
            // The license type enum is sent as its name string.
            userPortalSetupInformationModel.LicenseType = licenseType.ToString();
            return userPortalSetupInformationModel;
        }

        /// <summary>
        /// Chooses the branding for the current session. A non-null context flagged as
        /// StudioPortal, on a device that is not a mobile or mobile tablet, gets the designer's
        /// studio logo, slogan and title. Each of these falls back on its own to the portal value
        /// when it is null. Every other case gets the portal values. ThemeName is set only in the
        /// portal branch and keeps its default value for studio sessions.
        /// </summary>
        public MvcUserPortalSetupInfo GetUserPortalSetupInfo()
        {
            MvcUserPortalSetupInfo userPortalSetupInfo = new MvcUserPortalSetupInfo();
            PortalSettings portalSettings = this.portalSettingsModel.PortalSettings;
            if (this.userContext != null && this.userContext.StudioPortal && !deviceUtilities.IsMobileOrMobileTablet())
            {
                var designerSettings = this.portalSettingsService.GetDesignerSettings(this.userContext);
                userPortalSetupInfo.Logo = designerSettings.StudioLogo ?? portalSettings.Logo;
                userPortalSetupInfo.Slogan = designerSettings.StudioSlogan ?? portalSettings.SloganText;
                userPortalSetupInfo.DefaultWebPageTitle = designerSettings.StudioWebPageTitle ?? portalSettings.DefaultWebPageTitle;
            }
            else
            {
                userPortalSetupInfo.ThemeName = portalSettings.Theme;
                userPortalSetupInfo.Slogan = portalSettings.SloganText;
                userPortalSetupInfo.Logo = portalSettings.Logo;
                userPortalSetupInfo.DefaultWebPageTitle = portalSettings.DefaultWebPageTitle;
            }
            return userPortalSetupInfo;
        }

        /// <summary>
        /// Returns true when any group name in GroupsAllowedToCreateRootFolder equals the
        /// EntityName of one of the user's groups. For example, allowed names Admins and Designers
        /// with a user in Designers gives true. An empty allowed list gives false.
        /// </summary>
        private bool CanAddRootFolder()
        {
            string[] pageGroups = this.portalSettingsModel.PortalSettings.GroupsAllowedToCreateRootFolder;
            var myGroups = this.groupService.GetMyGroups(this.userContext);
            return pageGroups.Any(g => myGroups.Any(a => a.EntityName == g));
        }


    }
}
