/*
 * Event payload for one column property change: report and column context ids, the changed
 * property's name, and a title, each serialized as a data member.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class ColumnPropertyChanged : IPlatformEvent, ILocalPlatformEvent
    {

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public string ColumnContextId { get; set; }

        [DataMember]
        public string PropertyName { get; set; }

        [DataMember]
        public string Title { get; set; }
    }
}
