/*
 * Carries the parameters of a report-data load as plain settable properties with no logic of its
 * own, on top of what ReportIdModel holds. Search, sort, group and filter arrive as strings,
 * paging and display limits as integers, and a typed ReportViewConfiguration travels alongside
 * them.
 */
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using Newtonsoft.Json;
using System;

namespace ZalvoVia.Mvc.Host.Models
{
    public class LoadReportDataModel:ReportIdModel
    {
        public String SearchKey { get; set; }
        public String SortBy { get; set; }
        public String GroupBy { get; set; }
        public String FilterBy { get; set; }
        public String ReportOutputType { get; set; }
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
        public int MinPrimaryActions { get; set; }
        public int DisplayColumns { get; set; }
        public int MinSecondaryActions { get; set; }
        public string InitialData { get; set; }
        /// <summary>
        /// Unlike the string fields above, this is a full configuration object, and it stays null
        /// unless the caller sets it.
        /// </summary>
        public ReportViewConfiguration Configuration { get; set; }  
    }
}
