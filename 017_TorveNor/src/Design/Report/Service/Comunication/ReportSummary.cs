/*
 * Two serialized counts for a report: its total row count and a historical value.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportSummary
    {

        [DataMember]
        public int TotalRows { get; set; }

        [DataMember]
        public int HistoricalValue { get; set; }

    }
}
