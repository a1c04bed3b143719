/*
 * Holds the designer studio's stored settings as one persisted object. Each setting is a private
 * field mapped to storage by ORMField and exposed through a serialized property, which
 * PropertyClassification places in a labelled, numbered group. Callers reach the shared object
 * through Instance or GetSettings, and both go straight to ModuleSettingsAccessor. Most properties
 * only pass values through. The logic sits in a few helpers that fall back to built-in defaults
 * when a setting is empty: the documentation template, the colour palette, and the
 * default-template list kept as separator-joined strings. The static template helpers fetch the
 * settings themselves, and the setter saves them after changing the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Components.Page.ReportViewer;

namespace TorveNor.Design
{
    /// <summary>
    /// Settings of the designer studio: what the studio shows and exports, who may do what with
    /// connections and reports, unit test runs, the default templates of new elements and the
    /// default colour palette. One stored instance, read through
    /// ModuleSettingsAccessor&lt;DesignerSettings&gt;.
    /// </summary>
    [DataContract]
    [ORMEntity("designer_settings")]
    public class DesignerSettings : AbstractModuleSettings
    {
        /// <summary>
        /// Joins the parts of a default-template entry. GetTemplateKey puts it after the element
        /// type and after the sub type, so every key ends with it. Because of that, a prefix match
        /// cannot run into a longer type name: "Form||" is not a prefix of "FormX||abc".
        /// </summary>
        private const char TEMPLATE_SEPARATOR = '|';

        /// <summary>
        /// Used by GetAllDefaultColors only when DefaultColors is null or empty. Since this array
        /// is never empty, the modulo in GetDefaultColor never divides by zero.
        /// </summary>
        private static readonly string[] DefaultPalette = new string[]
        {
            "#2D9CDB", "#27AE60", "#F2994A", "#EB5757", "#9B51E0", "#F2C94C", "#56CCF2", "#6FCF97"
        };

        /// <summary>
        /// The project documentation template used until another one is set. It is rendered with
        /// NVelocity and sees the project as $Project.
        /// </summary>
        public const string DEFAULT_PROJECT_DOCUMENTATION_TEMPLATE =
            "<html><head><title>$ProjectFolderName</title></head><body>\n" +
            "<h1>$ProjectFolderName</h1>\n<p>$!ProjectDescription</p>\n" +
            "#if($Project.HasFlows())<h2>Flows</h2><ul>#foreach($flow in $Project.Flows)<li>$flow.FlowName</li>#end</ul>#end\n" +
            "#if($Project.HasForms())<h2>Forms</h2><ul>#foreach($form in $Project.Forms)<li>$form.Name</li>#end</ul>#end\n" +
            "#if($Project.HasRules())<h2>Rules</h2><ul>#foreach($rule in $Project.StatementRules)<li>$rule.Name</li>#end</ul>#end\n" +
            "#if($Project.HasDataTypes())<h2>Data Types</h2><ul>#foreach($type in $Project.Datatypes)<li>$type.Name</li>#end</ul>#end\n" +
            "</body></html>";

        /// <summary>
        /// Same result as GetSettings. Both ask ModuleSettingsAccessor on every access, and this
        /// class keeps no static copy of its own.
        /// </summary>
        public static DesignerSettings Instance
        {
            get { return ModuleSettingsAccessor<DesignerSettings>.GetSettings(); }
        }

        /// <summary>
        /// The static template helpers below use this call, so they always work on whatever object
        /// the accessor returns at that moment.
        /// </summary>
        public static DesignerSettings GetSettings()
        {
            return ModuleSettingsAccessor<DesignerSettings>.GetSettings();
        }

        #region Studio

        /// <summary>
        /// Starts as a fixed title rather than null, unlike the slogan, which starts empty, and the
        /// logo, which starts null.
        /// </summary>
        [ORMField]
        private string studioWebPageTitle = "Decisions Studio";

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Web Page Title", 0)]
        public string StudioWebPageTitle
        {
            get { return studioWebPageTitle; }
            set { studioWebPageTitle = value; }
        }

        [ORMField]
        private string studioSlogan = "";

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Slogan", 1)]
        public string StudioSlogan
        {
            get { return studioSlogan; }
            set { studioSlogan = value; }
        }

        /// <summary>
        /// Raw image bytes, null until a logo is set. The property returns and stores the array
        /// itself without copying, so changing its contents changes the setting in memory.
        /// </summary>
        [ORMField]
        private byte[] studioLogo;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Logo", 2)]
        public byte[] StudioLogo
        {
            get { return studioLogo; }
            set { studioLogo = value; }
        }

        /// <summary>
        /// A new settings object starts with DefaultStepShape.Box. The property accepts any value
        /// of the enum.
        /// </summary>
        [ORMField]
        private DefaultStepShape defaultStepShape = DefaultStepShape.Box;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Default Step Shape", 3)]
        public DefaultStepShape DefaultStepShape
        {
            get { return defaultStepShape; }
            set { defaultStepShape = value; }
        }

        [ORMField]
        private bool hideMyAppsFolder;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Hide My Apps Folder", 4)]
        public bool HideMyAppsFolder
        {
            get { return hideMyAppsFolder; }
            set { hideMyAppsFolder = value; }
        }

        [ORMField]
        private bool showCaseIndicatorsInRuleText;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Show Case Indicators In Rule Text", 5)]
        public bool ShowCaseIndicatorsInRuleText
        {
            get { return showCaseIndicatorsInRuleText; }
            set { showCaseIndicatorsInRuleText = value; }
        }

        /// <summary>
        /// Null until set. The property passes any string through unchanged, the empty string
        /// included.
        /// </summary>
        [ORMField]
        private string userDefinedTypeAddMenuCategory;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "User Defined Type Add Menu Category", 6)]
        public string UserDefinedTypeAddMenuCategory
        {
            get { return userDefinedTypeAddMenuCategory; }
            set { userDefinedTypeAddMenuCategory = value; }
        }

        /// <summary>
        /// The only field here that names its ORM column explicitly. It starts at 5, and nothing in
        /// this class rejects zero or negative counts.
        /// </summary>
        [ORMField("warn_if_related_to_more_than_x_rules_and_flows")]
        private int showWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows = 5;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Warn When Saving An Item Used By More Than", 7)]
        public int ShowWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows
        {
            get { return showWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows; }
            set { showWarningIfItemIsRelatedToMoreThanXOtherRulesandFlows = value; }
        }

        /// <summary>
        /// Starts at 1000. Any int is accepted, zero and negative values included.
        /// </summary>
        [ORMField]
        private int maxLookupListSize = 1000;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Max Lookup List Size", 8)]
        public int MaxLookupListSize
        {
            get { return maxLookupListSize; }
            set { maxLookupListSize = value; }
        }

        /// <summary>
        /// Starts as true, while the help-request flag below starts as false.
        /// </summary>
        [ORMField]
        private bool rememberToRecent = true;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Remember Run Results To Recent", 9)]
        public bool RememberToRecent
        {
            get { return rememberToRecent; }
            set { rememberToRecent = value; }
        }

        [ORMField]
        private bool submitHelpRequestAutomatically;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Submit Help Requests Automatically", 10)]
        public bool SubmitHelpRequestAutomatically
        {
            get { return submitHelpRequestAutomatically; }
            set { submitHelpRequestAutomatically = value; }
        }

        /// <summary>
        /// Stays null until set. GetProjectDocumentationTemplate, not this property, supplies the
        /// built-in template in that case, so reading this property can return null.
        /// </summary>
        [ORMField]
        private string projectDocumentationTemplate;

        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Project Documentation Template", 11)]
        public string ProjectDocumentationTemplate
        {
            get { return projectDocumentationTemplate; }
            set { projectDocumentationTemplate = value; }
        }

        /// <summary>
        /// Holds a form id as a string, not the form itself. It is null until set.
        /// </summary>
        [ORMField]
        private string defaultFormBackgroundTemplate;

        /// <summary>
        /// The id of the form that new form backgrounds are made from.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Studio" }, "Default Form Background Template", 12)]
        public string DefaultFormBackgroundTemplate
        {
            get { return defaultFormBackgroundTemplate; }
            set { defaultFormBackgroundTemplate = value; }
        }

        /// <summary>
        /// The NVelocity template project documentation is rendered with.
        /// </summary>
        public string GetProjectDocumentationTemplate()
        {
            // Null, empty and whitespace-only values all count as unset, so a template of only
            // spaces yields DEFAULT_PROJECT_DOCUMENTATION_TEMPLATE instead of a blank page. The
            // stored field is never changed here.
            return string.IsNullOrWhiteSpace(projectDocumentationTemplate) ? DEFAULT_PROJECT_DOCUMENTATION_TEMPLATE : projectDocumentationTemplate;
        }

        #endregion

        #region Pickers and folders

        /// <summary>
        /// All three picker folder options start as true, so a new settings object shows every
        /// folder level.
        /// </summary>
        [ORMField]
        private bool showCurrentFolderInPickers = true;

        [DataMember]
        [PropertyClassification(new string[] { "Pickers" }, "Show Current Folder", 0)]
        public bool ShowCurrentFolderInPickers
        {
            get { return showCurrentFolderInPickers; }
            set { showCurrentFolderInPickers = value; }
        }

        [ORMField]
        private bool showParentFolderInPickers = true;

        [DataMember]
        [PropertyClassification(new string[] { "Pickers" }, "Show Parent Folder", 1)]
        public bool ShowParentFolderInPickers
        {
            get { return showParentFolderInPickers; }
            set { showParentFolderInPickers = value; }
        }

        [ORMField]
        private bool showRootFolderInPickers = true;

        [DataMember]
        [PropertyClassification(new string[] { "Pickers" }, "Show Root Folder", 2)]
        public bool ShowRootFolderInPickers
        {
            get { return showRootFolderInPickers; }
            set { showRootFolderInPickers = value; }
        }

        /// <summary>
        /// Starts as true, unlike most flags here, which start as false.
        /// </summary>
        [ORMField]
        private bool autoAddEntitiesToParentFolderModule = true;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Add New Entities To The Folder's Project", 0)]
        public bool AutoAddEntitiesToParentFolderModule
        {
            get { return autoAddEntitiesToParentFolderModule; }
            set { autoAddEntitiesToParentFolderModule = value; }
        }

        /// <summary>
        /// Stored through StringArrayFieldConverter, as the other group lists are. It is null until
        /// set, and the property hands out the array itself.
        /// </summary>
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] inlinePageEditingRestrictedGroups;

        [DataMember]
        [PropertyClassification(new string[] { "Folders" }, "Groups Restricted From Inline Page Editing", 1)]
        public string[] InlinePageEditingRestrictedGroups
        {
            get { return inlinePageEditingRestrictedGroups; }
            set { inlinePageEditingRestrictedGroups = value; }
        }

        #endregion

        #region Actions visibility

        /// <summary>
        /// All five visibility policies below start as StudioVisibilityPolicy.StudioOnly, and each
        /// can be set on its own.
        /// </summary>
        [ORMField]
        private StudioVisibilityPolicy exportActions = StudioVisibilityPolicy.StudioOnly;

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Export Actions", 0)]
        public StudioVisibilityPolicy ExportActions
        {
            get { return exportActions; }
            set { exportActions = value; }
        }

        [ORMField]
        private StudioVisibilityPolicy auditActions = StudioVisibilityPolicy.StudioOnly;

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Audit Actions", 1)]
        public StudioVisibilityPolicy AuditActions
        {
            get { return auditActions; }
            set { auditActions = value; }
        }

        [ORMField]
        private StudioVisibilityPolicy getIDActions = StudioVisibilityPolicy.StudioOnly;

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Get ID Actions", 2)]
        public StudioVisibilityPolicy GetIDActions
        {
            get { return getIDActions; }
            set { getIDActions = value; }
        }

        [ORMField]
        private StudioVisibilityPolicy integrationActions = StudioVisibilityPolicy.StudioOnly;

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Integration Actions", 3)]
        public StudioVisibilityPolicy IntegrationActions
        {
            get { return integrationActions; }
            set { integrationActions = value; }
        }

        [ORMField]
        private StudioVisibilityPolicy systemFolder = StudioVisibilityPolicy.StudioOnly;

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "System Folder", 4)]
        public StudioVisibilityPolicy SystemFolder
        {
            get { return systemFolder; }
            set { systemFolder = value; }
        }

        /// <summary>
        /// Starts as true. It is stored apart from the five policies above and does not change
        /// their values.
        /// </summary>
        [ORMField]
        private bool doNotFilterAdmin = true;

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Do Not Filter Actions For Administrators", 5)]
        public bool DoNotFilterAdmin
        {
            get { return doNotFilterAdmin; }
            set { doNotFilterAdmin = value; }
        }

        #endregion

        #region Permissions

        /// <summary>
        /// Starts as false. The group list after it is stored separately and starts as null.
        /// </summary>
        [ORMField]
        private bool requirePermissionsForUnrestrictedReporting;

        [DataMember]
        [PropertyClassification(new string[] { "Permissions" }, "Require Permissions For Unrestricted Reporting", 0)]
        public bool RequirePermissionsForUnrestrictedReporting
        {
            get { return requirePermissionsForUnrestrictedReporting; }
            set { requirePermissionsForUnrestrictedReporting = value; }
        }

        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] groupsWithUnrestricedPermissions;

        [DataMember]
        [PropertyClassification(new string[] { "Permissions" }, "Groups With Unrestricted Reporting", 1)]
        public string[] GroupsWithUnrestricedPermissions
        {
            get { return groupsWithUnrestricedPermissions; }
            set { groupsWithUnrestricedPermissions = value; }
        }

        /// <summary>
        /// Null until set, like the other group-name arrays in this group. The property neither
        /// copies nor checks the names.
        /// </summary>
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] groupsCanCreateConnection;

        [DataMember]
        [PropertyClassification(new string[] { "Permissions" }, "Groups That Can Create Connections", 2)]
        public string[] GroupsCanCreateConnection
        {
            get { return groupsCanCreateConnection; }
            set { groupsCanCreateConnection = value; }
        }

        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] groupsCanSeeConnectionString;

        [DataMember]
        [PropertyClassification(new string[] { "Permissions" }, "Groups That Can See Connection Strings", 3)]
        public string[] GroupsCanSeeConnectionString
        {
            get { return groupsCanSeeConnectionString; }
            set { groupsCanSeeConnectionString = value; }
        }

        /// <summary>
        /// Starts as true, while the owner-notification flag below starts as false.
        /// </summary>
        [ORMField]
        private bool assignCreatorAsOwner = true;

        [DataMember]
        [PropertyClassification(new string[] { "Permissions" }, "Assign Creator As Owner", 4)]
        public bool AssignCreatorAsOwner
        {
            get { return assignCreatorAsOwner; }
            set { assignCreatorAsOwner = value; }
        }

        [ORMField]
        private bool notifyOwnerOnNonOwnerChange;

        [DataMember]
        [PropertyClassification(new string[] { "Permissions" }, "Notify Owner When Changed By Another User", 5)]
        public bool NotifyOwnerOnNonOwnerChange
        {
            get { return notifyOwnerOnNonOwnerChange; }
            set { notifyOwnerOnNonOwnerChange = value; }
        }

        #endregion

        #region History, backups and export

        /// <summary>
        /// Starts as false. Backups below start switched on, with a 60-minute interval.
        /// </summary>
        [ORMField]
        private bool hideModificationCommentsInHistory;

        [DataMember]
        [PropertyClassification(new string[] { "History" }, "Hide Modification Comments", 0)]
        public bool HideModificationCommentsInHistory
        {
            get { return hideModificationCommentsInHistory; }
            set { hideModificationCommentsInHistory = value; }
        }

        [ORMField]
        private bool autoSaveBackups = true;

        [DataMember]
        [PropertyClassification(new string[] { "History" }, "Save Backups Automatically", 1)]
        public bool AutoSaveBackups
        {
            get { return autoSaveBackups; }
            set { autoSaveBackups = value; }
        }

        /// <summary>
        /// Stored as whole minutes and starts at 60. The TimeSpan property below converts in both
        /// directions.
        /// </summary>
        [ORMField]
        private int autoSaveBackupsIntervalMinutes = 60;

        /// <summary>
        /// The least time between two automatic backups of one element.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "History" }, "Backup Interval", 2)]
        public TimeSpan AutoSaveBackupsInterval
        {
            // Turns the stored minutes into a span. The stored 60 reads back as one hour.
            get { return TimeSpan.FromMinutes(autoSaveBackupsIntervalMinutes); }
            // The cast truncates toward zero. A span of 90 seconds is stored as 1 minute and reads
            // back as 60 seconds, and any span under a minute stores 0.
            set { autoSaveBackupsIntervalMinutes = (int)value.TotalMinutes; }
        }

        [ORMField]
        private bool exportHistoryFolder;

        [DataMember]
        [PropertyClassification(new string[] { "Export" }, "Export History Folder", 0)]
        public bool ExportHistoryFolder
        {
            get { return exportHistoryFolder; }
            set { exportHistoryFolder = value; }
        }

        /// <summary>
        /// Export flags split by their start values: documents, comments and unit tests start as
        /// true, while history folder, backups and assignments start as false.
        /// </summary>
        [ORMField]
        private bool exportBackups;

        [DataMember]
        [PropertyClassification(new string[] { "Export" }, "Export Backups", 1)]
        public bool ExportBackups
        {
            get { return exportBackups; }
            set { exportBackups = value; }
        }

        [ORMField]
        private bool exportDocuments = true;

        [DataMember]
        [PropertyClassification(new string[] { "Export" }, "Export Documents", 2)]
        public bool ExportDocuments
        {
            get { return exportDocuments; }
            set { exportDocuments = value; }
        }

        [ORMField]
        private bool exportComments = true;

        [DataMember]
        [PropertyClassification(new string[] { "Export" }, "Export Comments", 3)]
        public bool ExportComments
        {
            get { return exportComments; }
            set { exportComments = value; }
        }

        [ORMField]
        private bool exportAssigments;

        [DataMember]
        [PropertyClassification(new string[] { "Export" }, "Export Assignments", 4)]
        public bool ExportAssigments
        {
            get { return exportAssigments; }
            set { exportAssigments = value; }
        }

        [ORMField]
        private bool exportUnitTests = true;

        [DataMember]
        [PropertyClassification(new string[] { "Export" }, "Export Unit Tests", 5)]
        public bool ExportUnitTests
        {
            get { return exportUnitTests; }
            set { exportUnitTests = value; }
        }

        #endregion

        #region Reports

        /// <summary>
        /// The report settings below have no initializers. A new object starts with false for each
        /// flag and the zero value of each enum.
        /// </summary>
        [ORMField]
        private bool inMemoryDataPaging;

        [DataMember]
        [PropertyClassification(new string[] { "Reports" }, "Page Report Data In Memory", 0)]
        public bool InMemoryDataPaging
        {
            get { return inMemoryDataPaging; }
            set { inMemoryDataPaging = value; }
        }

        [ORMField]
        private ReportGridType reportGridType;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Grid Style", 1)]
        public ReportGridType ReportGridType
        {
            get { return reportGridType; }
            set { reportGridType = value; }
        }

        [ORMField]
        private GridIconType gridIconType;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Grid Icon Type", 2)]
        public GridIconType GridIconType
        {
            get { return gridIconType; }
            set { gridIconType = value; }
        }

        [ORMField]
        private bool isAlternateRowsBackground;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Alternate Rows Background", 3)]
        public bool IsAlternateRowsBackground
        {
            get { return isAlternateRowsBackground; }
            set { isAlternateRowsBackground = value; }
        }

        [ORMField]
        private SelectedRowsStyle selectedRowsStyle;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Selected Rows Style", 4)]
        public SelectedRowsStyle SelectedRowsStyle
        {
            get { return selectedRowsStyle; }
            set { selectedRowsStyle = value; }
        }

        [ORMField]
        private NewGridActionType newGridActionType;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Grid Actions", 5)]
        public NewGridActionType NewGridActionType
        {
            get { return newGridActionType; }
            set { newGridActionType = value; }
        }

        /// <summary>
        /// Null until set. Nothing in this class ties it to the grid action type stored just above.
        /// </summary>
        [ORMField]
        private string actionButtonName;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Action Button Name", 6)]
        public string ActionButtonName
        {
            get { return actionButtonName; }
            set { actionButtonName = value; }
        }

        [ORMField]
        private bool isRowNumerationEnable;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Enable Row Numbering", 7)]
        public bool IsRowNumerationEnable
        {
            get { return isRowNumerationEnable; }
            set { isRowNumerationEnable = value; }
        }

        [ORMField]
        private ReportRowNumberingOptions reportRowNumbering;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Row Numbering", 8)]
        public ReportRowNumberingOptions ReportRowNumbering
        {
            get { return reportRowNumbering; }
            set { reportRowNumbering = value; }
        }

        [ORMField]
        private bool showSelectedRowIndicator;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Show Selected Row Indicator", 9)]
        public bool ShowSelectedRowIndicator
        {
            get { return showSelectedRowIndicator; }
            set { showSelectedRowIndicator = value; }
        }

        /// <summary>
        /// Left and right clicks each store their own action of the same enum type, and both start
        /// at its zero value.
        /// </summary>
        [ORMField]
        private GridRowClickActionType rowLeftClickActionType;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Row Left Click Action", 10)]
        public GridRowClickActionType RowLeftClickActionType
        {
            get { return rowLeftClickActionType; }
            set { rowLeftClickActionType = value; }
        }

        [ORMField]
        private GridRowClickActionType rowRightClickActionType;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Row Right Click Action", 11)]
        public GridRowClickActionType RowRightClickActionType
        {
            get { return rowRightClickActionType; }
            set { rowRightClickActionType = value; }
        }

        [ORMField]
        private bool isGroupingEnable;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Enable Grouping", 12)]
        public bool IsGroupingEnable
        {
            get { return isGroupingEnable; }
            set { isGroupingEnable = value; }
        }

        [ORMField]
        private bool isSortingEnable;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Enable Sorting", 13)]
        public bool IsSortingEnable
        {
            get { return isSortingEnable; }
            set { isSortingEnable = value; }
        }

        [ORMField]
        private bool isGridStretchModeEnable;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Stretch Columns To Grid Width", 14)]
        public bool IsGridStretchModeEnable
        {
            get { return isGridStretchModeEnable; }
            set { isGridStretchModeEnable = value; }
        }

        [ORMField]
        private RightSideIndicatorOptions rightIndicatorDisplay;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Right Side Indicator", 15)]
        public RightSideIndicatorOptions RightIndicatorDisplay
        {
            get { return rightIndicatorDisplay; }
            set { rightIndicatorDisplay = value; }
        }

        [ORMField]
        private ShowGroupTitleDefaultOptions showGroupTitle;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Show Group Title", 16)]
        public ShowGroupTitleDefaultOptions ShowGroupTitle
        {
            get { return showGroupTitle; }
            set { showGroupTitle = value; }
        }

        /// <summary>
        /// Nullable, so unlike the other grid flags it has three states. Null, the start value,
        /// stays distinct from an explicit false.
        /// </summary>
        [ORMField]
        private bool? canAddColumns;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Can Add Columns", 17)]
        public bool? CanAddColumns
        {
            get { return canAddColumns; }
            set { canAddColumns = value; }
        }

        [ORMField]
        private bool showReportHeaderConfigurationButton;

        [DataMember]
        [PropertyClassification(new string[] { "Reports", "Grid" }, "Show Report Header Configuration Button", 18)]
        public bool ShowReportHeaderConfigurationButton
        {
            get { return showReportHeaderConfigurationButton; }
            set { showReportHeaderConfigurationButton = value; }
        }

        #endregion

        #region Unit tests

        /// <summary>
        /// Daily runs start switched off. The hour and the follow-up flow below are stored whether
        /// or not this flag is on.
        /// </summary>
        [ORMField]
        private bool testDaily;

        [DataMember]
        [PropertyClassification(new string[] { "Unit Tests" }, "Run All Tests Daily", 0)]
        public bool TestDaily
        {
            get { return testDaily; }
            set { testDaily = value; }
        }

        /// <summary>
        /// Starts at 2. The setter takes any int without checking that it falls in 0 to 23.
        /// </summary>
        [ORMField]
        private int testHour = 2;

        [DataMember]
        [PropertyClassification(new string[] { "Unit Tests" }, "Hour To Run Tests", 1)]
        public int TestHour
        {
            get { return testHour; }
            set { testHour = value; }
        }

        /// <summary>
        /// Holds an id string, not a flow object, and is null until set.
        /// </summary>
        [ORMField]
        private string flowToRunAfterTestCompletedId;

        [DataMember]
        [PropertyClassification(new string[] { "Unit Tests" }, "Flow To Run After Tests", 2)]
        public string FlowToRunAfterTestCompletedId
        {
            get { return flowToRunAfterTestCompletedId; }
            set { flowToRunAfterTestCompletedId = value; }
        }

        [ORMField]
        private string notifyOnBrokenTests;

        /// <summary>
        /// Email addresses told about broken tests.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Unit Tests" }, "Notify On Broken Tests", 3)]
        public string NotifyOnBrokenTests
        {
            get { return notifyOnBrokenTests; }
            set { notifyOnBrokenTests = value; }
        }

        /// <summary>
        /// Starts as false. The notification type below, which starts as OnFailures, is stored
        /// independently of it.
        /// </summary>
        [ORMField]
        private bool notifyOwnerOnUnitTestFailure;

        [DataMember]
        [PropertyClassification(new string[] { "Unit Tests" }, "Notify Owner", 4)]
        public bool NotifyOwnerOnUnitTestFailure
        {
            get { return notifyOwnerOnUnitTestFailure; }
            set { notifyOwnerOnUnitTestFailure = value; }
        }

        [ORMField]
        private UnitTestNotificationToOwnerType unitTestNotificationToOwnerType = UnitTestNotificationToOwnerType.OnFailures;

        [DataMember]
        [PropertyClassification(new string[] { "Unit Tests" }, "Notify Owner When", 5)]
        public UnitTestNotificationToOwnerType UnitTestNotificationToOwnerType
        {
            get { return unitTestNotificationToOwnerType; }
            set { unitTestNotificationToOwnerType = value; }
        }

        #endregion

        #region Default templates

        // Each entry is "ElementType|SubElementType|TemplateId".
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] defaultTemplates;

        /// <summary>
        /// Marked PropertyHidden. The static helpers below read and write this list, and all three
        /// treat a null array as empty and skip null entries.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string[] DefaultTemplates
        {
            get { return defaultTemplates; }
            set { defaultTemplates = value; }
        }

        /// <summary>
        /// The registration id of the template new elements of the type (and sub type) are copied
        /// from; null when none is set.
        /// </summary>
        public static string GetDefaultTemplateForElementType(ElementType elementType, string subElementType = null)
        {
            // For the element type named Form with no sub type, the key is "Form||".
            string key = GetTemplateKey(elementType, subElementType);
            // An ordinal prefix match, where the first matching entry wins.
            // SetDefaultTemplateForElementType leaves at most one entry per key.
            string entry = (GetSettings().DefaultTemplates ?? new string[0]).FirstOrDefault(e => e != null && e.StartsWith(key, StringComparison.Ordinal));
            // Returns the text after the key, so "Form||abc" yields "abc". An entry equal to the
            // key itself yields an empty string rather than null.
            return entry == null ? null : entry.Substring(key.Length);
        }

        /// <summary>
        /// Sets (or with a null id clears) the default template of the type and saves the settings.
        /// </summary>
        public static void SetDefaultTemplateForElementType(ElementType elementType, string subElementType, string templateId)
        {
            // Changes the object that GetSettings returns. The change is only persisted by the
            // SaveSettings call at the end.
            DesignerSettings settings = GetSettings();
            string key = GetTemplateKey(elementType, subElementType);
            // Drops every entry for this key, duplicates included, and any null entries, while the
            // remaining entries keep their order.
            List<string> entries = (settings.DefaultTemplates ?? new string[0]).Where(e => e != null && !e.StartsWith(key, StringComparison.Ordinal)).ToList();
            // A null or empty id stops after the removal, which clears the default for this key.
            if (!string.IsNullOrEmpty(templateId))
                entries.Add(key + templateId);
            // Replaces the array with a new one rather than editing the old one in place.
            settings.DefaultTemplates = entries.ToArray();
            ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
        }

        public static bool IsComponentIDDefaultTemplate(string componentRegistrationId)
        {
            // Null or empty ids never match, so no entry is read.
            if (string.IsNullOrEmpty(componentRegistrationId))
                return false;
            // Compares the text after the last separator of each entry with the id, across every
            // element type. For example, "Form||abc" matches "abc". An entry with no separator
            // gives LastIndexOf -1, so the whole entry is compared.
            return (GetSettings().DefaultTemplates ?? new string[0])
                .Any(e => e != null && e.Substring(e.LastIndexOf(TEMPLATE_SEPARATOR) + 1) == componentRegistrationId);
        }

        private static string GetTemplateKey(ElementType elementType, string subElementType)
        {
            // Builds "Type|Sub|", with a null sub type written as empty, for example "Form||". The
            // trailing separator lets the other helpers attach or strip the id with plain
            // concatenation and Substring.
            return elementType.ToString() + TEMPLATE_SEPARATOR + (subElementType ?? string.Empty) + TEMPLATE_SEPARATOR;
        }

        #endregion

        #region Default colours

        /// <summary>
        /// Stored as strings. GetAllDefaultColors turns each one into a solid DesignerColor and
        /// falls back to DefaultPalette when this is null or empty.
        /// </summary>
        [ORMField(typeof(StringArrayFieldConverter))]
        private string[] defaultColors;

        /// <summary>
        /// The palette states and catalog items without a colour of their own are coloured from.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Colors" }, "Default Colors", 0)]
        public string[] DefaultColors
        {
            get { return defaultColors; }
            set { defaultColors = value; }
        }

        /// <summary>
        /// A new array on each call, so callers may reorder it.
        /// </summary>
        public DesignerColor[] GetAllDefaultColors()
        {
            // An empty stored array counts as unset, so the palette used never has zero entries.
            string[] palette = (defaultColors != null && defaultColors.Length > 0) ? defaultColors : DefaultPalette;
            // Each string goes to DesignerColor.Solid unchanged, and nothing here checks its
            // format.
            return palette.Select(c => DesignerColor.Solid(c)).ToArray();
        }

        /// <summary>
        /// The palette colour for a position; positions past the end wrap around.
        /// </summary>
        public DesignerColor GetDefaultColor(int order)
        {
            // Builds the whole palette on every call, so SetDefaultColors rebuilds it once for
            // each item that lacks a colour.
            DesignerColor[] colors = GetAllDefaultColors();
            // Negative orders all map to the first colour. Other orders wrap around: with the
            // eight built-in colours, order 10 gives 10 % 8 = 2, the third colour.
            int index = order < 0 ? 0 : order % colors.Length;
            return colors[index];
        }

        /// <summary>
        /// Gives each item without a colour the palette colour of its position.
        /// </summary>
        public void SetDefaultColors<T>(IEnumerable<T> items) where T : IColor
        {
            // A null sequence is ignored rather than throwing.
            if (items == null)
                return;
            // Counts every position, including null items and items that already have a colour.
            // That way a colour follows its item's place in the sequence, not how many items were
            // filled.
            int index = 0;
            foreach (T item in items)
            {
                // Only items whose Color is null are changed, so colours that are already set are
                // never overwritten.
                if (item != null && item.Color == null)
                    item.Color = GetDefaultColor(index);
                // Take three items where only the second already has a colour. The first gets
                // colour 0 and the third gets colour 2, and colour 1 is skipped.
                index++;
            }
        }

        #endregion
    }
}
