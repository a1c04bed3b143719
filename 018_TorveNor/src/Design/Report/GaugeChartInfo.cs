/*
 * Chart settings for a gauge chart: a maximum value that starts at 100 and a switch that reverses
 * the low and high styles. The constructor fixes the chart type, turns off data browsing and
 * series editing, and uses totals. The two grouping options are overridden only to hide them from
 * the property editor, and their values still pass to the base.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.UserObjectInstances;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report
{
    [DataContract]
    [Writable]
    public class GaugeChartInfo : ChartInfo
    {
        /// <summary>
        /// reverseStyles is protected so derived classes can read it, while maximumValue is private
        /// and reached only through MaximumValue.
        /// </summary>
        protected bool reverseStyles = false;
        private double maximumValue = 100;

        public GaugeChartInfo()
        {
            ChartType = ChartType.Gauges;
            HideChartProperties = false;
            AllowDataBrowsing = false;
            EditChartSeries = false;
            UseTotals = true;
        }

        [PropertyHidden]
        public override int GroupsOverXCount
        {
            get { return base.GroupsOverXCount; }
            set { base.GroupsOverXCount = value; }
        }

        [PropertyHidden]
        public override bool PutAnyGroupOverXIntoOtherCategory
        {
            get { return base.PutAnyGroupOverXIntoOtherCategory; }
            set { base.PutAnyGroupOverXIntoOtherCategory = value; }
        }

        /// <summary>
        /// The value is stored as given and then announced; nothing here checks it against the
        /// data.
        /// </summary>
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
}
