/*
 * Extends ChartInfo with counter thresholds, a style-reversal flag and label sizing settings, all
 * of them data-contract members that notify on change. The low, normal and high values and the
 * reversal flag notify on every assignment. LabelBehavior goes through ChangeProperty and also
 * refreshes the derived HasLabelWidth.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
  [Writable]
  [DataContract]
  public class CounterInfo : ChartInfo
  {
    public const string HistoricalSettingsCategory = "Show Trend Arrow";
    /// <summary>
    /// These fields are protected, so derived types can read and set them directly. Such direct
    /// writes skip the change notifications the properties raise.
    /// </summary>
    protected HistoricalValueMode historicalValueMode;
    protected double historicalValue;
    protected double lowValue;
    protected double normalValue;
    protected double highValue;
    protected bool reverseStyles = false;
    private CounterChartLabelBehavior labelBehavior = CounterChartLabelBehavior.Standard;
    /// <summary>
    /// This default width is kept even while HasLabelWidth is false.
    /// </summary>
    private double labelWidth = 106.0;

    [WritableValue]
    [PropertyClassification(4, "Low value", new string[] {"Chart Settings"})]
    [DataMember]
    public double LowValue
    {
      get => this.lowValue;
      set
      {
        this.lowValue = value;
        this.OnPropertyChanged(nameof (LowValue));
      }
    }

    [DataMember]
    [WritableValue]
    [PropertyClassification(5, "Normal value", new string[] {"Chart Settings"})]
    public double NormalValue
    {
      get => this.normalValue;
      set
      {
        this.normalValue = value;
        this.OnPropertyChanged(nameof (NormalValue));
      }
    }

    [PropertyClassification(6, "High value", new string[] {"Chart Settings"})]
    [DataMember]
    [WritableValue]
    public double HighValue
    {
      get => this.highValue;
      set
      {
        this.highValue = value;
        this.OnPropertyChanged(nameof (HighValue));
      }
    }

    [DataMember]
    [WritableValue]
    [PropertyClassification(7, "Reverse Low/High Style", new string[] {"Chart Settings"})]
    public bool ReverseLowAndHighStyles
    {
      get => this.reverseStyles;
      set
      {
        this.reverseStyles = value;
        this.OnPropertyChanged(nameof (ReverseLowAndHighStyles));
      }
    }

    [WritableValue]
    [PropertyClassification(10, "Label Behaviour", new string[] {"Behavior"})]
    [DataMember]
    public CounterChartLabelBehavior LabelBehavior
    {
      get => this.labelBehavior;
      // Passing both names keeps HasLabelWidth in step. Changing from Standard to Wrap raises
      // LabelBehavior, then HasLabelWidth, while assigning the same behavior raises neither.
      set => this.ChangeProperty<CounterChartLabelBehavior>(ref this.labelBehavior, value, "LabelBehavior", "HasLabelWidth");
    }

    [PropertyHidden]
    public bool HasLabelWidth => this.labelBehavior == CounterChartLabelBehavior.Wrap || this.labelBehavior == CounterChartLabelBehavior.Clip;

    /// <summary>
    /// Like the other properties here, it has a DataMember, so DataContract serialization carries
    /// it.
    /// </summary>
    [PropertyClassification(20, "Label Max Width", new string[] {"Behavior"})]
    [DataMember]
    [WritableValue]
    [PropertyHiddenByValue("HasLabelWidth", true, false)]
    public double LabelWidth
    {
      get => this.labelWidth;
      set => this.ChangeProperty<double>(ref this.labelWidth, value, "LabelWidth");
    }
  }
}
