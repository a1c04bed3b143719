using TorveNor.Design.Report;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    /// <summary>
    /// Paging and display state for a text report view; lower-case names are kept so bound values
    /// keep their keys.
    /// </summary>
    public class TextOutputModel
    {
        public string id { get; set; }
        public string outputMode { get; set; }
        public string reportId { get; set; }         // ReportId
        public string folderId { get; set; }         // FolderId
        public bool showActionBar { get; set; }
        public bool showCellActionBar { get; set; }
        public int minPrimaryActions { get; set; }
        public int minSecondaryActions { get; set; }
        public string instanceID { get; set; }
        public string reportViewContext { get; set; }     // Report View Context.
        public bool isDrill { get; set; }    // Used for drill down reports.
        public string searchString { get; set; }     // search terms, if any
        public int columnToDisplay { get; set; }     // Displayed Column
        public int pageIndex { get; set; }     // the current page number on the report.
        public int rowPerPage { get; set; }     // how many rows per page does this report have.
        public bool usePaging { get; set; }     // does the report use paging at all?
        public int groupNo { get; set; }       // the group number of the report.
        public bool useMatrixAsSource { get; set; }
        public string reportSearchKey { get; set; }
        public bool isDrillForTile { get; set; }
        public string tileType { get; set; }
        public string TileID { get; set; }
        public string NoDataMessage { get; set; }
        public string groupingFields { get; set; }
        public bool isDrillDownLoaded { get; set; }
        public string ChartAvailableSeriesNames { get; set; }
        public ChartType ChartType { get; set; }
    }
}
