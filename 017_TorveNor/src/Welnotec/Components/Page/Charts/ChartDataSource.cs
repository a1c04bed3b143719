/*
 * Serializable settings for where a chart's data comes from: a report or flow identifier, series
 * field definitions, a mode and a default series field, all five marked as data contract members.
 */
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace Welnotec.Components.Page.Charts
{
    [DataContract]
    public class ChartDataSource
    {
        [WritableValue]
        [DataMember]
        public string ReportId { get; set; }

        [WritableValue]
        [DataMember]
        public string FlowId { get; set; }

        [WritableValue]
        [DataMember]
        public SubCalcFieldDefinition[] Series { get; set; }

        /// <summary>
        /// Mode and DefaultSeries carry no WritableValue attribute, unlike ReportId, FlowId and
        /// Series.
        /// </summary>
        [DataMember]
        public ChartDataSourceMode Mode { get; set; }

        /// <summary>
        /// Flow/Report output field used to specify the series for the bubble chart.
        /// </summary>
        [DataMember]
        public string DefaultSeries { get; set; }
    }
}
