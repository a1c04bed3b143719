/*
 * Serves the report designer's server side. Each action reads the current user context, asks
 * ServiceHolder.ReportService for report data or for an edit context id, and then renders a
 * partial view, returns JSON, or registers an editor and passes it to SetupContextBuilder. Most
 * edit actions follow the same sequence: the report service produces a context id,
 * ContextProviderService.RegisterEditor registers it, and SetupContextBuilder builds the response;
 * EditCompleted later saves and unregisters that editor. The table template and chart refreshes
 * reuse the ReportViewContext held in ControlDataCache under reportContextId, and rebuild it
 * through GetDesignReportViewContext when the cache cannot supply one.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web.Mvc;
using Decisions.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Security;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Controls.ReportDesigner;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
        /// <summary>
        /// Maps a DesignReportResultData onto a new ReportViewContext. Columns and ClientGroupBy
        /// become the view configuration, and only Rows is copied into a fresh ReportViewResult, so
        /// every other result property keeps its default value.
        /// </summary>
        private static ReportViewContext BuildReportViewContext(DesignReportResultData data)
        {
            var context = new ReportViewContext();
            context.SubTotals = data.SubTotals;
            context.UseAggregationsInTextViews = data.UseAggregationsInTextViews;
            context.UseMainGroupingInTextViews = data.UseMainGroupingInTextViews;
            context.GroupLevelInfo = data.GroupLevelInfo;
            context.Charts = data.Charts;
            context.ReportAggregationData = data.ReportAggregationData;
            context.Configuration = new ReportViewConfiguration
            {
                Columns = data.Columns,
                Groups = data.ClientGroupBy
            };

            var result = new ReportViewResult();
            result.Rows = data.Rows;

            context.ReportViewResult = result;
            return context;
        }

        /// <summary>
        /// Renders only the first tile group the service returns. If the service returns an empty
        /// sequence, tileResult is null, TileType is stored as null and the view receives a null
        /// model.
        /// </summary>
        public ActionResult LoadDesignerTilesView(string reportContextId, string folderId, int limitRows)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();

            var aggregatedResult = ServiceHolder.ReportService.GetReportDesignerTilesViewData(userContext, reportContextId, folderId, limitRows);
            var tileResult = aggregatedResult.FirstOrDefault();

            ViewData["TileType"] = tileResult?.Name;
            // The designer preview is always shown unsorted, whatever the tile settings are.
            ViewData["SortStyle"] = "NoSort";
            ViewData["FolderId"] = folderId;
            ViewData["reportContextId"] = reportContextId;

            ViewData["IsInDesignMode"] = true;

            return View("~/Areas/HtmlPage/Views/Page/_PartialTileReportViewer.cshtml", tileResult);
        }
        
        /// <summary>
        /// Builds the initial designer grid. The view context comes from the report service, and
        /// the viewer part mixes fixed designer values (no filtering, no added columns, no busy
        /// indicator) with display options copied from that context; the page size is limitRows.
        /// </summary>
        public ActionResult LoadDesignerGridView(string reportContextId, string folderId, int limitRows)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            var viewContext = reportService.BuildReportViewContext(userContext, reportContextId, folderId, limitRows);
            var result = new ReportViewCommonModel(viewContext);
            result.DesignerSettings = ServiceHolder.PortalSettingsService.GetDesignerSettings(userContext);
            result.ReportViewerPart = new ReportViewerPart
            {
                PreviewDisplayMode = PreviewDisplayMode.Advanced,
                PreviewHeight = 0,
                PreviewWidth = 0,
                ActionHeight = 0,
                ReportGridStyle = viewContext.ReportGridType,
                AllowGrouping = true,
                IsSortingEnable = viewContext.IsSortingEnable,
                AllowFiltering = false,
                ShowGroupTitle = viewContext.ShowGroupTitle,
                CollapseGroupsOnLoading = false,
                IsHideColumnHeader = false,
                RowsPerPage = limitRows,
                ShowBusyIndicator = false,
                CanAddColumns = false,
                IsRowNumerationEnable = viewContext.IsRowNumerationEnable,
                SelectedRowsStyle = viewContext.SelectedRowsStyle,
                IsGridStretchModeEnable = viewContext.IsGridStretchModeEnable,
                ActionButtonName = viewContext.ActionButtonName,
                GridIconType = viewContext.GridIconType,
                IsAlternateRowsBackground = viewContext.IsAlternateRowsBackground,
                IsGroupingEnable = viewContext.IsGroupingEnable,
                NewGridActionType = viewContext.NewGridActionType,
                RightIndicatorDisplay = viewContext.RightIndicatorDisplay,
            };

            // These property names match the first three parameters of RefreshDesignerGridView.
            result.ReportViewerModel.PostData = new { reportContextId, folderId, limitRows };
            result.IsDesignTime = true;
            // Both objects take the whole model in their constructors, so they are created after
            // DesignerSettings, ReportViewerPart and IsDesignTime have been filled in.
            result.ReportGridSettings = new ReportGridSettings(result);
            result.ReportViewConfigurationModel = new ReportViewConfigurationModel(result);

            return View("~/Areas/HtmlPage/Views/Page/_ReportGridView.cshtml", result);
        }

        /// <summary>
        /// Rebuilds the grid data with the client's column order, sorting and grouping and returns
        /// it as JSON rather than as a view. A null sorting or grouping argument is passed on as
        /// null, which differs from passing an empty array.
        /// </summary>
        public ActionResult RefreshDesignerGridView(string reportContextId, string folderId, int limitRows, string columnOrder = null, string clientSorting = null, string clientGrouping = null)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            DataPair[] clientSortingInfo = null;
            // clientSorting is a comma-separated list of field@direction entries. For example
            // "Name@asc,Age@desc,City" gives (Name, Ascending), (Age, Descending), (City,
            // Default). An empty string yields an empty array rather than null.
            if (clientSorting != null)
            {
                var sortingInfo = new List<DataPair>();
                var sortingInfos = clientSorting.Split(',');
                foreach (var columnSort in sortingInfos)
                {
                    // Empty segments, such as the one a trailing comma produces, are skipped.
                    if (!string.IsNullOrEmpty(columnSort))
                    {
                        // Only the first two parts are read, so "A@desc@x" sorts A descending. The
                        // comparison is case-sensitive, so "ASC" or any other text falls back to
                        // Default.
                        var sortingType = columnSort.Split('@');
                        var field = sortingType[0];
                        TorveNor.Design.Report.SortOrder clientSortingType = TorveNor.Design.Report.SortOrder.Default;
                        if (sortingType.Length > 1) {
                            if (sortingType[1] == "asc")
                                clientSortingType = TorveNor.Design.Report.SortOrder.Ascending;
                            else if (sortingType[1] == "desc")
                                clientSortingType = TorveNor.Design.Report.SortOrder.Descending;
                        }

                        sortingInfo.Add(new DataPair(field, clientSortingType));
                    }
                }
                clientSortingInfo = sortingInfo.ToArray();
            }
            // Grouping is split on commas with no filtering. "A,B" gives ["A","B"], "" gives an
            // empty array, and "A,,B" keeps the empty middle entry as a third column name.
            string[] clientGroupingColumns = null;
            if (clientGrouping != null)
            {
                var groupings = new List<string>();
                var splittedGrouping = new List<string>();
                if (clientGrouping.Length > 0)
                {
                    splittedGrouping.AddRange(clientGrouping.Split(','));
                }

                groupings.AddRange(splittedGrouping);
                clientGroupingColumns = groupings.ToArray();
            }

            // A null columnOrder becomes an empty array, so the service always receives a non-null
            // column order.
            var viewContext = reportService.BuildReportViewContext(userContext, reportContextId, folderId, limitRows, clientSortingInfo, clientGroupingColumns, columnOrder != null ? columnOrder.Split(',') : new string[0]);

            List<Dictionary<string, object>> returnList;
            List<ReportViewerCellColoring> cellsColorings, rowsColorings;
            int? levelsCount;
            // Fills the row list, the cell and row colourings and the group level count from the
            // built view context.
            GetComputedRows(viewContext, null, out returnList, out cellsColorings, out rowsColorings, out levelsCount, string.Empty, string.Empty, null, true);

            // Total carries the page count, while TotalCount below carries
            // ReportViewResult.RowCount.
            var totalCount = viewContext.PageCount;
            var rows = returnList.ToArray();
            // PageIndex is zero-based in the view context and one-based in the response, so the
            // first page (0) is sent as 1.
            var gridData = new
            {
                PageCount = viewContext.PageCount,
                PageIndex = viewContext.PageIndex + 1,
                TotalCount = viewContext.ReportViewResult.RowCount,
                Data = rows,
                Total = totalCount,
                CellColorings = cellsColorings,
                RowColorings = rowsColorings,
                ReportContextId = reportContextId,
                LevelsCount = levelsCount
            };

            // AllowGet lets GET requests receive this JSON; without it MVC's JsonResult rejects
            // GET requests.
            return new DecisionsJsonResult()
            {
                Data = gridData,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }
        
        /// <summary>
        /// Returns the matrix definition from the report service as JSON, and allows GET requests.
        /// </summary>
        public JsonResult LoadMatrixDefinition(string reportContextId)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            var returnResult = reportService.GetMatrixDefinition(userContext, reportContextId);

            return new DecisionsJsonResult()
            {
                Data = returnResult,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// A null limitRows is passed through to ComputeMatrix unchanged.
        /// </summary>
        public ActionResult RefreshDesignerMatrix(string reportContextId, int? limitRows)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            var result = reportService.ComputeMatrix(userContext, reportContextId, limitRows);

            // The view reads these members dynamically at run time. A misspelled or renamed member
            // here still compiles but is missing when the view reads it, so names and casing must
            // match the view.
            dynamic model = new ExpandoObject();
            model.ReportId = "";
            model.FolderId = "";
            model.componentId = "";
            model.instanceIdForReportHeader = "";
            model.matrix = new MatrixPart();
            model.output = result;
            model.reportContextId = reportContextId;
            model.IsInDesignMode = true;

            return View("~/Areas/HtmlPage/Views/Page/_MatrixPartView.cshtml", model);
        }
        
        /// <summary>
        /// Gets an edit context for one matrix element, registers it as an editor and hands the
        /// registered id to SetupContextBuilder. The dimension percentage and total actions below
        /// follow the same three steps with a different service call.
        /// </summary>
        public ActionResult EditMatrixElement(string reportContextId, string elementId)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            var contextId = reportService.GetMatrixElementEditContext(userContext, reportContextId, elementId);

            var registeredReportContext = ServiceHolder.ContextProviderService.RegisterEditor(userContext, contextId);

            return SetupContextBuilder(registeredReportContext, true, true);
        }

        public ActionResult EditDimensionPercentage(string reportContextId, string dimensionId)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            var contextId = reportService.GetPercentDimensionEditContext(userContext, reportContextId, dimensionId);

            var registeredReportContext = ServiceHolder.ContextProviderService.RegisterEditor(userContext, contextId);

            return SetupContextBuilder(registeredReportContext, true, true);
        }

        public ActionResult EditDimensionTotal(string reportContextId, string dimensionId)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            var contextId = reportService.GetTotalDimensionEditContext(userContext, reportContextId, dimensionId);

            var registeredReportContext = ServiceHolder.ContextProviderService.RegisterEditor(userContext, contextId);

            return SetupContextBuilder(registeredReportContext, true, true);
        }
        
        /// <summary>
        /// Has no return value, and a null editContextId does nothing. EditComplete is called with
        /// Saved before UnregisterEditor, so the edit is completed while its editor is still
        /// registered.
        /// </summary>
        public void EditCompleted(string editContextId)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();

            if (editContextId != null)
            {
                ServiceHolder.ContextProviderService.EditComplete(userContext, editContextId, EditCompleteType.Saved);
                ServiceHolder.ContextProviderService.UnregisterEditor(userContext, editContextId);
            }
        }

        /// <summary>
        /// Registers the given edit context directly, without a report service call. Unlike the
        /// other edit actions, it passes false as SetupContextBuilder's second argument.
        /// </summary>
        public ActionResult EditReportObject(string editContextId)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();

            var newEditorId = ServiceHolder.ContextProviderService.RegisterEditor(userContext, editContextId);
            var result = SetupContextBuilder(newEditorId, false, true);
            

            return result;
        }
        
        /// <summary>
        /// Report templates and intersection templates use separate service calls.
        /// isSummaryTemplate is read only on the intersection branch and is ignored for
        /// ReportTemplate.
        /// </summary>
        public ActionResult EditTableTemplateSlot(string reportContextId, int index, bool isRow,
            TableTemplateType templateType, bool isSummaryTemplate)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            string contextId = null;

            if (templateType == TableTemplateType.ReportTemplate)
                contextId = reportService.EditTableTemplateSlot(userContext, reportContextId, index, isRow);
            else
                contextId = reportService.EditIntersectionTableTemplateSlot(userContext, reportContextId, index, isRow,
                    isSummaryTemplate);

            var registeredReportContext = ServiceHolder.ContextProviderService.RegisterEditor(userContext, contextId);

            return SetupContextBuilder(registeredReportContext, true, true);
        }

        public ActionResult EditTableTemplateCell(string reportContextId, int row, int column, TableTemplateType templateType, bool isSummaryTemplate)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            string contextId = null;

            // Both branches assign contextId. Intersection templates also need isSummaryTemplate
            // to choose between the summary and regular template.
            if (templateType == TableTemplateType.ReportTemplate)
                contextId = reportService.EditTableTemplateCell(userContext, reportContextId, row, column);
            else
                contextId = reportService.EditIntersectionTableTemplateCell(userContext, reportContextId, row, column, isSummaryTemplate);


            var registeredReportContext = ServiceHolder.ContextProviderService.RegisterEditor(userContext, contextId);

            return SetupContextBuilder(registeredReportContext, true, true);
        }

        /// <summary>
        /// Chooses the service call the same way as EditTableTemplateCell, then passes registration
        /// to EditTableTemplateCellItem, which also handles the case where the service returns no
        /// context id.
        /// </summary>
        public ActionResult EditTableTemplateCellData(string reportContextId, int row, int column, int index, TableTemplateType templateType, bool isSummaryTemplate)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            string contextId = null;

            if (templateType == TableTemplateType.ReportTemplate)
                contextId = reportService.EditTableTemplateCellData(userContext, reportContextId, row, column, index);
            else
                contextId = reportService.EditIntersectionTableTemplateCellData(userContext, reportContextId, row, column, index, isSummaryTemplate);
                
            return EditTableTemplateCellItem(contextId);
        }
        
        /// <summary>
        /// With a null or empty contextId nothing is registered and the action returns null, which
        /// ASP.NET MVC turns into an empty response.
        /// </summary>
        public ActionResult EditTableTemplateCellItem(string contextId)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
                        
            if (!string.IsNullOrEmpty(contextId))
            {
                var registeredReportContext = ServiceHolder.ContextProviderService.RegisterEditor(userContext, contextId);

                return SetupContextBuilder(registeredReportContext, true, true);
            }

            return null;
        }
        
        /// <summary>
        /// Cell output is computed first and then attached to a view context. The context comes
        /// from the cache when one exists and is otherwise rebuilt for the given folder and row
        /// limit. If neither source yields a context, the action returns null.
        /// </summary>
        public ActionResult RefreshTableTemplate(string reportContextId, string folderId, int? limitRows)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;
            var cells = reportService.ComputeCellTemplateOutput(userContext, reportContextId, limitRows);
            // The cache entry may be missing or may hold some other model type; in both cases the
            // null-conditional and "as" leave reportContextInfo null and the fallback below is
            // used.
            var model = ControlDataCache.GetControlData(reportContextId);
            ReportViewContext context = null;
            var reportContextInfo = model?.Model as ReportContextInfo;
            if (reportContextInfo != null)
            {
                context = reportContextInfo.ReportViewContext;
            }

            if (context == null)
                context = GetDesignReportViewContext(reportContextId, folderId, limitRows);

            if (context != null)
            {
                // Turns on cell-template rendering for this context and replaces its report cells
                // with the freshly computed ones before the cells view is rendered.
                context.ShowCellsTemplate = true;
                context.ReportViewResult.ReportCells = cells;

                return View("~/Areas/HtmlPage/Views/Page/_ReportCellsView.cshtml", new ReportContextInfo(context));
            }

            return null;
        }

        /// <summary>
        /// Fetches current chart info and combines it with a view context before displaying the
        /// chart. The result is null when no context can be obtained.
        /// </summary>
        public ActionResult RefreshChartView(string reportContextId, string reportId, string folderId, string instanceId, string chartType, string chartContextId, string fieldName, string chartName, int limitRows, bool isDesignTime = false)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportService = ServiceHolder.ReportService;

            ActionResult result = null;

            var chartInfo = reportService.GetChartInfo(userContext, reportContextId);

            var model = ControlDataCache.GetControlData(reportContextId);
            ReportViewContext context = null;
            var reportContextInfo = model?.Model as ReportContextInfo;
            if (reportContextInfo != null)
            {
                context = reportContextInfo.ReportViewContext;
            }

            // Because && binds tighter than ||, the cached context is rebuilt when it is missing
            // or when its row count differs from limitRows. For example, 100 cached rows with
            // limitRows 50 triggers a rebuild. A cached context whose ReportViewResult or Rows is
            // null is kept.
            if (context == null || context.ReportViewResult != null && context.ReportViewResult.Rows != null && context.ReportViewResult.Rows.Length != limitRows)
                context = GetDesignReportViewContext(reportContextId, folderId, limitRows);

            if (context != null)
            {
                // Chart info is replaced with what the report service just returned, so the chart
                // reflects the current design rather than the cached one.
                context.Charts = chartInfo;

                // chartContextId is passed on as OldContextId. IsInDesignMode defaults to false
                // unless the caller sets isDesignTime.
                var chartModel = new ReportChartModel()
                {
                    ChartName = chartName,
                    ReportId = reportId,
                    FolderId = folderId,
                    InstanceId = instanceId,
                    ChartType = chartType,
                    ReportContextId = reportContextId,
                    FieldName = fieldName,
                    IsInDesignMode = isDesignTime,
                    OldContextId = chartContextId
                };


                result = DisplayChartForReport(chartModel);
            }

            return result;
        }
    }
}
