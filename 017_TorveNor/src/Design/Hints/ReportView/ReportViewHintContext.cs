/*
 * Serializable context holding a report view context id; ReportViewContext passes that id to
 * ReportViewService on each read, with no blank-id check.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;

namespace TorveNor.Design.Hints.ReportView
{
    [DataContract]
    public class ReportViewHintContext
    {
        [DataMember]
        public string ReportViewContextId { get; set; }

        public ReportViewContext ReportViewContext => ReportViewService.GetReportViewContextByContextId(ReportViewContextId);
    }
}
