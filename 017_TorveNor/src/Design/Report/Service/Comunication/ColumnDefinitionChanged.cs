/*
 * Event payload saying a column's definition changed, identified only by the report and column
 * context ids; the definition itself is not included.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class ColumnDefinitionChanged : IPlatformEvent, ILocalPlatformEvent
    {

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public string ColumnContextId { get; set; }
    }
}
