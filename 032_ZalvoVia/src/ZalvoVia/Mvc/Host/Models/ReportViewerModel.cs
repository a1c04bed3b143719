/*
 * Adds viewer setup to the inherited report identity: drill-down flag, data URL and post data,
 * default mode, selected views, grid columns and tree loading.
 */
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportViewerModel : ReportIdModel
    {
        public bool IsDrillDown { get; set; }
        public string ReportDataUrl { get; set; }
        public string DefaultMode { get; set; }
        public string[] SelectedReportViews { get; set; }
        public List<object> ReportColumnsForGrid { get; set; }
        public bool ShouldLoadTree { get; set; }
        public object PostData { get; set; }
    }
}
