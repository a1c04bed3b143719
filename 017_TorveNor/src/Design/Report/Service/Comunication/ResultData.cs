/*
 * Base result of running a report: rows, columns, paging figures, subtotal definitions, ordering
 * and aggregation output.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.SubcalcFields;
using NVelocity;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ResultData
    {

        
        [DataMember]
        public ReportRow[] Rows { get; set; }
        [DataMember]
        public ReportColumnInfo[] Columns { get; set; }
        [DataMember]
        public bool UsePaging { get; set; }
        [DataMember]
        public int RowsPerPage { get; set; }
        [DataMember]
        public int TotalRows { get; set; }
        [DataMember]
        public SubCalcFieldDefinition[] SubTotals { get; set; }
        [DataMember]
        public ORMResultOrder Order { get; set; }
        [DataMember]
        public string OrderByField { get; set; }
        [DataMember]
        public Output ReportAggregationData { get; set; }
        /// <summary>
        /// PagesCount, TotalRows and RowsPerPage are set independently; nothing here computes one
        /// from the others, so 95 rows at 20 per page does not by itself give 5 pages.
        /// </summary>
        [DataMember]
        public int PagesCount { get; set; }
        /// <summary>
        /// Arrays start empty instead of null, so Rows, Columns and SubTotals can be iterated
        /// without null checks unless a caller later assigns null.
        /// </summary>
        public ResultData()
        {
            Rows = new ReportRow[0];
            Columns = new ReportColumnInfo[0];
            SubTotals = new SubCalcFieldDefinition[0];
        }
    }
}
