/*
 * Renders report data for an HTML page as matrix, chart and calendar partial views. It reads and
 * updates report view state through ServiceHolder.ReportViewService and keeps a ReportContextInfo
 * per report context id in ControlDataCache. The matrix path builds a new context when no id is
 * posted and reuses the cached one when an id is posted. It computes the matrix output when needed
 * and writes the context back to the cache. The chart path requires an existing context id, picks
 * a chart from that context or builds a default one, and chooses a Razor view by chart type.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Decisions.Models;

using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Security;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.ReportViewer;
using TorveNor;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Data;
using System.Web.Routing;
#region Report
using Decisions.Model;
using TorveNor.Design.Report.SubcalcFields;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
        /// <summary>
        /// initialData is JSON for a ReportViewerPart. Its sizing and drill settings are copied
        /// into the MatrixPart layout, and on a cache miss it also seeds a new ReportContextInfo.
        /// </summary>
        public ActionResult RenderMatrixView(LoadReportDataModel model, string initialData)
        {
            var serializer = new JavaScriptSerializer();
            var reportViewerPart = serializer.Deserialize<ReportViewerPart>(initialData);
            var matrixPart =
                new MatrixPart
                    {
                        ReportId = model.ReportId,
                        ColumnSizeMode = reportViewerPart.ColumnSizeMode,
                        ColumnDesiredWidth = reportViewerPart.ColumnDesiredWidth,
                        MinimumColumnWidth = reportViewerPart.MinimumColumnWidth,
                        RowSizeMode = reportViewerPart.RowSizeMode,
                        RowDesiredHeight = reportViewerPart.RowDesiredHeight,
                        MinimumRowHeight = reportViewerPart.MinimumRowHeight,
                        ItemSizeMode = reportViewerPart.ItemSizeMode,
                        ItemHeight = reportViewerPart.ItemHeight,
                        ItemWidth = reportViewerPart.ItemWidth,
                        DataDrillView = reportViewerPart.DataDrillView
                    };

            AbstractUserContext currentUser = ContextHolder.GetCurrentUserContext();
            var reportViewService = ServiceHolder.ReportViewService;
            // A null matrixOutput at the check further down means the matrix must be computed.
            // Only the cached, non-update branch can set it beforehand.
            Output matrixOutput = null;
            ReportContextInfo reportContext;
            // A posted context id means an earlier request already built the report view. Without
            // one, a new view is built and its id is written back into the model.
            if (!string.IsNullOrEmpty(model.ReportContextId))
            {
                ControlDataModel cachedData = ControlDataCache.GetControlData(model.ReportContextId);

                // When the cache has no entry, or the entry holds some other model type, a fresh
                // context is built from the posted viewer settings. In that case ReportViewContext
                // may be unset, and the else branch below then leaves matrixOutput null.
                reportContext = (cachedData != null && cachedData.Model is ReportContextInfo)
                    ? cachedData.Model as ReportContextInfo
                    : new ReportContextInfo(reportViewerPart);

                // An update asks the service for refreshed view info (page 0, SearchGridData) and
                // stores the context. matrixOutput stays null, so the matrix is recomputed below.
                if (model.IsUpdateReport)
                {
                    reportContext.ReportViewContext =
                        reportViewService.UpdateReportViewInfo(
                            currentUser, model.ReportContextId, model.Configuration, 0
                            , ReportTextOutputType.SearchGridData);
                    // Remove followed by Store replaces whatever entry is held under this context
                    // id with the updated context and folder id.
                    ControlDataCache.Remove(model.ReportContextId);
                    ControlDataCache.Store(model.ReportContextId, new ControlDataModel
                    {
                        Model = reportContext,
                        FolderId = model.FolderId
                    });
                }
                else
                    matrixOutput
                        = reportContext.ReportViewContext != null ? reportContext.ReportViewContext.MatrixOutput : null;
            }
            else
            {
                // A new view uses a default configuration, page 0 and FullData. The returned
                // ContextId is copied into the model because the matrix computation, the cache key
                // and the view all read model.ReportContextId.
                var config = new ReportViewConfiguration();
                var reportViewContext =
                    reportViewService.BuildReportViewInfo(currentUser, model.ReportId, model.FolderId, null, null, config, 0,
                                                          ReportTextOutputType.FullData);
                model.ReportContextId = reportViewContext.ContextId;
                reportContext = new ReportContextInfo(reportViewContext);
            }

            // For example, with a posted context id, IsUpdateReport false, a cached MatrixOutput
            // and IsUpdateMatrixOutput false, the cached output is reused and the service is not
            // called. Any other combination recomputes the output.
            if (matrixOutput == null
                || model.IsUpdateMatrixOutput)
            {
                matrixOutput =
                    reportViewService.ComputeReportViewInfoMatrix(currentUser, model.ReportContextId);
                // When the context has no ReportViewContext, the computed output still reaches the
                // view but is not attached to the cached context. The next request then recomputes
                // it.
                if (reportContext.ReportViewContext != null)
                    reportContext.ReportViewContext.MatrixOutput = matrixOutput;

                ControlDataCache.Remove(model.ReportContextId);
                ControlDataCache.Store(model.ReportContextId, new ControlDataModel
                {
                    Model = reportContext,
                    FolderId = model.FolderId
                });
            }
            // An ExpandoObject acts as the view model, so the partial reads these members
            // dynamically and no typed model exists.
            dynamic viewbag = new ExpandoObject();
            viewbag.ReportId = model.ReportId;
            viewbag.FolderId = model.FolderId;
            viewbag.matrix = matrixPart;

            viewbag.output = matrixOutput;
            viewbag.instanceIdForReportHeader = model.InstanceId;
            // Braces and dashes are stripped from the component id, for example "{12ab-34cd}"
            // becomes "12ab34cd". A null ComponentId would throw here.
            viewbag.componentId = model.ComponentId.Replace("{", "").Replace("}", "").Replace("-", "");
            viewbag.reportContextId = model.ReportContextId;
            viewbag.noDataMessage = model.NoDataMessage;
            viewbag.noDataMessageCssClass = model.NoDataMessage;
            return View("~/Areas/HtmlPage/Views/Page/_MatrixPartView.cshtml", viewbag);
        }

        /// <summary>
        /// Renders the same matrix partial as RenderMatrixView, using a caller-supplied dynamic
        /// model in place of the assembled one.
        /// </summary>
        public ActionResult RenderMatrixPart(dynamic dynamicObject)
        {
            return View("~/Areas/HtmlPage/Views/Page/_MatrixPartView.cshtml", dynamicObject);
        }

        /// <summary>
        /// Builds a ChartDisplayModel for one chart of an existing report context and returns the
        /// view for its chart type, or null when no context id is given or the type has no view.
        /// </summary>
        public ActionResult DisplayChartForReport(ReportChartModel model)
        {
            var vm= new ChartDisplayModel();
            var client = ZalvoVia.Mvc.Host.Helpers.ServiceHolder.ReportViewService;
            ReportViewContext info = null;
            var configuration = new ReportViewConfiguration();
            // Creating the enum with new yields its default (zero) value, and that value is passed
            // as the output type to UpdateReportViewInfo below.
            var textOutputType = new ReportTextOutputType();
            AbstractUserContext user;
            {
                user = ContextHolder.GetCurrentUserContext();
            }

            if (!string.IsNullOrEmpty(model.ReportContextId))
            {
                ControlDataModel cachedData = ControlDataCache.GetControlData(model.ReportContextId);

                // The cached context is used only in design mode. Otherwise the view info is
                // fetched again with no configuration and page 0, and the cache is refreshed
                // through UpdateReportViewerCache.
                if (cachedData != null &&  model.IsInDesignMode)
                {
                    // The cast assumes the cached model is a ReportContextInfo, unlike the type
                    // check in RenderMatrixView.
                    ReportContextInfo reportContext = (ReportContextInfo)cachedData.Model;
                    info = reportContext.ReportViewContext;
                }
                else { info = client.UpdateReportViewInfo(user, model.ReportContextId, null,0, textOutputType);
                    UpdateReportViewerCache(model.FolderId, model.ReportContextId, info);}
            }
            else
            {
                // Without a context id there is no report view to chart, so no result is produced.
                return null;
            }
            vm.ReportContextId = model.ReportContextId;
            vm.DataDrillMode = model.DataDrillmode;
            vm.DisableDrillDown = model.DisableDrillDown;
            vm.ReportInstanceId = model.InstanceId;
            // The first chart that matches either rule wins: same ObjectContextID as OldContextId
            // (checked only when OldContextId is set), or same title and same ChartType name.
            foreach (ChartInfo chartInfo in info.Charts)
            {
                if (model.OldContextId != null && ((RemoteEditableObject)chartInfo).ObjectContextID == model.OldContextId)
                {
                    vm.ChartInformation = chartInfo;
                    break;
                }
                else if (chartInfo.Title == model.ChartName && chartInfo.ChartType.ToString() == model.ChartType)
                {
                    vm.ChartInformation = chartInfo;
                    break;
                }
            }
            if (vm.ChartInformation == null)
            {
                // The type name is matched case-insensitively after spaces are removed, so "simple
                // bar" becomes "simplebar" and parses as SimpleBar. An unknown name makes
                // Enum.Parse throw.
                var chartType = (ChartType)Enum.Parse(typeof(ChartType), model.ChartType.Trim().Replace(" ", ""),true);
                // Counter, counter section, gauge and bullet types get their own info classes.
                // Bar, simple bar, simple column, pie and ring charts allow custom colors, and
                // every other type gets a plain ChartInfo.
                if (chartType == ChartType.Counters)
                    vm.ChartInformation = new CounterChartInfo();
                else if (chartType == ChartType.CounterSection)
                    vm.ChartInformation = new CountersChartInfo();
                else if (chartType == ChartType.Gauges)
                    vm.ChartInformation = new GaugeChartInfo();
                else if (chartType == ChartType.Bullet)
                    vm.ChartInformation = new BulletsChartInfo();
                else if (chartType == ChartType.BarChart)
                    vm.ChartInformation = new ChartInfo{ChartType = chartType, CanUseCustomColors = true};
                else if (chartType == ChartType.SimpleBar)
                    vm.ChartInformation = new ChartInfo{ChartType = chartType, CanUseCustomColors = true};
                else if (chartType == ChartType.SimpleColumn)
                    vm.ChartInformation = new ChartInfo{ChartType = chartType, CanUseCustomColors = true};
                else if (chartType == ChartType.PieChart || chartType == ChartType.RingChart)
                    vm.ChartInformation = new ChartInfo{ChartType = chartType, CanUseCustomColors = true};
                else
                    vm.ChartInformation = new ChartInfo {ChartType = chartType};
                // A chart built here gets a single Count calculation over model.FieldName.
                var subCalcFieldDefinition = new SubCalcFieldDefinition()
                {
                    FieldName = model.FieldName,
                    TypeOfCalc = CalculationType.Count
                };
                // OutputName is "<calc>(<field>)", so FieldName "Status" gives "Count(Status)".
                subCalcFieldDefinition.OutputName = string.Format("{0}({1})", subCalcFieldDefinition.TypeOfCalc, subCalcFieldDefinition.FieldName);
                var definitions = new List<SubCalcFieldDefinition>();
                definitions.Add(subCalcFieldDefinition);
                vm.ChartInformation.FieldsDefinition = definitions.ToArray();
                vm.ChartInformation.Title = model.ChartName;
            }

            if (vm.ChartInformation.UseTotals)
            {
                // The total is the row count of the whole view result and applies only to charts
                // that use totals.
                vm.Total = info.ReportViewResult.RowCount;
            }
            vm.GroupingField = new List<string>();
            if (!String.IsNullOrEmpty(model.GroupByOptions))
            {
                System.Web.Script.Serialization.JavaScriptSerializer serializer =
                    new System.Web.Script.Serialization.JavaScriptSerializer();
                // GroupByOptions holds a JSON string literal of comma-separated field names. For
                // example, "\"Region,,Owner\"" yields Region and Owner, because empty entries are
                // dropped.
                var subCalculations =
                    serializer.Deserialize<string>(model.GroupByOptions)
                              .Split(new string[] { "," },
                                     StringSplitOptions.RemoveEmptyEntries);
                foreach (var subcalculation in subCalculations)
                {
                    if (!string.IsNullOrEmpty(subcalculation))
                        vm.GroupingField.Add(subcalculation);
                }
            }
            vm.FolderId = model.FolderId;
            vm.ReportId = model.ReportId;
            vm.DataDrillMode = model.DataDrillmode;
            // A fresh GUID per call gives each rendered chart its own component id, even when the
            // same chart is rendered twice.
            vm.ComponentId = Guid.NewGuid().ToString();
            vm.IsInDesignMode = model.IsInDesignMode;
            vm.OverrideDrillDownTitle = model.OverrideDrillDownTitle;
            vm.DrillDownTitle = model.DrillDownTitle;
            // adding message when there no data available
            if (model.NoDataMessage == "")
                model.NoDataMessage = "No Data Available";
            // Only an empty string receives the default text, so a null message stays null.
            ViewBag.noDataMessege = model.NoDataMessage; 
           
            // Column and SimpleColumn share the bar view, and BarChart and SimpleBar share the
            // simple bar view. Types without a case, such as any not listed here, return null.
            switch (vm.ChartInformation.ChartType)
            {
                case ChartType.Area:
                    return View("~/Areas/HtmlPage/Views/Page/_AreaChartView.cshtml", vm);
                case ChartType.Column:
                case ChartType.SimpleColumn:
                    return View("~/Areas/HtmlPage/Views/Page/_BarChartView.cshtml", vm);
                case ChartType.Bubble:
                    return View("~/Areas/HtmlPage/Views/Page/_BubbleChartView.cshtml", vm);
                case ChartType.Bullet:
                    return View("~/Areas/HtmlPage/Views/Page/_BulletChartView.cshtml", vm);
                case ChartType.DatesToColumns:
                    return View("~/Areas/HtmlPage/Views/Page/_ColumnsChartView.cshtml", vm);
                case ChartType.Counters:
                    return View("~/Areas/HtmlPage/Views/Page/_CounterChartView.cshtml", vm);
                case ChartType.CounterSection:
                    return View("~/Areas/HtmlPage/Views/Page/_CountersChartView.cshtml", vm);
                case ChartType.Dot:
                    return View("~/Areas/HtmlPage/Views/Page/_DotsChartView.cshtml", vm);
                case ChartType.Gauges:
                    return View("~/Areas/HtmlPage/Views/Page/_GaugesChartView.cshtml", vm);
                case ChartType.Line:
                    return View("~/Areas/HtmlPage/Views/Page/_LineChartView.cshtml", vm);
                case ChartType.PieChart:
                    return View("~/Areas/HtmlPage/Views/Page/_PieChartView.cshtml", vm);
                case ChartType.RingChart:
                    return View("~/Areas/HtmlPage/Views/Page/_RingChartView.cshtml", vm);
                case ChartType.BarChart:
                case ChartType.SimpleBar:
                    return View("~/Areas/HtmlPage/Views/Page/_SimpleBarChart.cshtml", vm);
                case ChartType.WinLoss:
                    return View("~/Areas/HtmlPage/Views/Page/_WinLossBarsChart.cshtml", vm);
                default:
                    return null;
            }
        }
        /// <summary>
        /// The search key is URL-decoded before use. An update takes precedence over a refresh when
        /// both flags are set, and the action returns null in every case.
        /// </summary>
        public ActionResult UpdateChartView(LoadReportDataModel model)
        {
            var textOutputType = new ReportTextOutputType();
            ReportContextInfo reportContext = null;
            model.SearchKey = !string.IsNullOrEmpty(model.SearchKey) ? HttpUtility.UrlDecode(model.SearchKey) : null;
          
            if (model.IsUpdateReport)
            {
                reportContext = UpdateReportData(model, textOutputType);
                
            }
            else if (model.IsRefresh)
            {
                RefreshReportData(model, textOutputType); 
            }
           
                return null;
        }
        /// <summary>
        /// Renders the calendar partial directly from the posted model, without reading the cache
        /// or the service.
        /// </summary>
        public ActionResult RenderWijmoCalendar(WijmoCalendarModel model)
        {            
            return View("~/Areas/HtmlPage/Views/Page/_CalenderPartView.cshtml", model);
        }
        /// <summary>
        /// Converts the 1-based PageIndex to 0-based and clamps it at 0, so 3 becomes 2 and 0 stays
        /// 0. The service result is not kept, and nothing happens unless IsUpdateReport is set.
        /// </summary>
        public void UpdateWijmoCalendar(LoadReportDataModel model)
        {            
            if (model.IsUpdateReport)
            {
                ZalvoVia.Mvc.Host.Helpers.ServiceHolder.ReportViewService.UpdateReportViewInfo(
                    ZalvoVia.Security.ContextHolder.GetCurrentUserContext(), model.ReportContextId,
                    model.Configuration, Math.Max(0, model.PageIndex - 1), ReportTextOutputType.WijmoCalendarData);
            }                      
        }

        #endregion
    }
}
