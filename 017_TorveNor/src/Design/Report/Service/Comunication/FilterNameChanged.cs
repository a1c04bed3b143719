/*
 * Event payload for a filter name change, carrying the report and filter context ids and the
 * filter's name; unlike FilterPropertyChanged it names no property.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class FilterNameChanged : IPlatformEvent, ILocalPlatformEvent
    {

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public string FilterContextId { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
