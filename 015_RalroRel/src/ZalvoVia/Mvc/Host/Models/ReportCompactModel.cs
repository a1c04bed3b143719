/*
 * Extends the shared report identifiers with a ReportViewerPart and the view state for one
 * request. That state covers the drill-down flag, the text output type, sort, group, filter and
 * column strings, filters as a DataPair array with selection parameters as one string,
 * tree-loading and reset flags, a page context id, a text filter and a page index.
 */
using System.Security.Claims;
using Welnotec.Components.Page.ReportViewer;
using TorveNor.ServiceLayer.Services.ContextData;


namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportCompactModel : ReportIdModel
    {
        public ReportViewerPart ReportViewerPart { get; set; }
        public bool IsDrillDown { get; set; }
        public ReportViews ReportTextOutputType { get; set; }
        public string SortBy { get; set; }
        public string GroupBy { get; set; }
        public string FilterBy { get; set; }
        public string Columns { get; set; }        
        public bool ShouldLoadTree { get; set; }
        public bool ResetConfiguration { get; set; }
        public DataPair[] SerializedFilters { get; set; }
        public string SerializedSelectionParameters { get; set; }
        public string PageContextId { get; set; }
        public string TextFilter { get; set; }
        public int PageIndex { get; set; }
    }
}
