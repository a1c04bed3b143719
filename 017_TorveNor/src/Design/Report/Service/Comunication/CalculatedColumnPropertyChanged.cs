/*
 * Event payload for a calculated column property change, carrying the report's context id, the
 * object's context id and a title, all three serialized as data members.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class CalculatedColumnPropertyChanged : IPlatformEvent, ILocalPlatformEvent
    {
        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public string ObjectContextId { get; set; }

        [DataMember]
        public string Title { get; set; }
    }
}
