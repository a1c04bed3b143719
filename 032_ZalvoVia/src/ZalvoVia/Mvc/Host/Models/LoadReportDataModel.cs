/*
 * Holds one request to load or refresh report data: search, sort, group and filter text, the
 * output type as a string, a page index, display and update flags, the no-data message and its CSS
 * class, and a view configuration, added to the report identity inherited from ReportIdModel.
 */
using TorveNor.Design.Report.Service.Comunication;

namespace ZalvoVia.Mvc.Host.Models
{
    public class LoadReportDataModel : ReportIdModel
    {
        public string SearchKey { get; set; }
        public string SortBy { get; set; }
        public string GroupBy { get; set; }
        public string FilterBy { get; set; }
        public string ReportOutputType { get; set; }
        public bool IsDrillDown { get; set; }
        public int PageIndex { get; set; }
        public bool ShowActionBar { get; set; }
        public bool IsUpdateReport { get; set; }
        public bool IsRefresh { get; set; }
        public int TextGroupNo { get; set; }
        public int NumberOfColumnsInBlurb { get; set; }
        public string NoDataMessage { get; set; }

        public string NoDataMessageCssClass { get; set; }
        public bool IsUpdateMatrixOutput { get; set; }
        public ReportViewConfiguration Configuration { get; set; }
    }
}
