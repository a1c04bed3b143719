/*
 * Holds one chart's editable runtime settings as a data-contract object that the property dialog
 * edits and the personalization layer stores. The ChartConfiguration constructor fills it by
 * flattening header and Y-axis options into plain fields. Each setter stores its value and reports
 * the change through OnPropertyChanged. Changing ChartType also reports the computed Can* and
 * IsBullet flags, which the PropertyHiddenByValue attributes refer to by name. The numeric bullet
 * and point-size setters turn negative input into zero.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.Design.Charts
{
    /// <summary>
    /// The "Number Formats" category declared here is the second entry in the classification paths
    /// of LabelNumberFormat and TooltipNumberFormat, so those two editors are grouped under
    /// Configuration.
    /// </summary>
    [DataContract]
    [Writable]
    [CategoryInDialog("Configuration", "Number Formats", Collapsed = true, InDialog = false)]
    public class ChartRuntimeConfig : INotifyPropertyChanged, IPersonalizationValue
    {
        const string CONFIG_CATEGORY = "Configuration";

        [WritableValue]
        string chartId;

        [WritableValue] ChartType chartType;
        [WritableValue] ChartLegendPosition chartLegendPosition;
        [WritableValue] bool showTitle;
        [WritableValue] string chartHeaderText;
        [WritableValue] double maxAxisLabelLength;
        [WritableValue] double rotateLabelsAngle;
        /// <summary>
        /// The two set* flags mean the user fixes that axis end; they hold the negation of the
        /// source's autoMin/autoMax, so autoMin = true becomes setYMinimum = false.
        /// </summary>
        [WritableValue] bool setYMinimum;
        [WritableValue] bool setYAxisMax;
        [WritableValue] decimal yAxisMinimum;
        [WritableValue] decimal yAxisMaximum;
        [WritableValue] bool showElementLabels;
        [WritableValue] bool displayStacked;

        /// <summary>
        /// Bullet scale and threshold fields; their setters clamp negatives to zero, but the
        /// constructor assigns them directly, so a negative value coming from ChartConfiguration is
        /// kept as is.
        /// </summary>
        [WritableValue]
        double bulletMaximum;
        [WritableValue] double bulletMinimum;
        [WritableValue] double targetValue;
        [WritableValue] double okValue;
        [WritableValue] double goodValue;
        [WritableValue] BulletLayout bulletLayout;
        [WritableValue] BulletTitlePosition bulletTitlePosition;

        [WritableValue] bool showTooltip;
        [WritableValue] ChartLabelType tooltipType;
        [WritableValue] int minimumPointSize;
        [WritableValue] int maximumPointSize;

        /// <summary>
        /// The colour getters hand out these array references directly, so a caller that changes an
        /// element changes this object's state without any PropertyChanged notice.
        /// </summary>
        [WritableValue] protected string[] rangeColors;
        [WritableValue] protected string[] measureColors;
        [WritableValue] protected string[] markerColors;
        [WritableValue] string[] colorPalette;

        /// <summary>
        /// Defaults only matter after the parameterless constructor, because the ChartConfiguration
        /// constructor overwrites both. "{0:N2}" adds group separators and "{0:F2}" does not, so
        /// 1234.5 becomes "1,234.50" versus "1234.50" under an English culture.
        /// </summary>
        string labelNumberFormat = "{0:N2}";
        [WritableValue] string tooltipNumberFormat = "{0:F2}";

        /// <summary>
        /// Leaves every field at its type default except the two format strings and scope, which
        /// are set where they are declared.
        /// </summary>
        public ChartRuntimeConfig()
        {

        }

        /// <summary>
        /// Copies values straight into the fields, so no PropertyChanged events fire during
        /// construction and none of the setter clamps apply. A null config throws
        /// NullReferenceException on the first read.
        /// </summary>
        public ChartRuntimeConfig(ChartConfiguration config)
        {
            chartId = config.ChartId;
            chartType = config.ChartType;
            chartLegendPosition = config.ChartLegendPosition;
            // The header's text and visible flag become two separate fields here; ChartHeaderText
            // and ShowTitle expose them independently.
            chartHeaderText = config.ChartHeader.text;
            showTitle = config.ChartHeader.visible;
            showTooltip = config.ShowTooltip;
            tooltipType = config.TooltipType;
            maxAxisLabelLength = config.ShortenLabelsAt;
            rotateLabelsAngle = config.RotateLabelsAngle;
            // Inverted on purpose: the source states whether the axis end is automatic, while this
            // class states whether the user sets it.
            setYMinimum = !config.YAxisOptions.autoMin;
            setYAxisMax = !config.YAxisOptions.autoMax;
            yAxisMaximum = config.YAxisOptions.max;
            yAxisMinimum = config.YAxisOptions.min;
            showElementLabels = config.ShowElementLabels;
            bulletMaximum = config.BulletMaximum;
            bulletMinimum = config.BulletMinimum;
            targetValue = config.TargetValue;
            okValue = config.OkValue;
            goodValue = config.GoodValue;
            bulletLayout = config.BulletLayout;
            minimumPointSize = config.MinimumPointSize;
            maximumPointSize = config.MaximumPointSize;
            labelNumberFormat = config.LabelNumberFormat;
            tooltipNumberFormat = config.TooltipNumberFormat;
            rangeColors = config.RangeColors;
            measureColors = config.MeasureColors;
            markerColors = config.MarkerColors;
            // The source's BaseColors is what ColorPalette later exposes.
            colorPalette = config.BaseColors;
            displayStacked = config.DisplayStacked;
        }

        /// <summary>
        /// Hidden from the dialog but serialized; the setter raises no notification, so bound views
        /// never learn about a new id.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string ChartId
        {
            get { return chartId; }
            set { chartId = value; }
        }

        /// <summary>
        /// Carries no DataMember, so under the class's DataContract this value is not part of
        /// data-contract serialization; its setter also raises no notification.
        /// </summary>
        [PropertyHidden]
        public string ChartHeaderText
        {
            get { return chartHeaderText; }
            set { chartHeaderText = value; }
        }

        [DataMember]
        [PropertyClassification(1, "Chart Type", new string[] { "Configuration" })]
        [PropertyHiddenByValue("IsBullet", false)]
        [ChartTypePickerEditor]
        public ChartType ChartType
        {
            get { return chartType; }
            // Every flag raised after "ChartType" is computed from chartType on each read, so each
            // must be announced here or views bound to it keep stale visibility. A new
            // chartType-dependent flag needs its own OnPropertyChanged line here.
            set
            {
                chartType = value;
                OnPropertyChanged("ChartType");
                OnPropertyChanged("CanHaveLegend");
                OnPropertyChanged("CanNotSetAxisMinMax");
                OnPropertyChanged("CanToggleElementLabels");
                OnPropertyChanged("CanDisplayStacked");
                OnPropertyChanged("CanRotateElementLabels");
                OnPropertyChanged("CanChangePointSize");
                OnPropertyChanged("IsBullet");
            }
        }

        [DataMember]
        [PropertyClassification(5, "Show Title", new string[] { "Configuration" })]
        [BooleanEditor]
        public bool ShowTitle
        {
            get { return showTitle; }
            set
            {
                showTitle = value;
                OnPropertyChanged("ShowTitle");
            }
        }

        [DataMember]
        [PropertyClassification(5, "Show Tooltip", new string[] { "Configuration" })]
        [BooleanEditor]
        public bool ShowTooltip
        {
            get { return showTooltip; }
            // Also raises "TooltipType" because that property's PropertyHiddenByValue attribute
            // depends on ShowTooltip.
            set
            {
                showTooltip = value;
                OnPropertyChanged("ShowTooltip");
                OnPropertyChanged("TooltipType");
            }
        }

        /// <summary>
        /// Builds a new one-element array on every read, holding the enum name of
        /// ChartLabelType.None. TooltipType's EnumEditor refers to this member by the string
        /// "HiddenTooltipTypes", so renaming it breaks that link.
        /// </summary>
        [PropertyHidden]
        protected string[] HiddenTooltipTypes
        {
            get
            {
                return new string[] { ChartLabelType.None.ToString() };
            }
        }

        [DataMember]
        [PropertyClassification(6, "Tooltip Type", new string[] { "Configuration" })]
        [EnumEditor(SelectStringEditorType.DropdownList, "HiddenTooltipTypes", true)]
        [PropertyHiddenByValue("ShowTooltip", true)]
        public ChartLabelType TooltipType
        {
            get { return tooltipType; }
            set
            {
                tooltipType = value;
                OnPropertyChanged("TooltipType");
            }
        }

        [PropertyHidden]
        public bool CanHaveLegend
        {
            get
            {
                // Legend support is decided by ChartInfo from the current chartType.
                return ChartInfo.ChartTypeCanHaveLegend(chartType);
            }
        }

        [PropertyHidden]
        public bool CanNotSetAxisMinMax
        {
            get
            {
                // Negated sense: true means the axis min/max cannot be set, which holds for Pies,
                // Ring and Bullet only. All four axis properties reference this flag with false.
                return (chartType == ChartType.Pies || chartType == ChartType.Ring || chartType == ChartType.Bullet);
            }
        }

        [PropertyHidden]
        public bool CanToggleElementLabels
        {
            get
            {
                // This list and the rotation list below differ. Columns passes both; Pies passes
                // this one only; SimpleBars passes rotation only.
                return (chartType == ChartType.Pies || chartType == ChartType.Ring || chartType == ChartType.Dots || chartType == ChartType.Lines || chartType == ChartType.Areas || chartType == ChartType.Bars || chartType == ChartType.StackedBars || chartType == ChartType.Columns || chartType == ChartType.Bubbles);
            }
        }

        [PropertyHidden]
        public bool CanRotateElementLabels
        {
            get
            {
                // Pie, Ring and Bullet types are absent here, so for those chart types this
                // returns false.
                return (chartType == ChartType.Dots || chartType == ChartType.Lines || chartType == ChartType.Areas || chartType == ChartType.Bars || chartType == ChartType.SimpleBars || chartType == ChartType.MixedBars || chartType == ChartType.StackedBars || chartType == ChartType.WinLossBars || chartType == ChartType.Columns || chartType == ChartType.Bubbles);
            }
        }

        [PropertyHidden]
        public bool CanChangePointSize
        {
            get
            {
                // Only Bubbles qualifies; it gates both point-size properties.
                return chartType == ChartType.Bubbles;
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyHiddenByValue("CanHaveLegend", true)]
        [PropertyClassification(30, "Legend Position", new string[] { "Configuration" })]
        public ChartLegendPosition ChartLegendPosition
        {
            get { return chartLegendPosition; }
            set
            {
                chartLegendPosition = value;
                OnPropertyChanged("ChartLegendPosition");
            }
        }

        [DataMember]
        [PropertyClassification(20, "Max Label Length", new string[] { "Configuration" })]
        public double MaxAxisLabelLength
        {
            get { return maxAxisLabelLength; }
            set
            {
                maxAxisLabelLength = value;
                OnPropertyChanged("MaxAxisLabelLength");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("CanRotateElementLabels", true)]
        [PropertyClassification(20, "Label Rotation", new string[] { "Configuration" })]
        public double RotateLabelsAngle
        {
            get { return rotateLabelsAngle; }
            set
            {
                rotateLabelsAngle = value;
                OnPropertyChanged("RotateLabelsAngle");
            }
        }

        [DataMember]
        public PersonalizationArea Area
        {
            get
            {
                return PersonalizationArea.Configuration;
            }
            // The setter body is empty, so any assigned value, including one written during
            // deserialization, is discarded and the getter keeps returning Configuration.
            internal set
            {

            }
        }

        /// <summary>
        /// Default scope is part-level and per user; the PersonalizationScope setter replaces the
        /// whole object rather than editing its fields.
        /// </summary>
        private PersonalizationScopeDef scope = new PersonalizationScopeDef
        {
            Scope = TorveNor.Design.Page.Personalization.PersonalizationScope.Part,
            UserScope = PersonalizationUserScope.User
        };

        [DataMember]
        [PropertyHidden]
        public PersonalizationScopeDef PersonalizationScope
        {
            get { return scope; }
            set { scope = value; }
        }

        /// <summary>
        /// Auto-property that raises no notification; nothing in this class reads or sets it.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool Stored { get; set; }

        [PropertyHidden]
        public bool CanDisplayStacked
        {
            get
            {
                // Stacking support is decided by ChartInfo from chartType; DisplayStacked's editor
                // references this flag by name.
                return ChartInfo.CanChartTypeBeStacked(chartType);
            }
        }

        [DataMember]
        [PropertyHiddenByValue("CanDisplayStacked", true)]
        [PropertyClassification(10, "Stack Display", new string[] { "Configuration" })]
        public bool DisplayStacked
        {
            get
            {
                return displayStacked;
            }
            // Stores the flag whether or not the current chart type can be stacked.
            set
            {
                displayStacked = value;
                OnPropertyChanged("DisplayStacked");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("CanNotSetAxisMinMax", false)]
        [PropertyClassification(200, "Set Axis Minimum", new string[] { "Configuration" })]
        public bool SetYMinimum
        {
            // Changing this flag does not raise "YAxisMin", even though YAxisMin's visibility
            // attribute references SetYMinimum.
            get { return setYMinimum; }
            set
            {
                setYMinimum = value;
                OnPropertyChanged("SetYMinimum");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("CanNotSetAxisMinMax", false)]
        [PropertyHiddenByValue("SetYMinimum", true)]
        [PropertyClassification(210, "Axis Minimum Value", new string[] { "Configuration" })]
        public decimal YAxisMin
        {
            // Kept as decimal, unlike the double-typed bullet values; no check keeps it below
            // YAxisMax.
            get { return yAxisMinimum; }
            set
            {
                yAxisMinimum = value;
                OnPropertyChanged("YAxisMin");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("CanNotSetAxisMinMax", false)]
        [PropertyClassification(220, "Set Axis Maximum", new string[] { "Configuration" })]
        public bool SetYMaximum
        {
            // The property name SetYMaximum maps to the field setYAxisMax, which the constructor
            // fills from !autoMax.
            get { return setYAxisMax; }
            set
            {
                setYAxisMax = value;
                OnPropertyChanged("SetYMaximum");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("CanNotSetAxisMinMax", false)]
        [PropertyHiddenByValue("SetYMaximum", true)]
        [PropertyClassification(230, "Axis Maximum Value", new string[] { "Configuration" })]
        public decimal YAxisMax
        {
            // The setter accepts any decimal, including one below YAxisMin.
            get { return yAxisMaximum; }
            set
            {
                yAxisMaximum = value;
                OnPropertyChanged("YAxisMax");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("CanToggleElementLabels", true)]
        [PropertyClassification(240, "Show Element Labels", new string[] { "Configuration" })]
        public bool ShowElementLabels
        {
            get { return showElementLabels; }
            set
            {
                showElementLabels = value;
                OnPropertyChanged("ShowElementLabels");
            }
        }

        /// <summary>
        /// Reads the ChartType property rather than the field; it has no DataMember, so it is not
        /// serialized, and the ChartType setter announces its changes.
        /// </summary>
        public bool IsBullet
        {
            get
            {
                return ChartType == ChartType.Bullet;
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(241, "Minimum Value", new string[] { "Configuration" })]
        public double BulletMinimum
        {
            get { return bulletMinimum; }
            set
            {
                // Negative input is stored as zero: -5 becomes 0 and 0 is kept. NaN also fails the
                // comparison and becomes 0. The notification fires even when the value was
                // clamped.
                if (value >= 0)
                {
                    bulletMinimum = value;
                }
                else
                {
                    bulletMinimum = 0;
                }
                OnPropertyChanged("BulletMinimum");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(242, "Maximum Value", new string[] { "Configuration" })]
        public double BulletMaximum
        {
            get { return bulletMaximum; }
            set
            {
                // Same clamp as BulletMinimum; nothing checks that the maximum is at least the
                // minimum.
                if (value >= 0)
                {
                    bulletMaximum = value;
                }
                else
                {
                    bulletMaximum = 0;
                }
                OnPropertyChanged("BulletMaximum");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("CanChangePointSize", true)]
        [PropertyClassification(241, "Minimum Point Size", new string[] { "Configuration" })]
        public int MinimumPointSize
        {
            get { return minimumPointSize; }
            set
            {
                // Integer version of the same clamp: -3 is stored as 0.
                if (value >= 0)
                {
                    minimumPointSize = value;
                }
                else
                {
                    minimumPointSize = 0;
                }
                OnPropertyChanged("MinimumPointSize");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("CanChangePointSize", true)]
        [PropertyClassification(242, "Maximum Point Size", new string[] { "Configuration" })]
        public int MaximumPointSize
        {
            get { return maximumPointSize; }
            set
            {
                // Same clamp as MinimumPointSize; the order of minimum and maximum is not
                // enforced.
                if (value >= 0)
                {
                    maximumPointSize = value;
                }
                else
                {
                    maximumPointSize = 0;
                }
                OnPropertyChanged("MaximumPointSize");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(243, "Target Value", new string[] { "Configuration" })]
        public double TargetValue
        {
            get { return targetValue; }
            set
            {
                // Same zero clamp as the other bullet values; the target is not checked against
                // the bullet minimum or maximum.
                if (value >= 0)
                {
                    targetValue = value;
                }
                else
                {
                    targetValue = 0;
                }
                OnPropertyChanged("TargetValue");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(244, "Ok Value", new string[] { "Configuration" })]
        public double OkValue
        {
            get { return okValue; }
            set
            {
                // Same zero clamp; nothing keeps OkValue below GoodValue.
                if (value >= 0)
                {
                    okValue = value;
                }
                else
                {
                    okValue = 0;
                }
                OnPropertyChanged("OkValue");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(245, "Good Value", new string[] { "Configuration" })]
        public double GoodValue
        {
            get { return goodValue; }
            set
            {
                // Same zero clamp as OkValue.
                if (value >= 0)
                {
                    goodValue = value;
                }
                else
                {
                    goodValue = 0;
                }
                OnPropertyChanged("GoodValue");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(246, "Bullet Layout", new string[] { "Configuration" })]
        public BulletLayout BulletLayout
        {
            get { return bulletLayout; }
            set
            {
                // Stored without validation. bulletTitlePosition, unlike bulletLayout, is not
                // filled by the ChartConfiguration constructor.
                bulletLayout = value;
                OnPropertyChanged("BulletLayout");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(246, "Bullet Title Position", new string[] { "Configuration" })]
        public BulletTitlePosition BulletTitlePosition
        {
            get { return bulletTitlePosition; }
            set
            {
                bulletTitlePosition = value;
                OnPropertyChanged("BulletTitlePosition");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(247, "Range Colors", new string[] { "Configuration" })]
        [ColorPaletteEditor(3)]
        public string[] RangeColors
        {
            // Unlike ColorPalette, this getter may return null when nothing was assigned.
            get { return rangeColors; }
            set
            {
                rangeColors = value;
                OnPropertyChanged("RangeColors");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(248, "Measure Colors", new string[] { "Configuration" })]
        [ColorPaletteEditor(4)]
        public string[] MeasureColors
        {
            get { return measureColors; }
            set
            {
                measureColors = value;
                OnPropertyChanged("MeasureColors");
            }
        }

        [DataMember]
        [PropertyHiddenByValue("IsBullet", true)]
        [PropertyClassification(249, "Marker Colors", new string[] { "Configuration" })]
        [ColorPaletteEditor(1)]
        public string[] MarkerColors
        {
            get { return markerColors; }
            set
            {
                markerColors = value;
                OnPropertyChanged("MarkerColors");
            }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(40, "Base Colors", new string[] { "Configuration" })]
        [ColorPaletteEditor]
        public string[] ColorPalette
        {
            // Never returns null: a null field yields a fresh empty array on each read, while the
            // setter still accepts and stores null.
            get { return colorPalette != null ? colorPalette : new string[] { }; }
            set
            {
                colorPalette = value;
                OnPropertyChanged("ColorPalette");
            }
        }

        [DataMember]
        [WritableValue]
        [NumberFormatEditor(true, true)]
        [PropertyClassification(10, "Label Format", new string[] { "Configuration", "Number Formats" })]
        public string LabelNumberFormat
        {
            // The value is stored as given, with no check that it is a usable composite format
            // string.
            get { return labelNumberFormat; }
            set
            {
                labelNumberFormat = value;
                OnPropertyChanged("LabelNumberFormat");
            }
        }

        [DataMember]
        [WritableValue]
        [NumberFormatEditor(true, true)]
        [PropertyClassification(10, "Tooltip Format", new string[] { "Configuration", "Number Formats" })]
        public string TooltipNumberFormat
        {
            get { return tooltipNumberFormat; }
            set
            {
                // Stored as given; the ChartConfiguration constructor overwrites the "{0:F2}"
                // default.
                tooltipNumberFormat = value;
                OnPropertyChanged("TooltipNumberFormat");
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Raises the event only when there are subscribers, synchronously with this object as
        /// sender. The name is passed through unchecked, so it must match a property name exactly
        /// for bindings to react.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
