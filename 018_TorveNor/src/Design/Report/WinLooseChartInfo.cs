/*
 * Chart settings for a win/loss bar chart with a single threshold value. The setter stores the
 * threshold and raises a change notification, and the constructor sets the chart type to
 * WinLossBars.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.UserObjectInstances;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report
{
    [Writable]
    [DataContract]
    public class WinLooseChartInfo : ChartInfo
    {

        /// <summary>
        /// Protected so derived classes can read it; it starts at 0 until set.
        /// </summary>
        protected double thresholdValue;

        public WinLooseChartInfo()
        {
            ChartType = ChartType.WinLossBars;
        }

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
    }
}
