/*
 * A report tree node that also describes a chart source, adding series definitions and a matrix
 * flag to what ReportForTree holds.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Report.SubcalcFields;
namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ChartSourceForTree: ReportForTree
    {
        [DataMember]
        public SubCalcFieldDefinition[] Series { get; set; }

        [DataMember]
        public bool UseMatrix { get; set; }

        public ChartSourceForTree() { }
    }
}
