/*
 * Produces the text, blurb and cell outputs of reports as HTML partial views, plus two small JSON
 * lookups over folders. Each output action gets a ReportViewContext from the report view service
 * and then reads its ReportViewResult. It does this by building a new context, refreshing or
 * updating a known context id, or loading drill data. Page numbers arrive one-based from the
 * client and are lowered by one for the service's zero-based index, and the views receive
 * PageIndex plus one. Text and blurb items pass through SearchForTextAnddBlurbReport, which
 * filters them by a search string and strips image tags before rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Interfaces;
using Newtonsoft.Json;
using ZalvoVia.Mvc.Host.Utilities;
using TorveNor.Design.Report.Service;
using System.Text.RegularExpressions;
using TorveNor.Design.Report.Service.Comunication;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Security;
using TorveNor.Design.Text;
using TorveNor.Design.Report.Service.Data;
using TorveNor.Design.Text.Cells;
using TorveNor;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report;
using Decisions.Models;
using TorveNor.Design.Report.Drilldown;
using ZalvoVia.Mvc.Host.Export.MicrosoftCore.ExcelWriter;
using ZalvoVia.Mvc.Host.Models.Common;
using System.Web.Configuration;
using System.Xml.XPath;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {

        /// <summary>
        /// Loads one page of text or blurb output for a report and renders it as items. The context
        /// comes from one of five paths: a tile drill, a chart or matrix cell drill, a new build
        /// when no context id is known, a refresh of a known context, or an update when drill data
        /// is already loaded.
        /// </summary>
        [HttpPost]
        public ActionResult GetTextReportOutput(TextOutputModel textModel)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            // The client sends a one-based page number, so page 3 becomes index 2, while 0 stays
            // 0.
            if (textModel.pageIndex > 0)
            {
                textModel.pageIndex = textModel.pageIndex - 1;
            }
            // Enum.Parse throws for an outputMode that names no ReportTextOutputType value.
            ReportTextOutputType textOutputType = (ReportTextOutputType)Enum.Parse(typeof(ReportTextOutputType), textModel.outputMode);

            var reportViewerService = ServiceHolder.ReportViewService;
            ReportViewInfo reportViewInfo = ServiceHolder.ReportViewService.GetReportViewInfo(ContextHolder.GetCurrentUserContext(), textModel.reportId);

            // The configuration built from the report, context, folder and grouping fields then
            // gets the requested page size, and paging is switched on when asked but never
            // switched off here.
            ReportViewConfiguration config = updateReportConfiguration(textModel.reportId, textModel.reportViewContext, textModel.folderId, null, textModel.groupingFields, null, true);

            if (textModel.usePaging)
                config.UsePaging = true;

            config.RowsPerPage = textModel.rowPerPage;
            ReportViewContext contextInfo = null;
            ReportViewResult result = null;

            if (!textModel.isDrillDownLoaded)
            {
                // A drill with a TileID loads that tile's data at page 0, filtered by the report
                // search key.
                if (textModel.isDrill && !String.IsNullOrEmpty(textModel.TileID))
                {
                    contextInfo = reportViewerService.LoadReportTileData(userContext, textModel.reportViewContext, 0, textOutputType, textModel.TileID, textModel.reportSearchKey);
                }
                else if (textModel.isDrill)
                {
                    IntersectionData intersect = null;
                    if (!String.IsNullOrWhiteSpace(textModel.id))
                    {
                        // An id containing chart_unique_path marks a drill from a chart point. Its
                        // getter also receives the series names, chart type, matrix-source flag
                        // and comma-split grouping fields, so "Region,Year" becomes Region and
                        // Year. Any other id is resolved as a matrix cell.
                        bool bChartDrillDown = textModel.id.Contains("chart_unique_path");
                        IntersectionDataHolderGetter getter;
                        if (bChartDrillDown)
                        {
                            List<string> grouping = null;
                            if (!string.IsNullOrWhiteSpace(textModel.groupingFields)) {
                                grouping = textModel.groupingFields.Split(',').ToList();
                            }
                            ChartArrayModel arrayChart = new ChartArrayModel
                            {
                                AvailabelSeriesName = textModel.ChartAvailableSeriesNames,
                                UseMatrixAssource = textModel.useMatrixAsSource,
                                ReportContextId = textModel.reportViewContext,
                                ChartType = textModel.ChartType,
                                GroupingField = grouping
                            };
                            getter = new ChartIntersectionDataHolderGetter(textModel.reportViewContext, textModel.id, arrayChart);
                        }
                        else
                        {
                            getter = new IntersectionDataHolderGetter(textModel.reportViewContext, textModel.id, IntersectionDataParentType.Matrix);
                        }
                        intersect = IntersectionDataHelper.GetIntersectionDataHolder(getter).IntersectionData;
                    }
                    // Drill output is limited to Text or Blurb, and any other mode is reduced to
                    // None before the service call.
                    ReportTextOutputType outputType = ReportTextOutputType.None;
                    Enum.TryParse(textModel.outputMode, out outputType);
                    if (outputType != ReportTextOutputType.Text && outputType != ReportTextOutputType.Blurb) outputType = ReportTextOutputType.None;

                    // With resolved intersection data, the service loads only that cell's rows at
                    // page 0. Without it, including when the id is empty, the whole report is
                    // built at the current page index.
                    if (intersect != null)
                    {
                        contextInfo = reportViewerService.LoadReportIntersectionData(userContext, textModel.reportViewContext, 0, outputType, intersect, textModel.useMatrixAsSource);
                    }
                    else
                    {
                        contextInfo = reportViewerService.BuildReportViewInfo(userContext, textModel.reportId, textModel.folderId, null, null, config, textModel.pageIndex, outputType);
                    }
                }
                else
                {
                    // A missing context id means the report has not run yet, so a new context is
                    // built and its id is kept on the model for the view. Otherwise the existing
                    // context is re-run with the new configuration.
                    if (String.IsNullOrWhiteSpace(textModel.reportViewContext))
                    {
                        contextInfo = reportViewerService.BuildReportViewInfo(userContext, textModel.reportId, textModel.folderId, null, null, config, textModel.pageIndex, textOutputType);
                        textModel.reportViewContext = contextInfo.ContextId;
                    }
                    else
                    {
                        contextInfo = reportViewerService.RefreshReportData(userContext, textModel.reportViewContext, config, textModel.pageIndex, textOutputType);
                    }
                }
            }
            else
            {
                // When drill data is already loaded, the configuration and page are applied to the
                // existing context instead of loading again.
                contextInfo = reportViewerService.UpdateReportViewInfo(userContext, textModel.reportViewContext, config, textModel.pageIndex, textOutputType);
            }

            // A null context leaves result null, which later yields an empty item list, a page
            // count of 0 and a row count of 0.
            if (contextInfo != null)
            {
                result = contextInfo.ReportViewResult;
                textModel.reportViewContext = contextInfo.ContextId;
            }

            List<ReportTextOutput> filterOutputs = new List<ReportTextOutput> { };
            // Text output takes precedence, and blurb output is used only when there is no text
            // output.
            ReportTextOutput[] textOutputs = (result != null && result.TextOutput != null) ? result.TextOutput : (result != null && result.BlurbOutput != null) ? result.BlurbOutput : null;
            filterOutputs = SearchForTextAnddBlurbReport(textOutputs, textModel.searchString);

            ViewData["outputMode"] = textModel.outputMode;
            ViewData["reportId"] = textModel.reportId;
            ViewData["folderId"] = textModel.folderId;
            ViewData["groupNo"] = textModel.groupNo;
            ViewData["NoDataMessage"] = textModel.NoDataMessage;
            // Each summary flag is true when the requested mode is that kind or the context
            // reports such a summary. For example, Text mode with a blurb summary in the context
            // sets both flags.
            ViewData["hasBlurbSummary"] = textOutputType == ReportTextOutputType.Blurb || (contextInfo != null && contextInfo.HasBlurbSummary);
            ViewData["hasTextSummary"] = textOutputType == ReportTextOutputType.Text || (contextInfo != null && contextInfo.HasTextSummary);
            // The view gets one-based page numbers: the context's zero-based PageIndex plus one,
            // or the lowered request index plus one when no context came back. A request for page
            // 3 with no context therefore still shows 3.
            return View(Helpers.Helpers.GetView("~/Areas/HtmlPage/Views/Page/_TextReportItemsView.cshtml"), HtmlHelpers.ToExpando(new
            {
                instanceID = textModel.instanceID,
                userContext = userContext,
                minPrimaryActions = textModel.minPrimaryActions,
                minSecondaryActions = textModel.minSecondaryActions,
                showActionBar = textModel.showActionBar,
                folderId = textModel.folderId,
                filterOutputs = filterOutputs.ToArray(),
                columnToDisplay = textModel.columnToDisplay,
                defaultTextViewGroupName = reportViewInfo.DefaultTextViewGroupName,
                reportViewContext = textModel.reportViewContext,
                currentPageIndex = contextInfo != null ? contextInfo.PageIndex + 1 : textModel.pageIndex + 1,
                numberOfpage = contextInfo != null ? contextInfo.PageCount : 0,
                rowsPerPage = result != null ? result.RowCount : 0,
            }));
        }

        /// <summary>
        /// Returns the items whose ItemText is not null, optionally filtered by a case-insensitive
        /// substring match against the decoded search string. A null, empty or whitespace search
        /// keeps all such items, and a null array gives an empty list. Kept items are changed in
        /// place by removing their img tags, so the caller's array sees the change too.
        /// </summary>
        public List<ReportTextOutput> SearchForTextAnddBlurbReport(ReportTextOutput[] text, string searchingString)
        {
            List<ReportTextOutput> returnOutPut = new List<ReportTextOutput>();
            if (text != null)
            {
                int totalNum = 0;
                foreach (var tx in text)
                {
                    if (tx.ItemText != null)
                    {
                        if (!string.IsNullOrWhiteSpace(searchingString))
                        {
                            // The search string arrives URL-encoded, so "net%20sales" is matched
                            // as "net sales".
                            string searchKey = HttpUtility.UrlDecode(searchingString);
                            if (tx.ItemText.IndexOf(searchKey, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                // The lazy pattern ends each match at the first closing bracket,
                                // so a tag such as <img src="a.png"> is removed while the text
                                // around it stays.
                                tx.ItemText = Regex.Replace(tx.ItemText, "<img.*?>", string.Empty, RegexOptions.IgnoreCase);
                                returnOutPut.Add(tx);
                            }
                        }
                        else
                        {
                            tx.ItemText = Regex.Replace(tx.ItemText, "<img.*?>", string.Empty, RegexOptions.IgnoreCase);
                            returnOutPut.Add(tx);
                        }
                        totalNum += 1;
                    }
                }

            }
            return returnOutPut;
        }

        /// <summary>
        /// Mobile variant of the text output that always uses Text mode at page 0. A tile drill
        /// model supplies its own context, report, folder and component ids. Otherwise the ids come
        /// from the top-level model, and the folder falls back to the viewer part's DefaultFolderID
        /// when no folder id is given.
        /// </summary>
        [HttpPost]
        public ActionResult GetTextOutputMobile(ReportViewerPartCompactModel textOutputMobile)
        {

            if (textOutputMobile == null)
            {
                throw new ArgumentNullException("textOutputMobile");
            }

            string contextId;
            string reportId;
            string folderId = null;
            string instanceId;
            bool isDrillDown;
            string tileName;

            if (textOutputMobile.TileDrillDownModel != null)
            {
                contextId = textOutputMobile.TileDrillDownModel.ReportContextId;
                reportId = textOutputMobile.TileDrillDownModel.ReportId;
                folderId = textOutputMobile.TileDrillDownModel.FolderId;
                instanceId = textOutputMobile.TileDrillDownModel.ComponentId;
                tileName = textOutputMobile.TileDrillDownModel.TileName ?? string.Empty;
                isDrillDown = true;
            }
            else
            {
                contextId = textOutputMobile.ContextId;
                reportId = textOutputMobile.ReportId;
                if (textOutputMobile.ReportViewerPart != null)
                    folderId = string.IsNullOrWhiteSpace(textOutputMobile.FolderId) ? textOutputMobile.ReportViewerPart.DefaultFolderID : textOutputMobile.FolderId;
                instanceId = textOutputMobile.InstanceId;
                isDrillDown = false;
                tileName = string.Empty;
            }

            ReportViewContext reportViewContext = null;
            // A ReportViewContext already on the model is used as it is. The service is called
            // only when it is absent: tile data is loaded for drills, and otherwise the report is
            // built or refreshed.
            if (textOutputMobile.ReportViewContext == null)
            {
                AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
                if (isDrillDown)
                {
                    reportViewContext = ServiceHolder.ReportViewService.LoadReportTileData(userContext, contextId, 0, ReportTextOutputType.Text, textOutputMobile.TileDrillDownModel.TileId, tileName);
                }
                else
                {
                    ReportViewConfiguration config = null;
                    // Paging is applied only when the viewer part explicitly sets UsePaging to
                    // true, with a fixed 50 rows per page. Otherwise config stays null.
                    if (textOutputMobile.ReportViewerPart != null && textOutputMobile.ReportViewerPart.UsePaging.HasValue && textOutputMobile.ReportViewerPart.UsePaging.Value)
                    {
                        config = new ReportViewConfiguration() { UsePaging = true, RowsPerPage = 50 };
                    }
                    reportViewContext =
                        string.IsNullOrWhiteSpace(contextId) ?
                        ServiceHolder.ReportViewService.BuildReportViewInfo(userContext, reportId, folderId, null, null, config, 0, ReportTextOutputType.Text) :
                        ServiceHolder.ReportViewService.RefreshReportData(userContext, contextId, config, 0, ReportTextOutputType.Text);
                }
            }
            else
            {
                reportViewContext = textOutputMobile.ReportViewContext;
            }

            // Only the text output and the default text group name of the result are passed to the
            // mobile view.
            TextOutputMobileModel textOutput = new TextOutputMobileModel(instanceId, folderId,
                reportId, reportViewContext.ReportViewResult.TextOutput, reportViewContext.DefaultTextViewGroupName);
            return View("~/Areas/HtmlPage/Views/Page/_TextReportItemsView.mobile.cshtml", textOutput);
        }

        
        /// <summary>
        /// Renders report cells as data intersections. It uses the same paging and the same build,
        /// refresh or update choice as the non-drill text path, without drill or tile handling.
        /// </summary>
        [HttpPost]
        public ActionResult GetCellReportOutput(TextOutputModel textModel)
        {

            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            if (textModel.pageIndex > 0)
            {
                textModel.pageIndex = textModel.pageIndex - 1;
            }
            ReportTextOutputType textOutputType = (ReportTextOutputType)Enum.Parse(typeof(ReportTextOutputType), textModel.outputMode);

            ReportViewConfiguration config = updateReportConfiguration(textModel.reportId, textModel.reportViewContext, textModel.folderId, null, textModel.groupingFields, null, true);
            config.RowsPerPage = textModel.rowPerPage;
            if (textModel.usePaging)
                config.UsePaging = true;

            ReportViewContext contextInfo = null;
            var reportViewerService = ServiceHolder.ReportViewService;

            if (!textModel.isDrillDownLoaded)
            {
                if (String.IsNullOrWhiteSpace(textModel.reportViewContext))
                {
                    contextInfo = reportViewerService.BuildReportViewInfo(userContext, textModel.reportId, textModel.folderId, null, null, config, textModel.pageIndex, textOutputType);
                    textModel.reportViewContext = contextInfo.ContextId;
                }
                else
                {
                    contextInfo = reportViewerService.RefreshReportData(userContext, textModel.reportViewContext, config, textModel.pageIndex, textOutputType);
                }
            }
            else
            {
                contextInfo = reportViewerService.UpdateReportViewInfo(userContext, textModel.reportViewContext, config, textModel.pageIndex, textOutputType);
            }
            ReportViewResult result = null;

            if (contextInfo != null)
            {
                result = contextInfo.ReportViewResult;
            }
            else
            {
                // When the service returns no context, the data is loaded directly from the given
                // context id at the same page and mode.
                result = ServiceHolder.ReportViewService.LoadReportData(ContextHolder.GetCurrentUserContext(), textModel.reportViewContext, textModel.pageIndex, textOutputType);
            }

            ReportCells reportCells = result.ReportCells;
            List<IntersectionTemplate> cellOutputs = new List<IntersectionTemplate> { };

            // Each cell becomes a data intersection that shares the report's table template and
            // carries its own actions, values and row colors. With no cells, the view gets an
            // empty array.
            if (reportCells != null && reportCells.Cells != null && reportCells.Cells.Any())
            {
                foreach (var cell in reportCells.Cells)
                {
                    IntersectionTemplate textCell = new IntersectionTemplate();
                    textCell.IntersectionType = IntersectionType.Data;
                    textCell.TableTemplate = reportCells.Template;
                    textCell.Actions = cell.Actions;
                    textCell.Values = cell.CellData;
                    textCell.RowColors = cell.RowColors;
                    cellOutputs.Add(textCell);
                }
            }

            ViewData["instanceid"] = textModel.instanceID;
            ViewData["reportViewContextId"] = textModel.reportViewContext;
            ViewData["outputMode"] = textModel.outputMode;
            ViewData["reportId"] = textModel.reportId;
            ViewData["folderId"] = textModel.folderId;
            ViewData["groupNo"] = textModel.groupNo;
            ViewData["NoDataMessage"] = textModel.NoDataMessage;
            ViewData["showCellActionBar"] = textModel.showCellActionBar;
            return View("~/Areas/HtmlPage/Views/Page/_CellReportOutputView.cshtml", cellOutputs.ToArray());
        }

        /// <summary>
        /// A non-empty sessionId makes the merge run under a session user context built from it,
        /// instead of under the current user's context.
        /// </summary>
        public ActionResult GetCellsMergeOutput(string cellsMergeId, string inputsContextId, string sessionId)
        {
            AbstractUserContext userContext;
            if (string.IsNullOrEmpty(sessionId))
                userContext = ContextHolder.GetCurrentUserContext();
            else
                userContext = new SessionUserContext() { SessionValue = sessionId };

            var textMergeEditService = ServiceHolder.TextMergeEditService;
            // The merged template and data are shown as a single cell in the cell output view, and
            // a null merge result returns null.
            CellsMergeResult mergeResult = textMergeEditService.DoCellsMergeWithEditingData(userContext, cellsMergeId, inputsContextId);
            if (mergeResult != null)
            {
                IntersectionTemplate mergedCell = new IntersectionTemplate();
                mergedCell.IntersectionType = IntersectionType.Data;
                mergedCell.TableTemplate = mergeResult.Template;
                mergedCell.Values = mergeResult.Data;
                return View("~/Areas/HtmlPage/Views/Page/_CellReportOutputView.cshtml", new IntersectionTemplate[] { mergedCell });
            }
            return null;
        }

        /// <summary>
        /// Converts a one-based page number to the service's zero-based index, clamped at 0, so 0
        /// and 1 both load index 0 and 4 loads index 3. With a null editing context id, an empty
        /// ReportViewResult is returned without calling the service.
        /// </summary>
        public ReportViewResult LoadReportDataAsync(int pageIndex, string editingContextID, ReportTextOutputType textOutputType = ReportTextOutputType.None)
        {
            ReportViewResult result = new ReportViewResult();
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportViewerService = ServiceHolder.ReportViewService;
            if (editingContextID != null)
            {
                result = reportViewerService.LoadReportData(userContext, editingContextID, Math.Max(0, pageIndex - 1), textOutputType);
            }
            return result;
        }

        /// <summary>
        /// Re-runs an existing editing context and renders its text or blurb items with no search
        /// filter. The defaults give 500 rows per page from the first page, and the one-based
        /// currentPageIndex is lowered by one, so 2 loads index 1.
        /// </summary>
        public ActionResult GetTextReportOutputAsPerRTEFilters(string outputMode, string reportId, string folderId, string editingContextId, string instanceID, int groupNo = 0, int numberOfRowsPerPage = 500, int currentPageIndex = 0)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportViewerService = ServiceHolder.ReportViewService;
            ReportViewInfo reportViewInfo = reportViewerService.GetReportViewInfo(ContextHolder.GetCurrentUserContext(), reportId);
            ReportTextOutputType textOutputType = (ReportTextOutputType)Enum.Parse(typeof(ReportTextOutputType), outputMode);

            // A fresh configuration is used, so only the row count is set here before the update
            // applies it to the editing context.
            ReportViewConfiguration config = new ReportViewConfiguration();
            config.RowsPerPage = numberOfRowsPerPage;
            if (currentPageIndex > 0)
                currentPageIndex--;

            ReportViewContext contextInfo = reportViewerService.UpdateReportViewInfo(userContext, editingContextId, config, currentPageIndex, textOutputType);
            ReportViewResult result = contextInfo.ReportViewResult;
            int pageCount = contextInfo.PageCount;

            // Text output wins over blurb output, as in GetTextReportOutput.
            ReportTextOutput[] textOutputs = result.TextOutput ?? result.BlurbOutput;
            List<ReportTextOutput> filterOutputs = SearchForTextAnddBlurbReport(textOutputs, null);

            ViewData["outputMode"] = outputMode;
            ViewData["reportId"] = reportId;
            ViewData["folderId"] = folderId;
            ViewData["groupNo"] = groupNo;
            ViewBag.numberOfpage = pageCount;
            ViewData["hasBlurbSummary"] = textOutputType == ReportTextOutputType.Blurb || contextInfo.HasBlurbSummary;
            ViewData["hasTextSummary"] = textOutputType == ReportTextOutputType.Text || contextInfo.HasTextSummary;
            return View("~/Areas/HtmlPage/Views/Page/_TextReportItemsView.cshtml", HtmlHelpers.ToExpando(new
            {
                instanceID = instanceID,
                userContext = userContext,
                minPrimaryActions = 0,
                minSecondaryActions = 0,
                folderId = folderId,
                filterOutputs = filterOutputs.ToArray(),
                columnToDisplay = 1,
                defaultTextViewGroupName = reportViewInfo.DefaultTextViewGroupName,
                reportViewContext = contextInfo.ContextId,
                currentPageIndex = contextInfo.PageIndex + 1,
                numberOfpage = contextInfo.PageCount,
                rowsPerPage = result.RowCount,
            }));
        }

        /// <summary>
        /// Renders the text-output viewer with only identifiers and reloadReport set, and no report
        /// data is loaded in this action.
        /// </summary>
        public ActionResult RenderTextOutputView(string outputMode, string reportId, string folderId, string instanceID, string componentID, string defaultReportId)
        {
            ViewBag.instanceId = instanceID;
            ViewBag.reloadReport = true;
            return View("~/Areas/HtmlPage/Views/Page/_TextOutputReportViewerView.cshtml", HtmlHelpers.ToExpando(new
            {
                reportId = reportId,
                folderId = folderId,
                outputMode = outputMode,
                componentID = componentID,
                defaultReportId = defaultReportId,
            }));
        }

        /// <summary>
        /// Returns the current user's root folders from the folder service as JSON.
        /// </summary>
        public JsonResult GetMyRootFoldersForTree()
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            FolderForTree[] folders = ServiceHolder.FolderService.GetMyRootFoldersForTree(userContext);
            return Json(folders.ToArray());
        }

        /// <summary>
        /// Limits the search to the single Folder entity type name and calls the folder service's
        /// entity search with the "System" argument and fixed flags, returning the headers as JSON.
        /// </summary>
        public JsonResult SearchEntities(string searchingKey)
        {
            List<EntityTypeInfo> entityTypes = new List<EntityTypeInfo>();
            entityTypes.Add(new EntityTypeInfo() { EntityTypeName = "TorveNor.ServiceLayer.Services.Folder.Folder" });
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            EntityHeaderData[] entities = ServiceHolder.FolderService.SearchEntities(userContext, "System", entityTypes.ToArray(), false, false, null, null, false, false, null, null, null, null, null);
            return Json(entities.ToArray());
        }

    }
}
