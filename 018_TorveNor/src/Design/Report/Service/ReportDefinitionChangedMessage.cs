/*
 * Platform event announcing that a report definition changed, identified by report and report
 * context. Two events can merge when their ReportId values are equal. MergeInto changes neither
 * event, so merged events keep their own ReportContextId.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report.Service
{
    [DataContract]
    public class ReportDefinitionChangedMessage : IMergeableEvent, IPlatformEvent
    {

        public ReportDefinitionChangedMessage()
        {
        }


        [DataMember]
        public string ReportId { get; set; }
        [DataMember]
        public string ReportContextId { get; set; }


        public static string ReportContextChangeEventId = "ReportContextEvent";

        public bool CanMergeInto(IMergeableEvent ev)
        {
            // Matches on ReportId alone, so messages for different contexts of one report merge,
            // and two null ReportIds also match each other.
            return ev is ReportDefinitionChangedMessage && (ev as ReportDefinitionChangedMessage).ReportId == this.ReportId;
        }

        public void MergeInto(IMergeableEvent ev)
        {
        }
    }
}
