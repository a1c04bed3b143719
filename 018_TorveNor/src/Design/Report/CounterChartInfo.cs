/*
 * Chart settings for a single-counter chart, built on CounterInfo and using the inherited
 * historicalValueMode and historicalValue fields. The constructor fixes the chart type, turns off
 * data browsing and series editing, uses totals and starts with no historical value.
 * HistoricalValueMode controls which historical input the editor offers. HistoricalValue carries a
 * PropertyHiddenByValue rule tied to ByValue, and HistoricalValueSource carries one tied to
 * ByReport.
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
    public class CounterChartInfo : CounterInfo
    {
        /// <summary>
        /// Assigns historicalValueMode through the field rather than the property, so no change
        /// notification is raised during construction.
        /// </summary>
        public CounterChartInfo()
        {
            ChartType = ChartType.Counter;
            HideChartProperties = false;
            AllowDataBrowsing = false;
            historicalValueMode = HistoricalValueMode.NotUsed;
            EditChartSeries = false;
            UseTotals = true;
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(7, "Show Trend Arrow", new string[] { "Chart Settings" })]
        public HistoricalValueMode HistoricalValueMode
        {
            get { return historicalValueMode; }
            set
            {
                historicalValueMode = value;
                OnPropertyChanged("HistoricalValueMode");
            }
        }

        [WritableValue]
        [DataMember]
        [PropertyClassification(8, "Historical Value", new string[] { "Chart Settings" })]
        [PropertyHiddenByValue("HistoricalValueMode", HistoricalValueMode.ByValue, false)]
        public double HistoricalValue
        {
            get { return historicalValue; }
            set
            {
                historicalValue = value;
                OnPropertyChanged("HistoricalValue");
            }
        }

        /// <summary>
        /// Unlike the other settings, this is an auto-property and raises no change notification
        /// when set.
        /// </summary>
        [WritableValue]
        [DataMember]
        [PropertyClassification(9, "Historical Report", new string[] { "Chart Settings" })]
        [PropertyHiddenByValue("HistoricalValueMode", HistoricalValueMode.ByReport, false)]
        [ReportPickerEditor]
        public string HistoricalValueSource { get; set; }

        /// <summary>
        /// Overridden only to hide the option from the property editor; reads and writes pass
        /// straight to the base.
        /// </summary>
        [PropertyHidden]
        public override bool PutAnyGroupOverXIntoOtherCategory
        {
            get { return base.PutAnyGroupOverXIntoOtherCategory; }
            set { base.PutAnyGroupOverXIntoOtherCategory = value; }
        }

        /// <summary>
        /// Hidden from the editor in the same way, with values passed through to the base
        /// unchanged.
        /// </summary>
        [PropertyHidden]
        public override int GroupsOverXCount
        {
            get { return base.GroupsOverXCount; }
            set { base.GroupsOverXCount = value; }
        }

    }
}
