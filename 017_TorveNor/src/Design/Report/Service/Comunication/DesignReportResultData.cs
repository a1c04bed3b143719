/*
 * Result sent to the report designer: everything a viewed report carries through
 * ViewReportResultData and ResultData (rows, columns, paging, charts, snapshot settings), plus
 * design data such as the SQL text, validation info, name and description, API and run-step
 * generation settings, inline fields, matrix definition, cell template and group levels.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using NVelocity;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class DesignReportResultData : ViewReportResultData
    {
        [DataMember]
        public string SQLText { get; set; }

        [DataMember]
        public ReportValidationInfo Validation { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool GenerateRunApi { get; set; }
        [DataMember]
        public string GeneratedReportApiName { get; set; }

        [DataMember]
        public bool GenerateRunStep { get; set; }
        [DataMember]
        public bool SpecifyOutputTypeName { get; set; }
        [DataMember]
        public string GeneratedDataTypeName { get; set; }
        [DataMember]
        public ReportFieldInfo[] InlineFields { get; set; }

        [DataMember]
        public MatrixDefinition MatrixDefinition { get; set; }

        [DataMember]
        public TableTemplate CellTemplate { get; set; }

        [DataMember]
        public ReportGroupLevelInfo[] GroupLevelInfo { get; set; }

        [DataMember]
        public bool UseMainGroupingInTextViews { get; set; }

        [DataMember]
        public bool UseAggregationsInTextViews { get; set; }

        /// <summary>
        /// Adds no setup of its own; the base constructors still run and leave Rows, Columns,
        /// SubTotals, ClientGroupBy and Charts as empty arrays rather than null.
        /// </summary>
        public DesignReportResultData()
        {
        }
    }
}
