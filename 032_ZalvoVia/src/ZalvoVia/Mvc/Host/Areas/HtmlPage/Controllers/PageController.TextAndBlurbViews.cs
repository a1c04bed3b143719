/*
 * Serves a report's text and blurb sections as HTML partial views. Each action reads flags on the
 * incoming model to choose how to get report data: update, refresh, drill-down or first load. It
 * then filters the text or blurb output by a search key and renders a partial view.
 * UpdateReportData and RefreshReportData reuse the ReportContextInfo cached under the report
 * context id when there is one, replacing only its view context, and otherwise wrap the new
 * context in a fresh object. RenderTextView also passes its result through
 * UpdateReportViewerCache, while ChangeTextGroup tries cached data before drill-down or first
 * load.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using TorveNor.Data.DataStores;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Runtime;
using TorveNor.Design.Properties;
using TorveNor.Design.ProjectStorage;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Flows;
using TorveNor.ServiceLayer.Actions.Reports;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Attributes;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using Newtonsoft.Json;
using ZalvoVia.Security;
using Welnotec.Components.Page.ReportViewer;
using System.Configuration;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {

        //Controller for Reports
        public ReportContextInfo UpdateReportData(LoadReportDataModel reportDataModel, ReportTextOutputType reportTextOutputType = ReportTextOutputType.Text)
        {

            var reportViewService = ServiceHolder.ReportViewService;
            // A cache hit returns the stored model object itself, so assigning its
            // ReportViewContext below changes the cached entry in place.
            var cachedData = ControlDataCache.GetControlData(reportDataModel.ReportContextId);
            ReportContextInfo reportContextInfo = null;
            if (cachedData != null)
            {
                reportContextInfo = (ReportContextInfo)cachedData.Model;
                // The incoming page index is taken as one-based and clamped to zero-based for the
                // service: PageIndex 3 becomes 2, and 1 or 0 both become 0.
                reportContextInfo.ReportViewContext = reportViewService.UpdateReportViewInfo(ContextHolder.GetCurrentUserContext(), reportDataModel.ReportContextId, reportDataModel.Configuration, Math.Max(0, reportDataModel.PageIndex - 1), reportTextOutputType);
            }
            else
            {
                // On a cache miss the new context is wrapped in a fresh ReportContextInfo, which
                // this method does not add to the cache.
                ReportViewContext reportViewContext = reportViewService.UpdateReportViewInfo(ContextHolder.GetCurrentUserContext(), reportDataModel.ReportContextId, reportDataModel.Configuration, Math.Max(0, reportDataModel.PageIndex - 1), reportTextOutputType);
                reportContextInfo = new ReportContextInfo(reportViewContext);
            }
            return reportContextInfo;
        }

        public ReportContextInfo RefreshReportData(LoadReportDataModel reportData, ReportTextOutputType reportTextOutputType = ReportTextOutputType.Text)
        {
            var cachedData = ControlDataCache.GetControlData(reportData.ReportContextId);
            ReportContextInfo reportContextInfo;
            if (cachedData != null)
            {
                reportContextInfo = (ReportContextInfo)cachedData.Model;
                // Unlike UpdateReportData, the model's PageIndex is passed through as received,
                // without the minus-one clamp.
                reportContextInfo.ReportViewContext = RefreshReportAsync(reportData.ReportContextId, reportData.PageIndex, reportTextOutputType, null);
            }
            else
            {
                reportContextInfo = new ReportContextInfo(RefreshReportAsync(reportData.ReportContextId, reportData.PageIndex, reportTextOutputType, null));
            }

            return reportContextInfo;
        }
        // Text View
        [CompressContent]
        public ActionResult RenderTextView(LoadReportDataModel model)
        {
            ReportContextInfo reportContextInfo = null;

            // The flags are checked in a fixed order, so update wins over refresh and refresh over
            // drill-down. With none set, the report is loaded from scratch. The text view asks for
            // PlainText output in every branch that takes an output type.
            if (model.IsUpdateReport)
            {
                reportContextInfo = UpdateReportData(model, ReportTextOutputType.PlainText);
            }
            else if (model.IsRefresh)
            {
                reportContextInfo = RefreshReportData(model, ReportTextOutputType.PlainText);
            }
            else if (model.IsDrillDown)
            {
                reportContextInfo = LoadReportWithIntersectionData(model.PageIndex, model.ReportContextId, ReportTextOutputType.PlainText, model.Configuration);
            }
            else
            {
                reportContextInfo = LoadReportdata(model);
            }

            if (reportContextInfo != null)
            {
                // The search-filtered items replace TextOutput, and ToArray materialises them.
                // This filtered result is what the cache update below receives.
                reportContextInfo.ReportViewResult.TextOutput = SearchForTextAnddBlurbReport(reportContextInfo.ReportViewResult.TextOutput, model.SearchKey).ToArray();
                // FolderId is set before the cache update so the stored context carries the
                // folder.
                reportContextInfo.ReportViewContext.FolderId = model.FolderId;
                // A null return from UpdateReportViewerCache keeps the current object; otherwise
                // the returned one is rendered.
                reportContextInfo = UpdateReportViewerCache(model.FolderId, model.ReportContextId, reportContextInfo.ReportViewContext) ?? reportContextInfo;

                if (reportContextInfo.ReportViewContext != null)
                {
                    // The page index is set after the cache update, back to the value the client
                    // sent rather than the zero-based value given to the service.
                    reportContextInfo.ReportViewContext.PageIndex = model.PageIndex;
                }
            }
            ViewBag.InstanceId = model.InstanceId;
            ViewBag.groupNo = model.TextGroupNo;
            // An empty or null message from the model falls back to the default text.
            ViewBag.NoDataMessage = !string.IsNullOrEmpty(model.NoDataMessage) ? model.NoDataMessage : "No data to display";
            ViewBag.NoDataMessageClass = model.NoDataMessageCssClass;

            // The view can receive null when no loading branch produced a context.
            return View("~/Areas/HtmlPage/Views/Page/_ReportTextView.cshtml", reportContextInfo);
        }

        #region Report Text View
        public ActionResult ChangeTextGroup(LoadReportDataModel model, int groupNo)
        {
            ReportContextInfo reportContextInfo = null;
            // The cache is read first but is consulted only when the request is not an update, so
            // an update always reloads.
            var cachedData = ControlDataCache.GetControlData(model.ReportContextId);
            
            if (model.IsUpdateReport)
            {
                reportContextInfo = UpdateReportData(model, ReportTextOutputType.PlainText);
            }
            else if (cachedData != null)
            {
                reportContextInfo = (ReportContextInfo)cachedData.Model;
            }
            else if (model.IsDrillDown)
            {
                reportContextInfo = LoadReportWithIntersectionData(model.PageIndex, model.ReportContextId, ReportTextOutputType.PlainText, model.Configuration);
            }
            else
            {
                // Only this first-load branch sets ReportOutputType before loading.
                model.ReportOutputType = "Text";
                reportContextInfo = LoadReportdata(model);
            }

            dynamic modelToSend = new ExpandoObject();
            // Every link in the chain is checked, and an empty list is used otherwise, so the
            // partial always gets an Items collection. Here the output is read through
            // ReportViewContext.ReportViewResult.
            if(reportContextInfo != null && reportContextInfo.ReportViewContext != null && reportContextInfo.ReportViewContext.ReportViewResult != null)
                modelToSend.Items = SearchForTextAnddBlurbReport(reportContextInfo.ReportViewContext.ReportViewResult.TextOutput, model.SearchKey).ToArray();
            else
                modelToSend.Items = new List<ReportTextOutput>();  
            // The groupNo parameter, not model.TextGroupNo, goes to the view.
            modelToSend.groupNo = groupNo;
            modelToSend.instanceId = model.InstanceId;
            modelToSend.folderId = model.FolderId;
            // The viewer part is null whenever no context was found.
            modelToSend.reportViewerSilverPart = reportContextInfo != null ? reportContextInfo.ReportViewerSilverPart : null;
            return View("~/Areas/HtmlPage/Views/Page/_TextOutputData.cshtml", modelToSend);
        }
        #endregion

        #region ReportBlurb View

        public ActionResult RenderBlurbView(LoadReportDataModel model)
        {
            ReportContextInfo reportContextInfo = null;

            // The blurb view follows the same branch order as the text view but requests HtmlText
            // output.
            if (model.IsUpdateReport)
            {
                reportContextInfo = UpdateReportData(model, ReportTextOutputType.HtmlText);
            }
            else if (model.IsRefresh)
            {
                reportContextInfo = RefreshReportData(model, ReportTextOutputType.HtmlText);
            }
            else if (model.IsDrillDown)
            {
                reportContextInfo = LoadReportWithIntersectionData(model.PageIndex, model.ReportContextId, ReportTextOutputType.HtmlText, model.Configuration);
            }
            else
            {
                reportContextInfo = LoadReportdata(model);
            }

            if (reportContextInfo != null)
            {
                // Only BlurbOutput is filtered here. Unlike the text view, the folder id is not
                // set and the viewer cache is not updated.
                reportContextInfo.ReportViewResult.BlurbOutput = SearchForTextAnddBlurbReport(reportContextInfo.ReportViewResult.BlurbOutput, model.SearchKey).ToArray();
                if (reportContextInfo.ReportViewContext != null)
                {
                    reportContextInfo.ReportViewContext.PageIndex = model.PageIndex;
                }
            }

            ViewBag.InstanceId = model.InstanceId;
            ViewBag.NoDataMessage = !string.IsNullOrEmpty(model.NoDataMessage) ? model.NoDataMessage : "No data to display";
            ViewBag.NoDataMessageClass = model.NoDataMessageCssClass;
            // ShowActionBar is passed only to the blurb view.
            ViewBag.ShowActionBar = model.ShowActionBar;
            return View("~/Areas/HtmlPage/Views/Page/_ReportBlurbView.cshtml", reportContextInfo);
        }
        #endregion
    }

}
