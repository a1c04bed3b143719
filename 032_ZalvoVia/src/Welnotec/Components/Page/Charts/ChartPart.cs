/*
 * Defines a page component that lets a designer bind a chart to an SQL report or a matrix source,
 * pick its series, and set refresh, loading, drill-down and CSS options. Choosing a Mode replaces
 * ChartSource with an empty source of that mode. Assigning ChartSource resets the series lists,
 * copies the report id and picks a default series. Series and AvailableSeries are written through
 * into the lazily created ChartInfo, which the series editor reads. Most values persist through
 * WritableValue, while three are written under their own stream keys. Export builds an ExportChart
 * for printing, and GetElementUsages reports the linked report.
 */
namespace Welnotec.Components.Page.Charts
{
    using TorveNor;
    using TorveNor.Design;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Form;
    using TorveNor.Design.Page;
    using TorveNor.Design.Page.Layouts;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using Welnotec.Components.Page.ReportViewer;
    using TorveNor.Design.Report;
    using TorveNor.Design.Report.SubcalcFields;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.Utilities;
    using NorbeTix.UI.Controls;
    using System;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Serves as the base of every chart type in this namespace; those subclasses add little or
    /// nothing, so the behaviour here applies to all of them.
    /// </summary>
    public class ChartPart : NorbeTix.UI.Controls.SilverPart, IWritable, IPrintExport, IElementLinkProvider
    {
        #region Editor Categories

        /// <summary>
        /// Category names used in the attribute lists below. The data category groups Mode, Source
        /// and Chart Series; the settings category groups ChartInfo and the loading and drill-down
        /// options.
        /// </summary>
        public const string ChartDataCategory = "Chart Data";
        public const string ChartSettingsCategory = "Chart Settings";

        #endregion

        /// <summary>
        /// Starts as an empty, non-null source, so HasDataSource is true on a new part until null
        /// is assigned.
        /// </summary>
        private ChartDataSource chartSource = new ChartDataSource();
        /// <summary>
        /// Both series arrays start empty rather than null, so the Length checks in the ChartSource
        /// setter work on a fresh part.
        /// </summary>
        private SubCalcFieldDefinition[] availableSeries = new SubCalcFieldDefinition[]{};
        private SubCalcFieldDefinition[] series = new SubCalcFieldDefinition[]{};
        /// <summary>
        /// Created on first read by the ChartInfo getter, never in the constructor.
        /// </summary>
        private ChartInfo chartInfo;
        private bool autoRefresh;
        private TimeSpan autoRefreshInterval;
        /// <summary>
        /// Of the three event triggers, only the current-folder trigger is on by default, so
        /// ConfigureMinRefreshInterval starts true.
        /// </summary>
        private bool refreshOnCurrentFolderChange = true;
        private bool refreshOnAnyFolderChange = false;
        private bool refreshOnContainedEntityChange = false;
        private DataDrillView dataDrillView = DataDrillView.Default;
        private bool showBusyIndicator = true;
        private string busyIndicatorText = "Loading...";
        private bool refreshReportByFolderAndKey;
        private bool refreshReportByKey;
        private string[] refreshReportKeys;
        private string chartCssClass;
        private string showDataButtonCssClass;
        private string titleCssClass;
        private string labelTextCssClass;
        private string chartDataFlowId;
        private bool updateDatafromSelectionBus;
        private string selectionBusName;


        #region Design properties
        /// <summary>
        /// Has no WritableValue attribute; its value is persisted by hand under the
        /// "_dataDrillView" key in Read and Save.
        /// </summary>
        [PropertyClassification(0, "Data Drill View", new[] { FormDesignerTabs.Behavior })]
        public DataDrillView DataDrillView
        {
            get { return dataDrillView; }
            set
            {
                dataDrillView = value;
                OnPropertyChanged("DataDrillView");
            }
        }

        /// <summary>
        /// Has no field of its own. It reads and writes ChartInfo.UseMatrixAsSource, so replacing
        /// ChartInfo also changes Mode.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Mode", new[] { ChartDataCategory })]
        public ChartDataSourceMode Mode
        {
            get { return this.ChartInfo.UseMatrixAsSource ? ChartDataSourceMode.Matrix : ChartDataSourceMode.SqlReport; }
            set
            {
                var oldValue = this.ChartInfo.UseMatrixAsSource ? ChartDataSourceMode.Matrix : ChartDataSourceMode.SqlReport;
                // Acts only on a real change. Switching from SqlReport to Matrix sets the flag and
                // assigns an empty source with a null ReportId and no series. Through the
                // ChartSource setter, this clears both series lists and ReportId.
                if (oldValue != value)
                {
                    this.ChartInfo.UseMatrixAsSource = ( value == ChartDataSourceMode.Matrix );
                    this.ChartSource = new ChartDataSource {ReportId = null, Series = new SubCalcFieldDefinition[]{}, Mode = value};
                }
            }
        }

        /// <summary>
        /// The picker's filters come from ChartSourcePickerEditorAttribute, which reads
        /// ChartSource.Mode; that is the source's own mode, not the Mode property.
        /// </summary>
        [WritableValue]
        [ChartSourcePickerEditor]
        [PropertyClassification(1, "Source", new[] { ChartDataCategory })]
        public ChartDataSource ChartSource
        {
            get { return chartSource; }
            set
            {
                // When a different source is assigned, the old selection is dropped first, so the
                // default series below is chosen afresh. Assigning the same source keeps the
                // current Series.
                if (chartSource != value)
                {
                    this.AvailableSeries = new SubCalcFieldDefinition[] {};
                    this.Series = new SubCalcFieldDefinition[] {};
                }
                chartSource = value;
                
                if (chartSource != null)
                {
                    // ReportId is kept as a copy of the source's id; Export reads this copy, while
                    // GetElementUsages reads the source directly.
                    this.ReportId = chartSource.ReportId;
                    if (chartSource.Series != null)
                    {
                        this.AvailableSeries = chartSource.Series;
                        // A default is picked only when nothing is selected yet. With available
                        // series A, B, C and DefaultSeries "B", Series becomes [B]. If no series
                        // has that OutputName, Series becomes [A].
                        if (this.AvailableSeries.Length > 0 && this.Series.Length == 0)
                        {
                            // Null entries are skipped by the predicate, so they never match
                            // DefaultSeries.
                            var defaultSeries = this.AvailableSeries.FirstOrDefault(s => s != null && s.OutputName == this.chartSource.DefaultSeries);
                            this.Series = new[] { (defaultSeries == null ? this.AvailableSeries[0] : defaultSeries) };
                        }
                    }
                }
                else
                {
                    // With no source, AvailableSeries is emptied. Series was cleared above only if
                    // the previous source was different.
                    this.ReportId = null;
                    this.AvailableSeries = new SubCalcFieldDefinition[] {};
                }
                
                // HasDataSource is derived from chartSource, so it is raised here. AvailableSeries
                // needs no call here because its own setter raises it.
                this.OnPropertyChanged("ChartSource");
                this.OnPropertyChanged("HasDataSource");
                this.OnPropertyChanged("Series");
            }
        }

        /// <summary>
        /// Drives the visibility of the Chart Series editor through its PropertyHiddenByValue
        /// attribute.
        /// </summary>
        [PropertyHidden]
        public bool HasDataSource
        {
            get { return chartSource != null; }
        }

        // Do not serialize.
        [PropertyHidden]
        public bool IsDataLoaded { get; set; }

        /// <summary>
        /// The editor is pointed at the ChartInfo property, which receives the same array in the
        /// setter.
        /// </summary>
        [WritableValue]
        [ChartSeriesEditor(ChartInfoPropertyName = "ChartInfo")]
        [PropertyClassification(2, "Chart Series", new[] { ChartDataCategory })]
        [PropertyHiddenByValue("HasDataSource", false, true)]
        public SubCalcFieldDefinition[] Series
        {
            get { return series; }
            set
            {
                // The chained assignment keeps the field and ChartInfo.FieldsDefinition on the
                // same array; it also creates ChartInfo if none exists yet.
                this.ChartInfo.FieldsDefinition = series = value;
                this.OnPropertyChanged("Series");
            }
        }
        
        [WritableValue]
        [PropertyHidden]
        public SubCalcFieldDefinition[] AvailableSeries
        {
            get { return availableSeries; }
            set 
            {
                // Like Series, this writes one array to both the field and
                // ChartInfo.AvailableSeries.
                this.ChartInfo.AvailableSeries = availableSeries = value;
                this.OnPropertyChanged("AvailableSeries");
            }
        }

        /// <summary>
        /// This is an auto-property with no change notification. Besides the ChartSource setter, it
        /// can be set on its own, in which case it no longer matches ChartSource.ReportId.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string ReportId { get; set; }

        [WritableValue]
        [PropertyClassification(ChartSettingsCategory)]
        [EmbeddedEditor(HideTopCategory = true)]
        public ChartInfo ChartInfo
        {
            // The getter never returns null: after null is assigned, the next read creates a new
            // ChartInfo. Mode, Series, AvailableSeries and SourceIsFlow depend on this.
            get
            {
                if ( chartInfo == null )
                    chartInfo = new ChartInfo();
                return chartInfo;
            }
            // A replacement ChartInfo keeps whatever series arrays it carries, since the part's
            // fields are not pushed into it. The series notifications let views re-read them
            // through the editor.
            set
            {
                chartInfo = value;
                this.OnPropertyChanged("ChartInfo");
                this.OnPropertyChanged("AvailableSeries");
                this.OnPropertyChanged("Series");
            }
        }

        /// <summary>
        /// The text property below is shown or hidden according to this flag.
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Show Loading Indicator", new[] { ChartSettingsCategory })]
        public bool ShowBusyIndicator
        {
            get
            {
                return showBusyIndicator;
            }
            set
            {
                showBusyIndicator = value;
                OnPropertyChanged("ShowBusyIndicator");
            }
        }

        [WritableValue]
        [PropertyClassification(21, "Loading Indicator Text", new[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("ShowBusyIndicator", false, true)]
        public string BusyIndicatorText
        {
            get
            {
                return busyIndicatorText;
            }
            set
            {
                busyIndicatorText = value;
                OnPropertyChanged("BusyIndicatorText");
            }
        }

        /// <summary>
        /// Controls whether the Refresh Time editor below is shown.
        /// </summary>
        [WritableValue]
        [PropertyClassification(22, "Auto Refresh", new[] {TorveNor.Design.Form.FormDesignerTabs.Behavior})]
        public bool AutoRefresh
        {
            get 
            {
                return this.autoRefresh;
            }
            set 
            { 
                this.autoRefresh = value;
                OnPropertyChanged("AutoRefresh");
            }
        }

        /// <summary>
        /// This setter does not check the value, so a zero or negative TimeSpan is stored as given.
        /// </summary>
        [WritableValue]
        [PropertyClassification(23, "Refresh Time", new[] { TorveNor.Design.Form.FormDesignerTabs.Behavior })]
        [PropertyHiddenByValue("AutoRefresh", false, true)]
        public TimeSpan AutoRefreshInterval
        {
            get 
            { 
                return this.autoRefreshInterval;
            }
            set
            {
                this.autoRefreshInterval = value;
                OnPropertyChanged("AutoRefreshInterval");
            }
        }

        /// <summary>
        /// This trigger and the two after it feed ConfigureMinRefreshInterval. Turning all three
        /// off hides the Minimum Refresh Interval editor.
        /// </summary>
        [WritableValue]
        [PropertyClassification(24, "Refresh on Current Folder Change", new[] {TorveNor.Design.Form.FormDesignerTabs.Behavior})]
        public bool RefreshOnCurrentFolderChange
        {
            get
            {
                return this.refreshOnCurrentFolderChange;
            }
            set 
            {
                this.refreshOnCurrentFolderChange = value;
                OnPropertyChanged("RefreshOnCurrentFolderChange");
            }
        }

        [WritableValue]
        [PropertyClassification(25, "Refresh on Any Folder Change", new[] {TorveNor.Design.Form.FormDesignerTabs.Behavior})]
        public bool RefreshOnAnyFolderChange
        {
            get
            {
                return this.refreshOnAnyFolderChange;
            }
            set
            {
                this.refreshOnAnyFolderChange = value;
                OnPropertyChanged("RefreshOnAnyFolderChange");
            }
        }

        [WritableValue]
        [PropertyClassification(26, "Refresh on Contained Entity Change", new[] {TorveNor.Design.Form.FormDesignerTabs.Behavior})]
        public bool RefreshOnContainedEntityChange
        {
            get
            {
                return this.refreshOnContainedEntityChange;
            }
            set 
            { 
                this.refreshOnContainedEntityChange = value;
                OnPropertyChanged("RefreshOnContainedEntityChange");
            }
        }

        /// <summary>
        /// True when at least one of the three event-driven refresh triggers is on.
        /// </summary>
        [PropertyHidden]
        public bool ConfigureMinRefreshInterval
        {
            get
            {
                return this.RefreshOnAnyFolderChange || this.RefreshOnContainedEntityChange || this.RefreshOnCurrentFolderChange;
            }
        }

        /// <summary>
        /// Defaults to 5 seconds. It has no WritableValue attribute; Read and Save persist it under
        /// "_intervalBetweenEvents".
        /// </summary>
        private TimeSpan intervalBetweenEvents = TimeSpan.FromSeconds(5);
        [PropertyHiddenByValue("ConfigureMinRefreshInterval", true, false)]
        [PropertyClassification(27, "Minimum Refresh Interval", new[] {TorveNor.Design.Form.FormDesignerTabs.Behavior})]
        public TimeSpan IntervalBetweenEvents
        {
            get { return intervalBetweenEvents; }
            set
            {
                intervalBetweenEvents = value;
                OnPropertyChanged("IntervalBetweenEvents");
            }
        }

        /// <summary>
        /// The chart's own titles for the drill down view, used in place of the report's when set.
        /// </summary>
        [WritableValue]
        [PropertyClassification(40, "Override Drill Down Title", new[] { ChartSettingsCategory })]
        public bool OverrideDrillDownTitle { get; set; }

        /// <summary>
        /// This drill-down title and the three properties around it are plain auto-properties.
        /// Unlike most properties here, they raise no change notification.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValue("OverrideDrillDownTitle", false, true)]
        [PropertyClassification(41, "Drill Down Title", new[] { ChartSettingsCategory })]
        public string DrillDownTitle { get; set; }

        [WritableValue]
        [PropertyClassification(42, "Override Drill Down Report Title", new[] { ChartSettingsCategory })]
        public bool OverrideDrillDownReportTitle { get; set; }

        [WritableValue]
        [PropertyHiddenByValue("OverrideDrillDownReportTitle", false, true)]
        [PropertyClassification(43, "Drill Down Report Title", new[] { ChartSettingsCategory })]
        public string DrillDownReportTitle { get; set; }

        /// <summary>
        /// Defaults to true and, lacking WritableValue, is persisted under
        /// "_refreshReportByFolder". The setter raises a notification only when the value changes.
        /// </summary>
        private bool refreshReportByFolder = true;
        [PropertyClassification(28, "Report Update For Folder", new[] {TorveNor.Design.Form.FormDesignerTabs.Behavior})]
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

        /// <summary>
        /// This setter also raises EditReportKeys, because that property is derived from this one
        /// and RefreshReportByKey.
        /// </summary>
        [WritableValue]
        [PropertyClassification(29, "Report Key Update For Folder", new[] {TorveNor.Design.Form.FormDesignerTabs.Behavior})]
        public bool RefreshReportByFolderAndKey
        {
            get { return refreshReportByFolderAndKey; }
            set
            {
                if (refreshReportByFolderAndKey != value)
                {
                    refreshReportByFolderAndKey = value;
                    OnPropertyChanged("RefreshReportByFolderAndKey");
                    OnPropertyChanged("EditReportKeys");
                }
            }
        }

        /// <summary>
        /// Like the folder-and-key flag, a change here re-raises EditReportKeys so the Report Keys
        /// editor can show or hide.
        /// </summary>
        [WritableValue]
        [PropertyClassification(30, "Report Key Update", new[] {TorveNor.Design.Form.FormDesignerTabs.Behavior})]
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

        /// <summary>
        /// The flow whose output feeds the chart when the chart takes its data from a flow
        /// rather than a report.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string ChartDataFlowId
        {
            get { return chartDataFlowId; }
            set
            {
                chartDataFlowId = value;
                OnPropertyChanged("ChartDataFlowId");
            }
        }

        /// <summary>
        /// True when the chart's data comes from a flow; the chart settings hold the choice.
        /// </summary>
        [PropertyHidden]
        public bool SourceIsFlow
        {
            // Reads the choice from ChartInfo, creating it if absent; replacing ChartInfo can
            // change this value.
            get { return this.ChartInfo.SourceIsFlow; }
        }

        /// <summary>
        /// Both selection-bus properties carry ClientOption; the bus name editor's visibility
        /// follows the flag.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(32, "Update on selection bus change", new[] { TorveNor.Design.Form.FormDesignerTabs.Behavior })]
        public bool UpdateDatafromSelectionBus
        {
            get { return updateDatafromSelectionBus; }
            set
            {
                updateDatafromSelectionBus = value;
                OnPropertyChanged("UpdateDatafromSelectionBus");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(33, "Selection Bus Name", new[] { TorveNor.Design.Form.FormDesignerTabs.Behavior })]
        [PropertyHiddenByValue("UpdateDatafromSelectionBus", true, false)]
        public string SelectionBusName
        {
            get { return selectionBusName; }
            set
            {
                selectionBusName = value;
                OnPropertyChanged("SelectionBusName");
            }
        }

        /// <summary>
        /// True when either key-based refresh flag is on; it decides whether Report Keys is shown.
        /// </summary>
        [PropertyHidden]
        public bool EditReportKeys
        {
            get {
                return RefreshReportByFolderAndKey || RefreshReportByKey;
            }
        }

        /// <summary>
        /// This property has no default and stays null until set.
        /// </summary>
        [WritableValue]
        [PropertyClassification(31, "Report Keys", new[] {TorveNor.Design.Form.FormDesignerTabs.Behavior})]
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

        /// <summary>
        /// The CSS class properties offer the values in the "CssClassList" drop-down.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Chart Css Class", new[] { TorveNor.Design.Form.FormDesignerTabs.View, TorveNor.Design.Form.FormDesignerTabs.CssClasses })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ChartCssClass
        {
            get { return chartCssClass; }
            set
            {
                chartCssClass = value;
                OnPropertyChanged("ChartCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Show Data Button Css Class", new[] { TorveNor.Design.Form.FormDesignerTabs.View, TorveNor.Design.Form.FormDesignerTabs.CssClasses })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ShowDataButtonCssClass
        {
            get { return showDataButtonCssClass; }
            set
            {
                showDataButtonCssClass = value;
                OnPropertyChanged("ShowDataButtonCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Title Css Class", new[] { FormDesignerTabs.View, FormDesignerTabs.CssClasses })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string TitleCssClass
        {
            get { return titleCssClass; }
            set
            {
                titleCssClass = value;
                OnPropertyChanged("TitleCssClass");
            }
        }

        /// <summary>
        /// PieChartPart hides this property with its own field using new. Code that holds a
        /// PieChartPart through a ChartPart reference reads this base field instead.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-7, "Label Text Css Class", new[] { FormDesignerTabs.View, FormDesignerTabs.CssClasses })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string LabelTextCssClass
        {
            get { return labelTextCssClass; }
            set
            {
                labelTextCssClass = value;
                OnPropertyChanged("LabelTextCssClass");
            }
        }

        #endregion
        #region Serialization
        // Stream names
        private const string DATA_DRILL_VIEW = "_dataDrillView";
        private const string INTERVAL_BETWEEN_EVENTS = "_intervalBetweenEvents";
        private const string REFRESH_REPORT_BY_FOLDER = "_refreshReportByFolder";

        /// <summary>
        /// The base state is read first. Each hand-written key is applied only if present, so an
        /// older stream leaves the field defaults in place.
        /// </summary>
        void IWritable.Read(ReadStream stream)
        {
            base.Read(stream);
            if (stream.ContainsValue(DATA_DRILL_VIEW))
                dataDrillView = stream.GetValue<DataDrillView>(DATA_DRILL_VIEW);
            // Runs even when the key is missing. A stored value that is not a named DataDrillView
            // member falls back to Default.
            if (!Enum.IsDefined(typeof(DataDrillView), dataDrillView))
                dataDrillView = DataDrillView.Default;

            if (stream.ContainsValue(INTERVAL_BETWEEN_EVENTS))
                this.intervalBetweenEvents = stream.GetValue<TimeSpan>(INTERVAL_BETWEEN_EVENTS);

            if ( stream.ContainsValue(REFRESH_REPORT_BY_FOLDER ))
                this.refreshReportByFolder = stream.GetValue<bool>(REFRESH_REPORT_BY_FOLDER);
        }

        /// <summary>
        /// All three keys are written every time, so a stream saved here always contains them.
        /// </summary>
        void IWritable.Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add(DATA_DRILL_VIEW, dataDrillView);
            stream.Add(INTERVAL_BETWEEN_EVENTS, this.intervalBetweenEvents);
            stream.Add(REFRESH_REPORT_BY_FOLDER, this.refreshReportByFolder);
        }

        #endregion
        #region Print Export

        /// <summary>
        /// Builds the print element. The chart image path is looked up in the runtime data under
        /// this component's id.
        /// </summary>
        public ExportElement Export(PrintExportContext context)
        {
            string filePath = null;
            string controlId = this.ComponentId;
            if (context != null && context.RuntimeData != null)
            {
                // Takes the first DataPair named "ChartPath"; a null list is treated as empty.
                // With no entry, Path stays null.
                if (context.RuntimeData.ContainsKey(controlId))
                {
                    DataPair entity = (context.RuntimeData[controlId] ?? new DataPair[0]).FirstOrDefault(dp => (dp.Name == "ChartPath"));
                    if (entity != null)
                        filePath = entity.OutputValue as string;
                }
            }
            // Id and ComponentId both hold ComponentId. ChartKey is the chart title, and the size
            // comes from RequestedWidth and RequestedHeight in pixels.
            return new ExportChart
            {
                Id = controlId,
                ComponentId = this.ComponentId,
                ChartKey = this.ChartInfo.Title,
                ReportId = this.ReportId,
                FolderId = context.FolderId,
                Chart = this.ChartInfo,
                Width = new ExportDimension(ExportDimensionType.Pixels, this.RequestedWidth),
                Height = new ExportDimension(ExportDimensionType.Pixels, this.RequestedHeight),
                Path = filePath
            };
        }

        #endregion
    
        /// <summary>
        /// Returns null when there is no source or its report id is blank; otherwise it returns one
        /// usage linking the source's report with the Report role.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            if (this.ChartSource != null)
            {
                if (!string.IsNullOrWhiteSpace(this.ChartSource.ReportId))
                    return new[] { new ElementUsageData { ToEntityId = this.ChartSource.ReportId, Role = ElementUsageRole.Report } };
            }
            return null;
        }
    }
}
