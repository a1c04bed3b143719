/*
 * Chart settings for a multi-counter chart built on CounterInfo. Its editor shows a
 * UseHistoricalValue checkbox in place of the historical mode. True maps to ByValue and false maps
 * to NotUsed, and HistoricalValue is shown or hidden by that checkbox.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.UserObjectInstances;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Report
{
    [Writable]
    [DataContract]
    public class CountersChartInfo : CounterInfo
    {
        /// <summary>
        /// Custom colours are allowed for this chart kind. The mode is set through the field, so no
        /// notification fires during construction.
        /// </summary>
        public CountersChartInfo()
        {
            ChartType = ChartType.Counters;
            HideChartProperties = false;
            AllowDataBrowsing = false;
            historicalValueMode = HistoricalValueMode.NotUsed;
            CanUseCustomColors = true; 
        }

        /// <summary>
        /// Hidden from the editor but still serialized, next to the derived UseHistoricalValue
        /// flag.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyHidden]
        public HistoricalValueMode HistoricalValueMode
        {
            get { return historicalValueMode; }
            set
            {
                historicalValueMode = value;
                OnPropertyChanged("HistoricalValueMode");
            }
        }

        /// <summary>
        /// Derived from HistoricalValueMode. Setting it to true gives ByValue, and reading it back
        /// after the mode is set to ByReport gives false. Setting it raises notifications for both
        /// the mode and this property.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(7, "Show Trend Arrow", new string[] { "Chart Settings" })]
        public bool UseHistoricalValue
        {
            get { return HistoricalValueMode == HistoricalValueMode.ByValue; }
            set
            {
                HistoricalValueMode = value ? HistoricalValueMode.ByValue : HistoricalValueMode.NotUsed;
                OnPropertyChanged("UseHistoricalValue");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(8, "Historical Value", new string[] { "Chart Settings" })]
        [PropertyHiddenByValue( "UseHistoricalValue", false, true ) ]
        public double HistoricalValue
        {
            get { return historicalValue; }
            set
            {
                historicalValue = value;
                OnPropertyChanged("HistoricalValue");
            }
        }
    }
}
