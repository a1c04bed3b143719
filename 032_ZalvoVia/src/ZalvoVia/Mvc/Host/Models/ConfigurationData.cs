/*
 * Carries the settings for a folder and report view as plain properties with no logic. These
 * include the default and current folder ids, the default report id, and flags for folder default
 * reports, favorites and snapshots. It also holds an optional From/To date pair, the selected node
 * label, the report type and whether to show an all-folders node.
 */
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Helpers;
using System;
using System.Web;
using TorveNor.Design.Report.Service.Comunication;
using NorbeTix.UI.Utilities;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ConfigurationData
    {
        public string DefaultFolderId { get; set; }
        public string CurrentFolderId { get; set; }
        public string DefaultReportId { get; set; }
        public bool IncludeFolderDefaultReports { get; set; }
        public bool IncludeFavorites { get; set; }
        public bool IncludeSnapshots { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
        public string SelectedNodeLabel { get; set; }
        public ReportType ReportType { get; set; }
        public bool ShowAllFolderNode { get; set; }
    }
}
