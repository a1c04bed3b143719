/*
 * Holds the editable, serializable settings for single-value report charts: two counter variants,
 * a gauge, a win/loss bar chart and a bullet chart. Each property setter stores its backing field
 * and then raises a change notification under the property's name. Attributes place each property
 * under a display group and order, and some hide a property depending on another property's value.
 * CounterInfo holds the threshold, label and historical-value state that both counter variants
 * share, and each variant exposes the historical mode differently. Constructors fix the chart type
 * and a few base-class flags, and BulletsChartInfo checks how its threshold values are ordered
 * before the chart is accepted.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace TorveNor.Design.Report
{
    /// <summary>
    /// Counter Chart
    /// </summary>
    [DataContract]
    [Writable]
    public class CounterInfo : ChartInfo
    {
        /// <summary>
        /// Same display text as the trend-arrow option that both counter variants show at order 7
        /// under "Chart Settings".
        /// </summary>
        public const string HistoricalSettingsCategory = "Show Trend Arrow";

        /// <summary>
        /// Declared here but only exposed as properties by the subclasses, and each subclass
        /// constructor sets it to NotUsed, so a new counter starts with no trend arrow.
        /// </summary>
        protected HistoricalValueMode historicalValueMode;
        protected double historicalValue;
        protected double lowValue;
        protected double normalValue;
        protected double highValue;
        protected bool reverseStyles;
        /// <summary>
        /// Starts as Standard, so HasLabelWidth is false on a new object and LabelWidth stays
        /// hidden until Wrap or Clip is chosen.
        /// </summary>
        CounterChartLabelBehavior labelBehavior = CounterChartLabelBehavior.Standard;       
        /// <summary>
        /// Default width of 106 is kept even while hidden, so it is already in place when the
        /// behaviour is switched to Wrap or Clip.
        /// </summary>
        double labelWidth = 106;

        /// <summary>
        /// The threshold setters store any value without checking it against the other thresholds,
        /// and they raise the notification even when the value is unchanged.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(4, "Low value", new string[] { "Chart Settings" })]
        public double LowValue
        {
            get { return lowValue; }
            set
            {
                lowValue = value;
                OnPropertyChanged("LowValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(5, "Normal value", new string[] { "Chart Settings" })]
        public double NormalValue
        {
            get { return normalValue; }
            set
            {
                normalValue = value;
                OnPropertyChanged("NormalValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(6, "High value", new string[] { "Chart Settings" })]
        public double HighValue
        {
            get { return highValue; }
            set
            {
                highValue = value;
                OnPropertyChanged("HighValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(7, "Reverse Low/High Style", new string[] { "Chart Settings" })]
        public bool ReverseLowAndHighStyles
        {
            get { return reverseStyles; }
            set
            {
                reverseStyles = value;
                OnPropertyChanged("ReverseLowAndHighStyles");
            }
        }
       

        [WritableValue]
        [DataMember]
        [PropertyClassification(10, "Label Behaviour", new string[] { "Behavior" })]
        public CounterChartLabelBehavior LabelBehavior
        {
            get { return labelBehavior; }
            // ChangeProperty is given "HasLabelWidth" as well, because that property is derived
            // from labelBehavior and has no setter of its own to announce the change; without it,
            // LabelWidth's visibility rule would not see the new behaviour.
            set { ChangeProperty(ref labelBehavior, value, "LabelBehavior", "HasLabelWidth"); }
        }

        [PropertyHidden]
        public bool HasLabelWidth
        {
            // Computed on every read rather than stored: only Wrap and Clip return true, and
            // Standard or any other value returns false.
            get { return labelBehavior == CounterChartLabelBehavior.Wrap || labelBehavior == CounterChartLabelBehavior.Clip; }
        }

        /// <summary>
        /// Its visibility is tied to HasLabelWidth, so it appears only for the Wrap and Clip label
        /// behaviours.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(20, "Label Max Width", new string[] { "Behavior" })]
        [PropertyHiddenByValue("HasLabelWidth", true, false)]
        public double LabelWidth
        {
            get { return labelWidth; }
            set { ChangeProperty(ref labelWidth, value, "LabelWidth"); }
        }
    }


    /// <summary>
    /// Counter Chart
    /// </summary>
    [Writable]
    [DataContract]
    public class CountersChartInfo : CounterInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CountersChartInfo()
        {
            // Custom colours are allowed here, whereas CounterChartInfo turns on totals and turns
            // off series editing instead.
            ChartType = ChartType.Counters;
            HideChartProperties = false;
            AllowDataBrowsing = false;

            // Written to the field directly, so no notification fires during construction, and
            // UseHistoricalValue reads false from the start.
            this.historicalValueMode = HistoricalValueMode.NotUsed;
            CanUseCustomColors = true;
        }

        /// <summary>
        /// Hidden in the editor in this variant, where users toggle UseHistoricalValue instead; it
        /// still carries DataMember, so the mode itself is serialized too.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public HistoricalValueMode HistoricalValueMode
        {
            get => this.historicalValueMode;
            set
            {
                this.historicalValueMode = value;
                OnPropertyChanged("HistoricalValueMode");
            }
        }


        [WritableValue]
        [DataMember]
        [PropertyClassification(7, "Show Trend Arrow", new string[] { "Chart Settings" })]
        public bool UseHistoricalValue
        {
            // Reads true only for ByValue, so a stored ByReport mode shows as false here and this
            // variant offers no way to choose ByReport.
            get => this.HistoricalValueMode == HistoricalValueMode.ByValue;
            set
            {
                // Goes through the HistoricalValueMode property, so both a "HistoricalValueMode"
                // and a "UseHistoricalValue" notification fire, in that order; for example,
                // setting true stores ByValue and setting false stores NotUsed.
                this.HistoricalValueMode = value ? HistoricalValueMode.ByValue : HistoricalValueMode.NotUsed;
                OnPropertyChanged("UseHistoricalValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(8, "Historical Value", new string[] { "Chart Settings" })]
        [PropertyHiddenByValue("UseHistoricalValue", false, true)]
        public double HistoricalValue
        {
            get => historicalValue;
            set
            {
                historicalValue = value;
                OnPropertyChanged("HistoricalValue");
            }
        }
    }

    /// <summary>
    /// Counter Chart
    /// </summary>
    [Writable]
    [DataContract]
    public class CounterChartInfo :  CounterInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CounterChartInfo()
        {
            // Unlike CountersChartInfo, this variant exposes the full HistoricalValueMode enum,
            // including a report-based mode backed by HistoricalValueSource.
            ChartType = ChartType.Counter;
            
            HideChartProperties = false;
            AllowDataBrowsing = false;

            this.historicalValueMode = HistoricalValueMode.NotUsed;
            EditChartSeries = false;
            UseTotals = true;
        }

        /// <summary>
        /// Shown directly in the editor here, in the same slot (order 7) that CountersChartInfo
        /// gives to its boolean toggle.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(7, "Show Trend Arrow", new string[] { "Chart Settings" })]
        public HistoricalValueMode HistoricalValueMode
        {
            get => this.historicalValueMode;
            set
            {
                this.historicalValueMode = value;
                OnPropertyChanged("HistoricalValueMode");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(8, "Historical Value", new string[] { "Chart Settings" })]
        [PropertyHiddenByValue("HistoricalValueMode", HistoricalValueMode.ByValue, false)]
        public double HistoricalValue
        {
            get => historicalValue;
            set
            {
                historicalValue = value;
                OnPropertyChanged("HistoricalValue");
            }
        }


        /// <summary>
        /// An auto-property with no backing field, so changing it raises no notification, unlike
        /// the other settings in this class.
        /// </summary>
        [WritableValue]
        [ReportPickerEditor]
        [DataMember]
        [PropertyClassification(9, "Historical Report", new string[] { "Chart Settings" })]
        [PropertyHiddenByValue("HistoricalValueMode", HistoricalValueMode.ByReport, false)]
        public string? HistoricalValueSource
        {
            get;
            set;
        }
        
        /// <summary>
        /// Both overrides pass straight through to the base class; they exist only to add
        /// PropertyHidden, so the grouping options are kept but not shown for this chart type.
        /// </summary>
        [PropertyHidden]
        public override bool PutAnyGroupOverXIntoOtherCategory
        {
            get => base.PutAnyGroupOverXIntoOtherCategory;
            set => base.PutAnyGroupOverXIntoOtherCategory = value;
        }
        
        [PropertyHidden]
        public override int GroupsOverXCount
        {
            get => base.GroupsOverXCount;
            set => base.GroupsOverXCount = value;
        }
        
    }

    /// <summary>
    /// Derives from ChartInfo rather than CounterInfo, so it keeps its own reverseStyles field and
    /// has none of the low/normal/high thresholds.
    /// </summary>
    [DataContract]
    [Writable]
    public class GaugeChartInfo : ChartInfo
    {
        protected bool reverseStyles;
        /// <summary>
        /// Defaults to 100 and is stored as given, with no lower bound checked here.
        /// </summary>
        double maximumValue = 100;
        /// <summary>
        /// Constructor
        /// </summary>
        public GaugeChartInfo()
        {
            // Uses the same base flags as CounterChartInfo (totals on, series editing off) and
            // hides the same two grouping options below.
            ChartType = ChartType.Gauges;
            HideChartProperties = false;
            AllowDataBrowsing = false;
            EditChartSeries = false;
            UseTotals = true;
        }
        
        [PropertyHidden]
        public override int GroupsOverXCount
        {
            get => base.GroupsOverXCount;
            set => base.GroupsOverXCount = value;
        }
        
        [PropertyHidden]
        public override bool PutAnyGroupOverXIntoOtherCategory
        {
            get => base.PutAnyGroupOverXIntoOtherCategory;
            set => base.PutAnyGroupOverXIntoOtherCategory = value;
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(7, "Maximum value", new string[] { "Chart Settings" })]
        public double MaximumValue
        {
            get { return maximumValue; }
            set
            {
                maximumValue = value;
                OnPropertyChanged("MaximumValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(8, "Reverse Low/High Style", new string[] { "Chart Settings" })]
        public bool ReverseLowAndHighStyles
        {
            get { return reverseStyles; }
            set
            {
                reverseStyles = value;
                OnPropertyChanged("ReverseLowAndHighStyles");
            }
        }

    }

    /// <summary>
    /// Starts with element labels shown and the labels "Win" and "Loss", which can be replaced
    /// through WinLabel and LossLabel.
    /// </summary>
    [DataContract]
    [Writable]
    public class WinLooseChartInfo : ChartInfo
    {
        protected double thresholdValue;
        protected string winlabel = "Win";
        protected string losslabel = "Loss";
        /// <summary>
        /// Constructor
        /// </summary>
        public WinLooseChartInfo()
        {
            ChartType = ChartType.WinLossBars;
            ShowElementLabels = true;
        }

        /// <summary>
        /// ThresholdValue and WinLabel both use display order 4, so any ordering between those two
        /// comes from outside this code.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(4, "Threshold value", new string[] { "Chart Settings" })]
        public double ThresholdValue
        {
            get { return thresholdValue; }
            set
            {
                thresholdValue = value;
                OnPropertyChanged("ThresholdValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(4, "Win Label", new string[] { "Chart Settings" })]
        public string WinLabel
        {
            get { return winlabel; }
            set
            {
                winlabel = value;
                OnPropertyChanged("WinLabel");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(5, "Loss Label", new string[] { "Chart Settings" })]
        public string LossLabel
        {
            get { return losslabel; }
            set
            {
                losslabel = value;
                OnPropertyChanged("LossLabel");
            }
        }

    }

    /// <summary>
    /// min is not initialised and so starts at 0, and max starts at 100, matching the DefaultValue
    /// attributes on Minimum and Maximum. The three colour arrays stay null until assigned.
    /// </summary>
    [DataContract]
    [Writable]
    public class BulletsChartInfo : ChartInfo
    {
        protected double targetValue;
        protected double okValue;
        protected double goodValue;
        protected BulletLayout bulletLayout;
        protected BulletTitlePosition bulletTitlePosition;
        protected string[]? rangeColors;
        protected string[]? measureColors;
        protected string[]? markerColors;
        protected double min;
        protected BulletType bulletsType;
        protected BulletLabelFormat bulletsLabelFormat;
        protected double max = 100;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public BulletsChartInfo()
        {
            ChartType = ChartType.Bullet;
            CanUseCustomColors = false;
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(4, "Target value", new string[] { "Chart Settings" })]
        public double TargetValue
        {
            get { return targetValue; }
            set
            {
                targetValue = value;
                OnPropertyChanged("TargetValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(5, "Ok value", new string[] { "Chart Settings" })]
        public double OkValue
        {
            get { return okValue; }
            set
            {
                okValue = value;
                OnPropertyChanged("OkValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(6, "Good value", new string[] { "Chart Settings" })]
        public double GoodValue
        {
            get { return goodValue; }
            set
            {
                goodValue = value;
                OnPropertyChanged("GoodValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(7, "Bullets type", new string[] { "Chart Settings" })]
        public BulletType BulletsType
        {
            get { return bulletsType; }
            set
            {
                bulletsType = value;
                OnPropertyChanged("BulletsType");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(8, "Bullets label format", new string[] { "Chart Settings" })]
        public BulletLabelFormat BulletsLabelFormat
        {
            get { return bulletsLabelFormat; }
            set
            {
                bulletsLabelFormat = value;
                OnPropertyChanged("BulletsLabelFormat");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(10, "Minimum", new string[] { "Chart Settings" })]
        [DefaultValue(0)]
        public double Minimum
        {
            get { return min; }
            set
            {
                min = value;
                OnPropertyChanged("Minimum");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(11, "Maximum", new string[] { "Chart Settings" }), ValidationRules]
        [DefaultValue(100)]
        public double Maximum
        {
            get { return max; }
            set
            {
                max = value;
                OnPropertyChanged("Maximum");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(12, "Bullet Layout", new string[] { "Chart Settings" })]
        public BulletLayout BulletLayout
        {
            get { return bulletLayout; }
            set
            {
                bulletLayout = value;
                OnPropertyChanged("BulletLayout");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(13, "Bullet Title Position", new string[] { "Chart Settings" })]
        public BulletTitlePosition BulletTitlePosition
        {
            get { return bulletTitlePosition; }
            set
            {
                bulletTitlePosition = value;
                OnPropertyChanged("BulletTitlePosition");
            }
        }

        /// <summary>
        /// Each colour array is replaced as a whole; changing an element inside the array does not
        /// go through the setter and raises no notification.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(100, "Range Colors", new string[] { "Chart Settings" })]
        [ColorPaletteEditor(3)]
        public string[]? RangeColors
        {
            get { return rangeColors; }
            set
            {
                rangeColors = value;
                OnPropertyChanged("RangeColors");
            }

        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(101, "Measure Colors", new string[] { "Chart Settings" })]
        [ColorPaletteEditor(4)]
        public string[]? MeasureColors
        {
            get { return measureColors; }
            set
            {
                measureColors = value;
                OnPropertyChanged("MeasureColors");
            }

        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(102, "Marker Colors", new string[] { "Chart Settings" })]
        [ColorPaletteEditor(1)]
        public string[]? MarkerColors
        {
            get { return markerColors; }
            set
            {
                markerColors = value;
                OnPropertyChanged("MarkerColors");
            }

        }

        /// <summary>
        /// Adds bullet-specific checks to the base issues, and every check runs on its own, so one
        /// object can report several issues at once. Because each comparison uses &gt;=, equal
        /// values count as a violation. With Minimum 0, Ok 50, Good 80, Target 90 and Maximum 100,
        /// no issue is added. With the constructor defaults (all zero except Maximum 100), Ok &gt;=
        /// Good gives a warning, and both Minimum &gt;= Ok and Minimum &gt;= Target give fatal
        /// issues, so a new bullet chart reports three issues.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            // Copies the base issues first, so the bullet issues come after them in the returned
            // array.
            List<ValidationIssue> errors = new List<ValidationIssue>(base.GetValidationIssues());

            // Good at or above Maximum is Fatal, while Target at or above Maximum (next check) is
            // only a Warning.
            if (this.GoodValue >= this.Maximum)
            {
                errors.Add(new ValidationIssue(this, "Good Value should be less than Maximum", null, BreakLevel.Fatal, "GoodValue"));
            }

            if (this.TargetValue >= this.Maximum)
            {
                errors.Add(new ValidationIssue(this, "Target Value should be less than Maximum", null, BreakLevel.Warning, "TargetValue"));
            }

            // Only a Warning, and it is tied to OkValue rather than GoodValue, so it appears
            // against the Ok field.
            if (this.OkValue >= this.GoodValue)
            {
                errors.Add(new ValidationIssue(this, "Ok Value should be less than Good Value", null, BreakLevel.Warning, "OkValue"));
            }

            // Fatal and also tied to OkValue, so a single OkValue can carry both this issue and
            // the Ok-versus-Good warning above.
            if (this.Minimum >= this.OkValue)
            {
                errors.Add(new ValidationIssue(this, "Ok Value should be more than Minimum", null, BreakLevel.Fatal, "OkValue"));
            }

            if (this.Minimum >= this.TargetValue)
            {
                errors.Add(new ValidationIssue(this, "Target should be more than Minimum", null, BreakLevel.Fatal, "TargetValue"));
            }

            // Returns an empty array when the base has no issues and every check above passes.
            return errors.ToArray();
        }
    }
}
