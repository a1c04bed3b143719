/*
 * Serves the HTML report viewer through ASP.NET Core MVC actions. Each action takes a request
 * model from the page and asks ReportViewService, or the print, portal and context-provider
 * services, for report state, then returns a Razor view, a view component, JSON or a plain string.
 * LoadReport builds the viewer shell and its server-side report context; later calls for grids,
 * text, matrix, tiles, charts, drill-downs and print pass that ReportContextId back so the service
 * works on the same state. Grouping, sorting and column settings posted by the client are folded
 * into a ReportViewConfiguration before a context is built or updated. Page numbers arrive
 * one-based and are lowered by one before the service is called, while chart actions turn
 * aggregated series into ChartAggregatedItem arrays and can fold small values into an "Other"
 * item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Net;
using RalroRel.Controllers;
using RalroRel.Helpers;
using RalroRel.Models;
using RalroRel.Overrides;
using RalroRel.ViewComponents;
using ZalvoVia.Mvc.Host;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Chart;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Welnotec.Components;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.ReportViewer;
using RalroRel.Areas.HtmlPage.Models.Page;
using RalroRel.Areas.HtmlPage.Models.Report;
using System.Net.Http;
using System.Xml.Serialization;
using System.Security.Claims;
using Svg;
using Decisions.Models;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Utilities;
using AggregatedDataItem = TorveNor.Design.Report.Chart.AggregatedDataItem;
using ChartSource = TorveNor.Design.Report.Chart.ChartSource;
using IntersectionDataHolder = TorveNor.Design.Report.Matrix.IntersectionDataHolder;
using SaveReportMode = ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers.SaveReportMode;

namespace RalroRel.Areas.HtmlPage.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user, and each action's Route is appended to this class
    /// route, so LoadReport answers at HtmlPage/Page/LoadReport. Actions without an HTTP method
    /// attribute match any verb.
    /// </summary>
    [Authorize]
    [Area("HtmlPage")]
    [Route("HtmlPage")]
    public class ReportController : Controller
    {
        /// <summary>
        /// Marker that separates a real field name from the suffix the page adds to sortable and
        /// filterable headings; GetActualFieldname keeps only the text before it.
        /// </summary>
        public const string NAME_INDEX_SPLITTER = "_SPLITTER_";

        /// <summary>
        /// Used to ask again for the current user context in LoadReport and LoadReportViewInfo,
        /// while the other actions pass the userContext field.
        /// </summary>
        private readonly ContextHolder contextHolder;
        /// <summary>
        /// User context read once in the constructor from contextHolder; most service calls in this
        /// controller pass this value.
        /// </summary>
        private readonly AbstractUserContext userContext;
        private readonly ReportViewService reportViewService;
        private readonly PortalSettingsService portalSettingService;
        private readonly ContextProviderService contextProviderService;

        /// <summary>
        /// Export service used by GetExportedReportPreview; GetPrintReportWindow takes its own
        /// instance from request services through a parameter of the same name, which hides this
        /// field inside that action.
        /// </summary>
        private readonly PrintExportService printExportService;
        private readonly ReportService reportService;
        public ReportController(ContextHolder contextHolder, ReportViewService reportViewService,
            PortalSettingsService portalSettingsService, ContextProviderService contextProviderService,
            PrintExportService printExportService, ReportService reportService)
        {
            this.contextHolder = contextHolder;
            this.reportViewService = reportViewService;
            this.portalSettingService = portalSettingsService;
            this.contextProviderService = contextProviderService;
            this.printExportService = printExportService;
            this.userContext = contextHolder.GetCurrentUserContext();
            this.reportService = reportService;
        }

        /// <summary>
        /// this is the first step in report loading/rendering process that builds the outline of reportview and load the treeview control
        /// in the second phase each of the datagrid/matrix/chart control will call the appropiate methods to render their content
        /// </summary>
        /// <param name="rcm"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("Page/LoadReport")]
        public IActionResult LoadReport([FromBody] ReportCompactModel rcm)
        {
            var reportViewer = rcm.ReportViewerPart;
            var commonModel = new ReportViewCommonModel(reportViewer);

            // Any exception in this block, including JSON parsing of SortBy, GroupBy or Columns,
            // is logged and turned into the error view instead of failing the request.
            try
            {
                // SortBy and GroupBy arrive as JSON string arrays. A missing value becomes an
                // empty array after the loops, so sorts and groups are never null further down.
                // Each name is stripped of its splitter suffix, for example "Amount_SPLITTER_2"
                // becomes "Amount".
                string[] sorts = rcm.SortBy != null ? JsonConvert.DeserializeObject<string[]>(rcm.SortBy) : null;

                List<string> sortFields = new List<string>();
                foreach (string sort in sorts ?? new string[] { })
                {
                    sortFields.Add(GetActualFieldname(sort));
                }
                sorts = sortFields.ToArray();

                string[] groups = rcm.GroupBy != null ? JsonConvert.DeserializeObject<string[]>(rcm.GroupBy) : null;

                List<string> groupFields = new List<string>();
                foreach (string group in groups ?? new string[] { })
                {
                    groupFields.Add(GetActualFieldname(group));
                }
                groups = groupFields.ToArray();

                var designerSettings = portalSettingService.GetDesignerSettings(contextHolder.GetCurrentUserContext());
                commonModel.DesignerSettings = designerSettings;
                commonModel.ReportContextInfo = new ReportContextInfo(reportViewer);
                commonModel.ReportViewerModel.ComponentId = rcm.ComponentId;
                commonModel.ReportContextInfo.ReportViewContext.FolderId = rcm.FolderId;
                commonModel.ReportViewerModel.InstanceId = rcm.InstanceId;
                commonModel.ReportViewerModel.FolderId = rcm.FolderId;
                commonModel.ReportViewerModel.ReportId = rcm.ReportId;
                // Keeps the entries of SelectedReportViews whose text contains one of the known
                // mode names. The default mode is the first kept entry equal to DefaultViewName,
                // else "Data": with views ["Data","Charts"], a default of "Charts" gives "Charts"
                // and a default of "Matrix" gives "Data".
                var allowedViewModes = new string[] { "Data", "Rich Text", "Text List", "Matrix", "Layout Based View", "Calendar", "Tiles", "Charts", "Columns", "Hierarchical View" }
                .SelectMany(x => reportViewer.SelectedReportViews, (x, y) => new { x1 = x, y1 = y })
                .Where(x => x.y1.Contains(x.x1)).Select(x => x.y1).ToList(); 
                commonModel.ReportViewerModel.DefaultMode = allowedViewModes.FirstOrDefault((string s) => s.Equals(reportViewer.DefaultViewName)) ?? "Data";
               
                commonModel.ReportViewerModel.SelectedReportViews = reportViewer.SelectedReportViews;
                commonModel.ReportViewerModel.IsDrillDown = false;
                commonModel.ReportViewerModel.ShouldLoadTree = rcm.ShouldLoadTree;

                // A saved column layout from the page replaces the configuration's columns, which
                // sends sorts and groups through BuildReportConfiguration below instead of the
                // plain branch.
                if (!string.IsNullOrWhiteSpace(rcm.Columns))
                {
                    var savedColumns = JsonConvert.DeserializeObject<ReportColumnInfo[]>(rcm.Columns);
                    commonModel.ReportContextInfo.Configuration.Columns = savedColumns;
                }

                if (commonModel.ReportContextInfo.Configuration != null)
                {
                    if (commonModel.ReportContextInfo.Configuration.Columns != null)
                    {
                        // BuildReportConfiguration changes this configuration in place, setting
                        // each column's SortingOrder as well as Sorts and Groups, and the same
                        // object is also attached to the view context. In this path sorts must be
                        // in Field@direction form.
                        commonModel.ReportContextInfo.ReportViewContext.Configuration = BuildReportConfiguration(commonModel.ReportContextInfo.Configuration, groups, sorts);
                    }
                    else
                    {
                        if (groups.Length != 0)
                        {
                            // Sorts whose text contains a group name are placed first, in group
                            // order, and Union then appends the remaining sorts without
                            // duplicates. Matching is by substring, so a sort "SubRegion" also
                            // matches group "Region". With groups ["Region"] and sorts
                            // ["Amount","Region"], Sorts becomes ["Region","Amount"]; an empty
                            // result is stored as null.
                            var sortsNotInGrouping = groups
                               .SelectMany(x => sorts, (x, y) => new { x1 = x, y1 = y })
                               .Where(x => x.y1.Contains(x.x1)).Select(x => x.y1);
                           
                            commonModel.ReportContextInfo.Configuration.Sorts = groups.Length == 0 ? sorts : sortsNotInGrouping.ToArray().Union(sorts).ToArray();
                            if (commonModel.ReportContextInfo.Configuration.Sorts != null && commonModel.ReportContextInfo.Configuration.Sorts.Length == 0)
                                commonModel.ReportContextInfo.Configuration.Sorts = null;
                            
                            commonModel.ReportContextInfo.Configuration.Groups = groups.Length == 0 ? null : groups.ToArray();
                        }
                        else if (sorts.Length != 0)
                        {
                            // With no groups the sorts go in unchanged; with neither groups nor
                            // sorts, the configuration keeps the Sorts and Groups it already had.
                            commonModel.ReportContextInfo.Configuration.Sorts = sorts;
                        }
                    }

                    // Posted filters only feed the context build further down; they are cleared
                    // again once the context exists.
                    if (rcm.SerializedFilters != null)
                    {
                        commonModel.ReportContextInfo.Configuration.FilterValues = rcm.SerializedFilters;
                    }
                    commonModel.ReportContextInfo.Configuration.PageContextId = rcm.PageContextId;
                    // SaveGridSettingsMode maps to two flags: any mode other than None turns
                    // saving on, and only SaveForAnyFolder sets the second flag.
                    commonModel.ReportContextInfo.Configuration.SaveGridSettings = reportViewer.SaveGridSettingsMode != SettingsSaveMode.None;
                    commonModel.ReportContextInfo.Configuration.SaveGridSettingsForAnyFolder = reportViewer.SaveGridSettingsMode == SettingsSaveMode.SaveForAnyFolder;
                    commonModel.ReportContextInfo.Configuration.ComponentId = reportViewer.ComponentId;
                    commonModel.ReportContextInfo.Configuration.ResetTextFilter = true;
                    // The matrix limits are copied only when the viewer part sets
                    // LimitMatrixRowsAndColumns; otherwise the configuration keeps its own row and
                    // column maximums.
                    if (reportViewer.LimitMatrixRowsAndColumns != null)
                    {
                        commonModel.ReportContextInfo.Configuration.LimitMatrixRowsAndColumns = reportViewer.LimitMatrixRowsAndColumns;
                        commonModel.ReportContextInfo.Configuration.MatrixMaxColumns = reportViewer.MatrixMaxColumns;
                        commonModel.ReportContextInfo.Configuration.MatrixMaxRows = reportViewer.MatrixMaxRows;
                    }
                }

                // The load request uses the current default mode's output type and the
                // configuration prepared above, with an empty context id and snapshot name and
                // page index 0.
                var reportConfig = GetLoadReportModel(commonModel, rcm.FolderId, rcm.ReportId);

                // LoadReportViewInfo returns a bare context with only folder and report ids when
                // ReportId is empty or the service returns null, so repView below is never null.
                commonModel.ReportContextInfo.ReportViewContext = LoadReportViewInfo(reportConfig);

                var repView = commonModel.ReportContextInfo.ReportViewContext;

                // Drill-down title overrides from the viewer part are copied onto the context only
                // when the flag is on and the title text is non-empty; otherwise the context keeps
                // the values the service gave it.
                if (rcm.ReportViewerPart.OverrideDrillDownTitle && !string.IsNullOrEmpty(rcm.ReportViewerPart.DrillDownTitle))
                {
                    repView.OverrideDrillDownTitle = rcm.ReportViewerPart.OverrideDrillDownTitle;
                    repView.DrillDownTitle = rcm.ReportViewerPart.DrillDownTitle;
                }

                if (rcm.ReportViewerPart.OverrideDrillDownReportTitle && !string.IsNullOrEmpty(rcm.ReportViewerPart.DrillDownReportTitle))
                {
                    repView.OverrideDrillDownReportTitle = rcm.ReportViewerPart.OverrideDrillDownReportTitle;
                    repView.DrillDownReportTitle = rcm.ReportViewerPart.DrillDownReportTitle;
                }

                // When the part defers to the designer, the report's own non-Data default view
                // becomes the default mode, and the context is built a second time so its content
                // matches that view's output type. This happens only for the Default output type,
                // so a view explicitly requested by the page is kept.
                if (commonModel.ReportViewerPart.DefaultViewName == "Use Designer Settings" && commonModel.ReportContextInfo.ReportViewContext.DefaultView != ReportView.Data
                    && rcm.ReportTextOutputType == ZalvoVia.Mvc.Host.Models.ReportViews.Default)// adding for the report desiger settings
                {
                    string DefaultView = ReportHeaderModel.GetReportDisplayMode(commonModel.ReportContextInfo.ReportViewContext.DefaultView);
                    commonModel.ReportViewerPart.DefaultViewName = DefaultView;
                    commonModel.ReportViewerModel.DefaultMode = DefaultView;
                    reportConfig.ReportOutputType = ReportHeaderModel.GetReportTextOutputType(commonModel.ReportViewerModel.DefaultMode);
                    commonModel.ReportContextInfo.ReportViewContext = LoadReportViewInfo(reportConfig);
                }

                // this block allow to display portal with default mode as show blurb or any other default mode..if default mode has no data it will show data mode as default
                if (reportViewer.DefaultView != Views.None && (!IsModePresentInContext(commonModel.ReportContextInfo.ReportViewContext, commonModel.ReportViewerPart, reportViewer.DefaultView)))
                {
                    commonModel.ReportViewerModel.DefaultMode = "Data";
                    commonModel.ReportViewerPart.DefaultViewName = "Data";
                }

                if (commonModel.ReportContextInfo.Configuration != null)
                {
                    // The filter values were needed only to build the context above; clearing them
                    // keeps them out of the model that is rendered.
                    commonModel.ReportContextInfo.Configuration.FilterValues = null;
                }

                // Null report and folder ids become empty strings in the posted data.
                commonModel.ReportViewerModel.PostData = new
                {
                    reportId = rcm.ReportId ?? "",
                    folderId = rcm.FolderId ?? "",
                    rowsPerPage = commonModel.ReportContextInfo.RowsPerPage,
                    instanceId = rcm.InstanceId,
                };

                // Without a report id only the header view is returned; no grid settings are
                // built.
                if (string.IsNullOrEmpty(rcm.ReportId))
                {
                    var reportHeaderModel = GetReportHeaderModel(commonModel);
                    return View("_ReportHeaderView", reportHeaderModel);
                }

                // Grid settings are derived from the finished common model, so they are created
                // only after the context and default mode are final.
                var reportGridSettings = new ReportGridSettings(commonModel);
                commonModel.ReportGridSettings = reportGridSettings;
                return View("_ReportViewerCommonView", commonModel);
            }
            catch (Exception ex)
            {
                // Any failure while preparing the model is logged with the static logger and shown
                // as a generic message in the error view; the exception text is not sent to the
                // page.
                log.Exception(ex);
                commonModel.ErrorMessage = "Error Loading Report.";
                return View("_ReportViewerErrorDetails", commonModel);
            }
        }

        /// <summary>
        /// this will update the reportview model
        /// </summary>
        /// <param name="rcm"></param>
        /// <returns></returns>
        [Route("Page/UpdateReport")]
        public IActionResult UpdateReport([FromBody] ReportCompactModel rcm)
        {
            // Rebuilds the model against the existing report context; without a ReportContextId
            // the helper returns null and an empty response is sent.
            var commonModel = GetReportviewCommonModel(rcm);
            if (commonModel == null)
                return new EmptyResult();
            return View("_ReportViewerCommonView", commonModel);
        }

        /// <summary>
        /// this will update the reportview model
        /// </summary>
        /// <param name="rcm"></param>
        /// <returns></returns>
        [Route("Page/UpdateReportGridView")]
        public IActionResult UpdateReportGridView([FromBody] ReportCompactModel rcm)
        {
            // Same refresh as UpdateReport, plus a configuration model for the grid view; a
            // missing context id again gives an empty result.
            var commonModel = GetReportviewCommonModel(rcm);
            if (commonModel == null)
                return new EmptyResult();
            commonModel.ReportViewConfigurationModel = new ReportViewConfigurationModel(commonModel);
            return View("_ReportGridView", commonModel);
        }
        /// <summary>
        /// this will update the reportview model
        /// </summary>
        /// <param name="rcm"></param>
        /// <returns></returns>
        [Route("Page/RenderHierarchicalView")]
        public IActionResult RenderHierarchicalView([FromBody] ReportCompactModel rcm)
        {
            // Same as UpdateReportGridView, rendered with the hierarchical view template.
            var commonModel = GetReportviewCommonModel(rcm);
            if (commonModel == null)
                return new EmptyResult();
            commonModel.ReportViewConfigurationModel = new ReportViewConfigurationModel(commonModel);
            return View("_ReportHierarchicalView", commonModel);
        }

        /// <summary>
        /// this method will load add matrix wizard based on the restore and non restore flag
        /// in case of non restore the normal flow continues with first add dim page
        /// in case of restore the previous pages will be restored with restored values
        /// </summary>
        /// <param name="componentId"></param>
        /// <param name="reportContextId"></param>
        /// <param name="isRestore"></param>
        /// <param name="restoreVal"></param>
        /// <param name="restoreData"></param>
        /// <returns></returns>
        [Route("Page/RunAddWizard")]
        public IActionResult RunAddWizard(string componentId, string reportContextId, string isRestore, string restoreVal, string restoreData)
        {
            ViewData["MatrixComponentId"] = componentId;
            ViewData["RestoreValue"] = restoreVal;
            // Only the exact string "false" selects the fresh wizard; any other value, including
            // null, takes the restore path, which needs restoreData to be JSON for a list of
            // DataDimension.
            if (isRestore == "false")
            {
                ReportFieldInfo[] reportFields = reportViewService.GetFields(userContext, reportContextId);
                ViewData["IsRestore"] = "false";
                // A null field list from the service gives an empty body instead of the wizard.
                if (reportFields != null)
                {
                    return View("~/Areas/HtmlPage/Views/Page/_MatrixAddWizard.cshtml", new MatrixAddWizard(reportFields, null));
                }
                else
                {
                    return Content("");
                }
            }
            else
            {
                var restoreValues = JsonConvert.DeserializeObject<List<DataDimension>>(restoreData);
                ViewData["IsRestore"] = "true";
                return View("~/Areas/HtmlPage/Views/Page/_MatrixAddWizard.cshtml", new MatrixAddWizard(null, restoreValues.ToArray()));
            }
        }

        /// <summary>
        /// The page sends a one-based PageIndex: the service gets it lowered by one and clamped at
        /// 0, then the returned context is given the one-based value back for the view. Page 1 and
        /// page 0 both fetch the first page.
        /// </summary>
        [Route("Page/RenderBlurbView")]
        public IActionResult RenderBlurbView([FromBody] LoadReportDataModel model)
        {
            ReportViewContext reportViewContext = reportViewService.GetReportViewData(this.userContext, model.ReportContextId, Math.Max(0, model.PageIndex - 1), ReportTextOutputType.Blurb);
            var richTextViewModel = new RichTextViewModel();
            richTextViewModel.FolderId = model.FolderId;
            richTextViewModel.ReportViewContext = reportViewContext;
            richTextViewModel.ShowActionBar = model.ShowActionBar;
            richTextViewModel.MinPrimaryActions = model.MinPrimaryActions;
            richTextViewModel.MinSecondaryActions = model.MinSecondaryActions;
            richTextViewModel.DisplayColumns = model.DisplayColumns;
            richTextViewModel.ReportViewContext.PageIndex = model.PageIndex;
            richTextViewModel.InstanceId = model.InstanceId;
            // An empty or missing message falls back to the built-in text.
            richTextViewModel.NoDataMessage = !string.IsNullOrEmpty(model.NoDataMessage) ? model.NoDataMessage : "No data to display";
            richTextViewModel.NoDataMessageClass = model.NoDataMessageCssClass;

            return View("~/Areas/HtmlPage/Views/Page/_ReportBlurbView.cshtml", richTextViewModel);
        }

        [Route("Page/RenderCellsView")]
        public IActionResult RenderCellsView([FromBody] LoadReportDataModel model)
        {
            // Same page-index handling as the blurb view, for the layout-based Cells output; the
            // context is also wrapped in a ReportContextInfo for the cells template.
            ReportViewContext reportViewContext = reportViewService.GetReportViewData(this.userContext, model.ReportContextId, Math.Max(0, model.PageIndex - 1), ReportTextOutputType.Cells);
            var richCellViewModel = new CellViewModel();
            richCellViewModel.ReportViewContext = reportViewContext;
            richCellViewModel.CellsMinPrimaryActions = model.MinPrimaryActions;
            richCellViewModel.CellsMinSecondaryActions = model.MinSecondaryActions;
            richCellViewModel.ShowCellsActionBar = model.ShowActionBar;
            richCellViewModel.ReportViewContext.PageIndex = model.PageIndex;
            richCellViewModel.InstanceId = model.InstanceId;
            richCellViewModel.NoDataMessage = !string.IsNullOrEmpty(model.NoDataMessage) ? model.NoDataMessage : "No data to display";
            richCellViewModel.NoDataMessageClass = model.NoDataMessageCssClass;
            richCellViewModel.ReportContextInfo = new ReportContextInfo(reportViewContext);

            return View("~/Areas/HtmlPage/Views/Page/_ReportCellsView.cshtml", richCellViewModel);
        }

        [Route("Page/RenderTilesView")]
        public IActionResult RenderTilesView([FromBody] LoadReportDataModel model)
        {
            // Tiles come straight from the existing report context; no page index applies here.
            Tile[] tiles = reportViewService.GetTiles(this.userContext, model.ReportContextId);

            var tilesViewModel = new TilesViewModel();
            tilesViewModel.Tiles = tiles;
            tilesViewModel.TileType = "Entity Type Short Name";
            tilesViewModel.ReportId = model.ReportId;
            tilesViewModel.FolderId = model.FolderId;
            tilesViewModel.ReportContextId = model.ReportContextId;
            tilesViewModel.InstanceId = model.InstanceId;

            return View("~/Areas/HtmlPage/Views/Page/_TileReportViewerView.cshtml", tilesViewModel);
        }

        /// <summary>
        /// In design mode without a context id, fixed sample data is charted; otherwise the series
        /// come from the report. BuildInternalDataSource keeps the GroupOverX largest points of
        /// each series, sums the rest into an "Other" item and shortens labels at ShortenLabelsAt.
        /// </summary>
        [Route("Page/GetChartArrayWithOthers")]
        public JsonResult GetChartArrayWithOthers([FromBody] ChartArrayModelExtended chartArrayModelExtended)
        {
            var unGroupedSeries = chartArrayModelExtended.chartArrayModel.IsInDesignMode && (string.IsNullOrEmpty(chartArrayModelExtended.chartArrayModel.ReportContextId))
                ? GetDesigntimeChartSeries()
                : GetChartSeries(chartArrayModelExtended.chartArrayModel);

            var intersectionDataHolder = new List<IntersectionDataHolder>();

            var result = BuildInternalDataSource(unGroupedSeries, chartArrayModelExtended.GroupOverX, chartArrayModelExtended.ShortenLabelsAt,
                ref intersectionDataHolder);

            // Multi-series chart types get every series as key and items pairs; other types get
            // only the items of the first dictionary entry. No series at all returns an empty JSON
            // string.
            if (IsMultiseriesChart(chartArrayModelExtended.chartArrayModel.ChartType) && result != null && result.Count > 0)
            {
                return new JsonResult(new DataPair(chartArrayModelExtended.chartArrayModel.ReportContextId, result.ToArray()));
            }
            else if (result != null && result.Count > 0)
            {

                return new JsonResult(new DataPair(chartArrayModelExtended.chartArrayModel.ReportContextId, result.First().Value));
            }
            else
            {
                return Json(string.Empty);
            }
        }

        /// <summary>
        /// Like GetChartArrayWithOthers but without top-N grouping or label shortening.
        /// GetChartSeries writes the resolved context id back into chartArrayModel, so the DataPair
        /// below carries the id of the context actually used, including one built for this call
        /// when none was sent.
        /// </summary>
        [Route("Page/GetChartArray")]
        public JsonResult GetChartArray([FromBody] ChartArrayModel chartArrayModel)
        {
            var unGroupedSeries = chartArrayModel.IsInDesignMode && (string.IsNullOrEmpty(chartArrayModel.ReportContextId))
                ? GetDesigntimeChartSeries()
                : GetChartSeries(chartArrayModel);

            // GetChartSeries returns null when no context could be found or built.
            if (unGroupedSeries == null)
                return Json(string.Empty);

            var intersectionDataHolder = new List<IntersectionDataHolder>();

            if (IsMultiseriesChart(chartArrayModel.ChartType))
            {
                var result = new Dictionary<string, List<ChartAggregatedItem>>();

                foreach (var series in unGroupedSeries)
                {
                    // Dictionary.Add throws on a repeated key, but the keys come from another
                    // dictionary and are already unique.
                    result.Add(series.Key, GetChartAggregatedItems(series.Value, ref intersectionDataHolder));
                }

                var dataPair = new DataPair(chartArrayModel.ReportContextId, result.ToArray());
                return Json(dataPair);
            }

            var key = unGroupedSeries.Keys.FirstOrDefault();
            if (key != null)
            {
                var first = unGroupedSeries[key];
                var result = GetChartAggregatedItems(first, ref intersectionDataHolder);
                var dataPair = new DataPair(chartArrayModel.ReportContextId, result.ToArray());
                return Json(dataPair);
            }
            else
            {
                return Json(string.Empty);
            }
        }

        [Route("Page/GetPrintReportWindow")]
        public IActionResult GetPrintReportWindow([FromServices] PrintExportService printExportService, PrintReportModel printReportModel)
        {

            // Page 0 of the data output is read to learn which views the report has content for; a
            // missing context gives an empty result.
            ReportViewContext context = reportViewService.GetReportViewData(userContext, printReportModel.ReportContextId, 0, ReportTextOutputType.Data);
            if (context != null)
            {
                var printingContext = new PrintContextEx();
                printingContext.ReportContextId = printReportModel.ReportContextId;
                printingContext.FolderId = printReportModel.FolderId;
                printingContext.TemplateId = printReportModel.DefaultExcelTemplateId;
                printingContext.OutputHandlers = context.OutputFlowReferences;
                // Only views that the page selected and that the context has content for are
                // offered, see GetPrintViews.
                printingContext.Views = GetPrintViews(context, printReportModel.SelectedReportViews);
                // The print service returns the id of the runtime print context; that id is
                // registered as an editor, and the editor's snapshot is what the property grid
                // renders.
                printingContext.ContextId = printExportService.BuildRuntimePrintContext(userContext, printingContext);
                var providerEditorId = contextProviderService.RegisterEditor(userContext, printingContext.ContextId);
                var snapshot = contextProviderService.GetSnapshot(userContext, providerEditorId);
                var propertyGridViewModel = new ContextProviderNodeModel();
                propertyGridViewModel.EditingContextID = providerEditorId;
                propertyGridViewModel.ContextProviderNode = snapshot;
                ViewBag.IsDynamicObject = true;
                return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", propertyGridViewModel);
            }
            else
            {
                return new EmptyResult();
            }
        }


        [Route("Page/AddAdHocChartWindow")]
        public IActionResult AddAdHocChartWindow([FromBody] AdHocChartModel adHocChartModel)
        {
            // A missing context throws, so this dialog can be opened only for a report that is
            // already loaded.
            var reportViewContext = reportViewService.GetReportViewContextById(userContext, adHocChartModel.ReportContextId);
            if (reportViewContext == null)
                throw new Exception("ReportViewContext not found");

            // The count field is built on the first group, or on an empty field name when the
            // report has no groups.
            string defGroup = reportViewContext.Configuration?.Groups?.Count() > 0 ? reportViewContext.Configuration?.Groups[0] : "";
            var cntField = new SubCalcFieldDefinition { FieldName = defGroup, TypeOfCalc = CalculationType.Count };

            List<SubCalcFieldDefinition> subCalcSchema = new List<SubCalcFieldDefinition>();

            // Subtotals keep their order, but those with a null name or with the count field's
            // name are dropped whatever their calculation type, and the count goes first. With
            // groups ["Region"] and subtotals Sum(Amount), Avg(Region), the list becomes
            // Count(Region), Sum(Amount).
            foreach (SubCalcFieldDefinition subcalcField in reportViewContext.SubTotals)
            {
                if (subcalcField.FieldName != null && !subcalcField.FieldName.Equals(cntField.FieldName))
                {
                    subCalcSchema.Add(subcalcField);
                }
            }

            subCalcSchema.Insert(0, cntField);

            // Every known chart type can be added here.
            var chartModel = new AddChartDialogContent(subCalcSchema.ToArray(), ChartHost.KnownCharts);
            chartModel.InstanceId = adHocChartModel.InstanceId;
            chartModel.ReportId = adHocChartModel.ReportId;
            chartModel.GroupBy = adHocChartModel.GroupBy;
            chartModel.ComponentId = adHocChartModel.ComponentId;
            return View("~/Areas/HtmlPage/Views/Page/_AddAdHocChart.cshtml", chartModel);
        }

        [Route("Page/EditReportColumn")]
        public IActionResult EditReportColumn(string contextId)
        {
            // A null context id returns an empty result; otherwise the context is registered as an
            // editor and its snapshot rendered in the property grid, the same way as the print
            // window.
            if (contextId != null)
            {
                var providerEditorId = contextProviderService.RegisterEditor(userContext, contextId);
                var snapshot = contextProviderService.GetSnapshot(userContext, providerEditorId);

                var propertyGridViewModel = new ContextProviderNodeModel();
                propertyGridViewModel.EditingContextID = providerEditorId;
                propertyGridViewModel.ContextProviderNode = snapshot;

                ViewBag.IsDynamicObject = true;

                return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", propertyGridViewModel);
            }
            else
            {
                return new EmptyResult();
            }
        }

        [Route("Page/LoadReportForAdvancedDataGrid")]
        public string LoadReportForAdvancedDataGrid([FromBody] SilverAdvancedDataGridModel silverAdvancedDataGridModel)
        {
            // Builds the options for an advanced data grid component and returns them as a JSON
            // string rather than a view; a null body returns an empty string.
            if (silverAdvancedDataGridModel == null)
            {
                return string.Empty;
            }

            // Multiple-select grid mode turns on both the multi-select start and the group actions
            // button; a preview is shown only when ShowPreview is set, using PreviewMode.
            var commonModel = new ReportViewCommonModel(new ReportViewerPart
            {
                HideSilverpartHeader = true,
                StartInMultiSelectMode = silverAdvancedDataGridModel.Component.GridMode == AdvancedDataGridMode.MultipleSelect,
                ShowGroupActionsButton = silverAdvancedDataGridModel.Component.GridMode == AdvancedDataGridMode.MultipleSelect,
                PreviewDisplayMode = silverAdvancedDataGridModel.Component.ShowPreview
                    ? silverAdvancedDataGridModel.Component.PreviewMode
                    : PreviewDisplayMode.None,
                AutoSelectFirstRow = silverAdvancedDataGridModel.Component.AutoSelectFirstRow
            });

            commonModel.ReportViewerModel.ComponentId = silverAdvancedDataGridModel.Component.ComponentId;
            commonModel.ReportViewerModel.InstanceId = silverAdvancedDataGridModel.InstanceId;
            commonModel.ReportViewerModel.ReportId = silverAdvancedDataGridModel.ReportId;

            // don't save grid settings
            commonModel.ReportContextInfo.Configuration.SaveGridSettings = false;

            // do not clear the context if folder is not visible, because the report def is being set based on form session info
            commonModel.ReportContextInfo.Configuration.ClearContextBasedOnFolderVisiblity = false;

            // The only filter is the form session id, keyed by component id, for example
            // "abc_formSessionInfoId.Value" for component "abc".
            commonModel.ReportContextInfo.Configuration.FilterValues = new[]{
                new DataPair(
                    silverAdvancedDataGridModel.Component.ComponentId + "_formSessionInfoId.Value",
                    silverAdvancedDataGridModel.FormSessionInfoId)
            };


            // Empty strings go to the three arguments after the report id, and page 0 of the data
            // output is built for the given form session.
            commonModel.ReportContextInfo.ReportViewContext = reportViewService.BuildFormSessionBasedReportViewInfo(userContext, silverAdvancedDataGridModel.ReportId
              , "", "", "", commonModel.ReportContextInfo.Configuration, 0, ReportTextOutputType.Data, silverAdvancedDataGridModel.FormSessionInfoId);

            commonModel.ReportViewerModel.PostData = new
            {
                reportId = silverAdvancedDataGridModel.ReportId,
                folderId = silverAdvancedDataGridModel.Component.FolderId,
                rowsPerPage = commonModel.ReportContextInfo.RowsPerPage,
                instanceId = silverAdvancedDataGridModel.InstanceId
            };

            var designerSettings = portalSettingService.GetDesignerSettings(userContext);

            commonModel.DesignerSettings = designerSettings;

            var reportGridSettings = new ReportGridSettings(commonModel);
            commonModel.ReportGridSettings = reportGridSettings;

            commonModel.ReportViewConfigurationModel = new ReportViewConfigurationModel(commonModel);

            // TypeNameHandling.Objects writes a $type entry for each object and the contract
            // resolver camel-cases property names, so the client receives typed, camelCase
            // options.
            return JsonConvert.SerializeObject(new ReportContextOptions(commonModel), Formatting.None, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            });
        }

        [Route("Page/OpenSaveReportDefinitionDialog")]
        public IActionResult OpenSaveReportDefinitionDialog(string instanceId, string reportName, string reportContextId)
        {
            var saveReportDialogModel = new SaveReportDialogModel();
            saveReportDialogModel.InstanceId = instanceId;
            saveReportDialogModel.ReportName = reportName;
            saveReportDialogModel.ReportContextId = reportContextId;

            // Overwriting is offered only when a context id is given and the service returns
            // report info saying the user can edit that report; otherwise CanOverrideReport is not
            // set.
            if (!string.IsNullOrEmpty(reportContextId))
            {
                ReportViewInfo reportViewInfo = reportViewService.UpdateReportViewContextUserAccess(userContext, reportContextId);
                saveReportDialogModel.CanOverrideReport = reportViewInfo != null && reportViewInfo.CanEditReport;
            }

            return View("~/Areas/HtmlPage/Views/Page/_SaveReportDialog.cshtml", saveReportDialogModel);
        }

        [Route("Page/OnSaveReport")]
        public IActionResult OnSaveReport([FromBody] ReportViewModel model)
        {
            // Report and folder ids fall back to the part's defaults when the request does not
            // send them.
            var reportId = model.ReportID ?? model.DefaultReportID;
            var folderId = model.FolderId ?? model.DefaultFolderID;
            // Enum.Parse throws for a name that is not a SaveReportMode member, and a member not
            // listed in the switch saves nothing.
            SaveReportMode saveReportMode = (SaveReportMode)Enum.Parse(typeof(SaveReportMode), model.SaveReportMode);
            // Only ContextId is set on this object from the request; the Configuration handed to
            // the save calls is the one the constructor gives it.
            ReportViewContext originalContext = new ReportViewContext(folderId, reportId, null);
            originalContext.ContextId = model.ReportContextId;
            ReportViewContext viewContext = null;

            switch (saveReportMode)
            {
                // Override report
                case SaveReportMode.OverrideCurrentReport:
                    reportViewService.SaveReport(this.userContext, originalContext.ContextId, originalContext.Configuration);
                    break;

                case SaveReportMode.SaveAsInSharedFolder:
                    // The last argument tells the shared-folder copy (true) from the user's own
                    // copy (false); both return the context whose ids redirect the reload below.
                    viewContext = reportViewService.SaveReportAs(userContext, originalContext.ContextId, model.ReportName, originalContext.Configuration, true);

                    break;

                case SaveReportMode.SaveAsMyCopy:
                    viewContext = reportViewService.SaveReportAs(userContext, originalContext.ContextId, model.ReportName, originalContext.Configuration, false);

                    break;
            }

            // A Save As that returns a context with both ids set switches the reload to the new
            // report and to the folder the copy was saved in.
            if (viewContext != null && viewContext.ReportId != null && viewContext.FolderId != null)
            {
                reportId = viewContext.ReportId;
                folderId = viewContext.FolderId;
            }

            // The view is rebuilt on page 0 of the data output only when a configuration exists,
            // and the model's grid fields are filled from the rebuilt context.
            if (originalContext.Configuration != null)
            {
                viewContext = reportViewService.BuildReportViewInfo(this.userContext, reportId, folderId, null, null, originalContext.Configuration, 0, ReportTextOutputType.Data);
                if (viewContext != null)
                {
                    model.ReportID = viewContext.ReportId;
                    model.FolderId = viewContext.FolderId;
                    model.IsGridViewEnabled = true;
                    model.ReportViewContext = viewContext;
                    model.ReportViewConfiguration = viewContext.Configuration;

                    if (viewContext.Configuration.RowsPerPage != null)
                        model.NumberOfRowsPerPage = viewContext.Configuration.RowsPerPage.Value;
                }
            }

            // The response is a fresh LoadReport for the possibly new report and folder, using the
            // part's initial data and the Default output type, so LoadReport's designer-default
            // rules apply.
            var reportCompactModel = new ReportCompactModel();
            reportCompactModel.ReportId = reportId;
            reportCompactModel.ReportTextOutputType = ZalvoVia.Mvc.Host.Models.ReportViews.Default;
            reportCompactModel.ReportViewerPart = model.InitialData;
            reportCompactModel.FolderId = folderId;
            reportCompactModel.InstanceId = model.InstanceID;

            return LoadReport(reportCompactModel);

        }


        [Route("Page/SaveReportSnapshot")]
        public void SaveReportSnapshot(string reportContextId, string snapShotName)
        {
            try
            {
                // The snapshot is saved only under a name not yet used. Any exception in this
                // block, from the existence check, the save or the duplicate-name throw, is
                // replaced by an exception with the same duplicate-name message.
                bool snapshotExists = this.reportViewService.ReportViewSnapshotExists(this.userContext, reportContextId, snapShotName);

                if (snapshotExists)
                {
                    throw new Exception(String.Format("Report have the snapshot with name {0}", snapShotName));
                }
                this.reportViewService.SaveReportViewSnapshot(this.userContext, reportContextId, snapShotName);
            }
            catch (Exception)
            {
                throw new Exception(String.Format("Report have the snapshot with name {0}", snapShotName));
            }
        }


        [Route("Page/RenderReportForTileMobile")]
        public IActionResult RenderReportForTileMobile([FromBody] TileDrillDownModel tileDrillDownModel)
        {
            // Mobile tile drill-down renders the viewer partial locked to the single Text mode for
            // the tile's report and folder.
            var model = new ReportViewerPartCompactModel(new ReportViewerPart { DefaultReportID = tileDrillDownModel.ReportId, DefaultFolderID = tileDrillDownModel.FolderId })
            {
                Mode = "Text",
                SupportedModes = new[] { "Text" },
                TileDrillDownModel = tileDrillDownModel
            };
            return View("~/Areas/HtmlPage/Views/Page/_ReportViewerPartial.cshtml", model);
        }
        /// <summary>
        /// This method os written exclusively for calling from reportviewer ajax method
        /// </summary>
        /// <param name="reportViewerPartCompact"></param>
        /// <returns></returns>
        [Route("Page/RenderReportPartial")]
        public IActionResult RenderReportPartial([FromBody] ReportViewerPartCompactModel reportViewerPartCompact)
        {
            // Rendering is handed to a view component, which receives the posted model under the
            // name reportViewerPartCompact.
            return ViewComponent(typeof(RenderReportPartialViewComponent), new { reportViewerPartCompact });
        }
        [Route("Page/RenderTileReportView")]
        public IActionResult RenderTileReportView(string TileType, string ReportId, string FolderId, string reportContextId,
           string componentId, string SortStyle = "NoSort")
        {
            // Picks the tile whose Name equals TileType; with no match Tile is null and the view
            // gets only the identifiers. SortStyle defaults to "NoSort".
            TileViewModel tileViewModel = new TileViewModel();
            Tile[] tiles = reportViewService.GetTiles(userContext, reportContextId);
            tileViewModel.Tile = tiles.FirstOrDefault((tilee => tilee.Name == TileType));
            tileViewModel.TileType = TileType;
            tileViewModel.SortStyle = SortStyle;
            tileViewModel.ReportId = ReportId;
            tileViewModel.FolderId = FolderId;
            tileViewModel.ReportContextId = reportContextId;
            tileViewModel.ComponentId = componentId;

            return View("~/Areas/HtmlPage/Views/Page/_PartialTileReportViewer.cshtml", tileViewModel);
        }

        [Route("Page/RenderCalanderView")]
        public IActionResult RenderCalanderView(string reportContextId, string instanceId, DateTime? date = null)
        {
            // The calendar is rendered by the RenderMobileCalendar view component; a null date is
            // passed through unchanged.
            return ViewComponent(typeof(RenderMobileCalendar), new { reportContextId, instanceId, date });
        }

        [Route("Page/LoadMatrixPartOnReportChange")]
        public IActionResult LoadMatrixPartOnReportChange([FromBody] MatrixPartModel matrixPartModel)
        {
            // The matrix part arrives as JSON and is pointed at the newly selected report before
            // rendering.
            var model = new TypedSilverlightComponentModel<MatrixPart>(JsonConvert.DeserializeObject<MatrixPart>(matrixPartModel.MatrixPartData), null);
            model.FolderId = matrixPartModel.FolderId;
            model.TypedComponent.ReportId = matrixPartModel.SelectedReportId;
            ViewBag.ComponentId = matrixPartModel.ComponentId;

            return View("MatrixPartView", model);
        }


        [Route("Page/RenderMatrixIntersectiondata")]
        public IActionResult RenderMatrixIntersectiondata(TorveNor.Design.Report.Matrix.IntersectionTemplate.TableTemplate tableTemplate, DataPair[] values, IntersectionType intersectionType, EntityReportAction[] entityReportActions)
        {
            // Actions are dropped entirely when none are sent or when the first one carries the
            // text "null" as its EntityID.
            if (entityReportActions == null || !entityReportActions.Any() || entityReportActions[0].EntityID == "null")
            {
                entityReportActions = null;
            }
            var intersectionTemplateModel = new ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.IntersectionTemplate
            {
                TableTemplate = tableTemplate,
                Values = values,
                IntersectionType = intersectionType,
                Actions = entityReportActions
            };

            return View("~/Areas/HtmlPage/Views/Page/_MatrixIntersectionTemplateView.cshtml", intersectionTemplateModel);
        }

        [Route("Page/FilterMatrixSearch")]
        public IActionResult FilterMatrixSearch([FromBody] MatrixPartModel matrixPartModel)
        {
            var matrix = JsonConvert.DeserializeObject<MatrixPart>(matrixPartModel.MatrixPartData);
            Output output = new Output();
            // An empty search computes the whole matrix and any other text a filtered one; the
            // deserialized matrix part supplies only the report id and display settings.
            if (string.IsNullOrEmpty(matrixPartModel.SearchText))
            {
                output = reportViewService.ComputeReportViewInfoMatrix(userContext, matrixPartModel.ReportContextId);
            }
            else
            {
                output = reportViewService.ComputeFilteredReportViewInfoMatrix(userContext, matrixPartModel.ReportContextId, matrixPartModel.SearchText);
            }


            // The view reads these members by name from the expando, so keys such as
            // instanceIdForReportHeader must match what _MatrixPartView reads.
            dynamic routeData = new ExpandoObject();
            routeData.ReportId = matrix.ReportId;
            routeData.FolderId = matrixPartModel.FolderId;
            routeData.matrix = matrix;
            routeData.output = output;
            routeData.instanceIdForReportHeader = matrixPartModel.InstanceIdForReportHeader;
            routeData.componentId = matrixPartModel.ComponentId;
            routeData.reportContextId = matrixPartModel.ReportContextId;

            return View("~/Areas/HtmlPage/Views/Report/_MatrixPartView.cshtml", routeData);
        }

        [Route("Page/LoadMatrixReport")]
        public IActionResult LoadMatrixReport([FromBody] MatrixPartModel matrixPartModel)
        {
            var configuration = new ReportViewConfiguration();
            // A new empty configuration builds the matrix on page 0 of the Matrix output; the view
            // then gets the new context's id, not one from the request.
            ReportViewContext reportViewContext = reportViewService.BuildReportViewInfo(userContext, matrixPartModel.ReportId,
                matrixPartModel.FolderId, null, null, configuration, 0, ReportTextOutputType.Matrix);
            var matrix = JsonConvert.DeserializeObject<MatrixPart>(matrixPartModel.MatrixPartData);

            dynamic matrixModel = new ExpandoObject();
            matrixModel.ReportId = matrixPartModel.ReportId;
            matrixModel.FolderId = matrixPartModel.FolderId;
            matrixModel.matrix = matrix;
            matrixModel.output = reportViewContext.MatrixOutput;
            matrixModel.instanceIdForReportHeader = matrixPartModel.InstanceIdForReportHeader;
            matrixModel.componentId = matrixPartModel.ComponentId;
            matrixModel.reportContextId = reportViewContext.ContextId;



            return View("~/Areas/HtmlPage/Views/Report/_MatrixPartView.cshtml", matrixModel);
        }

        [Route("Page/ShowHideMatrixRowCol")]
        public IActionResult ShowHideMatrixRowCol([FromBody] MatrixPartModel matrixPartModel)
        {

            // Only the exact strings "true" and "Row" count, so anything else means show and
            // column. The dimension is hidden or shown first, and the matrix is recomputed
            // afterwards so the response reflects the change.
            bool isHide = matrixPartModel.IsHide == "true" ? true : false;
            dynamic routeData = new ExpandoObject();
            routeData.ReportId = matrixPartModel.ReportId;
            routeData.FolderId = matrixPartModel.FolderId;
            // The matrix part here is built fresh rather than taken from the request, with header
            // and configuration shown.
            routeData.matrix = new MatrixPart() { ShowSilverpartHeader = true, ReportId = matrixPartModel.ReportId, KeepSearchOpen = matrixPartModel.KeepSearchOpen == "true", ShowConfiguration = true };
            routeData.SeacrhText = matrixPartModel.SearchText;
            routeData.instanceIdForReportHeader = matrixPartModel.InstanceIdForReportHeader;
            routeData.componentId = matrixPartModel.ComponentId;
            routeData.LoadType = matrixPartModel.LoadType;
            routeData.reportContextId = matrixPartModel.ReportContextId;
            bool isRow = matrixPartModel.TypeOfCell == "Row" ? true : false;
            if (isHide)
            {
                reportViewService.HideMatrixDimensionByName(userContext, matrixPartModel.ReportContextId, matrixPartModel.DimentionId, matrixPartModel.DimentionName, isRow);
            }
            else
            {
                reportViewService.ShowMatrixDimensionByName(userContext, matrixPartModel.ReportContextId, matrixPartModel.DimentionId, matrixPartModel.DimentionName, isRow);
            }
            Output output = null;

            // The literal "*Null*" selects the unfiltered matrix; every other value, including an
            // empty string, goes to the filtered computation.
            if (matrixPartModel.SearchText == "*Null*")
            {
                output = reportViewService.ComputeReportViewInfoMatrix(userContext, matrixPartModel.ReportContextId);
            }
            else
            {
                output = reportViewService.ComputeFilteredReportViewInfoMatrix(userContext, matrixPartModel.ReportContextId, matrixPartModel.SearchText);
            }

            routeData.output = output;

            return View("~/Areas/HtmlPage/Views/Report/_MatrixPartView.cshtml", routeData);
        }

        [Route("Page/DisplayChartForReport")]
        public IActionResult DisplayChartForReport([FromBody] ReportChartModel model)
        {
            // Chart rendering is handed to the DisplayChartForReport view component with the
            // posted model.
            return ViewComponent(typeof(DisplayChartForReport), new { model });
        }

        [Route("Page/UpdateChartView")]
        public void UpdateChartView([FromBody] LoadReportDataModel model)
        {
            // Stores the posted configuration on the existing context with the Data output type,
            // using the one-based page index lowered by one and clamped at 0; nothing is returned
            // to the page.
            reportViewService.UpdateReportViewInfo(userContext, model.ReportContextId, model.Configuration, Math.Max(0, model.PageIndex - 1), ReportTextOutputType.Data);
        }

        [Route("Page/PrintButtonPreview")]
        public IActionResult PrintButtonPreview(PrintExportModel model)
        {
            // Runtime values are optional: without Data the export gets an empty dictionary. The
            // export runs before the response, and the page receives only a query string for
            // fetching the result.
            var data = new Dictionary<string, DataPair[]>();
            if (!string.IsNullOrEmpty(model.Data))
            {
                data = JsonConvert.DeserializeObject<Dictionary<string, DataPair[]>>(model.Data);
            }
            PrintExportJobResult jobResult = GetExportedReportPreview(model.PrintContextId, data, model.ForDownload);
            var url = GetReportPrintQueryParameters(jobResult, "print");
            return Json(url);
        }
        [Route("Page/GetTextReportOutput")]
        public IActionResult GetTextReportOutput(TextOutputModel textModel)
        {
            // The one-based page index is lowered by one before the fetch, and the view gets the
            // context's PageIndex plus one, so page 3 fetches index 2 and shows as 3; 0 stays 0.
            if (textModel.pageIndex > 0)
            {
                textModel.pageIndex -= 1;
            }
            // Report info is read only for its default text-view group name. outputMode must name
            // a ReportTextOutputType member, or Enum.Parse throws.
            ReportViewInfo reportViewInfo = reportViewService.GetReportViewInfo(userContext, textModel.reportId);
            var outputMode = (ReportTextOutputType)Enum.Parse(typeof(ReportTextOutputType), textModel.outputMode);
            ReportViewContext reportViewContext = null;
            ReportViewResult reportViewResult = null;

            // The reportViewContext field carries the context id in and out: after the call it
            // holds the id of the context the service returned, which is what the view receives.
            reportViewContext = this.reportViewService.GetReportViewData(this.userContext, textModel.reportViewContext, textModel.pageIndex, outputMode);
            if (reportViewContext != null)
            {
                reportViewResult = reportViewContext.ReportViewResult;
                textModel.reportViewContext = reportViewContext.ContextId;
            }
            else
            {
                return Content("");
            }

            ViewData["outputMode"] = textModel.outputMode;
            ViewData["reportId"] = textModel.reportId;
            ViewData["folderId"] = textModel.folderId;
            ViewData["groupNo"] = textModel.groupNo;
            ViewData["NoDataMessage"] = textModel.NoDataMessage;
            // Each summary flag is forced on when the requested mode is that summary type;
            // otherwise it follows what the context reports.
            ViewData["hasBlurbSummary"] = outputMode == ReportTextOutputType.Blurb || reportViewContext.HasBlurbSummary;
            ViewData["hasTextSummary"] = outputMode == ReportTextOutputType.Text || reportViewContext.HasTextSummary;

            return View("~/Areas/HtmlPage/Views/Page/_TextReportItemsView.Mobile.cshtml"
                         , new
                         {
                             instanceID = textModel.instanceID,
                             userContext = userContext,
                             minPrimaryActions = textModel.minPrimaryActions,
                             minSecondaryActions = textModel.minSecondaryActions,
                             showActionBar = textModel.showActionBar,
                             folderId = textModel.folderId,
                             columnToDisplay = textModel.columnToDisplay,
                             defaultTextViewGroupName = reportViewInfo.DefaultTextViewGroupName,
                             reportViewContext = textModel.reportViewContext,
                             pageIndex = reportViewContext.PageIndex + 1,
                             pageCount = reportViewContext.PageCount,
                             firstRowIndex = reportViewResult.RowCount
                         });
        }

        [Route("Page/RenderDrillDownReport")]
        public ActionResult RenderDrillDownReport([FromBody] ReportDrillDownModel drillModel)
        {
            // A missing instance id is replaced by a new Guid with hyphens removed, 32 hex
            // characters, so the drill-down gets an instance id of its own.
            drillModel.InstanceId = drillModel.InstanceId != null ? drillModel.InstanceId : Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
            ReportContextInfo reportContextInfo = null;
            ReportViewContext viewContext = null;
            ReportTextOutputType textOutputType = ReportTextOutputType.Data;

            // The drill-down uses a fixed viewer part with saving, report selection and the save
            // and RTE buttons turned off.
            var silverPart = new ReportViewerPart();
            silverPart.SilverPartType = SilverPartType.Chromeless; // the drill down shows in a modal dialog
            silverPart.AllowReportSelection = false;
            silverPart.SaveSelectedReportMode = SettingsSaveMode.None;
            silverPart.SaveGridSettingsMode = SettingsSaveMode.None;
            silverPart.ShowReportSaveButton = OptionShowMode.Off;
            silverPart.ShowRTEButton = OptionShowMode.Off;
            silverPart.ReportViews = Views.Text | Views.Blurb | Views.Cells | Views.Tabular; // show report view options for drill down
            silverPart.GridModeNavigateBehavior = NavigateBehavior.Popup;
            silverPart.ShowFiltersMode = ShowFiltersMode.Visible;
            silverPart.DefaultViewName = drillModel.DrillDownMode;
            silverPart.PreviewDisplayMode = PreviewDisplayMode.Dialog;

            var commonModel = new ReportViewCommonModel(silverPart);
            commonModel.IsDrillDownReport = true;
            commonModel.ReportContextInfo = new ReportContextInfo(silverPart);

            var designerSettings = portalSettingService.GetDesignerSettings(userContext);
            commonModel.DesignerSettings = designerSettings;

            commonModel.ReportViewerModel.InstanceId = drillModel.InstanceId;
            commonModel.ReportViewerModel.DefaultMode = drillModel.DrillDownMode;

            // Maps the requested view name to an output type: "Data" and "Grid" both give Data,
            // and an unknown name also stays on Data.
            switch (drillModel.DrillDownMode)
            {
                case "Data":
                case "Grid":
                    textOutputType = ReportTextOutputType.Data;
                    break;

                case "Text List":
                    textOutputType = ReportTextOutputType.Text;
                    break;

                case "Rich Text":
                    textOutputType = ReportTextOutputType.Blurb;
                    break;

                case "Layout Based View":
                    textOutputType = ReportTextOutputType.Cells;
                    break;
            }
            commonModel.ReportViewerModel.SelectedReportViews = new[] { "Data", "Text List", "Rich Text", "Layout Based View" };
            commonModel.ReportViewerModel.IsDrillDown = true;

            // The source of the drill decides how the drilled context is built from the caller's
            // ReportContextId: a matrix cell, a tile, a chart or a calendar date range. Any other
            // DrillDownFrom value leaves the context that ReportContextInfo was created with.
            switch (drillModel.DrillDownFrom)
            {
                case "Matrix":
                    commonModel.ReportContextInfo.ReportViewContext = reportViewService.DrillMatrix(userContext, drillModel.ReportContextId, 0, textOutputType, drillModel.MatrixCellId);
                    break;

                case "Tiles":
                    commonModel.ReportContextInfo.ReportViewContext = reportViewService.LoadReportTileData(userContext, drillModel.ReportContextId, 0, textOutputType, drillModel.TileId, drillModel.TileName ?? string.Empty);
                    break;

                case "Charts":
                    // A chart drill with a chart id rebuilds the chart request so the service can
                    // find the clicked series. Without a chart id or a context id, the report is
                    // loaded fresh from folder and report ids; with a context id but no chart id,
                    // it is rebuilt with no configuration.
                    if (!string.IsNullOrWhiteSpace(drillModel.ChartId))
                    {
                        var chartArrayModel = new ChartArrayModel
                        {
                            AvailabelSeriesName = drillModel.ChartAvailableSeriesNames,
                            UseMatrixAssource = drillModel.UseMatrixAsSource,
                            ReportContextId = drillModel.ReportContextId,
                            ChartType = drillModel.ChartType,
                            SeriesName = drillModel.SeriesNames,
                            FieldsDefinition = drillModel.FieldsDefinition
                        };
                        commonModel.ReportContextInfo.ReportViewContext = reportViewService.DrillChart(userContext, drillModel.ReportContextId, 0, textOutputType, drillModel.UseMatrixAsSource, drillModel.ChartId, chartArrayModel);
                        break;
                    }
                    else if (string.IsNullOrWhiteSpace(drillModel.ReportContextId))
                    {
                        var reportModel = new LoadReportModel
                        {
                            FolderId = drillModel.FolderId,
                            ReportId = drillModel.ReportId,
                            ReportContextId = "",
                            ReportOutputType = ReportHeaderModel.GetReportTextOutputType(commonModel.ReportViewerModel.DefaultMode),
                            SnapShotName = "",
                            Configuration = commonModel.ReportContextInfo.Configuration,
                            PageIndex = 0
                        };
                        commonModel.ReportContextInfo.ReportViewContext = LoadReportViewInfo(reportModel);
                        break;
                    }
                    else
                        commonModel.ReportContextInfo.ReportViewContext = this.reportViewService.BuildReportViewInfo(userContext, drillModel.ReportId, drillModel.FolderId, null, null, null, 0, textOutputType);
                    break;

                case "Calendar":
                    // Both dates must be present and match CultureHelper's date-time format
                    // exactly, or ParseExact throws; with either missing, no calendar drill
                    // happens.
                    if (!string.IsNullOrEmpty(drillModel.CalendarStartDate) && !string.IsNullOrEmpty(drillModel.CalendarEndDate))
                    {
                        var startDate = DateTime.ParseExact(drillModel.CalendarStartDate, CultureHelper.GetDateTimeFormat(), CultureInfo.InvariantCulture);
                        var endDate = DateTime.ParseExact(drillModel.CalendarEndDate, CultureHelper.GetDateTimeFormat(), CultureInfo.InvariantCulture);
                        commonModel.ReportContextInfo.ReportViewContext = this.reportViewService.DrillCalendar(userContext, drillModel.ReportContextId, startDate, endDate, textOutputType);
                    }
                    break;
            }

            var repView = commonModel.ReportContextInfo.ReportViewContext;
            // The title from the request takes precedence; the context's own override is used only
            // when the request does not supply one.
            if (drillModel.OverrideDrillDownReportTitle && !string.IsNullOrEmpty(drillModel.DrillDownReportTitle))
            {
                silverPart.Title = drillModel.DrillDownReportTitle;
            }
            else if (repView != null && repView.OverrideDrillDownReportTitle && !string.IsNullOrEmpty(repView.DrillDownReportTitle))
            {
                silverPart.Title = repView.DrillDownReportTitle;
            }

            // viewContext is taken from the common model's context; when no context was produced,
            // the request fails with a message asking the user to click again.
            if (reportContextInfo == null && commonModel.ReportContextInfo.ReportViewContext != null)
                viewContext = commonModel.ReportContextInfo.ReportViewContext;
            else
                if (reportContextInfo != null)
                viewContext = reportContextInfo.ReportViewContext;

            if (viewContext == null)
            {
                throw new BusinessRuleException("Page was idle for long time, we re-created the data, please click the chart again.");
            }
            commonModel.ReportViewerModel.FolderId = commonModel.ReportContextInfo.ReportViewContext.FolderId;
            commonModel.ReportViewerModel.ReportId = commonModel.ReportContextInfo.ReportViewContext.ReportId;
            commonModel.ReportViewerModel.ReportContextId = commonModel.ReportContextInfo.ReportViewContext.ContextId;

            // The whole drill model, including the generated instance id, is serialized into
            // PostData.
            string drillModelInString = JsonConvert.SerializeObject(drillModel);
            commonModel.ReportViewerModel.PostData = new
            {
                drillDown = drillModelInString,
            };

            var reportGridSettings = new ReportGridSettings(commonModel);
            commonModel.ReportGridSettings = reportGridSettings;
            // The search key arrives URL-encoded and is decoded before use, so "north%20east"
            // becomes "north east"; an empty key clears the text filter.
            commonModel.ReportContextInfo.Configuration.TextFilter = string.IsNullOrEmpty(drillModel.ReportSearchKey)  ? null : WebUtility.UrlDecode(drillModel.ReportSearchKey);

            return View("_ReportViewerCommonView", commonModel);
        }

        [Route("Page/RenderWijmoCalendar")]
        public ActionResult RenderWijmoCalendar(WijmoCalendarModel model)
        {
            return View("~/Areas/HtmlPage/Views/Report/_CalenderPartView.cshtml", model);
        }

        [Route("Page/ReleaseDesignReportContext")]
        public void ReleaseDesignReportContext(string reportContextId)
        {
        }

        [Route("Page/RenderMatrixPartView")]
        public IActionResult RenderMatrixPartView([FromBody] MatrixPartInfo matrixPartInfo)
        {
            // Reads page 0 of the Matrix output for the existing context; a missing context gives
            // an empty body.
            ReportViewContext reportViewContext = reportViewService.GetReportViewData(userContext, matrixPartInfo.ReportContextId, 0, ReportTextOutputType.Matrix);
            if (reportViewContext != null)
            {
                dynamic matrixModel = new ExpandoObject();
                matrixModel.ReportId = reportViewContext.ReportId;
                matrixModel.FolderId = matrixPartInfo.FolderId;
                matrixModel.matrix = matrixPartInfo.MatrixPart;
                matrixModel.output = reportViewContext.MatrixOutput;
                matrixModel.instanceIdForReportHeader = matrixPartInfo.InstanceIdForReportHeader;
                matrixModel.componentId = matrixPartInfo.ComponentId;
                matrixModel.reportContextId = reportViewContext.ContextId;

                return View("~/Areas/HtmlPage/Views/Report/_MatrixPartView.cshtml", matrixModel);
            }
            else
            {
                return Content("");
            }
        }

        [Route("Page/RenderMatrixView")]
        public ActionResult RenderMatrixView([FromBody] LoadReportDataModel model)
        {
            // InitialData is the viewer part as JSON; only its sizing and drill-view settings are
            // copied onto a new matrix part.
            var reportViewerInfo = JsonConvert.DeserializeObject<ReportViewerPart>(model.InitialData);

            var matrixPart = new MatrixPart();
            matrixPart.ReportId = model.ReportId;
            matrixPart.ColumnSizeMode = reportViewerInfo.ColumnSizeMode;
            matrixPart.ColumnDesiredWidth = reportViewerInfo.ColumnDesiredWidth;
            matrixPart.MinimumColumnWidth = reportViewerInfo.MinimumColumnWidth;
            matrixPart.RowSizeMode = reportViewerInfo.RowSizeMode;
            matrixPart.RowDesiredHeight = reportViewerInfo.RowDesiredHeight;
            matrixPart.MinimumRowHeight = reportViewerInfo.MinimumRowHeight;
            matrixPart.ItemSizeMode = reportViewerInfo.ItemSizeMode;
            matrixPart.ItemHeight = reportViewerInfo.ItemHeight;
            matrixPart.ItemWidth = reportViewerInfo.ItemWidth;
            matrixPart.DataDrillView = reportViewerInfo.DataDrillView;

            var matrixData = reportViewService.ComputeReportViewInfoMatrix(this.userContext, model.ReportContextId);

            dynamic matrixModel = new ExpandoObject();
            matrixModel.ReportId = model.ReportId;
            matrixModel.FolderId = model.FolderId;
            matrixModel.matrix = matrixPart;
            matrixModel.output = matrixData;
            matrixModel.instanceIdForReportHeader = model.InstanceId;
            // Braces and hyphens are removed from the component id, so "{1a2b-3c}" becomes
            // "1a2b3c"; ComponentId must not be null.
            matrixModel.componentId = model.ComponentId.Replace("{", "").Replace("}", "").Replace("-", "");
            matrixModel.reportContextId = model.ReportContextId;
            matrixModel.noDataMessage = model.NoDataMessage;
            matrixModel.noDataMessageCssClass = model.NoDataMessageCssClass;

            return View("~/Areas/HtmlPage/Views/Report/_MatrixPartView.cshtml", matrixModel);

        }
        /// <summary>
        /// Shared by the Update and Render actions to rebuild the common model against an existing
        /// context. Unlike LoadReport, the default mode comes from the requested output type rather
        /// than the part's default view name, group and sort names are used as received, and the
        /// context is updated through UpdateReportViewInfo instead of being built. A null return
        /// means no ReportContextId was sent.
        /// </summary>
        private ReportViewCommonModel GetReportviewCommonModel(ReportCompactModel rcm)
        {
            if (string.IsNullOrEmpty(rcm.ReportContextId))
            {
                return null;
            }

            var reportViewer = rcm.ReportViewerPart;
            var commonModel = new ReportViewCommonModel(reportViewer);

            commonModel.ReportContextInfo = new ReportContextInfo(reportViewer);
            commonModel.ReportViewerModel.ComponentId = rcm.ComponentId;
            commonModel.ReportContextInfo.ReportViewContext.FolderId = rcm.FolderId;
            commonModel.ReportViewerModel.InstanceId = rcm.InstanceId;
            commonModel.ReportViewerModel.FolderId = rcm.FolderId;
            commonModel.ReportViewerModel.ReportId = rcm.ReportId;

            var designerSettings = portalSettingService.GetDesignerSettings(userContext);
            commonModel.DesignerSettings = designerSettings;
            var allowedViewModes = new string[] { "Data", "Rich Text", "Text List", "Matrix", "Layout Based View", "Calendar", "Tiles", "Charts", "Hierarchical View", "Columns" }
               .SelectMany(x => reportViewer.SelectedReportViews, (x, y) => new { x1 = x, y1 = y })
               .Where(x => x.y1.Contains(x.x1)).Select(x => x.y1).ToList();
            // The requested output type is turned back into a display name and kept only if the
            // part allows it, else "Data".
            commonModel.ReportViewerModel.DefaultMode = allowedViewModes.FirstOrDefault((string s) => s.Equals(ReportHeaderModel.GetReportDisplayMode(rcm.ReportTextOutputType))) ?? "Data";
            
            commonModel.ReportViewerModel.SelectedReportViews = reportViewer.SelectedReportViews;
            commonModel.ReportViewerModel.IsDrillDown = false;
            commonModel.ReportViewerModel.ShouldLoadTree = rcm.ShouldLoadTree;

            // Unless a reset is requested, posted columns, groups and sorts are applied much as in
            // LoadReport, except that a missing GroupBy or SortBy leaves the existing Groups or
            // Sorts untouched, and an empty groups array sets Sorts to the posted sorts.
            if (!rcm.ResetConfiguration)
            {
                string[] groups = rcm.GroupBy != null ? JsonConvert.DeserializeObject<string[]>(rcm.GroupBy) : null;
                string[] sorts = rcm.SortBy != null ? JsonConvert.DeserializeObject<string[]>(rcm.SortBy) : null;

                if (!string.IsNullOrWhiteSpace(rcm.Columns))
                {
                    var tempConfig = JsonConvert.DeserializeObject<ReportColumnInfo[]>(rcm.Columns);
                    commonModel.ReportContextInfo.Configuration.Columns = tempConfig;
                }

                if (commonModel.ReportContextInfo.Configuration != null && commonModel.ReportContextInfo.Configuration.Columns != null)
                {
                    commonModel.ReportContextInfo.ReportViewContext.Configuration = BuildReportConfiguration(commonModel.ReportContextInfo.Configuration, groups, sorts);

                }
                else
                {
                    if (groups != null)
                    {
                        var sortsNotInGrouping = groups
                           .SelectMany(x => sorts ?? new string[0], (x, y) => new { x1 = x, y1 = y })
                           .Where(x => x.y1.Contains(x.x1)).Select(x => x.y1);
                        
                        commonModel.ReportContextInfo.Configuration.Sorts = groups.Length == 0 ? sorts : sortsNotInGrouping.ToArray().Union(sorts ?? new string[0]).ToArray(); ;
                        commonModel.ReportContextInfo.Configuration.Groups = groups.ToArray();
                    }
                    else if (sorts != null)
                    {
                        commonModel.ReportContextInfo.Configuration.Sorts = sorts; ;
                    }
                }
            }
            else
            {
                // A reset empties the columns, clears groups and sorts, keeps only the posted text
                // filter and reapplies the part's grid-saving flags.
                commonModel.ReportContextInfo.Configuration.Columns = new ReportColumnInfo[0];
                commonModel.ReportContextInfo.Configuration.Groups = null;
                commonModel.ReportContextInfo.Configuration.Sorts = null;
                commonModel.ReportContextInfo.Configuration.TextFilter = rcm.TextFilter;
                commonModel.ReportContextInfo.Configuration.SaveGridSettings = reportViewer.SaveGridSettingsMode != SettingsSaveMode.None;
                commonModel.ReportContextInfo.Configuration.ComponentId = rcm.ComponentId;
                commonModel.ReportContextInfo.Configuration.SaveGridSettingsForAnyFolder = reportViewer.SaveGridSettingsMode == SettingsSaveMode.SaveForAnyFolder;
               
            }
            GetLoadReportModel(commonModel, rcm.FolderId, rcm.ReportId);

            ReportTextOutputType textOutputType = ReportHeaderModel.GetReportTextOutputType(commonModel.ReportViewerModel.DefaultMode);
            // The existing context is updated with the configuration and the output type of the
            // chosen mode; a one-based PageIndex of 3 becomes 2, and 0 or 1 become 0.
            var context = new ReportContextInfo(reportViewService.UpdateReportViewInfo(userContext, rcm.ReportContextId, commonModel.ReportContextInfo.Configuration, Math.Max(rcm.PageIndex - 1, 0), textOutputType));
            commonModel.ReportContextInfo.ReportViewContext = context.ReportViewContext;

            // When Charts was chosen but both the report's charts and the user's charts are empty
            // arrays, the mode falls back to the designer's default view if allowed, else "Data".
            // A null array does not start the fallback, since null?.Length compares unequal to 0.
            if (commonModel.ReportViewerModel.DefaultMode == "Charts")
            {
                if (commonModel.ReportContextInfo.Charts?.Length == 0)
                {                    
                    if (commonModel.ReportContextInfo.Configuration.UserCharts?.Length == 0)
                    {
                        commonModel.ReportViewerModel.DefaultMode = allowedViewModes.FirstOrDefault((string s) => s.Equals(ReportHeaderModel.GetReportDisplayMode(commonModel.ReportContextInfo.ReportViewContext.DefaultView))) ?? "Data";
                    }
                }
            }
            // rowsPerPage is read from the updated context rather than from the common model.
            commonModel.ReportViewerModel.PostData = new
            {
                reportId = rcm.ReportId ?? "",
                folderId = rcm.FolderId ?? "",
                rowsPerPage = context.RowsPerPage,
                instanceId = rcm.InstanceId,
            };

            var reportGridSettings = new ReportGridSettings(commonModel);
            commonModel.ReportGridSettings = reportGridSettings;

            return commonModel;
        }

        /// <summary>
        /// Accepts a null common model, which gives a null configuration and the output type for a
        /// null mode. The context id and snapshot name are always empty and the page index is 0, so
        /// LoadReportViewInfo requests the first page.
        /// </summary>
        private LoadReportModel GetLoadReportModel(ReportViewCommonModel commonModel, string folderId, string reportId)
        {
            var reportConfig = new LoadReportModel
            {
                FolderId = folderId,
                ReportId = reportId,
                ReportContextId = ""
            };
            reportConfig.ReportOutputType = ReportHeaderModel.GetReportTextOutputType(commonModel?.ReportViewerModel?.DefaultMode);
            reportConfig.SnapShotName = "";
            reportConfig.Configuration = commonModel?.ReportContextInfo?.Configuration;
            reportConfig.PageIndex = 0;
            return reportConfig;
        }

        private ReportHeaderModel GetReportHeaderModel(ReportViewCommonModel commonModel)
        {
            // Returns an empty header model for a null input; IsNewGridStyle is always false here.
            var reportHeaderModel = new ReportHeaderModel();
            if (commonModel != null)
            {
                reportHeaderModel.InstanceId = commonModel.ReportViewerModel.InstanceId;
                reportHeaderModel.IsDrillDown = commonModel.ReportViewerModel.IsDrillDown;
                reportHeaderModel.DefaultMode = commonModel.ReportViewerModel.DefaultMode;
                reportHeaderModel.ReportDataUrl = commonModel.ReportViewerModel.ReportDataUrl;
                reportHeaderModel.ComponentId = commonModel.ReportViewerModel.ComponentId;
                reportHeaderModel.ReportViewerPart = commonModel.ReportViewerPart;
                reportHeaderModel.IsNewGridStyle = false;
                reportHeaderModel.FolderId = commonModel.ReportViewerModel.FolderId;
                reportHeaderModel.DefaultFolderId = commonModel.ReportViewerPart.DefaultFolderID;
            }
            return reportHeaderModel;
        }

        /// <summary>
        /// Resolves a report context and returns the chart's series as item lists keyed by series
        /// name, or null when no context is available. A temporary configuration with a single user
        /// chart and no sorts is used whenever a context has to be updated or built.
        /// </summary>
        private Dictionary<string, List<AggregatedDataItem>> GetChartSeries(ChartArrayModel chartArrayModel)
        {
            var configuration = new ReportViewConfiguration();
            configuration.Sorts = null;
            configuration.Groups = null;

            // Init the user chart with temproray one...
            var uc = new ChartInfo
            {
                FieldsDefinition = chartArrayModel.FieldsDefinition,
                ChartType = chartArrayModel.ChartType
            };
            configuration.UserCharts = new ChartInfo[] { uc };

            // Grouping fields from the request replace the null Groups only when at least one is
            // given.
            if (chartArrayModel.GroupingField != null && chartArrayModel.GroupingField.Count > 0)
            {
                configuration.Groups = chartArrayModel.GroupingField.ToArray();
            }
            ReportViewContext reportViewContext;
            // There are three ways to get a context: an existing one found by id, updated with the
            // chart configuration only when the lookup returns null; in design mode, a preview
            // refreshed through the report service; or, without an id, a new one built from
            // report, folder and the previous context id.
            if (!string.IsNullOrWhiteSpace(chartArrayModel.ReportContextId))
            {
                if (!chartArrayModel.IsInDesignMode)
                {
                    reportViewContext = this.reportViewService.GetReportViewContextById(this.userContext, chartArrayModel.ReportContextId);

                    if (reportViewContext == null)
                        reportViewContext = this.reportViewService.UpdateReportViewInfo(userContext, chartArrayModel.ReportContextId, configuration, 0, ReportTextOutputType.Text);
                }
                else
                {
                    reportViewContext = ReportDesignerController.BuildReportViewContext(
                    this.reportService.RefreshDesignPreview(userContext, chartArrayModel.FolderId, chartArrayModel.ReportContextId, chartArrayModel.LimitInRows)
                );
                }
            }
            else
            {
                reportViewContext = reportViewService.BuildReportViewInfo(userContext, chartArrayModel.ReportId, chartArrayModel.FolderId, chartArrayModel.OldContextId, "", configuration, 0, ReportTextOutputType.Text);
            }

            if (reportViewContext == null)
                return null;

            // Matrix-sourced charts recompute the matrix for the resolved context; others use the
            // context's aggregation data.
            var data = chartArrayModel.UseMatrixAssource
                ? reportViewService.ComputeReportViewInfoMatrix(userContext, reportViewContext.ContextId)
                : reportViewContext.ReportAggregationData;

            // Writing the id back lets the calling action answer with the id of the context
            // actually used.
            chartArrayModel.ReportContextId = reportViewContext.ContextId;

            ChartSource chartSource = null;

            if (!chartArrayModel.UseMatrixAssource)
            {
                chartSource = new ChartSource(data);
            }
            else if (chartArrayModel.FieldsDefinition != null && chartArrayModel.FieldsDefinition.Length > 0)
            {
                // For matrix data only the first field definition matters: its output name is
                // aggregated, and the dimension id comes from the first row or first column
                // depending on IsFromRowDimension, staying null when that axis is empty. Without
                // any field definition no source is built and an empty dictionary is returned.
                string dimId = null;
                string fieldToAggregate = chartArrayModel.FieldsDefinition[0].OutputName;
                bool isFromRowDimension = chartArrayModel.FieldsDefinition[0].IsFromRowDimension;

                if (isFromRowDimension)
                {
                    if (data.Rows.Count > 0)
                        dimId = data.Rows[0].DimensionId;
                }
                else
                {
                    if (data.Columns.Count > 0)
                        dimId = data.Columns[0].DimensionId;
                }
                chartSource = new ChartSource(data.IntersectionData?.ToArray(), fieldToAggregate, isFromRowDimension, dimId);
            }

            var seriesName = chartArrayModel.GetSeries();
            string[] availableSeries = null;
            if (!string.IsNullOrWhiteSpace(chartArrayModel.SeriesName))
            {
                // Series names are joined with "|~|", so "Sales|~|Cost" gives ["Sales","Cost"] and
                // empty parts are dropped; null lists are passed on as empty arrays.
                availableSeries = chartArrayModel.SeriesName.Split(new[] { "|~|" }, StringSplitOptions.RemoveEmptyEntries);
            }
            if (chartSource == null) return new Dictionary<string, List<AggregatedDataItem>>();
            return chartSource.GetItems(availableSeries ?? new string[0], seriesName ?? new string[0]);
        }

        /// <summary>
        /// For each series, keeps the groupOverX largest items and sums the others into one "Other"
        /// item; a groupOverX of 0 or less, or one not smaller than the item count, keeps every
        /// item. With A=10, B=5, C=3, D=1 and groupOverX 2, the result is A, B and Other=4. Each
        /// kept item is also recorded in intersectionDataHolder under its intersection key.
        /// </summary>
        private Dictionary<string, ChartAggregatedItem[]> BuildInternalDataSource(
            Dictionary<string, List<AggregatedDataItem>> source,
            int groupOverX, int shortenLabelsAt, ref List<IntersectionDataHolder> intersectionDataHolder)
        {
            var result = new Dictionary<string, ChartAggregatedItem[]>();

            foreach (var item in source ?? new Dictionary<string, List<AggregatedDataItem>>())
            {
                Dictionary<string, AggregatedDataItem> selectedAggregatedDataItem = null;

                DesignerColor color = null;

                if (groupOverX > 0 && groupOverX < item.Value.Count)
                {
                    selectedAggregatedDataItem = FindNMaxElements(item.Value, groupOverX);
                }

                var source1 = new List<ChartAggregatedItem>();
                double grpValue = 0d;

                foreach (var aggregatedDataItem in item.Value)
                {
                    // Membership is by label, ignoring case, so an item whose label equals a kept
                    // label in another case is kept as well.
                    if (selectedAggregatedDataItem != null && !selectedAggregatedDataItem.ContainsKey(aggregatedDataItem.Label))
                    {
                        grpValue += Convert.ToDouble(aggregatedDataItem.Value);
                        continue;
                    }

                    // Each copy keeps its own colour; the conditional only captures the first kept
                    // item's colour in color, which the Other item reuses.
                    var newAggregatedDataItem = new AggregatedDataItem(aggregatedDataItem.Intersection, aggregatedDataItem.Label, aggregatedDataItem.Value, aggregatedDataItem.Format, aggregatedDataItem.Navigable)
                    {
                        Color = color == null ? (color = aggregatedDataItem.Color) : aggregatedDataItem.Color
                    };

                    // Labels of kept items are shortened at shortenLabelsAt, while the Other item
                    // is built with 0.
                    var source2 = new ChartAggregatedItem(newAggregatedDataItem, shortenLabelsAt);
                    source1.Add(source2);

                    intersectionDataHolder.Add(new IntersectionDataHolder()
                    {
                        CellId = source2.IntersectionDataKey,
                        IntersectionData = aggregatedDataItem.Intersection,
                        IntersectionDataParentType = TorveNor.Design.Report.Matrix.IntersectionDataParentType.Chart
                    });
                }
                // Other is added only for a positive total, so it is left out when the grouped
                // values sum to zero or less.
                if (grpValue > 0)
                {
                    source1.Add(new ChartAggregatedItem(new AggregatedDataItem("Other", grpValue, false) { Color = color }, 0));
                }

                result[item.Key] = source1.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Design-time preview data: one series named "Design data" with five fixed points.
        /// </summary>
        private static Dictionary<string, List<AggregatedDataItem>> GetDesigntimeChartSeries() =>
            new Dictionary<string, List<AggregatedDataItem>>
            {
                { "Design data", new List<AggregatedDataItem>(GetChartSampleData()) }
            };

        private static IEnumerable<AggregatedDataItem> GetChartSampleData()
        {
            // Each label is a date in the current year formatted with ToShortDateString, so it
            // follows the current culture; the points are not in date order.
            var date = DateTime.Today;
            date = new DateTime(date.Year, 9, 6);

            yield return new AggregatedDataItem(date.ToShortDateString(), 53, false);

            date = DateTime.Today;
            date = new DateTime(date.Year, 9, 2);
            yield return new TorveNor.Design.Report.Chart.AggregatedDataItem(date.ToShortDateString(), 42, false);
            date = DateTime.Today;

            date = new DateTime(date.Year, 8, 21);

            yield return new AggregatedDataItem(date.ToShortDateString(), 43, false);
            date = DateTime.Today;

            date = new DateTime(date.Year, 8, 30);

            yield return new AggregatedDataItem(date.ToShortDateString(), 43, false);

            date = DateTime.Today;

            date = new DateTime(date.Year, 8, 22);

            yield return new AggregatedDataItem(date.ToShortDateString(), 47, false);
        }

        /// <summary>
        /// Multi-series chart types (the platform's ChartInfo list) take every series; the others use
        /// only the first series.
        /// </summary>
        private bool IsMultiseriesChart(ChartType chartType)
        {
            return ChartInfo.ChartTypeIsMultiSeries(chartType);
        }

        /// <summary>
        /// Returns the n items with the largest numeric values, keyed by label ignoring case. It
        /// seeds the result with the first n items, tracks the smallest, replaces it whenever a
        /// later item is strictly larger and then finds the new smallest. Values 10, 5, 3, 8 with
        /// n=2 seed {10, 5}, skip 3 and replace 5 with 8, giving {10, 8}; a later value equal to
        /// the minimum does not replace it.
        /// </summary>
        private static Dictionary<string, AggregatedDataItem> FindNMaxElements(IList<AggregatedDataItem> source, int n)
        {
            var result = new Dictionary<string, AggregatedDataItem>(StringComparer.OrdinalIgnoreCase);

            // When n is not smaller than the count every item is kept. Labels must be unique
            // ignoring case, because Dictionary.Add throws on a repeat.
            if (source.Count <= n)
            {
                foreach (var aggregatedDataItem in source)
                {
                    result.Add(aggregatedDataItem.Label, aggregatedDataItem);
                }
                return result;
            }

            // The minimum starts at the first item and is only lowered by the loop; since the
            // first item is among the first n, it ends as the true minimum of the seed.
            var currentMinLabel = source.First().Label;
            var currentMinValue = Convert.ToDouble(source.First().Value);

            foreach (var item in source.Take(n))
            {
                result.Add(item.Label, item);

                var itemValue = Convert.ToDouble(item.Value);
                if (itemValue < currentMinValue)
                {
                    currentMinValue = itemValue;
                    currentMinLabel = item.Label;
                }
            }

            foreach (var aggregatedDataItem in source.Skip(n))
            {
                if (Convert.ToDouble(aggregatedDataItem.Value) <= currentMinValue)
                    continue;

                result.Remove(currentMinLabel);
                result.Add(aggregatedDataItem.Label, aggregatedDataItem);

                // After each replacement the minimum is recomputed by scanning all n kept values.
                var min = result.Values.Aggregate(
                    (currentMin, next) => currentMin == null || Convert.ToDouble(next.Value) <
                       Convert.ToDouble(currentMin.Value) ? next : currentMin);

                currentMinValue = Convert.ToDouble(min.Value);
                currentMinLabel = min.Label;
            }

            return result;
        }

        /// <summary>
        /// we have changed the name of all sortable/filterable table heading with prefix folderid+reportid+index to avoid it to get clubbed
        /// this function will strip the checks only the actual name 
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private static string GetActualFieldname(string fieldName)
        {
            // Keeps the text before the first marker, so "Amount_SPLITTER_3" gives "Amount" and a
            // name without the marker is returned unchanged. With nothing before the marker,
            // RemoveEmptyEntries makes the part after it the result.
            if (fieldName.Contains(NAME_INDEX_SPLITTER))
            {
                return fieldName.Split(new[] { NAME_INDEX_SPLITTER }, StringSplitOptions.RemoveEmptyEntries)[0];
            }

            return fieldName;
        }

        //this function will help to get the combination of existing sration and sorting loaded from grid view clientside
        private ReportViewConfiguration BuildReportConfiguration(ReportViewConfiguration configuration, string[] groups, string[] sorts, string[] filters = null)
        {
            // Each sort must be "Field@direction", such as "Amount@desc"; a sort without '@'
            // throws when the direction is read, and only the first entry per field counts.
            // configuration must not be null; it is changed in place and returned.
            var groupingFields = groups != null ? groups.ToList() : new List<string>();
            var sortingFields = new List<string>();
            var sortingOrder = new Dictionary<string, string>();

            if (sorts != null)
            {
                foreach (string sortedField in sorts)
                {
                    var splitSortField = sortedField.Split('@');
                    if (!sortingOrder.ContainsKey(splitSortField[0]))
                    {
                        sortingFields.Add(splitSortField[0]);
                        sortingOrder.Add(splitSortField[0], splitSortField[1]);
                    }
                }
            }

            if (configuration != null && configuration.Columns != null)
            {
                foreach (ReportColumnInfo col in configuration.Columns)
                {
                    // A column whose field has an "asc" or "desc" entry gets that SortingOrder;
                    // any other column keeps its current order.
                    KeyValuePair<string, string> sortFld = sortingOrder.FirstOrDefault((KeyValuePair<string, string> a) => a.Key == col.FieldName);
                    if (sortFld.Value == "asc")
                    {
                        col.SortingOrder = SortOrder.Ascending;
                    }
                    else if (sortFld.Value == "desc")
                    {
                        col.SortingOrder = SortOrder.Descending;
                    }
                }
            }

            // Sorts whose name contains a group name go first, then the rest: groups ["Region"]
            // with sorts Amount@asc, Region@desc give Sorts ["Region","Amount"] and Groups
            // ["Region"]. Directions are kept only on the columns, not in Sorts.
            var sortsNotInGrouping = groupingFields
               .SelectMany(x => sortingFields, (x, y) => new { x1 = x, y1 = y })
               .Where(x => x.y1.Contains(x.x1)).Select(x => x.y1);
            
            if (groupingFields.Count == 0)
            {
                configuration.Sorts = sortingFields.Count == 0 ? null : sortingFields.ToArray();
            }
            else
            {
                configuration.Sorts = sortsNotInGrouping.Union(sortingFields).ToArray();
            }

            // Empty group and sort lists are stored as null rather than as empty arrays.
            configuration.Groups = groupingFields.Count == 0 ? null : groupingFields.ToArray();

            if (configuration.Sorts != null && configuration.Sorts.Length == 0)
                configuration.Sorts = null;

            return configuration;
        }

        /// <summary>
        /// Builds a context only when a report id is given, using a fresh user context from
        /// contextHolder and the page index lowered by one and clamped at 0. Otherwise, or when the
        /// service returns null, it returns a bare context holding just the folder and report ids,
        /// so callers never get null.
        /// </summary>
        public ReportViewContext LoadReportViewInfo(LoadReportModel loadReportModel)
        {
            ReportViewContext reportViewContext = null;
            if (!string.IsNullOrEmpty(loadReportModel.ReportId))
            {
                reportViewContext = reportViewService.BuildReportViewInfo(contextHolder.GetCurrentUserContext(), loadReportModel.ReportId,
                    loadReportModel.FolderId, loadReportModel.ReportContextId, loadReportModel.SnapShotName, loadReportModel.Configuration, Math.Max(0, loadReportModel.PageIndex - 1), loadReportModel.ReportOutputType
                    );
            }
            if (reportViewContext != null)
            {
                return reportViewContext;
            }
            return new ReportViewContext(loadReportModel.FolderId, loadReportModel.ReportId, null);
        }

        /// <summary>
        /// this method will compare the default mode given in the reportviewpart report designer (if it is set)
        /// and compare the view exist in the reportcontext. if the view doesnt exist the data view is set a the default view.
        /// </summary>
        /// <param name="reportViewContext"></param>
        /// <param name="reportViewerPart"></param>
        /// <param name="defaultMode"></param>
        /// <returns></returns>
        public bool IsModePresentInContext(ReportViewContext reportViewContext, ReportViewerPart reportViewerPart, Welnotec.Components.Page.ReportViewer.Views defaultMode)
        {
            // Tiles, Calendar, Cells, Matrix and Charting need both the part's enable flag and
            // matching content in the context; Blurb, Text, Columns and Hierarchical need only the
            // flag. Any other view value returns false, which LoadReport treats as absent and
            // answers by falling back to Data.
            Views mode = defaultMode;
            switch (mode)
            {
                 case Views.Tiles:
                    if (reportViewerPart.IsTileViewEnabled && reportViewContext.HasTiles)
                        return true;
                    break;
                case Views.Calendar:
                    if (reportViewerPart.IsCalendarViewEnabled && reportViewContext.HasCalendar)
                        return true;
                    break;
                case Views.Blurb:
                    if (reportViewerPart.IsBlurbViewEnabled)
                        return true;
                    break;
                case Views.Cells:
                    if (reportViewerPart.IsCellsViewEnabled && reportViewContext.ShowCellsTemplate)
                        return true;
                    break;
                case Views.Matrix:
                    if (reportViewerPart.IsMatrixViewEnabled && reportViewContext.HasMatrix)
                        return true;
                    break;
                case Views.Charting:
                    if (reportViewerPart.IsChartViewEnabled && reportViewContext.HasCharts)
                        return true;
                    break;
                case Views.Text:
                    if (reportViewerPart.IsTextViewEnabled)
                        return true;
                    break;
                case Views.Columns:
                    if (reportViewerPart.IsColumnsViewEnabled)
                        return true;
                    break;
                case Views.Hierarchical:
                    if (reportViewerPart.IsHierarchicalViewEnabled)
                        return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Each selected view name is offered only when the context has content for it, in a fixed
        /// order starting with Data, and Charts also needs ArrayUtilities.IsNotEmpty to accept
        /// ChartNames. A null context gives an empty array; selectedReportViews must not be null.
        /// </summary>
        private ReportView[] GetPrintViews(ReportViewContext context, string[] selectedReportViews)
        {

            var reportViews = new List<ReportView>();
            if (context != null)
            {
                var selected = selectedReportViews;
                if (selectedReportViews.Contains("Data") && context.HasColumns == true)
                    reportViews.Add(ReportView.Data);
                if (selected.Contains("Hierarchical View") && context.HasHierarchicalView == true)
                    reportViews.Add(ReportView.HierarchicalView);
                if (selected.Contains("Matrix") && context.HasMatrix == true)
                    reportViews.Add(ReportView.Matrix);
                if (selected.Contains("Text List") && context.HasTextSummary == true)
                    reportViews.Add(ReportView.Text);
                if (selected.Contains("Rich Text") && context.HasBlurbSummary == true)
                    reportViews.Add(ReportView.Blurb);
                if (selected.Contains("Layout Based View") && context.ShowCellsTemplate == true)
                    reportViews.Add(ReportView.Cells);
                if (selected.Contains("Calendar") && context.HasCalendar == true)
                    reportViews.Add(ReportView.Calendar);
                if (selected.Contains("Charts") && context.HasCharts == true)
                    if (ArrayUtilities.IsNotEmpty(context.ChartNames))
                        reportViews.Add(ReportView.Charts);
            }
            return reportViews.ToArray();
        }
        /// <summary>
        /// Builds only the query part of the result URL: a result with FolderId F and FileExtension
        /// ".pdf" in print mode gives "?reportfolderId=F&amp;type=pdf&amp;mode=print".
        /// </summary>
        private string GetReportPrintQueryParameters(PrintExportJobResult jobResult, string mode)
        {
            var fileType = jobResult.FileExtension.Replace(".", string.Empty);
            var url = string.Format("?reportfolderId={0}&type={1}&mode={2}",
                jobResult.FolderId, fileType, mode);
            return url;
        }

        /// <summary>
        /// Starts the export job and holds the request thread, checking every 500 ms with the first
        /// check after the first sleep; it returns once IsJobCompleted reports true and the result
        /// has been fetched.
        /// </summary>
        private PrintExportJobResult GetExportedReportPreview(string printContextId, Dictionary<string, DataPair[]> runtimeData, bool forDownload)
        {
            PrintExportJobResult jobResult = null;

            var jobId = printExportService.StartExportJobEx(userContext, printContextId, runtimeData);

            do
            {
                // wait for half a second
                System.Threading.Thread.Sleep(500);

                // check if is generated and render result
                if (printExportService.IsJobCompleted(userContext, jobId))
                {
                    jobResult = printExportService.GetJobResultEx(userContext, jobId, forDownload);
                    break;
                }
            } while (jobResult == null);

            return jobResult;
        }
        /// <summary>
        /// Converts items without label shortening and records each one's intersection; a null
        /// source returns null rather than an empty list.
        /// </summary>
        private List<ChartAggregatedItem> GetChartAggregatedItems(IEnumerable<AggregatedDataItem> source, ref List<IntersectionDataHolder> intersectionDataHolder)
        {
            List<ChartAggregatedItem> result = null;
            if (source == null)
                return result;

            result = new List<ChartAggregatedItem>();

            foreach (var item in source)
            {
                var temp = new ChartAggregatedItem(item, 0);
                result.Add(temp);

                intersectionDataHolder.Add(new IntersectionDataHolder()
                {
                    CellId = temp.IntersectionDataKey,
                    IntersectionData = item.Intersection,
                    IntersectionDataParentType = TorveNor.Design.Report.Matrix.IntersectionDataParentType.Chart
                });
            }

            return result;
        }

        /// <summary>
        /// Shared static logger; LoadReport writes caught exceptions to it.
        /// </summary>
        private static Log log = new TorveNor.Log(typeof(ReportController));

    }
}
