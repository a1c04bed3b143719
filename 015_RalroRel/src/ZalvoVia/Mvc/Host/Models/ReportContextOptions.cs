/*
 * Flattens a ReportViewCommonModel into one set of options, pulling values from its
 * ReportContextInfo, ReportViewerModel, ReportViewerPart, grid settings and optional configuration
 * model. All work happens in the constructor, and the properties simply keep what it assigns. A
 * null model leaves every property at its type default, while a non-null model must carry a
 * ReportContextInfo with a context and configuration, a ReportViewerModel and a ReportViewerPart,
 * since these are read without null checks.
 */
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Components.Page;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportContextOptions
    {

        public ReportContextOptions(ReportViewCommonModel reportViewCommonModel)
        {
            if (reportViewCommonModel != null)
            {
                TextFilter = reportViewCommonModel?.ReportContextInfo.Configuration?.TextFilter;
                // A null RowsPerPage falls back to 500 so the non-nullable int always has a value;
                // an unset paging size gives 500, while 50 stays 50.
                RowsPerPage = (int)(reportViewCommonModel.ReportContextInfo.RowsPerPage != null ? reportViewCommonModel.ReportContextInfo.RowsPerPage : 500);
                ContextId = reportViewCommonModel.ReportContextInfo.ReportViewContext.ContextId;
                IsEditable = false;
                ActionHeight = reportViewCommonModel.ReportContextInfo.Configuration.ActionHeight;
                previewWidth = reportViewCommonModel.ReportContextInfo.Configuration.PreviewWidth;
                PreviewHeight = reportViewCommonModel.ReportContextInfo.Configuration.PreviewHeight;
                HasSubTotals = reportViewCommonModel.ReportContextInfo.ReportViewContext.HasSubTotals;
                IsDrillDown = reportViewCommonModel.ReportViewerModel.IsDrillDown;
                ReportDataUrl = reportViewCommonModel.ReportViewerModel.ReportDataUrl;
                PostData = reportViewCommonModel.ReportViewerModel.PostData;
                ReportGridSettings= reportViewCommonModel.ReportGridSettings;
                ReportViewerPart = reportViewCommonModel.ReportViewerPart;
                // The configuration model is optional; without it the default grouping, sorting,
                // filtering, column filters and columns stay null.
                if (reportViewCommonModel.ReportViewConfigurationModel != null)
                {
                    DefaultGrouping = reportViewCommonModel.ReportViewConfigurationModel.DefaultGrouping;
                    DefaultSorting = reportViewCommonModel.ReportViewConfigurationModel.DefaultSorting;
                    // ToArray makes a new array holding the same filter strings, so replacing
                    // entries here leaves the model's array unchanged; a null list stays null
                    // through the null-conditional call.
                    DefaultFiltering = reportViewCommonModel.ReportViewConfigurationModel.DefaultFiltering?.Select(t => t).ToArray();
                    ColumnRuntimeFilters = reportViewCommonModel.ReportViewConfigurationModel.ColumnRuntimeFilters;
                    Columns = reportViewCommonModel.ReportViewConfigurationModel.Columns;
                    
                }
                // These action and grid-mode values come straight from the viewer part, without
                // the context or designer fallbacks that ReportGridSettings applies.
                FilterActions = reportViewCommonModel.ReportViewerPart.FilterActions;
                FilterActionByName = reportViewCommonModel.ReportViewerPart.FilterActionsByName;
                ActionCategoriesToShow = reportViewCommonModel.ReportViewerPart.ActionCategoriesToShow;
                ActionNamesToShow = reportViewCommonModel.ReportViewerPart.ActionNamesToShow;
                GridModeNavigateBehavior = reportViewCommonModel.ReportViewerPart.GridModeNavigateBehavior;
                GridModelShowLinkOnHover = reportViewCommonModel.ReportViewerPart.GridModeShowLinkOnHover;
                IsEditable = reportViewCommonModel.ReportContextInfo.ReportViewContext.IsEditable;
                ReportId = reportViewCommonModel.ReportContextInfo.ReportId;
                FolderId = reportViewCommonModel.ReportContextInfo.FolderId;
                SelectionParams=reportViewCommonModel.SelectionParams; 
                // The configuration is turned into a JSON string with Json.NET, so this object
                // carries text rather than the live configuration, and later changes to the
                // configuration do not show up here.
                Configuration = JsonConvert.SerializeObject(reportViewCommonModel.ReportContextInfo.ReportViewContext.Configuration);
                AutoSelectFirstRow = reportViewCommonModel.ReportViewerPart.AutoSelectFirstRow;
                HideNoActionMenu = reportViewCommonModel.ReportViewerPart.HideNoActionMenu;

                // Row-selection values come from the context, not the viewer part.
                SelectRowFromParameter = reportViewCommonModel.ReportContextInfo.ReportViewContext.SelectRowFromParameter;
                SelectRowParamterName = reportViewCommonModel.ReportContextInfo.ReportViewContext.SelectRowParamterName;
                SelectionBusMappingColumnFieldName = reportViewCommonModel.ReportContextInfo.ReportViewContext.SelectionBusMappingColumnFieldName;
            }
        }
        public bool AutoSelectFirstRow { get; set; }
        public bool HideNoActionMenu { get; set; }
        public bool GridModelShowLinkOnHover { get; set; }
        public NavigateBehavior GridModeNavigateBehavior { get; set; }
        public string[] ActionNamesToShow { get; set; } 
        public string[] ActionCategoriesToShow { get; set; }
        public bool FilterActionByName { get; set; }
        public bool FilterActions { get; set; }
        public String TextFilter { get; set; }
        /// <summary>
        /// Set by the constructor whenever a model is given, with 500 as the fallback.
        /// </summary>
        public int RowsPerPage { get; set; }
        public String ContextId { get; set; }
        public bool IsEditable { get; set; }
        public double? ActionHeight { get; set; }
        public double? previewWidth { get; set; }
        public double? PreviewHeight { get; set; }
        public bool HasSubTotals { get; set; }
        public string[] DefaultGrouping { get; set; }
        public string[] DefaultSorting { get; set; }
        public string[] DefaultFiltering { get; set; }
        public ColumnRuntimeFilterInfo[] ColumnRuntimeFilters { get; set; }
        /// <summary>
        /// Filled from the configuration model's Columns and left null without that model.
        /// </summary>
        public Object[] Columns { get; set; }
        public bool IsDrillDown { get; set; }
        public string ReportDataUrl { get; set; }
        public object PostData { get; set; }
        public ReportGridSettings ReportGridSettings { get; set; }
        public ReportViewerPart ReportViewerPart { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public DataPair[] SelectionParams { get; set; }
        /// <summary>
        /// Holds the JSON text built in the constructor, not a ReportViewConfiguration object.
        /// </summary>
        public string Configuration { get; set; }
        public bool SelectRowFromParameter { get; set; }
        public string SelectRowParamterName { get; set; }
        public string SelectionBusMappingColumnFieldName { get; set; }
    }
}
