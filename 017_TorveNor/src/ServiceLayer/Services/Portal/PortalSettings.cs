/*
 * Holds the portal's configuration as one persisted entity. Each private field is a column of
 * portal_settings through ORMField; the string arrays, the shortcut and the terms text go through
 * field converters. Each public property is a data member, grouped by category and ordered by the
 * position that PropertyClassification gives it. Field initializers set the values a new instance
 * starts with. Beyond plain storage, DefaultGroups turns the stored group ids into Group records
 * on every read, GetSystemTimeZone turns the stored zone id into a TimeZoneInfo, and BeforeSave
 * stamps the entity name before the base class saves. Other code reaches the stored instance
 * through GetSettings.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Portal
{
    /// <summary>
    /// Settings of the user portal: appearance, default pages and folders, account and password
    /// rules, number and date formats, editors and notifications. One stored instance, read through
    /// ModuleSettingsAccessor&lt;PortalSettings&gt;.
    /// </summary>
    [DataContract]
    [ORMEntity("portal_settings")]
    public class PortalSettings : AbstractModuleSettings
    {
        /// <summary>
        /// Configuration storage id of the built-in settings page of the settings folder.
        /// </summary>
        public const string DEFAULT_PAGE_ID = "PORTAL SETTINGS DEFAULT PAGE";

        /// <summary>
        /// Theme name stored as plain text. Nothing here checks that it names an existing theme.
        /// Null until set.
        /// </summary>
        [ORMField]
        private string theme;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Theme", 0)]
        public string Theme
        {
            get { return theme; }
            set { theme = value; }
        }

        /// <summary>
        /// Image bytes stored in the record itself. Null until set; the Login group has its own
        /// logo, LoginLogo.
        /// </summary>
        [ORMField]
        private byte[] logo;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Logo", 1)]
        public byte[] Logo
        {
            get { return logo; }
            set { logo = value; }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so reading it before it is set gives "" and
        /// not null.
        /// </summary>
        [ORMField]
        private string sloganText = "";

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Slogan Text", 2)]
        public string SloganText
        {
            get { return sloganText; }
            set { sloganText = value; }
        }

        /// <summary>
        /// The web page title and the browser page name start with the same fixed text but are
        /// separate columns, so changing one does not change the other.
        /// </summary>
        [ORMField]
        private string defaultWebPageTitle = "Decisions";

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Default Web Page Title", 3)]
        public string DefaultWebPageTitle
        {
            get { return defaultWebPageTitle; }
            set { defaultWebPageTitle = value; }
        }

        [ORMField]
        private string browsePageName = "Decisions";

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Browser Page Name", 4)]
        public string BrowsePageName
        {
            get { return browsePageName; }
            set { browsePageName = value; }
        }

        /// <summary>
        /// The label used for the tasks node. It starts as "My Tasks" and is stored as given, with
        /// no check against an empty value.
        /// </summary>
        [ORMField]
        private string myTasksNodeName = "My Tasks";

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "My Tasks Node Name", 5)]
        public string MyTasksNodeName
        {
            get { return myTasksNodeName; }
            set { myTasksNodeName = value; }
        }

        /// <summary>
        /// Starts at the MultiTenant member of InstanceNameVisibility.
        /// </summary>
        [ORMField]
        private InstanceNameVisibility showInstanceName = InstanceNameVisibility.MultiTenant;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Instance Name", 6)]
        public InstanceNameVisibility ShowInstanceName
        {
            get { return showInstanceName; }
            set { showInstanceName = value; }
        }

        /// <summary>
        /// In the Appearance group, these default to true: home folder, dashboards node,
        /// error-dialog detail link and invite action. Developer errors, development actions,
        /// account impersonation, contact order and submit feedback default to false.
        /// </summary>
        [ORMField]
        private bool showHomeFolder = true;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Home Folder", 7)]
        public bool ShowHomeFolder
        {
            get { return showHomeFolder; }
            set { showHomeFolder = value; }
        }

        [ORMField]
        private bool showDashboardsNode = true;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Dashboards Node", 8)]
        public bool ShowDashboardsNode
        {
            get { return showDashboardsNode; }
            set { showDashboardsNode = value; }
        }

        [ORMField]
        private bool showDetailLinkOnErrorDialog = true;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Detail Link On Error Dialog", 9)]
        public bool ShowDetailLinkOnErrorDialog
        {
            get { return showDetailLinkOnErrorDialog; }
            set { showDetailLinkOnErrorDialog = value; }
        }

        /// <summary>
        /// Off by default, as are the development actions and account impersonation switches that
        /// follow.
        /// </summary>
        [ORMField]
        private bool showDeveloperLevelErrors;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Developer Level Errors", 10)]
        public bool ShowDeveloperLevelErrors
        {
            get { return showDeveloperLevelErrors; }
            set { showDeveloperLevelErrors = value; }
        }

        [ORMField]
        private bool showDevelopmentActions;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Development Actions", 11)]
        public bool ShowDevelopmentActions
        {
            get { return showDevelopmentActions; }
            set { showDevelopmentActions = value; }
        }

        [ORMField]
        private bool showAcctImpersonationAction;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Account Impersonation Action", 12)]
        public bool ShowAcctImpersonationAction
        {
            get { return showAcctImpersonationAction; }
            set { showAcctImpersonationAction = value; }
        }

        /// <summary>
        /// One of the Appearance switches that start on.
        /// </summary>
        [ORMField]
        private bool showInviteAction = true;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Invite Action", 13)]
        public bool ShowInviteAction
        {
            get { return showInviteAction; }
            set { showInviteAction = value; }
        }

        [ORMField]
        private bool showContactOrder;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Contact Order", 14)]
        public bool ShowContactOrder
        {
            get { return showContactOrder; }
            set { showContactOrder = value; }
        }

        /// <summary>
        /// Off by default. Turning it on does not fill SubmitFeedbackAddress, which stays null
        /// until set.
        /// </summary>
        [ORMField]
        private bool showSubmitFeedback;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Show Submit Feedback", 15)]
        public bool ShowSubmitFeedback
        {
            get { return showSubmitFeedback; }
            set { showSubmitFeedback = value; }
        }

        /// <summary>
        /// Off by default, so a new instance does not treat tablets as mobile devices.
        /// </summary>
        [ORMField]
        private bool useMobilePortalonTablet;

        /// <summary>
        /// Tablets get the mobile portal instead of the desktop one.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Use Mobile Portal On Tablet", 30)]
        public bool UseMobilePortalonTablet
        {
            get { return useMobilePortalonTablet; }
            set { useMobilePortalonTablet = value; }
        }

        /// <summary>
        /// Free text with no format check here. Null until set.
        /// </summary>
        [ORMField]
        private string submitFeedbackAddress;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Submit Feedback Address", 16)]
        public string SubmitFeedbackAddress
        {
            get { return submitFeedbackAddress; }
            set { submitFeedbackAddress = value; }
        }

        /// <summary>
        /// Free text, null until set. No link or page check is made here.
        /// </summary>
        [ORMField]
        private string helpDocumenationPage;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Help Documentation Page", 17)]
        public string HelpDocumenationPage
        {
            get { return helpDocumenationPage; }
            set { helpDocumenationPage = value; }
        }

        /// <summary>
        /// The field has no initializer, so it starts at the ChromeSetting member with value 0.
        /// </summary>
        [ORMField]
        private ChromeSetting newWindowStyle;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "New Window Style", 18)]
        public ChromeSetting NewWindowStyle
        {
            get { return newWindowStyle; }
            set { newWindowStyle = value; }
        }

        /// <summary>
        /// Neither field has an initializer, so width and height both start at 0. There is no range
        /// check, and any int, including a negative one, is stored as given.
        /// </summary>
        [ORMField]
        private int defaultEditorWidth;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Default Editor Width", 19)]
        public int DefaultEditorWidth
        {
            get { return defaultEditorWidth; }
            set { defaultEditorWidth = value; }
        }

        [ORMField]
        private int defaultEditorHeight;

        [DataMember]
        [PropertyClassification(new string[] { "Appearance" }, "Default Editor Height", 20)]
        public int DefaultEditorHeight
        {
            get { return defaultEditorHeight; }
            set { defaultEditorHeight = value; }
        }

        /// <summary>
        /// The default page id, HTML page id and page name are three independent columns. Nothing
        /// here keeps them in step, so setting an id does not update the name. All start as null.
        /// </summary>
        [ORMField]
        private string navigateDefaultPageId;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Default Page", 0)]
        public string NavigateDefaultPageId
        {
            get { return navigateDefaultPageId; }
            set { navigateDefaultPageId = value; }
        }

        [ORMField]
        private string navigateDefaultHTMLPageId;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Default HTML Page", 1)]
        public string NavigateDefaultHTMLPageId
        {
            get { return navigateDefaultHTMLPageId; }
            set { navigateDefaultHTMLPageId = value; }
        }

        [ORMField]
        private string navigateDefaultPageName;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Default Page Name", 2)]
        public string NavigateDefaultPageName
        {
            get { return navigateDefaultPageName; }
            set { navigateDefaultPageName = value; }
        }

        /// <summary>
        /// The three default-page switches (show it, show it even when a system page is set, show
        /// it even when a user page is set) all start off.
        /// </summary>
        [ORMField]
        private bool showDefaultPage;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Show Default Page", 3)]
        public bool ShowDefaultPage
        {
            get { return showDefaultPage; }
            set { showDefaultPage = value; }
        }

        [ORMField]
        private bool showDefaultPageIfSystemPageSpecified;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Show Default Page If System Page Specified", 4)]
        public bool ShowDefaultPageIfSystemPageSpecified
        {
            get { return showDefaultPageIfSystemPageSpecified; }
            set { showDefaultPageIfSystemPageSpecified = value; }
        }

        [ORMField]
        private bool showDefaultPageIfUserPageSpecified;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Show Default Page If User Page Specified", 5)]
        public bool ShowDefaultPageIfUserPageSpecified
        {
            get { return showDefaultPageIfUserPageSpecified; }
            set { showDefaultPageIfUserPageSpecified = value; }
        }

        /// <summary>
        /// The browse view, and the browse page for administrators, both start on.
        /// </summary>
        [ORMField]
        private bool showBrowseView = true;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Show Browse View", 6)]
        public bool ShowBrowseView
        {
            get { return showBrowseView; }
            set { showBrowseView = value; }
        }

        [ORMField]
        private bool showBrowsePageToAdministrators = true;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Show Browse Page To Administrators", 7)]
        public bool ShowBrowsePageToAdministrators
        {
            get { return showBrowsePageToAdministrators; }
            set { showBrowsePageToAdministrators = value; }
        }

        /// <summary>
        /// The process view page and sub-process view page ids and names all start as null and are
        /// stored as given, with no check that the pages exist.
        /// </summary>
        [ORMField]
        private string processViewPage;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Process View Page", 8)]
        public string ProcessViewPage
        {
            get { return processViewPage; }
            set { processViewPage = value; }
        }

        [ORMField]
        private string processViewPageName;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Process View Page Name", 9)]
        public string ProcessViewPageName
        {
            get { return processViewPageName; }
            set { processViewPageName = value; }
        }

        [ORMField]
        private string processViewPageWithParentProcessLink;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Process View Page With Parent Process Link", 10)]
        public string ProcessViewPageWithParentProcessLink
        {
            get { return processViewPageWithParentProcessLink; }
            set { processViewPageWithParentProcessLink = value; }
        }

        [ORMField]
        private string subProcessViewPage;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Sub Process View Page", 11)]
        public string SubProcessViewPage
        {
            get { return subProcessViewPage; }
            set { subProcessViewPage = value; }
        }

        [ORMField]
        private string subProcessViewPageWithParentProcessLink;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Sub Process View Page With Parent Process Link", 12)]
        public string SubProcessViewPageWithParentProcessLink
        {
            get { return subProcessViewPageWithParentProcessLink; }
            set { subProcessViewPageWithParentProcessLink = value; }
        }

        /// <summary>
        /// Flow id for the login UI in the Pages group. It is a separate column from
        /// LoginUserFlowId in the Login group, and null until set.
        /// </summary>
        [ORMField]
        private string loginUserUIFlowId;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Login User UI Flow", 13)]
        public string LoginUserUIFlowId
        {
            get { return loginUserUIFlowId; }
            set { loginUserUIFlowId = value; }
        }

        /// <summary>
        /// A nullable column. Null, the default, is stored and read back as null, separately from
        /// 0.
        /// </summary>
        [ORMField]
        private int? reportAutoPagingThreshold;

        /// <summary>
        /// Reports in the portal show at most this many rows at a time and page the rest; none
        /// when empty.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Report Auto Paging Threshold", 14)]
        public int? ReportAutoPagingThreshold
        {
            get { return reportAutoPagingThreshold; }
            set { reportAutoPagingThreshold = value; }
        }

        /// <summary>
        /// The "silver part" settings come in sets of four, one for each part kind: Base,
        /// Container, Child and Chromeless. Each is its own column and property, numbered
        /// consecutively in the Pages group. These first four control showing actions on the part
        /// header and start false.
        /// </summary>
        [ORMField]
        private bool silverPartBaseShowActionsOnHeader;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Show Actions On Base Part Header", 15)]
        public bool SilverPartBaseShowActionsOnHeader
        {
            get { return silverPartBaseShowActionsOnHeader; }
            set { silverPartBaseShowActionsOnHeader = value; }
        }

        [ORMField]
        private bool silverPartContainerShowActionsOnHeader;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Show Actions On Container Part Header", 16)]
        public bool SilverPartContainerShowActionsOnHeader
        {
            get { return silverPartContainerShowActionsOnHeader; }
            set { silverPartContainerShowActionsOnHeader = value; }
        }

        [ORMField]
        private bool silverPartChildShowActionsOnHeader;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Show Actions On Child Part Header", 17)]
        public bool SilverPartChildShowActionsOnHeader
        {
            get { return silverPartChildShowActionsOnHeader; }
            set { silverPartChildShowActionsOnHeader = value; }
        }

        [ORMField]
        private bool silverPartChromelessShowActionsOnHeader;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Show Actions On Chromeless Part Header", 18)]
        public bool SilverPartChromelessShowActionsOnHeader
        {
            get { return silverPartChromelessShowActionsOnHeader; }
            set { silverPartChromelessShowActionsOnHeader = value; }
        }

        /// <summary>
        /// Dark-theme flags for the four part kinds, at positions 19–22. All start false.
        /// </summary>
        [ORMField]
        private bool silverPartBaseHasDarkTheme;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Has Dark Theme", 19)]
        public bool SilverPartBaseHasDarkTheme
        {
            get { return silverPartBaseHasDarkTheme; }
            set { silverPartBaseHasDarkTheme = value; }
        }

        [ORMField]
        private bool silverPartContainerHasDarkTheme;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Has Dark Theme", 20)]
        public bool SilverPartContainerHasDarkTheme
        {
            get { return silverPartContainerHasDarkTheme; }
            set { silverPartContainerHasDarkTheme = value; }
        }

        [ORMField]
        private bool silverPartChildHasDarkTheme;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Has Dark Theme", 21)]
        public bool SilverPartChildHasDarkTheme
        {
            get { return silverPartChildHasDarkTheme; }
            set { silverPartChildHasDarkTheme = value; }
        }

        [ORMField]
        private bool silverPartChromelessHasDarkTheme;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Has Dark Theme", 22)]
        public bool SilverPartChromelessHasDarkTheme
        {
            get { return silverPartChromelessHasDarkTheme; }
            set { silverPartChromelessHasDarkTheme = value; }
        }

        /// <summary>
        /// Hide-action-menu flags for the four part kinds, at positions 23–26. All start false.
        /// </summary>
        [ORMField]
        private bool silverPartBaseHideActionMenu;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Hide Action Menu", 23)]
        public bool SilverPartBaseHideActionMenu
        {
            get { return silverPartBaseHideActionMenu; }
            set { silverPartBaseHideActionMenu = value; }
        }

        [ORMField]
        private bool silverPartContainerHideActionMenu;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Hide Action Menu", 24)]
        public bool SilverPartContainerHideActionMenu
        {
            get { return silverPartContainerHideActionMenu; }
            set { silverPartContainerHideActionMenu = value; }
        }

        [ORMField]
        private bool silverPartChildHideActionMenu;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Hide Action Menu", 25)]
        public bool SilverPartChildHideActionMenu
        {
            get { return silverPartChildHideActionMenu; }
            set { silverPartChildHideActionMenu = value; }
        }

        [ORMField]
        private bool silverPartChromelessHideActionMenu;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Hide Action Menu", 26)]
        public bool SilverPartChromelessHideActionMenu
        {
            get { return silverPartChromelessHideActionMenu; }
            set { silverPartChromelessHideActionMenu = value; }
        }

        /// <summary>
        /// Hide-header flags for the four part kinds, at positions 27–30. All start false.
        /// </summary>
        [ORMField]
        private bool silverPartBaseHideHeader;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Hide Header", 27)]
        public bool SilverPartBaseHideHeader
        {
            get { return silverPartBaseHideHeader; }
            set { silverPartBaseHideHeader = value; }
        }

        [ORMField]
        private bool silverPartContainerHideHeader;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Hide Header", 28)]
        public bool SilverPartContainerHideHeader
        {
            get { return silverPartContainerHideHeader; }
            set { silverPartContainerHideHeader = value; }
        }

        [ORMField]
        private bool silverPartChildHideHeader;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Hide Header", 29)]
        public bool SilverPartChildHideHeader
        {
            get { return silverPartChildHideHeader; }
            set { silverPartChildHideHeader = value; }
        }

        [ORMField]
        private bool silverPartChromelessHideHeader;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Hide Header", 30)]
        public bool SilverPartChromelessHideHeader
        {
            get { return silverPartChromelessHideHeader; }
            set { silverPartChromelessHideHeader = value; }
        }

        /// <summary>
        /// Show-actions-as-icons flags for the four part kinds, at positions 31–34. All start
        /// false.
        /// </summary>
        [ORMField]
        private bool silverPartBaseShowActionsAsIcons;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Show Actions As Icons", 31)]
        public bool SilverPartBaseShowActionsAsIcons
        {
            get { return silverPartBaseShowActionsAsIcons; }
            set { silverPartBaseShowActionsAsIcons = value; }
        }

        [ORMField]
        private bool silverPartContainerShowActionsAsIcons;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Show Actions As Icons", 32)]
        public bool SilverPartContainerShowActionsAsIcons
        {
            get { return silverPartContainerShowActionsAsIcons; }
            set { silverPartContainerShowActionsAsIcons = value; }
        }

        [ORMField]
        private bool silverPartChildShowActionsAsIcons;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Show Actions As Icons", 33)]
        public bool SilverPartChildShowActionsAsIcons
        {
            get { return silverPartChildShowActionsAsIcons; }
            set { silverPartChildShowActionsAsIcons = value; }
        }

        [ORMField]
        private bool silverPartChromelessShowActionsAsIcons;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Show Actions As Icons", 34)]
        public bool SilverPartChromelessShowActionsAsIcons
        {
            get { return silverPartChromelessShowActionsAsIcons; }
            set { silverPartChromelessShowActionsAsIcons = value; }
        }

        /// <summary>
        /// Small-title flags for the four part kinds, at positions 35–38. All start false.
        /// </summary>
        [ORMField]
        private bool silverPartBaseSmallTitle;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Small Title", 35)]
        public bool SilverPartBaseSmallTitle
        {
            get { return silverPartBaseSmallTitle; }
            set { silverPartBaseSmallTitle = value; }
        }

        [ORMField]
        private bool silverPartContainerSmallTitle;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Small Title", 36)]
        public bool SilverPartContainerSmallTitle
        {
            get { return silverPartContainerSmallTitle; }
            set { silverPartContainerSmallTitle = value; }
        }

        [ORMField]
        private bool silverPartChildSmallTitle;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Small Title", 37)]
        public bool SilverPartChildSmallTitle
        {
            get { return silverPartChildSmallTitle; }
            set { silverPartChildSmallTitle = value; }
        }

        [ORMField]
        private bool silverPartChromelessSmallTitle;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Small Title", 38)]
        public bool SilverPartChromelessSmallTitle
        {
            get { return silverPartChromelessSmallTitle; }
            set { silverPartChromelessSmallTitle = value; }
        }

        /// <summary>
        /// Closable flags for the four part kinds, at positions 39–42. All start false.
        /// </summary>
        [ORMField]
        private bool silverPartBaseIsClosable;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Is Closable", 39)]
        public bool SilverPartBaseIsClosable
        {
            get { return silverPartBaseIsClosable; }
            set { silverPartBaseIsClosable = value; }
        }

        [ORMField]
        private bool silverPartContainerIsClosable;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Is Closable", 40)]
        public bool SilverPartContainerIsClosable
        {
            get { return silverPartContainerIsClosable; }
            set { silverPartContainerIsClosable = value; }
        }

        [ORMField]
        private bool silverPartChildIsClosable;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Is Closable", 41)]
        public bool SilverPartChildIsClosable
        {
            get { return silverPartChildIsClosable; }
            set { silverPartChildIsClosable = value; }
        }

        [ORMField]
        private bool silverPartChromelessIsClosable;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Is Closable", 42)]
        public bool SilverPartChromelessIsClosable
        {
            get { return silverPartChromelessIsClosable; }
            set { silverPartChromelessIsClosable = value; }
        }

        /// <summary>
        /// IsCollapsable flags for the four part kinds, at positions 43–46. All start false.
        /// </summary>
        [ORMField]
        private bool silverPartBaseIsCollapsable;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Is Collapsable", 43)]
        public bool SilverPartBaseIsCollapsable
        {
            get { return silverPartBaseIsCollapsable; }
            set { silverPartBaseIsCollapsable = value; }
        }

        [ORMField]
        private bool silverPartContainerIsCollapsable;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Is Collapsable", 44)]
        public bool SilverPartContainerIsCollapsable
        {
            get { return silverPartContainerIsCollapsable; }
            set { silverPartContainerIsCollapsable = value; }
        }

        [ORMField]
        private bool silverPartChildIsCollapsable;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Is Collapsable", 45)]
        public bool SilverPartChildIsCollapsable
        {
            get { return silverPartChildIsCollapsable; }
            set { silverPartChildIsCollapsable = value; }
        }

        [ORMField]
        private bool silverPartChromelessIsCollapsable;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Is Collapsable", 46)]
        public bool SilverPartChromelessIsCollapsable
        {
            get { return silverPartChromelessIsCollapsable; }
            set { silverPartChromelessIsCollapsable = value; }
        }

        /// <summary>
        /// Transparency flags for the four part kinds, at positions 47–50. All start false.
        /// </summary>
        [ORMField]
        private bool silverPartBaseIsTransparent;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Is Transparent", 47)]
        public bool SilverPartBaseIsTransparent
        {
            get { return silverPartBaseIsTransparent; }
            set { silverPartBaseIsTransparent = value; }
        }

        [ORMField]
        private bool silverPartContainerIsTransparent;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Is Transparent", 48)]
        public bool SilverPartContainerIsTransparent
        {
            get { return silverPartContainerIsTransparent; }
            set { silverPartContainerIsTransparent = value; }
        }

        [ORMField]
        private bool silverPartChildIsTransparent;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Is Transparent", 49)]
        public bool SilverPartChildIsTransparent
        {
            get { return silverPartChildIsTransparent; }
            set { silverPartChildIsTransparent = value; }
        }

        [ORMField]
        private bool silverPartChromelessIsTransparent;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Is Transparent", 50)]
        public bool SilverPartChromelessIsTransparent
        {
            get { return silverPartChromelessIsTransparent; }
            set { silverPartChromelessIsTransparent = value; }
        }

        /// <summary>
        /// The margins are four sets of four ints, one per part kind: vertical and horizontal, at
        /// the border and inside, at positions 51–66. None has an initializer, so all start at 0.
        /// There is no range check, and negative values are stored as given.
        /// </summary>
        [ORMField]
        private int silverPartBaseVerticalMarginAtBorder;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Vertical Margin At Border", 51)]
        public int SilverPartBaseVerticalMarginAtBorder
        {
            get { return silverPartBaseVerticalMarginAtBorder; }
            set { silverPartBaseVerticalMarginAtBorder = value; }
        }

        [ORMField]
        private int silverPartContainerVerticalMarginAtBorder;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Vertical Margin At Border", 52)]
        public int SilverPartContainerVerticalMarginAtBorder
        {
            get { return silverPartContainerVerticalMarginAtBorder; }
            set { silverPartContainerVerticalMarginAtBorder = value; }
        }

        [ORMField]
        private int silverPartChildVerticalMarginAtBorder;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Vertical Margin At Border", 53)]
        public int SilverPartChildVerticalMarginAtBorder
        {
            get { return silverPartChildVerticalMarginAtBorder; }
            set { silverPartChildVerticalMarginAtBorder = value; }
        }

        [ORMField]
        private int silverPartChromelessVerticalMarginAtBorder;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Vertical Margin At Border", 54)]
        public int SilverPartChromelessVerticalMarginAtBorder
        {
            get { return silverPartChromelessVerticalMarginAtBorder; }
            set { silverPartChromelessVerticalMarginAtBorder = value; }
        }

        /// <summary>
        /// Horizontal margin at the border, for each part kind, at positions 55–58. Default 0.
        /// </summary>
        [ORMField]
        private int silverPartBaseHorizontalMarginAtBorder;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Horizontal Margin At Border", 55)]
        public int SilverPartBaseHorizontalMarginAtBorder
        {
            get { return silverPartBaseHorizontalMarginAtBorder; }
            set { silverPartBaseHorizontalMarginAtBorder = value; }
        }

        [ORMField]
        private int silverPartContainerHorizontalMarginAtBorder;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Horizontal Margin At Border", 56)]
        public int SilverPartContainerHorizontalMarginAtBorder
        {
            get { return silverPartContainerHorizontalMarginAtBorder; }
            set { silverPartContainerHorizontalMarginAtBorder = value; }
        }

        [ORMField]
        private int silverPartChildHorizontalMarginAtBorder;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Horizontal Margin At Border", 57)]
        public int SilverPartChildHorizontalMarginAtBorder
        {
            get { return silverPartChildHorizontalMarginAtBorder; }
            set { silverPartChildHorizontalMarginAtBorder = value; }
        }

        [ORMField]
        private int silverPartChromelessHorizontalMarginAtBorder;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Horizontal Margin At Border", 58)]
        public int SilverPartChromelessHorizontalMarginAtBorder
        {
            get { return silverPartChromelessHorizontalMarginAtBorder; }
            set { silverPartChromelessHorizontalMarginAtBorder = value; }
        }

        /// <summary>
        /// Vertical margin inside, for each part kind, at positions 59–62. Default 0.
        /// </summary>
        [ORMField]
        private int silverPartBaseVerticalMarginInside;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Vertical Margin Inside", 59)]
        public int SilverPartBaseVerticalMarginInside
        {
            get { return silverPartBaseVerticalMarginInside; }
            set { silverPartBaseVerticalMarginInside = value; }
        }

        [ORMField]
        private int silverPartContainerVerticalMarginInside;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Vertical Margin Inside", 60)]
        public int SilverPartContainerVerticalMarginInside
        {
            get { return silverPartContainerVerticalMarginInside; }
            set { silverPartContainerVerticalMarginInside = value; }
        }

        [ORMField]
        private int silverPartChildVerticalMarginInside;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Vertical Margin Inside", 61)]
        public int SilverPartChildVerticalMarginInside
        {
            get { return silverPartChildVerticalMarginInside; }
            set { silverPartChildVerticalMarginInside = value; }
        }

        [ORMField]
        private int silverPartChromelessVerticalMarginInside;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Vertical Margin Inside", 62)]
        public int SilverPartChromelessVerticalMarginInside
        {
            get { return silverPartChromelessVerticalMarginInside; }
            set { silverPartChromelessVerticalMarginInside = value; }
        }

        /// <summary>
        /// Horizontal margin inside, for each part kind, at positions 63–66. Default 0.
        /// </summary>
        [ORMField]
        private int silverPartBaseHorizontalMarginInside;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Base Part Horizontal Margin Inside", 63)]
        public int SilverPartBaseHorizontalMarginInside
        {
            get { return silverPartBaseHorizontalMarginInside; }
            set { silverPartBaseHorizontalMarginInside = value; }
        }

        [ORMField]
        private int silverPartContainerHorizontalMarginInside;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Container Part Horizontal Margin Inside", 64)]
        public int SilverPartContainerHorizontalMarginInside
        {
            get { return silverPartContainerHorizontalMarginInside; }
            set { silverPartContainerHorizontalMarginInside = value; }
        }

        [ORMField]
        private int silverPartChildHorizontalMarginInside;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Child Part Horizontal Margin Inside", 65)]
        public int SilverPartChildHorizontalMarginInside
        {
            get { return silverPartChildHorizontalMarginInside; }
            set { silverPartChildHorizontalMarginInside = value; }
        }

        [ORMField]
        private int silverPartChromelessHorizontalMarginInside;

        [DataMember]
        [PropertyClassification(new string[] { "Pages" }, "Chromeless Part Horizontal Margin Inside", 66)]
        public int SilverPartChromelessHorizontalMarginInside
        {
            get { return silverPartChromelessHorizontalMarginInside; }
            set { silverPartChromelessHorizontalMarginInside = value; }
        }

        /// <summary>
        /// Folder id, null until set. Nothing here checks that the folder exists.
        /// </summary>
        [ORMField]
        private string defaultFolderId;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Default Folder", 0)]
        public string DefaultFolderId
        {
            get { return defaultFolderId; }
            set { defaultFolderId = value; }
        }

        /// <summary>
        /// Off by default. GroupsAllowedToCreateRootFolder below is a separate list.
        /// </summary>
        [ORMField]
        private bool anyUserCreateRootFolder;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Any User Can Create Root Folder", 1)]
        public bool AnyUserCreateRootFolder
        {
            get { return anyUserCreateRootFolder; }
            set { anyUserCreateRootFolder = value; }
        }

        /// <summary>
        /// Starts as an empty array, not null, and is stored in a single column through
        /// StringArrayFieldConverter. Setting null through the property replaces the empty array
        /// with null.
        /// </summary>
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] groupsAllowedToCreateRootFolder = new string[0];

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Groups Allowed To Create Root Folder", 2)]
        public string[] GroupsAllowedToCreateRootFolder
        {
            get { return groupsAllowedToCreateRootFolder; }
            set { groupsAllowedToCreateRootFolder = value; }
        }

        /// <summary>
        /// Starts at 100. None of the Folders limits has a range check, so 0 or a negative value is
        /// stored as given.
        /// </summary>
        [ORMField]
        private int searchFolderThreshold = 100;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Search Folder Threshold", 3)]
        public int SearchFolderThreshold
        {
            get { return searchFolderThreshold; }
            set { searchFolderThreshold = value; }
        }

        /// <summary>
        /// Starts at 500.
        /// </summary>
        [ORMField]
        private int folderSearchResultLimit = 500;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Folder Search Result Limit", 4)]
        public int FolderSearchResultLimit
        {
            get { return folderSearchResultLimit; }
            set { folderSearchResultLimit = value; }
        }

        /// <summary>
        /// Starts at 10.
        /// </summary>
        [ORMField]
        private int maxRecentItems = 10;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Max Recent Items", 5)]
        public int MaxRecentItems
        {
            get { return maxRecentItems; }
            set { maxRecentItems = value; }
        }

        /// <summary>
        /// Starts at 100.
        /// </summary>
        [ORMField]
        private int groupAccountLimit = 100;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Group Account Limit", 6)]
        public int GroupAccountLimit
        {
            get { return groupAccountLimit; }
            set { groupAccountLimit = value; }
        }

        /// <summary>
        /// Off by default, so text search is available on a new instance.
        /// </summary>
        [ORMField]
        private bool disableTextSearch;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Disable Text Search", 7)]
        public bool DisableTextSearch
        {
            get { return disableTextSearch; }
            set { disableTextSearch = value; }
        }

        /// <summary>
        /// Unlike GroupsAllowedToCreateRootFolder, this array has no initializer and starts as
        /// null, so readers get null rather than an empty list until it is set. It is stored
        /// through StringArrayFieldConverter.
        /// </summary>
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] extensionsNotAllowed;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "File Extensions Not Allowed", 8)]
        public string[] ExtensionsNotAllowed
        {
            get { return extensionsNotAllowed; }
            set { extensionsNotAllowed = value; }
        }

        /// <summary>
        /// Address text, null until set. No format check is made here.
        /// </summary>
        [ORMField]
        private string defaultEmailAddress;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Default Email Address", 0)]
        public string DefaultEmailAddress
        {
            get { return defaultEmailAddress; }
            set { defaultEmailAddress = value; }
        }

        /// <summary>
        /// Self-registration starts off, and RegisteredUsersMustConfirm starts on.
        /// </summary>
        [ORMField]
        private bool allowSelfRegisterUsers;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Allow Self Register Users", 1)]
        public bool AllowSelfRegisterUsers
        {
            get { return allowSelfRegisterUsers; }
            set { allowSelfRegisterUsers = value; }
        }

        [ORMField]
        private bool registeredUsersMustConfirm = true;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Registered Users Must Confirm", 2)]
        public bool RegisteredUsersMustConfirm
        {
            get { return registeredUsersMustConfirm; }
            set { registeredUsersMustConfirm = value; }
        }

        /// <summary>
        /// Starts as a root-relative path beginning with '/'.
        /// </summary>
        [ORMField]
        private string confirmationPageLocation = "/Account/ConfirmAccount";

        /// <summary>
        /// Portal page, relative to the portal's base url, that confirms a registered account; the
        /// confirmation mail links to it with the confirmation code as its id parameter.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Confirmation Page Location", 18)]
        public string ConfirmationPageLocation
        {
            get { return confirmationPageLocation; }
            set { confirmationPageLocation = value; }
        }

        /// <summary>
        /// Guest account, hidden remember-me and IP-locked sessions all start off.
        /// </summary>
        [ORMField]
        private bool enableGuestAccount;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Enable Guest Account", 3)]
        public bool EnableGuestAccount
        {
            get { return enableGuestAccount; }
            set { enableGuestAccount = value; }
        }

        [ORMField]
        private bool hideRememberMe;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Hide Remember Me", 4)]
        public bool HideRememberMe
        {
            get { return hideRememberMe; }
            set { hideRememberMe = value; }
        }

        [ORMField]
        private bool lockSessionToIPAddress;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Lock Session To IP Address", 5)]
        public bool LockSessionToIPAddress
        {
            get { return lockSessionToIPAddress; }
            set { lockSessionToIPAddress = value; }
        }

        /// <summary>
        /// Eight hours by default, stored as a TimeSpan column.
        /// </summary>
        [ORMField]
        private TimeSpan userSessionLength = TimeSpan.FromHours(8);

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "User Session Length", 6)]
        public TimeSpan UserSessionLength
        {
            get { return userSessionLength; }
            set { userSessionLength = value; }
        }

        /// <summary>
        /// Off by default. AutoLockTimeout below starts at fifteen minutes either way.
        /// </summary>
        [ORMField]
        private bool autoLockScreen;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Auto Lock Screen", 7)]
        public bool AutoLockScreen
        {
            get { return autoLockScreen; }
            set { autoLockScreen = value; }
        }

        [ORMField]
        private TimeSpan autoLockTimeout = TimeSpan.FromMinutes(15);

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Auto Lock Timeout", 8)]
        public TimeSpan AutoLockTimeout
        {
            get { return autoLockTimeout; }
            set { autoLockTimeout = value; }
        }

        /// <summary>
        /// Off by default.
        /// </summary>
        [ORMField]
        private bool isAccountExpirationEnabled;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Account Expiration Enabled", 9)]
        public bool IsAccountExpirationEnabled
        {
            get { return isAccountExpirationEnabled; }
            set { isAccountExpirationEnabled = value; }
        }

        [ORMField]
        private bool showNewUserWelcomeWizard;

        /// <summary>
        /// Runs the new user wizard flow when a new user first opens the portal.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Show New User Welcome Wizard", 18)]
        public bool ShowNewUserWelcomeWizard
        {
            get { return showNewUserWelcomeWizard; }
            set { showNewUserWelcomeWizard = value; }
        }

        /// <summary>
        /// Off by default, so NumberOfAttempts starts out with lockout disabled.
        /// </summary>
        [ORMField]
        private bool isLockoutEnabled;

        /// <summary>
        /// Locks an account after NumberOfAttempts failed logins.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Lockout Enabled", 16)]
        public bool IsLockoutEnabled
        {
            get { return isLockoutEnabled; }
            set { isLockoutEnabled = value; }
        }

        /// <summary>
        /// Starts at 5. No lower bound is enforced here, so 0 or a negative value is stored as
        /// given.
        /// </summary>
        [ORMField]
        private int numberOfAttempts = 5;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Number Of Attempts", 17)]
        public int NumberOfAttempts
        {
            get { return numberOfAttempts; }
            set { numberOfAttempts = value; }
        }

        /// <summary>
        /// Starts at 90 and is stored as given, with no range check.
        /// </summary>
        [ORMField]
        private int passwordExpiresDays = 90;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Password Expires Days", 10)]
        public int PasswordExpiresDays
        {
            get { return passwordExpiresDays; }
            set { passwordExpiresDays = value; }
        }

        /// <summary>
        /// Starts at 8. The three character-class flags below all start off.
        /// </summary>
        [ORMField]
        private int minPasswordChars = 8;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Min Password Characters", 11)]
        public int MinPasswordChars
        {
            get { return minPasswordChars; }
            set { minPasswordChars = value; }
        }

        [ORMField]
        private bool isUpperLowerCase;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Password Needs Upper And Lower Case", 12)]
        public bool IsUpperLowerCase
        {
            get { return isUpperLowerCase; }
            set { isUpperLowerCase = value; }
        }

        [ORMField]
        private bool isNumber;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Password Needs Number", 13)]
        public bool IsNumber
        {
            get { return isNumber; }
            set { isNumber = value; }
        }

        [ORMField]
        private bool isSymbole;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Password Needs Symbol", 14)]
        public bool IsSymbole
        {
            get { return isSymbole; }
            set { isSymbole = value; }
        }

        /// <summary>
        /// No initializer, so it is null until set. Stored in one column through
        /// StringArrayFieldConverter.
        /// </summary>
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] securityQuestionForAccount;

        [DataMember]
        [PropertyClassification(new string[] { "Accounts" }, "Security Questions For Account", 15)]
        public string[] SecurityQuestionForAccount
        {
            get { return securityQuestionForAccount; }
            set { securityQuestionForAccount = value; }
        }

        /// <summary>
        /// In the Contacts group, securing in edit mode and in readonly mode both start off,
        /// addresses in the contact view start on, and auto add starts off.
        /// </summary>
        [ORMField]
        private bool secureContactsInEditMode;

        [DataMember]
        [PropertyClassification(new string[] { "Contacts" }, "Secure Contacts In Edit Mode", 0)]
        public bool SecureContactsInEditMode
        {
            get { return secureContactsInEditMode; }
            set { secureContactsInEditMode = value; }
        }

        [ORMField]
        private bool secureContactsInReadonlyMode;

        [DataMember]
        [PropertyClassification(new string[] { "Contacts" }, "Secure Contacts In Readonly Mode", 1)]
        public bool SecureContactsInReadonlyMode
        {
            get { return secureContactsInReadonlyMode; }
            set { secureContactsInReadonlyMode = value; }
        }

        [ORMField]
        private bool includeAddressesInContactView = true;

        [DataMember]
        [PropertyClassification(new string[] { "Contacts" }, "Include Addresses In Contact View", 2)]
        public bool IncludeAddressesInContactView
        {
            get { return includeAddressesInContactView; }
            set { includeAddressesInContactView = value; }
        }

        [ORMField]
        private bool allowAutoAdd;

        [DataMember]
        [PropertyClassification(new string[] { "Contacts" }, "Allow Auto Add", 3)]
        public bool AllowAutoAdd
        {
            get { return allowAutoAdd; }
            set { allowAutoAdd = value; }
        }

        /// <summary>
        /// Culture and language names are free text with no validation here. Both are null until
        /// set.
        /// </summary>
        [ORMField]
        private string instanceDefaultCulture;

        [DataMember]
        [PropertyClassification(new string[] { "Formats" }, "Instance Default Culture", 0)]
        public string InstanceDefaultCulture
        {
            get { return instanceDefaultCulture; }
            set { instanceDefaultCulture = value; }
        }

        /// <summary>
        /// Holds a system time zone id that GetSystemTimeZone resolves. Null until set.
        /// </summary>
        [ORMField]
        private string systemTimeZone;

        [DataMember]
        [TimezonePicker]
        [PropertyClassification(new string[] { "Formats" }, "System Time Zone", 1)]
        public string SystemTimeZone
        {
            get { return systemTimeZone; }
            set { systemTimeZone = value; }
        }

        [ORMField]
        private string defaultLanguage;

        [DataMember]
        [PropertyClassification(new string[] { "Formats" }, "Default Language", 2)]
        public string DefaultLanguage
        {
            get { return defaultLanguage; }
            set { defaultLanguage = value; }
        }

        /// <summary>
        /// Starts at the No member of TranslateStrings.
        /// </summary>
        [ORMField]
        private TranslateStrings translation = TranslateStrings.No;

        [DataMember]
        [PropertyClassification(new string[] { "Formats" }, "Translation", 3)]
        public TranslateStrings Translation
        {
            get { return translation; }
            set { translation = value; }
        }

        /// <summary>
        /// Starts at UseCultureDefault. The decimal digits and separator settings below are stored
        /// alongside it whatever source is chosen.
        /// </summary>
        [ORMField]
        private NumberFormatSource numberFormatSource = NumberFormatSource.UseCultureDefault;

        [DataMember]
        [PropertyClassification(new string[] { "Formats" }, "Number Format Source", 4)]
        public NumberFormatSource NumberFormatSource
        {
            get { return numberFormatSource; }
            set { numberFormatSource = value; }
        }

        /// <summary>
        /// Starts at 2, with no range check.
        /// </summary>
        [ORMField]
        private int defaultNumberDecimalDigits = 2;

        [DataMember]
        [PropertyClassification(new string[] { "Formats" }, "Default Number Decimal Digits", 5)]
        public int DefaultNumberDecimalDigits
        {
            get { return defaultNumberDecimalDigits; }
            set { defaultNumberDecimalDigits = value; }
        }

        /// <summary>
        /// Starts on. NumberGroupSeparator below starts as a comma and is stored as any string,
        /// including empty.
        /// </summary>
        [ORMField]
        private bool useNumberGroupSeparator = true;

        [DataMember]
        [PropertyClassification(new string[] { "Formats" }, "Use Number Group Separator", 6)]
        public bool UseNumberGroupSeparator
        {
            get { return useNumberGroupSeparator; }
            set { useNumberGroupSeparator = value; }
        }

        [ORMField]
        private string numberGroupSeparator = ",";

        [DataMember]
        [PropertyClassification(new string[] { "Formats" }, "Number Group Separator", 7)]
        public string NumberGroupSeparator
        {
            get { return numberGroupSeparator; }
            set { numberGroupSeparator = value; }
        }

        /// <summary>
        /// The date format and time format both start at their Default members.
        /// </summary>
        [ORMField]
        private DateFormats dateFormat = DateFormats.Default;

        [DataMember]
        [PropertyClassification(new string[] { "Formats" }, "Date Format", 8)]
        public DateFormats DateFormat
        {
            get { return dateFormat; }
            set { dateFormat = value; }
        }

        [ORMField]
        private TimeFormats timeFormat = TimeFormats.Default;

        [DataMember]
        [PropertyClassification(new string[] { "Formats" }, "Time Format", 9)]
        public TimeFormats TimeFormat
        {
            get { return timeFormat; }
            set { timeFormat = value; }
        }

        /// <summary>
        /// The three auto-submit switches start off. The interval starts at 1000; this class gives
        /// no unit for it.
        /// </summary>
        [ORMField]
        private bool autoSubmitEditorValue;

        [DataMember]
        [PropertyClassification(new string[] { "Editors" }, "Auto Submit Editor Value", 0)]
        public bool AutoSubmitEditorValue
        {
            get { return autoSubmitEditorValue; }
            set { autoSubmitEditorValue = value; }
        }

        [ORMField]
        private bool autoSubmitEditorOnFirstType;

        [DataMember]
        [PropertyClassification(new string[] { "Editors" }, "Auto Submit Editor On First Type", 1)]
        public bool AutoSubmitEditorOnFirstType
        {
            get { return autoSubmitEditorOnFirstType; }
            set { autoSubmitEditorOnFirstType = value; }
        }

        [ORMField]
        private bool autoSubmitEditorOnClear;

        [DataMember]
        [PropertyClassification(new string[] { "Editors" }, "Auto Submit Editor On Clear", 2)]
        public bool AutoSubmitEditorOnClear
        {
            get { return autoSubmitEditorOnClear; }
            set { autoSubmitEditorOnClear = value; }
        }

        [ORMField]
        private int autoSubmitInterval = 1000;

        [DataMember]
        [PropertyClassification(new string[] { "Editors" }, "Auto Submit Interval", 3)]
        public int AutoSubmitInterval
        {
            get { return autoSubmitInterval; }
            set { autoSubmitInterval = value; }
        }

        /// <summary>
        /// Starts at five seconds. NotificationItemsTimeout below starts at thirty seconds.
        /// </summary>
        [ORMField]
        private TimeSpan notificationTimeout = TimeSpan.FromSeconds(5);

        [DataMember]
        [PropertyClassification(new string[] { "Notifications" }, "Notification Timeout", 0)]
        public TimeSpan NotificationTimeout
        {
            get { return notificationTimeout; }
            set { notificationTimeout = value; }
        }

        [ORMField]
        private TimeSpan notificationItemsTimeout = TimeSpan.FromSeconds(30);

        [DataMember]
        [PropertyClassification(new string[] { "Notifications" }, "Notification Items Timeout", 1)]
        public TimeSpan NotificationItemsTimeout
        {
            get { return notificationItemsTimeout; }
            set { notificationItemsTimeout = value; }
        }

        /// <summary>
        /// Opting out and turning off notify-to-me both start off. Report structure change
        /// notifications start on.
        /// </summary>
        [ORMField]
        private bool allowUsersToOptOutOfNotifications;

        [DataMember]
        [PropertyClassification(new string[] { "Notifications" }, "Allow Users To Opt Out Of Notifications", 2)]
        public bool AllowUsersToOptOutOfNotifications
        {
            get { return allowUsersToOptOutOfNotifications; }
            set { allowUsersToOptOutOfNotifications = value; }
        }

        [ORMField]
        private bool turnOffNotifyToMe;

        [DataMember]
        [PropertyClassification(new string[] { "Notifications" }, "Turn Off Notify To Me", 3)]
        public bool TurnOffNotifyToMe
        {
            get { return turnOffNotifyToMe; }
            set { turnOffNotifyToMe = value; }
        }

        [ORMField]
        private bool notifyReportStructureChange = true;

        [DataMember]
        [PropertyClassification(new string[] { "Notifications" }, "Notify Report Structure Change", 4)]
        public bool NotifyReportStructureChange
        {
            get { return notifyReportStructureChange; }
            set { notifyReportStructureChange = value; }
        }

        /// <summary>
        /// Starts at Both. PortalSideBarDefaultPanel starts at Folders.
        /// </summary>
        [ORMField]
        private MainActionLocation actionLocation = MainActionLocation.Both;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Main Action Location", 0)]
        public MainActionLocation ActionLocation
        {
            get { return actionLocation; }
            set { actionLocation = value; }
        }

        [ORMField]
        private PortalSideBarDefaultPanel portalSideBarDefaultPanel = PortalSideBarDefaultPanel.Folders;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Side Bar Default Panel", 1)]
        public PortalSideBarDefaultPanel PortalSideBarDefaultPanel
        {
            get { return portalSideBarDefaultPanel; }
            set { portalSideBarDefaultPanel = value; }
        }

        /// <summary>
        /// Both collapsed-tree flags start false, so a new instance starts with the trees expanded.
        /// </summary>
        [ORMField]
        private bool collapsedTreeOnStartStudio;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Collapsed Tree On Start (Studio)", 2)]
        public bool CollapsedTreeOnStartStudio
        {
            get { return collapsedTreeOnStartStudio; }
            set { collapsedTreeOnStartStudio = value; }
        }

        [ORMField]
        private bool collapsedTreeOnStartUserPortal;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Collapsed Tree On Start (User Portal)", 3)]
        public bool CollapsedTreeOnStartUserPortal
        {
            get { return collapsedTreeOnStartUserPortal; }
            set { collapsedTreeOnStartUserPortal = value; }
        }

        /// <summary>
        /// Favorites, the recent folder and the folders catalog start shown. HideWorkflowCatalog
        /// starts false.
        /// </summary>
        [ORMField]
        private bool showFavorites = true;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Show Favorites", 4)]
        public bool ShowFavorites
        {
            get { return showFavorites; }
            set { showFavorites = value; }
        }

        [ORMField]
        private bool showRecentFolder = true;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Show Recent Folder", 5)]
        public bool ShowRecentFolder
        {
            get { return showRecentFolder; }
            set { showRecentFolder = value; }
        }

        [ORMField]
        private bool showFoldersCatalog = true;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Show Folders Catalog", 6)]
        public bool ShowFoldersCatalog
        {
            get { return showFoldersCatalog; }
            set { showFoldersCatalog = value; }
        }

        [ORMField]
        private bool hideWorkflowCatalog;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Hide Workflow Catalog", 7)]
        public bool HideWorkflowCatalog
        {
            get { return hideWorkflowCatalog; }
            set { hideWorkflowCatalog = value; }
        }

        /// <summary>
        /// Free text, null until set. This class gives it no format.
        /// </summary>
        [ORMField]
        private string rootWorkflowCatalogItems;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Root Workflow Catalog Items", 8)]
        public string RootWorkflowCatalogItems
        {
            get { return rootWorkflowCatalogItems; }
            set { rootWorkflowCatalogItems = value; }
        }

        /// <summary>
        /// Starts on.
        /// </summary>
        [ORMField]
        private bool showCreateRootFolder = true;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Show Create Root Folder", 9)]
        public bool ShowCreateRootFolder
        {
            get { return showCreateRootFolder; }
            set { showCreateRootFolder = value; }
        }

        /// <summary>
        /// Off by default. InlineSearchResultLimit starts at 10 whether or not the top bar search
        /// is hidden.
        /// </summary>
        [ORMField]
        private bool hideTopBarSearch;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Hide Top Bar Search", 10)]
        public bool HideTopBarSearch
        {
            get { return hideTopBarSearch; }
            set { hideTopBarSearch = value; }
        }

        [ORMField]
        private int inlineSearchResultLimit = 10;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Inline Search Result Limit", 11)]
        public int InlineSearchResultLimit
        {
            get { return inlineSearchResultLimit; }
            set { inlineSearchResultLimit = value; }
        }

        /// <summary>
        /// Neither double has an initializer, so minimum height and width both start at 0.
        /// </summary>
        [ORMField]
        private double minPortalHeight;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Min Portal Height", 12)]
        public double MinPortalHeight
        {
            get { return minPortalHeight; }
            set { minPortalHeight = value; }
        }

        [ORMField]
        private double minPortalWidth;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Min Portal Width", 13)]
        public double MinPortalWidth
        {
            get { return minPortalWidth; }
            set { minPortalWidth = value; }
        }

        /// <summary>
        /// Off by default.
        /// </summary>
        [ORMField]
        private bool doNotAutoGenerateThemeCss;

        [DataMember]
        [PropertyClassification(new string[] { "Layout" }, "Do Not Auto Generate Theme Css", 14)]
        public bool DoNotAutoGenerateThemeCss
        {
            get { return doNotAutoGenerateThemeCss; }
            set { doNotAutoGenerateThemeCss = value; }
        }

        /// <summary>
        /// All seven Header flags start true: logo, folder name, settings, account, about, lock and
        /// logout.
        /// </summary>
        [ORMField]
        private bool showLogoInHeader = true;

        [DataMember]
        [PropertyClassification(new string[] { "Header" }, "Show Logo In Header", 0)]
        public bool ShowLogoInHeader
        {
            get { return showLogoInHeader; }
            set { showLogoInHeader = value; }
        }

        [ORMField]
        private bool showCurrentFolderNameInHeader = true;

        [DataMember]
        [PropertyClassification(new string[] { "Header" }, "Show Current Folder Name In Header", 1)]
        public bool ShowCurrentFolderNameInHeader
        {
            get { return showCurrentFolderNameInHeader; }
            set { showCurrentFolderNameInHeader = value; }
        }

        [ORMField]
        private bool showSettingsInHeader = true;

        [DataMember]
        [PropertyClassification(new string[] { "Header" }, "Show Settings In Header", 2)]
        public bool ShowSettingsInHeader
        {
            get { return showSettingsInHeader; }
            set { showSettingsInHeader = value; }
        }

        [ORMField]
        private bool showAccountInHeader = true;

        [DataMember]
        [PropertyClassification(new string[] { "Header" }, "Show Account In Header", 3)]
        public bool ShowAccountInHeader
        {
            get { return showAccountInHeader; }
            set { showAccountInHeader = value; }
        }

        [ORMField]
        private bool showAboutInHeader = true;

        [DataMember]
        [PropertyClassification(new string[] { "Header" }, "Show About In Header", 4)]
        public bool ShowAboutInHeader
        {
            get { return showAboutInHeader; }
            set { showAboutInHeader = value; }
        }

        [ORMField]
        private bool showLockInHeader = true;

        [DataMember]
        [PropertyClassification(new string[] { "Header" }, "Show Lock In Header", 5)]
        public bool ShowLockInHeader
        {
            get { return showLockInHeader; }
            set { showLockInHeader = value; }
        }

        [ORMField]
        private bool showLogoutInHeader = true;

        [DataMember]
        [PropertyClassification(new string[] { "Header" }, "Show Logout In Header", 6)]
        public bool ShowLogoutInHeader
        {
            get { return showLogoutInHeader; }
            set { showLogoutInHeader = value; }
        }

        /// <summary>
        /// Starts on.
        /// </summary>
        [ORMField]
        private bool showLockPortalAction = true;

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Show Lock Portal Action", 0)]
        public bool ShowLockPortalAction
        {
            get { return showLockPortalAction; }
            set { showLockPortalAction = value; }
        }

        /// <summary>
        /// ShortcutInfo is stored as XML in one column through ORMXmlSerializedFieldConverter. Null
        /// until set.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private ShortcutInfo lockPortalShortcut;

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Lock Portal Shortcut", 1)]
        public ShortcutInfo LockPortalShortcut
        {
            get { return lockPortalShortcut; }
            set { lockPortalShortcut = value; }
        }

        /// <summary>
        /// Starts at ShowUserNameAsLabel.
        /// </summary>
        [ORMField]
        private AutoLockReloginAppearance autoLockReloginAppearance = AutoLockReloginAppearance.ShowUserNameAsLabel;

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "Relogin Appearance", 2)]
        public AutoLockReloginAppearance AutoLockReloginAppearance
        {
            get { return autoLockReloginAppearance; }
            set { autoLockReloginAppearance = value; }
        }

        /// <summary>
        /// Text, null until set.
        /// </summary>
        [ORMField]
        private string userBackAccountKey;

        [DataMember]
        [PropertyClassification(new string[] { "Lock" }, "User Back Account Key", 3)]
        public string UserBackAccountKey
        {
            get { return userBackAccountKey; }
            set { userBackAccountKey = value; }
        }

        /// <summary>
        /// Off by default. LoginLogo below is kept as separate bytes and is null until set.
        /// </summary>
        [ORMField]
        private bool differentLoginLogo;

        [DataMember]
        [PropertyClassification(new string[] { "Login" }, "Different Login Logo", 0)]
        public bool DifferentLoginLogo
        {
            get { return differentLoginLogo; }
            set { differentLoginLogo = value; }
        }

        [ORMField]
        private byte[] loginLogo;

        [DataMember]
        [PropertyClassification(new string[] { "Login" }, "Login Logo", 1)]
        public byte[] LoginLogo
        {
            get { return loginLogo; }
            set { loginLogo = value; }
        }

        /// <summary>
        /// Off by default.
        /// </summary>
        [ORMField]
        private bool hideForgotPasswordLink;

        [DataMember]
        [PropertyClassification(new string[] { "Login" }, "Hide Forgot Password Link", 2)]
        public bool HideForgotPasswordLink
        {
            get { return hideForgotPasswordLink; }
            set { hideForgotPasswordLink = value; }
        }

        /// <summary>
        /// Contact and help URLs are free text, null until set. They are not checked as URLs here.
        /// </summary>
        [ORMField]
        private string contactUsURL;

        [DataMember]
        [PropertyClassification(new string[] { "Login" }, "Contact Us URL", 3)]
        public string ContactUsURL
        {
            get { return contactUsURL; }
            set { contactUsURL = value; }
        }

        [ORMField]
        private string helpURL;

        [DataMember]
        [PropertyClassification(new string[] { "Login" }, "Help URL", 4)]
        public string HelpURL
        {
            get { return helpURL; }
            set { helpURL = value; }
        }

        /// <summary>
        /// Stored through TextFieldConverter rather than the plain string mapping the other text
        /// fields use. Null until set.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        private string termsOfServices;

        [DataMember]
        [PropertyClassification(new string[] { "Login" }, "Terms Of Services", 5)]
        public string TermsOfServices
        {
            get { return termsOfServices; }
            set { termsOfServices = value; }
        }

        /// <summary>
        /// No initializer, so it is null until set. DefaultGroups treats null and empty alike.
        /// </summary>
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] defaultGroupIds;

        /// <summary>
        /// Ids of the groups a self-registered account is put in.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Login" }, "Default Groups", 6)]
        public string[] DefaultGroupIds
        {
            get { return defaultGroupIds; }
            set { defaultGroupIds = value; }
        }

        /// <summary>
        /// A separate column from LoginUserUIFlowId in the Pages group. Null until set.
        /// </summary>
        [ORMField]
        private string loginUserFlowId;

        /// <summary>
        /// Id of the flow (Login User Flow behavior) that runs each time a user logs in.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Login" }, "Login User Flow", 7)]
        public string LoginUserFlowId
        {
            get { return loginUserFlowId; }
            set { loginUserFlowId = value; }
        }

        /// <summary>
        /// The groups of DefaultGroupIds that exist.
        /// </summary>
        [PropertyHidden]
        public Group[] DefaultGroups
        {
            // Neither an ORM field nor a data member. It is computed on every read, and each read
            // queries the database.
            get
            {
                // A null or empty id list returns an empty array without a query.
                if (defaultGroupIds == null || defaultGroupIds.Length == 0)
                    return new Group[0];
                // Fetches all the ids in one call. A null result becomes an empty array, so
                // callers never get null.
                return new ORM<Group>().Fetch(defaultGroupIds, false, false) ?? new Group[0];
            }
        }

        /// <summary>
        /// The time zone named by SystemTimeZone; an empty or unknown name gives the server's
        /// local time zone.
        /// </summary>
        public TimeZoneInfo GetSystemTimeZone()
        {
            // A null or empty id skips the lookup and goes straight to the local zone.
            if (!string.IsNullOrEmpty(SystemTimeZone))
            {
                try
                {
                    // Both the not-found and the invalid-zone exceptions are caught, so corrupt
                    // zone data also falls back to the local zone. Any other exception propagates.
                    return TimeZoneInfo.FindSystemTimeZoneById(SystemTimeZone);
                }
                catch (TimeZoneNotFoundException)
                {
                }
                catch (InvalidTimeZoneException)
                {
                }
            }
            // For example, "Nowhere/Zone" is not found, the exception is caught, and the result is
            // TimeZoneInfo.Local.
            return TimeZoneInfo.Local;
        }

        public override void BeforeSave()
        {
            // Overwrites any EntityName before every save, so the stored record always carries
            // this fixed name. It is set before base.BeforeSave runs, so the base class already
            // sees it.
            EntityName = "Portal Settings";

            base.BeforeSave();
        }

        public static PortalSettings GetSettings()
        {
            // Returns the stored instance through ModuleSettingsAccessor, so callers do not have
            // to name the generic accessor.
            return ModuleSettingsAccessor<PortalSettings>.GetSettings();
        }
    }
}
