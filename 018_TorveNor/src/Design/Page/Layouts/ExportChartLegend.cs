/*
 * Serializable export element that refers to one chart part through its ChartPartId identifier.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    [DataContract]
    public sealed class ExportChartLegend : ExportElement
    { 
        [DataMember]
        public string ChartPartId { get; set; }
    }
}
