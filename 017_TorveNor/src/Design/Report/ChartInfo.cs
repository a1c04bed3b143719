/*
 * Holds the editable settings of one report chart: chart type, labels, tooltips, pie and legend
 * options, axis bounds, colors, sorting, and the data series it plots. Each setter stores its
 * field and raises PropertyChanged for that property, and also for dependent flags whose value
 * controls what the designer shows. Assigning ReportDefinition subscribes to the report's changes
 * and rebuilds AvailableSeries from its subtotals and first group-by field. That series list feeds
 * the mixed-bar line and area dropdowns. BuildChartInfo picks the subclass or flags for a chart
 * type, and ReadComplete fills missing data sources on plotted fields from AvailableSeries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.Charts;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// The KnownType entries let the DataContract serializer accept each listed subclass wherever a
    /// ChartInfo is declared. Without them, serializing a chart held as ChartInfo that is really a
    /// gauge, counter or bullet chart would fail.
    /// </summary>
    [Writable]
    [DataContract]
    [KnownType(typeof(CounterInfo))]
    [KnownType(typeof(CountersChartInfo))]
    [KnownType(typeof(CounterChartInfo))]
    [KnownType(typeof (GaugeChartInfo))]
    [KnownType(typeof(WinLooseChartInfo))]
    [KnownType(typeof(BulletsChartInfo))]
    [CategoryInDialog(new string[] { ChartSettingsCategory, "Number Formats" }, Collapsed = true, InDialog = false)]
    public class ChartInfo : RemoteEditableObject, INotifyPropertyChanged, IValidationSource, IWritable, IObjectComparisonDescriptor, IReadComplete
    {
        // This field has no DataMember attribute, so it is not part of the data contract and must
        // be reassigned after a chart is read back.
        private ReportDefinition reportDefinition;
        [PropertyHidden]
        public ReportDefinition ReportDefinition
        {
            get { return reportDefinition; }
            set
            {
                // Detach from the previous report before replacing it. Otherwise the old report
                // would keep calling reportDefinition_PropertyChanged and rebuilding this chart's
                // series from the wrong subtotals.
                if (reportDefinition != null)
                {
                    reportDefinition.PropertyChanged -= reportDefinition_PropertyChanged;
                }
                reportDefinition = value;
                if (reportDefinition != null)
                {
                    // The series list is rebuilt only for a non-null report; assigning null leaves
                    // AvailableSeries as it was.
                    AvailableSeries = BuildAvailableSeries();
                    reportDefinition.PropertyChanged += reportDefinition_PropertyChanged;
                }
            }
        }
        // Only a change to SubTotals or ClientGroupBy can alter the series list; every other
        // report change is ignored. The AvailableSeries setter already announces LineSeriesName
        // and AreaSeriesName, so this handler adds only the AvailableSeries name itself.
        void reportDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SubTotals" || e.PropertyName == "ClientGroupBy")
            {
                AvailableSeries = BuildAvailableSeries();
                OnPropertyChanged("AvailableSeries");
            }
        }

        // Requires ReportDefinition to be non-null, and relies on ClientGroupBy having an element
        // whenever HasGrouping is true. With grouping, the result starts with a synthetic Count
        // over the first group-by field, followed by the subtotals. A subtotal is left out only
        // when its FieldName, CalculationType and OutputName all equal that synthetic entry's, so
        // a matching count is not listed twice.
        private SubCalcFieldDefinition[] BuildAvailableSeries()
        {
            SubCalcFieldDefinition groupCountField = null;
            List<SubCalcFieldDefinition> list = new List<SubCalcFieldDefinition>();
            // This snapshot is read only in the grouping branch below; the non-grouping branch
            // reads SubTotals again.
            var defs = ReportDefinition.SubTotals.ToArray();
            if (ReportDefinition.HasGrouping)
            {
                // Example: grouping by Region yields a Count-of-Region entry placed first, ahead
                // of every subtotal.
                groupCountField = new SubCalcFieldDefinition() { FieldName = ReportDefinition.ClientGroupBy[0], TypeOfCalc = CalculationType.Count };
                list.Add(groupCountField);
            }
            if (groupCountField != null)
            { 
                // Any one of the three differences is enough to keep a subtotal. A Sum of Region,
                // for instance, stays because its calculation type differs from Count.
                list.AddRange(defs.Where(field => field.FieldName != groupCountField.FieldName || field.CalculationType != groupCountField.CalculationType || field.OutputName != groupCountField.OutputName));
            }
            else
            {
                // Without grouping the subtotals are copied unchanged and in their order.
                list.AddRange(ReportDefinition.SubTotals);
            }
            return list.ToArray();
        }
        // Starts empty rather than null, so AvailableSeriesNames and the mixed-bar getters can
        // enumerate before any report is attached.
        private SubCalcFieldDefinition[] availableSeries = new SubCalcFieldDefinition[0];
        // Series editing is on by default, and axis labels show names. DataContractSerializer
        // creates objects without running constructors or field initializers, so these defaults
        // hold only for charts built in code.
        public ChartInfo()
        {
            editChartSeries = true;
            this.chartLabelType = ChartLabelType.Name;
        }
        // These two constants are the first path element in the PropertyClassification attributes,
        // grouping the properties into a settings group and a data group.
        public const String ChartSettingsCategory = "Chart Settings";
        public const String ChartDataCategory = "Chart Data";

        private SubCalcFieldDefinition[] fields;
        private string title;
        private bool hideChartPoperties;
        private bool showTitle;
        private bool allowDataBrowsing;
        private bool useMatrixAsSource;
        private bool editChartSeries;
        private bool putAnyGroupsOverXIntoOtherCategory;
        private int groupsOverXCount;
        private bool useTotals;
        private bool canUseCustomColors;
        private bool useUserDefinedColors;
        private DataPair[] userDefinedColors;
        private String[] baseColors;
        private ChartLabelType chartLabelType;
        private bool rotateLabels;
        private double rotateLabelsAngle;
        private ChartType chartType = ChartType.Pies;
        private string legendName = "Legend";
        private int minimumPointSize = 12;
        private int maximumPointSize = 50;
        private string valuesAxisLegend = "";
        private string entriesAxisLegend = "";
        private bool showTooltip = true;
        // Composite format strings applied to numbers: N2 adds group separators and two decimals
        // (1234.5 becomes 1,234.50 in en-US), while F2 gives 1234.50 without separators.
        private String labelNumberFormat = "{0:N2}";
        private String tooltipNumberFormat = "{0:F2}";
        private PieLabelPosition pieLabelPosition = PieLabelPosition.Outside;
        private DesignerColor elementBorderColor = new DesignerColor() { ColorName = "Black" };
        private bool animatePieOnHover = true;
        private ChartLegendPosition chartLegendPosition = ChartLegendPosition.Off;
        private ChartLabelType chartLegendType = ChartLabelType.Name;
        // Null means the user never chose, so ShowElementLabels falls back to a per-chart-type
        // default.
        private bool? showElementLabels;
        private bool displayStacked;
        private bool sourceIsFlow;
        // Null means no limit; the editor shows it with the placeholder All.
        private int? takeFirstCount;
        private ChartSorting sorting;
        private decimal maximum = 0.0m;
        private decimal minimum = 0.0m;
        private string id;
        private bool showDataTable;
        private ChartLabelType tooltipType;
        private bool elementsHaveBorder;
        private bool pieIsDonut;
        private bool setMaximum;
        private bool setMinimum;
        // Only has an effect in the editor when ShortenLongLabels is on, since that property
        // controls its visibility.
        private int maxLabelLength = 10;
        private bool shortenLongLabels;
        private bool specifyStepValue;
        // Read-only explanatory text displayed next to the step value settings, with its
        // visibility tied to SpecifyStepValue.
        [ReadonlyEditor]
        [PropertyClassification(6, "Note:", new string[] { ChartSettingsCategory })]
        [PropertyLabelPosition(ContextPropertyNodeLabelPosition.None)]
        [PropertyHiddenByValue("SpecifyStepValue", true, false)]
        public string StepValueNote { get; set; } = "A step value that would result in more than 200 axis labels will be ignored.";
        private double stepValue;
        // The sentinel offered first in both mixed-bar dropdowns, meaning no series is chosen.
        // LineKey and AreaKey turn it into an empty string.
        private const String NO_MIXED_BAR_SELECTION ="None";
        // Both series names start as the sentinel, so a new mixed-bar chart has no line or area
        // series until one is picked.
        private string lineSeriesName = NO_MIXED_BAR_SELECTION;
        private string areaSeriesName = NO_MIXED_BAR_SELECTION;

        // The id is created lazily: the first read of an empty or null id stores a new GUID
        // string, and later reads return that same value. Setting it to null or empty makes the
        // next read generate a fresh one.
        [WritableValue]
        [PropertyHidden]
        [DataMember]
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(this.id))
                {
                    this.id = Guid.NewGuid().ToString();
                }
                return this.id;
            }
            set { this.id = value; }
        }

        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public ChartType ChartType
        {
            get { return chartType; }
            set
            {
                // Returning early when the type is unchanged avoids announcing the derived
                // visibility flags for no reason.
                if (chartType == value)
                {
                    return;
                }

                this.chartType = value;

                // HasPie, HasPieOrRing, CanDisplayStacked, CanChangePointSize, CanHaveLegend and
                // CanSort depend on the chart type and drive property visibility. They are announced
                // here so the editor re-evaluates which options to show.
                OnPropertyChanged("ChartType");
                OnPropertyChanged("HasPie");
                OnPropertyChanged("HasPieOrRing");
                OnPropertyChanged("CanDisplayStacked");
                OnPropertyChanged("CanChangePointSize");
                OnPropertyChanged("CanHaveLegend");
                OnPropertyChanged("CanSort");
            }
        }
        [WritableValue]
        [PropertyHidden]
        public bool IsReportView { get; set; }

        // Static so callers can ask about a chart type before an instance exists. The instance
        // property CanDisplayStacked wraps it for the DisplayStacked visibility rule.
        public static bool CanChartTypeBeStacked(ChartType type)
        {
            return type == ChartType.Lines
                   ||
                   type == ChartType.Areas
                   ||
                   type == ChartType.Dots
                   ||
                   type == ChartType.Columns
                   ||
                   type == ChartType.Bubbles
                   ||
                   type == ChartType.Bars
                   ||
                   type == ChartType.WinLossBars
                   ||
                   type == ChartType.SimpleBars
                    ||
                   type == ChartType.StackedBars;
        }

        public bool CanDisplayStacked
        {
            get { return CanChartTypeBeStacked(chartType); }
        }

        [WritableValue]
        [DataMember]
        [PropertyHiddenByValue("CanDisplayStacked", true, false)]
        [PropertyClassification(197, "Stack Display", new string[] { ChartSettingsCategory })]
        public bool DisplayStacked
        {
            get { return displayStacked; }
            set
            {
                ChangeProperty(ref displayStacked, value, "DisplayStacked");
            }
        }
        // True for bubble, dot, pie, ring and bullet charts. ShowDataTable's visibility attribute
        // refers to this property by name.
        [PropertyHidden]
        public bool HideShowDataTableProperty
        {
            get { return chartType == ChartType.Bubbles || chartType == ChartType.Dots || chartType == ChartType.Pies || chartType == ChartType.Ring || chartType == ChartType.Bullet; }
        }


        [WritableValue]
        [DataMember]
        [PropertyHiddenByValue("HideShowDataTableProperty", true, true)]
        [PropertyClassification(205, "Show Data Table", new string[] { ChartSettingsCategory, "Download" })]
        public bool ShowDataTable
        {
            get { return showDataTable; }
            set
            {
                ChangeProperty(ref showDataTable, value, "ShowDataTable");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(70, "Show Tooltips", new string[] { ChartSettingsCategory })]
        public bool ShowTooltip
        {
            get { return showTooltip; }
            set
            {
                // TooltipType is announced too, because its visibility is tied to ShowTooltip; the
                // editor must re-check it when tooltips are switched on or off.
                ChangeProperty(ref showTooltip, value, "ShowTooltip", "TooltipType");
            }
        }

        // TooltipType's EnumEditor attribute refers to this by name. It lists only
        // ChartLabelType.None, as a string.
        [PropertyHidden]
        protected string[] HiddenTooltipTypes
        {
            get
            {
                return new string[] { ChartLabelType.None.ToString() };
            }
        }

        [DataMember]
        [WritableValue] 
        [EnumEditor(SelectStringEditorType.DropdownList, "HiddenTooltipTypes", true)]
        [PropertyClassification(71, "Tooltip Type", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("ShowTooltip", true, false)]
        public ChartLabelType TooltipType
        {
            get { return tooltipType; }
            set
            {
                ChangeProperty(ref tooltipType, value, "TooltipType");
            }
        }
        
        [DataMember]
        [WritableValue]
        [PropertyClassification(10, "Label Format", new string[] { ChartSettingsCategory, "Number Formats" })]
        [NumberFormatEditor(true, true)]
        public string LabelNumberFormat
        {
            get { return labelNumberFormat; }
            set
            {
                ChangeProperty(ref labelNumberFormat, value, "LabelNumberFormat");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(10, "Tooltip Format", new string[] { ChartSettingsCategory, "Number Formats" })]
        [NumberFormatEditor(true, true)]
        public string TooltipNumberFormat
        {
            get { return tooltipNumberFormat; }
            set
            {
                ChangeProperty(ref tooltipNumberFormat, value, "TooltipNumberFormat");
            }
        }

        [PropertyHidden]
        public bool HasPieOrRing
        {
            get { return chartType == ChartType.Pies || ChartType == ChartType.Ring; }
        }

        // Derived from the chart type. The empty setter lets the DataMember round-trip through
        // DataContract serialization, which needs a settable member; an incoming value is
        // discarded and the getter always recomputes.
        [PropertyHidden]
        [DataMember]
        public bool IsMultiSeriesType
        {
            get { return ChartTypeIsMultiSeries(this.chartType); }
            set
            {
                //do nothing
            }
        }

        // Only bullet, pie, ring and simple-bar charts count as single-series. Every other value
        // falls to default and counts as multi-series, including any enum value added later.
        public static bool ChartTypeIsMultiSeries(ChartType type)
        {
            switch (type)
            {
                case ChartType.Bullet:
                case ChartType.Pies:
                case ChartType.Ring:
                case ChartType.SimpleBars:
                    return false;
                default:
                    return true;
            }
        }

        [PropertyHidden]
        public bool CanHaveLegend
        {
            get { return ChartTypeCanHaveLegend(this.chartType); }
        }
        // Bullet, counter, counters and gauge charts have no legend; all other types can have one.
        public static bool ChartTypeCanHaveLegend(ChartType type)
        {
            switch (type)
            {
                case ChartType.Bullet:case ChartType.Counter:
                case ChartType.Counters:
                case ChartType.Gauges:
                    return false;
                default:
                    return true;
            }
        }
        public bool CanSort
        {
            get { return CanChartTypeSort(this.ChartType); }
        }

        // Gauge and counter types cannot sort. Unlike the legend rule, Bullet is allowed here.
        public static bool CanChartTypeSort(ChartType type)
        {
            switch (type)
            {
                case ChartType.Gauges:
                case ChartType.Counter:
                case ChartType.Counters:
                    return false;
                default:
                    return true;
            }
        }
     

        [PropertyHidden]
        public bool HasPie
        {
            get { return chartType == ChartType.Pies; }
        }


        [PropertyHidden]
        public bool CanChangePointSize
        {
            get { return chartType == ChartType.Bubbles; }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("CanChangePointSize", true, false)]
        [PropertyClassification(10, "Minimum Point Size", new string[] { ChartSettingsCategory , "Bubbles Settings" })]
        public int MinimumPointSize
        {
            get { return minimumPointSize; }
            set
            {
                // Negative sizes are clamped to zero, so -5 stores 0. The event is raised even
                // when the value does not change, and the minimum is not checked against
                // MaximumPointSize.
                if (value >= 0)
                    minimumPointSize = value;
                else minimumPointSize = 0;
                OnPropertyChanged("MinimumPointSize");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("CanChangePointSize", true, false)]
        [PropertyClassification(15, "Maximum Point Size", new string[] { ChartSettingsCategory, "Bubbles Settings" })]
        public int MaximumPointSize
        {
            get { return maximumPointSize; }
            set
            {
                // Same clamping as MinimumPointSize: any negative value becomes 0.
                if (value >= 0)
                    maximumPointSize = value;
                else maximumPointSize = 0;
                OnPropertyChanged("MaximumPointSize");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("HasPieOrRing", true, false)]
        [PropertyClassification(10, "Pie Label Position", new string[] { ChartSettingsCategory, "Pie Settings" })]
        public PieLabelPosition PieLabelPosition
        {
            get { return pieLabelPosition; }
            set
            {
                // This property has no WritableValue attribute; the Read and Save methods at the
                // end of the class carry it explicitly through the stream.
                ChangeProperty(ref pieLabelPosition, value, "PieLabelPosition");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPieOrRing", true, false)]
        [PropertyClassification(15, "Pie Slices Have Border", new string[] { ChartSettingsCategory, "Pie Settings" })]
        public bool ElementsHaveBorder
        {
            get { return elementsHaveBorder; }
            set
            {
                ChangeProperty(ref elementsHaveBorder, value, "ElementsHaveBorder");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPieOrRing", true, false)]
        [PropertyHiddenByValue("ElementsHaveBorder", true, false)]
        [PropertyClassification(20, "Pie Slices Border Color", new string[] { ChartSettingsCategory, "Pie Settings" })]
        public DesignerColor ElementsBorderColor
        {
            get { return elementBorderColor; }
            set
            {
                // The default is a DesignerColor named Black. ChangeProperty compares with
                // Object.Equals, so whether assigning an equal-looking color raises the event
                // depends on DesignerColor's own equality.
                ChangeProperty(ref elementBorderColor, value, "ElementsBorderColor");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHidden]
        [PropertyClassification(30, "Animate On Hover", new String[] { ChartSettingsCategory, "Pie Settings"})]
        public bool AnimatePieOnHover
        {
            get { return animatePieOnHover; }
            set
            {
                ChangeProperty(ref animatePieOnHover, value, "AnimatePieOnHover");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPie", true, false)]
        [PropertyClassification(40, "Render as Donut", new String[] { ChartSettingsCategory , "Pie Settings"})]
        public bool PieIsDonut
        {
            get { return pieIsDonut; }
            set
            {
                ChangeProperty(ref pieIsDonut, value, "PieIsDonut");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("CanHaveLegend", true, false)]
        [PropertyClassification(50, "Legend Position", new string[] { ChartSettingsCategory, "Legend Settings" })]
        public ChartLegendPosition ChartLegendPosition
        {
            get { return chartLegendPosition; }
            set
            {
                ChangeProperty(ref chartLegendPosition, value, "ChartLegendPosition");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPieOrRing", true, false)]
        [PropertyHiddenByValue("ChartLegendPosition", ChartLegendPosition.Off, true)]
        [PropertyClassification(60, "Legend Type", new string[] { ChartSettingsCategory, "Legend Settings" })]
        public ChartLabelType ChartLegendType
        {
            get { return chartLegendType; }
            set
            {
                ChangeProperty(ref chartLegendType, value, "ChartLegendType");
            }
        }
        
        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPieOrRing", false, false)]
        [PropertyClassification(200, "Set Minimum Value", new string[] { ChartSettingsCategory})]
        public bool SetMinimum
        {
            get { return setMinimum; }
            set
            { 
                ChangeProperty(ref setMinimum, value, "SetMinimum"); 
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPieOrRing", false, false)]
        [PropertyHiddenByValue("SetMinimum", true, false)]
        [PropertyClassification(210, "Minimum Value", new string[] { ChartSettingsCategory})]
        public decimal MinimumBarsValue
        {
            get { return minimum; }
            set
            {
                ChangeProperty(ref minimum, value, "MinimumValue");
            }
        }

        
        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPieOrRing", false, false)]
        [PropertyClassification(220, "Set Maximum Value", new string[] { ChartSettingsCategory })]
        public bool SetMaximum
        {
            get { return setMaximum; }
            set
            {
                ChangeProperty(ref setMaximum, value, "SetMaximum");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPieOrRing", false, false)]
        [PropertyHiddenByValue("SetMaximum", true, false)]
        [PropertyClassification(230, "Maximum Value", new string[] { ChartSettingsCategory})]
        public decimal MaximumBarsValue
        {
            get { return maximum; }
            set
            {
                ChangeProperty(ref maximum, value, "MaximumValue");
            }
        }

        
        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPie", false, false)]
        [PropertyHiddenByValue("ChartLabelType", ChartLabelType.None, true)]
        [PropertyClassification(310, "Change Label Orientation", new string[] { ChartSettingsCategory})]
        public bool RotateLabels
        {
            get { return rotateLabels; }
            set
            {
                ChangeProperty(ref rotateLabels, value, "RotateLabels");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPie", false, false)]
        [PropertyHiddenByValue("ChartLabelType", ChartLabelType.None, true)]
        [PropertyHiddenByValue("RotateLabels", false, true)]
        [PropertyClassification(320, "Label Angle", new string[] { ChartSettingsCategory})]
        public double RotateLabelsAngle
        {
            get { return rotateLabelsAngle; }
            set
            {
                ChangeProperty(ref rotateLabelsAngle, value, "RotateLabelsAngle");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPieOrRing", false, false)]
        [PropertyClassification(325, "Values Axis Legend", new string[] { ChartSettingsCategory})]
        public string ValuesAxisLegend
        {
            // Coalescing to an empty string means readers never see null, even after null is
            // assigned or the field was not filled during deserialization.
            get { return valuesAxisLegend ?? ""; }
            set
            {
                ChangeProperty(ref valuesAxisLegend, value, "ValuesAxisLegend");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("HasPieOrRing", false, false)]
        [PropertyClassification(325, "Entries Axis Legend", new string[] { ChartSettingsCategory })]
        public string EntriesAxisLegend
        {
            // Same null-to-empty rule as ValuesAxisLegend.
            get { return entriesAxisLegend ?? ""; }
            set
            {
                ChangeProperty(ref entriesAxisLegend, value, "EntriesAxisLegend");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(320, "Show Element Labels", new string[] { ChartSettingsCategory })]       
        public bool ShowElementLabels
        {
            // An explicit choice always wins. Otherwise labels default to on for axis-based types
            // and off for everything else. Example: never set with ChartType Lines gives true;
            // with Pies it gives false.
            get
            {
                if (showElementLabels.HasValue)
                    return showElementLabels == true;
                switch (ChartType)
                {
                    case ChartType.Lines:
                    case ChartType.Areas:
                    case ChartType.Dots:
                    case ChartType.Columns:
                    case ChartType.Bars:
                    case ChartType.SimpleBars:
                    case ChartType.Bubbles:
                    case ChartType.MixedBars:
                        return true;
                    default:
                        return false;
                }
            }
            // The setter always stores a non-null bool, so once the user touches it the chart-type
            // default no longer applies.
            set { ChangeProperty(ref showElementLabels, value, "ShowElementLabels"); }
        }
        [WritableValue]
        [DataMember]
        [PropertyClassification(321, "Sorting", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("CanSort", false, true)]
        public ChartSorting Sorting
        {
            // Unlike most setters here, Sorting, TakeFirstCount and the plain flags below raise
            // PropertyChanged even when the value is unchanged.
            get { return sorting; }
            set
            {
                sorting = value;
                OnPropertyChanged("Sorting");
            }
        }
        [WritableValue]
        [DataMember]
        [PropertyClassification(322, "Take First Count", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("CanSort", false, true)]
        [NumericEditor(IsNullable = true, Placeholder = "All")]
        public int? TakeFirstCount
        {
            get { return takeFirstCount; }
            set
            {
                takeFirstCount = value;
                OnPropertyChanged("TakeFirstCount");
            }
        }
        [DataMember]
        [WritableValue]
        [PropertyClassification(10, "Shorten Long Axis Labels", new string[] { ChartSettingsCategory })]
        public bool ShortenLongLabels
        {
            get { return shortenLongLabels; }
            set
            {
                ChangeProperty(ref shortenLongLabels, value, "ShortenLongLabels");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("ShortenLongLabels", true, false)]
        [PropertyClassification(20, "Maximum Label Length", new string[] { ChartSettingsCategory })]
        public int MaxLabelLength
        {
            get { return maxLabelLength; }
            set
            {
                ChangeProperty(ref maxLabelLength, value, "MaxLabelLength");
            }
        }

        [WritableValue]
        [PropertyHidden]
        [DataMember]
        public bool UseMatrixAsSource
        {
            get { return useMatrixAsSource; }
            set
            {
                useMatrixAsSource = value;
                OnPropertyChanged("UseMatrixAsSource");
            }
        }
        [WritableValue]
        [PropertyHidden]
        [DataMember]
        public bool EditChartSeries
        {
            get { return editChartSeries; }
            set
            {
                editChartSeries = value;
                OnPropertyChanged("EditChartSeries");
            }
        }
        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public SubCalcFieldDefinition[] AvailableSeries
        {
            // The setter announces AreaSeriesName and LineSeriesName because their getters fall
            // back to the sentinel whenever the stored name is not among these series. A new list
            // can therefore change what they return without their fields changing.
            get { return availableSeries; }
            set
            {
                availableSeries = value; OnPropertyChanged("AreaSeriesName");
                OnPropertyChanged("LineSeriesName");
            }
        }

        [WritableValue]
        [DataMember]
        [ChartSeriesEditor]
        [PropertyClassification(0, "Series", new string[] { ChartDataCategory })]
        [PropertyHiddenByValue("EditChartSeries", false, true)]
        public SubCalcFieldDefinition[] FieldsDefinition
        {
            // A null field is reported as a fresh empty array, so callers get a non-null value.
            // Writing into that array does not store anything. ReadComplete reads the raw field
            // instead.
            get { return fields ?? (new SubCalcFieldDefinition[0]); }
            set
            {
                fields = value;
                OnPropertyChanged("FieldsDefinition");                
            }
        }
        [WritableValue]
        [PropertyHidden]
        [DataMember]
        public bool HideChartProperties
        {
            get { return hideChartPoperties; }
            set
            {
                this.hideChartPoperties = value;
                OnPropertyChanged("HideChartProperties");
            }
        }
        [WritableValue]
        [PropertyClassification(0, "Title", new string[]{ChartSettingsCategory})]
        [DataMember]
        public string Title
        {
            get { return title; }
            set
            {
                if (title == value)
                {
                    return;
                }

                title = value;
                OnPropertyChanged("Title");
            }
        }
        [WritableValue]
        [PropertyClassification(1, "Show Title", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("HideChartProperties", false, false)]
        [DataMember]
        public bool ShowTitle
        {
            get { return showTitle; }
            set
            {
                this.showTitle = value;
                OnPropertyChanged("ShowTitle");
            }
        }
        [WritableValue]
        [DataMember]
        [PropertyClassification(2, "Chart Labels", new string[] { ChartSettingsCategory })]
        public ChartLabelType ChartLabelType
        {
            get { return this.chartLabelType; }
            set
            {
                this.chartLabelType = value;
                OnPropertyChanged("ChartLabelType");
            }
        }
        [WritableValue]
        [PropertyHidden]
        public bool SourceIsFlow
        {
            get { return this.sourceIsFlow; }
            set
            {
                this.sourceIsFlow = value;
                OnPropertyChanged("SourceIsFlow");
            }
        }
        [WritableValue]
        [PropertyHiddenByValue("SourceIsFlow", true, true)]
        [PropertyClassification(4, "Show data button", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("HideChartProperties", false, false)]
        [DataMember]
        public bool AllowDataBrowsing
        {
            get { return this.allowDataBrowsing; }
            set
            {
                this.allowDataBrowsing = value;
                OnPropertyChanged("AllowDataBrowsing");
            }
        }
        // Virtual so a subclass can change it. GetValidationIssues reads it through the property,
        // so an override also changes validation.
        [WritableValue]
        [DataMember]
        [PropertyClassification(4, "Put any group over X into 'Other' category", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("HideChartProperties", false, false)]
        [PropertyHiddenByValue("IsReportView", false, true)]
        public virtual bool PutAnyGroupOverXIntoOtherCategory
        {
            get { return this.putAnyGroupsOverXIntoOtherCategory; }
            set
            {
                this.putAnyGroupsOverXIntoOtherCategory = value;
                OnPropertyChanged("PutAnyGroupOverXIntoOtherCategory");
            }
        }
        // Virtual for the same reason as the flag above; validation reads it through the property
        // to check that it is positive.
        [WritableValue]
        [DataMember]
        [PropertyClassification(5, "Over X value", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("HideChartProperties", false, false)]
        [PropertyHiddenByValue("PutAnyGroupOverXIntoOtherCategory", false, true)]
        public virtual int GroupsOverXCount
        {
            get { return this.groupsOverXCount; }
            set
            {
                this.groupsOverXCount = value;
                OnPropertyChanged("GroupsOverXCount");
            }
        }
        [WritableValue]
        [DataMember]
        [PropertyHiddenByValue("HasPieOrRing", true, true)]
        [PropertyClassification(6, "Specify Step Value", new string[] { ChartSettingsCategory })]
        public bool SpecifyStepValue
        {
            get { return specifyStepValue; }
            set
            {
                // StepValue is announced as well, because its visibility is tied to this flag.
                specifyStepValue = value;
                OnPropertyChanged("StepValue");
                OnPropertyChanged("SpecifyStepValue");
            }
        }
        [WritableValue]
        [DataMember]
        [PropertyClassification(6, "Step Value", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("SpecifyStepValue", true, false)]
        public double StepValue
        {
            get { return stepValue; }
            set
            {
                stepValue = value;
                OnPropertyChanged("StepValue");
            }
        }
        [WritableValue]
        [PropertyHidden]
        [DataMember]
        public string LegendName
        {
            get
            {
                return legendName;
            }
            set
            {
                if (legendName == value)
                {
                    return;
                }

                legendName = value;
                OnPropertyChanged("LegendName");
            }
        }
        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public bool UseTotals
        {
            get { return useTotals; }
            set
            {
                useTotals = value;
                OnPropertyChanged("UseTotals");
            }
        }
        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public bool CanUseCustomColors
        {
            get { return this.canUseCustomColors; }
            set 
            {
                this.canUseCustomColors = value;
                OnPropertyChanged("CanUseCustomColors");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(22, "Base Colors", new string[] { ChartSettingsCategory })]
        [ColorPaletteEditor]
        public String[] BaseColors
        {
            get { return this.baseColors; }
            set
            {
                this.baseColors = value;
                OnPropertyChanged("BaseColors");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(20, "Use Custom Colors", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("CanUseCustomColors", false, true)]
        public bool UseUserDefinedColors
        {
            get { return this.useUserDefinedColors; }
            set
            {
                this.useUserDefinedColors= value;
                OnPropertyChanged("UseUserDefinedColors");
            }
        }

        [DataMember]
        [WritableValue]        
        [UserDefinedColorsEditor]
        [PropertyClassification(21, "User Defined Colors", new string[] { ChartSettingsCategory })]
        [PropertyHiddenByValue("UseUserDefinedColors", false, true)]
        public DataPair[] UserDefinedColors
        {
            get
            {
                // Returns a new empty array when unset, so editors and callers never see null.
                return userDefinedColors ?? new DataPair[0];
            }
            set
            {
                userDefinedColors = value;
                OnPropertyChanged("UserDefinedColors");
            }
        }
        
        [PropertyHidden]
        public bool IsMixedBars
        {
            get
            {
                return ChartType == ChartType.MixedBars;
            }
        }

        // Projects each available series to its OutputName. It is evaluated on every access, so it
        // always reflects the current AvailableSeries.
        [PropertyHidden]
        private IEnumerable<string> AvailableSeriesNames
        {
            get 
            {
                return AvailableSeries.Select(
                    def => def.OutputName);
            }
        }

        // Lists the sentinel first, then every series name except the one currently chosen as the
        // area series, so one series cannot be both line and area. Example: with series Sales,
        // Cost and Margin and area set to Cost, this returns None, Sales and Margin.
        [PropertyHidden]
        public string[] LineSeriesOptions
        {
            get
            {
                List<string> names = new List<string>() { NO_MIXED_BAR_SELECTION };
                // The filter is evaluated lazily during AddRange, so it uses AreaSeriesName as it
                // is at that moment, after the property's own fallback to the sentinel.
                var list = AvailableSeriesNames.Where(name => name != AreaSeriesName);
                names.AddRange(list);
                return names.ToArray();
            }
        }

        [PropertyHidden]
        public string[] AreaSeriesOptions
        {
            get
            {
                // The mirror of LineSeriesOptions: the sentinel first, then every name except the
                // current line series.
                List<string> names = new List<string>() { NO_MIXED_BAR_SELECTION };
                var list = AvailableSeriesNames.Where(name => name != LineSeriesName);
                names.AddRange(list);
                return names.ToArray();
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyHiddenByValue("IsMixedBars", true, false)]
        [PropertyClassification(3, "Line Series Name", new string[] { ChartSettingsCategory })]
        [SelectStringEditor("LineSeriesOptions", false, SelectStringEditorType.DropdownList, false)]
        public string LineSeriesName
        {
            get 
            {
                // The stored name is kept but reported as the sentinel while no available series
                // has that OutputName. If the series returns, for example when a subtotal is
                // restored, the stored name shows again.
                if (!AvailableSeriesNames.Contains(lineSeriesName))
                {
                    return NO_MIXED_BAR_SELECTION;
                }
                return lineSeriesName; 
            }
            set 
            { 
                // Both names are announced because the area dropdown's options exclude the line
                // choice.
                lineSeriesName = value;
                OnPropertyChanged("LineSeriesName");
                OnPropertyChanged("AreaSeriesName");
            }
        }
        [WritableValue]
        [DataMember]
        [PropertyHiddenByValue("IsMixedBars", true, false)]
        [PropertyClassification(3, "Area Series Name", new string[] { ChartSettingsCategory })]
        [SelectStringEditor("AreaSeriesOptions", false, SelectStringEditorType.DropdownList, false)]
        public string AreaSeriesName
        {
            get
            {
                if (!AvailableSeriesNames.Contains(areaSeriesName))
                {
                    return NO_MIXED_BAR_SELECTION;
                }
                return areaSeriesName; 
            }
            set 
            { 
                // The line dropdown's options and value depend on the area choice, so both are
                // announced after the area changes.
                areaSeriesName = value;
                OnPropertyChanged("AreaSeriesName");
                OnPropertyChanged("LineSeriesOptions");
                OnPropertyChanged("LineSeriesName");
            }
        }

        [PropertyHidden]
        public string LineKey
        {
            // Maps the sentinel to an empty string so callers can test for a missing line series
            // without knowing the sentinel.
            get { return LineSeriesName == NO_MIXED_BAR_SELECTION ? "" : LineSeriesName; }
        }
        [PropertyHidden]
        public string AreaKey
        {
            get { return AreaSeriesName == NO_MIXED_BAR_SELECTION ? "" : AreaSeriesName; }
        }

        [DataMember]
        [PropertyHidden]
        public bool IsUserDefined { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        // Virtual so subclasses can react to or extend notifications. Nothing is raised while no
        // handler is attached.
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Compares with Object.Equals, which compares arrays by reference. It returns false and
        // raises nothing when the value is equal. Otherwise it stores the value and raises each
        // listed name in order, with a null list treated as empty. Example: ShowTooltip going from
        // true to false raises ShowTooltip and then TooltipType.
        protected bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
        {
            if (Object.Equals(property, value))
            {
                return false;
            }
            property = value;
            foreach (var prop in propertyNames ?? new string[0])
            {
                OnPropertyChanged(prop);
            }
            return true;
        }

        #region IValidationSource Members

        // Virtual so subclasses can add their own checks. A missing title and a non-positive group
        // count are fatal. Everything else is a warning.
        public virtual ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            if (String.IsNullOrEmpty(Title))
            {
                issues.Add(new ValidationIssue(this, "You must specify a title", null, BreakLevel.Fatal, "Title"));
            }
            if (PutAnyGroupOverXIntoOtherCategory)
            {
                // This is checked only when the Other category is switched on, so a zero count is
                // accepted while the option is off.
                if (GroupsOverXCount <= 0)
                {
                    issues.Add(new ValidationIssue(this, "Number of groups must be greater than 0", null, BreakLevel.Fatal, "GroupsOverXCount"));
                }
                if (GroupsOverXCount > 0)
                {
                    // A null TakeFirstCount compares false under lifted comparison, so the default
                    // All never triggers this warning.
                    if (TakeFirstCount > 0)
                    {
                        // The same warning is added twice, once per property, so both fields are
                        // flagged in the editor.
                        issues.Add(new ValidationIssue(this, "Group Over X and Take First Count may interfere ", null, BreakLevel.Warning, "GroupsOverXCount")); 
                        issues.Add(new ValidationIssue(this, "Group Over X and Take First Count may interfere ", null, BreakLevel.Warning, "TakeFirstCount")); 
                    }
                }
            }
            // Reads the raw field, not UserDefinedColors, and walks the entries only when there
            // are any.
            if (!ArrayUtilities.IsEmpty(this.userDefinedColors))
            {
                for(int i = 0; i < userDefinedColors.Length; i++)
                {
                    DataPair keyValue = userDefinedColors[i];
                    // A missing name is reported by 1-based position, and only names that are
                    // present are checked for a missing color. Example: a first entry with no name
                    // and a second named East with a null OutputValue give item 1 and Color for
                    // East.
                    if (String.IsNullOrEmpty(keyValue.Name))
                    {
                        issues.Add(new ValidationIssue(this, 
                            string.Format("Value for item {0} is not be defined", i + 1), null, BreakLevel.Warning, "UserDefinedColors"));
                    }
                    else if (keyValue.OutputValue == null)
                    {
                        issues.Add(new ValidationIssue(this,
                            string.Format("Color for {0} is not defined", keyValue.Name), null, BreakLevel.Warning, "UserDefinedColors"));
                    }
                }
            }
            return issues.ToArray();
        }

        #endregion

        // Counter, Counters, Gauges, Bullet and WinLossBars get their own subclasses, built with
        // their defaults. SimpleBars, Bubbles, MixedBars, StackedBars, Pies and Ring get a base
        // ChartInfo with custom colors enabled. Any other type gets a base ChartInfo with
        // CanUseCustomColors left false.
        public static ChartInfo BuildChartInfo(ChartType chartType)
        {
            if (chartType == ChartType.Counter)
            {
                return new CounterChartInfo();
            }
            else if (chartType == ChartType.Counters)
            {
                return new CountersChartInfo();
            }
            else if (chartType == ChartType.Gauges)
            {
                return new GaugeChartInfo();
            }
            else if (chartType == ChartType.Bullet)
            {
                return new BulletsChartInfo();
            }
            else if (chartType == ChartType.SimpleBars)
            {
                // ChartType is set through the property, so its setter runs before any handler can
                // be attached; nothing observes those events.
                return new ChartInfo() { ChartType = chartType, CanUseCustomColors = true };
            }
            else if (chartType == ChartType.Bubbles)
            {
                return new ChartInfo() { ChartType = chartType, CanUseCustomColors = true };
            }
            else if (chartType == ChartType.MixedBars)
            {
                return new ChartInfo() { ChartType = chartType, CanUseCustomColors = true };
            }
            else if (chartType == ChartType.StackedBars)
            {
                return new ChartInfo() { ChartType = chartType, CanUseCustomColors = true };
            }
            else if (chartType == ChartType.Pies || chartType == ChartType.Ring)
            {
                return new ChartInfo() { ChartType = chartType, CanUseCustomColors = true };
            }
            else if (chartType == ChartType.WinLossBars)
            {
                return new WinLooseChartInfo();
            }
            else
            {
                return new ChartInfo() { ChartType = chartType };
            }
        }

        // Sets AvailableSeries directly without attaching a ReportDefinition, so the list is not
        // refreshed when a report later changes.
        public static ChartInfo BuildChartInfo(ChartType chartType, SubCalcFieldDefinition[] availableSeries)
        {
            var info = BuildChartInfo(chartType);
            info.AvailableSeries = availableSeries;
            return info;
        }

        #region IWritable Members

        // The custom stream carries only the pie label position. A missing key leaves the current
        // value. The property setter is used, so a differing value raises PropertyChanged.
        public void Read(ReadStream stream)
        {
            if (stream.ContainsValue("PieLabelPosition"))
            {
                this.PieLabelPosition = stream.GetValue<PieLabelPosition>("PieLabelPosition");
            }
        }

        public void Save(WriteStream stream)
        {
            // Writes the field directly, mirroring the single key that Read looks for.
            stream.Add("PieLabelPosition", pieLabelPosition);
        }

        #endregion
        #region IObjectComparisonDescriptor Members

        // Example: a chart titled Sales of type Bars gives Sales Bars; with a null title it gives
        // Chart Bars. An empty title still takes the first branch.
        public string Descriptor
        {
            get
            {
                if (Title != null)
                    return Title + " " + ChartType.ToString();
                else
                    return "Chart " + ChartType.ToString();
            }
        }

        #endregion

        // This property has neither DataMember nor WritableValue, so it is not written by either
        // persistence path.
        [PropertyHidden]
        public DesignerColor[] DefaultColors { get; set; }

        // Each plotted field without a DataSource takes one from the first available series whose
        // FieldName matches it, ignoring case. CalculationType and OutputName are not compared.
        // When grouping puts the synthetic count first, a field named like the group field matches
        // that entry. A field with no match stays null. Reads the availableSeries field directly,
        // so the series must already be populated when this runs.
        public void ReadComplete()
        {
            // Fields that already have a DataSource are left untouched; only null ones are filled.
            if(this.fields != null && this.fields.Length > 0)
            {
                foreach(SubCalcFieldDefinition field in this.fields)
                {
                    if(field.DataSource == null)
                    {
                        SubCalcFieldDefinition matchingDefinition = this.availableSeries
                            .FirstOrDefault(ser => String.Compare(ser.FieldName, field.FieldName, StringComparison.InvariantCultureIgnoreCase) == 0);

                        field.DataSource = matchingDefinition?.DataSource;
                    }
                }
            }
        }
    }
}
