/*
 * Holds viewer request settings on top of ReportIdModel as plain properties; ShouldLoadTree starts
 * false and the rest take their type defaults.
 */
using System;
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportViewerModel:ReportIdModel
    {
        public bool IsDrillDown { get; set; }
        public string ReportDataUrl { get; set; }
        public string DefaultMode { get; set; }
        public string[] SelectedReportViews { get; set; }
        public List<Object> ReportColumnsForGrid { get; set; }
        public bool ShouldLoadTree { get; set; } = false;
        public Object PostData { get; set; }
    }
}
