/*
 * Event payload for deleted report filters that, besides the report's context id and an array of
 * filter strings, also carries column infos, ReportElementInfo filters and SQL text.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class ReportFiltersDeleted : IPlatformEvent, ILocalPlatformEvent
    {

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public string[] ReportFilters { get; set; }

        [DataMember]
        public ReportColumnInfo[] Columns { get; set; }

        [DataMember]
        public ReportElementInfo[] Filters { get; set; }

        [DataMember]
        public string SqlText { get; set; }
    }
}
