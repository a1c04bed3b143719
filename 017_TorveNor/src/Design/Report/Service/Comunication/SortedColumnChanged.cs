/*
 * Message for a sort change within a report context. It carries the sorted column lists from
 * before and after the change.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class SortedColumnChanged
    {
        [DataMember]
        public string ReportContextId { get; set; }
        [DataMember]
        public string[] OldSortedColumns { get; set; }
        [DataMember]
        public string[] NewSortedColumns { get; set; }
    }
}
