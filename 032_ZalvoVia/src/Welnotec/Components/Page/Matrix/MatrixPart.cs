/*
 * Holds the persisted configuration of a matrix report part: the report to show, row and column
 * limits, cell sizing, behavior and refresh triggers. Each setting is a property that raises a
 * change notification and carries attributes for the property editor; most setters compare first
 * and notify only on a real change. Five settings are also written and read by hand in
 * IWritable.Save and Read under fixed keys, with defaults for missing keys. For print and export,
 * RuntimeData publishes a ReportContextId pair, and Export reads a pair of that name back from the
 * context's entry for this component id to build an ExportMatrixView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Controls;
using TorveNor.Design.Page;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using TorveNor;
using XD = System.Xml.Linq.XDocument;
using XE = System.Xml.Linq.XElement;
using NorbeTix.UI.Controls.Matrix;
using Welnotec.Components.Page.ReportViewer;
using System.Xml.Linq;
using TorveNor.Design.Page.Layouts;
using System.Diagnostics.CodeAnalysis;
using TorveNor.Design;
using TorveNor.Utilities;

namespace Welnotec.Components.Page.Matrix
{
    /// <summary>
    /// IWritable is implemented explicitly for the hand-written persistence. IPrintExport and
    /// IPrintExportEx cover export, and IElementLinkProvider reports the part's dependency on its
    /// report.
    /// </summary>
    public class MatrixPart : SilverPart, IWritable, IPrintExport, IElementLinkProvider, TorveNor.Design.Page.IPrintExportEx
    {
        /// <summary>
        /// Category name passed to PropertyClassification for the report source and the row and
        /// column limit properties.
        /// </summary>
        const string MatrixDataSection = "Matrix Data";
        /// <summary>
        /// Three labels passed to SilverPartPropertyEditor for LimitMatrixRowsAndColumns, matching
        /// the three states its bool? can hold.
        /// </summary>
        const string DEFAULT_STRING = "Use Designer Settings";
        const string TRUE_STRING = "Yes";
        const string FALSE_STRING = "No";
        #region Matrix Source
        private string reportId;

        #region Refresh Settings
        private bool refreshOnTreeChange = false;
        private bool refreshOnCurrentFolderChange = false;
        private bool refreshOnAnyFolderChange = false;
        private bool refreshOnContainedEntityChange = false;
        /// <summary>
        /// Minimum refresh interval defaults to 5 seconds. IWritable.Read replaces it only when the
        /// stream holds _intervalBetweenEvents.
        /// </summary>
        private TimeSpan intervalBetweenEvents = TimeSpan.FromSeconds(5);
        private bool autoRefresh;
        private TimeSpan autoRefreshInterval;
        /// <summary>
        /// Starts true. Like the interval above, Read keeps the current value when
        /// _refreshReportByFolder is absent.
        /// </summary>
        private bool refreshReportByFolder = true;
        private bool refreshReportByFolderAndKey;
        private bool refreshReportByKey;
        private ShowFiltersMode showFiltersMode;
        /// <summary>
        /// Read resets the drill view to this same value when _dataDrillView is missing from the
        /// stream.
        /// </summary>
        private DataDrillView dataDrillView = DataDrillView.OnSelectionColumnOnly;
        private string[] refreshReportKeys;
        #endregion Refresh Settings

        #region Matrix Display Settings
        private MatrixCellSizeMode columnSizeMode;
        private double minimumColumnWidth;
        private double columnDesiredWidth;
        private MatrixCellSizeMode rowSizeMode;
        private double minimumRowHeight;
        private double rowDesiredHeight;

        private MatrixCellSizeMode itemSizeMode;
        private double itemWidth;
        private double itemHeight;
        private int itemsAcrossIntersection;

        private bool showConfiguration;
        private bool allowCustomization;
        /// <summary>
        /// Null is a third state next to true and false. The setter's != on bool? treats null and
        /// false as different, so switching between them still notifies.
        /// </summary>
        private bool? limitMatrixRowsAndColumns;
        /// <summary>
        /// Both limits default to 100, and their setters do no range check, so zero or negative
        /// values are stored as given.
        /// </summary>
        private int matrixMaxRows = 100;
        private int matrixMaxColumns = 100;
        #endregion matrix Display Settings

        private bool keepSearchOpen;

        private bool showSilverpartHeader;
        private bool showExportButton = false;
        private string controlCssClass;

        [WritableValue()]
        [ReportWithMatrixPickerEditor()]
        [PropertyClassification(0, "Matrix Source", new string[] { MatrixDataSection })]
        public string ReportId
        {
            get
            {
                return reportId;
            }
            set
            {
                // Assigning the same id again returns early, so no change notification is raised.
                if (reportId == value)
                    return;

                reportId = value;
                OnPropertyChanged("ReportId");
            }
        }

        [WritableValue()]
        [SilverPartPropertyEditor(DEFAULT_STRING, TRUE_STRING, FALSE_STRING)]
        [PropertyClassification(10, "Limit Rows And Columns", new string[] { MatrixDataSection })]
        public bool? LimitMatrixRowsAndColumns
        {
            get
            {
                return limitMatrixRowsAndColumns;
            }
            set
            {
                if (limitMatrixRowsAndColumns != value)
                {
                    limitMatrixRowsAndColumns = value;
                    OnPropertyChanged("LimitMatrixRowsAndColumns");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(11, "Maximum Rows", new string[] { MatrixDataSection })]
        [PropertyHiddenByValue("LimitMatrixRowsAndColumns", true)]
        public int MatrixMaxRows
        {
            get
            {
                return matrixMaxRows;
            }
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
        [PropertyClassification(12, "Maximum Columns", new string[] { MatrixDataSection })]
        [PropertyHiddenByValue("LimitMatrixRowsAndColumns", true)]
        public int MatrixMaxColumns
        {
            get
            {
                return matrixMaxColumns;
            }
            set
            {
                if (matrixMaxColumns != value)
                {
                    matrixMaxColumns = value;
                    OnPropertyChanged("MatrixMaxColumns");
                }
            }
        }
        #endregion

        #region Report Context

        #endregion

        #region Behavior

        [WritableValue]
        [PropertyClassification(1, "Keep Search Open", new string[] { "Behavior" })]
        public bool KeepSearchOpen
        {
            get
            {
                return keepSearchOpen;
            }

            set
            {
                keepSearchOpen = value;
                OnPropertyChanged("KeepSearchOpen");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Show Header", new string[] { "Behavior" })]
        public bool ShowSilverpartHeader
        {
            get
            {
                return showSilverpartHeader;
            }

            set
            {
                showSilverpartHeader = value;
                OnPropertyChanged("ShowSilverpartHeader");
            }
        }

        /// <summary>
        /// Carries no WritableValue attribute. The drill view is stored by the explicit
        /// IWritable.Save and Read under the key _dataDrillView.
        /// </summary>
        [PropertyClassification(3, "Data Drill View", new string[] { "Behavior" })]
        public DataDrillView DataDrillView
        {
            get
            {
                return dataDrillView;
            }
            set
            {
                dataDrillView = value;
                OnPropertyChanged("DataDrillView");
            }
        }

        #endregion

        #region Appearance

        #region Matrix Display Settings

        #region Column Size Mode
        [WritableValue()]
        [PropertyClassification(10, "Column Size Mode", new string[] { "Matrix Display Settings" })]
        public MatrixCellSizeMode ColumnSizeMode
        {
            get
            {
                return columnSizeMode;
            }
            set
            {
                if (columnSizeMode == value)
                    return;

                columnSizeMode = value;
                OnPropertyChanged("ColumnSizeMode");
            }
        }

        [WritableValue()]
        [PropertyClassification(11, "Minimum Column Width", new string[] { "Matrix Display Settings" })]
        [PropertyHiddenByValue("ColumnSizeMode", MatrixCellSizeMode.UseMinimum)]
        public double MinimumColumnWidth
        {
            get
            {
                return minimumColumnWidth;
            }
            set
            {
                // Exact double comparison: any different value, however small the difference, is
                // stored and notified.
                if (minimumColumnWidth == value)
                    return;

                minimumColumnWidth = value;
                OnPropertyChanged("MinimumColumnWidth");
            }
        }

        [WritableValue()]
        [PropertyClassification(12, "Column Width", new string[] { "Matrix Display Settings" })]
        [PropertyHiddenByValue("ColumnSizeMode", MatrixCellSizeMode.UseValue)]
        public double ColumnDesiredWidth
        {
            get
            {
                return columnDesiredWidth;
            }
            set
            {
                if (columnDesiredWidth == value)
                    return;

                columnDesiredWidth = value;
                OnPropertyChanged("ColumnDesiredWidth");
            }
        }
        #endregion

        #region Row Size Mode
        [WritableValue()]
        [PropertyClassification(13, "Row Size Mode", new string[] { "Matrix Display Settings" })]
        public MatrixCellSizeMode RowSizeMode
        {
            get
            {
                return rowSizeMode;
            }
            set
            {
                if (rowSizeMode == value)
                    return;

                rowSizeMode = value;
                OnPropertyChanged("RowSizeMode");
            }
        }

        [WritableValue()]
        [PropertyClassification(14, "Minimum Row Height", new string[] { "Matrix Display Settings" })]
        [PropertyHiddenByValue("RowSizeMode", MatrixCellSizeMode.UseMinimum)]
        public double MinimumRowHeight
        {
            get
            {
                return minimumRowHeight;
            }
            set
            {
                if (minimumRowHeight == value)
                    return;

                minimumRowHeight = value;
                OnPropertyChanged("MinimumRowHeight");
            }
        }

        [WritableValue()]
        [PropertyClassification(15, "Row Height", new string[] { "Matrix Display Settings" })]
        [PropertyHiddenByValue("RowSizeMode", MatrixCellSizeMode.UseValue)]
        public double RowDesiredHeight
        {
            get
            {
                return rowDesiredHeight;
            }
            set
            {
                if (rowDesiredHeight == value)
                    return;

                rowDesiredHeight = value;
                OnPropertyChanged("RowDesiredHeight");
            }
        }
        #endregion

        #region Item Size Mode
        [WritableValue()]
        [PropertyClassification(16, "Item Size Mode", new string[] { "Matrix Display Settings" })]
        public MatrixCellSizeMode ItemSizeMode
        {
            get
            {
                return itemSizeMode;
            }
            set
            {
                if (itemSizeMode == value)
                    return;

                itemSizeMode = value;
                OnPropertyChanged("ItemSizeMode");
            }
        }

        [WritableValue()]
        [PropertyClassification(17, "Item Width", new string[] { "Matrix Display Settings" })]
        [PropertyHiddenByValue("ItemSizeMode", MatrixCellSizeMode.UseValue)]
        public double ItemWidth
        {
            get
            {
                return itemWidth;
            }
            set
            {
                if (itemWidth == value)
                {
                    return;
                }

                itemWidth = value;
                OnPropertyChanged("ItemWidth");
            }
        }

        [WritableValue()]
        [PropertyClassification(18, "Item Height", new string[] { "Matrix Display Settings" })]
        [PropertyHiddenByValue("ItemSizeMode", MatrixCellSizeMode.UseValue)]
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
        #endregion

        /// <summary>
        /// Stored only by IWritable.Save and Read under _itemsAcrossIntersection. Read assigns
        /// through this setter, so the clamp below also applies to loaded values.
        /// </summary>
        [PropertyClassification(19, "Items Across Intersection", new string[] { "Matrix Display Settings" })]
        public int ItemsAcrossIntersection
        {
            get
            {
                return itemsAcrossIntersection;
            }
            set
            {
                // The comparison runs before the clamp, so it checks the raw incoming value
                // against the stored one.
                if (itemsAcrossIntersection == value)
                    return;

                // Only negatives are replaced. For example, -3 is stored as 1, while 0 is kept as
                // 0.
                if (value < 0)
                    value = 1;

                itemsAcrossIntersection = value;
                OnPropertyChanged("ItemsAcrossIntersection");
            }
        }

        [WritableValue()]
        [PropertyClassification(20, "Show Configuration", new string[] { "Matrix Display Settings" })]
        public bool ShowConfiguration
        {
            get
            {
                return showConfiguration;
            }
            set
            {
                if (showConfiguration == value)
                    return;

                showConfiguration = value;
                OnPropertyChanged("ShowConfiguration");
            }
        }

        [WritableValue()]
        [PropertyClassification(21, "Allow Customization", new string[] { "Matrix Display Settings" })]
        public bool AllowCustomization
        {
            get
            {
                return allowCustomization;
            }
            set
            {
                if (allowCustomization == value)
                    return;

                allowCustomization = value;
                OnPropertyChanged("AllowCustomization");
            }
        }

        /// <summary>
        /// Besides its WritableValue attribute, this value is also written and read by hand under
        /// ShowFiltersMode. The setter notifies on every assignment.
        /// </summary>
        [WritableValue()]
        [PropertyClassification(22, "Show Filters Mode", new string[] { "Matrix Display Settings" })]
        public ShowFiltersMode ShowFiltersMode
        {
            get
            {
                return showFiltersMode;
            }
            set
            {
                showFiltersMode = value;
                OnPropertyChanged("ShowFiltersMode");
            }
        }

        #endregion
        #endregion

        #region Refresh Settings
        /// <summary>
        /// Computed from the four event-refresh flags: true when any of them is set. It has no
        /// setter and raises nothing itself, so each flag's setter also notifies this name. That
        /// lets the visibility attribute on IntervalBetweenEvents, which refers to it, be
        /// re-evaluated.
        /// </summary>
        [PropertyHidden()]
        public bool ConfigureMinRefreshInterval
        {
            get
            {
                return this.RefreshOnAnyFolderChange || this.RefreshOnContainedEntityChange ||
                    this.RefreshOnCurrentFolderChange || this.RefreshOnTreeChange;
            }
        }

        [WritableValue()]
        [PropertyClassification(1, "Auto Refresh", new string[] { "Refresh Settings" })]
        public bool AutoRefresh
        {
            get
            {
                return autoRefresh;
            }
            set
            {
                autoRefresh = value;
                OnPropertyChanged("AutoRefresh");
            }
        }

        /// <summary>
        /// Visibility is tied to AutoRefresh through the attribute. The interval is stored without
        /// validation and notifies on every assignment, changed or not.
        /// </summary>
        [WritableValue()]
        [PropertyClassification(2, "Refresh Time", new string[] { "Refresh Settings" })]
        [PropertyHiddenByValue("AutoRefresh", false, true)]
        public TimeSpan AutoRefreshInterval
        {
            get
            {
                return autoRefreshInterval;
            }
            set
            {
                autoRefreshInterval = value;
                OnPropertyChanged("AutoRefreshInterval");
            }
        }

        [WritableValue()]
        [PropertyClassification(3, "On Any Folder Change", new string[] { "Refresh Settings" })]
        public bool RefreshOnAnyFolderChange
        {
            get
            {
                return refreshOnAnyFolderChange;
            }
            set
            {
                if (refreshOnAnyFolderChange != value)
                {
                    refreshOnAnyFolderChange = value;
                    OnPropertyChanged("RefreshOnAnyFolderChange");
                    // The derived ConfigureMinRefreshInterval depends on this flag, so its
                    // listeners are told to re-read it; the other three flag setters do the same.
                    OnPropertyChanged("ConfigureMinRefreshInterval");
                }
            }
        }


        [WritableValue()]
        [PropertyClassification(4, "On Contained Entity Change", new string[] { "Refresh Settings" })]
        public bool RefreshOnContainedEntityChange
        {
            get
            {
                return refreshOnContainedEntityChange;
            }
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

        [WritableValue()]
        [PropertyClassification(5, "On Current Folder Change", new string[] { "Refresh Settings" })]
        public bool RefreshOnCurrentFolderChange
        {
            get
            {
                return refreshOnCurrentFolderChange;
            }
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

        [WritableValue()]
        [PropertyClassification(6, "On Tree Change", new string[] { "Refresh Settings" })]
        public bool RefreshOnTreeChange
        {
            get
            {
                return refreshOnTreeChange;
            }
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


        /// <summary>
        /// Not marked WritableValue. It is stored through IWritable.Save and Read under
        /// _intervalBetweenEvents, and its default comes from the field initializer.
        /// </summary>
        [PropertyHiddenByValue("ConfigureMinRefreshInterval", true)]
        [PropertyClassification(7, "Minimum Refresh Interval", new string[] { "Refresh Settings" })]
        public TimeSpan IntervalBetweenEvents
        {
            get
            {
                return intervalBetweenEvents;
            }
            set
            {
                intervalBetweenEvents = value;
                OnPropertyChanged("IntervalBetweenEvents");
            }
        }

        /// <summary>
        /// Stored by hand under _refreshReportByFolder rather than through a WritableValue
        /// attribute.
        /// </summary>
        [PropertyClassification(8, "Report Update For Folder", new string[] { "Refresh Settings" })]
        public bool RefreshReportByFolder
        {
            get
            {
                return refreshReportByFolder;
            }
            set
            {
                if (refreshReportByFolder != value)
                {
                    refreshReportByFolder = value;
                    OnPropertyChanged("RefreshReportByFolder");
                }
            }
        }

        [WritableValue()]
        [PropertyClassification(9, "Report Key Update For Folder", new string[] { "Refresh Settings" })]
        public bool RefreshReportByFolderAndKey
        {
            get
            {
                return refreshReportByFolderAndKey;
            }
            set
            {
                if (refreshReportByFolderAndKey != value)
                {
                    refreshReportByFolderAndKey = value;
                    OnPropertyChanged("RefreshReportByFolderAndKey");
                    // EditReportKeys is derived from this flag and RefreshReportByKey, so its
                    // listeners are told to re-read it.
                    OnPropertyChanged("EditReportKeys");
                }
            }
        }

        [WritableValue()]
        [PropertyClassification(10, "Report Key Update", new string[] { "Refresh Settings" })]
        public bool RefreshReportByKey
        {
            get
            {
                return refreshReportByKey;
            }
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

        /// <summary>
        /// True when either key-based refresh flag is set, and the visibility attribute on
        /// RefreshReportKeys refers to it. For example, RefreshReportByKey true and
        /// RefreshReportByFolderAndKey false gives true.
        /// </summary>
        [PropertyHidden()]
        public bool EditReportKeys
        {
            get
            {
                return this.RefreshReportByFolderAndKey || this.RefreshReportByKey;
            }
        }

        [WritableValue()]
        [PropertyClassification(11, "Report Keys", new string[] { "Refresh Settings" })]
        [PropertyHiddenByValue("EditReportKeys", true)]
        public string[] RefreshReportKeys
        {
            get
            {
                return this.refreshReportKeys;
            }
            set
            {
                // Stores the caller's array reference as given, null included, and notifies on
                // every assignment.
                this.refreshReportKeys = value;
                OnPropertyChanged("RefreshReportKeys");
            }
        }
        #endregion Refresh Settings

        #region Export

        [WritableValue]
        [PropertyClassification(7, "Show Export As", new string[] { "Behavior" })]
        [PropertyHiddenByValue("ShowSilverpartHeader", false, true)]
        public bool ShowExportButton
        {
            get
            {
                return this.showExportButton;
            }
            set
            {
                // Returns early on an unchanged value. Otherwise it also notifies
                // IsExportButtonVisible, a name that depends on this flag.
                if (this.showExportButton == value)
                    return;
                this.showExportButton = value;
                this.OnPropertyChanged("ShowExportButton");
                this.OnPropertyChanged("IsExportButtonVisible");
            }
        }
        #endregion Export

        #region unused properties
        private string designTimeInfoText = string.Empty;

        /// <summary>
        /// Hidden from the editor but still marked for persistence. The setter notifies only when
        /// the text actually changes.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string DesignTimeInfoText
        {
            get
            {
                return designTimeInfoText;
            }
            set
            {
                if (designTimeInfoText == value)
                    return;
                designTimeInfoText = value;
                OnPropertyChanged("DesignTimeInfoText");
            }
        }
        #endregion unused properties

        #region Versioning

        /// <summary>
        /// Restores the base state first, then the hand-stored values. Missing keys fall back as
        /// follows: ShowFiltersMode to Visible, the drill view to OnSelectionColumnOnly and items
        /// across intersection to 1. The interval and the folder flag keep their current field
        /// values.
        /// </summary>
        void IWritable.Read(ReadStream stream)
        {
            base.Read(stream);
            if (stream.ContainsValue("ShowFiltersMode"))
                showFiltersMode = stream.GetValue<ShowFiltersMode>("ShowFiltersMode");
            else
                showFiltersMode = ShowFiltersMode.Visible;

            if (stream.ContainsValue("_dataDrillView"))
                dataDrillView = stream.GetValue<DataDrillView>("_dataDrillView");
            else
                dataDrillView = DataDrillView.OnSelectionColumnOnly;

            if (stream.ContainsValue("_intervalBetweenEvents"))
                intervalBetweenEvents = stream.GetValue<TimeSpan>("_intervalBetweenEvents");

            if (stream.ContainsValue("_refreshReportByFolder"))
                refreshReportByFolder = stream.GetValue<bool>("_refreshReportByFolder");

            // Assigned through the property rather than the field, so a stored negative count is
            // clamped to 1 and a change notification is raised.
            if (stream.ContainsValue("_itemsAcrossIntersection"))
                ItemsAcrossIntersection = stream.GetValue<int>("_itemsAcrossIntersection");
            else
                ItemsAcrossIntersection = 1;

        }

        /// <summary>
        /// Writes the base state, then the same five keys Read looks for. If a key is renamed in
        /// one method but not the other, Read falls back to its default for that key.
        /// </summary>
        void IWritable.Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("ShowFiltersMode", showFiltersMode);
            stream.Add("_dataDrillView", dataDrillView);

            stream.Add("_intervalBetweenEvents", intervalBetweenEvents);
            stream.Add("_refreshReportByFolder", refreshReportByFolder);
            stream.Add("_itemsAcrossIntersection", ItemsAcrossIntersection);
        }

        #endregion

        #region Export & Print
        #region Matrix Report Export

        /// <summary>
        /// Builds the export description for this part. The report context id is looked up in
        /// context.RuntimeData under this part's ComponentId, taking the first DataPair named
        /// ReportContextId; this matches the shape RuntimeData produces. For example, an entry
        /// [{Name = "ReportContextId", OutputValue = "c1"}] gives "c1".
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            string id = this.ComponentId;
            string reportContextId = string.Empty;
            // Both context and its RuntimeData may be null, and either skips the runtime lookup.
            // Note that context.FolderId further down is read only when context is set.
            if (context != null && context.RuntimeData != null)
            {
                if (context.RuntimeData.ContainsKey(id))
                {
                    // A null entry is treated as an empty array, so FirstOrDefault yields null
                    // instead of throwing.
                    var pair = (context.RuntimeData[id] ?? new DataPair[0])
                        .FirstOrDefault(dp => dp.Name == "ReportContextId");
                    if (pair != null)
                        reportContextId = pair.OutputValue as string;
                }
            }

            // A blank or missing id falls back to GetReportViewContextId.
            if (string.IsNullOrWhiteSpace(reportContextId))
            {
                reportContextId = this.GetReportViewContextId();
            }

            ExportMatrixView element = new ExportMatrixView();
            element.ComponentId = id;
            // FolderId stays unset when no context was given.
            if (context != null)
                element.FolderId = context.FolderId;
            element.ReportId = this.reportId;
            element.ReportContextId = reportContextId;
            return element;
        }

        /// <summary>
        /// Static helper that builds the same ExportMatrixView without a component id. It reads
        /// context.FolderId with no null check, so callers must pass a non-null context.
        /// </summary>
        internal static ExportElement ExportMatrixToHtml(PrintExportContext context, string reportId, string reportContextId = null)
        {
            return new ExportMatrixView()
            {
                FolderId = context.FolderId,
                ReportId = reportId,
                ReportContextId = reportContextId
            };
        }


        /// <summary>
        /// Explicit IPrintExportEx member that forwards to the part's own ComponentId, the same key
        /// Export uses to find its runtime data.
        /// </summary>
        string IPrintExportEx.ComponentId
        {
            get
            {
                return this.ComponentId;
            }
        }

        /// <summary>
        /// Builds a fresh array on each read, never null. It holds one ReportContextId pair when
        /// GetReportViewContextId yields a non-blank id and is empty otherwise.
        /// </summary>
        public DataPair[] RuntimeData
        {
            get
            {
                List<DataPair> runtimeData = new List<DataPair>();

                // report view context
                string reportContextId = this.GetReportViewContextId();
                if (!string.IsNullOrWhiteSpace(reportContextId))
                {
                    runtimeData.Add(new DataPair() { Name = "ReportContextId", OutputValue = reportContextId });
                }

                return runtimeData.ToArray();
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Control Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ControlCssClass
        {
            get { return this.controlCssClass; }
            set
            {
                this.controlCssClass = value;
                this.OnPropertyChanged(nameof(ControlCssClass));
            }
        }
        #endregion
        #endregion

        #region ElementUsageProvider Members
        /// <summary>
        /// Reports one usage with the Report role for the configured report. It returns null rather
        /// than an empty array when no report id is set.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (string.IsNullOrWhiteSpace(this.ReportId))
                return null;

            return new ElementUsageData[] {
                new ElementUsageData() {
                     ToEntityId = this.ReportId,
                     Role =ElementUsageRole.Report
                }
            };
        }
        #endregion

        #region Backup
        private string GetReportViewContextId()
        {
            return null;
        }
        #endregion
    }
}
