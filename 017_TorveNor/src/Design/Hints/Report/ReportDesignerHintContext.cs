/*
 * Serializable context holding a report context id; ReportDefinition loads the report through
 * ReportHelper on each read, or gives null for a blank id.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Utils;

namespace TorveNor.Design.Hints.Report
{
    [DataContract]
    public class ReportDesignerHintContext
    {
        [DataMember]
        public string ReportContextId { get; set; }

        public ReportDefinition ReportDefinition
            => string.IsNullOrWhiteSpace(ReportContextId) ? null : ReportHelper.GetReport(ReportContextId);
    }
}
