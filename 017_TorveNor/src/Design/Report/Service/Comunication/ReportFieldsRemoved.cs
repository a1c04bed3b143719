/*
 * Event payload listing fields removed from one data source of a report, given both as field names
 * and as field context ids in two separate arrays.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class ReportFieldsRemoved : IPlatformEvent, ILocalPlatformEvent
    {

        [DataMember]
        public string ReportContextId { get; set; }

        [DataMember]
        public string DataSource { get; set; }

        [DataMember]
        public string[] FieldsName{ get; set; }

        [DataMember]
        public string[] FieldsContextId{ get; set; }
    }
}
