/*
 * Flattens a ReportViewCommonModel into one options object for the report grid. It collects the
 * context id, paging, sizes, drill-down state, data URL, grid settings, the default grouping,
 * sorting and filtering, and the action filtering taken from the viewer part. The text filter and
 * each default filter pass through the script-tag encoder before being stored. A null model leaves
 * every property at its type default.
 */
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Report.Service.Comunication;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Controls.ReportDesigner;
using System;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportContextOptions
    {
        public ReportContextOptions(ReportViewCommonModel reportViewCommonModel)
        {
            // Without a model nothing is copied, so RowsPerPage stays 0 rather than taking the 500
            // default below.
            if (reportViewCommonModel != null)
            {
            TextFilter = Helpers.Helpers.EncodeScriptTag(reportViewCommonModel?.ReportContextInfo.Configuration?.TextFilter);
            // Falls back to 500 rows when the context has no page size; for example, null gives
            // 500 while 50 stays 50.
            RowsPerPage = reportViewCommonModel.ReportContextInfo.RowsPerPage ?? 500;
            ContextId = reportViewCommonModel.ReportContextInfo.ReportViewContext.ContextId;
            // The constructor sets false here; only a later assignment can make the grid editable.
            IsEditable = false;
            ActionHeight = reportViewCommonModel.ReportContextInfo.Configuration.ActionHeight;
            previewWidth = reportViewCommonModel.ReportContextInfo.Configuration.PreviewWidth;
            PreviewHeight = reportViewCommonModel.ReportContextInfo.Configuration.PreviewHeight;
            HasSubTotals = reportViewCommonModel.ReportContextInfo.ReportViewContext.HasSubTotals;
            IsDrillDown = reportViewCommonModel.ReportViewerModel.IsDrillDown;
            ReportDataUrl = reportViewCommonModel.ReportViewerModel.ReportDataUrl;
            PostData = reportViewCommonModel.ReportViewerModel.PostData;
            ReportGridSettings = reportViewCommonModel.ReportGridSettings;
            ReportViewerPart = reportViewCommonModel.ReportViewerPart;

                // The configuration model is optional; when it is missing, the default grouping,
                // sorting, filtering, columns and runtime filters stay null.
                if (reportViewCommonModel.ReportViewConfigurationModel != null)
                {
                    DefaultGrouping = reportViewCommonModel.ReportViewConfigurationModel.DefaultGrouping;
                    DefaultSorting = reportViewCommonModel.ReportViewConfigurationModel.DefaultSorting;
                    // Each filter string is encoded on its own; a null list stays null instead of
                    // becoming empty.
                    DefaultFiltering = reportViewCommonModel.ReportViewConfigurationModel.DefaultFiltering?.Select(t => Helpers.Helpers.EncodeScriptTag(t))?.ToArray();
                    Columns = reportViewCommonModel.ReportViewConfigurationModel.Columns;
                    ColumnRuntimeFilters = reportViewCommonModel.ReportViewConfigurationModel.ColumnRuntimeFilters;
                }
            

            // added for report action support.
            FilterActions = reportViewCommonModel.ReportViewerPart.FilterActions;
            // These action settings come from the viewer part, not from the context, so the part
            // decides which action names and categories are shown and how grid links navigate.
            FilterActionByName = reportViewCommonModel.ReportViewerPart.FilterActionsByName;
            ActionCategoriesToShow = reportViewCommonModel.ReportViewerPart.ActionCategoriesToShow;
            ActionNamesToShow = reportViewCommonModel.ReportViewerPart.ActionNamesToShow;
            GridModeNavigateBehavior = reportViewCommonModel.ReportViewerPart.GridModeNavigateBehavior;
            GridModelShowLinkOnHover = reportViewCommonModel.ReportViewerPart.GridModeShowLinkOnHover;
            ReportId = reportViewCommonModel.ReportContextInfo.ReportId;
            FolderId = reportViewCommonModel.ReportContextInfo.FolderId;
            }
        }
        public bool GridModelShowLinkOnHover { get; set; }
        public NavigateBehavior GridModeNavigateBehavior { get; set; }
        public string[] ActionNamesToShow { get; set; }
        public string[] ActionCategoriesToShow { get; set; }
        public bool FilterActionByName { get; set; }
        public bool FilterActions { get; set; }
        public string TextFilter { get; set; }
        public int RowsPerPage { get; set; }
        public string ContextId { get; set; }
        public bool IsEditable { get; set; }
        public double? ActionHeight { get; set; }
        public double? previewWidth { get; set; }
        public double? PreviewHeight { get; set; }
        public bool HasSubTotals { get; set; }
        public string[] DefaultGrouping { get; set; }
        public string[] DefaultSorting { get; set; }
        public string[] DefaultFiltering { get; set; }
        public ColumnRuntimeFilterInfo[] ColumnRuntimeFilters { get; set; }
        public object[] Columns { get; set; }
        public bool IsDrillDown { get; set; }
        public string ReportDataUrl { get; set; }
        public Object PostData { get; set; }
        public ReportGridSettings ReportGridSettings { get; set; }
        public ReportViewerPart ReportViewerPart { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }

    }
}
