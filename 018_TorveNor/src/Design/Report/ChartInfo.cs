/*
 * Holds the editable settings of one report chart as a data contract whose properties raise
 * PropertyChanged. Most setters either go through ChangeProperty, which notifies only when the
 * value actually differs, or assign and notify directly. Derived values such as HasPie are
 * computed from stored fields and are notified together with the field they depend on.
 * BuildChartInfo is the factory that picks a subclass or a plain ChartInfo for each ChartType.
 * GetValidationIssues checks the title, the grouping count and the custom colors. Read and Save
 * carry only PieLabelPosition through the stream-based IWritable path.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace TorveNor.Design.Report
{
  /// <summary>
  /// The KnownType list lets a DataContract serializer accept these derived instances wherever a
  /// ChartInfo is declared, such as the values BuildChartInfo returns for Counter, Gauges or
  /// WinLossBars.
  /// </summary>
  [KnownType(typeof (CounterInfo))]
  [KnownType(typeof (CountersChartInfo))]
  [KnownType(typeof (CounterChartInfo))]
  [KnownType(typeof (GaugeChartInfo))]
  [KnownType(typeof (WinLooseChartInfo))]
  [KnownType(typeof (BulletsChartInfo))]
  [Writable]
  [DataContract]
  public class ChartInfo : RemoteEditableObject, INotifyPropertyChanged, IValidationSource, IWritable, IObjectComparisonDescriptor
  {
    /// <summary>
    /// These two category strings match the literals written out in the PropertyClassification
    /// attributes below.
    /// </summary>
    public const string ChartSettingsCategory = "Chart Settings";
    public const string ChartDataCategory = "Chart Data";
    /// <summary>
    /// Because of this initializer, a plain new ChartInfo() is a pie chart until ChartType is
    /// assigned.
    /// </summary>
    private ChartType chartType = ChartType.Pies;
    /// <summary>
    /// Backing store for FieldsDefinition; it may stay null, and the getter hides that from
    /// callers.
    /// </summary>
    private SubCalcFieldDefinition[] fields;
    private string legendName = "Legend";
    private string title;
    private bool hideChartPoperties;
    private bool showTitle;
    private bool allowDataBrowsing;
    private bool useMatrixAsSource;
    private bool editChartSeries;
    private bool rotateLabels = false;
    private double rotateLabelsAngle = 0.0d;
    private PieLabelPosition pieLabelPosition = PieLabelPosition.Inside;
    private bool elementsHaveBorder = false;
    /// <summary>
    /// Each instance gets its own DesignerColor object from this initializer, so charts never share
    /// one border color instance by default.
    /// </summary>
    private DesignerColor elementBorderColor = new DesignerColor() { ColorName = "Black" };
    private bool animatePieOnHover = true;
    private bool shortenLongLabels = false;
    private int maxLabelLength = 10;
    private bool showTooltip = false;
    private bool putAnyGroupsOverXIntoOtherCategory;
    private int groupsOverXCount;
    private ChartLegendPosition chartLegendPosition = ChartLegendPosition.Off;
    private bool pieIsDonut = false;
    private ChartLabelType chartLegendType = ChartLabelType.Name;
    private bool setMaximum = false;
    private bool setMinimum = false;
    /// <summary>
    /// This Decimal constructor builds zero with a scale of one, that is 0.0; minimum below starts
    /// at the same value.
    /// </summary>
    private Decimal maximum = new Decimal(0, 0, 0, false, (byte)1);
    private Decimal minimum = new Decimal(0, 0, 0, false, (byte)1);
    private bool useTotals;
    private bool canUseCustomColors;
    private bool useUserDefinedColors;
    /// <summary>
    /// Backing store for UserDefinedColors; each DataPair carries a Name and an OutputValue, both
    /// of which GetValidationIssues checks.
    /// </summary>
    private DataPair[] userDefinedColors;
    private ChartLabelType chartLabelType;
    private string id;

    /// <summary>
    /// Only editChartSeries and chartLabelType are set here, and every other default comes from the
    /// field initializers. For example, chartLabelType becomes NameAndValue while chartLegendType
    /// stays Name.
    /// </summary>
    public ChartInfo()
    {
      this.editChartSeries = true;
      this.chartLabelType = ChartLabelType.NameAndValue;
    }

    [WritableValue]
    [PropertyHidden]
    [DataMember]
    public string Id
    {
      get
      {
        // The id is created lazily on the first read when none is stored, so repeated reads return
        // the same value. Setting null or an empty string makes the next read generate a fresh
        // one.
        if (String.IsNullOrEmpty(this.id))
          this.id = Guid.NewGuid().ToString();
        return this.id;
      }
      set => this.id = value;
    }

    [WritableValue]
    [PropertyHidden]
    [DataMember]
    public ChartType ChartType
    {
      get => this.chartType;
      set
      {
        // The equality check stops repeat notifications when the same chart type is assigned
        // again.
        if (this.chartType == value)
          return;
        this.chartType = value;
        this.OnPropertyChanged(nameof (ChartType));
        // HasPie is computed from chartType and has no setter, so it must be notified here.
        // Without this, a binding on it would keep a stale value after switching, say, from Pies
        // to SimpleBars.
        this.OnPropertyChanged(nameof (HasPie));
      }
    }

    [PropertyHidden]
    public bool HasPie => this.chartType == ChartType.Pies || this.chartType == ChartType.Ring;

    [DataMember]
    [PropertyHiddenByValue("HasPie", true, false)]
    [PropertyClassification(10, "Pie Label Position", new string[] {"Chart Settings", "Pie Settings"})]
    public PieLabelPosition PieLabelPosition
    {
      get => this.pieLabelPosition;
      // ChangeProperty assigns and notifies only when the new value differs from the current one.
      set => this.ChangeProperty<PieLabelPosition>(ref this.pieLabelPosition, value, "PieLabelPosition");
    }

    [DataMember]
    [WritableValue]
    [PropertyHiddenByValue("HasPie", true, false)]
    [PropertyClassification(15, "Pie Slices Have Border", new string[] {"Chart Settings", "Pie Settings"})]
    public bool ElementsHaveBorder
    {
      get => this.elementsHaveBorder;
      set => this.ChangeProperty<bool>(ref this.elementsHaveBorder, value, "ElementsHaveBorder");
    }

    [WritableValue]
    [DataMember]
    [PropertyHiddenByValue("HasPie", true, false)]
    [PropertyHiddenByValue("ElementsHaveBorder", true, false)]
    [PropertyClassification(20, "Pie Slices Border Color", new string[] {"Chart Settings", "Pie Settings"})]
    public DesignerColor ElementsBorderColor
    {
      get => this.elementBorderColor;
      set => this.ChangeProperty<DesignerColor>(ref this.elementBorderColor, value, "PieBorderColor");
    }

    [WritableValue]
    [PropertyHiddenByValue("HasPie", true, false)]
    [DataMember]
    [PropertyClassification(30, "Animate On Hover", new string[] {"Chart Settings", "Pie Settings"})]
    public bool AnimatePieOnHover
    {
      get => this.animatePieOnHover;
      set => this.ChangeProperty<bool>(ref this.animatePieOnHover, value, "AnimatePieOnHover");
    }

    [DataMember]
    [PropertyHiddenByValue("HasPie", true, false)]
    [PropertyClassification(40, "Render as Donut", new string[] {"Chart Settings", "Pie Settings"})]
    [WritableValue]
    public bool PieIsDonut
    {
      get => this.pieIsDonut;
      set => this.ChangeProperty<bool>(ref this.pieIsDonut, value, "PieIsDonut");
    }

    [PropertyHiddenByValue("HasPie", true, false)]
    [PropertyClassification(50, "Legend Position", new string[] {"Chart Settings", "Pie Settings"})]
    [DataMember]
    [WritableValue]
    public ChartLegendPosition ChartLegendPosition
    {
      get => this.chartLegendPosition;
      set => this.ChangeProperty<ChartLegendPosition>(ref this.chartLegendPosition, value, "ChartLegendPosition");
    }

    [PropertyHiddenByValue("HasPie", true, false)]
    [PropertyHiddenByValue("ChartLegendPosition", ChartLegendPosition.Off, true)]
    [PropertyClassification(60, "Legend Type", new string[] {"Chart Settings", "Pie Settings"})]
    [DataMember]
    [WritableValue]
    public ChartLabelType ChartLegendType
    {
      get => this.chartLegendType;
      set => this.ChangeProperty<ChartLabelType>(ref this.chartLegendType, value, "ChartLegendType");
    }

    [PropertyHiddenByValue("HasPie", true, false)]
    [WritableValue]
    [PropertyClassification(70, "Show Tooltips", new string[] {"Chart Settings", "Pie Settings"})]
    [DataMember]
    public bool ShowTooltip
    {
      get => this.showTooltip;
      set => this.ChangeProperty<bool>(ref this.showTooltip, value, "ShowTooltip");
    }

    [PropertyHiddenByValue("HasPie", false, false)]
    [PropertyClassification(200, "Set Minimum Value", new string[] {"Chart Settings"})]
    [DataMember]
    [WritableValue]
    public bool SetMinimum
    {
      get => this.setMinimum;
      set => this.ChangeProperty<bool>(ref this.setMinimum, value, "SetMinimum");
    }

    [PropertyHiddenByValue("SetMinimum", true, false)]
    [PropertyHiddenByValue("HasPie", false, false)]
    [WritableValue]
    [PropertyClassification(210, "Minimum Value", new string[] {"Chart Settings"})]
    [DataMember]
    public Decimal MinimumBarsValue
    {
      get => this.minimum;
      set => this.ChangeProperty<Decimal>(ref this.minimum, value, "MinimumValue");
    }

    [PropertyClassification(220, "Set Maximum Value", new string[] {"Chart Settings"})]
    [PropertyHiddenByValue("HasPie", false, false)]
    [WritableValue]
    [DataMember]
    public bool SetMaximum
    {
      get => this.setMaximum;
      set => this.ChangeProperty<bool>(ref this.setMaximum, value, "SetMaximum");
    }

    [PropertyClassification(230, "Maximum Value", new string[] {"Chart Settings"})]
    [PropertyHiddenByValue("SetMaximum", true, false)]
    [WritableValue]
    [DataMember]
    [PropertyHiddenByValue("HasPie", false, false)]
    public Decimal MaximumBarsValue
    {
      get => this.maximum;
      set => this.ChangeProperty<Decimal>(ref this.maximum, value, "MaximumValue");
    }

    [PropertyClassification(310, "Change Label Orientation", new string[] {"Chart Settings"})]
    [PropertyHiddenByValue("ChartType", ChartType.WinLossBars, true)]
    [PropertyHiddenByValue("HasPie", false, false)]
    [PropertyHiddenByValue("ChartLabelType", ChartLabelType.None, true)]
    [DataMember]
    [WritableValue]
    public bool RotateLabels
    {
      get => this.rotateLabels;
      set => this.ChangeProperty<bool>(ref this.rotateLabels, value, "RotateLabels");
    }

    [PropertyHiddenByValue("ChartType", ChartType.WinLossBars, true)]
    [PropertyHiddenByValue("HasPie", false, false)]
    [PropertyHiddenByValue("ChartLabelType", ChartLabelType.None, true)]
    [PropertyHiddenByValue("RotateLabels", false, true)]
    [PropertyClassification(320, "Label Angle", new string[] {"Chart Settings"})]
    [WritableValue]
    [DataMember]
    public double RotateLabelsAngle
    {
      get => this.rotateLabelsAngle;
      set => this.ChangeProperty<double>(ref this.rotateLabelsAngle, value, "RotateLabelsAngle");
    }

    [PropertyClassification(10, "Shorten Long Axis Labels", new string[] {"Chart Settings", "HTML Settings"})]
    [DataMember]
    [WritableValue]
    public bool ShortenLongLabels
    {
      get => this.shortenLongLabels;
      set => this.ChangeProperty<bool>(ref this.shortenLongLabels, value, "ShortenLongLabels");
    }

    [DataMember]
    [PropertyClassification(20, "Maximum Label Length", new string[] {"Chart Settings", "HTML Settings"})]
    [PropertyHiddenByValue("ShortenLongLabels", true, false)]
    [WritableValue]
    public int MaxLabelLength
    {
      get => this.maxLabelLength;
      set => this.ChangeProperty<int>(ref this.maxLabelLength, value, "MaxLabelLength");
    }

    [DataMember]
    [WritableValue]
    [PropertyHidden]
    public bool UseMatrixAsSource
    {
      get => this.useMatrixAsSource;
      set
      {
        // Unlike the ChangeProperty setters and the compare-first setters of Title and LegendName,
        // this setter and the other plain setters below notify on every assignment, even when the
        // value is unchanged.
        this.useMatrixAsSource = value;
        this.OnPropertyChanged(nameof (UseMatrixAsSource));
      }
    }

    [PropertyHidden]
    [DataMember]
    [WritableValue]
    public bool EditChartSeries
    {
      get => this.editChartSeries;
      set
      {
        this.editChartSeries = value;
        this.OnPropertyChanged(nameof (EditChartSeries));
      }
    }

    [PropertyHidden]
    [DataMember]
    public SubCalcFieldDefinition[] AvailableSeries { get; set; }

    [PropertyClassification(0, "Series", new string[] {"Chart Data"})]
    [PropertyHiddenByValue("EditChartSeries", false, true)]
    [ChartSeriesEditor]
    [DataMember]
    [WritableValue]
    public SubCalcFieldDefinition[] FieldsDefinition
    {
      // A null backing array reads as a new empty array, so callers never see null. While fields
      // is null, each read returns a different array, and elements written into it are not kept.
      get => this.fields ?? new SubCalcFieldDefinition[0];
      set
      {
        this.fields = value;
        this.OnPropertyChanged(nameof (FieldsDefinition));
      }
    }

    [PropertyHidden]
    [WritableValue]
    [DataMember]
    public bool HideChartProperties
    {
      get => this.hideChartPoperties;
      set
      {
        this.hideChartPoperties = value;
        this.OnPropertyChanged(nameof (HideChartProperties));
      }
    }

    [DataMember]
    [PropertyClassification(0, "Title", new string[] {"Chart Settings"})]
    [WritableValue]
    public string Title
    {
      get => this.title;
      set
      {
        // Title compares before assigning, so setting the same string twice raises only one
        // notification.
        if (this.title == value)
          return;
        this.title = value;
        this.OnPropertyChanged(nameof (Title));
      }
    }

    [DataMember]
    [PropertyHiddenByValue("HideChartProperties", false, false)]
    [PropertyClassification(1, "Show Title", new string[] {"Chart Settings"})]
    [WritableValue]
    public bool ShowTitle
    {
      get => this.showTitle;
      set
      {
        this.showTitle = value;
        this.OnPropertyChanged(nameof (ShowTitle));
      }
    }

    [WritableValue]
    [PropertyClassification(2, "Chart Labels", new string[] {"Chart Settings"})]
    [DataMember]
    public ChartLabelType ChartLabelType
    {
      get => this.chartLabelType;
      set
      {
        this.chartLabelType = value;
        this.OnPropertyChanged(nameof (ChartLabelType));
      }
    }

    [WritableValue]
    [PropertyHiddenByValue("HideChartProperties", false, false)]
    [DataMember]
    [PropertyClassification(3, "Show data button", new string[] {"Chart Settings"})]
    public bool AllowDataBrowsing
    {
      get => this.allowDataBrowsing;
      set
      {
        this.allowDataBrowsing = value;
        this.OnPropertyChanged(nameof (AllowDataBrowsing));
      }
    }

    [WritableValue]
    [PropertyHiddenByValue("HideChartProperties", false, false)]
    [DataMember]
    [PropertyClassification(4, "Put any group over X into 'Other' category", new string[] {"Chart Settings"})]
    public virtual bool PutAnyGroupOverXIntoOtherCategory
    {
      get => this.putAnyGroupsOverXIntoOtherCategory;
      // Virtual, so a derived chart type can override it. GetValidationIssues reads it through the
      // property and therefore sees any override.
      set
      {
        this.putAnyGroupsOverXIntoOtherCategory = value;
        this.OnPropertyChanged(nameof (PutAnyGroupOverXIntoOtherCategory));
      }
    }

    [PropertyHiddenByValue("HideChartProperties", false, false)]
    [DataMember]
    [WritableValue]
    [PropertyClassification(5, "Over X value", new string[] {"Chart Settings"})]
    [PropertyHiddenByValue("PutAnyGroupOverXIntoOtherCategory", false, true)]
    public virtual int GroupsOverXCount
    {
      get => this.groupsOverXCount;
      // Virtual like the flag above, and likewise read through the property by the validation.
      set
      {
        this.groupsOverXCount = value;
        this.OnPropertyChanged(nameof (GroupsOverXCount));
      }
    }

    [DataMember]
    [WritableValue]
    [PropertyHidden]
    public string LegendName
    {
      get => this.legendName;
      set
      {
        if (this.legendName == value)
          return;
        this.legendName = value;
        this.OnPropertyChanged(nameof (LegendName));
      }
    }

    [WritableValue]
    [PropertyHidden]
    [DataMember]
    public bool UseTotals
    {
      get => this.useTotals;
      set
      {
        this.useTotals = value;
        this.OnPropertyChanged(nameof (UseTotals));
      }
    }

    [PropertyHidden]
    [WritableValue]
    [DataMember]
    public bool CanUseCustomColors
    {
      get => this.canUseCustomColors;
      set
      {
        this.canUseCustomColors = value;
        this.OnPropertyChanged(nameof (CanUseCustomColors));
      }
    }

    [DataMember]
    [PropertyHiddenByValue("CanUseCustomColors", false, true)]
    [WritableValue]
    [PropertyClassification(20, "Use Custom Colors", new string[] {"Chart Settings"})]
    public bool UseUserDefinedColors
    {
      get => this.useUserDefinedColors;
      set
      {
        this.useUserDefinedColors = value;
        this.OnPropertyChanged(nameof (UseUserDefinedColors));
      }
    }

    [PropertyHiddenByValue("UseUserDefinedColors", false, true)]
    [PropertyClassification(21, "User Defined Colors", new string[] {"Chart Settings"})]
    [WritableValue]
    [UserDefinedColorsEditor]
    [DataMember]
    public DataPair[] UserDefinedColors
    {
      // As with FieldsDefinition, null reads as a fresh empty array. GetValidationIssues reads the
      // backing field instead of this property.
      get => this.userDefinedColors ?? new DataPair[0];
      set
      {
        this.userDefinedColors = value;
        this.OnPropertyChanged(nameof (UserDefinedColors));
      }
    }

    [DataMember]
    [PropertyHidden]
    public bool IsUserDefined { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      // Returns quietly when no handler is attached, which includes instances still inside an
      // object initializer such as those in BuildChartInfo.
      if (this.PropertyChanged == null)
        return;
      this.PropertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns whether the value changed, so callers can react. A null propertyNames array is
    /// treated as empty, and the stored value still changes.
    /// </summary>
    protected bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
    {
      // Static object.Equals tolerates null on either side and uses the value's own Equals. For
      // example, assigning 2.0 where 2.0 is stored returns false without notifying.
      if (Equals((object) property, (object) value))
        return false;
      property = value;
      // Each name is raised in the order given; LabelBehavior in CounterInfo passes two names so
      // that the derived HasLabelWidth is refreshed with it.
      foreach (string propertyName in propertyNames ?? new string[0])
        this.OnPropertyChanged(propertyName);
      return true;
    }

    /// <summary>
    /// Collects every problem rather than stopping at the first, and returns an empty array when
    /// nothing is found.
    /// </summary>
    public ValidationIssue[] GetValidationIssues()
    {
      List<ValidationIssue> validationIssueList = new List<ValidationIssue>();
      if (string.IsNullOrEmpty(this.Title))
        validationIssueList.Add(new ValidationIssue((object) this, "You must specify a title", (string) null, BreakLevel.Fatal, "Title"));
      // The count is checked only while grouping is on, so a zero count with the option off
      // passes. With the option on and GroupsOverXCount 0, one Fatal issue is added.
      if (this.PutAnyGroupOverXIntoOtherCategory && this.GroupsOverXCount <= 0)
        validationIssueList.Add(new ValidationIssue((object) this, "Number of groups must be greater than 0", (string) null, BreakLevel.Fatal, "GroupsOverXCount"));
      // Reads the backing field, not the UserDefinedColors property.
      if (!ArrayUtilities.IsEmpty(this.userDefinedColors))
      {
        for (int index = 0; index < this.userDefinedColors.Length; ++index)
        {
          DataPair userDefinedColor = this.userDefinedColors[index];
          // At most one warning is added per entry, and a missing name takes precedence over a
          // missing color. For a first entry with an empty Name and a second named A with no
          // OutputValue, the messages are for item 1 (the index shown one-based) and for A.
          if (string.IsNullOrEmpty(userDefinedColor.Name))
            validationIssueList.Add(new ValidationIssue((object) this, string.Format("Value for item {0} is not be defined", (object) (index + 1)), (string) null, BreakLevel.Warning, "UserDefinedColors"));
          else if (userDefinedColor.OutputValue == null)
            validationIssueList.Add(new ValidationIssue((object) this, string.Format("Color for {0} is not defined", (object) userDefinedColor.Name), (string) null, BreakLevel.Warning, "UserDefinedColors"));
        }
      }
      return validationIssueList.ToArray();
    }

    public static ChartInfo BuildChartInfo(ChartType chartType)
    {
      // Counter, Counters, Gauges, Bullet and WinLossBars map to subclasses, and ChartType is not
      // set for them here. The bar and pie types get a plain ChartInfo with CanUseCustomColors on,
      // and any other type gets a plain ChartInfo with custom colors left off.
      switch (chartType)
      {
        case ChartType.Counter:
          return (ChartInfo) new CounterChartInfo();
        case ChartType.Counters:
          return (ChartInfo) new CountersChartInfo();
        case ChartType.Gauges:
          return (ChartInfo) new GaugeChartInfo();
        case ChartType.Bullet:
          return (ChartInfo) new BulletsChartInfo();
        case ChartType.SimpleBars:
          // The initializer goes through the ChartType setter; nothing is subscribed yet, so its
          // notifications reach no handler.
          return new ChartInfo()
          {
            ChartType = chartType,
            CanUseCustomColors = true
          };
        case ChartType.MixedBars:
          return new ChartInfo()
          {
            ChartType = chartType,
            CanUseCustomColors = true
          };
        case ChartType.StackedBars:
          return new ChartInfo()
          {
            ChartType = chartType,
            CanUseCustomColors = true
          };
        // Ring shares the Pies branch; both make HasPie true.
        case ChartType.Pies:
        case ChartType.Ring:
          return new ChartInfo()
          {
            ChartType = chartType,
            CanUseCustomColors = true
          };
        case ChartType.WinLossBars:
          return (ChartInfo) new WinLooseChartInfo();
        default:
          return new ChartInfo() { ChartType = chartType };
      }
    }

    public static ChartInfo BuildChartInfo(ChartType chartType, SubCalcFieldDefinition[] availableSeries)
    {
      // Builds through the single-argument overload, so subclass choice and custom-color defaults
      // are identical, then attaches the series list exactly as given.
      ChartInfo chartInfo = ChartInfo.BuildChartInfo(chartType);
      chartInfo.AvailableSeries = availableSeries;
      return chartInfo;
    }

    public void Read(ReadStream stream)
    {
      // When the key is absent, the current value is kept, which on a new instance is Inside.
      if (!stream.ContainsValue("PieLabelPosition"))
        return;
      // Assigns through the property, so a stored value that differs raises PropertyChanged.
      this.PieLabelPosition = stream.GetValue<PieLabelPosition>("PieLabelPosition");
    }

    /// <summary>
    /// Writes only the pie label position, under the same single key that Read looks for.
    /// </summary>
    public void Save(WriteStream stream) => stream.Add("PieLabelPosition", (object) this.pieLabelPosition);

    /// <summary>
    /// A null title gives "Chart " plus the type name, e.g. "Chart Pies"; a title of "Sales" with
    /// Ring gives "Sales Ring".
    /// </summary>
    public string Descriptor => this.Title == null ? "Chart " + (object) this.ChartType : this.Title + " " + (object) this.ChartType;
  }
}
