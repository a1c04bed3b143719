/*
 * Holds the settings of a page part that shows reports and turns them into print and export
 * output. Most members are designer properties over private fields; their setters raise change
 * notices, including notices for derived flags the editor uses to hide or show other settings.
 * IWritable.Read and Save run the base class first and then handle extra keys. Read also accepts
 * alternate keys that Save never writes and maps them onto the current fields. The enabled views
 * live in one Views flag set that drives the view-name lists, the default view and the print view,
 * while Export and GetElementUsages build their results from the same settings.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;

    using TorveNor;
    using TorveNor.Design;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Form;
    using TorveNor.Design.Page;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Report;
    using TorveNor.Design.Report.OutputTemplate;
    using TorveNor.Design.Report.Service.Comunication;
    using TorveNor.Design.Page.Layouts;
    using TorveNor.Design.Report.Service;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.validation.Rules;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Controls.Matrix;
    using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;


    #endregion

    [ CategoryInDialog("View") ]
    [ CategoryInDialog("Behavior") ]
    [ CategoryClassification(0, "Report Setup") ]
    [ CategoryClassification(1, "Behavior") ]
    [ CategoryClassification(2, "View") ]
    [ CategoryClassification(3, "View", "General") ]
    public partial class ReportViewerPart : SilverPart, IWritable, IPrintExport, TorveNor.Design.IElementLinkProvider, TorveNor.Design.Page.IDateRangeAware
    {
        #region field(s)

        #region -- protected ---
        /// <summary>
        /// Backs DefaultReportID and starts empty. Export uses it as the report id unless the
        /// runtime data carries a SelectedReportId pair. GetElementUsages skips it while it is
        /// blank or whitespace.
        /// </summary>
        protected string defaultReportId = string.Empty;

        #endregion

        #region -- private ---

        #region properties
        /// <summary>
        /// Read can set this twice. It is first derived from a ShowFilterButton key, where any mode
        /// but Off means true. A later _showSearch key then overwrites it, so a stream holding both
        /// ends with the _showSearch value.
        /// </summary>
        private bool showSearch = true;
        /// <summary>
        /// Read keeps this value when the stream has neither _viewSwitchMode nor ViewSwitchMode.
        /// </summary>
        private ViewSwitchMode viewSwitchMode = ViewSwitchMode.Buttons;
        private ShowSnapshotMode showSnapshotMode = ShowSnapshotMode.None;
        /// <summary>
        /// The parameterless TimeSpan constructor gives a zero-length span until the designer sets
        /// SnapshotTimespan.
        /// </summary>
        private TimeSpan snapshotTimespan = new TimeSpan();
        private bool showGroupActionsButton = true;
        private bool allowReportSelection = true;
        private bool getParametersFromPage = true;
        private bool showBusyIndicator = true;
        private string busyIndicatorText = "Loading...";
        private ShowFiltersMode showFiltersMode = ShowFiltersMode.Popout;
        private NavigateBehavior gridModeNavigateBehavior = NavigateBehavior.AllRowsAndColumns;
        private bool allowFiltering = true;
        /// <summary>
        /// Has no initializer, so it holds the enum's zero value until Read finds
        /// AllowSettingsPersitance or SaveGridSettingsMode, or the property is set.
        /// </summary>
        private SettingsSaveMode saveGridSettingsMode;
        /// <summary>
        /// Changes only through DesignTimeInfoText, whose setter skips equal values.
        /// </summary>
        private string designTimeInfoText = string.Empty;
        /// <summary>
        /// Text shown when a report returns no rows; NoDataMessageCssClass gives its style class.
        /// </summary>
        private string noDataMessage = "No data to display";
        /// <summary>
        /// With None, HasPreview and CanSetPreviewWidth are both false, which hides the preview
        /// width and height settings.
        /// </summary>
        private PreviewDisplayMode previewDisplayMode = PreviewDisplayMode.None;
        /// <summary>
        /// Default preview size in the same units Read takes from PreviewWidth or _previewWidth.
        /// Read keeps 200 when PreviewWidth is NaN and no _previewWidth key follows.
        /// </summary>
        private double previewWidth = 200;
        private double previewHeight = 100;
        /// <summary>
        /// Used only with ActionsPopout and PreviewShowActions, going by the ActionHeight
        /// attributes.
        /// </summary>
        private double actionHeight = 100;
        private bool previewShowActions = true;
        private string busName = "SelectionBus";
        private string actionButtonName = "Actions";
        /// <summary>
        /// The grid and text views each have their own show-action flag; Save writes both, under
        /// _gridModeShowLinkOnHover and _textModeShowLinkOnHover.
        /// </summary>
        private bool gridModeShowLinkOnHover = true;
        private bool textModeShowLinkOnHover = true;
        private bool isAlternateRowsBackground = true;
        private bool isRowNumerationEnable = false;
        private bool isGroupingEnable = true;
        private bool isSortingEnable = true;
        /// <summary>
        /// Both limits start at 100. Their editor entries depend on LimitMatrixRowsAndColumns, and
        /// the setters store any value without range checks.
        /// </summary>
        private int matrixMaxRows = 100;
        private int matrixMaxColumns = 100;
        /// <summary>
        /// Label for the root folder entry of the report picker. Read overwrites it only when
        /// _rootFolderLabel is present.
        /// </summary>
        private string rootFolderLabel = "Browse All Reports";
        private GridIconType gridIconType = GridIconType.Default;
        private SelectedRowsStyle selectedRowsStyle = SelectedRowsStyle.PrimaryColor;
        private NewGridActionType newGridActionType = NewGridActionType.FromReport;
        /// <summary>
        /// The ReportGridStyle getter reads a stored Clientside back as Serverside, so this field
        /// never leaves that getter as Clientside.
        /// </summary>
        private ReportGridStyles reportGridStyle = ReportGridStyles.Serverside;
        private bool isGridStretchModeEnable = false;
        private bool isHideColumnHeader = false;
        private RightSideIndicatorOptions rightIndicatorDisplay = RightSideIndicatorOptions.Image;
        private bool allowAdjustingColumnProperties = false;
        private ReportGridType gridViewStyle = ReportGridType.Basic;
        private bool replaceColumnFiltersWithRuntimeFilters = false;
        /// <summary>
        /// Icon size in the grid, 22 by 22 by default. The editor shows it only when GridIconType
        /// is Image.
        /// </summary>
        private int iconWidth = 22;
        private int iconHeight = 22;
        /// <summary>
        /// Read by the ViewSwitchMode setter: only when this is below 4 is Tabs turned into
        /// Buttons. With the default of 4 that mapping is off unless Version is set lower.
        /// </summary>
        private int version = 4;
        /// <summary>
        /// Null means no default folder. GetDefaultFolderReportId passes it to the report tree
        /// service, and GetElementUsages skips it when blank.
        /// </summary>
        private string defaultFolderID = null;
        /// <summary>
        /// When true, Export searches the folder's report list for a report id if none is known.
        /// </summary>
        private bool showDefaultReportList = false;
        /// <summary>
        /// All eight selectable views start enabled, the same value as the DefaultReportViews
        /// constant. Hierarchical and Columns are not included, and SelectedReportViews never lists
        /// them.
        /// </summary>
        private Views reportViews = Views.Tabular | Views.Matrix | Views.Charting | Views.Tiles | Views.Blurb | Views.Text | Views.Calendar | Views.Cells;
        /// <summary>
        /// Starts as DEFAULT_STRING, the first entry of AvailableViewNames. That string is not a
        /// selected view, so DefaultView returns Views.None for it.
        /// </summary>
        private string defaultView = DEFAULT_STRING;
        /// <summary>
        /// Starts as CURRENT_VIEW, the first entry of AvailablePrintViewNames. Read and
        /// RaiseViewsAvailabilityChanged fall back to that entry whenever the stored name is no
        /// longer offered.
        /// </summary>
        private string viewToPrint = CURRENT_VIEW;
        /// <summary>
        /// Also the value Read writes when the stream has no _dataDrillView key.
        /// </summary>
        private DataDrillView dataDrillView = DataDrillView.RedirectMove;
        private bool autoSelectFirstRow = true;
        private ReportGridStyles runTimeFiltersDisplayMode = ReportGridStyles.Serverside;
        private bool allowGrouping = true;
        private bool allowGroupActions = false;
        private bool showGroupingOptionsInTextView = true;
        private bool isSpecifyPreviewPercentage = false;
        private bool isCalendarNavigationBarVisible = true;
        /// <summary>
        /// Calendar slot length, used through CalendarTimeInterval; the setter has no range check.
        /// </summary>
        private int calendarTimeInterval = 60;
        /// <summary>
        /// Working day from 9 to 18. The properties carry NumberAboveRule(0) and
        /// NumberBelowRule(23), but the setters themselves accept any int.
        /// </summary>
        private int calendarStartHour = 9,
                    calendarEndHour = 18;
        /// <summary>
        /// If any of these four refresh triggers is true, ConfigureMinRefreshInterval is true and
        /// the editor shows IntervalBetweenEvents.
        /// </summary>
        private bool refreshOnTreeChange = false,
                    refreshOnCurrentFolderChange = false,
                    refreshOnAnyFolderChange = false,
                    refreshOnContainedEntityChange = false;
        /// <summary>
        /// Five seconds by default. Save and Read persist it under _intervalBetweenEvents.
        /// </summary>
        private TimeSpan intervalBetweenEvents = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Saved and read under _refreshReportByFolder, so it does not depend on the WritableValue
        /// attribute that its property lacks.
        /// </summary>
        private bool refreshReportByFolder = true;
        #endregion

        #endregion

        #endregion

        #region constructor(s)

        /// <summary>
        /// Initializes a new instance of the ReportViewerPart class.
        /// </summary>
        public ReportViewerPart()
            : base()
        {
            // Set after the base constructor runs, so this title replaces any title the base class
            // set.
            Title = "Report Viewer";
        }

        #endregion

        #region method(s)

        #region -- public ---

        #region override(s)

        #region ISilverlightComponent Members

        #region -- IDraggable Members --

        /// <summary>
        /// Stores nothing itself; get and set pass through to the base member of the same name.
        /// Read uses this value for settingsIdPart, and Export and the runtime-data lookup key on
        /// it.
        /// </summary>
        public string ComponentId
        {
            get { return base.ComponentId; }
            set { base.ComponentId = value; }
        }

        #endregion

        #endregion

        #region IWritable Members

        /// <summary>
        /// Calls base.Read first and then reads this class's keys. Every key is tested with
        /// ContainsValue before GetValue, so a missing key never throws. Some missing keys reset
        /// the field to a fixed default (ShowFiltersMode, _dataDrillView, _pickReportSource,
        /// _itemsAcrossIntersection, _showDefaultReportList), while the others keep the current
        /// value. Views must be read before defaultView and viewToPrint, because those are checked
        /// against name lists built from reportViews.
        /// </summary>
        void IWritable.Read(ReadStream stream)
        {
            base.Read(stream);

            // Only the presence of the ComponentId key is tested here; the value itself comes from
            // the ComponentId property. Without the key, the object's ToString text is used
            // instead.
            if (stream.ContainsValue("ComponentId"))
                settingsIdPart = ComponentId;
            else
                settingsIdPart = this.ToString();

            // A missing key resets the mode to Popout, so a reused instance does not keep an
            // earlier value.
            if (stream.ContainsValue("ShowFiltersMode"))
                showFiltersMode = stream.GetValue<ShowFiltersMode>("ShowFiltersMode");
            else
                showFiltersMode = ShowFiltersMode.Popout;

            // Set to true once the views come from _ReportViews, ReportViews or OutputOption. When
            // no defaultView key exists, it allows picking the single selected view as the
            // default; for the ViewMode path it stays false and the default becomes
            // DEFAULT_STRING.
            bool skipLegacyConversion = false;
            // _ReportViews holds the flag value in the form Save writes it, so it takes precedence
            // over every alternate view key.
            if (stream.ContainsValue("_ReportViews"))
            {
                reportViews = stream.GetValue<Views>("_ReportViews");
                skipLegacyConversion = true;
            }
            
            else if(stream.ContainsValue("ReportViews"))
            {
                // With no OutputOption key the mode counts as Grid, so the comma list in
                // ReportViews decides the views.
                OutputMode legacyViewMode = OutputMode.Grid;
                if (stream.ContainsValue("OutputOption"))
                    legacyViewMode = stream.GetValue<OutputMode>("OutputOption");

                // A Blurb or Text output option replaces the whole view set with that single view
                // and ignores the ReportViews list.
                if (legacyViewMode == OutputMode.Blurb)
                {
                    reportViews = Views.Blurb;
                }
                else if (legacyViewMode == OutputMode.Text)
                {
                    reportViews = Views.Text;
                }
                else
                {
                    // Spaces are removed and the text is split on commas, dropping empty parts.
                    // For example, "Tabular, Matrix,," becomes Tabular and Matrix, giving
                    // Views.Tabular | Views.Matrix.
                    string legacyViews = stream.GetValue<string>("ReportViews").Replace(" ", string.Empty);
                    string[] legacyViewList = legacyViews.Split(new char[]{ ',' }, StringSplitOptions.RemoveEmptyEntries );
                    Views newViews = Views.None;
                    foreach (var legacyViewName in legacyViewList)
                    {
                        // Names that are not Views members are skipped. Parse runs with ignoreCase
                        // false, so the case must match. If no name is valid, reportViews ends up
                        // as Views.None.
                        if (Enum.IsDefined(typeof(Views), legacyViewName))
                            newViews |= (Views)Enum.Parse(typeof(Views), legacyViewName, false);
                    }

                    reportViews = newViews;
                }

                skipLegacyConversion = true;
            }
            // Convert from OutputMode
            else if (stream.ContainsValue("OutputOption"))
            {
                // Only Blurb and Text change the views here. Any other output option leaves
                // reportViews as it was, yet skipLegacyConversion is still set.
                OutputMode legacyViewMode = stream.GetValue<OutputMode>("OutputOption");
                if (legacyViewMode == OutputMode.Blurb)
                    reportViews = Views.Blurb;
                else if (legacyViewMode == OutputMode.Text)
                    reportViews = Views.Text;
                skipLegacyConversion = true;
            }
            else if (stream.ContainsValue("ViewMode"))
            { // Works on legacy ViewMode
                // Stores only the numeric ReportViewMode value in oldViewMode. reportViews keeps
                // its current value on this path.
                oldViewMode = (int)stream.GetValue<ReportViewMode>("ViewMode");
            }

            if (stream.ContainsValue("defaultView"))
            {
                defaultView = stream.GetValue<string>("defaultView");
                // The stored name is kept only if the freshly read views still offer it. Otherwise
                // it falls back to DEFAULT_STRING, which AvailableViewNames always lists first.
                if (!AvailableViewNames.Contains(defaultView))
                {
                    defaultView = AvailableViewNames[0];
                }
            }
            else
            {
                // Example: the stream gave Views.Text, so SelectedReportViews is ["Text List"] and
                // becomes the default. With two or more views, or none, or on the ViewMode path,
                // the default is DEFAULT_STRING. The length check guards the index.
                defaultView = skipLegacyConversion && SelectedReportViews.Length == 1 ? SelectedReportViews[0] : AvailableViewNames[0];
            }

            if (stream.ContainsValue("viewToPrint"))
            {
                viewToPrint = stream.GetValue<string>("viewToPrint");
                // Without a viewToPrint key the current value stays. A stored name no longer
                // offered falls back to CURRENT_VIEW, the first print name.
                if (!AvailablePrintViewNames.Contains(viewToPrint))
                {
                    viewToPrint = AvailablePrintViewNames[0];
                }
            }

            if (stream.ContainsValue("AllowSettingsPersitance"))
            { // Convert the legacy true/false to the new tri state.
                // Turns the true/false setting into the three-state mode: true gives Individual
                // and false gives None. A SaveGridSettingsMode key in the same stream wins over
                // this mapping.
                bool allowSettingsPersitance = stream.GetValue<bool>("AllowSettingsPersitance");
                if (!stream.ContainsValue("SaveGridSettingsMode"))
                    saveGridSettingsMode = allowSettingsPersitance ? SettingsSaveMode.Individual : SettingsSaveMode.None;   
                else
                    saveGridSettingsMode = stream.GetValue<SettingsSaveMode>("SaveGridSettingsMode");
            }
            else if (stream.ContainsValue("SaveGridSettingsMode"))
            {
                saveGridSettingsMode = stream.GetValue<SettingsSaveMode>("SaveGridSettingsMode");
            }
            // These optional keys keep the field's current value when they are missing.
            if (stream.ContainsValue("_gridModeNavigateBehavior"))
                gridModeNavigateBehavior = stream.GetValue<NavigateBehavior>("_gridModeNavigateBehavior");
            
            if (stream.ContainsValue("_gridModeShowLinkOnHover"))
                gridModeShowLinkOnHover = stream.GetValue<bool>("_gridModeShowLinkOnHover");

            if (stream.ContainsValue("_textModeShowLinkOnHover"))
                textModeShowLinkOnHover = stream.GetValue<bool>("_textModeShowLinkOnHover");

            // A missing key resets the drill view to RedirectMove, the same as the field
            // initializer.
            if (stream.ContainsValue("_dataDrillView"))
                dataDrillView = stream.GetValue<DataDrillView>("_dataDrillView");
            else
                dataDrillView = DataDrillView.RedirectMove;

            if (stream.ContainsValue("_saveGridSelectedRow"))
                this.saveGridSelectedRow = stream.GetValue<bool>("_saveGridSelectedRow");

            // A missing key gives CurrentFolder | DefaultFolder | RootFolder. Until Read runs, the
            // field holds the enum's zero value because it has no initializer.
            if (stream.ContainsValue("_pickReportSource"))
            {
                pickReportSource = stream.GetValue<PickReportSource>("_pickReportSource");
            }
            else
            {
                pickReportSource = DefaultPickReportSource;
            }

            if (stream.ContainsValue("ShowFilterButton"))
            {
                // Any mode other than Off turns search on. The _showSearch check below runs later
                // and wins when both keys exist.
                showSearch = stream.GetValue<OptionShowMode>("ShowFilterButton") != OptionShowMode.Off;
            }

            if (stream.ContainsValue("_showSearch"))
            {
                this.showSearch = stream.GetValue<bool>("_showSearch");
            }

            if (stream.ContainsValue("_intervalBetweenEvents"))
            {
                this.intervalBetweenEvents = stream.GetValue<TimeSpan>("_intervalBetweenEvents");
            }

            if (stream.ContainsValue("_refreshReportByFolder"))
            {
                this.refreshReportByFolder = stream.GetValue<bool>("_refreshReportByFolder");
            }
            // A missing key gives 1. The value is stored raw, so a saved 0 comes back as 0, and
            // the property getter reads it as 1.
            if (stream.ContainsValue("_itemsAcrossIntersection"))
            {
                this.itemsAcrossIntersection = stream.GetValue<int>("_itemsAcrossIntersection");
            }
            else
            {
                this.itemsAcrossIntersection = 1;
            }

            if (stream.ContainsValue("_showDefaultReportList"))
            {
                this.showDefaultReportList = stream.GetValue<bool>("_showDefaultReportList");
            }
            else
            {
                this.showDefaultReportList = false;
            }

            // The saved mode is assigned straight to the field. This skips the setter's Tabs
            // mapping and its change notice.
            if (stream.ContainsValue("_viewSwitchMode"))
            {
                this.viewSwitchMode = stream.GetValue<ViewSwitchMode>("_viewSwitchMode");
            }
            else if (stream.ContainsValue("ViewSwitchMode"))
            {
                ViewSwitchMode legacyViewChangeMode = stream.GetValue<ViewSwitchMode>("ViewSwitchMode");
                // The ViewSwitchMode key is mapped so that Tabs is stored as Buttons, whatever
                // Version holds.
                if (legacyViewChangeMode == ViewSwitchMode.Tabs) // Tabs was removed
                {
                    this.viewSwitchMode = ViewSwitchMode.Buttons;
                }
                else
                {
                    this.viewSwitchMode = legacyViewChangeMode;
                }
            }

            if (stream.ContainsValue("_rootFolderLabel"))
            {
                this.rootFolderLabel = stream.GetValue<string>("_rootFolderLabel");
            }

            if (stream.ContainsValue("PreviewWidth"))
            { // Convert the legacy double.NaN to a numeric value.
                // A NaN width from the PreviewWidth key is ignored, so the field keeps 200 or its
                // current value. A _previewWidth key, read next, overrides either result.
                double legacyPreviewWidth = stream.GetValue<double>("PreviewWidth");
                if (!double.IsNaN(legacyPreviewWidth))
                {
                    this.previewWidth = legacyPreviewWidth;
                }
            }
            if (stream.ContainsValue("_previewWidth"))
            {
                this.previewWidth = stream.GetValue<double>("_previewWidth");
            }

            if (stream.ContainsValue("PreviewHeight"))
            { // Convert the legacy double.NaN to a numeric value.
                // Same rule as the width: NaN is skipped, and a later _previewHeight key
                // overrides.
                double legacyPreviewHeight = stream.GetValue<double>("PreviewHeight");
                if (!double.IsNaN(legacyPreviewHeight))
                {
                    this.previewHeight = legacyPreviewHeight;
                }
            }
            if (stream.ContainsValue("_previewHeight"))
            {
                this.previewHeight = stream.GetValue<double>("_previewHeight");
            }
        }

        /// <summary>
        /// Calls base.Save first and then writes a fixed set of keys, always under the current
        /// names such as _ReportViews, _viewSwitchMode and _previewWidth. A saved stream read back
        /// therefore takes the first branch of each key pair in Read. A field added here needs a
        /// matching ContainsValue branch in Read.
        /// </summary>
        void IWritable.Save(WriteStream stream)
        {
            base.Save(stream);
            
            stream.Add("ShowFiltersMode", showFiltersMode);
            stream.Add("_ReportViews", reportViews);
            stream.Add("SaveGridSettingsMode", saveGridSettingsMode);
            stream.Add("_gridModeNavigateBehavior", gridModeNavigateBehavior);
            stream.Add("_gridModeShowLinkOnHover",gridModeShowLinkOnHover);
            stream.Add("_textModeShowLinkOnHover", textModeShowLinkOnHover);
            stream.Add("defaultView", defaultView);
            stream.Add("viewToPrint", viewToPrint);
            stream.Add("_dataDrillView", dataDrillView);
            stream.Add("_saveGridSelectedRow", this.saveGridSelectedRow);
            stream.Add("_pickReportSource", this.pickReportSource);
            stream.Add("_showSearch", this.showSearch);
            stream.Add("_intervalBetweenEvents", intervalBetweenEvents);
            stream.Add("_refreshReportByFolder", refreshReportByFolder);
            // Writes the raw field rather than the clamped ItemsAcrossIntersection value, so a
            // stored 0 round-trips as 0.
            stream.Add("_itemsAcrossIntersection", this.itemsAcrossIntersection);
            stream.Add("_showDefaultReportList", showDefaultReportList);
            stream.Add("_viewSwitchMode", this.viewSwitchMode);
            stream.Add("_rootFolderLabel", this.rootFolderLabel);
            stream.Add("_previewWidth", previewWidth);
            stream.Add("_previewHeight", previewHeight);
        }

        #endregion

        #region -- Public methods -- 

        #region --properties--

        [WritableValue]
        [FolderPickerEditor()]
        [PropertyClassification(3, "Default Folder", "Report Setup")]        
        public virtual String DefaultFolderID
        {
            // The setter returns early on an equal value, so repeated assignments raise no notice.
            get { return defaultFolderID; }
            set {
                if (defaultFolderID == value)
                    return;

                defaultFolderID = value;
                OnPropertyChanged("DefaultFolderID");
            }
        }


        [WritableValue]
        [ReportPickerEditor()]
        [PropertyClassification(1, "Default Report", "Report Setup")]        
        public virtual String DefaultReportID
        {
            get { return defaultReportId; }
            set
            {
                if (defaultReportId == value)
                    return;

                // Besides its own notice, it raises IsNoControlVisible so that anything bound to
                // that name is re-evaluated when the default report changes.
                defaultReportId = value;
                OnPropertyChanged("DefaultReportID");
                OnPropertyChanged("IsNoControlVisible");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Get Report Id from Selection Bus", "Report Setup")]        
        public bool GetReportIdfromSelectionBus
        {
            get { return getReportIdfromSelectionBus; }
            set 
            {
                // Notifies on every set, even with an unchanged value. SelectionBusName's editor
                // entry depends on this flag.
                getReportIdfromSelectionBus = value;
                OnPropertyChanged("GetReportIdfromSelectionBus");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Selection Bus Name", "Report Setup")]
        [PropertyHiddenByValue("GetReportIdfromSelectionBus", true, false)]
        public string SelectionBusName
        {
            get { return selectionBusName; }
            set 
            {
                selectionBusName = value;
                OnPropertyChanged("SelectionBusName");
            }
        }

        [PropertyClassification(2, "Show Default Report List", "Behavior", "Settings")]
        public virtual bool ShowDefaultReportList
        {
            // Not marked WritableValue, but Save and Read keep the field under
            // _showDefaultReportList. A missing key resets it to false.
            get { return showDefaultReportList; }
            set
            {
                if (showDefaultReportList == value)
                    return;

                showDefaultReportList = value;
                OnPropertyChanged("ShowDefaultReportList");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public virtual string DefaultReportName { get; set; }

        [PropertyHidden]
        public Views ReportViews
        {
            // Has no equality check. Every set raises ReportViews and AreChartButtonsVisible and
            // then runs RaiseViewsAvailabilityChanged, which may rewrite defaultView and
            // viewToPrint.
            get
            {
                return reportViews;
            }
            set
            {
                reportViews = value;
                OnPropertyChanged("ReportViews");
                OnPropertyChanged("AreChartButtonsVisible");
                RaiseViewsAvailabilityChanged();
            }
        }

        [EnumList(typeof(Views), Sort = false)]
        [PropertyClassification(4, "View Mode", "View")]
        public string[] SelectedReportViews
        {
            // Turns the flags into display names in a fixed order: Data, Matrix, Charts, Tiles,
            // Rich Text, Text List, Layout Based View, Calendar. For example, Tabular | Charting
            // gives ["Data", "Charts"]. These strings are also matched in GetAvailableViewsByName,
            // GetViewsByName and GetPrintViews, so renaming one means changing all of them.
            get
            {
                List<string> views = new List<string>();
                if ((reportViews & Views.Tabular) == Views.Tabular)
                    views.Add("Data");
                if ((reportViews & Views.Matrix) == Views.Matrix)
                    views.Add("Matrix");     
                if ((reportViews & Views.Charting) == Views.Charting)
                    views.Add("Charts");
                if ((reportViews & Views.Tiles) == Views.Tiles)
                    views.Add("Tiles");
                if ((reportViews & Views.Blurb) == Views.Blurb)
                    views.Add("Rich Text");
                if ((reportViews & Views.Text) == Views.Text)
                    views.Add("Text List");
                if ((reportViews & Views.Cells) == Views.Cells)
                    views.Add("Layout Based View");
                if ((reportViews & Views.Calendar) == Views.Calendar)
                    views.Add("Calendar");

                return views.ToArray();
            }
            set
            {
                // A null array is ignored and leaves the views as they are. Unknown names are
                // dropped, and an empty array clears every view to Views.None.
                if (value != null)
                {
                    Int32 newViews = 0;

                    if (value.Contains("Data"))
                        newViews |= (int)Views.Tabular;

                    if (value.Contains("Matrix"))
                        newViews |= (int)Views.Matrix;

                    if (value.Contains("Charts"))
                        newViews |= (int)Views.Charting;

                    if (value.Contains("Tiles"))
                        newViews |= (int)Views.Tiles;

                    if (value.Contains("Rich Text"))
                        newViews |= (int)Views.Blurb;

                    if (value.Contains("Text List"))
                        newViews |= (int)Views.Text;

                    if (value.Contains("Layout Based View"))
                        newViews |= (int)Views.Cells;

                    if (value.Contains("Calendar"))
                        newViews |= (int)Views.Calendar;

                    // Assigning through ReportViews runs its notices and the default-view repair
                    // instead of writing the field directly.
                    this.ReportViews = (Views)newViews;
                    OnPropertyChanged("SelectedReportViews");
                    RaiseViewsAvailabilityChanged();
                }
            }
        }

        [PropertyHidden]
        public bool IsGridViewEnabled
        {
            // Each Is...ViewEnabled property tests one bit of reportViews. The Hierarchical and
            // Columns checks are not among the names RaiseViewsAvailabilityChanged raises.
            get { return (reportViews & Views.Tabular) == Views.Tabular; }
        }

        [PropertyHidden]
        public bool IsChartViewEnabled
        {
            get { return (reportViews & Views.Charting) == Views.Charting; }
        }

        [PropertyHidden]
        public bool IsMatrixViewEnabled
        {
            get { return (reportViews & Views.Matrix) == Views.Matrix; }
        }

        [PropertyHidden]
        public bool IsBlurbViewEnabled
        {
            get { return (reportViews & Views.Blurb) == Views.Blurb; }
        }

        [PropertyHidden]
        public bool IsTextViewEnabled
        {
            get { return (reportViews & Views.Text) == Views.Text; }
        }

        [PropertyHidden]
        public bool IsTileViewEnabled
        {
            get { return (reportViews & Views.Tiles) == Views.Tiles; }
        }

        [PropertyHidden]
        public bool IsCalendarViewEnabled
        {
            get { return (reportViews & Views.Calendar) == Views.Calendar; }
        }

        [PropertyHidden]
        public bool IsCellsViewEnabled
        {
            get { return (reportViews & Views.Cells) == Views.Cells; }
        }

        [PropertyHidden]
        public bool IsHierarchicalViewEnabled
        {
            get { return (reportViews & Views.Hierarchical) == Views.Hierarchical; }
        }

        [PropertyHidden]
        public bool IsColumnsViewEnabled
        {
            get { return (reportViews & Views.Columns) == Views.Columns; }
        }

        /// <summary>
        /// The viewer's own title for drill down views, used in place of the report's when set.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Override Drill Down Title", "View", "Drill Down")]
        public bool OverrideDrillDownTitle { get; set; }

        /// <summary>
        /// The editor hides this title until OverrideDrillDownTitle is set.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Drill Down Title", "View", "Drill Down")]
        [PropertyHiddenByValue("OverrideDrillDownTitle", false, true)]
        public string DrillDownTitle { get; set; }

        [WritableValue]
        [PropertyClassification(2, "Override Drill Down Report Title", "View", "Drill Down")]
        public bool OverrideDrillDownReportTitle { get; set; }

        /// <summary>
        /// Same pairing as above: this report title goes with OverrideDrillDownReportTitle.
        /// </summary>
        [WritableValue]
        [PropertyClassification(3, "Drill Down Report Title", "View", "Drill Down")]
        [PropertyHiddenByValue("OverrideDrillDownReportTitle", false, true)]
        public string DrillDownReportTitle { get; set; }

        [PropertyHidden]
        [WritableValue]
        public string DesignTimeInfoText
        {
            get { return designTimeInfoText; }
            set
            {
                // Returns early on an equal value, so an unchanged text raises no notice.
                if (designTimeInfoText == value)
                    return;
                designTimeInfoText = value;
                OnPropertyChanged("DesignTimeInfoText");
            }
        }

        /// <summary>
        /// Notifies the eight view flags and then repairs the selections. An unavailable
        /// defaultView becomes the first selected view. Example: defaultView "Matrix" with views
        /// Data | Charts becomes "Data". An unavailable viewToPrint becomes CURRENT_VIEW. The
        /// fields are written directly, and the notices at the end tell bindings about the changes.
        /// </summary>
        void RaiseViewsAvailabilityChanged()
        {
            OnPropertyChanged("IsGridViewEnabled");
            OnPropertyChanged("IsMatrixViewEnabled");
            OnPropertyChanged("IsChartViewEnabled");
            OnPropertyChanged("IsBlurbViewEnabled");
            OnPropertyChanged("IsTextViewEnabled");
            OnPropertyChanged("IsTileViewEnabled");
            OnPropertyChanged("IsCalendarViewEnabled");
            OnPropertyChanged("IsCellsViewEnabled");

            if (!AvailableViewNames.Contains(defaultView))
            {
                // With no views selected, defaultView keeps its unavailable value. Read, in
                // contrast, falls back to DEFAULT_STRING.
                if (SelectedReportViews.Length > 0)
                    defaultView = SelectedReportViews[0];
            }

            if (!AvailablePrintViewNames.Contains(viewToPrint))
            {
                // AvailablePrintViewNames always starts with CURRENT_VIEW, so index 0 always
                // exists.
                viewToPrint = AvailablePrintViewNames[0];
            }

            OnPropertyChanged("DefaultViewName");
            OnPropertyChanged("TabToPrint");
            OnPropertyChanged("AvailableViewNames");
            OnPropertyChanged("AvailablePrintViewNames");
        }

        [PropertyHidden(true)]
        public string[] AvailableViewNames
        {
            get
            {
                // DEFAULT_STRING comes first and the selected names follow, so the list is never
                // empty. Read and RaiseViewsAvailabilityChanged rely on index 0.
                List<string> views = new List<string>();
                views.Add(DEFAULT_STRING);
                views.AddRange(this.SelectedReportViews);
                return views.ToArray();
            }
        }

        [PropertyClassification(5, "Default View", "View")]
        [SelectStringEditor("AvailableViewNames", SelectStringEditorType.DropdownList, IgnoreNulls = true, SortValues = false)]
        public string DefaultViewName
        {
            get { return defaultView; }
            set
            {
                // Stores any string without checking it. DefaultView turns names that are not
                // currently selected into Views.None.
                defaultView = value;
                OnPropertyChanged("DefaultViewName");
                OnPropertyChanged("DefaultView");
            }
        }

        [PropertyHidden]
        public Views DefaultView
        {
            get
            {
                // Example: defaultView "Charts" with Charting enabled gives Views.Charting.
                // DEFAULT_STRING or a name whose view was turned off gives Views.None.
                if (!this.SelectedReportViews.Contains(defaultView))
                {
                    return Views.None;
                }
                return GetAvailableViewsByName(defaultView);
            }
        }

        private Views GetAvailableViewsByName(string viewName)
        {
            // Maps a display name to its flag only while that view is enabled; unknown names and
            // disabled views give Views.None. The strings must match the ones SelectedReportViews
            // produces.
            if (viewName == "Data" && IsGridViewEnabled)
                return Views.Tabular;
            else if (viewName == "Matrix" && IsMatrixViewEnabled)
                return Views.Matrix;
            else if (viewName == "Charts" && IsChartViewEnabled)
                return Views.Charting;
            else if (viewName == "Tiles" && IsTileViewEnabled)
                return Views.Tiles;
            else if (viewName == "Rich Text" && IsBlurbViewEnabled)
                return Views.Blurb;
            else if (viewName == "Text List" && IsTextViewEnabled)
                return Views.Text;
            else if (viewName == "Layout Based View" && IsCellsViewEnabled)
                return Views.Cells;
            else if (viewName == "Calendar" && IsCalendarViewEnabled)
                return Views.Calendar;
            else
                return Views.None;
        }

        private Views GetViewsByName(string viewName)
        {
            // Same mapping as GetAvailableViewsByName, but without checking whether the view is
            // enabled.
            if (viewName == "Data")
                return Views.Tabular;
            else if (viewName == "Matrix")
                return Views.Matrix;
            else if (viewName == "Charts")
                return Views.Charting;
            else if (viewName == "Tiles")
                return Views.Tiles;
            else if (viewName == "Rich Text")
                return Views.Blurb;
            else if (viewName == "Text List")
                return Views.Text;
            else if (viewName == "Layout Based View")
                return Views.Cells;
            else if (viewName == "Calendar")
                return Views.Calendar;
            else
                return Views.None;
        }

        private Views GetViewByReportView(ReportView reportView)
        {
            // Converts the ReportView values that GetPrintViews returns into Views flags. Data
            // maps to Tabular and Charts to Charting, and any other value gives Views.None.
            if (reportView == ReportView.Data)
                return Views.Tabular;
            else if (reportView == ReportView.Matrix)
                return Views.Matrix;
            else if (reportView == ReportView.Charts)
                return Views.Charting;
            else if (reportView == ReportView.Tiles)
                return Views.Tiles;
            else if (reportView == ReportView.Blurb)
                return Views.Blurb;
            else if (reportView == ReportView.Text)
                return Views.Text;
            else if (reportView == ReportView.Cells)
                return Views.Cells;
            else if (reportView == ReportView.Calendar)
                return Views.Calendar;
            else
                return Views.None;
        }

        [PropertyClassification(6, "Data Drill View", "View")]
        public DataDrillView DataDrillView
        {
            get { return dataDrillView; }
            set
            {
                dataDrillView = value;
                OnPropertyChanged("DataDrillView");
            }
        }

        [PropertyHidden(true)]
        public string[] AvailablePrintViewNames
        {
            get
            {
                // Starts with CURRENT_VIEW and DEFAULT_STRING, then lists the selected names.
                // Example: with only Data selected the list is ["Current View", "Use Designer
                // Settings", "Data"].
                List<string> views = new List<string>();
                views.Add(CURRENT_VIEW);
                views.Add(DEFAULT_STRING);
                views.AddRange(this.SelectedReportViews);

                return views.ToArray();
            }
        }

        [PropertyClassification(6, "View to Print", "View")]
        [SelectStringEditor("AvailablePrintViewNames", SelectStringEditorType.DropdownList, IgnoreNulls = true, SortValues = false)]
        public string TabToPrint
        {
            get { return viewToPrint; }
            set
            {
                // Null or empty input leaves viewToPrint as it was but still raises the notice.
                // The value is not checked against AvailablePrintViewNames here.
                if (!String.IsNullOrEmpty(value))
                    viewToPrint = value;

                this.OnPropertyChanged("TabToPrint");
            }
        }

        [PropertyHidden]
        [SelectStringEditor(new[] { "Button", "Menu" }, SelectStringEditorType.DropdownList, false, IgnoreNulls = true)]
        [PropertyClassification(8, "View Switch Mode", "View")]
        public string ViewsChangeMode {
            // The getter returns the enum member's name through Enum.GetName. The setter accepts
            // only "Button" and "Menu" and ignores any other text.
            get { return System.Enum.GetName(typeof(ViewSwitchMode), this.ViewSwitchMode); }
            set {
                if (value == "Button") this.ViewSwitchMode = ViewSwitchMode.Buttons;
                else if (value == "Menu") this.ViewSwitchMode = ViewSwitchMode.Menu;
            }
        }

        [PropertyHidden]
        public ViewSwitchMode ViewSwitchMode { 
            get { return viewSwitchMode; }
            set { 
                // Tabs becomes Buttons only while Version is below 4. The equality check runs
                // after this mapping, so a mapped value equal to the current mode raises nothing.
                if(this.version < 4)
                { // Tabs (was 2) was removed
                    if (value == ViewSwitchMode.Tabs)
                        value = ViewSwitchMode.Buttons;
                }

                if (viewSwitchMode == value)
                    return;

                viewSwitchMode = value;
                OnPropertyChanged("ViewSwitchMode");
            }
        }

        [WritableValue]
        [PropertyClassification(9, "Hide Header", "View")]
        public bool HideSilverpartHeader
        {
            // Many header settings below are shown or hidden by this flag through
            // PropertyHiddenByValue.
            get { return hideSilverpartHeader; }
            set
            {
                hideSilverpartHeader = value;
                OnPropertyChanged("HideSilverpartHeader");
            }
        }
                
        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(10, "Show Header As Toolbar", "View")]
        [PropertyHiddenByValue("HideSilverpartHeader", false, false)]
        public bool? ToolbarMode
        {
            get { return toolbarMode; }
            set
            {
                // Nullable, so besides true and false it has a third state, which the three-label
                // editor offers. Only a real change raises the notice.
                if (toolbarMode != value)
                {
                    toolbarMode = value;
                    OnPropertyChanged("ToolbarMode");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Show Report Selection", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        public bool AllowReportSelection
        {
            get { return allowReportSelection; }
            set
            {
                if (allowReportSelection == value)
                    return;

                // Also raises IsReportSelectorVisible, which depends on this flag.
                allowReportSelection = value;
                OnPropertyChanged("AllowReportSelection");
                OnPropertyChanged("IsReportSelectorVisible");
            }
        }

        [PropertyHidden]
        public PickReportSource PickReportSource
        {
            get { return pickReportSource; }
            set
            {
                // No equality check. ShowRootFolderSettings is notified because it reads the
                // RootFolder bit of this value.
                this.pickReportSource = value;
                OnPropertyChanged("PickReportSource");
                OnPropertyChanged("ShowRootFolderSettings");
            }
        }

        [PropertyHidden]
        public bool ShowRootFolderSettings
        {
            // Masks the RootFolder bit and compares it with RootFolder itself. For example,
            // CurrentFolder | RootFolder gives true and CurrentFolder alone gives false.
            get { return ((int)PickReportSource.RootFolder == (((int)PickReportSource.RootFolder) & (int)this.pickReportSource)); }
        }

        [EnumList(typeof(PickReportSource))]
        [PropertyClassification(1, "Selection Folders", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        [PropertyHiddenByValue("AllowReportSelection", false, true)]
        public string[] SelectedPickReportSource
        {
            get
            {
                // Only CurrentFolder and RootFolder have names here. For example, the Read default
                // CurrentFolder | DefaultFolder | RootFolder shows as ["Current", "Root"].
                List<string> reportSources = new List<string>();
                if ((PickReportSource.CurrentFolder & pickReportSource) == PickReportSource.CurrentFolder)
                    reportSources.Add(CurrentFolderName);
                if ((PickReportSource.RootFolder & pickReportSource) == PickReportSource.RootFolder)
                    reportSources.Add(RootFolderName);

                return reportSources.ToArray();
            }
            set
            {
                // Rebuilds the value from the two named bits only, so writing the array back drops
                // DefaultFolder. A null array gives 0 and clears every source, unlike
                // SelectedReportViews, where null is ignored.
                int newSource = 0;

                if (value != null)
                {
                    if (value.Contains(CurrentFolderName))
                        newSource |= (int)PickReportSource.CurrentFolder;

                    if (value.Contains(RootFolderName))
                        newSource |= (int)PickReportSource.RootFolder;
                }

                this.PickReportSource = (PickReportSource)newSource;
                OnPropertyChanged("SelectedPickReportSource");
                OnPropertyChanged("ShowRootFolderSettings");
            }
        }

        [PropertyClassification(2, "Selection Folders", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        [PropertyHiddenByValue("AllowReportSelection", false, true)]
        [PropertyHiddenByValue("ShowRootFolderSettings", false, true)]
        public string RootFolderLabel
        {
            get { return rootFolderLabel; }
            set
            {
                // Notifies only on a real change. The editor shows this label only while
                // ShowRootFolderSettings is true.
                if (this.rootFolderLabel != value)
                {
                    this.rootFolderLabel = value;
                    OnPropertyChanged("RootFolderLabel");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Save Report Selection", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        [PropertyHiddenByValue("AllowReportSelection", false, true)]
        public SettingsSaveMode SaveSelectedReportMode
        {
            get { return saveSelectedReport; }
            set
            {
                saveSelectedReport = value;
                OnPropertyChanged("SaveSelectedReport");
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Show Snapshots", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        public ShowSnapshotMode ShowSnapshots
        {
            get { return showSnapshotMode; }
            set
            {
                // Equal values return early. SnapshotTimespan's editor entry depends on this mode.
                if (showSnapshotMode == value)
                    return;
                showSnapshotMode = value;
                OnPropertyChanged("ShowSnapshots");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Snapshot TimeSpan", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        [PropertyHiddenByValue("ShowSnapshots", ShowSnapshotMode.None, false)]
        public TimeSpan SnapshotTimespan
        {
            get { return snapshotTimespan; }
            set
            {                
                snapshotTimespan = value;
                OnPropertyChanged("SnapshotTimespan");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Show Refresh As", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        public OptionShowMode ShowRefreshButton
        {
            get {
                // The getter turns a stored Hide into Show and writes that back to the field, so
                // Hide is never returned. The setter's equality check then compares against the
                // stored value. The export, favorites, edit-filter and save getters below follow
                // the same rule.
                if (showRefreshButton == OptionShowMode.Hide)
                    showRefreshButton = OptionShowMode.Show;
                return showRefreshButton; }
            set
            {
                if (showRefreshButton == value)
                    return;
                showRefreshButton = value;

                base.OnPropertyChanged("ShowRefreshButton");
                base.OnPropertyChanged("IsRefreshButtonVisible");
            }
        }

        [WritableValue]
        [PropertyClassification(7, "Show Export As", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        public OptionShowMode ShowExportButton
        {
            get {
                // Hide is read as Show, as with the refresh button.
                if (showExportButton == OptionShowMode.Hide)
                    showExportButton = OptionShowMode.Show;
                return showExportButton; }
            set
            {
                if (showExportButton == value)
                    return;
                showExportButton = value;

                base.OnPropertyChanged("ShowExportButton");
                base.OnPropertyChanged("IsExportButtonVisible");
            }
        }

        [WritableValue]
        [PropertyClassification(8, "Show Favorites As", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        public OptionShowMode ShowFavoriteButton
        {
            get {
                // Hide is read as Show, as with the refresh button.
                if (showFavoriteButton == OptionShowMode.Hide)
                    showFavoriteButton = OptionShowMode.Show;
                return showFavoriteButton; }
            set
            {
                if (showFavoriteButton == value)
                    return;
                showFavoriteButton = value;

                base.OnPropertyChanged("ShowFavoriteButton");
                base.OnPropertyChanged("IsFavoriteButtonVisible");
            }
        }

        [WritableValue]
        [PropertyClassification(9, "Show Edit Filters As", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        public OptionShowMode ShowRTEButton
        {
            get {
                // Hide is read as Show. ShowFiltersMode's editor entry depends on this mode being
                // other than Off.
                if (showRteButton == OptionShowMode.Hide)
                    showRteButton = OptionShowMode.Show;
                return showRteButton; }
            set
            {
                if (showRteButton == value)
                    return;
                showRteButton = value;

                base.OnPropertyChanged("ShowRTEButton");
                base.OnPropertyChanged("IsRTEButtonVisible");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Show Save Report As", "View", "Header")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        public OptionShowMode ShowReportSaveButton
        {
            get {
                // Hide is read as Show. A change raises both the save and save-as visibility
                // notices.
                if (showReportSaveButton == OptionShowMode.Hide)
                    showReportSaveButton = OptionShowMode.Show;
                return showReportSaveButton; }
            set
            {
                if (showReportSaveButton == value)
                    return;
                showReportSaveButton = value;
                OnPropertyChanged("ShowReportSaveButton");
                OnPropertyChanged("IsSaveReportButtonVisible");
                base.OnPropertyChanged("IsSaveAsReportButtonVisible");
            }
        }

        [PropertyHidden]
        [PropertyClassification(11, "Open Filters As", "View", "Header")]
        [PropertyHiddenByValue("ShowRTEButton", OptionShowMode.Off, true)]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        public ShowFiltersMode ShowFiltersMode 
        { 
            get { return this.showFiltersMode; }
            set
            { 
                // Persisted by Save and Read under ShowFiltersMode, and reset to Popout when that
                // key is missing.
                this.showFiltersMode = value;
                OnPropertyChanged("ShowFiltersMode");
            }
        }

        [PropertyClassification(12, "Show Search", "View", "Header", "Search")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        public bool ShowSearch
        {
            get { return this.showSearch; }
            set
            {
                // Persisted under _showSearch. IsFilterButtonVisible is raised because it follows
                // this flag.
                if (this.showSearch == value)
                    return;
                this.showSearch = value;
                base.OnPropertyChanged("ShowSearch");
                base.OnPropertyChanged("IsFilterButtonVisible");
            }
        }

        [WritableValue]
        [PropertyClassification(13, "Keep Search Open", "View", "Header", "Search")]
        [PropertyHiddenByValue("HideSilverpartHeader", true, true)]
        [PropertyHiddenByValue("ShowSearch", true, false)]
        public bool KeepSearchOpen
        {
            get { return this.keepSearchOpen; }
            set
            {
                // The editor shows it only while ShowSearch is on.
                this.keepSearchOpen = value;
                this.OnPropertyChanged("KeepSearchOpen");                
            }
        }

        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(14, "Allow Edit Report Button in Header", "View", "Header")]
        public bool? ShowReportHeaderConfigurationButton
        {
            get { return showReportHeaderConfigurationButton; }
            set 
            {
                this.showReportHeaderConfigurationButton = value;
                this.OnPropertyChanged("ShowReportHeaderConfigurationButton");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "By Categories", "Behavior", "Actions", "Filter Actions")]
        public bool FilterActions
        {
            get { return this.filterActions; }
            set
            {
                // The category filter and the name filter below are separate flags, each with its
                // own list.
                this.filterActions = value;
                this.OnPropertyChanged("FilterActions");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Categories to Show", "Behavior", "Actions", "Filter Actions")]
        [PropertyHiddenByValue("FilterActions", true, false)]
        public string[] ActionCategoriesToShow
        {
            get { return this.actionCategoriesToShow; }
            set
            {
                this.actionCategoriesToShow = value;
                this.OnPropertyChanged("ActionCategoriesToShow");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "By Names", "Behavior", "Actions", "Filter Actions")]
        public bool FilterActionsByName
        {
            get { return this.filterActionsByName; }
            set
            {
                this.filterActionsByName = value;
                this.OnPropertyChanged("FilterActionsByName");
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Names to Show", "Behavior", "Actions", "Filter Actions")]
        [PropertyHiddenByValue("FilterActionsByName", true, false)]
        public string[] ActionNamesToShow
        {
            get { return this.actionNamesToShow; }
            set
            {
                this.actionNamesToShow = value;
                this.OnPropertyChanged("ActionNamesToShow");
            }
        }

        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(0, "Can Add Columns", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public bool? CanAddColumns
        {
            get { return this.canAddColumns; }
            set
            {
                // Nullable three-state setting. Equal values, including null to null, raise
                // nothing.
                if (this.canAddColumns == value)
                    return;
                this.canAddColumns = value;
                this.OnPropertyChanged("CanAddColumns");
            }
        }
        [WritableValue]
        [PropertyClassification(1, "Show Group Actions Button", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public bool ShowGroupActionsButton
        {
            get { return showGroupActionsButton; }
            set
            {
                if (showGroupActionsButton == value)
                    return;
                // A change also raises IsGroupActionsButtonVisible.
                showGroupActionsButton = value;
                OnPropertyChanged("ShowGroupActionsButton");
                OnPropertyChanged("IsGroupActionsButtonVisible");
            }
        }

        [PropertyClassification(2, "Always Show Action On Row", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public bool GridModeShowLinkOnHover
        {
            get { return this.gridModeShowLinkOnHover; }
            set
            {
                // Persisted under _gridModeShowLinkOnHover by Save and Read.
                this.gridModeShowLinkOnHover = value;
                OnPropertyChanged("GridModeShowLinkOnHover");
            }
        }

        [PropertyClassification(3, "Allow Settings Persistence", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public SettingsSaveMode SaveGridSettingsMode
        {
            get { return saveGridSettingsMode; }
            set
            {
                // Read fills this from SaveGridSettingsMode or from the boolean
                // AllowSettingsPersitance key.
                saveGridSettingsMode = value;
                OnPropertyChanged("SaveGridSettingsMode");
            }
        }

        [PropertyClassification(4, "Remember Selection", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("SaveGridSettingsMode", SettingsSaveMode.None, true)]
        public bool SaveGridSelectedRow
        {
            get { return this.saveGridSelectedRow; }
            set
            {
                // Persisted under _saveGridSelectedRow. The editor hides it while
                // SaveGridSettingsMode is None.
                this.saveGridSelectedRow = value;
                OnPropertyChanged("SaveGridSelectedRow");
            }
        }

        [PropertyClassification(6, "Notification Group", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [WritableValue]
        public string BusName
        {
            get { return busName; }
            // Unlike most setters here, this one raises no change notice.
            set { busName = value; }
        }

        [WritableValue]
        [PropertyClassification(7, "Hide Column Header", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public bool IsHideColumnHeader
        {
            get { return isHideColumnHeader; }
            set
            {
                isHideColumnHeader = value;
                OnPropertyChanged("IsHideColumnHeader");
            }
        }

        [WritableValue]
        [PropertyClassification(8, "Allow Adjusting Of Column Properties", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public bool AllowAdjustingColumnProperties
        {
            get { return allowAdjustingColumnProperties; }
            set
            {
                allowAdjustingColumnProperties = value;
                OnPropertyChanged("AllowAdjustingColumnProperties");
            }
        }

        [WritableValue]
        [PropertyClassification(9, "Grid Style", "View", "Grid")]
        public ReportGridType GridViewStyle
        {
            get { return gridViewStyle; }
            set 
            {
                gridViewStyle = value;
                OnPropertyChanged("GridViewStyle");
            }
        }

        [WritableValue]
        [PropertyClassification(9, "Grid Settings Type", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public ReportGridStyles ReportGridStyle
        {
            get 
            {
                // A stored Clientside is rewritten as Serverside on read, so the setter accepts
                // Clientside but later reads return Serverside.
                if (this.reportGridStyle == ReportGridStyles.Clientside)
                    this.reportGridStyle = ReportGridStyles.Serverside;
                
                return reportGridStyle; 
            }
            set
            {                
                reportGridStyle = value;
                OnPropertyChanged("ReportGridStyle");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Icon Type", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        public GridIconType GridIconType
        {
            get { return gridIconType; }
            set
            {
                gridIconType = value;
                OnPropertyChanged("GridIconType");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Width", "View", "Grid", "Image")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        [PropertyHiddenByValue("GridIconType", GridIconType.Image, false)]
        public int IconWidth
        {
            // IconWidth and IconHeight apply, going by their attributes, only with the Image icon
            // type and the CustomSilverlight grid style.
            get { return iconWidth; }
            set 
            {
                iconWidth = value;
                OnPropertyChanged("IconWidth");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Height", "View", "Grid", "Image")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        [PropertyHiddenByValue("GridIconType", GridIconType.Image, false)]
        public int IconHeight
        {
            get { return iconHeight; }
            set 
            {
                iconHeight = value;
                OnPropertyChanged("IconHeight");
            }
        }

        [WritableValue]
        [PropertyClassification(13, "Alternate Rows Background", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        public bool IsAlternateRowsBackground
        {
            get { return isAlternateRowsBackground; }
            set
            {
                isAlternateRowsBackground = value;
                OnPropertyChanged("IsAlternateRowsBackground");
            }
        }

        [WritableValue]
        [PropertyClassification(14, "Selected Rows Style", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        public SelectedRowsStyle SelectedRowsStyle
        {
            get
            {
                return selectedRowsStyle;
            }
            set
            {
                // A change also notifies ShowRightSideIndicatorOptions and RightIndicatorDisplay,
                // because the indicator settings' visibility depends on this style.
                selectedRowsStyle = value;
                OnPropertyChanged("SelectedRowsStyle");
                OnPropertyChanged("ShowRightSideIndicatorOptions");
                OnPropertyChanged("RightIndicatorDisplay");
            }
        }

        [PropertyHidden]
        public bool ShowRightSideIndicatorOptions
        {            
            get 
            {
                // True only for IndicatorColor and NewIndicatorColor. Every other style hides
                // RightIndicatorDisplay.
                if (selectedRowsStyle == SelectedRowsStyle.IndicatorColor || selectedRowsStyle == SelectedRowsStyle.NewIndicatorColor)
                    return true;
                    
                return false; 
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Right Indicator Display", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        [PropertyHiddenByValue("ShowRightSideIndicatorOptions", true, false)]
        public RightSideIndicatorOptions RightIndicatorDisplay
        {

            get { return rightIndicatorDisplay; }
            set
            {
                rightIndicatorDisplay = value;
                OnPropertyChanged("RightIndicatorDisplay");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Show Selected Row Indicator", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public bool ShowSelectedRowIndicator { get; set; }

        [WritableValue]
        [PropertyClassification(15, "Row Left Click Action", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        public GridRowClickActionType RowLeftClickActionType { get; set; }

        [WritableValue]
        [PropertyClassification(15, "Row Right Click Action", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        public GridRowClickActionType RowRightClickActionType { get; set; }

        /// <summary>
        /// Rows that have no actions show no action menu.
        /// </summary>
        [WritableValue]
        [PropertyClassification(15, "Hide Empty Action Menu", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public bool HideNoActionMenu { get; set; }

        [WritableValue]
        [PropertyClassification(16, "Action Type", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        public NewGridActionType NewGridActionType
        {
            get { return newGridActionType; }
            set
            {
                // ActionButtonName's editor entry depends on this being AllRules.
                newGridActionType = value;
                OnPropertyChanged("NewGridActionType");
            }
        }

        [WritableValue]
        [PropertyClassification(17, "Action Button Display Name", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        [PropertyHiddenByValue("NewGridActionType", NewGridActionType.AllRules, false)]
        public string ActionButtonName
        {
            get { return actionButtonName; }
            set 
            {
                actionButtonName = value;
                OnPropertyChanged("ActionButtonName");
            }

        }

        [PropertyClassification(18, "Enable Row Numbering", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        [WritableValue]
        public bool IsRowNumerationEnable
        {
            get { return isRowNumerationEnable; }
            set
            {
                isRowNumerationEnable = value;
                OnPropertyChanged("IsRowNumerationEnable");
            }
        }


        [PropertyClassification(19, "Enable Grouping", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        [WritableValue]
        public bool IsGroupingEnable
        {
            get { return isGroupingEnable; }
            set
            {
                isGroupingEnable = value;
                OnPropertyChanged("IsGroupingEnable");
            }
        }

        [PropertyClassification(20, "Enable Sorting", "View", "Grid")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        [WritableValue]
        public bool IsSortingEnable
        {
            get { return isSortingEnable; }
            set
            {
                isSortingEnable = value;
                OnPropertyChanged("IsSortingEnable");
            }
        }

        [PropertyClassification(21, "Enable Grid Stretch Mode", "View", "Grid")]
        [PropertyHiddenByValue("ReportGridStyle", ReportGridStyles.CustomSilverlight, false)]
        [WritableValue]
        public bool IsGridStretchModeEnable
        {
            get { return isGridStretchModeEnable; }
            set
            {
                isGridStretchModeEnable = value;
                OnPropertyChanged("IsGridStretchModeEnable");
            }
        }

        [WritableValue]
        [PropertyClassification(22, "Show Runtime Editable Filters as Column Filters", "View", "Grid")]
        public bool ReplaceColumnFilterWithRuntimeFilters
        {
            get { return replaceColumnFiltersWithRuntimeFilters; }
            set 
            {
                // Only the runtime filter display mode below is marked PropertyHidden; this switch
                // is shown under the grid settings.
                replaceColumnFiltersWithRuntimeFilters = value;
                OnPropertyChanged("ReplaceColumnFilterWithRuntimeFilters");
            }
        }

        [PropertyHidden]
        [WritableValue]
        [PropertyClassification(22, "Runtime Filters Display Mode", "View", "Grid")]
        public ReportGridStyles RuntimeFiltersDisplayMode
        {
            get { return runTimeFiltersDisplayMode; }
            set
            {
                runTimeFiltersDisplayMode = value;
                OnPropertyChanged("RuntimeFiltersDisplayMode");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Use Paging", "Behavior", "Grid", "Paging")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? UsePaging
        {
            get { return usePaging; }
            set 
            { 
                // Nullable three-state setting. RowsPerPage is shown only when this is true.
                if (this.usePaging == value)
                    return;
                
                usePaging = value;
                OnPropertyChanged("UsePaging"); 
            }
        }
        [WritableValue]
        [PropertyClassification(2, "Rows Per Page", "Behavior", "Grid", "Paging")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("UsePaging", true, false)]
        public int RowsPerPage
        {
            // Values below 1, including the unset field's 0, read as 500. The setter stores the
            // raw value, so setting 0 stores 0 while reads still return 500.
            get { return rowsPerPage < 1 ? 500 : rowsPerPage; }
            set 
            {
                if (rowsPerPage == value)
                    return;
                rowsPerPage = value;
                OnPropertyChanged("RowsPerPage"); 
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Enabled", "Behavior", "Grid", "Column Filtering")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public bool AllowFiltering
        {
            get { return allowFiltering; }
            set 
            {
                if (allowFiltering == value)
                    return;
                allowFiltering = value;
                OnPropertyChanged("AllowFiltering"); 
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Enabled", "Behavior", "Grid", "Grouping")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public bool AllowGrouping
        {
            get { return allowGrouping; }
            set
            {
                if (allowGrouping == value)
                    return;
                allowGrouping = value;
                OnPropertyChanged("AllowGrouping");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Show Group Field Name", "Behavior", "Grid", "Grouping")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        public ShowGroupTitleReportOptions ShowGroupTitle
        {
            get { return showGroupTitle; }
            set
            {
                // While ShowOnlyGroupValue is true, the assigned value is ignored: the title
                // becomes Yes and ShowOnlyGroupValue is cleared. The next assignment is then
                // stored normally. Example: with ShowOnlyGroupValue true, setting any option
                // stores Yes.
                if (ShowOnlyGroupValue)
                {
                    showGroupTitle = ShowGroupTitleReportOptions.Yes;
                    ShowOnlyGroupValue = false;
                }
                else
                    showGroupTitle = value;
                OnPropertyChanged("ShowGroupTitle");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public bool ShowOnlyGroupValue
        {
            get { return showOnlyGroupValue; }
            set
            {
                if (showOnlyGroupValue == value)
                    return;
                // Only a real change raises the notice. ShowGroupTitle's setter reads this flag
                // and clears it.
                showOnlyGroupValue = value;
                OnPropertyChanged("ShowOnlyGroupValue");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Collapse On Load", "Behavior", "Grid", "Grouping")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("AllowGrouping", false, true)]
        public bool CollapseGroupsOnLoading
        {
            get { return collapseGroupsOnLoading; }
            set
            {
                collapseGroupsOnLoading = value;
                OnPropertyChanged("CollapseGroupsOnLoading");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Start In Multi Select Mode", "Behavior", "Grid")]
        public bool StartInMultiSelectMode
        {
            get { return startInMultiselectMode; }
            set
            {
                startInMultiselectMode = value;
                OnPropertyChanged("StartInMultiSelectMode");
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Reset Selection on Refresh", "Behavior", "Grid")]
        public bool ResetSelectionOnRefresh
        {
            get { return resetSelectionOnRefresh; }
            set 
            {
                resetSelectionOnRefresh = value;
                OnPropertyChanged("ResetSelectionOnRefresh");
            }
        }

        [PropertyHidden]
        public bool AllowGroupActions
        {
            get { return this.allowGroupActions; }
            set
            {
                // A change also raises ToggleSelectionToolTipText, which is bound to this flag.
                this.allowGroupActions = value;                
                OnPropertyChanged("AllowGroupActions");
                OnPropertyChanged("ToggleSelectionToolTipText");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Show Group Collapse/Expand As", "Behavior", "Grid", "Grouping")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [PropertyHiddenByValue("AllowGrouping", false, true)]
        public OptionShowMode ShowGroupExpanderMode
        {
            get 
            {
                return this.showGroupExpanderMode;                
            }
            set
            {
                if (this.showGroupExpanderMode == value)
                    return;
                // A change also raises IsGroupExpanderButtonVisible.
                this.showGroupExpanderMode = value;   
                base.OnPropertyChanged("ShowGroupExpanderMode");
                base.OnPropertyChanged("IsGroupExpanderButtonVisible");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Show Grouping Option", "Behavior", "Text", "Grouping")]
        [PropertyHiddenByValue("IsTextViewEnabled", true, false)]
        public bool ShowGroupingOptionsInTextView
        {
            get { return this.showGroupingOptionsInTextView; }
            set
            {
                // Only a real change stores the value and raises a notice.
                if (this.showGroupingOptionsInTextView != value) 
                {
                    this.showGroupingOptionsInTextView = value;
                    OnPropertyChanged("ShowGroupHeaderInTextViews");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Show Only Value", "Behavior", "Text", "Grouping")]
        [PropertyHiddenByValue("IsTextViewEnabled", true, false)]
        public bool ShowOnlyGroupValueInTextView
        {
            get { return showOnlyGroupValueInTextView; }
            set
            {
                // Only a real change stores the value and raises a notice.
                if (this.showOnlyGroupValueInTextView != value)
                {
                    this.showOnlyGroupValueInTextView = value;
                    OnPropertyChanged("ShowColumnName");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Display Mode", "View", "Preview")]
        public PreviewDisplayMode PreviewDisplayMode
        {
            get { return previewDisplayMode; }
            set
            {
                if (previewDisplayMode == value)
                    return;
                // HasPreview and CanSetPreviewWidth depend on this mode, so they are notified too.
                previewDisplayMode = value;
                OnPropertyChanged("PreviewDisplayMode");
                OnPropertyChanged("HasPreview");
                OnPropertyChanged("CanSetPreviewWidth");
            }
        }

        [PropertyHidden]
        public bool HasPreview
        {
            // True for every mode except ActionsPopout and None. It decides whether PreviewHeight
            // is shown.
            get { return previewDisplayMode != PreviewDisplayMode.ActionsPopout && previewDisplayMode != PreviewDisplayMode.None; }
        }

        [PropertyHidden]
        public bool CanSetPreviewWidth
        {
            // True only for PreviewPanelPopout and ActionsPopout, the two modes where the preview
            // width is editable.
            get { return previewDisplayMode == PreviewDisplayMode.PreviewPanelPopout || previewDisplayMode == PreviewDisplayMode.ActionsPopout; }
        }

        [PropertyClassification(2, "Width", "View", "Preview")]
        [PropertyHiddenByValue("CanSetPreviewWidth", true, false)]
        [PropertyHiddenByValue("IsSpecifyPreviewPercentage", true, true)]
        public double PreviewWidth
        {
            get { return previewWidth; }
            set
            {
                // Hidden when IsSpecifyPreviewPercentage is true, because then
                // PreviewWidthInPercentage is used instead.
                if (previewWidth == value)
                    return;
                previewWidth = value;
                OnPropertyChanged("PreviewWidth");
            }
        }

        [PropertyClassification(3, "Height", "View", "Preview")]
        [PropertyHiddenByValue("HasPreview", true, false)]
        public double PreviewHeight
        {
            get { return previewHeight; }
            set
            {
                if (previewHeight == value)
                    return;
                previewHeight = value;
                OnPropertyChanged("PreviewHeight");
            }
        }

        [PropertyClassification(3, "Height", "View", "Preview")]
        [PropertyHiddenByValue("PreviewDisplayMode", PreviewDisplayMode.ActionsPopout, false)]
        [PropertyHiddenByValue("PreviewShowActions", true, false)]
        [PropertyHiddenByValue("IsSpecifyPreviewPercentage", true, true)]
        [WritableValue]
        public double ActionHeight
        {
            // Shown only for ActionsPopout with PreviewShowActions on, and hidden when percentages
            // are used.
            get { return actionHeight; }
            set
            {
                if (actionHeight == value)
                    return;
                actionHeight = value;
                OnPropertyChanged("ActionHeight");
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Specify Percentage Value", "View", "Preview")]
        [PropertyHiddenByValue("PreviewDisplayMode", PreviewDisplayMode.ActionsPopout, false)]
        public bool IsSpecifyPreviewPercentage
        {
            get { return isSpecifyPreviewPercentage; }
            set
            {
                if (isSpecifyPreviewPercentage == value)
                    return;
                isSpecifyPreviewPercentage = value;
                OnPropertyChanged("IsSpecifyPreviewPercentage");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Width Percentage", "View", "Preview")]
        [PropertyHiddenByValue("PreviewDisplayMode", PreviewDisplayMode.ActionsPopout, false)]
        [PropertyHiddenByValue("IsSpecifyPreviewPercentage", true, false)]
        public int PreviewWidthInPercentage
        {
            // The backing field has no initializer, so the percentage starts at 0.
            get { return this.previewWidthInPercentage; }
            set
            {
                if (this.previewWidthInPercentage == value)
                    return;
                this.previewWidthInPercentage = value;
                OnPropertyChanged("PreviewWidthInPercentage");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Show Actions", "View", "Preview")]
        public bool PreviewShowActions
        {
            get { return previewShowActions; }
            set
            {
                if (previewShowActions == value)
                    return;
                previewShowActions = value;
                OnPropertyChanged("PreviewShowActions");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Columns", "View", "Rich Text")]
        [PropertyHiddenByValue("IsBlurbViewEnabled", false, true)]
        public int DisplayColumns
        {
            // A stored value below 1 reads as 1 column. The setter raises no change notice.
            get { return displayColumns < 1 ? 1 : displayColumns; }
            set
            {
                displayColumns = value;
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Show Action Bar", "View", "Rich Text")]
        [PropertyHiddenByValue("IsBlurbViewEnabled", false, true)]
        public bool ShowActionBar
        {
            get { return showActionBar; }
            set
            {
                // DisplayMinActions and ActionBarHeight depend on this flag and are notified with
                // it.
                showActionBar = value;
                OnPropertyChanged("ShowActionBar");
                OnPropertyChanged("DisplayMinActions");
                OnPropertyChanged("ActionBarHeight");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Minimum Number of Primary Actions", "View", "Rich Text")]
        [PropertyHiddenByValue("IsBlurbViewEnabled", false, true)]
        [PropertyHiddenByValue("ShowActionBar", false, true)]
        public int MinPrimaryActions
        {
            get { return minPrimaryActions; }
            set
            {
                minPrimaryActions = value;
                OnPropertyChanged("MinPrimaryActions");
            }
        }


        [WritableValue]
        [PropertyClassification(4, "Minimum Number of Secondary Actions", "View", "Rich Text")]
        [PropertyHiddenByValue("IsBlurbViewEnabled", false, true)]
        [PropertyHiddenByValue("ShowActionBar", false, true)]
        public int MinSecondaryActions
        {
            get { return minSecondaryActions; }
            set
            {
                minSecondaryActions = value;
                OnPropertyChanged("MinSecondaryActions");
            }
        }


        [WritableValue]
        [PropertyHiddenByValue("IsMatrixViewEnabled", true, false)]
        [PropertyClassification(1, "Column Size Mode", "View", "Matrix")]
        public MatrixCellSizeMode ColumnSizeMode
        {
            get { return columnSizeMode; }
            set
            {
                if (columnSizeMode == value)
                    return;

                columnSizeMode = value;
                OnPropertyChanged("ColumnSizeMode");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Minimum Column Width", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", true, false)]
        [PropertyHiddenByValue("ColumnSizeMode", MatrixCellSizeMode.Stretch, false)]
        public double MinimumColumnWidth
        {
            // Shown for the Stretch size mode. ColumnDesiredWidth is shown for UseValue instead.
            get { return minimumColumnWidth; }
            set
            {
                if (minimumColumnWidth == value)
                    return;

                minimumColumnWidth = value;
                OnPropertyChanged("MinimumColumnWidth");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Column Width", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        [PropertyHiddenByValue("ColumnSizeMode", MatrixCellSizeMode.UseValue, false)]
        public double ColumnDesiredWidth
        {
            get { return columnDesiredWidth; }
            set
            {
                if (columnDesiredWidth == value)
                    return;

                columnDesiredWidth = value;
                OnPropertyChanged("ColumnDesiredWidth");
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Row Size Mode", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        public MatrixCellSizeMode RowSizeMode
        {
            get { return rowSizeMode; }
            set
            {
                if (rowSizeMode != value)
                {
                    rowSizeMode = value;
                    OnPropertyChanged("RowSizeMode");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Minimum Row Height", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        [PropertyHiddenByValue("RowSizeMode", MatrixCellSizeMode.Stretch, false)]
        public double MinimumRowHeight
        {
            // Shown for the Stretch size mode. RowDesiredHeight is shown for UseValue instead.
            get { return minimumRowHeight; }
            set
            {
                if (minimumRowHeight == value)
                    return;

                minimumRowHeight = value;
                OnPropertyChanged("MinimumRowHeight");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Row Height", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        [PropertyHiddenByValue("RowSizeMode", MatrixCellSizeMode.UseValue, false)]
        public double RowDesiredHeight
        {
            get { return rowDesiredHeight; }
            set
            {
                if (rowDesiredHeight == value)
                    return;

                rowDesiredHeight = value;
                OnPropertyChanged("RowDesiredHeight");
            }
        }

        [WritableValue]
        [PropertyClassification(7, "Item Size Mode", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        public MatrixCellSizeMode ItemSizeMode
        {
            get { return itemSizeMode; }
            set
            {
                if (itemSizeMode == value)
                    return;

                itemSizeMode = value;
                OnPropertyChanged("ItemSizeMode");
            }
        }

        [WritableValue]
        [PropertyClassification(8, "Item Width", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        [PropertyHiddenByValue("ItemSizeMode", MatrixCellSizeMode.UseValue, false)]
        public double ItemWidth
        {
            get
            {
                // ItemWidth and ItemHeight are shown only when ItemSizeMode is UseValue.
                return itemWidth;
            }
            set
            {
                if (itemWidth == value)
                    return;

                itemWidth = value;
                OnPropertyChanged("ItemWidth");
            }
        }

        [WritableValue]
        [PropertyClassification(9, "Item Height", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        [PropertyHiddenByValue("ItemSizeMode", MatrixCellSizeMode.UseValue, false)]
        public double ItemHeight
        {
            get
            {
                return itemHeight;
            }
            set
            {
                if (itemHeight == value)
                    return;

                itemHeight = value;
                OnPropertyChanged("ItemHeight");
            }
        }

        [PropertyClassification(9, "Items Across Intersection", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        public int ItemsAcrossIntersection
        {
            get
            {
                // A stored 0 reads as 1, and so would any value below 1.
                return Math.Max(1, itemsAcrossIntersection);
            }
            set
            {
                // The equality check uses the raw value before the mapping. Negative values are
                // stored as 1, while 0 is stored as 0 and read as 1 by the getter. Example:
                // setting -3 stores 1.
                if (itemsAcrossIntersection == value)
                    return;

                if (value < 0)
                    value = 1;

                itemsAcrossIntersection = value;
                OnPropertyChanged("ItemAcrossIntersection");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Limit Rows And Columns", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        public bool? LimitMatrixRowsAndColumns
        {
            get { return limitMatrixRowsAndColumns; }
            set
            {
                // Nullable three-state setting. MatrixMaxRows and MatrixMaxColumns are shown only
                // when it is true.
                if (limitMatrixRowsAndColumns != value)
                {
                    limitMatrixRowsAndColumns = value;
                    OnPropertyChanged("LimitMatrixRowsAndColumns");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(11, "Maximum Rows", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        [PropertyHiddenByValue("LimitMatrixRowsAndColumns", true, false)]
        public int MatrixMaxRows
        {
            get { return matrixMaxRows; }
            set
            {
                if (matrixMaxRows != value)
                {
                    matrixMaxRows = value;
                    OnPropertyChanged("MatrixMaxRows");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(12, "Maximum Columns", "View", "Matrix")]
        [PropertyHiddenByValue("IsMatrixViewEnabled", false, true)]
        [PropertyHiddenByValue("LimitMatrixRowsAndColumns", true, false)]
        public int MatrixMaxColumns
        {
            get { return matrixMaxColumns; }
            set
            {
                if (matrixMaxColumns != value)
                {
                    matrixMaxColumns = value;
                    OnPropertyChanged("MatrixMaxColumns");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Show Add/Remove Chart As", "View", "Chart")]
        [PropertyHiddenByValue("IsChartViewEnabled", false, true)]
        public OptionShowMode ShowChartButtonsMode
        {
            get { return this.showChartButtonsMode; }
            set
            {
                if (this.showChartButtonsMode == value)
                    return;
                // Raises the chart button visibility names as well, since they follow this mode.
                showChartButtonsMode = value;
                base.OnPropertyChanged("ShowChartButtonsMode");
                base.OnPropertyChanged("AreChartButtonsVisible");
                base.OnPropertyChanged("IsAddChartButtonVisible");
                base.OnPropertyChanged("IsRemoveChartButtonVisible");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Turn Off Drill Down", "View", "Chart")]
        public bool DisableDrillDown
        {
            get { return this.disableDrillDown; }
            set
            {
                this.disableDrillDown = value;
                base.OnPropertyChanged("DisableDrillDown");
            }
        }

        [PropertyClassification(1, "Always Show Action On Row", "View", "Text List")]
        [PropertyHiddenByValue("IsTextViewEnabled", true, false)]
        public bool TextModeShowLinkOnHover
        {
            get { return textModeShowLinkOnHover; }
            set
            {
                textModeShowLinkOnHover = value;
                OnPropertyChanged("TextModeShowLinkOnHover");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Allow Group Collapsing", "View", "Layout View")]
        [PropertyHiddenByValue("IsCellsViewEnabled", false, true)]
        [PropertyHiddenByValue("AllowGrouping", false, true)]
        public bool AllowCellsGroupCollapse
        {
            get { return allowCellsGroupCollapse; }
            set
            {
                this.allowCellsGroupCollapse = value;
                this.OnPropertyChanged("AllowCellsGroupCollapse");
            }
        }


        [WritableValue]
        [PropertyClassification(2, "Show Action Bar", "View", "Layout View")]
        [PropertyHiddenByValue("IsCellsViewEnabled", false, true)]
        public bool ShowCellsActionBar
        {
            get { return showCellsActionBar; }
            set
            {
                showCellsActionBar = value;
                OnPropertyChanged("ShowCellsActionBar");
                OnPropertyChanged("DisplayCellsMinActions");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Minimum Number of Primary Actions", "View", "Layout View")]
        [PropertyHiddenByValue("IsCellsViewEnabled", false, true)]
        [PropertyHiddenByValue("ShowCellsActionBar", false, true)]
        public int CellsMinPrimaryActions
        {
            get { return cellsMinPrimaryActions; }
            set
            {
                cellsMinPrimaryActions = value;
                OnPropertyChanged("CellsMinPrimaryActions");
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Minimum Number of Secondary Actions", "View", "Layout View")]
        [PropertyHiddenByValue("IsCellsViewEnabled", false, true)]
        [PropertyHiddenByValue("ShowCellsActionBar", false, true)]
        public int CellsMinSecondaryActions
        {
            get { return cellsMinSecondaryActions; }
            set
            {
                cellsMinSecondaryActions = value;
                OnPropertyChanged("CellsMinSecondaryActions");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
        [EnumList(typeof(CalendarViewMode), Sort = false)]
        [PropertyClassification(0, "Calendar View Modes", "View", "Calendar View")]
        public CalendarViewMode[] CalendarViewModes
        {
            get { return calendarViewModes; }
            set
            {
                // Raises notices for the calendar view names and the default calendar view, which
                // are derived from this array.
                calendarViewModes = value;
                OnPropertyChanged("CalendarViewModes");
                OnPropertyChanged("AvailableCalendarViewNames");
                OnPropertyChanged("DefaultCalendarViewName");
                OnPropertyChanged("DefaultCalendarView");
            }
        }

        [PropertyHidden(true)]
        public string[] AvailableCalendarViewNames
        {
            get
            {
                CalendarViewMode[] availableCalendarViews = this.CalendarViewModes;
                // A null array gives null rather than an empty array. The names come from the "G"
                // format, which yields the member names as written in CalendarViewMode.
                return availableCalendarViews == null ? null : availableCalendarViews.Select(s => s.ToString("G")).ToArray();
            }
        }

        [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
        [PropertyClassification(1, "Default View Mode", "View", "Calendar View")]
        [WritableValue]
        [SelectStringEditor("AvailableCalendarViewNames", SelectStringEditorType.DropdownList, IgnoreNulls = true, SortValues = false)]
        public string DefaultCalendarViewName
        {
            get
            {
                // Holds the raw text. DefaultCalendarView checks it against the configured modes.
                return defaultCalendarView;
            }
            set
            {
                defaultCalendarView = value;
                this.OnPropertyChanged("DefaultCalendarViewName");
                this.OnPropertyChanged("DefaultCalendarView");
            }
        }

        [PropertyHidden]
        public CalendarViewMode? DefaultCalendarView
        {
            get
            {
                CalendarViewMode defaultCalendarView;
                // Returns a mode only when the text is non-empty, parses as a CalendarViewMode and
                // is contained in CalendarViewModes. Example: a name whose mode was removed from
                // CalendarViewModes gives null, as does a null CalendarViewModes array.
                if (!string.IsNullOrEmpty(DefaultCalendarViewName)
                    && Enum.TryParse(DefaultCalendarViewName, out defaultCalendarView)
                    && CalendarViewModes != null
                    && CalendarViewModes.Contains(defaultCalendarView))
                {
                    return defaultCalendarView;
                }
                return null;
            }
        }

        [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
        [PropertyClassification(2, "Navigation Bar Visible", "View", "Calendar View")]
        [WritableValue]
        public bool IsCalendarNavigationBarVisible
        {
            get { return isCalendarNavigationBarVisible; }
            set
            {
                isCalendarNavigationBarVisible = value;
                OnPropertyChanged("IsCalendarNavigationBarVisible");
            }
        }

        [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
        [PropertyClassification(3, "Navigation Bar Position", "View", "Calendar View")]
        [WritableValue]
        public CalendarNavigationBarPosition CalendarNavigationBarPosition { get; set; }

        [PropertyHidden]
        public override bool? HideTitleBar
        {
            // Always true, and there is no setter.
            get { return true; }
        }

        [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
        [PropertyClassification(3, "Time Interval", "View", "Calendar View")]
        [WritableValue]
        public int CalendarTimeInterval
        {
            get { return calendarTimeInterval; }
            set
            {
                calendarTimeInterval = value;
                OnPropertyChanged("CalendarTimeInterval");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
        [PropertyClassification(1, "Start Time(Hour)", "View", "Calendar View", "Working Schedule")]
        [NumberAboveRule(0)]
        [NumberBelowRule(23)]
        public int CalendarStartHour
        {
            get { return calendarStartHour; }
            set
            {
                // The validation attributes bound this to 0 to 23 in the editor; the setter stores
                // any value.
                calendarStartHour = value;
                OnPropertyChanged("CalendarStartHour");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
        [PropertyClassification(2, "End Time(Hour)", "View", "Calendar View", "Working Schedule")]
        [NumberAboveRule(0)]
        [NumberBelowRule(23)]
        public int CalendarEndHour
        {
            get { return calendarEndHour; }
            set
            {
                // Same bounds as the start hour; the setter does not compare it with the start
                // hour.
                calendarEndHour = value;
                OnPropertyChanged("CalendarEndHour");
            }
        }

        [PropertyHiddenByValue("IsCalendarViewEnabled", false, true)]
        [EnumList(typeof(DayOfWeek), Sort = false)]
        [PropertyClassification(3, "Days Of Week", "View", "Calendar View", "Working Schedule")]
        [WritableValue]
        public DayOfWeek[] WorkingCalendarDays
        {
            get { return workingCalendarDays; }
            set
            {
                workingCalendarDays = value;
                OnPropertyChanged("WorkingCalendarDays");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Auto Refresh", "Behavior", "Refresh")]
        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set
            {
                // AutoRefreshInterval is shown only while this is on.
                autoRefresh = value;
                OnPropertyChanged("AutoRefresh");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Refresh Time", "Behavior", "Refresh")]
        [PropertyHiddenByValue("AutoRefresh", false, true)]
        public TimeSpan AutoRefreshInterval
        {
            get { return autoRefreshInterval; }
            set
            {
                autoRefreshInterval = value;
                OnPropertyChanged("AutoRefreshInterval");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "On Any Folder Change", "Behavior", "Refresh")]
        public bool RefreshOnAnyFolderChange
        {
            get { return refreshOnAnyFolderChange; }
            set
            {
                // Each of the four trigger setters also raises ConfigureMinRefreshInterval, since
                // that is their OR.
                if (refreshOnAnyFolderChange != value)
                {
                    refreshOnAnyFolderChange = value;
                    OnPropertyChanged("RefreshOnAnyFolderChange");
                    OnPropertyChanged("ConfigureMinRefreshInterval");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(4, "On Contained Entity Change", "Behavior", "Refresh")]
        public bool RefreshOnContainedEntityChange
        {
            get { return refreshOnContainedEntityChange; }
            set
            {
                if (refreshOnContainedEntityChange != value)
                {
                    refreshOnContainedEntityChange = value;
                    OnPropertyChanged("RefreshOnContainedEntityChange");
                    OnPropertyChanged("ConfigureMinRefreshInterval");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(5, "On Current Folder Change", "Behavior", "Refresh")]
        public bool RefreshOnCurrentFolderChange
        {
            get { return refreshOnCurrentFolderChange; }
            set
            {
                if (refreshOnCurrentFolderChange != value)
                {
                    refreshOnCurrentFolderChange = value;
                    OnPropertyChanged("RefreshOnCurrentFolderChange");
                    OnPropertyChanged("ConfigureMinRefreshInterval");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(6, "On Tree Change", "Behavior", "Refresh")]
        public bool RefreshOnTreeChange
        {
            get { return refreshOnTreeChange; }
            set
            {
                if (refreshOnTreeChange != value)
                {
                    refreshOnTreeChange = value;
                    OnPropertyChanged("RefreshOnTreeChange");
                    OnPropertyChanged("ConfigureMinRefreshInterval");
                }
            }
        }

        [PropertyHidden]
        public bool ConfigureMinRefreshInterval
        {
            // True when any refresh trigger is on, which shows IntervalBetweenEvents.
            get { return (refreshOnAnyFolderChange || refreshOnContainedEntityChange || refreshOnCurrentFolderChange || refreshOnTreeChange); }
        }

        [PropertyHiddenByValue("ConfigureMinRefreshInterval", true, false)]
        [PropertyClassification(7, "Minimum Refresh Interval", "Behavior", "Refresh")]
        public TimeSpan IntervalBetweenEvents
        {
            get { return intervalBetweenEvents; }
            set
            {
                // Persisted by Save and Read under _intervalBetweenEvents.
                intervalBetweenEvents = value;
                OnPropertyChanged("IntervalBetweenEvents");                
            }
        }

        [PropertyClassification(8, "Report Update For Folder", "Behavior", "Refresh")]
        public bool RefreshReportByFolder
        {
            get { return refreshReportByFolder; }
            set 
            {
                if (refreshReportByFolder != value)
                {
                    refreshReportByFolder = value;
                    OnPropertyChanged("RefreshReportByFolder");                    
                }
            }
        }

        [WritableValue]
        [PropertyClassification(9, "Report Key Update For Folder", "Behavior", "Refresh")]
        public bool RefreshReportByFolderAndKey
        {
            get { return refreshReportByFolderAndKey; }
            set 
            {
                // EditReportKeys is the OR of this flag and RefreshReportByKey, so both setters
                // notify it.
                if (refreshReportByFolderAndKey != value)
                {
                    refreshReportByFolderAndKey = value;
                    OnPropertyChanged("RefreshReportByFolderAndKey");
                    OnPropertyChanged("EditReportKeys");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Report Key Update", "Behavior", "Refresh")]
        public bool RefreshReportByKey
        {
            get { return refreshReportByKey; }
            set 
            {
                if (refreshReportByKey != value)
                {
                    refreshReportByKey = value;
                    OnPropertyChanged("RefreshReportByKey");
                    OnPropertyChanged("EditReportKeys");
                }
            }
        }

        [PropertyHidden]
        public bool EditReportKeys
        {
            // RefreshReportKeys is editable only while this is true.
            get { return RefreshReportByFolderAndKey || RefreshReportByKey; }            
        }

        [WritableValue]
        [PropertyClassification(11, "Report Keys", "Behavior", "Refresh")]
        [PropertyHiddenByValue("EditReportKeys", true, false)]
        public string[] RefreshReportKeys
        {
            get { return refreshReportKeys; }
            set
            {
                refreshReportKeys = value;
                OnPropertyChanged("RefreshReportKeys");
            }
        }

        [PropertyClassification(1, "Navigate Action", "Behavior")]
        public NavigateBehavior GridModeNavigateBehavior
        {
            get { return gridModeNavigateBehavior; }
            set
            {
                // Persisted under _gridModeNavigateBehavior by Save and Read.
                gridModeNavigateBehavior = value;
                OnPropertyChanged("GridModeNavigateBehavior");
            }
        }

        [WritableValue]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(2, "Show Change Confirmation", "Behavior", "Settings")]
        public bool? ShowConfirmationDialog
        {
            get { return showConfirmationDialog; }
            set
            {
                showConfirmationDialog = value;
                OnPropertyChanged("ShowConfirmationDialog");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Get Parameters From Page", "Behavior", "Settings")]
        public bool GetParametersFromPage
        {
            get { return getParametersFromPage; }
            set
            {
                // Equal values return early.
                if (getParametersFromPage == value)
                    return;

                getParametersFromPage = value;
                base.OnPropertyChanged("GetParametersFromPage");
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Show loading indicator", "Behavior", "Settings")]
        public bool ShowBusyIndicator
        {
            get { return showBusyIndicator; }
            set
            {
                this.showBusyIndicator = value;
                OnPropertyChanged("ShowBusyIndicator");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "No Data Message", "Behavior", "Settings")]
        public string NoDataMessage
        {
            get { return noDataMessage; }
            set {
                noDataMessage = value;
                OnPropertyChanged("NoDataMessage");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Loading indicator text", "Behavior", "Settings")]
        [PropertyHiddenByValue("ShowBusyIndicator", false, true)]
        public string BusyIndicatorText
        {
            get { return busyIndicatorText; }
            set {
                busyIndicatorText = value;
                OnPropertyChanged("BusyIndicatorText");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Auto Select First Row", "Behavior", "Settings")]
        public bool AutoSelectFirstRow
        {
            get { return this.autoSelectFirstRow; }
            set {
                this.autoSelectFirstRow = value;
                OnPropertyChanged("AutoSelectFirstRow");
            }
        }

        [WritableValue]
        [PropertyClassification(1000, "Selected Row Flow", "Behavior")]
        [PropertyHiddenByValue("IsGridViewEnabled", true, false)]
        [ElementRegistrationPickerEditor(ElementType.Flow, BehaviorTypeName = "TorveNor.Design.Report.ReportSelectedRowFlowBehavior" )]
        public string SelectedRowFlowHandler
        {
            // Raises the notice only when the flow name changes.
            get { return selectedRowHandlerFlow; }
            set
            {
                if (selectedRowHandlerFlow != value)
                {
                    selectedRowHandlerFlow = value;
                    OnPropertyChanged("SelectedRowFlowHandler");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Excel Default Template", "Behavior", "Print")]
        [EntityPickerEditor("TorveNor.Design.Report.OutputTemplate.ExcelOutputTemplate", null, "SYSTEM/DESIGNERS/REPORT_OUTPUT_TEMPLATE", "Excel Templates", PickerFolders.Root | PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Code, PickerActions.Pick)]
        public string DefaultExcelTemplateId
        {
            get { return defaultExcelTemplateId; }
            set
            {
                // Holds the id of the chosen Excel output template entity.
                defaultExcelTemplateId = value;
                OnPropertyChanged("DefaultExcelTemplateId");
            }
        }

        /// <summary>
        /// The first report in the default report list the picker shows for the folder, or null
        /// when the list holds no report.
        /// </summary>
        private string GetDefaultFolderReportId(string folderId)
        {
            // Asks the report tree service for the current user, with DefaultFolderID and the
            // given folder id, and then takes the first report found in the returned tree.
            ReportForTree[] reports = ReportViewService.Instance.GetReportsForTree(UserContextHolder.GetCurrent(), null, this.DefaultFolderID, folderId, true, false, false, null, null, null);
            return FindFirstReportId(reports);
        }

        /// <summary>
        /// Searches depth-first in list order. Null entries are skipped. An entry with IsReport
        /// wins; otherwise its Children are searched before later siblings. Example: [folder
        /// {report r1}, report r2] gives r1. A null or report-less tree gives null.
        /// </summary>
        private static string FindFirstReportId(ReportForTree[] reports)
        {
            if (reports == null)
                return null;
            foreach (ReportForTree report in reports)
            {
                if (report == null)
                    continue;
                if (report.IsReport)
                    return report.Id;
                string childReportId = FindFirstReportId(report.Children);
                if (childReportId != null)
                    return childReportId;
            }
            return null;
        }

        /// <summary>
        /// Builds one export element for the print/export context. The values come from the
        /// context's runtime data for this component: the report id (falling back to
        /// DefaultReportID), the selected view, and the settings flags. The element type depends on
        /// the configured views and on the selected view string. Every path assigns an element, so
        /// the result is never null.
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            string reportContextId = string.Empty;
            string selectedView = string.Empty;
            bool useSettings = false;
            bool useSettingsForAnyFolder = false;

            string componentId = this.ComponentId;
            string reportId = this.DefaultReportID;
            if (context != null && context.RuntimeData != null)
            {
                if (context.RuntimeData.ContainsKey(componentId))
                {
                    // Each lookup uses an empty array when the component's entry is null, and
                    // takes the first pair with the given name. The "as string" conversion gives
                    // null for non-string values.
                    DataPair reportContextPair = (context.RuntimeData[componentId] ?? new DataPair[0]).FirstOrDefault(dp => dp.Name == "ReportContextId");
                    if (reportContextPair != null)
                        reportContextId = reportContextPair.OutputValue as string;

                    DataPair selectedReportIdPair = (context.RuntimeData[componentId] ?? new DataPair[0]).FirstOrDefault(dp => dp.Name == "SelectedReportId");
                    if (selectedReportIdPair != null)
                        reportId = selectedReportIdPair.OutputValue as string;

                    DataPair selectedViewPair = (context.RuntimeData[componentId] ?? new DataPair[0]).FirstOrDefault(dp => dp.Name == "SelectedView");
                    if (selectedViewPair != null)
                        selectedView = selectedViewPair.OutputValue as string;

                    DataPair useSettingsPair = (context.RuntimeData[componentId] ?? new DataPair[0]).FirstOrDefault(dp => dp.Name == "UseSettings");
                    // The casts require OutputValue to hold a bool when the pair exists.
                    if (useSettingsPair != null)
                        useSettings = (bool)useSettingsPair.OutputValue;

                    DataPair useSettingsForAnyFolderPair = (context.RuntimeData[componentId] ?? new DataPair[0]).FirstOrDefault(dp => dp.Name == "UseSettingsForAnyFolder");
                    if (useSettingsForAnyFolderPair != null)
                        useSettingsForAnyFolder = (bool)useSettingsForAnyFolderPair.OutputValue;
                }
            }

            // The default-folder search runs only when no usable report id came from the settings
            // or the runtime data, and only if ShowDefaultReportList is on.
            if (string.IsNullOrWhiteSpace(reportId) && this.ShowDefaultReportList)
            {
                reportId = this.GetDefaultFolderReportId( context.FolderId );
            }

            ExportElement defaultViewElement = null;

            // This is an equality test, not a flag test: only a view set of exactly Text, or
            // exactly Blurb, takes these branches. Text together with Data goes to the general
            // branch.
            if ( this.ReportViews == Views.Text)
            {
                ExportReportView exportView = new ExportReportView();
                exportView.ComponentId = componentId;
                exportView.FolderId = context.FolderId;
                exportView.ReportId = reportId;
                exportView.ReportContextId = reportContextId;
                exportView.OutputType = ExportReportViewType.Text;
                exportView.UseSettings = useSettings;
                exportView.UseSettingsForAnyFolder = useSettingsForAnyFolder;
                defaultViewElement = exportView;
            }
            else if (this.ReportViews == Views.Blurb)
            {
                ExportReportView exportView = new ExportReportView();
                exportView.ComponentId = componentId;
                exportView.FolderId = context.FolderId;
                exportView.ReportId = reportId;
                exportView.ReportContextId = reportContextId;
                exportView.OutputType = ExportReportViewType.Layout;
                exportView.UseSettings = useSettings;
                exportView.UseSettingsForAnyFolder = useSettingsForAnyFolder;
                defaultViewElement = exportView;
            }
            else
            {

                // selectedView is compared with the PRINT_VIEW_* constants such as "[Matrix]".
                // Names like "[Data Grid]" match no branch and end in the grid fallback.
                if (selectedView == PRINT_VIEW_MATRIX)
                {
                    ExportMatrixView exportView = new ExportMatrixView();
                    exportView.ComponentId = componentId;
                    exportView.FolderId = context.FolderId;
                    exportView.ReportId = reportId;
                    exportView.ReportContextId = reportContextId;
                    exportView.UseSettings = useSettings;
                    exportView.UseSettingsForAnyFolder = useSettingsForAnyFolder;
                    defaultViewElement = exportView;
                }
                else if (selectedView != null && selectedView.Contains("|CHART|"))
                {
                    // The chart key is everything after the first "|CHART|" marker in selectedView.
                    // For example, "x|CHART|Sales" gives "Sales".
                    string chartKey = selectedView.Substring(selectedView.IndexOf("|CHART|") + "|CHART|".Length);
                    ExportChart chart = new ExportChart();
                    chart.ComponentId = componentId;
                    chart.ReportId = reportId;
                    chart.FolderId = context.FolderId;
                    chart.ReportContextId = reportContextId;
                    chart.ChartKey = chartKey;
                    chart.Chart = null;
                    // Set the Width and Height with what will be served from the exporter
                    chart.Width = new ExportDimension(ExportDimensionType.Pixels, RequestedWidth);
                    chart.Height = new ExportDimension(ExportDimensionType.Pixels, RequestedHeight);
                    chart.UseSettings = useSettings;
                    chart.UseSettingsForAnyFolder = useSettingsForAnyFolder;
                    defaultViewElement = chart;
                }
                else if (selectedView == PRINT_VIEW_CELLS)
                {
                    ExportReportView exportView = new ExportReportView();
                    exportView.ComponentId = componentId;
                    exportView.OutputType = ExportReportViewType.Cells;
                    exportView.FolderId = context.FolderId;
                    exportView.ReportId = reportId;
                    exportView.ReportContextId = reportContextId;
                    exportView.UseSettings = useSettings;
                    exportView.UseSettingsForAnyFolder = useSettingsForAnyFolder;
                    defaultViewElement = exportView;
                }
                else if (selectedView == PRINT_VIEW_CALENDAR)
                {
                    ExportReportView exportView = new ExportReportView();
                    exportView.ComponentId = componentId;
                    exportView.OutputType = ExportReportViewType.Calendar;
                    exportView.FolderId = context.FolderId;
                    exportView.ReportId = reportId;
                    exportView.ReportContextId = reportContextId;
                    exportView.UseSettings = useSettings;
                    exportView.UseSettingsForAnyFolder = useSettingsForAnyFolder;
                    defaultViewElement = exportView;
                }

                // When Data is off and Matrix is on, a matrix element replaces whatever was chosen
                // above, including a chart, cells or calendar element. Example: views Matrix |
                // Charting with selectedView "x|CHART|Sales" still exports the matrix.
                if ((this.ReportViews & Views.Tabular) != Views.Tabular)
                {
                    if ((this.ReportViews & Views.Matrix) == Views.Matrix)
                    {
                        ExportMatrixView exportView = new ExportMatrixView();
                        exportView.ComponentId = componentId;
                        exportView.FolderId = context.FolderId;
                        exportView.ReportId = reportId;
                        exportView.ReportContextId = reportContextId;
                        exportView.UseSettings = useSettings;
                        exportView.UseSettingsForAnyFolder = useSettingsForAnyFolder;
                        defaultViewElement = exportView;
                    }
                }

                // Reached when nothing matched, for example with an empty selectedView,
                // "[Default]" or "[Data Grid]".
                if (defaultViewElement == null)
                {
                    // Assume grid by default.
                    ExportReportView exportView = new ExportReportView();
                    exportView.ComponentId = componentId;
                    exportView.OutputType = ExportReportViewType.Grid;
                    exportView.FolderId = context.FolderId;
                    exportView.ReportId = reportId;
                    exportView.ReportContextId = reportContextId;
                    exportView.UseSettings = useSettings;
                    exportView.UseSettingsForAnyFolder = useSettingsForAnyFolder;
                    defaultViewElement = exportView;
                }
            }

            return defaultViewElement;
        }

        [WritableValue]
        [PropertyClassification(100, "Control Css Class", "View")]        
        [SelectStringEditor("CssClassList")]
        public string ControlCssClass
        {
            // The editor offers class names from CssClassList.
            get { return this.controlCssClass; }
            set
            {
                this.controlCssClass = value;
                OnPropertyChanged("ControlCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(100, "No Data Message Css Class", "View")]
        [SelectStringEditor("CssClassList")]
        public string NoDataMessageCssClass
        {
            get { return this.noDataMessageCssClass; }
            set
            {
                this.noDataMessageCssClass = value;
                OnPropertyChanged("NoDataMessageCssClass");
            }
        }

        [PropertyHidden]
        public bool ShowDateRangePicker
        {
            // Always false for this part, which implements IDateRangeAware.
            get { return false; }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns zero, one or two entries: the default report first, then the default folder.
            // Each is skipped when blank or whitespace.
            List<ElementUsageData> usages = new List<ElementUsageData>();
            if (!string.IsNullOrWhiteSpace(DefaultReportID))
                usages.Add(new ElementUsageData { ToEntityId = DefaultReportID, Role = ElementUsageRole.Report });
            if (!string.IsNullOrWhiteSpace(DefaultFolderID))
                usages.Add(new ElementUsageData { ToEntityId = DefaultFolderID, Role = ElementUsageRole.Folder });
            return usages.ToArray();
        }
        #endregion

        #endregion

        #endregion

        #region T -- Private methods

        #region static functions

        /// <summary>
        /// Lists the views that can be printed. A view appears only if it is both selected and
        /// supported by the cached report context, and the order is fixed: Data, Matrix, Text, Rich
        /// Text, Layout, Calendar, Charts. An empty array is returned when no report view context is
        /// stored for contextId.
        /// </summary>
        public static ReportView[] GetPrintViews(string contextId, string[] SelectedReportViews)
        {
            // Names in SelectedReportViews must be the display strings the SelectedReportViews
            // property produces. A null array throws when Contains runs. Tiles never appears in
            // the result, and Charts also needs a non-empty ChartNames list.
            List<ReportView> reportViews = new List<ReportView>();
            ReportViewContext context = TorveNor.Design.Report.Service.Utils.ReportViewContextStorage.GetById(contextId);

            if (context != null)
            {
                string[] selectedViews = SelectedReportViews;
                if (selectedViews.Contains("Data") && context.HasColumns)
                {
                    reportViews.Add(ReportView.Data);
                }
                if (selectedViews.Contains("Matrix") && context.HasMatrix)
                {
                    reportViews.Add(ReportView.Matrix);
                }
                if (selectedViews.Contains("Text List") && context.HasTextSummary)
                {
                    reportViews.Add(ReportView.Text);
                }
                if (selectedViews.Contains("Rich Text") && context.HasBlurbSummary)
                {
                    reportViews.Add(ReportView.Blurb);
                }
                if (selectedViews.Contains("Layout Based View") && context.ShowCellsTemplate)
                {
                    reportViews.Add(ReportView.Cells);
                }
                if (selectedViews.Contains("Calendar") && context.HasCalendar)
                {
                    reportViews.Add(ReportView.Calendar);
                }
                if (selectedViews.Contains("Charts") && context.HasCharts && ArrayUtilities.IsNotEmpty(context.ChartNames))
                {
                    reportViews.Add(ReportView.Charts);
                }
            }

            return reportViews.ToArray();
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #region field(s)

        #region -- Public ---
        [WritableValue]
        [PropertyHidden]
        public int Version
        {
            // A plain field accessor. The ViewSwitchMode setter maps Tabs to Buttons only when
            // this is below 4.
            get { return this.version; }
            set { this.version = value; }
        }

        #region silverlight properties
        /// <summary>
        /// SelectedPickReportSource maps CurrentFolderName and RootFolderName to flags.
        /// DefaultFolderName has no mapping there.
        /// </summary>
        public const string CurrentFolderName = "Current";
        public const string DefaultFolderName = "Default";
        public const string RootFolderName = "Root";
        /// <summary>
        /// Export compares the selected view with PRINT_VIEW_MATRIX, PRINT_VIEW_CELLS and
        /// PRINT_VIEW_CALENDAR. It finds charts through the "|CHART|" marker, not
        /// PRINT_VIEW_CHART_MASK, and every other name falls back to the grid.
        /// </summary>
        internal const string PRINT_VIEW_DEFAULT = "[Default]";
        internal const string PRINT_VIEW_DATA_GRID = "[Data Grid]";
        internal const string PRINT_VIEW_MATRIX = "[Matrix]";
        internal const string PRINT_VIEW_BLURB = "[Blurb]";
        internal const string PRINT_VIEW_TEXT = "[Text]";
        internal const string PRINT_VIEW_CELLS = "[Cells]";
        internal const string PRINT_VIEW_CALENDAR = "[Calendar]";
        internal const string PRINT_VIEW_CHART_MASK = "Chart: {0}";
        internal const string PRINT_VIEW_DESIGNER_DEFAULT = "[Designer Default]";
        /// <summary>
        /// Used both as the first entry of the view lists and as one of the three labels of the
        /// nullable-setting editors. As a view name it maps to Views.None in DefaultView.
        /// </summary>
        private const string DEFAULT_STRING = "Use Designer Settings";
        private const string TRUE_STRING = "Yes";
        private const string FALSE_STRING = "No";
        /// <summary>
        /// Always the first entry of AvailablePrintViewNames, and the fallback for any print view
        /// name no longer offered.
        /// </summary>
        private const string CURRENT_VIEW = "Current View";
        /// <summary>
        /// Holds the same number the version field starts with; the ViewSwitchMode setter compares
        /// against the literal 4.
        /// </summary>
        private const int ReportViewerVersion = 4;

        /// <summary>
        /// The attributes in this class spell the same category texts as literals, so renaming a
        /// category means changing both.
        /// </summary>
        private const string ReportSetupCategoryName = "Report Setup";
        private const string BehaviorCategoryName = "Behavior";
        private const string ViewsCategoryName = "View";
        private const string ActionsCategoryName = "Actions";
        private const string HeaderCategoryName = "Header";

        /// <summary>
        /// Equal to the initializer of reportViews: all eight selectable views, without
        /// Hierarchical or Columns.
        /// </summary>
        private const Views DefaultReportViews = Views.Tabular | Views.Matrix | Views.Charting | Views.Tiles | Views.Blurb | Views.Text | Views.Calendar | Views.Cells;

        #endregion
        #endregion

        #region -- Private ---

        #region properties

        #region silverlight view properties
        /// <summary>
        /// No initializer, so it holds the enum's zero value until Read or a setter assigns it.
        /// </summary>
        private PickReportSource pickReportSource;

        /// <summary>
        /// Both constants hold the same three sources. Read uses DefaultPickReportSource when the
        /// stream has no _pickReportSource key.
        /// </summary>
        private const PickReportSource DefaultPickSource = PickReportSource.CurrentFolder | PickReportSource.DefaultFolder | PickReportSource.RootFolder;
        private const PickReportSource DefaultPickReportSource = PickReportSource.CurrentFolder | PickReportSource.DefaultFolder | PickReportSource.RootFolder;

        /// <summary>
        /// These start at the enum's zero value. The button getters turn a stored Hide into Show
        /// when read.
        /// </summary>
        private OptionShowMode showRefreshButton;
        private OptionShowMode showExportButton;
        private OptionShowMode showFavoriteButton;
        private OptionShowMode showRteButton;
        private OptionShowMode showReportSaveButton;
        private OptionShowMode showChartButtonsMode;
        private bool hideSilverpartHeader;
        private bool? toolbarMode;
        private SettingsSaveMode saveSelectedReport;
        private bool keepSearchOpen;
        /// <summary>
        /// Set only by Read, from ComponentId or from ToString.
        /// </summary>
        private string settingsIdPart;
        private bool? usePaging;
        /// <summary>
        /// The unset value 0 makes RowsPerPage report 500.
        /// </summary>
        private int rowsPerPage;
        private bool? canAddColumns;
        private bool saveGridSelectedRow;
        private string selectedRowHandlerFlow;
        /// <summary>
        /// The unset value 0 makes DisplayColumns report 1.
        /// </summary>
        private int displayColumns;
        private bool? showConfirmationDialog;
        private bool? limitMatrixRowsAndColumns;
        private bool? showReportHeaderConfigurationButton;
        private bool disableDrillDown;
        /// <summary>
        /// Null unless Read finds a ViewMode key with none of the other view keys.
        /// </summary>
        private int? oldViewMode;
        private bool getReportIdfromSelectionBus;
        private string selectionBusName;

        private bool filterActions = false;
        private string[] actionCategoriesToShow;
        private bool filterActionsByName = false;
        private string[] actionNamesToShow;
        private bool showOnlyGroupValue = false;
        private ShowGroupTitleReportOptions showGroupTitle;
        private bool collapseGroupsOnLoading = false;
        private OptionShowMode showGroupExpanderMode;
        private bool showOnlyGroupValueInTextView = false;       
        private bool startInMultiselectMode = false;        
        private bool resetSelectionOnRefresh = false;
        private int previewWidthInPercentage;
        private bool showActionBar;
        private int minPrimaryActions = 0;
        private int minSecondaryActions = 0;

        /// <summary>
        /// The matrix sizing fields start at zero or at the enum's zero value until the designer
        /// sets them.
        /// </summary>
        private MatrixCellSizeMode columnSizeMode;
        private double minimumColumnWidth;
        private double columnDesiredWidth;
        private MatrixCellSizeMode rowSizeMode;
        private double minimumRowHeight;
        private double rowDesiredHeight;
        private MatrixCellSizeMode itemSizeMode;
        private double itemWidth;
        private double itemHeight;
        /// <summary>
        /// Read sets 1 when the key is missing, and the getter never reports less than 1.
        /// </summary>
        private int itemsAcrossIntersection;

        private bool showCellsActionBar;
        private int cellsMinPrimaryActions = 0;
        private int cellsMinSecondaryActions = 0;
        private bool allowCellsGroupCollapse;

        /// <summary>
        /// Null until set, which makes AvailableCalendarViewNames and DefaultCalendarView return
        /// null.
        /// </summary>
        private CalendarViewMode[] calendarViewModes;
        private string defaultCalendarView;
        private DayOfWeek[] workingCalendarDays;
        private bool autoRefresh;
        /// <summary>
        /// A zero span until the designer sets the refresh time.
        /// </summary>
        private TimeSpan autoRefreshInterval;
        private bool refreshReportByFolderAndKey;
        private bool refreshReportByKey;
        private string[] refreshReportKeys;
        private string defaultExcelTemplateId;
        private string controlCssClass;
        private string noDataMessageCssClass;
        #endregion
        #endregion
        #endregion
        #endregion
    }
}
