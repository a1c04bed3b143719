/*
 * Event payload for a chart change; instead of a property name it carries the report's context id
 * and a complete ChartInfo for the chart.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class ChartPropertyChanged : IPlatformEvent, ILocalPlatformEvent
    {
        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public ChartInfo NewChartInfo { get; set; }

    }
}
