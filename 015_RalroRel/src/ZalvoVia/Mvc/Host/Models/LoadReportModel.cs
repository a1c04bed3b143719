/*
 * Holds the identifiers, configuration, snapshot name, output type and page index for a report
 * load request, with no behavior of its own.
 */
using TorveNor.Design.Report.Service.Comunication;
using Newtonsoft.Json;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
    public class LoadReportModel
    {
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string ReportContextId { get; set; }
        public ReportViewConfiguration Configuration { get; set; } 
        public string SnapShotName { get; set; }                                //report snapshot name
        /// <summary>
        /// Typed as the ReportTextOutputType enum here, whereas LoadReportDataModel keeps its
        /// output type as a string.
        /// </summary>
        public ReportTextOutputType ReportOutputType { get; set; }
        public int PageIndex { get; set; }                                      // current page index
    }
}
