/*
 * Holds what is needed to open a report: report, folder and context ids, a view configuration, an
 * optional snapshot name, a typed text output type and a page index.
 */
using TorveNor.Design.Report.Service.Comunication;

namespace ZalvoVia.Mvc.Host.Models
{
    public class LoadReportModel
    {
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string ReportContextId { get; set; }
        public ReportViewConfiguration Configuration { get; set; }
        public string SnapShotName { get; set; }
        public ReportTextOutputType ReportOutputType { get; set; }
        public int PageIndex { get; set; }
    }
}
