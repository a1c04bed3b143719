using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Report.Service.Comunication
{
    /// <summary>
    /// Sent when a report's grouping changes, with both the old and the new grouped columns so the
    /// receiver can compare them.
    /// </summary>
    [DataContract]
    public class GroupedColumnChanged : IPlatformEvent
    {
        [DataMember]
        public string ReportContextId { get; set; }
        [DataMember]
        public string[] OldGroupedColumns { get; set; }
        [DataMember]
        public string[] NewGroupedColumns { get; set; }
    }
}
