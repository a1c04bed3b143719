/*
 * Holds the options a report viewer page is rendered with, and fills them from a viewer part in
 * one method. DesirializeFromIntialData reads InitialData, builds a paging configuration from it,
 * then gets a report view context. It reuses ReportViewContext, updates an existing context by
 * contextID, or builds a new one from ReportID or DefaultReportID through the report view service.
 * It then registers chart data when present and copies view flags, buttons, sizes and counts onto
 * the model. ReportViewerPartModel and ReportViewerCellColoring are plain carriers with no logic.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using TorveNor.Design.Aggregate.Definitions;
using TorveNor.Design.Report.Support;
using TorveNor.Utilities;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using Newtonsoft.Json;
using Welnotec.Components.Page.ReportViewer;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.ServiceLayer.Services.Triggers;
using System.Web.Configuration;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportViewModel
    {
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
        /// <summary>
        /// Input as well as output: DesirializeFromIntialData calls the report service only when
        /// this is already true, and afterwards it stays true only if the part's ReportViews also
        /// contains the Grid bit.
        /// </summary>
        public bool IsGridViewEnabled { get; set; }
        public bool IsMatrixViewEnabled { get; set; }
        public bool IsCellsViewEnabled { get; set; }
        public bool KeepSearchOpen { get; set; }
        public ReportViewerPart InitialData { get; set; }
        public bool HasRuntimeFilters { get; set; }
        /// <summary>
        /// Null when the part leaves paging unspecified; the method copies the part's nullable
        /// value as is.
        /// </summary>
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
        /// <summary>
        /// Private setter, so only DesirializeFromIntialData changes it, taking the value from the
        /// viewer part.
        /// </summary>
        public bool StartInMultiSelectMode { get; private set; }
        public bool RememberSelectedGridRow { get; set; }
        public SettingsSaveMode SaveGridSettingsMode { get; set; }
       
        public bool AutoRefresh { get; set; }
        /// <summary>
        /// Set only when AutoRefresh is on and RefreshInterval parses; otherwise it keeps its
        /// previous value.
        /// </summary>
        public TimeSpan AutoRefreshInterval { get; set; }
        /// <summary>
        /// Holds a JSON string literal, quotes included, which the method decodes before parsing it
        /// as a TimeSpan.
        /// </summary>
        public string RefreshInterval { get; set; }

        

        /// <summary>
        /// When not blank, and the view is a grid not drilled from a chart, this selects an update
        /// of the existing context instead of building a new one; after the method runs it holds
        /// the context's id whenever that id is non-null.
        /// </summary>
        public string contextID { get; set; }

        public int RuntimeFiltersCount { get; set; }
        public int rowCounts { get; set; }
        public bool IsFavorite { get; set; }

        public string DataUrl { get; set; }
        public string ReportSearchKey { get; set; }

        //Drill
        public bool IsBlurbReportViewer { get; set; }
        public bool IsDrillMode { get; set; }
        public DataDrillView DataDrillModeType { get; set; }
        public string ReportCellIdForDrill { get; set; }

        public string TileID { get; set; }
        public string TileName { get; set; }
        public bool IsDrillForTile { get; set; }
        public bool IsDrillForChart { get; set; }
        public string TileType { get; set; }
        /// <summary>
        /// Filled with the id returned when chart source data is registered; left unchanged when
        /// the context has no aggregation data.
        /// </summary>
        public string StoredChartSourceId { get; set; }
        public bool AllowGrouping { get; set; }

        public string ParentReportViewInstanceID { get; set; }

        public bool ShowChartTab { get; set; }
        public int NumberOfCharts { get; set; }

        public bool showBlurbActionBar { get; set; }
        /// <summary>
        /// Returns null at once when InitialData is null; otherwise it returns the same InitialData
        /// instance after using it to fill this model's properties. A call may hit the report
        /// service and re-register chart data.
        /// </summary>
        public ReportViewerPart DesirializeFromIntialData()
        {
            AbstractUserContext userContext = ZalvoVia.Security.ContextHolder.GetCurrentUserContext();
            ReportViewServiceClient reportViewService = ServiceHolder.ReportViewService;
            // Used only to decode RefreshInterval further down.
            JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();

            if (this.InitialData == null)
                return null;
            
            ReportViewContext tempReportViewContext;
            
            ReportViewerPart reportViewerPartDeserialized = InitialData;
            // Paging values are copied only as a pair and only when UsePaging has a value;
            // otherwise the new configuration keeps its own defaults for both.
            ReportViewConfiguration reportViewConfiguration = new ReportViewConfiguration();
            if (reportViewerPartDeserialized.UsePaging.HasValue)
            {
                reportViewConfiguration.RowsPerPage = reportViewerPartDeserialized.RowsPerPage;
                reportViewConfiguration.UsePaging = reportViewerPartDeserialized.UsePaging;
            }

            if (reportViewerPartDeserialized.CanAddColumns.HasValue)
            {
                reportViewConfiguration.CanAddColumns = reportViewerPartDeserialized.CanAddColumns;
            }

            // An assigned ReportViewContext wins. Otherwise, with grid view on, the order is:
            // update by contextID unless drilling for a chart, then build from ReportID, then from
            // DefaultReportID, else an empty context with HasTiles false. Without grid view an
            // empty context is used and no service call is made.
            if (ReportViewContext == null)
            {
                if( IsGridViewEnabled )
                {
                    if (!string.IsNullOrWhiteSpace(contextID) && !IsDrillForChart)
                    {
                        // Reuses the existing server-side context; ReportTextOutputType.None asks
                        // for no text output, unlike the Json output requested when building.
                        tempReportViewContext = reportViewService.UpdateReportViewInfo(userContext, contextID, reportViewConfiguration, 0, ReportTextOutputType.None);
                    }
                    else if (ReportID != null)
                    {
                        tempReportViewContext = reportViewService.BuildReportViewInfo(userContext, ReportID, FolderId, null, null, reportViewConfiguration, 0, ReportTextOutputType.Json);
                        // Caches the new context with its folder under ReportID + FolderId +
                        // ContextId, so "R1", "F2" and "C3" give the key "R1F2C3".
                        ControlDataCache.Store(ReportID + FolderId + tempReportViewContext.ContextId,
                            new ControlDataModel() { Model = tempReportViewContext, FolderId = FolderId });
                    }
                    else if (DefaultReportID != null)
                    {
                        // Same as the ReportID branch but built from DefaultReportID; the cache
                        // entry uses the same key expression as above.
                        tempReportViewContext = reportViewService.BuildReportViewInfo(userContext, DefaultReportID, FolderId, null, null, reportViewConfiguration, 0, ReportTextOutputType.Json);
                        ControlDataCache.Store(ReportID + FolderId + tempReportViewContext.ContextId,
                            new ControlDataModel() { Model = tempReportViewContext, FolderId = FolderId });
                    }
                    else
                    {
                        tempReportViewContext = new ReportViewContext { HasTiles = false};
                    }
                }
                else
                {
                    tempReportViewContext = new ReportViewContext();
                }
            }
            else
            {
                tempReportViewContext = ReportViewContext;
            }
            
            if (tempReportViewContext != null)
            {
                // Registers chart data under a name per report and folder, such as
                // "ChartSource_R1_F2". That name is unregistered first, so each call starts from a
                // fresh registration for it.
                if (tempReportViewContext.ReportAggregationData != null)
                {
                    ChartSource chartSourceModel = new ChartSource(tempReportViewContext.ReportAggregationData);
                    DynamicObjectContextProvider.UnRegisterDynamicObjectContext("ChartSource_" + ReportID + "_" + FolderId);
                    string chartSourceId = DynamicObjectContextProvider.RegisterDynamicObjectContext(chartSourceModel, "ChartSource_" + ReportID + "_" + FolderId);
                    StoredChartSourceId = chartSourceId;
                }
            }
            if (this.InitialData != null)
            {
                StartInMultiSelectMode = reportViewerPartDeserialized.StartInMultiSelectMode;
                // Each view flag tests one bit of the ReportViews flag set. A view is on when
                // ANDing with its ViewType bit gives back that bit, so any combination of views
                // can be enabled.
                IsBlurbViewEnabled = ((int)reportViewerPartDeserialized.ReportViews & (int)ViewType.Blurb) == (int)ViewType.Blurb;
                IsCalendarViewEnabled = (((int)reportViewerPartDeserialized.ReportViews & (int)ViewType.Calendar) == (int)ViewType.Calendar);
                IsChartViewEnabled = (((int)reportViewerPartDeserialized.ReportViews & (int)ViewType.Chart) == (int)ViewType.Chart);
                IsMatrixViewEnabled = (((int)reportViewerPartDeserialized.ReportViews & (int)ViewType.Matrix) == (int)ViewType.Matrix);
                // ANDed with the incoming flag, so a caller that disabled grid view keeps it off
                // even when the part enables it.
                IsGridViewEnabled = (((int)reportViewerPartDeserialized.ReportViews & (int)ViewType.Grid) == (int)ViewType.Grid) && IsGridViewEnabled;
                IsTextViewEnabled = (((int)reportViewerPartDeserialized.ReportViews & (int)ViewType.Text) == (int)ViewType.Text);
                IsCellsViewEnabled = (((int)reportViewerPartDeserialized.ReportViews & (int)ViewType.Cells) == (int)ViewType.Cells);
                // Tiles come from a separate boolean on the part, not from the ReportViews bits.
                IsTileViewEnabled = reportViewerPartDeserialized.IsTileViewEnabled;
                ShowExportButton = reportViewerPartDeserialized.ShowExportButton;
                ShowFavoriteButton = reportViewerPartDeserialized.ShowFavoriteButton;
                ShowSearch = reportViewerPartDeserialized.ShowSearch;
                ShowRefreshButton = reportViewerPartDeserialized.ShowRefreshButton;
                ShowGroupActionsButton = reportViewerPartDeserialized.ShowGroupActionsButton;
                ShowGroupExpanderMode = reportViewerPartDeserialized.ShowGroupExpanderMode;
                ShowChartButtonsMode = reportViewerPartDeserialized.ShowChartButtonsMode;
                ViewSwitchMode = reportViewerPartDeserialized.ViewSwitchMode;
                AllowReportSelection = reportViewerPartDeserialized.AllowReportSelection;
                KeepSearchOpen = reportViewerPartDeserialized.KeepSearchOpen;
                if (tempReportViewContext != null)
                {
                    // The chosen context is kept on the model, so a later call takes the reuse
                    // branch instead of contacting the service again.
                    this.ReportViewContext = tempReportViewContext;
                    this.HasRuntimeFilters = tempReportViewContext.HasRuntimeFilters;
                    ReportViewConfiguration = tempReportViewContext.Configuration;
                    HasTiles = tempReportViewContext.HasTiles;
                }

                HideSilverpartHeader = reportViewerPartDeserialized.HideSilverpartHeader;
                UsePaging = reportViewerPartDeserialized.UsePaging;
                PreviewHeight = reportViewerPartDeserialized.PreviewHeight;
                // A NaN width from the part becomes 100; PreviewHeight is copied without that
                // substitution.
                PreviewWidth = Double.IsNaN(reportViewerPartDeserialized.PreviewWidth)? 100: reportViewerPartDeserialized.PreviewWidth;
                NumberOfRowsPerPage = reportViewerPartDeserialized.RowsPerPage;
                GridModelShowLinkOnHover = reportViewerPartDeserialized.GridModeShowLinkOnHover;
                ShowReportSaveButton = reportViewerPartDeserialized.ShowReportSaveButton;
                CollapseGroupsOnLoading = reportViewerPartDeserialized.CollapseGroupsOnLoading;
                PreviewShowActions = reportViewerPartDeserialized.PreviewShowActions;
                ActionCategoriesToShow = reportViewerPartDeserialized.ActionCategoriesToShow;
                ActionNamesToShow = reportViewerPartDeserialized.ActionNamesToShow;
                FilterActions = reportViewerPartDeserialized.FilterActions;
                FilterActionsByName = reportViewerPartDeserialized.FilterActionsByName;
                TextModeShowLinkOnHover = reportViewerPartDeserialized.TextModeShowLinkOnHover;
                NoDataMessage = reportViewerPartDeserialized.NoDataMessage;
                RememberSelectedGridRow = reportViewerPartDeserialized.SaveGridSelectedRow;
                SaveGridSettingsMode = reportViewerPartDeserialized.SaveGridSettingsMode;
                ShowChartButtonsMode = reportViewerPartDeserialized.ShowChartButtonsMode;
                AutoRefresh = reportViewerPartDeserialized.AutoRefresh;
                ShowFiltersMode = reportViewerPartDeserialized.ShowFiltersMode;
                AllowGrouping = reportViewerPartDeserialized.AllowGrouping;
                ShowRTEButton = reportViewerPartDeserialized.ShowRTEButton;
                RequestedHeight = reportViewerPartDeserialized.RequestedHeight;
                RequestedWidth = reportViewerPartDeserialized.RequestedWidth;

                // For example, RefreshInterval holding the JSON literal "00:05:00" with its quotes
                // decodes to 00:05:00 and parses to five minutes. Text that TimeSpan.TryParse
                // rejects leaves AutoRefreshInterval unchanged.
                if (AutoRefresh)
                {
                    if (!string.IsNullOrEmpty(RefreshInterval))
                    {
                        var dateString = jss.Deserialize<string>(RefreshInterval);
                        TimeSpan parsedDate;
                        bool parsedDateSuccess = TimeSpan.TryParse(dateString, out parsedDate);
                        if (parsedDateSuccess)
                        {
                            AutoRefreshInterval = parsedDate;
                        }
                    }
                }
                // Takes the same Chart bit as IsChartViewEnabled, so the two always match after
                // this call.
                ShowChartTab = (((int)reportViewerPartDeserialized.ReportViews & (int)ViewType.Chart) == (int)ViewType.Chart);
                // Keeps the incoming contextID when the context has no id, as with the empty
                // contexts created above.
                if (tempReportViewContext.ContextId != null) contextID = tempReportViewContext.ContextId;
                RuntimeFiltersCount = tempReportViewContext.RuntimeFiltersCount;
                // rowCounts is only overwritten when the context carries a result; otherwise the
                // earlier value remains.
                if(tempReportViewContext.ReportViewResult != null)
                {
                    rowCounts = tempReportViewContext.ReportViewResult.RowCount;
                }

                IsFavorite = tempReportViewContext.IsFavorite;
                showBlurbActionBar = reportViewerPartDeserialized.ShowActionBar;

            }

            // The same object as InitialData; its settings are now also reflected in this model's
            // properties.
            return reportViewerPartDeserialized;
        }
    }

    /// <summary>
    /// Pairs a view model with a typed component model of the viewer part, plus a drill flag and an
    /// id string; carries no logic.
    /// </summary>
    public class ReportViewerPartModel
    {
        public ReportViewModel ReportViewModel { get; set; }
        public TypedSilverlightComponentModel<ReportViewerPart> ReportViewerPart { get; set; }
        public bool IsDrill { get; set; }
        public string Ids { get; set; }
    }

    /// <summary>
    /// Color and icon values for one cell, identified by RowID and ColumnName, with separate colors
    /// for the selected state.
    /// </summary>
    public class ReportViewerCellColoring
    {
        public string RowID { get; set; }
        public string ColumnName { get; set; }
        public string BackGroundColor { get; set;}
        public string ForeGroundColor { get; set; }

        public string BackGroundSelectedColor { get; set; }
        public string ForeGroundSelectedColor { get; set; }
        public string IconImageUrl { get; set; }
    }
}
