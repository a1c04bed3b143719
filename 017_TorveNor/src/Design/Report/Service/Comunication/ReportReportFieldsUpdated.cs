/*
 * Event payload saying a report's fields were updated; it carries only the report's context id,
 * not which fields.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public sealed class ReportReportFieldsUpdated : IPlatformEvent, ILocalPlatformEvent
    {

        [DataMember]
        public string ReportContextId { get; set; }
    }
}
