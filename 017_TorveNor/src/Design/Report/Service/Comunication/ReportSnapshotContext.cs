/*
 * Result data that also identifies a report by id and one of its snapshots by name.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportSnapshotContext : ResultData
    {
        [DataMember]
        public string ReportId { get; set; }
        [DataMember]
        public string SnapshotName { get; set; }
    }
}
