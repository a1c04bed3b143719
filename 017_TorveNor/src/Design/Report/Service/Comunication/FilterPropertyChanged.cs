/*
 * Event payload for a filter property change: the report and filter context ids and the name of
 * the property that changed, with no value included.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class FilterPropertyChanged : IPlatformEvent, ILocalPlatformEvent
    {

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public string FilterContextId { get; set; }

        [DataMember]
        public string PropertyName { get; set; }
    }
}
