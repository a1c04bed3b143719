/*
 * Serves the server side of interactive page parts: it renders partial views and JSON for report
 * grids, calendars, tiles, property-grid context editors, data repeater rows and text-merge
 * downloads, and clears per-part state when the client is finished with it. Most actions resolve
 * the current user context, pass it with client-supplied ids to a service from ServiceHolder or to
 * a service client, then wrap the result in a model and a view path. ControlDataCache is shared
 * state keyed by a report context or component id: GetDesignReportViewContext stores entries,
 * GetMatrixOutputHost and ShowServiceCatalogDescription read them, and the Clear methods remove
 * them. Context editing goes through ContextProviderService in a register, snapshot, complete,
 * unregister order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Security;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using TorveNor.Design.Flow.CoreSteps.Metro;
using Silverdark.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Helpers;
using System.Linq.Expressions;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form.ComponentData.CompositeControls;
using TorveNor.Design.Properties;
using Welnotec.Components;
using TorveNor.ServiceLayer.Services.Comment;
using Welnotec.Components.Helpers;
using TorveNor.Data.Grouping;
using TorveNor.Design.Report.Service;
using Decisions.Model;
using ZalvoVia.Mvc.Host.Models.Home;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using TorveNor.Design.Report.Calendar;
using TorveNor;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
        /// <summary>
        /// Returns the cached model only when an entry exists for the id and its model is a
        /// MatrixOutputHost; a missing entry or any other model type gives null. With
        /// IsUpdateContext set, the report view info is refreshed on the service from the
        /// configuration already held by the model, and the returned context is assigned onto that
        /// model before it is handed back.
        /// </summary>
        private MatrixOutputHost GetMatrixOutputHost(string reportContextId, bool IsUpdateContext = false)
        {
            var controlCache = ControlDataCache.GetControlData(reportContextId);
            if (controlCache != null && controlCache.Model is MatrixOutputHost)
            {
                var model = (MatrixOutputHost)controlCache.Model;
                if (IsUpdateContext)
                {
                    var reportViewContext =
                        ServiceHolder.ReportViewService.UpdateReportViewInfo(ContextHolder.GetCurrentUserContext(), reportContextId,
                            model.ReportContextInfo.Configuration, 0, ReportTextOutputType.Matrix);
                    model.ReportContextInfo.ReportViewContext = reportViewContext;
                }
                return model;
            }
            return null;
        }

        /// <summary>
        /// The cache entry is removed before the server-side report context is released, so if
        /// Remove throws, the release is skipped. Any exception from either step is swallowed, so
        /// the action never reports an error to the caller.
        /// </summary>
        public void ClearReportViewerPartCache(ReportIdModel model)
        {
            try
            {
                ControlDataCache.Remove(model.ReportContextId);

                ServiceHolder.ReportViewService.ReleaseReportContext(ContextHolder.GetCurrentUserContext(), model.ReportContextId);
            }
            catch (Exception)
            {
                // silent as this is only house keeping
            }
        }

        /// <summary>
        /// Intersection data for the id is dropped on every call, but the ControlDataCache entry
        /// under the same id is removed only when the caller flags a matrix part control; otherwise
        /// it stays in place.
        /// </summary>
        public void ClearServerMatrixData(string reportContextId, bool isMatrixPartControl)
        {
            IntersectionDataHelper.Remove(reportContextId);
            if (isMatrixPartControl)
                ControlDataCache.Remove(reportContextId);
        }

        /// <summary>
        /// This method and ClearFolderTimeLinePartCache only drop the ControlDataCache entry for
        /// the given key; they release no service-side state.
        /// </summary>
        public void ClearServiceCatalogCache(string compomentId)
        {
            ControlDataCache.Remove(compomentId);
        }

        public void ClearFolderTimeLinePartCache(string folderTimeLineKey)
        {
            ControlDataCache.Remove(folderTimeLineKey);
        }

        /// <summary>
        /// Looks in the cache first. The cache path is taken only when the entry's model is a
        /// dictionary of catalog items keyed by folder id and that dictionary contains folderID. In
        /// every other case, such as no entry, another model type or an unknown folder, the item is
        /// loaded from ServiceCatalogService by its id.
        /// </summary>
        public ActionResult ShowServiceCatalogDescription(string componentID, string folderID, string serviceCatalogItemID)
        {
            var controlCache = ControlDataCache.GetControlData(componentID);
            ServiceCatalogItem serviceCatalogItem;
            if (controlCache != null)
            {
                var dictProb = controlCache.Model as Dictionary<string, ServiceCatalogItem[]>;
                if (dictProb != null)
                {
                    if (dictProb.ContainsKey(folderID))
                    {
                        ServiceCatalogItem[] items = dictProb[folderID];

                        // When the folder is cached but no item has the requested id,
                        // FirstOrDefault yields null and the view receives null; the service is
                        // not consulted as a fallback in that case.
                        serviceCatalogItem = items.FirstOrDefault(s => s.ServiceCatalogId == serviceCatalogItemID);

                        return View("_ServiceCatalogDescriptionView", serviceCatalogItem);
                    }
                }
            }

            var serviceCatalog = ServiceHolder.ServiceCatalogService;
            serviceCatalogItem = serviceCatalog.GetByID(ContextHolder.GetCurrentUserContext(), serviceCatalogItemID);
            return View("_ServiceCatalogDescriptionView", serviceCatalogItem);
        }

        /// <summary>
        /// The description arrives URL-encoded and is decoded before storing. Every comment made
        /// here is named ScratchPad with the Scratch type. On success the client receives the
        /// comment object as JSON; any exception is swallowed and an empty JSON string is returned
        /// instead.
        /// </summary>
        public JsonResult CreateCommentAndSaveData(string commentId, string commentDescription, string folderId)
        {
            try
            {
                var comment = new Comment();
                comment.CommentId = commentId;
                comment.CommentDescription = HttpUtility.UrlDecode(commentDescription);
                comment.CommentName = "ScratchPad";
                comment.Type = CommentType.Scratch;
                ServiceHolder.CommentService.AddComment(ContextHolder.GetCurrentUserContext(), folderId, comment);
                return Json(comment);
            }
            catch (Exception)
            {
                return Json("");
            }
        }

        public ActionResult RefreshReportDesigner(string reportContextId, string folderId, string rowsPerPage)
        {
            var context = ContextHolder.GetCurrentUserContext();
            var service = new ReportServiceClient();
            int recordsPerPage;
            // A missing or non-numeric rowsPerPage falls back to 50, for example "abc" becomes 50.
            // A numeric value that is not positive, such as "0", parses successfully, so no row
            // limit is sent to the preview, yet RowsPerPage still reports 0.
            if (!int.TryParse(rowsPerPage, out recordsPerPage))
                recordsPerPage = 50;
            var preview = service.GetDesignPreview(
                context,
                folderId,
                reportContextId,
                recordsPerPage > 0 ? new int?(recordsPerPage) : null
            );
            // The grid is always reported as a single page; paging is not derived from the preview
            // result.
            var model = new GridViewModel
            {
                ContextId = reportContextId,
                Columns = preview.Columns,
                Rows = preview.Rows,
                Grouping = preview.ClientGroupBy,
                SubTotals = preview.SubTotals,
                RowsPerPage = recordsPerPage,
                NumberOfPages = 1
            };
            return PartialView("~/Areas/HtmlPage/Views/Page/_GridView.cshtml", model);
        }


        /// <summary>
        /// When an editor is already open, its edit is completed as Canceled and only then
        /// unregistered, before the new remote context is registered. The property grid is then
        /// built from a snapshot of the newly issued editing id, not from newRemoteContextId.
        /// </summary>
        public ActionResult ChangeContextBuilder(string currentEditContextId, string newRemoteContextId, bool showPropertyGridButtons = false)
        {
            var context = ContextHolder.GetCurrentUserContext();
            // unregister the current context, if any
            if (currentEditContextId != null)
            {
                ServiceHolder.ContextProviderService.EditComplete(context, currentEditContextId, EditCompleteType.Canceled);
                ServiceHolder.ContextProviderService.UnregisterEditor(context, currentEditContextId);
            }

            // register a new context
            var newEditingContextId = ServiceHolder.ContextProviderService.RegisterEditor(context, newRemoteContextId);
            var model = GetContextProviderNodeModel(newEditingContextId);

            ViewBag.IsDynamicObject = true;
            // By default the grid renders as a dynamic object; requesting the buttons switches
            // that flag off and makes the OK and Cancel buttons visible.
            if (showPropertyGridButtons)
            {
                ViewBag.IsDynamicObject = false;
                model.HideOkCancelButtons = false;
            }

            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }

        /// <summary>
        /// The public overload always renders as a dynamic object and lets the caller choose only
        /// whether the root category is shown.
        /// </summary>
        public ActionResult SetupContextBuilder(string editingContextId, bool showRootCategory)
        {
            return SetupContextBuilder(editingContextId, true, showRootCategory);
        }

        private ActionResult SetupContextBuilder(string editingContextId, bool isDynamicObject, bool showRootCategory)
        {
            PropertyGridNodeModel model = GetContextProviderNodeModel(editingContextId);

            ViewBag.IsDynamicObject = isDynamicObject;

            // Hiding the root category is signalled to the view by setting IsDataGridRowEditor to
            // "1".
            if (!showRootCategory)
            {
                ViewBag.IsDataGridRowEditor = "1";
            }

            // A view is rendered only when the snapshot has at least one child node; with no
            // children the action returns null instead of a view.
            if (model.ContextProviderNode.Children.Length > 0)
                return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);

            return null;
        }

        /// <summary>
        /// Shared by ChangeContextBuilder, SetupContextBuilder and EditRuleInput. It takes a fresh
        /// snapshot of the editing context and pairs it with the id so the property grid can post
        /// edits back to that same context.
        /// </summary>
        private ContextProviderNodeModel GetContextProviderNodeModel(string editingContextId)
        {
            var context = ContextHolder.GetCurrentUserContext();
            ContextProviderNode contextProviderNode = ServiceHolder.ContextProviderService.GetSnapshot(context, editingContextId);

            return new ContextProviderNodeModel
                       {
                           EditingContextID = editingContextId,
                           ContextProviderNode = contextProviderNode
                       };
        }

        /// <summary>
        /// Registers a new editor on the given context and builds the node model from the editing
        /// id that registration returns. The page model keeps the original contextId alongside that
        /// node model.
        /// </summary>
        public ActionResult EditRuleInput(string contextId)
        {
            var context = ContextHolder.GetCurrentUserContext();
            var newEditingContextId = ServiceHolder.ContextProviderService.RegisterEditor(context, contextId);
            var nodeModel = GetContextProviderNodeModel(newEditingContextId);

            ViewBag.IsDynamicObject = true;

            var model = new EditRuleInputModel()
            {
                ContextId = contextId,
                NodeModel = nodeModel
            };

            return View(model);
        }

        public FileResult ExportTextMerge(string textMergeId, TextMergeExportTo exportTo, string contextId = null)
        {
            // Blank or whitespace ids are rejected before any lookup. The stored item is fetched
            // mainly for its Name, which becomes the download file name.
            if (string.IsNullOrWhiteSpace(textMergeId))
            {
                throw new ArgumentNullException("textMergeId");
            }
            var textMerge = ServiceHolder.ConfigurationStorageService.GetByID(ContextHolder.GetCurrentUserContext(), textMergeId);
            if (textMerge == null)
            {
                throw new Exception(string.Format("Text merge with id:'{0}' not found", textMergeId));
            }

            byte[] bytes = null;
            string mimeType = null;
            switch (exportTo)
            {
                case TextMergeExportTo.PDF:
                    bytes = ServiceHolder.TextMergeEditService.DoPDFMergeWithEditingData(ContextHolder.GetCurrentUserContext(), textMergeId, contextId);
                    mimeType = "application/pdf";
                    break;
                case TextMergeExportTo.HTML:
                    string htmlResult = ServiceHolder.TextMergeEditService.DoHtmlMergeWithEditingData(ContextHolder.GetCurrentUserContext(), textMergeId, contextId);
                    // The UTF-8 byte order mark is prepended to the HTML bytes so that a program
                    // opening the downloaded file can tell the text is UTF-8.
                    bytes = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(htmlResult)).ToArray();
                    mimeType = "text/html";
                    break;
                case TextMergeExportTo.DOC:
                    bytes = ServiceHolder.TextMergeEditService.DoDOCMergeWithEditingData(ContextHolder.GetCurrentUserContext(), textMergeId, contextId);
                    mimeType = "application/vnd.ms-word";
                    break;
                default:
                    break;
            }
            // The extension is the enum member name in lower case, so PDF with a stored item named
            // Invoice downloads as "Invoice.pdf", and DOC gives "Invoice.doc".
            var ext = exportTo.ToString("G").ToLowerInvariant();
            return new FileContentResult(bytes, mimeType) { FileDownloadName = string.Format("{0}.{1}", textMerge.Name, ext) };
        }

        /// <summary>
        /// A null service result is replaced by an empty array, so the client receives an empty
        /// JSON array rather than null. Each calendar item's EntityName has its merged field spans
        /// resolved to plain text before it is wrapped in a CalendarItemModel. The JSON is allowed
        /// over GET.
        /// </summary>
        public JsonResult GetCalendarForCalendarSummary(string reportContextId, DateTime startDate, DateTime endDate)
        {
            var CalendarSummaryItemList = ServiceHolder.ReportViewService.GetCalendarForCalendarSummary(
                    ContextHolder.GetCurrentUserContext(), reportContextId, startDate, endDate, null) ?? new CalendarItem[0];

            var model = CalendarSummaryItemList.Select(s =>
            {
                // The pattern matches a span whose opening tag begins with merged="true" and may
                // carry further attributes, and its lazy body stops at the first closing span tag.
                // An EntityName holding two merged spans therefore yields two separate matches.
                Regex reImage = new Regex(@"<span merged=""true""[^>]*>(.*?)</span>");
                var mergedSpantag = reImage.Matches(s.EntityName);
                if (mergedSpantag.Count > 0)
                {
                    foreach (Match mergedTag in mergedSpantag)
                    {
                        string sourceMergeTag = mergedTag.Value;
                        // Each match is decoded with HtmlToAscii before field resolution, but the
                        // replacement targets the original, undecoded match text. That way the
                        // exact substring found in EntityName is the one that gets swapped for the
                        // resolved inner text.
                        string decodedMergedTag = TorveNor.StringUtils.HtmlToAscii(mergedTag.Value);

                        string innerText = ReportViewerHelper.GetInlineFieldText(decodedMergedTag, 1, reportContextId, true);
                        s.EntityName = s.EntityName.Replace(sourceMergeTag, innerText);
                    }
                }
                return new CalendarItemModel(s, ControllerContext);
            }).ToArray();

            return new DecisionsJsonResult { Data = model, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }
        public ActionResult GetTilePart(string flowId, string folderId, string pageName, string pageContextId, DataPair[] pageParams = null)
        {
            // Page parameters, when supplied, are written to the page context before the flow
            // executes. Without them the flow runs against whatever parameters the page context
            // already holds.
            if (pageParams != null)
            {
                var pageService = new PageServiceClient();

                pageService.SetPageParameters(ContextHolder.GetCurrentUserContext(), pageContextId, pageParams);
            }

            TileReturn tile = TileReturnHelper.ExecuteFlow(ContextHolder.GetCurrentUserContext(), flowId, folderId, pageName, pageContextId);

            return PartialView("~/Views/Shared/DisplayTemplates/TileReturn.cshtml", tile);
        }

        public ActionResult GetTilesPart(string flowId, string folderId, string pageName, string pageContextId)
        {
            // Like GetTilePart, but the flow returns a set of tiles that renders through a single
            // partial view, and no page parameters are set first.
            TileReturn[] tiles = TileReturnHelper.ExecuteFlowAndGetTiles(ContextHolder.GetCurrentUserContext(), flowId, folderId, pageName, pageContextId);

            return PartialView("_TilesReturn", tiles);
        }

        public JsonResult RegisterClientSession(string sessionId, string[] initialEvents)
        {
            var clientEventsService = new ClientEventsServiceClient();
            // A non-empty event list registers the session for those events; a null or empty list
            // registers the session alone.
            if (initialEvents != null && initialEvents.Any())
                clientEventsService.RegisterForEvents(ContextHolder.GetCurrentUserContext(), sessionId, initialEvents);
            else
                clientEventsService.RegisterSession(ContextHolder.GetCurrentUserContext(), sessionId);

            // Every key in Request.Params is copied, which covers query string, form, cookie and
            // server-variable values together. The string interpolation turns a null value into an
            // empty string, so each parameter is sent with a non-null value.
            List<SessionParameters> sessionsParams = new List<SessionParameters>(HttpContext.Request.Params.AllKeys.Select(k => new SessionParameters() { Name = k, Value = $"{HttpContext.Request.Params[k]}" }));
            clientEventsService.SetSessionParameters(ContextHolder.GetCurrentUserContext(), sessionId, sessionsParams.ToArray());

            // The session id is echoed back unchanged so the client can confirm which session was
            // registered.
            return new DecisionsJsonResult { Data = new { sessionId = sessionId }, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }
        /// <summary>
        /// renders a new data repeater components when the user clicks "add one more item"
        /// </summary>
        public ActionResult RenderDataRepeaterRow(string formSessionId, string datarepeaterControlId, string rowId)
        {
            RuntimeChildrenProviderChildInfoWrapper childInfoWrapper = ServiceHolder.UserDefinedControlService.GetDataRepeaterRowInfo(UserContextHolder.GetCurrentUserContext(), formSessionId, datarepeaterControlId, rowId);

            // A null or empty ChildInfos makes the comparison false, so only a non-empty array
            // enters this branch; otherwise EmptyResult is returned.
            if (childInfoWrapper.ChildInfos?.Length > 0)
            {
                var userDefinedControl = ObjectGraphSerializer.Deserialize<Welnotec.Components.UserDefinedControlBase>(childInfoWrapper.Parent);

                // Only the first child info returned for the row is rendered. It is wrapped in a
                // one-element array because the shared repeater view takes an array of component
                // infos.
                var sessionComponentInfoModel = new DataRepeaterComponentInfo(childInfoWrapper.ChildInfos[0], userDefinedControl);

                return View("~/Areas/HtmlPage/Views/Page/_DataRepeaterComponentsView.cshtml", new DataRepeaterComponentInfo[] { sessionComponentInfoModel });
            }

            return new EmptyResult();
        }

        /// <summary>
        /// updating the UI of user controls controls
        /// if a new row is added (session replaced, rows removed and added, etc)
        /// </summary>
        public ActionResult UpdateDataRepeaterComponents(string formSessionInfoId, string dataRepeaterComponentId)
        {
            RuntimeChildrenProviderChildInfoWrapper childInfoWrapper = ServiceHolder.UserDefinedControlService.GetChildInfos(UserContextHolder.GetCurrentUserContext(), formSessionInfoId, dataRepeaterComponentId);
            // The null-conditional chain makes a null wrapper as well as null or empty ChildInfos
            // fall through to EmptyResult. Every child info is paired with the same deserialized
            // parent control.
            if (childInfoWrapper?.ChildInfos?.Length > 0)
            {
                var userDefinedControlBase = ObjectGraphSerializer.Deserialize<Welnotec.Components.UserDefinedControlBase>(childInfoWrapper.Parent);

                var dataRepeaterComponentInfos = childInfoWrapper.ChildInfos.ToArray().Select(t => new DataRepeaterComponentInfo(t, userDefinedControlBase)).ToArray();

                return View("~/Areas/HtmlPage/Views/Page/_DataRepeaterComponentsView.cshtml", dataRepeaterComponentInfos);
            }

            return new EmptyResult();
        }

        /// <summary>
        /// updating the UI of user controls controls
        /// if a new row is added (session replaced, rows removed and added, etc)
        /// </summary>
        public ActionResult UpdateUserControlListComponents(string formSessionInfoId, string componentId)
        {
            RuntimeChildrenProviderChildInfoWrapper childInfoWrapper = ServiceHolder.UserDefinedControlService.GetChildInfos(UserContextHolder.GetCurrentUserContext(), formSessionInfoId, componentId);
            // Unlike UpdateDataRepeaterComponents, no parent control is deserialized; each child
            // info is wrapped on its own and rendered through the user control list partial view.
            if (childInfoWrapper?.ChildInfos?.Length > 0)
            {
                var dataRepeaterComponentInfos = childInfoWrapper.ChildInfos.ToArray().Select(t => new DataRepeaterComponentInfo(t)).ToArray();
                return PartialView("~/Areas/HtmlPage/Views/Page/_UserControlListContainerContent.cshtml", dataRepeaterComponentInfos);
            }

            return new EmptyResult();
        }

        public ActionResult RenderCommonDateRangeFilter(string instanceId, DateTime? date = null)
        {
            // With no date supplied, the filter starts from the server's current local time.
            var dt = date ?? DateTime.Now;
            // A null or empty instance id renders nothing and returns null; otherwise the id and
            // start date are passed to the partial view through ViewData.
            if (!string.IsNullOrEmpty(instanceId))
            {

                ViewData["InstanceID"] = instanceId;
                ViewData["FromDate"] = dt;
                return PartialView("~/Views/shared/CommonDateRangeFilter.cshtml");
            }
            return null;
        }

        /// <summary>
        /// Get a ReportViewContext for existing report context ID
        /// </summary>
        /// <param name="folderId">the design to folder ID</param>
        /// <param name="limitRows">Limit the rows</param>
        private static ReportViewContext GetDesignReportViewContext(string reportContextId, string folderId, int? limitRows)
        {
            var context = ContextHolder.GetCurrentUserContext();

            var client = ServiceHolder.ReportService;

            // The design preview is refreshed on the report service, with limitRows passed
            // through, and may be null when no limit is wanted.
            DesignReportResultData resultData = client.RefreshDesignPreview(context, folderId, reportContextId, limitRows);

            ReportViewContext reportViewContext = BuildReportViewContext(resultData);
            // The report context id is stamped onto the built context here, because
            // BuildReportViewContext receives only the result data.
            reportViewContext.ContextId = reportContextId;

            // The context is cached under the report context id together with its folder id,
            // wrapped in a ReportContextInfo, so later requests for the same id can read it back
            // from ControlDataCache.
            ControlDataCache.Store(reportContextId, new ControlDataModel { FolderId = folderId, Model = new ReportContextInfo(reportViewContext) });

            return reportViewContext;
        }
    }
}
