/*
 * A report row for tree views that adds serialized leaf and expansion flags to the ReportRow data.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class HierarchicalViewRow : ReportRow
    {
        [DataMember]
        public bool IsLeaf { get; set; }
        [DataMember]
        public bool IsExpanded { get; set; }
    }
}
