/*
 * Renders the report designer's preview and editing fragments for an authorized user. Each action
 * takes a report context id from the request, asks ReportService to compute or change part of the
 * design, and returns a partial view, a view component or a context-builder result. Most preview
 * actions catch any exception, log it and return a shared error partial. Edit actions get an edit
 * context id from the service and pass it through SetContextBuilder, which registers an editor for
 * it and hands the editor id to PageController.SetupContextBuilder. The user context is read once
 * in the constructor and used by every action on that instance.
 */
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using RalroRel.Helpers;
using RalroRel.Models;
using RalroRel.ViewComponents;
using ZalvoVia.Mvc.Host.Models;
using System;
using System.Dynamic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Components;

namespace RalroRel.Areas.HtmlPage.Controllers
{
    /// <summary>
    /// Requests without an authenticated user are rejected before any action runs, and the Area
    /// attribute ties these routes to the HtmlPage area.
    /// </summary>
    [Authorize]
    [Area("HtmlPage")]
    public class ReportDesignerController : Controller
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of this controller.
        /// </summary>
        private static Log log = new Log(nameof(ReportDesignerController));
        private readonly ContextHolder contextHolder;
        private readonly ReportService reportService;
        private readonly ContextProviderService contextProviderService;
        private readonly PortalSettingsService portalSettingsService;
        /// <summary>
        /// Captured once at construction; actions use this field and never ask the holder again.
        /// </summary>
        private readonly AbstractUserContext userContext;
        /// <summary>
        /// Another controller, injected so its SetupContextBuilder can produce the response for
        /// every edit action here.
        /// </summary>
        private readonly PageController pageController;

        public ReportDesignerController(ContextHolder contextHolder, ReportService reportService, ContextProviderService contextProviderService,
            PortalSettingsService portalSettingsService, PageController pageController)
        {
            this.contextHolder = contextHolder;
            this.reportService = reportService;
            this.userContext = contextHolder.GetCurrentUserContext();
            this.contextProviderService = contextProviderService;
            this.portalSettingsService = portalSettingsService;
            this.pageController = pageController;
        }

        /// <summary>
        /// limitRows is used twice: GetGridViewModel passes it to the service as the row limit and
        /// also uses it as RowsPerPage for the grid.
        /// </summary>
        [Route("HtmlPage/Page/LoadDesignerGridView")]
        public IActionResult LoadDesignerGridView(string reportContextId, string folderId, int limitRows)
        {
            try
            {
                var model = GetGridViewModel(reportContextId, folderId, limitRows);
                return View("~/Areas/HtmlPage/Views/Report/_ReportGridView.cshtml", model);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return View("~/Areas/HtmlPage/Views/Report/_ReportViewerErrorDetails.cshtml");
            }
        }

        /// <summary>
        /// Builds the same model as LoadDesignerGridView; only the partial view differs.
        /// </summary>
        [Route("HtmlPage/Page/LoadDesignerHierarchicalView")]
        public IActionResult LoadDesignerHierarchicalView(string reportContextId, string folderId, int limitRows)
        {
            try
            {
                var model = GetGridViewModel(reportContextId, folderId, limitRows);
                return View("~/Areas/HtmlPage/Views/Report/_ReportHierarchicalView.cshtml", model);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return View("~/Areas/HtmlPage/Views/Report/_ReportViewerErrorDetails.cshtml");
            }
        }

        /// <summary>
        /// limitRows is nullable here and goes straight to ComputeMatrix, so a request without it
        /// leaves the service to decide the row limit.
        /// </summary>
        [Route("HtmlPage/Page/RefreshDesignerMatrix")]
        public IActionResult RefreshDesignerMatrix(string reportContextId, int? limitRows)
        {
            try
            {
                var data = reportService.ComputeMatrix(userContext, reportContextId, limitRows);
                // Only output and reportContextId carry request-specific values; the report,
                // folder and component ids are empty strings and the matrix part is a new default
                // MatrixPart.
                dynamic model = new ExpandoObject();
                model.ReportId = "";
                model.FolderId = "";
                model.componentId = "";
                model.instanceIdForReportHeader = "";
                model.matrix = new MatrixPart();
                model.output = data;
                model.reportContextId = reportContextId;
                model.IsInDesignMode = true;
                return View("~/Areas/HtmlPage/Views/Report/_MatrixPartView.cshtml", model);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return View("~/Areas/HtmlPage/Views/Report/_ReportViewerErrorDetails.cshtml");
            }
        }

        /// <summary>
        /// Registers an editor for the given context provider id and returns PageController's
        /// context-builder result for the new editor id, with both flags set to true.
        /// </summary>
        [Route("HtmlPage/Page/SetContextBuilder")]
        private IActionResult SetContextBuilder(AbstractUserContext userContext, string contextProviderId)
        {
            string editorId = contextProviderService.RegisterEditor(userContext, contextProviderId);
            return pageController.SetupContextBuilder(editorId, true, true);
        }
        [Route("HtmlPage/Page/EditMatrixElement")]
        public IActionResult EditMatrixElement(string reportContextId, string elementId)
        {
            // The service turns the element id into an edit context id, which SetContextBuilder
            // then registers as an editor.
            var contextId = reportService.GetMatrixElementEditContext(userContext, reportContextId, elementId);
            return SetContextBuilder(userContext, contextId);
        }

        [Route("HtmlPage/Page/EditDimensionPercentage")]
        public IActionResult EditDimensionPercentage(string reportContextId, string dimensionId)
        {
            var contextId = reportService.GetPercentDimensionEditContext(userContext, reportContextId, dimensionId);
            return SetContextBuilder(userContext, contextId);
        }

        [Route("HtmlPage/Page/EditDimensionTotal")]
        public IActionResult EditDimensionTotal(string reportContextId, string dimensionId)
        {
            var contextId = reportService.GetTotalDimensionEditContext(userContext, reportContextId, dimensionId);
            return SetContextBuilder(userContext, contextId);
        }

        [Route("HtmlPage/Page/EditReportObject")]
        public IActionResult EditReportObject(string editContextId)
        {
            // The editor id returned here is passed to SetContextBuilder, which calls
            // RegisterEditor again with that id before setting up the builder.
            string registeredEditorId = contextProviderService.RegisterEditor(userContext, editContextId);
            return SetContextBuilder(userContext, registeredEditorId);
        }

        [Route("HtmlPage/Page/EditTableTemplateSlot")]
        public IActionResult EditTableTemplateSlot(string reportContextId, int index, bool isRow, TableTemplateType templateType, bool isSummaryTemplate)
        {
            // Any template type other than CellTemplate (the main table) is treated as an intersection template, and
            // only that path uses isSummaryTemplate.
            string resultEditorId = null;

            if (templateType == TableTemplateType.CellTemplate)
            {
                resultEditorId = reportService.EditTableTemplateSlot(userContext, reportContextId, index, isRow);
            }
            else
            {
                resultEditorId = reportService.EditIntersectionTableTemplateSlot(userContext, reportContextId, index, isRow, isSummaryTemplate);
            }

            return SetContextBuilder(userContext, resultEditorId);
        }

        /// <summary>
        /// Same dispatch as EditTableTemplateSlot, addressing one cell by row and column;
        /// isSummaryTemplate again reaches only the intersection branch.
        /// </summary>
        [Route("HtmlPage/Page/EditTableTemplateCell")]
        public IActionResult EditTableTemplateCell(string reportContextId, int row, int column, TableTemplateType templateType, bool isSummaryTemplate)
        {
            string resultEditorId = null;

            if (templateType == TableTemplateType.CellTemplate)
            {
                resultEditorId = reportService.EditTableTemplateCell(userContext, reportContextId, row, column);
            }
            else
            {
                resultEditorId = reportService.EditIntersectionTableTemplateCell(userContext, reportContextId, row, column, isSummaryTemplate);
            }

            return SetContextBuilder(userContext, resultEditorId);
        }

        /// <summary>
        /// Unlike the slot and cell actions, the resulting context id goes through
        /// EditTableTemplateCellItem, so a null or empty id skips editor registration.
        /// </summary>
        [Route("HtmlPage/Page/EditTableTemplateCellData")]
        public IActionResult EditTableTemplateCellData(string reportContextId, int row, int column, int index, TableTemplateType templateType, bool isSummaryTemplate)
        {
            string contextId = null;

            if (templateType == TableTemplateType.CellTemplate)
            {
                contextId = reportService.EditTableTemplateCellData(userContext, reportContextId, row, column, index);
            }
            else
            {
                contextId = reportService.EditIntersectionTableTemplateCellData(userContext, reportContextId, row, column, index, isSummaryTemplate);
            }

            return EditTableTemplateCellItem(contextId);
        }

        [Route("HtmlPage/Page/EditTableTemplateCellItem")]
        public IActionResult EditTableTemplateCellItem(string contextId)
        {
            // A null or empty context id returns null without calling the service, so no editor is
            // registered.
            if (!String.IsNullOrEmpty(contextId))
            {
                return SetContextBuilder(userContext, contextId);
            }

            return null;
        }

        [Route("HtmlPage/Page/RefreshTableTemplate")]
        public IActionResult RefreshTableTemplate(string reportContextId, string folderId, int? limitRows)
        {
            try
            {
                // The cell template output is computed before the preview context is built; the
                // context's ReportCells is then replaced with this data.
                ReportCells data = reportService.ComputeCellTemplateOutput(userContext, reportContextId, limitRows);
                // Rebuilds the whole design preview just to get a view context, because the cell
                // view model needs one.
                ReportViewContext reportViewContext = GetDesignReportViewContext(reportContextId, folderId, limitRows);
                if (reportViewContext != null)
                {
                    reportViewContext.ShowCellsTemplate = true;
                    reportViewContext.ReportViewResult.ReportCells = data;
                    // InstanceId is a new GUID on every refresh, so two refreshes of the same
                    // report never share an instance id.
                    CellViewModel model = new CellViewModel
                    {
                        ReportContextInfo = new ReportContextInfo(reportViewContext),
                        ReportViewContext = reportViewContext,
                        FolderId = folderId,
                        InstanceId = Guid.NewGuid().ToString(),
                        ReportContextId = reportContextId,
                    };
                    return View("~/Areas/HtmlPage/Views/Page/_ReportCellsView.cshtml", model);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return View("~/Areas/HtmlPage/Views/Report/_ReportViewerErrorDetails.cshtml");
            }
        }

        [Route("HtmlPage/Page/RefreshChartView")]
        public IActionResult RefreshChartView(string reportContextId, string reportId, string folderId, 
                string instanceId, string chartType, string chartContextId, string fieldName, string chartName, int limitRows, bool isDesignTime = false)
        {
            // Chart info is fetched separately and replaces the Charts copied from the preview.
            // This action has no try/catch, so service exceptions leave the method.
            ChartInfo[] chartInfo = reportService.GetChartInfo(userContext, reportContextId);
            ReportViewContext reportViewContext = GetDesignReportViewContext(reportContextId, folderId, limitRows);
            if (reportViewContext != null)
            {
                reportViewContext.Charts = chartInfo;
                ReportChartModel model = new ReportChartModel()
                {
                    ChartName = chartName,
                    ReportId = reportId,
                    FolderId = folderId,
                    InstanceId = instanceId,
                    ChartType = chartType,
                    ReportContextId = reportContextId,
                    FieldName = fieldName,
                    IsInDesignMode = isDesignTime,
                    OldContextId = chartContextId,
                    DesignerReportViewContext = reportViewContext
                };
                // The chart is rendered by the DisplayChartForReport view component, which
                // receives the whole model, including the design-time view context.
                return ViewComponent(typeof(DisplayChartForReport), model);
            }
            return null;
        }

        #region private

        /// <summary>
        /// Asks the service for a view context, wraps it in a common model, then fills in designer
        /// settings and a viewer part that copies display flags from that context.
        /// </summary>
        private ReportViewCommonModel GetGridViewModel(string reportContextId, string folderId, int limitRows)
        {
            ReportViewContext reportViewContext = reportService.BuildReportViewContext(userContext, reportContextId, folderId, limitRows, null, null, null);
            ReportViewCommonModel model = new ReportViewCommonModel(reportViewContext);
            model.DesignerSettings = portalSettingsService.GetDesignerSettings(userContext);
            model.ReportViewerPart = new ReportViewerPart() // to override default values with ones from ReportViewContext
            {
                PreviewDisplayMode = PreviewDisplayMode.Both,
                PreviewHeight = 0.0,
                PreviewWidth = 0.0,
                ActionHeight = 0.0,
                ReportGridStyle = reportViewContext.ReportGridType,
                AllowGrouping = true,
                IsSortingEnable = reportViewContext.IsSortingEnable,
                AllowFiltering = false,
                ShowGroupTitle = reportViewContext.ShowGroupTitle,
                CollapseGroupsOnLoading = false,
                IsHideColumnHeader = false,
                RowsPerPage = limitRows,
                ShowBusyIndicator = false,
                CanAddColumns = false,
                IsRowNumerationEnable = reportViewContext.IsRowNumerationEnable,
                SelectedRowsStyle = reportViewContext.SelectedRowsStyle,
                IsGridStretchModeEnable = reportViewContext.IsGridStretchModeEnable,
                ActionButtonName = reportViewContext.ActionButtonName,
                GridIconType = reportViewContext.GridIconType,
                IsAlternateRowsBackground = reportViewContext.IsAlternateRowsBackground,
                IsGroupingEnable = reportViewContext.IsGroupingEnable,
                NewGridActionType = reportViewContext.NewGridActionType,
                RightIndicatorDisplay = reportViewContext.RightIndicatorDisplay,
                ShowSelectedRowIndicator = reportViewContext.ShowSelectedRowIndicator,
            };
            // PostData holds the three request parameters as an anonymous object with the same
            // property names.
            model.ReportViewerModel.PostData = new { reportContextId, folderId, limitRows };
            // ReportGridSettings and ReportViewConfigurationModel are built from the model after
            // the viewer part and post data are assigned. ReportGridSettings is built before
            // IsDesignTime is set to true.
            model.ReportGridSettings = new ReportGridSettings(model);
            model.IsDesignTime = true;
            model.ReportViewConfigurationModel = new ReportViewConfigurationModel(model);

            return model;
        }

        /// <summary>
        /// The service takes folderId before reportContextId here, unlike the other service calls
        /// in this controller.
        /// </summary>
        private ReportViewContext GetDesignReportViewContext(string reportContextId, string folderId, int? limitRows)
        {
            DesignReportResultData result = reportService.RefreshDesignPreview(userContext, folderId, reportContextId, limitRows);
            ReportViewContext reportViewContext = BuildReportViewContext(result);
            // BuildReportViewContext does not set ContextId, so it is assigned here from the
            // request value.
            reportViewContext.ContextId = reportContextId;
            return reportViewContext;
        }

        /// <summary>
        /// Copies the preview result into a new ReportViewContext: subtotals, text-view aggregation
        /// and grouping flags, group levels, charts and aggregation data at the top level, columns
        /// and ClientGroupBy into Configuration, and rows into ReportViewResult. Every other
        /// property keeps its default. ReportCells, for example, stays unset until
        /// RefreshTableTemplate assigns it.
        /// </summary>
        public static ReportViewContext BuildReportViewContext(DesignReportResultData data)
        {
            ReportViewContext reportViewContext = new ReportViewContext
            {
                SubTotals = data.SubTotals,
                UseAggregationsInTextViews = data.UseAggregationsInTextViews,
                UseMainGroupingInTextViews = data.UseMainGroupingInTextViews,
                GroupLevelInfo = data.GroupLevelInfo,
                Charts = data.Charts,
                ReportAggregationData = data.ReportAggregationData,
                Configuration = new ReportViewConfiguration
                {
                    Columns = data.Columns,
                    Groups = data.ClientGroupBy,

                },
                ReportViewResult = new ReportViewResult
                {
                    Rows = data.Rows,

                },
            };

            return reportViewContext;
        }

        /// <summary>
        /// Design mode reaches the tiles view through ViewData["IsInDesignMode"], not through a
        /// model property as in the matrix and chart actions.
        /// </summary>
        [Route("HtmlPage/Page/LoadDesigerTilesView")]
        public ActionResult LoadDesigerTilesView(string reportContextId, string folderId, int limitRows)
        {
            try
            {
                // The service builds the tiles from the report context, folder and row limit, and
                // the model only wraps that array.
                Tile[] tiles = reportService.GetReportDesignerTilesViewData(userContext, reportContextId, folderId, limitRows);
                TilesViewModel tilesViewModel = new TilesViewModel();
                tilesViewModel.Tiles = tiles;
                ViewData["IsInDesignMode"] = true;
                return View("~/Areas/HtmlPage/Views/Page/_TileReportViewerView.cshtml", tilesViewModel);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return View("~/Areas/HtmlPage/Views/Report/_ReportViewerErrorDetails.cshtml");
            }
        }
        #endregion
    }
}
