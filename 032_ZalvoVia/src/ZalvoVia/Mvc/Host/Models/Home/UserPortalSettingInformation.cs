/*
 * Data holders for the current user's portal. UserPortalSettingInformation gathers the display
 * name, folder ids, time zone data, header and sidebar flags, and extension rules, and it nests an
 * MvcPortalSetting with branding, action placement, lock, size limits and notification timing.
 * Neither class has any logic: their values are whatever the code that fills them assigns.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Folder;

namespace ZalvoVia.MVC.Host.Models.Home {
    public class UserPortalSettingInformation {
        public string UserDisplayName { get; set; }
        public PopUpFolderPage StartupPopUpPage { get; set; }
        /// <summary>
        /// Defaults to null, and nothing here creates it, so readers must handle a missing
        /// MvcPortalSetting.
        /// </summary>
        public MvcPortalSetting Settings { get; set; }
        public string HomeFolderId { get; set; }
        public string DefaultFodlerId { get; set; }
        public string PinnedFolderId { get; set; }

        /// <remarks>
        /// This is information about the current user's timezone encoded as a string
        /// </remarks>
        public string TimeZoneInformation { get; set; }
        
        public bool ShowSettingsInHeader { get; set; }
        public bool ShowAccountInHeader { get; set; }
        public bool ShowAboutInHeader { get; set; }
        public bool ShowLockInHeader { get; set; }
        public bool ShowLogoutInHeader { get; set; }
        public bool CanAddRootFolder { get; set; }
        public string CurrentUserEmail { get; set; }
        public string CurrentInstanceName { get; set; }
        public bool UseTimeZoneTranslation { get; set; }
        /// <summary>
        /// Every property from here to the end of the class has an internal setter, so any caller
        /// can read them but only code in this assembly can assign them.
        /// </summary>
        public bool ShowDetailLinkOnErrorDialog { get; internal set; }
        /// <summary>
        /// Defaults to null rather than an empty array until it is assigned.
        /// </summary>
        public string[] ExtensionsNotAllowed { get; internal set; }
        public bool ShowCurrentFolderNameInHeader { get; internal set; }
        public bool ShowFavorites { get; internal set; }
        public bool HideWorkflowCatalog { get; internal set; }
        public bool ShowFoldersCatalog { get; internal set; }
        public bool ShowRecentFolder { get; internal set; }
        public bool HideTopBarSearch { get; internal set; }
        /// <summary>
        /// Holds the enum's zero value until it is assigned.
        /// </summary>
        public PortalSideBarDefaultPanel PortalSideBarDefaultPanel { get; internal set; }
        /// <summary>
        /// Studio and user portal each have their own collapse flag, so setting one does not affect
        /// the other.
        /// </summary>
        public bool CollapsedTreeOnStartStudio { get; internal set; }
        public bool CollapsedTreeOnStartUserPortal { get; internal set; }
        public bool ShowCreateRootFolder { get; internal set; }
        public string UserBackAccountKey { get; internal set; }
        public string RootWorkflowCatalogItems { get; internal set; }
        public bool ShowFoldersInSubMenu { get; internal set; }
    }
    /// <summary>
    /// Branding, lock and notification settings nested inside
    /// UserPortalSettingInformation.Settings.
    /// </summary>
    public class MvcPortalSetting {
        /// <summary>
        /// Raw logo bytes, which are null when no logo is set.
        /// </summary>
        public byte[] Logo { get; set; }
        public string SloganText { get; set; }
        public MainActionLocation ActionLocation { get; set; }
        public string BrowsePageName { get; set; }
        
        public TorveNor.Design.ShortcutInfo LockPortalShortcut { get; set; }

        /// <summary>
        /// Same type as LockPortalModel.AutoLockReloginAppearance, so the value can be copied
        /// straight into that form model.
        /// </summary>
        public AutoLockReloginAppearance AutoLockReloginAppearance { get; set; }
        public int InlineSearchResultLimit { get; set; }
        public double MinPortalHeight { get; set; }
        public double MinPortalWidth { get; set; }

        /// <summary>
        /// Unlike most properties in this class, this one and AddSecureCookie have internal
        /// setters, so they can be assigned only inside this assembly.
        /// </summary>
        public bool ShowLockPortalAction { get; internal set; }
        public bool IsShowDevelopmentAction { get; set; }
        public bool AddSecureCookie { get; internal set; }
        public double NotificationTimeout { get; set; }
        public double NotificationItemsTimeout { get; set; }
    }
}
