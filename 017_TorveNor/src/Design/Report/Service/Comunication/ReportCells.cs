/*
 * Pairs a table template with an array of cell outputs, so both are serialized together in one
 * object.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportCells
    {
        [DataMember]
        public TableTemplate Template { get; set; }
        [DataMember]
        public ReportCellOutput[] Cells { get; set; }
    }
}
