/*
 * Holds the settings a report viewer page needs and fills them from a ReportViewerPart in
 * DesirializeFromIntialData. That method builds a paging and column configuration from the part.
 * It then gets a ReportViewContext from the ReportViewService, using the current user context from
 * the ContextHolder. Finally it copies view flags, button modes, sizes and refresh settings from
 * the part, and ids and counts from the context, onto the model. Callers set InitialData and, as
 * needed, ReportViewContext, contextID, ReportID, DefaultReportID, FolderId, IsGridViewEnabled,
 * IsDrillForChart and RefreshInterval beforehand, since these steer which context is fetched and
 * how flags combine.
 */
using System;
using RalroRel.Helpers;
using NorbeTix.UI.Forms;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using Welnotec.Components.Page.ReportViewer;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportViewModel
    {
        private readonly ContextHolder contextHolder;
        private readonly ReportViewService reportViewService;
        public string InstanceID { get; set; } 
        public string ReportID { get; set; }
        public string DisplayViewType { get; set; }
        public string DefaultReportID { get; set; } 
        public string DefaultFolderID { get; set; } 
        public string FolderId { get; set; }
        public string ComponentId { get; set; }
        public string OutputOption { get; set; }
        public bool AllowReportSelection { get; set; }
        public bool ShowSearch { get; set; }
        public OptionShowMode ShowRefreshButton { get; set; }
        public OptionShowMode ShowExportButton { get; set; }
        public OptionShowMode ShowFavoriteButton { get; set; }
        public OptionShowMode ShowReportSaveButton { get; set; }
        public OptionShowMode ShowGroupExpanderMode { get; set; }
        public OptionShowMode ShowChartButtonsMode { get; set; }
        public OptionShowMode ShowRTEButton { get; set; }
        public ShowFiltersMode ShowFiltersMode { get; set; }
        public ViewSwitchMode ViewSwitchMode { get; set; }
        public bool ShowGroupActionsButton { get; set; }
        public bool HasTiles { get; set; }
        public bool HideSilverpartHeader { get; set; }
        public bool ShowMatrix { get; set; }
        public bool HasMatrix { get; set; } 
        public bool IsBlurbViewEnabled { get; set; }
        public bool IsTextViewEnabled { get; set; }
        public bool IsCalendarViewEnabled { get; set; }
        public bool IsChartViewEnabled { get; set; }
        public bool IsTileViewEnabled { get; set; }
        public bool IsGridViewEnabled { get; set; }
        public bool IsMatrixViewEnabled { get; set; }
        public bool IsCellsViewEnabled { get; set; }
        public bool KeepSearchOpen { get; set; }
        public ReportViewerPart InitialData { get; set; } 
        public bool HasRuntimeFilters { get; set; } 
        public bool? UsePaging { get; set; }
        public int NumberOfRowsPerPage { get; set; }
        public bool GridModelShowLinkOnHover { get; set; }
        public bool CollapseGroupsOnLoading { get; set; }
        public bool PreviewShowActions { get; set; } 
        public bool FilterActions { get; set; }
        public string[] ActionCategoriesToShow { get; set; }
        public bool FilterActionsByName { get; set; }
        public string[] ActionNamesToShow { get; set; } 
        public bool TextModeShowLinkOnHover { get; set; }
        public double PreviewWidth { get; set; }
        public double PreviewHeight { get; set; }
        public double RequestedHeight { get; set; }
        public double RequestedWidth { get; set; }

        public ReportViewContext ReportViewContext { get; set; }
        public ReportViewConfiguration ReportViewConfiguration { get; set; } 
        public string NoDataMessage { get; set; } 
        public bool RememberSelectedGridRow { get; set; }
        public SettingsSaveMode SaveGridSettingsMode { get; set; }
        public bool AutoRefresh { get; set; } 
        public TimeSpan AutoRefreshInterval { get; set; }
        public string RefreshInterval { get; set; }
        public string contextID { get; set; }
        public int RuntimeFiltersCount { get; set; } 
        public int rowCounts { get; set; } 
        public bool IsFavorite { get; set; }
        public string DataUrl { get; set; } 
        public string ReportSearchKey { get; set; } 
        public bool IsBlurbReportViewer { get; set; } 
        public bool IsDrillMode { get; set; } 
        public DataDrillView DataDrillModeType { get; set; }
        public string ReportCellIdForDrill { get; set; }
        public string TileID { get; set; } 
        public string TileName { get; set; } 
        public bool IsDrillForTile { get; set; } 
        public bool IsDrillForChart { get; set; } 
        public string TileType { get; set; } 
        public string StoredChartSourceId { get; set; }
        public bool AllowGrouping { get; set; }
        public string ParentReportViewInstanceID { get; set; } 
        public bool ShowChartTab { get; set; } 
        public int NumberOfCharts { get; set; }
        public bool showBlurbActionBar { get; set; }
        /// <summary>
        /// Set only from the part inside DesirializeFromIntialData.
        /// </summary>
        public bool StartInMultiSelectMode { get; private set; }
        public string SaveReportMode { get; set; }
        public string ReportName { get; set; }
        public string ReportContextId { get; set; }
       
        /// <summary>
        /// Both dependencies are kept for DesirializeFromIntialData, which reads the user context
        /// and calls the service.
        /// </summary>
        public ReportViewModel(ContextHolder contextHolder, ReportViewService reportViewService)
        {
            this.contextHolder  = contextHolder;
            this.reportViewService = reportViewService;
        }

        public async System.Threading.Tasks.Task<ReportViewerPart> DesirializeFromIntialData()
        {
            // The user context is fetched before the InitialData check, so it is requested even
            // when the method returns null.
            var userContext = this.contextHolder.GetCurrentUserContext();
            var _service = this.reportViewService;
            if (InitialData == null)
            {
                return null;
            }

            var reportPart = InitialData as ReportViewerPart;
            var config = new ReportViewConfiguration();
            // RowsPerPage and UsePaging are copied together only when the part sets UsePaging;
            // otherwise the configuration keeps its defaults for both.
            if (reportPart.UsePaging.HasValue)
            {
                config.RowsPerPage = reportPart.RowsPerPage;
                config.UsePaging = reportPart.UsePaging;
            }

            if (reportPart.CanAddColumns.HasValue)
            {
                config.CanAddColumns = reportPart.CanAddColumns;
            }

            // A ReportViewContext the caller already set is reused as is. Otherwise, with grid
            // view enabled, a non-blank contextID outside chart drill updates that context;
            // failing that, ReportID and then DefaultReportID build a new one in FolderId; with
            // neither, an empty context with HasTiles false is used. Without grid view an empty
            // context is used. Example: blank contextID, null ReportID and a set DefaultReportID
            // lead to BuildReportViewInfo for DefaultReportID.
            var reportViewContext = ReportViewContext ?? (IsGridViewEnabled
                ? ((!String.IsNullOrWhiteSpace(contextID) && !IsDrillForChart)
                    ? _service.UpdateReportViewInfo(userContext, contextID, config, 0,
                        ReportTextOutputType.ExcelEntity)
                    : (ReportID != null
                        ? _service.BuildReportViewInfo(userContext, ReportID, FolderId, null, null, config, 0,
                            ReportTextOutputType.ExcelEntity)
                        : (DefaultReportID != null
                            ? _service.BuildReportViewInfo(userContext, DefaultReportID, FolderId, null, null, config, 0,
                                ReportTextOutputType.ExcelEntity)
                            : new ReportViewContext() {HasTiles = false})))
                : new ReportViewContext());

            if (InitialData != null)
            {
                this.StartInMultiSelectMode = reportPart.StartInMultiSelectMode;
                // ReportViews is tested as bit flags: 32 sets blurb, 128 calendar, 8 chart, 4
                // matrix, 64 text and 256 cells. Example: a value of 42 (32+8+2) enables blurb and
                // chart, and keeps grid on if it already was.
                this.IsBlurbViewEnabled = ((((int)(reportPart).ReportViews & (32))) == (32));
                this.IsCalendarViewEnabled = ((((int)(reportPart).ReportViews & (128))) == (128));
                this.IsChartViewEnabled = ((((int)(reportPart).ReportViews & (8))) == (8));
                this.IsMatrixViewEnabled = ((((int)(reportPart).ReportViews & (4))) == (4));
                // Grid stays enabled only if the part has bit 2 and the caller had already enabled
                // it; the context choice above used the caller's value, so this must come after
                // it.
                this.IsGridViewEnabled = (((((int)(reportPart).ReportViews & (2))) == (2)) && this.IsGridViewEnabled);
                this.IsTextViewEnabled = ((((int)(reportPart).ReportViews & (64))) == (64));
                this.IsCellsViewEnabled = ((((int)(reportPart).ReportViews & (256))) == (256));
                this.IsTileViewEnabled = reportPart.IsTileViewEnabled;
                this.ShowExportButton = reportPart.ShowExportButton;
                this.ShowFavoriteButton = reportPart.ShowFavoriteButton;
                this.ShowSearch = reportPart.ShowSearch;			
                this.ShowRefreshButton = reportPart.ShowRefreshButton;
                this.ShowGroupActionsButton = reportPart.ShowGroupActionsButton;
                this.ShowGroupExpanderMode = reportPart.ShowGroupExpanderMode;
                this.ShowChartButtonsMode = reportPart.ShowChartButtonsMode;
                this.ViewSwitchMode = reportPart.ViewSwitchMode;
                this.AllowReportSelection = reportPart.AllowReportSelection;
                this.KeepSearchOpen = reportPart.KeepSearchOpen;

                // Context-derived fields are copied only when a context was obtained, and a
                // context the caller passed in is stored back unchanged.
                if ((reportViewContext != null))
                {
                    this.ReportViewContext = reportViewContext;
                    this.HasRuntimeFilters = reportViewContext.HasRuntimeFilters;
                    this.ReportViewConfiguration = reportViewContext.Configuration;
                    this.HasTiles = reportViewContext.HasTiles;
                }
                this.HideSilverpartHeader = reportPart.HideSilverpartHeader;
                this.UsePaging = reportPart.UsePaging;
                this.PreviewHeight = reportPart.PreviewHeight;
                // A NaN preview width falls back to 100, while PreviewHeight is copied even when
                // it is NaN.
                this.PreviewWidth = (double.IsNaN(reportPart.PreviewWidth) ==false ? reportPart.PreviewWidth : 100);
                this.NumberOfRowsPerPage = reportPart.RowsPerPage;
                this.GridModelShowLinkOnHover = reportPart.GridModeShowLinkOnHover;
                this.ShowReportSaveButton = reportPart.ShowReportSaveButton;
                this.CollapseGroupsOnLoading = reportPart.CollapseGroupsOnLoading;
                this.PreviewShowActions = reportPart.PreviewShowActions;
                this.ActionCategoriesToShow = reportPart.ActionCategoriesToShow;
                this.ActionNamesToShow = reportPart.ActionNamesToShow;
                this.FilterActions = reportPart.FilterActions;
                this.FilterActionsByName = reportPart.FilterActionsByName;
                this.TextModeShowLinkOnHover = reportPart.TextModeShowLinkOnHover;
                this.NoDataMessage = reportPart.NoDataMessage;
                this.RememberSelectedGridRow = reportPart.SaveGridSelectedRow;
                this.SaveGridSettingsMode = reportPart.SaveGridSettingsMode;
                this.ShowChartButtonsMode = reportPart.ShowChartButtonsMode;
                this.AutoRefresh = reportPart.AutoRefresh;
                this.ShowFiltersMode = reportPart.ShowFiltersMode;
                this.AllowGrouping = reportPart.AllowGrouping;
                this.ShowRTEButton = ((OptionShowMode) reportPart.ShowRTEButton);
                this.RequestedHeight = ((SilverFormComponentBase) reportPart).RequestedHeight;
                this.RequestedWidth = ((SilverFormComponentBase)reportPart).RequestedWidth;
                TimeSpan interval;
                // RefreshInterval comes from the caller, not the part, and is parsed only when the
                // part turns AutoRefresh on. Example: "00:05:00" gives five minutes; text that
                // fails to parse leaves AutoRefreshInterval as it was.
                if (this.AutoRefresh && TimeSpan.TryParse(this.RefreshInterval, out interval))
                {

                    this.AutoRefreshInterval = interval;
                }
                // The chart tab follows the same bit 8 as IsChartViewEnabled.
                this.ShowChartTab = ((((int)(reportPart).ReportViews & (8))) == (8));
                // A context without an id keeps the contextID the caller supplied.
                if (reportViewContext.ContextId != null) { this.contextID = reportViewContext.ContextId; }
                this.RuntimeFiltersCount = reportViewContext.RuntimeFiltersCount;
                // rowCounts keeps its previous value when the context carries no result.
                if (reportViewContext.ReportViewResult != null)
                    this.rowCounts = reportViewContext.ReportViewResult.RowCount;
                this.IsFavorite = reportViewContext.IsFavorite;
                this.showBlurbActionBar = reportPart.ShowActionBar;
            }
            // Returns the same part object held in InitialData after the model has been filled
            // from it.
            return reportPart;
        }
    }

    /// <summary>
    /// Bundles the report view model with the typed component model of the part, plus a drill flag
    /// and an id string.
    /// </summary>
    public class ReportViewerPartModel
    {
        public ReportViewModel ReportViewModel { get; set; }
		public RalroRel.Overrides.TypedSilverlightComponentModel<Welnotec.Components.Page.ReportViewer.ReportViewerPart> ReportViewerPart{get;set;}
        public bool IsDrill { get; set; }
        public string Ids { get; set; }
    }
}
