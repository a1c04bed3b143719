/*
 * Event payload announcing a chart added to a report: the report's context id plus the full
 * ChartInfo of the new chart.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class ChartAdded : IPlatformEvent, ILocalPlatformEvent
    {
        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public ChartInfo ChartInfo { get; set; }
    }
}
