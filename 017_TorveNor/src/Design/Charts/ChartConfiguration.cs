/*
 * Builds a serializable chart configuration from a designer chart part, and writes runtime chart
 * settings back onto that part. GetConfigFromPart is the main path. It copies ChartInfo, source,
 * refresh and styling values from a ChartPart into a new ChartConfiguration. Along the way it
 * derives some fields: colour maps, millisecond intervals, drill mode strings, and axis and header
 * objects. It then adds bullet or win/loss values depending on the ChartInfo's runtime type.
 * ApplyRuntimeConfigToPart runs the other way, copying a ChartRuntimeConfig back into the part's
 * ChartInfo. The small child classes carry axis, header and mixed-bar settings, and their
 * lower-case member names are serialized as written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnotec.Components.Page.Charts;
using Welnotec.Components.Page.ReportViewer;
using System.Runtime.Serialization;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Controls;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.Design.Page.Personalization;

using static TorveNor.Utilities.TranslationServiceHelper;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Charts
{
    /// <summary>
    /// Only members marked DataMember are serialized, so ChartInfo, which has no DataMember, stays
    /// out of the serialized form.
    /// </summary>
    [DataContract]
    public class ChartConfiguration
    {
        #region designTimeProperties
        //01 - Report Source

        [DataMember]
        public string ChartId { get; set; }
        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string FlowId { get; set; }
        [DataMember]
        public ChartDataSourceMode DataSourceMode { get; set; }

        //02 - Chart Appearance
        [DataMember]
        public ChartType ChartType { get; set; }

        /// <summary>
        /// Backing field for FieldsDefinition; it may hold null, but the property never returns
        /// null.
        /// </summary>
        private SubCalcFieldDefinition[] fields;
        [DataMember]
        public SubCalcFieldDefinition[] FieldsDefinition
        {
            // When nothing has been assigned, each read returns a fresh empty array. Writing into
            // that array does not change the stored value.
            get
            {
                return this.fields ?? new SubCalcFieldDefinition[0];
            }
            set
            {
                this.fields = value;
            }
        }

        [DataMember]
        public string ChartTitle { get; set; }

        private ChartLabelType chartLabelType;

        [DataMember]
        public ChartLabelType ChartLabelType
        {
            get { return this.chartLabelType; }
            set { this.chartLabelType = value; }
        }

        private ChartLegendPosition chartLegendPosition;

        [DataMember]
        public ChartLegendPosition ChartLegendPosition
        {
            get { return this.chartLegendPosition; }
            set { this.chartLegendPosition = value; }
        }

        [DataMember]
        public ChartLabelType ChartLegendType { get; set; }

        [DataMember]
        public bool ShowLegend { get; set; }

        [DataMember]
        public bool RotateLabels { get; set; }

        [DataMember]
        public double RotateLabelsAngle { get; set; }

        [DataMember]
        public bool PutAnyGroupOverXIntoOtherCategory { get; set; }

        [DataMember]
        public int GroupsOverXCount { get; set; }

        [DataMember]
        public int ShortenLabelsAt { get; set; }

        [DataMember]
        public bool ShowTooltip { get; set; }

        [DataMember]
        public ChartLabelType TooltipType { get; set; }

        [DataMember]
        public bool ElementsHaveBorder { get; set; }

        [DataMember]
        public bool UseUserDefinedColors { get; set; }

        [DataMember]
        public string[] BaseColors { get; set; }

        [DataMember]
        public Dictionary<string, string> ColorsForLabels { get; set; }

        /// <summary>
        /// With "{0:N2}", 1234.5 formats as "1,234.50" in a culture that uses comma group
        /// separators. GetConfigFromPart overwrites this default from ChartInfo.
        /// </summary>
        [DataMember]
        public string LabelNumberFormat { get; set; } = "{0:N2}";

        /// <summary>
        /// With "{0:F2}", 1234.5 formats as "1234.50", with no group separators.
        /// </summary>
        [DataMember]
        public string TooltipNumberFormat { get; set; } = "{0:F2}";


        /// <summary>
        /// Maps each DataPair name to an RGBA string for ColorsForLabels. A null name becomes
        /// "namelessColorKey". An OutputValue that is not a DesignerColor maps to an empty string.
        /// </summary>
        public static Dictionary<string, string> FromDefinedColors(DataPair[] userDefinedColors)
        {
            // ToDictionary throws on duplicate keys. Two pairs with the same name, or two nameless
            // pairs, make this call fail. A null input array also throws.
            return
            (
                from pair in userDefinedColors
                select
                (  key: pair.Name ?? "namelessColorKey",
                   value: pair.OutputValue is DesignerColor color
                   ? color.ToRgbaOrDefault()
                   : "")
            ).ToDictionary(pair => pair.key, pair => pair.value);
        }

        /// <summary>
        /// Turns RGBA strings into DataPairs, each named by the parsed colour's ColorName and
        /// holding the DesignerColor itself.
        /// </summary>
        static DataPair[] ToDesignerColors(string[] colors)
        {
            return colors.Select(DesignerColor.FromRgba)
                .Select(color => new DataPair(color.ColorName, color))
                .ToArray();
        }

        //03 - Chart Data
        string componentId;

        [DataMember]
        public string ComponentId
        {
            // Returns the id as stored, with its dashes already removed by the setter.
            get
            {
                return componentId;
            }
            // Null, empty or whitespace values are ignored, so the previous id is kept. Any other
            // value is stored with every "-" removed.
            set
            {
                // For example, "a1-b2-c3" is stored as "a1b2c3".
                if(!String.IsNullOrWhiteSpace(value))
                    this.componentId = value.Replace("-", String.Empty);
            }
        }

        public ChartInfo ChartInfo { get; set; }

        [DataMember]
        public string ReportId { get; set; }

        [DataMember]
        public string ReportContextId { get; set; }

        //04 - Chart Behavior
        [DataMember]
        public bool ShowElementLabels { get; set; }

        [DataMember]
        public double DesignerRequestedHeight { get; set; }

        [DataMember]
        public double DesignerRequestedWidth { get; set; }

        [DataMember]
        public SubCalcFieldDefinition[] Series { get; set; }

        [DataMember]
        public double RequestedHeight { get; set; }

        [DataMember]
        public double RequestedWidth { get; set; }

        [DataMember]
        public SubCalcFieldDefinition[] AvailableSeries { get; set; }

        [DataMember]
        public bool IsTransparent { get; set; }

        [DataMember]
        public bool HasDarkTheme { get; set; }

        [DataMember]
        public bool ShowShadow { get; set; }

        [DataMember]
        public bool IsCollapsed { get; set; }

        #region runtimeProperties

        //01 - Refresh Mechanism
        [DataMember]
        public bool AutoRefresh { get; set; }

        /// <summary>
        /// TimeSpan form of the interval; GetConfigFromPart fills RefreshTime in milliseconds
        /// instead and leaves this unset.
        /// </summary>
        [DataMember]
        public TimeSpan AutoRefreshInterval { get; set; }

        [DataMember]
        public bool ConfigureMinRefreshInterval { get; set; }

        /// <summary>
        /// Milliseconds. GetConfigFromPart sets it to 0 when ConfigureMinRefreshInterval is off.
        /// </summary>
        [DataMember]
        public double IntervalBetweenEvents { get; set; }

        [DataMember]
        public bool RefreshOnCurrentFolderChange { get; set; }

        [DataMember]
        public bool RefreshOnAnyFolderChange { get; set; }

        [DataMember]
        public bool RefreshOnContainedEntityChange { get; set; }

        [DataMember]
        public bool UpdateDatafromSelectionBus { get; set; }

        [DataMember]
        public string SelectionBusName { get; set; }

        [DataMember]
        public SilverPartType SilverPartType { get; set; }

        [DataMember]
        public bool IsSilverPartClosable { get; set; }

        [DataMember]
        public bool IsSilverPartCollapsable { get; set; }

        [DataMember]
        public string BusyIndicatorText { get; set; }

        [DataMember]
        public bool ShowBusyIndicator { get; set; }

        [DataMember]
        public string DataDrillMode { get; set; }

        /// <summary>
        /// Set by none of this class's own methods; callers fill it.
        /// </summary>
        [DataMember]
        public List<string> GroupingField { get; set; }

        [DataMember]
        public double? Total { get; set; }

        [DataMember]
        public string Color { get; set; }

        [DataMember]
        public string ChartCssClass { get; set; }

        [DataMember]
        public string ShowDataButtonCssClass { get; set; }

        [DataMember]
        public string TitleCssClass { get; set; }

        [DataMember]
        public bool IsInDesignMode { get; set; }

        [DataMember]
        public bool DisableDrillDown { get; set; }

        [DataMember]
        public string ReportInstanceId { get; set; }

        [DataMember]
        public bool OverrideDrillDownTitle { get; set; }

        [DataMember]
        public string DrillDownTitle { get; set; }

        [DataMember]
        public string[] DefaultColors { get; set; }

        //05 - Chart Header
        [DataMember]
        public ChartHeaderConfig ChartHeader { get; set; }


        [DataMember]
        public string PageId { get; set; }

        [DataMember]
        public bool IsEventAutoRefresh { get; set; }

        [DataMember]
        public bool IsConfigureMinRefreshInterval { get; set; }

        /// <summary>
        /// Milliseconds, derived from the part's AutoRefreshInterval only when AutoRefresh is on;
        /// otherwise 0.
        /// </summary>
        [DataMember]
        public double RefreshTime { get; set; }

        [DataMember]
        public bool IsAutoRefresh { get; set; }

        [DataMember]
        public bool AllowDataBrowsing { get; set; }

        [DataMember]
        public AxisOptions YAxisOptions { get; set; }

        [DataMember]
        public bool PieIsDonut { get; set; }

        [DataMember]
        public AxisLabels AxisLabels { get; set; }

        [DataMember]
        public PieLabelPosition PieLabelPosition { get; set; }

        /// <summary>
        /// Not set by GetConfigFromPart, so it stays 0 unless a caller assigns it.
        /// </summary>
        [DataMember]
        public int LimitInRows { get; set; }

        [DataMember]
        public Page.Personalization.Personalization[] Personalization { get; set; }

        [DataMember]
        public bool UseMatrixAsSource { get; set; }

        [DataMember]
        public DesignerColor ElementBorderColor { get; set; }

        [DataMember]
        public bool DisplayStacked { get; set; }

        [DataMember]
        public double TargetValue { get; set; }

        [DataMember]
        public BulletLayout BulletLayout { get; set; }

        [DataMember]
        public BulletTitlePosition BulletTitlePosition { get; set; }

        [DataMember]
        public int MinimumPointSize { get; set; }

        [DataMember]
        public int MaximumPointSize { get; set; }

        [DataMember]
        public double OkValue { get; set; }

        [DataMember]
        public double GoodValue { get; set; }

        [DataMember]
        public double BulletMinimum { get; set; }

        [DataMember]
        public double BulletMaximum { get; set; }

        [DataMember]
        public bool SpecifyStepValue { get; set; }

        [DataMember]
        public double StepValue { get; set; }

        [DataMember]
        public double Threshold { get; set; }

        [DataMember]
        public string WinLabel { get; set; }

        [DataMember]
        public string LossLabel { get; set; }

        [DataMember]
        public string[] RangeColors { get; set; }

        [DataMember]
        public string[] MeasureColors { get; set; }

        [DataMember]
        public string[] MarkerColors { get; set; }

        [DataMember]
        public MixedBarProps MixedBarProps { get; set; }

        [DataMember]
        public string ValuesAxisLegend { get; set; }

        [DataMember]
        public string EntriesAxisLegend { get; set; }
        [DataMember]
        public ChartSorting Sorting { get; set; }
        [DataMember]
        public int TakeFirstCount { get; set; }

        [DataMember]
        public ChartResetOptions[] ResetOptions { get; set; }

        [DataMember]
        public bool OverrideDrillDownReportTitle { get; set; }

        [DataMember]
        public string DrillDownReportTitle { get; set; }

        /// <summary>
        /// Creates a configuration from the part, using the page and folder ids supplied by the
        /// caller. chartPart.ChartInfo is dereferenced directly and must be non-null. ChartSource
        /// may be null: ReportId then becomes null and UseMatrixAsSource false.
        /// </summary>
        public static ChartConfiguration GetConfigFromPart(ChartPart chartPart, string pageId, string folderId)
        {
            // ComponentId goes through its setter, so the dashes are stripped there. ChartId keeps
            // the raw part id.
            var config = new ChartConfiguration
            {
                ChartInfo = chartPart.ChartInfo,
                ReportId = chartPart.ChartSource?.ReportId,
                FolderId = folderId,
                FlowId = chartPart.ChartDataFlowId,
                UseMatrixAsSource = chartPart.ChartSource?.Mode == ChartDataSourceMode.Matrix,
                ChartType = chartPart.ChartInfo.ChartType,
                DisplayStacked = chartPart.ChartInfo.DisplayStacked,
                ElementsHaveBorder = chartPart.ChartInfo.ElementsHaveBorder,
                ElementBorderColor = chartPart.ChartInfo.ElementsBorderColor,
                ChartId = chartPart.ComponentId,
                PageId = pageId,
                ComponentId = chartPart.ComponentId,
                ReportContextId = "",
                Sorting = chartPart.ChartInfo.Sorting,
                TakeFirstCount = chartPart.ChartInfo.TakeFirstCount ?? 0,
                FieldsDefinition = chartPart.ChartInfo.FieldsDefinition,
                UseUserDefinedColors = chartPart.ChartInfo.UseUserDefinedColors,
                BaseColors = chartPart.ChartInfo.BaseColors,
                ColorsForLabels = FromDefinedColors(chartPart.ChartInfo.UserDefinedColors),
                ChartTitle = chartPart.ChartInfo.Title ?? string.Empty,
                PutAnyGroupOverXIntoOtherCategory = chartPart.ChartInfo.PutAnyGroupOverXIntoOtherCategory,
                GroupsOverXCount = chartPart.ChartInfo.PutAnyGroupOverXIntoOtherCategory ? chartPart.ChartInfo.GroupsOverXCount : 0,
                ShortenLabelsAt = chartPart.ChartInfo.ShortenLongLabels ? chartPart.ChartInfo.MaxLabelLength : 0,
                DataDrillMode = chartPart.SourceIsFlow ? null : GetReportDisplayMode(chartPart.DataDrillView),
                ShowTooltip = chartPart.ChartInfo.ShowTooltip || chartPart.ChartInfo.ShortenLongLabels,
                TooltipType = chartPart.ChartInfo.TooltipType,
                TitleCssClass = chartPart.TitleCssClass,
                ChartHeader = new ChartHeaderConfig
                {
                    text = string.IsNullOrEmpty(chartPart.ChartInfo.Title) ?
                        "" : GetMyTranslatedText(chartPart.ChartInfo.Title, false),
                    visible = chartPart.ChartInfo.ShowTitle,
                    textStyle = new ChartTextStyle { FontSize = 13, FontWeight = "bolder" }
                },
                ShowElementLabels = chartPart.ChartInfo.ShowElementLabels,
                PieLabelPosition = chartPart.ChartInfo.PieLabelPosition,
                AxisLabels = new AxisLabels(chartPart),
                YAxisOptions = new AxisOptions(chartPart.ChartInfo),
                PieIsDonut = chartPart.ChartInfo.PieIsDonut,
                AllowDataBrowsing = chartPart.ChartInfo.AllowDataBrowsing && !chartPart.SourceIsFlow,
                IsInDesignMode = chartPart.IsInDesignMode,

                //refresh
                IsAutoRefresh = chartPart.AutoRefresh,
                RefreshTime = chartPart.AutoRefresh ? chartPart.AutoRefreshInterval.TotalMilliseconds : 0.0,
                IsConfigureMinRefreshInterval = chartPart.ConfigureMinRefreshInterval,
                IsEventAutoRefresh = CheckIsAutoRefresh(chartPart),
                IntervalBetweenEvents = chartPart.ConfigureMinRefreshInterval ? chartPart.IntervalBetweenEvents.TotalMilliseconds : 0.0,
                RefreshOnCurrentFolderChange = chartPart.RefreshOnCurrentFolderChange,
                RefreshOnAnyFolderChange = chartPart.RefreshOnAnyFolderChange,
                RefreshOnContainedEntityChange = chartPart.RefreshOnContainedEntityChange,
                UpdateDatafromSelectionBus = chartPart.UpdateDatafromSelectionBus,
                SelectionBusName = chartPart.SelectionBusName,
                SpecifyStepValue = chartPart.ChartInfo.SpecifyStepValue,
                StepValue = chartPart.ChartInfo.StepValue,
                ChartLabelType = chartPart.ChartInfo.ChartLabelType,
                ChartLegendPosition = chartPart.ChartInfo.ChartLegendPosition,
                ChartLegendType = chartPart.ChartInfo.ChartLegendType,
                RotateLabels = chartPart.ChartInfo.RotateLabels,
                RotateLabelsAngle = chartPart.ChartInfo.RotateLabelsAngle,
                LabelNumberFormat = chartPart.ChartInfo.LabelNumberFormat,
                TooltipNumberFormat = chartPart.ChartInfo.TooltipNumberFormat,
                MinimumPointSize = chartPart.ChartInfo.MinimumPointSize,
                MaximumPointSize = chartPart.ChartInfo.MaximumPointSize,
                MixedBarProps = new MixedBarProps(chartPart.ChartInfo),
                ValuesAxisLegend = chartPart.ChartInfo.ValuesAxisLegend,
                EntriesAxisLegend = chartPart.ChartInfo.EntriesAxisLegend,
            };

            // Adds the type-specific values. The bullet and win/loss fields are set only when
            // ChartInfo is a BulletsChartInfo or WinLooseChartInfo. For any other type they keep
            // their default values.
            switch (chartPart.ChartInfo)
            {
                case BulletsChartInfo bulletChartinfo:
                    {
                        // These bullet values come straight from the same-named BulletsChartInfo
                        // members. Minimum and Maximum become BulletMinimum and BulletMaximum.
                        config.TargetValue = bulletChartinfo.TargetValue;
                        config.OkValue = bulletChartinfo.OkValue;
                        config.GoodValue = bulletChartinfo.GoodValue;
                        config.BulletMinimum = bulletChartinfo.Minimum;
                        config.BulletMaximum = bulletChartinfo.Maximum;
                        config.BulletLayout = bulletChartinfo.BulletLayout;
                        config.BulletTitlePosition = bulletChartinfo.BulletTitlePosition;
                        config.RangeColors = bulletChartinfo.RangeColors;
                        config.MeasureColors = bulletChartinfo.MeasureColors;
                        config.MarkerColors = bulletChartinfo.MarkerColors;
                    }
                    break;
                case WinLooseChartInfo winLooseChartInfo:
                    {
                        // ThresholdValue on the info becomes Threshold on the configuration.
                        config.Threshold = winLooseChartInfo.ThresholdValue;
                        config.WinLabel = winLooseChartInfo.WinLabel;
                        config.LossLabel = winLooseChartInfo.LossLabel;
                    }
                    break;
            }
            
            
            // The caller gets a fresh object each time; no state is kept on the class between
            // calls.
            return config;
        }

        #endregion runtimeProperties
        #endregion designProperties

        /// <summary>
        /// Copies user-changed runtime settings back into the part's ChartInfo, mutating the part
        /// in place. Only bullet charts receive the extra bullet fields.
        /// </summary>
        public static void ApplyRuntimeConfigToPart(ChartPart chartPart, ChartRuntimeConfig runtimeConfig)
        {
            chartPart.ChartInfo.ChartType = runtimeConfig.ChartType;
            chartPart.ChartInfo.ChartLegendPosition = chartPart.ChartInfo.ChartLegendPosition;
            // Settings copied one-to-one from the runtime config; only MaxLabelLength below is
            // converted.
            chartPart.ChartInfo.ShowTitle = runtimeConfig.ShowTitle;
            chartPart.ChartInfo.ShowTooltip = runtimeConfig.ShowTooltip;
            chartPart.ChartInfo.TooltipType = runtimeConfig.TooltipType;
            chartPart.ChartInfo.RotateLabelsAngle = runtimeConfig.RotateLabelsAngle;
            // Math.Round uses banker's rounding by default, so 12.5 becomes 12 and 13.5 becomes
            // 14. The cast then makes that an int.
            chartPart.ChartInfo.MaxLabelLength = (int) Math.Round(runtimeConfig.MaxAxisLabelLength);
            // The legend position ends up as the runtime config's value.
            chartPart.ChartInfo.ChartLegendPosition = runtimeConfig.ChartLegendPosition;
            chartPart.ChartInfo.ShowElementLabels = runtimeConfig.ShowElementLabels;

            // SetMaximum and SetMinimum are the flags that AxisOptions inverts into autoMax and
            // autoMin. These four lines set what the next GetConfigFromPart call puts into
            // YAxisOptions.
            chartPart.ChartInfo.SetMaximum = runtimeConfig.SetYMaximum;
            chartPart.ChartInfo.MaximumBarsValue = runtimeConfig.YAxisMax;

            chartPart.ChartInfo.SetMinimum = runtimeConfig.SetYMinimum;
            chartPart.ChartInfo.MinimumBarsValue = runtimeConfig.YAxisMin;
            chartPart.ChartInfo.DisplayStacked = runtimeConfig.DisplayStacked;

            chartPart.ChartInfo.LabelNumberFormat = runtimeConfig.LabelNumberFormat;
            chartPart.ChartInfo.TooltipNumberFormat = runtimeConfig.TooltipNumberFormat;

            chartPart.ChartInfo.MinimumPointSize = runtimeConfig.MinimumPointSize;
            chartPart.ChartInfo.MaximumPointSize = runtimeConfig.MaximumPointSize;
            // The runtime palette replaces BaseColors wholesale, including with null if the
            // runtime config has none.
            chartPart.ChartInfo.BaseColors = runtimeConfig.ColorPalette;
           
            // Pattern match. Non-bullet ChartInfo types keep their bullet-free state and the block
            // is skipped.
            if(chartPart.ChartInfo is BulletsChartInfo bulletChartInfo)
            {
                bulletChartInfo.TargetValue = runtimeConfig.TargetValue;
                bulletChartInfo.OkValue = runtimeConfig.OkValue;
                bulletChartInfo.GoodValue = runtimeConfig.GoodValue;
                bulletChartInfo.Minimum = runtimeConfig.BulletMinimum;
                bulletChartInfo.Maximum = runtimeConfig.BulletMaximum;
                bulletChartInfo.BulletLayout = runtimeConfig.BulletLayout;
                bulletChartInfo.BulletTitlePosition = runtimeConfig.BulletTitlePosition;
                bulletChartInfo.RangeColors = runtimeConfig.RangeColors;
                bulletChartInfo.MeasureColors = runtimeConfig.MeasureColors;
                bulletChartInfo.MarkerColors = runtimeConfig.MarkerColors;
            }
            
        }

        /// <summary>
        /// True when any one of the four event-related flags is set. The timed AutoRefresh flag is
        /// not part of this test.
        /// </summary>
        private static bool CheckIsAutoRefresh(ChartPart chartPart)
        {
            return
                chartPart.ConfigureMinRefreshInterval
                || chartPart.RefreshOnCurrentFolderChange
                || chartPart.RefreshOnAnyFolderChange
                || chartPart.RefreshOnContainedEntityChange;
        }

        /// <summary>
        /// Maps a drill view to its display mode string: Grid to "Data", Blurb to "Rich Text", Text
        /// to "Text List". Any other value gives null.
        /// </summary>
        public static string GetReportDisplayMode(DataDrillView drillView)
        {
            return drillView switch
            {
                DataDrillView.Grid => "Data",
                DataDrillView.Blurb => "Rich Text",
                DataDrillView.Text => "Text List",
                _ => null,
            };
        }
    }

    #region childClasses
    /// <summary>
    /// Header settings. DataMember without a Name serializes each property under its own name, so
    /// the lower-case names appear as written in the output.
    /// </summary>
    [DataContract]
    public class ChartHeaderConfig
    {
        #pragma warning disable IDE1006 // Naming Styles
        [DataMember]
        public bool visible { get; set; }

        [DataMember]
        public string text { get; set; }

        [DataMember]
        public ChartTextStyle textStyle { get; set; }
        #pragma warning restore IDE1006 // Naming Styles
    }

    /// <summary>
    /// transForm holds the rotation string built by AxisLabels; the other two members set size and
    /// weight.
    /// </summary>
    [DataContract]
    public class ChartTextStyle
    {
        [DataMember]
        public int FontSize { get; set; }

        [DataMember]
        public string FontWeight { get; set; }

        [DataMember]
        public string transForm { get; set; }
    }

    /// <summary>
    /// Axis label settings. The two constructors build different text styles.
    /// </summary>
    [DataContract]
    public class AxisLabels
    {
        /// <summary>
        /// Parameterless form: a 12-point normal style, with textVisible false and className "".
        /// </summary>
        public AxisLabels()
        {
            this.textStyle = new ChartTextStyle()
            {
                FontSize = 12,
                FontWeight = "normal",
            };
        }

        /// <summary>
        /// Part-based form. Labels are hidden only when ChartLabelType is None. The style sets only
        /// transForm, so FontSize stays 0 and FontWeight null.
        /// </summary>
        public AxisLabels(ChartPart chartPart)
        {
            this.textVisible = !chartPart.ChartInfo.ChartLabelType.Equals(ChartLabelType.None);
            // With rotation on and an angle of 45 this gives "r45". With rotation off it gives an
            // empty string.
            this.textStyle = new ChartTextStyle()
            {
                transForm = chartPart.ChartInfo.RotateLabels
                    ? $"r{chartPart.ChartInfo.RotateLabelsAngle}"
                    : string.Empty
            };
            // A null LabelTextCssClass becomes "", so className is never null here.
            this.className = chartPart.LabelTextCssClass ?? "";
        }

        [DataMember]
        public ChartTextStyle textStyle { get; set; }

        [DataMember]
        public bool textVisible { get; set; }

        [DataMember]
        public string className { get; set; } = "";
    }

    #pragma warning disable IDE1006 // Naming Styles
    [DataContract]
    public class AxisOptions
    {
        /// <summary>
        /// Builds the value-axis options from ChartInfo. Each auto flag is the inverse of the
        /// matching "set" flag. For example, SetMinimum true gives autoMin false, and min then
        /// carries MinimumBarsValue. Min, max and step are copied even when their auto flag is
        /// true.
        /// </summary>
        public AxisOptions(ChartInfo chartInfo)
        {
            // Always visible when built this way.
            this.Visible = true;
            this.autoMin = !chartInfo.SetMinimum;
            this.autoMax = !chartInfo.SetMaximum;
            this.autoMajor = !chartInfo.SpecifyStepValue;
            this.min = chartInfo.MinimumBarsValue;
            this.max = chartInfo.MaximumBarsValue;
            this.unitMajor = chartInfo.StepValue;
        }

        /// <summary>
        /// Serialized under "visible" to match the lower-case members next to it.
        /// </summary>
        [DataMember(Name = "visible")]
        public bool Visible { get; set; }

        [DataMember]
        public bool autoMin { get; set; }

        [DataMember]
        public bool autoMax { get; set; }

        /// <summary>
        /// Decimal, unlike unitMajor, which is a double.
        /// </summary>
        [DataMember]
        public decimal min { get; set; }

        [DataMember]
        public decimal max { get; set; }

        [DataMember]
        public bool autoMajor { get; set; }

        [DataMember]
        public double unitMajor { get; set; }
    }

    [DataContract]
    public class MixedBarProps
    {
        /// <summary>
        /// The keys are copied only for mixed-bar charts. For every other chart both stay null.
        /// </summary>
        public MixedBarProps(ChartInfo chartInfo)
        {
            if (chartInfo.IsMixedBars)
            {
                this.LineKey = chartInfo.LineKey;
                this.AreaKey = chartInfo.AreaKey;
            }
        }
        #pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Name of the series key drawn as a line in a mixed-bar chart, copied from
        /// ChartInfo.LineKey.
        /// </summary>
        [DataMember]
        public string LineKey { get; set; }

        /// <summary>
        /// Name of the series key drawn as an area, copied from ChartInfo.AreaKey, and likewise
        /// null unless IsMixedBars.
        /// </summary>
        [DataMember]
        public string AreaKey { get; set; }
        #pragma warning restore IDE1006 // Naming Styles
    }
    #pragma warning restore IDE1006 // Naming Styles
    #endregion childClasses
}
