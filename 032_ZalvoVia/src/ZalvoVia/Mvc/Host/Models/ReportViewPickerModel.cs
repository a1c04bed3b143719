/*
 * Plain data holders for the report picker: a tree model with the folder, report and component ids
 * and display switches, placed next to the tree's reports and the user's favourite reports.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportViewPickerModel
    {
        public ReportViewerTreeModel ReportViewerTreeModel { get; set; }
        public ReportForTree[] ReportsForTree { get; set; }
        public FavoriteReportsModel[] FavoriteReportsModel { get; set; }
    }
    public class FavoriteReportsModel
    {
        public string ReportId { get; set; }
        public string ReportName { get; set; }
    }

    /// <summary>
    /// Bundles one tree entry with the favourites list and a flag that controls whether the
    /// favourite icon is shown.
    /// </summary>
    public class ReportForTreeWithFavoriteReports
    {
        public ReportForTree ReportForTree { get; set; }
        public FavoriteReportsModel[] FavoriteReportsModel { get; set; }
        public bool IsShowFavoriteIcon { get; set; }
    }
    public class ReportViewerTreeModel
    {
        public string InstanceId { get; set; }
        public string DefaultReportId { get; set; }
        public string DefaultFolderId { get; set; }
        public string CurrentFolderId { get; set; }
        public string ComponentId { get; set; }
        /// <summary>
        /// A field rather than a property, set to "Grid" in every new instance until a caller
        /// replaces it.
        /// </summary>
        public string OutputOption = "Grid";
        public string DisplayViewType { get; set; }
        public string SelectedPickerReportSource { get; set; }
        public string SelectedReportId { get; set; }
        public string RooltFolderLabel { get; set; }
        public bool HideHeader { get; set; }
        public bool ShowDefaultReportList { get; set; }
        public bool ShowHeaderRightSide { get; set; }
        public bool AllowReportSelection { get; set; }

        public bool ShowFavouriteIconButton { get; set; }
    }
}
