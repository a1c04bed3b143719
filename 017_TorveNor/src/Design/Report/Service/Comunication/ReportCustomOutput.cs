/*
 * Base type for one output row of a report, holding its folder id, actions, row colours, grouping
 * data, row id and selection parameters.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Service.Comunication
{
    /// <summary>
    /// The KnownType entries let DataContractSerializer read and write ReportTextOutput and
    /// ReportCellOutput wherever a member is declared as ReportCustomOutput.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ReportTextOutput))]
    [KnownType(typeof(ReportCellOutput))]
    public class ReportCustomOutput
    {
        [DataMember]
        public string FolderId { get; set; }
        [DataMember]
        public EntityReportAction[] Actions { get; set; }
        [DataMember]
        public ReportColors RowColors { get; set; }
        [DataMember]
        public DataPair[] GroupData { get; set; }
        [DataMember]
        public int RowId { get; set; }
        [DataMember]
        public DataPair[] SelectionParameters { get; set; }

    }
}
