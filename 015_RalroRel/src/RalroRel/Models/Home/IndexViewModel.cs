using NorbeTix.UI.Forms;
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Portal;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;

namespace RalroRel.Models.Home
{

    /// <summary>
    /// Model for homeindex
    /// </summary>
    public class IndexViewModel
    {
        /// <summary>
        /// List of date range aware components of the summary folder, if any
        /// </summary>
        public IFormComponent[] DateRangeAwareComponents { get; internal set; } = new IFormComponent[0];
        /// <summary>
        /// This is a public field rather than a property, so serializers and binders that only
        /// handle properties may skip it.
        /// </summary>
        public UserPortalSetupInfo PortalSetupInfo;
        /// <summary>
        /// Defaults to true, so the chrome bar is updated unless a caller turns this off.
        /// </summary>
        public bool UpdateChromeBar = true;

        public IndexViewModel() { }
        /// <summary>
        /// Portal Setup
        /// </summary>
        public UserPortalSettingInformation PortalSetup { get; set; }
        /// <summary>
        /// List of top level folders
        /// </summary>
        public IEnumerable<FolderForTreeViewModel> Folders { get; set; }
        /// <summary>
        /// Home Folder
        /// </summary>
        public FolderForTree HomeFolder { get; set; }
        /// <summary>
        /// Current Folder
        /// </summary>
        public FolderForTree CurrentFolder { get; set; }
        /// <summary>
        /// Current Folder Details
        /// </summary>
        public FolderViewData CurrentFolderView { get; set; }
        /// <summary>
        /// Current Page Name;
        /// </summary>
        public string CurrentPageName { get; set; }
        /// <summary>
        /// Current Page Id
        /// </summary>
        public string CurrentPageId { get; set; }
        /// <summary>
        /// Current Page Parameters
        /// </summary>
        public string InitParams { get; set; }
        /// <summary>
        /// XAP Source
        /// </summary>
        public string XAPSource { get; set; }
        /// <summary>
        /// Current folder action headers
        /// </summary>
        public ActionsWrapper[] Actions { get; set; }
        /// <summary>
        /// Current folder's theme file path
        /// </summary>
        public string ThemeFilePath { get; set; }
        /// <summary>
        /// Current folder filteren page info
        /// </summary>
        public ViewPageData[] FilteredPages { get; set; }
        /// <summary>
        /// Text to display on the page, if the caller sets any.
        /// </summary>
        public string MessageToShow { get; set; }
        /// <summary>
        /// Holds the request parameters that the home page was opened with.
        /// </summary>
        public HomeIndexParameters UrlParameters { get; set; }
        
    }

    /// <summary>
    /// Collects the optional ids and display options that can be passed when the home page is
    /// opened. Any member left unset means that option was not supplied.
    /// </summary>
    public class HomeIndexParameters
    {
        public string PageName { get; set; }
        public bool RunActionsInNewWindow { get; set; }
        public string AssignmentId { get; set; }
        public string FlowId { get; set; }
        public string MatrixRuleId { get; set; }
        public string FlowTrackingId { get; set; }
        public string StepTrackingId { get; set; }
        public string FormId { get; set; }
        public string PageId { get; set; }
        public string RuleId { get; set; }
        public string SampleId { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        /// <summary>
        /// This is nullable, so a missing chrome setting can be told apart from an explicit one.
        /// </summary>
        public Welnotec.Core.ChromeSetting? Chrome { get; set; }
        /// <summary>
        /// Sizes are kept as strings here. OpenElementRegistrationModel parses them, reading an
        /// empty value as not set.
        /// </summary>
        public string SizeX { get; set; }
        public string SizeY { get; set; }
        public bool ShowFolderInfoInTitle { get; set; }

    }

    /// <summary>
    /// Model containing Portal information
    /// </summary>
    public class UserPortalSettingInformation
    {
        /// <summary>
        /// This is nullable, so no value means no chrome setting was supplied.
        /// </summary>
        public Welnotec.Core.ChromeSetting? Chrome { get; set; }
        /// <summary>
        /// The Display name for the current User
        /// </summary>
        public string UserDisplayName { get; set; }
        /// <summary>
        /// Information about the portals StartupPopup page
        /// </summary>
        public PopUpFolderPage StartupPopUpPage { get; set; }
        /// <summary>
        /// Server Portal Settings
        /// </summary>
        public MvcPortalSetting Settings { get; set; }
        /// <summary>
        /// Home Folder ID
        /// </summary>
        public string HomeFolderId { get; set; }
        /// <summary>
        /// Default Folder ID
        /// </summary>
        public string DefaultFolderId { get; set; }
        /// <summary>
        /// TimeZone Informaiton
        /// </summary>
        public string TimeZoneInformation { get; set; }
        /// <summary>
        /// Each of these flags controls whether one item is shown in the portal header.
        /// </summary>
        public bool ShowSettingsInHeader { get; set; }
        public bool ShowAccountInHeader { get; set; }
        public bool ShowAboutInHeader { get; set; }
        public bool ShowLockInHeader { get; set; }
        public bool ShowLogoutInHeader { get; set; }

        public bool CanAddRootFolder { get; set; }

        public bool CanSetFavoriteForAllUsers { get; set; }
        public string CurrentUserEmail { get; set; }
        /// <summary>
        /// The user being impersonated, if any.
        /// </summary>
        public string ImpersonatedUser { get; set; }

        public string CurrentInstanceName { get; set; }
        /// <summary>
        /// First loaded page
        /// </summary>
        public string InitialFolderId { get; set; }
        /// <summary>
        /// Tells the page whether to translate times using TimeZoneInformation.
        /// </summary>
        public bool UseTimeZoneTranslation { get; set; }

        public string LicenseType { get; set; }

    }

    /// <summary>
    /// Portal Setttings Model for DependencyResolution
    /// </summary>
    public class MvcPortalSetting
    {
        /// <summary>
        /// Get or set to show logo in header of portal. 
        /// </summary>
        public bool ShowLogoInHeader { get; set; }

        /// <summary>
        /// Sets the logo to be shown in the header of the portal.
        /// </summary>
        public byte[] Logo { get; set; }

        /// <summary>
        /// Text to be shown as a slogan in the main portal page.
        /// </summary>
        public string SloganText { get; set; }

        /// <summary>
        /// Location of Main Actions.
        /// </summary>

        public MainActionLocation ActionLocation { get; set; }

        /// <summary>
        /// Page within a folder, that will be used as the default page for browsing. If the folder doesn't have that 
        /// page, it will just return the first page.
        /// </summary>

        public string BrowsePageName { get; set; }

        /// <summary>
        /// Portal related setting
        /// Lock portal shortcut
        /// </summary>
        public ShortcutInfo LockPortalShortcut { get; set; }

        /// <summary>
        /// Portal related setting
        /// Lock the portal because of the inactivity or NOT.
        /// </summary>
        public AutoLockReloginAppearance AutoLockReloginAppearance { get; set; }
        /// <summary>
        /// The upper limit of result in the portal search.
        /// </summary>
        public int InlineSearchResultLimit { get; set; }

        /// <summary>
        /// The minimum portal height and width are given in double units.
        /// </summary>
        public double MinPortalHeight { get; set; }

        public double MinPortalWidth { get; set; }

        public bool IsShowDevelopmentAction { get; set; }

        /// <summary>
        /// These two timeouts are doubles, and their units are set by the code that reads them.
        /// </summary>
        public double NotificationTimeout { get; set; }
        public double NotificationItemsTimeout { get; set; }
        /// <summary>
        /// ShowLockPortalAction can be set only from inside this assembly.
        /// </summary>
        public bool ShowLockPortalAction { get; internal set; }

        public bool ShowDetailLinkOnErrorDialog { get; set; }
        /// <summary>
        /// Lists the file extensions that may not be used.
        /// </summary>
        public string[] ExtensionsNotAllowed { get; set; }

        public bool ShowCurrentFolderNameInHeader { get; set; }
        /// <summary>
        /// Shows the favorite items in the side panel
        /// </summary>
        public bool ShowFavorites { get; set; }
        /// <summary>
        /// Hides the whole Workflow Catalog from the left side, including the favorites.
        /// </summary>
        public bool HideWorkflowCatalog { get; set; }
        /// <summary>
        /// Shows the Folder Catalog in the left side.
        /// </summary>
        public bool ShowFoldersCatalog { get; set; }
        /// <summary>
        /// Shows the recently viewed items in the side panel
        /// </summary>
        public bool ShowRecentFolder { get; set; }
        /// <summary>
        /// If this value set to TRUE, then top bar search box cannot be shown.
        /// </summary>
        public bool HideTopBarSearch { get; set; }

        /// <summary>
        /// The default panel that will be shown inside the side pane in the portal.
        /// </summary>
        public PortalSideBarDefaultPanel PortalSideBarDefaultPanel { get; set; }

        /// <summary>
        /// Show the fold\hide the Folder Tree panel while user first login.
        /// </summary>
        public bool CollapsedTreeOnStartStudio { get; set; }

        /// <summary>
        /// Show the fold\hide the System Folder panel while user first login.
        /// </summary>
        public bool CollapsedTreeOnStartUserPortal { get; set; }

        /// <summary>
        /// Shows the [Create Root Folder] action in Home menu.
        /// </summary>
        public bool ShowCreateRootFolder { get; set; }

        /// <summary>
        /// If not null, will show the user back button in the account menu list that will login to that account and get
        /// the account key present.
        /// </summary>
        public string UserBackAccountKey { get; set; }

        /// <summary>
        /// Stored as a single string.
        /// </summary>
        public string RootWorkflowCatalogItems { get; set; }
        /// <summary>
        /// When true, the theme CSS is not generated automatically.
        /// </summary>
        public bool DoNotAutoGenerateThemeCss { get; set; }

        /// <summary>
        /// The display format for time data
        /// </summary>
        public TimeFormats TimeFormat { get; set; }
        /// <summary>
        /// The interval of checking the element's data changed.
        /// </summary>
        public int AutoSubmitInterval { get; internal set; }

        /// <summary>
        /// The address of the chat service.
        /// </summary>
        public string ChatServiceURL { get; set; }

        /// <summary>
        /// When true, the support chat is turned off.
        /// </summary>
        public bool DisableSupportChat { get; set; }

        public string SupportEmailAddress { get; set; }
    }
    /// <summary>
    /// Portal User Setup Info Model for Dependency Resolution
    /// </summary>
    public class MvcUserPortalSetupInfo
    {
        /// <summary>
        /// The theme name, slogan, page title and logo for the current user's portal.
        /// </summary>
        public string ThemeName { get; set; }
        public string Slogan { get; set; }
        public string DefaultWebPageTitle { get; set; }
        public byte[] Logo { get; set; }
    }

    /// <summary>
    /// Groups action headers and actions under one header. Order gives the position of the group.
    /// </summary>
    public class ActionsWrapper
    {
        public ActionHeader[] ActionsHeader { get; set; }
        public BaseActionType[] Actions { get; set; }
        public string Header { get; set; }
        public int Order { get; set; }
    }
}
