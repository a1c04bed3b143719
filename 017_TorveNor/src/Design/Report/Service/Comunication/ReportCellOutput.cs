/*
 * An output item for cell layouts: everything in ReportCustomOutput plus the cell's own data
 * pairs.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportCellOutput : ReportCustomOutput
    {
        [DataMember]
        public DataPair[] CellData { get; set; }
    }
}
