/*
 * Serves the MVC endpoints of the HtmlPage area: it renders pages, previews, tiles and designer
 * folder listings, and returns entity actions, comments, documents, text-merge exports and error
 * pages. Most actions do one of three things: hand their arguments to a view component, call one
 * of the injected platform services and put the result into a view or partial, or return JSON.
 * Every service call uses the user context taken once in the constructor. The exception is
 * GetCellsMergeOutput, which can build a session context from a supplied id. Designer listings go
 * through DesignerFilter, and action menus go through the ActionBarHelper filters. CommonErrorPage
 * and AjaxErrorHandling turn exceptions into an error view or a client-side error popup script.
 */
using JalroTia.Models;
using JalroTia.ViewComponents;
using NorbeTix.UI.Forms;
using RalroRel.Areas.HtmlPage.Models.Page;
using RalroRel.Helpers;
using RalroRel.Models;
using RalroRel.Overrides;
using RalroRel.Utilities;
using RalroRel.ViewComponents;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.Home;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Report;
using TorveNor.Design.Text;
using TorveNor.Design.Text.Cells;
using RalroRel.Areas.HtmlPage.Models;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using RalroRel.Areas.HtmlPage.Controllers;
using RalroRel.Overrides;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Svg;
using Task = System.Threading.Tasks.Task;
using HttpContext = Microsoft.AspNetCore.Http.HttpContext;

namespace RalroRel.Areas.HtmlPage.Controllers
{
    /// <summary>
    /// Controller class responsible for retrieving pages from the service and constructing the mark-up of the page, embedding it in a view and sending it back to the client.
    /// </summary>
    [Authorize]
    [Area("HtmlPage")]
    public partial class PageController : Controller
    {
        /// <summary>
        /// One logger shared by every instance of the controller; GetSilverlightPageViewModel
        /// writes its deserialization failures to it.
        /// </summary>
        private static Log log = new Log(typeof(PageController));
        private readonly ContextHolder contextHolder;

        private readonly PortalSettingsService portalSettingService;

        private readonly FolderService folderService;

        private readonly ContextProviderService contextProviderService;

        private readonly ReportService reportService;

        private readonly PageService pageService;

        private readonly AbstractUserContext userContext;

        private readonly ConfigurationStorageService configurationStorageService;

        private readonly PersonalizationService personalizationService;

        private readonly DeviceUtilities deviceUtilities;


        #region Constructor
        public PageController(ContextHolder contextHolder, PortalSettingsService portalSettingService
            , FolderService folderService, ContextProviderService contextProviderService, ReportService reportService
            , PageService pageService, ConfigurationStorageService configurationStorageService
            , DeviceUtilities deviceUtilities, PersonalizationService personalizationService)
        {
            this.contextHolder = contextHolder;
            this.portalSettingService = portalSettingService;
            this.folderService = folderService;
            this.contextProviderService = contextProviderService;
            this.reportService = reportService;
            this.pageService = pageService;
            // Read once per controller instance, so every action on this request uses the same
            // user; if contextHolder is null this stays null and is passed to the services as is.
            this.userContext = contextHolder?.GetCurrentUserContext();
            this.configurationStorageService = configurationStorageService;
            this.deviceUtilities = deviceUtilities;
            this.personalizationService = personalizationService;

        }
        #endregion
        /// <summary>
        /// CommonErrorPage compares exception messages with this text (ignoring case) to keep the
        /// outer exception instead of digging down to the root one.
        /// </summary>
        private const string ZALVOVEX_DOWN_ERROR_MESSAGE = "UNABLE TO CONNECT TO SERVICE HOST MANAGER";
        public const string CURRENT_FOLDERID = "CURRENT_FOLDERID";
        public const string CURRENT_PAGENAME = "CURRENT_PAGENAME";
        

        public ViewComponentResult Index(string folderId, string defaultPageName, bool isSLPage = false,
            string navigationBehavior = "Default", bool isDrillView = false, bool isFromDialog = false)
        {
            // The anonymous object's property names are matched to the view component's Invoke
            // parameter names, so renaming one on either side drops that argument.
            return ViewComponent(typeof(PageIndexViewComponent),
                new 
                { 
                    folderId, 
                    defaultPageName,
                    isSLPage,
                    navigationBehavior,
                    isDrillView,
                    isFromDialog
                });
        }

        public IActionResult GetReportRowDescriptionAndAction(ReportRowDescriptionAndActionModel reportRowDescriptionAndActionModel)
        {
            // The bound model is passed straight to the view component as its single argument.
            return ViewComponent(typeof(ReportRowDescriptionAndActionViewComponent), reportRowDescriptionAndActionModel);
        }

        /// <summary>
        /// Returns the model for a Silverlight page depending on the folder and page id parameters
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ViewComponentResult ShowPage(SilverlightPageViewModel model)
        {
            // ShowPage is a view component type; the bound SilverlightPageViewModel becomes its
            // argument unchanged.
            return ViewComponent(typeof(ShowPage), model);
        }

        /// <summary>
        /// This method is currently used to load the preview tab of the designer pages and forms 
        /// </summary>
        /// <param name="pageFolderId"></param>
        /// <param name="elementRegistrationId"></param>
        /// <param name="basePageContextId">Context Id of the base page containing the forms</param>
        /// <returns></returns>
        public IActionResult PreviewPage(string pageFolderId, string elementRegistrationId, string basePageContextId = null)
        {
            // The three ids go to the preview component by name; basePageContextId stays null
            // unless the caller supplies it.
            return ViewComponent(typeof(PreviewPageViewComponent),
                new { 
                    pageFolderId,
                    elementRegistrationId,
                    basePageContextId
                });
        }

        /// <summary>
        /// Stores an added document in the service
        /// </summary>
        /// <param name="document"></param>
        /// <param name="folderId"></param>
        /// <param name="title"></param>
        /// <param name="description"></param>
        /// <returns>Empty result</returns>
        [HttpPost]
        public IActionResult AddDocument([FromServices] DocumentService documentService
            , [FromServices] FileReferenceService fileReferenceService
            , string document
            , string folderId
            , string title
            , string description)
        {
            // Any failure, including the missing-file check below, becomes a 500 status with an
            // empty body, so the client only learns success or failure from the status code.
            try
            {
                if (String.IsNullOrEmpty(document))
                {
                    throw new ArgumentNullException("No file selected");
                }

                // The document string is an uploaded file name whose part before the first
                // underscore is the file reference id (see GetIdFromUploadedFileName); the service
                // resolves that id to the stored file data.
                var fileData = GetFileDataWithReferencePath(fileReferenceService,document);
                // With no title given, the stored file's name is used, so a document is never
                // added with an empty title.
                if (String.IsNullOrEmpty(title))
                {
                    title = fileData.FileName;
                }

                TitleDescriptionAndFile tdf = new TitleDescriptionAndFile();
                tdf.Title = title;
                tdf.File = fileData;
                tdf.Description = description;
                documentService.AddDocument(userContext, folderId, tdf);
            }
            catch (Exception ex)
            {
                Response.StatusCode = 500;
            }
            return new EmptyResult();
        }

        /// <summary>
        /// Stores an added comment in the service
        /// </summary>
        /// <param name="document"></param>
        /// <param name="folderId"></param>
        /// <param name="title"></param>
        /// <param name="description"></param>
        /// <param name="commentType"></param>
        /// <returns>Empty result</returns>
        [HttpPost]
        public IActionResult AddComment(
            [FromServices] CommentService commentService
            , string document
            , string folderId
            , string title
            , string description
            , string commentType)
        {
            // All validation errors and service failures end in the catch below: status 500 and an
            // empty body.
            try
            {
                // The folder id is checked first, before any comment type is looked at, because
                // every branch stores the comment against that folder.
                if (String.IsNullOrWhiteSpace(folderId))
                {
                    throw new ArgumentNullException(folderId, "FolderID is has not been provided");
                }

                // Quick comments have no title, so only the other types require one.
                if (commentType != "QuickComment" && string.IsNullOrWhiteSpace(title))
                {
                    throw new ArgumentNullException(title, "Please Enter The Title");
                }

                // The Comment object is used only by the DefaultComment and AllowAddDoc branches;
                // the quick-comment branches send just the description text.
                Comment comment = new Comment();
                comment.CommentName = title;
                comment.EntityFolderID = folderId;
                comment.CommentDescription = description;

                switch (commentType)
                {
                    case "DefaultComment":
                        commentService.AddComment(userContext, folderId, comment);
                        break;
                    case "QuickComment":
                        if (string.IsNullOrWhiteSpace(description))
                        {
                            // A quick comment has no title, so an empty description would leave it
                            // with no content at all.
                            throw new ArgumentNullException(description,"Enter the comment description");
                        }
                        commentService.AddQuickComment(userContext, folderId, description);
                        break;
                    case "QuickCommentFromFolderActivityPart":
                        if (string.IsNullOrWhiteSpace(description))
                        {
                            throw new ArgumentNullException(description, "Enter the comment description");
                        }

                        // This client sends the description URL-encoded; it is decoded here and
                        // then wrapped in a minimal HTML document with Arial 12px styling before
                        // it is stored.
                        description = WebUtility.UrlDecode(description);
                        description = string.Format("<html><head></head><body style=\"font-family: 'Arial'; font-size: 12px\">{0}</body></html>", description);

                        commentService.AddQuickComment(userContext, folderId, description);
                        break;
                    case "AllowAddDoc":
                        if (string.IsNullOrWhiteSpace(document))
                        {
                            throw new ArgumentNullException(document,"Attach the document");
                        }
                        // The document arrives as "fileName,base64Content", for example
                        // "notes.txt,SGVsbG8=", giving the name "notes.txt" and the decoded bytes
                        // of the second part.
                        string[] docData = document.Split(',');
                        FileData file = new FileData();
                        file.FileName = docData[0];
                        file.Contents = System.Convert.FromBase64String(docData[1]);

                        commentService.AddDocumentComment(userContext, folderId, comment, file);
                        break;
                    // An unrecognised comment type stores nothing and still returns an empty
                    // result with the default success status.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Response.StatusCode = 500;
            }
            return new EmptyResult();
        }

        public IActionResult ChangeContextBuilder(string currentEditContextId, string newRemoteContextId, bool showPropertyGridButtons = false)
        {
            // The editor for the previous context is cancelled and then unregistered before the
            // new one is registered, so the old editing session does not stay open.
            if (!string.IsNullOrEmpty(currentEditContextId))
            {
                contextProviderService.EditComplete(userContext,currentEditContextId, EditCompleteType.Canceled);
                contextProviderService.UnregisterEditor(userContext,currentEditContextId);
            }
            // RegisterEditor returns the id of the editing context whose snapshot fills the
            // property grid model.
            var contextId = contextProviderService.RegisterEditor(userContext,newRemoteContextId);
            var model = GetContextProviderNodeModel(contextId);
            // The grid renders as a dynamic object without OK/Cancel buttons unless the caller
            // asks for the buttons, which flips both settings.
            ViewBag.IsDynamicObject = true;
            if (showPropertyGridButtons)
            {
                ViewBag.IsDynamicObject = false;
                model.HideOkCancelButtons = false;
            }
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }

        public FileResult ExportTextMerge(
              [FromServices] TextMergeEditService textMergeEditService,
              string textMergeId,
              TextMergeExportTo exportTo,
              string contextId = null)
        {

            if (String.IsNullOrWhiteSpace(textMergeId))
            {
                throw new ArgumentNullException("textMergeId");
            }

            // The registration is loaded only to check that the text merge exists and to name the
            // download file after it.
            ElementRegistration registration = configurationStorageService.GetByID(userContext, textMergeId);
            if (registration == null)
            {
                throw new Exception($"Text merge with id:'{textMergeId}' not found");
            }

            byte[] bytes = null;
            String contentType = null;
            switch (exportTo)
            {
                case TextMergeExportTo.PDF:
                    bytes = textMergeEditService.DoPDFMergeWithEditingData(userContext, textMergeId, contextId);
                    contentType = "application/pdf";
                    break;
                case TextMergeExportTo.HTML:
                    string html = textMergeEditService.DoHtmlMergeWithEditingData(userContext, textMergeId, contextId);

                    // The UTF-8 preamble (byte-order mark) is put before the HTML bytes so that
                    // programs opening the file read it as UTF-8.
                    bytes = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(html)).ToArray();

                    contentType = "text/html";
                    break;
                case TextMergeExportTo.DOC:
                    bytes = textMergeEditService.DoDOCMergeWithEditingData(userContext, textMergeId, contextId);
                    contentType = "application/vnd.ms-word";
                    break;
            }

            // The download name is the registration name plus the lowercased enum name; for
            // example "Invoice" exported to PDF becomes "Invoice.pdf".
            var type = exportTo.ToString("G").ToLowerInvariant();
            return new FileContentResult(bytes, contentType) { FileDownloadName = $"{registration.Name}.{type}" };

        }

        /// <summary>
        /// Retrieves and returns the model for the property grid editor when a component is dropped on a page in designer.
        /// </summary>
        /// <returns></returns>
        public IActionResult RefreshPropertyGridEditorSilverPart(string folderid)
        {
            // The folder id is passed under the parameter name "folderid", which the view
            // component's Invoke parameter must match.
            return ViewComponent(typeof(RefreshPropertyGridEditorSilverPart), new { folderid = folderid});
        }

        public IActionResult GetTilePart([FromServices] FlowExecutionService flowExecutionService, [FromBody] TilePartModel tilePartModel)
        {
            if (tilePartModel == null)
            {
                throw new ArgumentNullException(nameof(tilePartModel));
            }
            // Page parameters are stored before the flow starts, so the tile flow can read them
            // through the page context.
            if (tilePartModel.PageParams != null)
            {
                pageService.SetPageParameters(userContext, tilePartModel.PageContextId, tilePartModel.PageParams);
            }

            TileReturn tileReturn = null;
            // The tile flow receives the folder id, page name and page context id as its named
            // inputs (see RunTilesFlow).
            var stateInstruction = RunTilesFlow(flowExecutionService, tilePartModel.FlowId, tilePartModel.FolderId, tilePartModel.PageName, tilePartModel.PageContextId);
            if (stateInstruction is FlowCompletedInstruction)
            {
                var completedInstruction = (FlowCompletedInstruction)stateInstruction;
                // Only a flow that completed yields a tile: the output value of its first result
                // entry, when that value is a TileReturn; anything else renders an empty
                // TileReturn.
                tileReturn = (completedInstruction.ResultData ?? new DataPair[0]).FirstOrDefault()?.OutputValue as TileReturn;
            }
            return PartialView("~/Views/Shared/DisplayTemplates/TileReturn.cshtml", tileReturn ?? new TileReturn());
        }

        public IActionResult GetTilesPart([FromServices] FlowExecutionService flowExecutionService, [FromBody] TilesPartInputModel tilesPartInputModel)
        {
            TileReturn[] tileReturns = null;
            // Unlike GetTilePart, a null input model is tolerated; the flow is then started with
            // null values.
            var stateInstruction = RunTilesFlow(flowExecutionService, tilesPartInputModel?.FlowId, tilesPartInputModel?.FolderId, tilesPartInputModel?.PageName, tilesPartInputModel?.PageContextId);
            if (stateInstruction is FlowCompletedInstruction)
            {
                var completedInstruction = (FlowCompletedInstruction)stateInstruction;
                // The first result entry must hold an array of tiles; any other outcome renders an
                // empty list.
                tileReturns = (completedInstruction.ResultData ?? new DataPair[0]).FirstOrDefault()?.OutputValue as TileReturn[];
            }
            return PartialView("_TilesReturn", tileReturns ?? new TileReturn[0]);
        }

        public IActionResult RefreshDesignerTagsFilterBar(string componentId, string folderId, string instanceId, string filterbytag, bool hasDesignerActions = true)
        {
            var model = GetDesignerFilteredModel(componentId, folderId, instanceId, hasDesignerActions);
            // Tags arrive here comma-separated, while DoDesignerFiltering expects them separated
            // by "|".
            model.SelectedElementTags = String.IsNullOrEmpty(filterbytag) ? new string[0] : filterbytag.Split(',');
            return View("~/Areas/HtmlPage/Views/Page/_DesignerFolderTagsFilterBar.cshtml", model);
        }


        [Route("Page/IncrementalSearch")]
        public IActionResult IncrementalSearch(string str
            ,bool SearchAllTypes
            ,bool Description
            ,string componentId
            ,string type
            , [FromServices] DataStructureService dataStructureService)
        {

            EntityTypeInfo[] entityTypeInfos = new EntityTypeInfo[0];
            string[] folderEntityTypes = dataStructureService.GetAllFolderEntityTypes(userContext);
            // All folder entity types are searched only when no type is given and SearchAllTypes
            // is set; otherwise the types come from the "*"-separated list, for example
            // "Contact*Account" gives two entries.
            if (string.IsNullOrEmpty(type) && SearchAllTypes)
            {
                entityTypeInfos = folderEntityTypes.Select(t => new EntityTypeInfo() { EntityTypeName = t }).ToArray();
            }
            else
            {
                entityTypeInfos = type?.Split('*').Select(t => new EntityTypeInfo() { EntityTypeName = t}).ToArray()
                    ?? new EntityTypeInfo[0]; 
            }
            


            // The search covers every shown criterion at once; the remaining arguments are passed
            // as null, false or fixed numbers.
            PlatformEntityData[] itemList = folderService.SearchPlatformEntity(this.userContext, str, entityTypeInfos, true, true, null, null, false, false, null, null, null, null, null, 10, 0);

            ViewData["componentId"] = componentId;
            ViewData["checkDescription"] = Description;
            ViewData["searchText"] = str;
            // At most ten hits are shown, whatever the service returns.
            PlatformEntityData[] showplatformentitydatas = itemList.Take(10).ToArray();
            return PartialView("~/Areas/HtmlPage/Views/Page/_IncrementalSearchPart.cshtml", showplatformentitydatas);
        }

        public IActionResult DisplayTagPicker(string entityTypeName, string entityId, string entityType)
        {
            ViewData["EntityTypeName"] = entityTypeName;
            ViewData["EntityId"] = entityId;
            ViewData["EntityType"] = entityType;
            return View("~/Areas/HtmlPage/Views/Page/_TagPicker.cshtml");
        }

        public JsonResult AddPhoneFromEditorContext([FromServices] PhoneService phoneService,string editingContextId, string referenceId, string typeOfPhone)
        {
            var retVal = new Phone();
            if (!String.IsNullOrWhiteSpace(editingContextId) && !String.IsNullOrWhiteSpace(referenceId))
            {
                PhoneType addedPhoneType;
                // The flag handed to the service is whether typeOfPhone parsed as a PhoneType
                // name; when it does not parse, addedPhoneType holds the enum's default value.
                bool phoneAlreadyAdded = Enum.TryParse(typeOfPhone, out addedPhoneType);

                // Nothing is added unless both ids are present; otherwise an empty Phone is
                // returned as JSON.
                retVal = phoneService.AddPhoneFromEditorContext(userContext,editingContextId, referenceId, addedPhoneType, phoneAlreadyAdded);
            }
            return Json(retVal);
        }

        public string SendSupport([FromServices] SupportService supportService)
        {
            try
            {
                supportService.SendSupportData();
                return "Your Support Request Has Been Sent";
            }
            catch (Exception ex)
            {
                // A failure reaches the caller as a new exception that carries only the original
                // message.
                throw new Exception(ex.Message);
            }
        }

        public IActionResult GetFilterdReportRowDescriptionAndActionForMobile(string actionEntityName, string actionEntityID, string folderId)
        {
            // The same filtering as GetFilterdReportRowDescriptionAndAction, returned as JSON for
            // mobile clients.
            return Json(GetFilterdReportRowDescriptionAndAction(actionEntityName, actionEntityID, folderId));
        }

        [Route("Page/GetAllReportRowDescriptionAndAction")]
        public IActionResult GetAllReportRowDescriptionAndAction(string instanceID, string actionEntityName, string actionEntityID, string menuInstanceId = null, bool ShowDescription = true,string menuType = null, bool previewShowActions = true)
        {
            if (String.IsNullOrWhiteSpace(menuInstanceId))
            {
                //no instance id for me, i must be a component on the page
                menuInstanceId = Guid.NewGuid().ToString();
                // A default Guid string has dashes and no braces, so this yields 32 hexadecimal
                // characters that the view can use as an id for this menu.
                menuInstanceId = menuInstanceId.Replace("{", "").Replace("}", "").Replace("-", "");
            }
            
            EntityDescriptionAndActions actions = null;
            // Without an entity id there is nothing to look up, and the client receives the JSON
            // string "no actions provided" instead of the view.
            if (String.IsNullOrWhiteSpace(actionEntityID) == false)
            {
                try
                {
                    // A failed lookup leaves actions null; the view is then rendered with a null
                    // model instead of the request failing.
                    actions = folderService.GetDescriptionAndActionsForAnyEntity(userContext, new EntityActionType[] { EntityActionType.Mvc }, actionEntityName, actionEntityID);
                }
                catch (Exception ex)
                {
                    //can't get actions, fall back to null
                }
            }
            else
            {
                return Json("no actions provided");
            }
            if (actions != null)
            {
                // Only the headers are filtered here; the description and other parts are passed
                // to the view unchanged.
                actions.ActionHeaders = ActionBarHelper.DoActionFiltering(actions.ActionHeaders);
            }

            ViewBag.previewShowAction = previewShowActions;
            ViewData["ActionEntityID"] = actionEntityID;
            ViewData["ReportInsatnceID"] = instanceID;
            ViewData["ShowDescription"] = ShowDescription;
            ViewData["MenuType"] = menuType;
            ViewData["MenuInstanceId"] = menuInstanceId;
            ViewData["EntityTypeName"] = actionEntityName;
            return View("~/Areas/HtmlPage/Views/Page/_ActionsAndDescription.cshtml", actions); 
        }

        public async Task<JsonResult> GetFilteredGlobalActionsForMobile([FromServices] CommonActionService commonActionService)
        {
            // Only the actions registered for mobile MVC are requested, and these are then
            // narrowed by the mobile filter.
            ActionHeader[] response = commonActionService.GetGlobalActionHeaders(userContext, new EntityActionType[] { EntityActionType.MvcMobile });
            response = ActionBarHelper.FilterActionsMobile(response);
            return Json(response);
        }

        public async Task<JsonResult> GetFilteredFolderViewDataForMobile(string folderId)
        {
            // The folder's view data with only the actions that run on a mobile device.
            FolderViewData folderViewData = folderService.GetFolderViewData(userContext, folderId, new EntityActionType[] { EntityActionType.MvcMobile });
            if (folderViewData != null)
            {
                // Only the headers are narrowed; a null folder result is returned as JSON null.
                folderViewData.ActionHeaders = ActionBarHelper.FilterActionsMobile(folderViewData.ActionHeaders);
            }

            return Json(folderViewData);
        }

        [HttpPost]
        public void RegisterClientSession([FromServices] ClientEventsService clientEventsService, string sessionId, string[] initialEvents)
        {
            // Sessions that start with events are registered together with those events; otherwise
            // only the session is registered.
            if (initialEvents != null && initialEvents.Length != 0)
            {
                clientEventsService.RegisterForEvents(this.userContext, sessionId, initialEvents);
            }
            else
            {
                clientEventsService.RegisterSession(this.userContext, sessionId);
            }
            // Session parameters are set after registration, so the session already exists on the
            // service when they arrive.
            List<SessionParameters> sessionParameters = GetSessionParameters();
            clientEventsService.SetSessionParameters(this.userContext, sessionId,sessionParameters.ToArray());
        }

        [Route("Page/SetupContextBuilder")]
        public IActionResult SetupContextBuilder(string editingContextId, bool showRootCategory)
        {
            // The routed variant always edits the context as a dynamic object.
            return SetupContextBuilder(editingContextId, true, showRootCategory);
        }

        public IActionResult NavigateToFolder(string folderID)
        {
            Folder folder = this.folderService.GetByID(userContext, folderID);
            // The client is redirected to the folder's full path under ~/Path/; if the folder
            // lookup returns null, reading FullPath throws.
            return this.Redirect("~/Path/"+folder.FullPath);
        }

        public IActionResult GetFilteredActions(FilterActionsModel filterActionsModel)
        {
            string[] categoriesToFilter = null;
            string[] namesToFilter = null;
            // Both filter lists arrive as JSON string arrays, for example "[\"Edit\",\"Delete\"]".
            if (!String.IsNullOrEmpty(filterActionsModel.ActionCategoriesToFilter))
            {
                categoriesToFilter = JsonConvert.DeserializeObject<string[]>(filterActionsModel.ActionCategoriesToFilter);
            }
            if (!String.IsNullOrEmpty(filterActionsModel.ActionNamesToFilter))
            {
                namesToFilter = JsonConvert.DeserializeObject<string[]>(filterActionsModel.ActionNamesToFilter);
            }
            // The folder id is checked after the filter lists are parsed, so malformed JSON in
            // those lists fails first.
            if (string.IsNullOrWhiteSpace(filterActionsModel.FolderId))
            {
                throw new Exception("folderID can not be empty or null");
            }
            if (String.IsNullOrWhiteSpace(filterActionsModel.MenuInstanceId))
            {
                //no instance id for me, i must be a component on the page
                filterActionsModel.MenuInstanceId = Guid.NewGuid().ToString();
                // Same 32-character id scheme as in GetAllReportRowDescriptionAndAction.
                filterActionsModel.MenuInstanceId = filterActionsModel.MenuInstanceId.Replace("{", "").Replace("}", "").Replace("-", "");
            }

            EntityDescriptionAndActions actions = null;
            if (string.IsNullOrWhiteSpace(filterActionsModel.ActionEntityId) == false)
            {
                actions = GetFilteredEntityDescriptionAndActions(filterActionsModel, categoriesToFilter, namesToFilter);
            }
            else
            {
                // Unlike GetAllReportRowDescriptionAndAction, this answers with plain text rather
                // than JSON.
                return Content("no actions provided");
            }
            ViewBag.previewShowAction = filterActionsModel.PreviewShowActions;
            ViewData["ActionEntityID"] = filterActionsModel.ActionEntityId;
            ViewData["ReportInsatnceID"] = filterActionsModel.InstanceId;
            ViewData["ShowDescription"] = filterActionsModel.ShowDescription;
            ViewData["MenuType"] = filterActionsModel.MenuType;
            ViewData["MenuInstanceId"] = filterActionsModel.MenuInstanceId;
            ViewData["EntityTypeName"] = filterActionsModel.ActionEntityName;
            return View("~/Areas/HtmlPage/Views/Page/_ActionsAndDescription.cshtml", actions);

        }

        public IActionResult GetCellsMergeOutput([FromServices] TextMergeEditService textMergeEditService,string cellsMergeId, string inputsContextId,string sessionId)
        {
            #region Handling node front end session id
            // This local variable hides the field for the rest of the method, so the merge runs as
            // either the current user or the given session.
            AbstractUserContext userContext;
            if (String.IsNullOrEmpty(sessionId))
            {
                userContext = this.userContext;
            }
            else
            {
                // When a session id is supplied, the merge runs under a context built only from
                // that session value, not under the user of this request.
                userContext = new SessionUserContext() { SessionValue = sessionId };
            }


            #endregion
            
            // The result's template and data become one data intersection that the cell report
            // view renders; a null result gives an empty response.
            CellsMergeResult intersections = textMergeEditService.DoCellsMergeWithEditingData(userContext, cellsMergeId, inputsContextId);
            if (intersections != null)
            {
                IntersectionTemplate intersectionTemplate = new IntersectionTemplate();
                intersectionTemplate.IntersectionType = IntersectionType.Data;
                intersectionTemplate.TableTemplate = intersections.Template;
                intersectionTemplate.Values = intersections.Data;

                return View("~/Areas/HtmlPage/Views/Page/_CellReportOutputView.cshtml", new IntersectionTemplate[] { intersectionTemplate });
            }
            else
            {
                return new EmptyResult();
            }
        }

        [Route("Page/CreateCommentAndSaveData")]
        public JsonResult CreateCommentAndSaveData([FromServices] CommentService commentService, [FromBody] CreateCommentAndSaveDataModel createCommentAndSaveDataModel)
        {
            // Any failure returns an empty JSON string instead of an error status, so the client
            // has to check the payload.
            try
            {
                Comment comment = new Comment();
                comment.CommentId = createCommentAndSaveDataModel.CommentId;
                // The description arrives URL-encoded and is stored decoded.
                comment.CommentDescription = HttpUtility.UrlDecode(createCommentAndSaveDataModel.CommentDescription);
                comment.CommentName = "ScratchPad";
                comment.Type = CommentType.User; // the scratch pad note is the user's own comment
                commentService.AddComment(userContext, createCommentAndSaveDataModel.FolderId, comment);
                return Json(comment);
            }
            catch (Exception)
            {
                return Json("");
            }
        }

        [Route("Page/GetTaggedEntities")]
        public string GetTaggedEntities(string strTagName)
        {
            EntityHeaderData[] taggedEntities = folderService.GetTaggedEntities(userContext, strTagName);

            // Each entity becomes "ShortTypeName,EntityName,Id" plus its TypeName, grouped by
            // short type name; for example "Doc,Spec,7,Document".
            var entityGroups = taggedEntities
                .Select(entity => (entity.ShortTypeName + "," + entity.EntityName + "," + entity.Id + "," + entity.TypeName).Split(','))
                .Select(parts => new { TypeName = parts[0], Text = string.Join(",", parts.Take(4)) })
                .GroupBy(entry => entry.TypeName);

            StringBuilder result = new StringBuilder();
            // Entries of one group are joined with "#" and groups are separated by "$", for
            // example "Doc,A,1,X#Doc,B,2,X$Task,C,3,Y".
            foreach (var entityGroup in entityGroups)
            {
                if (result.Length > 0)
                {
                    result.Append("$");
                }
                result.Append(string.Join("#", entityGroup.Select(entry => entry.Text)));
            }
            return result.ToString();
        }


        #region Helper Functions
        private async Task<ContextProviderNodeModel> GetContextProviderNodeModel(AbstractUserContext userContext, ContextProviderService contextProviderService, string editingContextId)
        {
            // Takes the current snapshot of the editing context's provider tree and pairs it with
            // the context id for the property grid view.
            ContextProviderNode node = contextProviderService.GetSnapshot(userContext, editingContextId);

            return new ContextProviderNodeModel { EditingContextID = editingContextId, ContextProviderNode = node };
        }
        #endregion

        private ContextProviderNodeModel GetContextProviderNodeModel(string editingContextId)
        {
            // Same as the overload above but synchronous and using the injected service and user;
            // ChangeContextBuilder and SetupContextBuilder use this one.
            ContextProviderNode node = contextProviderService.GetSnapshot(userContext, editingContextId);
            return new ContextProviderNodeModel { EditingContextID = editingContextId, ContextProviderNode = node };
        }

        private FlowExecutionStateInstruction RunTilesFlow(FlowExecutionService flowExecutionService, string flowId, string folderId, string pageName, string pageContextId)
        {
            // The three values are passed as named flow inputs; the caller inspects the returned
            // instruction to see whether the flow finished.
            FlowExecutionStateInstruction stateInstruction = flowExecutionService.StartFlowWithData(userContext, flowId, new DataPair[]
                {
                new DataPair("FolderId", folderId), new DataPair("PageName", pageName), new DataPair("PageContextId", pageContextId)
                });
            return stateInstruction;
        }

        [Route("Page/DoDesignerFiltering")]
        public IActionResult DoDesignerFiltering(string folderid, string componentid, string instanceId, string filterby, string filterbytag, string searchText, string sortby
            , int currentpage =0 , int totalPages = 0, bool hasDesignerAction = true)

        {
            // Types and tags arrive "|"-separated; DesignerFilter drops empty entries, so
            // "Form||Report" filters on two types.
            string[] _filterBy = filterby?.Split('|') ?? new string[0];
            string[] _filterByTags = filterbytag?.Split('|') ?? new string[0];
            DesignerFolderItem[] designerFolderItems = configurationStorageService.GetElementRegistrationDesignerItems(userContext, folderid);
            // The filter runs over every designer item of the folder; the paging values below are
            // only handed on to the view.
            var filteredModel = DesignerFilter(instanceId, folderid, sortby, designerFolderItems, _filterBy, _filterByTags, searchText);
            filteredModel.DoingFiltering = true;
            filteredModel.FolderId = folderid;
            filteredModel.ComponentId = componentid;
            filteredModel.InstanceId = instanceId;
            filteredModel.HasDesignerActions = hasDesignerAction;
            filteredModel.SelectedElementTags = _filterByTags;
            filteredModel.SelectedElementTypes = _filterBy;
            filteredModel.SelectedSearchText = searchText;
            filteredModel.SelectedSortBy = sortby;
            filteredModel.CurrentPage = currentpage;
            filteredModel.NumberOfPages = totalPages;

            // The four sort names must match the cases in DesignerFilter; any other value sorts by
            // name.
            string[] sortElements = new string[] { "Name", "Type", "Create Date", "Modify Date" };
            filteredModel.SortByElement = sortElements.ToList();

            // The select list uses each sort name as both text and value, so the value posted back
            // is the same name DesignerFilter switches on.
            SelectList list = new SelectList(sortElements.Select(s => new {Text = s,Value = s }).ToList(),"Text","Value");

            ViewData["sortBylist"] = list;

            return View("~/Areas/HtmlPage/Views/Page/_DesignerFolderViewer.cshtml", filteredModel);
        }

        [Route("Page/ShowPreviewImage")]
        public ActionResult ShowPreviewImage(string elementRegistrationId, long ticks = 0)
        {
            // Loads the full-size preview image rather than the thumbnail.
            return LoadImageResult(elementRegistrationId, false, ticks);
        }

        public ActionResult ShowPreview(string entityid, long ticks = 0)
        {
            // Only the component id and ticks are set; the view itself requests the image.
            DesignerFilteredModel filteredModel = new DesignerFilteredModel();
            filteredModel.ComponentId = entityid;
            filteredModel.ItemTicks = ticks;
            return View("~/Areas/HtmlPage/Views/Page/_DesignerItemThumbnailPreview.cshtml", filteredModel);
        }

        public ImageResult LoadDesignerThumbnailImage(string entityId, long ticks = 0)
        {
            // A zero ticks value is refused before any image is loaded.
            if (ticks == 0)
            {
                throw new Exception("Ticks has not been passed to load the thumbnail image ");
            }
            
            return LoadImageResult(entityId, true, ticks);
        }

        

        public void ScriptErrorHandling([FromBody] string exception)
        {
            // The client-side error text is written under the "Ajax Error" log name without an
            // exception object.
            Log log = new Log("Ajax Error");
            log.LogError(null, exception);
        }

        [AllowAnonymous]
        public ActionResult CommonErrorPage(Exception exception)
        {
            var model = new ErrorModel();
            try
            {
                // Without an exception there is nothing to show, so an empty result is returned
                // instead of the error view.
                if (exception == null)
                {
                    return new EmptyResult();
                }
                try
                {
                    // Any failure while reading the portal settings hides the details link.
                    model.ShowDetails = PortalSettingsService.GetInternalPortalSettings().ShowDetailLinkOnErrorDialog;
                }
                catch (Exception ex)
                {
                    model.ShowDetails = false;
                }

                


                Log log = new Log("Portal Load_Error");
                log.LogException(null, exception);

                // Any exception whose text mentions an invalid user session sends the user to
                // logout instead of the error page.
                if (exception.ToString().IndexOf("InvalidUserSessionException", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    return this.RedirectToAction("Logout", "Account");
                }

                // extract the root error
                if (exception.InnerException != null)
                {
                    //if the root exception is ZALVOVEX is not running then the rootException will need to be overriden so that the 
                    // DotNet client is forever stuck trying to make calls 
                    if (exception.Message.IndexOf(ZALVOVEX_DOWN_ERROR_MESSAGE, StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        // Only one level down is used here, while the branch below jumps to the
                        // base exception; in both branches the "service host manager" message
                        // keeps the outer exception.
                        exception = exception.InnerException;
                    }
                }
                else
                {
                    //if the root exception is ZALVOVEX is not running then the rootException will need to be overriden so that the 
                    // DotNet client is forever stuck trying to make calls 
                    if (exception.Message.IndexOf(ZALVOVEX_DOWN_ERROR_MESSAGE, StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        exception = exception.GetBaseException();
                    }
                }

                if (exception != null)
                {
                    // Timeouts get a fixed friendly message, with the encoded raw message put into
                    // the stack trace field.
                    if (typeof(TimeoutException).IsAssignableFrom(exception.GetType()))
                    {
                        //Timeout's shouldn't be able to happen on the client in normal workflows, so assume this a service exception
                        //and give them the common service exception error message.
                        model.ErrorMessage =
                           "Sorry, connection timeout error occured. Please contact your system administrator.";
                        model.ErrorStackTrace = WebUtility.HtmlEncode(exception.Message);
                        this.Response.StatusCode = 500;
                    }
                    else
                    {
                        // only return the message
                        model.ErrorMessage = WebUtility.HtmlEncode(exception.Message).ToUpperInvariant();
                        model.ErrorStackTrace = WebUtility.HtmlEncode(exception.StackTrace); ;
                        this.Response.StatusCode = 500;
                    }
                }
                else
                {
                    model.ErrorMessage = "An unexpected error has occured. Please review logs for more details";
                }

                this.Response.StatusCode = 500;

                // The message equals the constant only when the exception text was exactly that
                // text (in any case) with nothing that HTML encoding changes; only then is the
                // service treated as unavailable and the slogan lookup skipped.
                if (model.ErrorMessage != ZALVOVEX_DOWN_ERROR_MESSAGE)
                {
                    model.IsServiceAvailable = true;
                    try
                    {
                        DesignerSettings designerSettings = portalSettingService.GetDesignerSettings(userContext);
                        // The designer settings' slogan is shown as the company name; a failure to
                        // read the settings leaves it empty.
                        model.CompanyName = designerSettings?.StudioSlogan;
                    }
                    catch (Exception ex)
                    {
                        model.CompanyName = "";
                    }
                }


                // Permission, forced password change and offline-mode errors let the user log out
                // from the error page.
                if (model.ErrorMessage.Contains("DOES NOT HAVE PERMISSIONS TO USE PORTAL")
                    || model.ErrorMessage.IndexOf("MustChangePassword:You must change your password", StringComparison.InvariantCultureIgnoreCase) > 0
                    || model.ErrorMessage.IndexOf("Offline Mode", StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    model.ShowLogoutButton = true;
                }
            }
            catch (Exception)
            {
            }

            // Any failure while building the model is swallowed, and the view is rendered with
            // whatever fields were filled by then.
            return View("CommonErrorPage", model);
        }

        public ActionResult AjaxErrorHandling(Exception exception, bool isChildAction = false)
        {
            Log log = new Log("Ajax Error");
            log.LogException(null, exception);
            // Line breaks are removed so that the text can sit inside a single-quoted JavaScript
            // string in the returned script.
            string stackTrace = exception.ToString().Replace("\r", string.Empty).Replace("\n", string.Empty)
                .Replace(Environment.NewLine, string.Empty);

            string message = exception.Message.Replace("\r", string.Empty).Replace("\n", string.Empty)
                .Replace("'", "\\'");
            // JavaScriptStringEncode escapes quotes, backslashes and control characters so that
            // the values cannot end the string literal early.
            message = HttpUtility.JavaScriptStringEncode(message);
            stackTrace = HttpUtility.JavaScriptStringEncode(stackTrace);
            // Child actions keep the default status so that the parent page still renders;
            // standalone calls report 500.
            if (!isChildAction)
            {
                Response.StatusCode = 500;
            }
            // The response is a script that calls the client's error popup with the stack trace,
            // the title "Error" and the message.
            return Content("<script>$DP.Dialogs.ErrorPopup.showError(undefined,'" + stackTrace + "', 'Error','" + message + "');</script>");
        }

        /// <summary>
        /// Invalidates the caches (if any) on .NET side for the given datatype name.
        /// </summary>
        /// <param name="dataTypeName"></param>
        [Route("Page/InvalidateDataType")]
        public void InvalidateDataType(string dataTypeName)
        {
            // The parameter arrives HTML-encoded and is decoded here.
            dataTypeName = System.Net.WebUtility.HtmlDecode(dataTypeName);         
        }
        public SilverlightPageViewModel GetSilverlightPageViewModel(FolderViewData folderData, string pageId, bool isSLPage, string pageName = null, string navigationBehavior = "Default")
        {
            SilverlightPageViewModel model = new SilverlightPageViewModel();
            try
            {
                // The stored page configuration is deserialized into the new model; on failure the
                // error is logged and the model keeps its defaults.
                ObjectGraphSerializer.Deserialize<SilverlightPageViewModel>(configurationStorageService.GetAnyConfigurationData(userContext, pageId), model);
            }
            catch (Exception e)
            {
                log.Exception(e);
            }
            return FillSilverlightPageViewModel(model, folderData, pageId, isSLPage, pageName, navigationBehavior);
        }
        /// <summary>
        /// Static so that it can be used without a controller; it therefore reaches the
        /// personalization and page services through their static instances instead of the injected
        /// ones.
        /// </summary>
        public static SilverlightPageViewModel FillSilverlightPageViewModel(SilverlightPageViewModel model, FolderViewData folderData, string pageId, bool isSLPage, string pageName, string navigationBehavior)
        {
            // Without folder data, FolderId keeps whatever value the deserialized configuration
            // gave it.
            if (folderData != null)
            {
                model.FolderId = folderData.FolderID;
                model.ViewData = folderData;
            }
            model.PageName = pageName;
            model.NavigationBehaviour = navigationBehavior;
            model.HasAllViews = true;
            model.ConfigurationStorageId = pageId;
            model.IsSLPage = isSLPage;
            // Collects every form component in the page tree, including the root, that is
            // date-range aware and has its date range picker turned on.
            model.DateRangeAwareComponents = NorbeTix.UI.Forms.FormComponentExtenders.GetChildrenAndSelf<IFormComponent>(model.Root).Where(s => s is IDateRangeAware && (s as IDateRangeAware).ShowDateRangePicker).ToArray();
            var userContext = UserContextHolder.GetCurrent();
            // Personalization is loaded for the all-users scope, with the folder id chosen above.
            model.Personalization = PersonalizationService.Instance.GetPagePersonalizationModel(UserContextHolder.GetCurrent(), model.FolderId, pageId, PersonalizationUserScope.AllUsers);
            // The empty string is passed as the last argument of the initial parts lookup.
            model.InitialPartsData = PageService.Instance.GetInitialPartsData(userContext, pageId, model.FolderId, "");
            return model;
        }

        #region Implementation Details

        public DesignerFilteredModel GetDesignerFilteredModel(string componentId, string folderId, string instanceId, bool hasDesignerActions = false)
        {
            // An unfiltered listing of the folder sorted by name; ViewData also gets the sort list
            // the view needs.
            DesignerFolderItem[] designerFolderItems = configurationStorageService.GetElementRegistrationDesignerItems(userContext, folderId);
            var filteredModel = DesignerFilter(instanceId, folderId, "Name", designerFolderItems);

            string[] sortElements = new string[] { "Name", "Type", "Create Date", "Modify Date" };
            filteredModel.SortByElement = sortElements.ToList();

            SelectList list = new SelectList(sortElements.Select(s => new { Text = s, Value = s }).ToList(), "Text", "Value");

            ViewData["sortBylist"] = list;

            filteredModel.FolderId = folderId;
            filteredModel.ComponentId = componentId;
            filteredModel.InstanceId = instanceId;
            filteredModel.HasDesignerActions = hasDesignerActions;
            return filteredModel;
        }

        /// <summary>
        /// The designer items of the folder that have one of the chosen element types and one of the chosen tags
        /// (nothing chosen keeps all) and whose name holds the search text, sorted by "Name", "Type", "Create Date"
        /// or "Modify Date", with the number of the folder's items of each element type.
        /// </summary>
        private DesignerFilteredModel DesignerFilter(string instanceId, string folderId, string sortBy, DesignerFolderItem[] designerFolderItems, string[] filterByTypes = null, string[] filterByTags = null, string searchText = null)
        {
            // Null inputs become empty arrays, and empty strings are dropped from the type and tag
            // filters, so an empty filter keeps every item.
            DesignerFolderItem[] allItems = designerFolderItems ?? new DesignerFolderItem[0];
            string[] types = (filterByTypes ?? new string[0]).Where(t => !String.IsNullOrEmpty(t)).ToArray();
            string[] tags = (filterByTags ?? new string[0]).Where(t => !String.IsNullOrEmpty(t)).ToArray();

            IEnumerable<DesignerFolderItem> items = allItems;
            if (types.Length > 0)
            {
                // An item matches when any of its element types is among the chosen ones; for
                // example the types ["Form","Report"] match the filter ["Report"].
                items = items.Where(i => (i.ElementType ?? new string[0]).Intersect(types).Any());
            }
            if (tags.Length > 0)
            {
                items = items.Where(i => (i.Tags ?? new string[0]).Intersect(tags).Any());
            }
            if (!String.IsNullOrWhiteSpace(searchText))
            {
                // The search matches part of the name and ignores case; items without a name never
                // match.
                items = items.Where(i => i.Name != null && i.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            switch (sortBy)
            {
                case "Type":
                    // Items with the same short type name are then ordered by name; the date sorts
                    // are ascending and keep the source order for equal dates.
                    items = items.OrderBy(i => i.ShortTypeName).ThenBy(i => i.Name);
                    break;
                case "Create Date":
                    items = items.OrderBy(i => i.CreatedOn);
                    break;
                case "Modify Date":
                    items = items.OrderBy(i => i.ModifiedOn);
                    break;
                default:
                    items = items.OrderBy(i => i.Name);
                    break;
            }

            // ElementTypeFilters counts over all items, not the filtered ones; for example items
            // typed ["Form"] and ["Form","Report"] give Form 2 and Report 1.
            return new DesignerFilteredModel
            {
                InstanceId = instanceId,
                FolderId = folderId,
                ItemSource = items.ToList(),
                ElementTypeFilters = allItems.SelectMany(i => i.ElementType ?? new string[0]).GroupBy(t => t).ToDictionary(g => g.Key, g => g.Count())
            };
        }

        public EntityDescriptionAndActions GetFilterdReportRowDescriptionAndAction(string actionEntityName, string actionEntityID, string folderId, bool ignoreNavigateToParent = true, bool getActionsOfSpecificCategory = false, string filterActionCategoryName = null)
        {
            // The entity's MVC actions are fetched first and then narrowed by category, by the
            // navigation rule and by the device filter, in that order.
            EntityDescriptionAndActions retVal = folderService.GetDescriptionAndActionsForAnyEntity(userContext, new EntityActionType[] { EntityActionType.Mvc }, actionEntityName, actionEntityID);
            Predicate<ActionHeader> includeitemspredicate = (ActionHeader item) =>
            {
                // Because && binds tighter than ||, a navigate action is dropped when it is the
                // default grid action, or when ignoreNavigateToParent is set and it points to
                // folderId; for example with folderId "F1", a navigate to "F1" is dropped and one
                // to "F2" is kept.
                if (item is NavigateActionHeader
                    && (ignoreNavigateToParent
                    && ((NavigateActionHeader)item).FolderId == folderId || ((NavigateActionHeader)item).IsDefaultGridAction))
                {
                    return false;
                }
                return true;
            };
            // The category filter applies only when it is asked for and a category name is given;
            // otherwise all headers pass on unchanged.
            retVal.ActionHeaders = getActionsOfSpecificCategory && !String.IsNullOrEmpty(filterActionCategoryName) ? FilterActionsOfGivenCategory(filterActionCategoryName, retVal.ActionHeaders) : retVal.ActionHeaders;

            retVal.ActionHeaders = retVal.ActionHeaders.Where(action => includeitemspredicate(action)).ToArray();
            // Mobile and tablet requests get the mobile filter; all others get the standard action
            // filter.
            retVal.ActionHeaders = deviceUtilities.IsMobileOrMobileTablet() ? ActionBarHelper.FilterActionsMobile(retVal.ActionHeaders) : ActionBarHelper.DoActionFiltering(retVal.ActionHeaders);

            return retVal;
        }

        private static ActionHeader[] FilterActionsOfGivenCategory(string actionCategory, IEnumerable<ActionHeader> filterActions)
        {
            // Returns the headers of the given category sorted by name; with no headers or no
            // category it returns null.
            if (filterActions != null && !String.IsNullOrEmpty(actionCategory))
            {
                return filterActions.Where(action => action.Category == actionCategory).OrderBy(s => s.Name).ToArray();
            }
            return null;
        }

        private List<SessionParameters> GetSessionParameters()
        {
            // The list gets query-string values first, then form values, then cookies; a name that
            // appears in several of them shows up once for each.
            List<SessionParameters> sessionParameters = new List<SessionParameters>();
            List<SessionParameters> queryStringParameters = new List<SessionParameters>(HttpContext.Request.Query.Select(k => new SessionParameters()
            {
                Name = k.Key,
                Value = k.Value
            }).ToList());

            sessionParameters.AddRange(queryStringParameters);
            // Reading Request.Form requires a form content type on the request; in this controller
            // it is reached from the POST action RegisterClientSession.
            List <SessionParameters> formParameters = new List<SessionParameters>(HttpContext.Request.Form.Select(k => new SessionParameters()
            {
                Name = k.Key,
                Value = k.Value
            }));

            sessionParameters.AddRange(formParameters);
            List<SessionParameters> cookieParameters = new List<SessionParameters>(HttpContext.Request.Cookies.Select(k => new SessionParameters()
            {
                Name = k.Key,
                Value = k.Value
            }));

            sessionParameters.AddRange(cookieParameters);
            return sessionParameters;
        }

        /// <summary>
        /// The grid is rendered only when the context's root node has children; otherwise the
        /// response is empty.
        /// </summary>
        public IActionResult SetupContextBuilder(string editingContextId, bool isDynamicObject, bool showRootCategory)
        {
            ContextProviderNodeModel model = GetContextProviderNodeModel(editingContextId);

            ViewBag.IsDynamicObject = isDynamicObject;
            // Hiding the root category marks the grid as a data-grid row editor for the view.
            if (!showRootCategory)
                ViewBag.IsDataGridRowEditor = "1";

            if (model.ContextProviderNode.Children.Length > 0)
            {

                return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
            }
            return new EmptyResult();
        }

        private EntityDescriptionAndActions GetFilteredEntityDescriptionAndActions(FilterActionsModel filterActionsModel , string[] categoriesToFilter , string[] namesToFilter)
        {
            // The caller builds the model first, so a null here means a programming error and
            // fails fast.
            if (filterActionsModel == null)
            {
                throw new ArgumentNullException(nameof(filterActionsModel));
            }

            EntityDescriptionAndActions actions = folderService.GetDescriptionAndActionsForAnyEntity(userContext, new EntityActionType[] { EntityActionType.Mvc },
                filterActionsModel.ActionEntityName, filterActionsModel.ActionEntityId);

            if (actions.Actions != null)
            {

                // When filtering by category, an empty or missing list keeps no action at all; for
                // example FilterByCategories with no categories empties Actions.
                if (filterActionsModel.FilterByCategories)
                {
                    List<string> categories = new List<string>();
                    if (categoriesToFilter != null && categoriesToFilter.Length > 0)
                    {
                        categories.AddRange(categoriesToFilter);
                    }
                    actions.Actions = (actions.Actions ?? new BaseActionType[] { }).Where(action => categories.Contains(action.Category)).ToArray();
                }
                // The name filter runs after the category filter, so an action must pass both.
                if (filterActionsModel.FilterByName)
                {
                    List<string> names = new List<string>();
                    if (namesToFilter != null && namesToFilter.Length > 0)
                    {
                        names.AddRange(namesToFilter);
                    }
                    actions.Actions = (actions.Actions ?? new BaseActionType[] { }).Where(action => names.Contains(action.Name)).ToArray();
                }
                // Actions also pass the standard action filter; the headers below are narrowed
                // only by category and name.
                actions.Actions = ActionBarHelper.DoActionFiltering(actions.Actions);
            }
            if (actions.ActionHeaders != null)
            {
                if (filterActionsModel.FilterByCategories)
                {
                    List<string> categories = new List<string>();
                    if (categoriesToFilter != null && categoriesToFilter.Length > 0)
                    {
                        categories.AddRange(categoriesToFilter);
                    }
                    actions.ActionHeaders = (actions.ActionHeaders ?? new ActionHeader[] { }).Where(action => categories.Contains(action.Category)).ToArray();
                }
                if (filterActionsModel.FilterByName)
                {
                    List<string> names = new List<string>();
                    if (namesToFilter != null && namesToFilter.Length > 0)
                    {
                        names.AddRange(namesToFilter);
                    }
                    actions.ActionHeaders = (actions.ActionHeaders ?? new ActionHeader[] { }).Where(action => names.Contains(action.Name)).ToArray();
                }
            }

            return actions;
        }
        private ImageResult LoadImageResult(string entityId, bool isThumbNail = true, long ticks = 0)
        {
            // The stored bytes (thumbnail or preview) are decoded into an image so that its width
            // and height can go into the result.
            Image previewImage = Image.FromStream(new MemoryStream(isThumbNail ? GetThumbnailImage(entityId) : GetPreviewImage(entityId)));
            return new ImageResult(previewImage, previewImage.Width, previewImage.Height);
        }


        private byte[] GetThumbnailImage(string entityId)
        {
            return configurationStorageService.GetThumbnail(userContext, entityId);
        }

        private byte[] GetPreviewImage(string entityId)
        {
            return configurationStorageService.GetPreviewImage(userContext, entityId);
        }

        public static string CreateEntityImageCacheId(string entityId, byte[] imageContent, EntityImageType imageType)
        {
            // Builds "type-entityId-length", for example id "abc" with 2048 bytes gives
            // "<type>-abc-2048"; null content counts as length 0, so a changed image size changes
            // the id.
            return string.Format("{0}-{1}-{2}", imageType, entityId, imageContent != null ? imageContent.Length : 0);
        }

        public static string GetIdFromUploadedFileName(string fileName)
        {
            // Returns the text before the first underscore, ignoring leading underscores; for
            // example "123_report.pdf" gives "123", and a name without "_" comes back whole.
            return fileName.Split(new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries)[0];
        }
        internal FileDataWithReferencePath GetFileDataWithReferencePath(FileReferenceService fileReferenceService,string fileName)
        {
            // The uploaded file name carries the reference id, and only that id is sent to the
            // service.
            string fileReferenceId = GetIdFromUploadedFileName(fileName);
            return fileReferenceService.GetFileDataWithPath(userContext,fileReferenceId);
        }

        public Task<FolderViewData> GetFolderViewData(string folderId)
        {
            // Requests the folder with no action types and wraps the synchronous result in a
            // completed task.
            return Task.FromResult(folderService.GetFolderViewData(userContext, folderId, new EntityActionType[0]));
        }

        /// <summary>
        /// The name of the page to show in the folder: the requested page name, else the folder's default page
        /// (decoded like the page names it is compared with); null lets the caller take the first page.
        /// </summary>
        public async Task<string> GetPage(string folderId, string defaultPageName, bool isSLPage, string navigationBehavior)
        {
            // An explicitly requested page name is returned exactly as given, without the decoding
            // applied to the default page.
            if (!String.IsNullOrWhiteSpace(defaultPageName))
            {
                return defaultPageName;
            }

            FolderViewData folderViewData = await GetFolderViewData(folderId);
            if (folderViewData == null || String.IsNullOrWhiteSpace(folderViewData.DefaultPageName))
            {
                return null;
            }

            // The style and script tags are decoded first, then the page name itself.
            return Helpers.Helpers.GetDecodedPageName(Helpers.Helpers.DecodeStyleAndScriptTag(folderViewData.DefaultPageName));
        }
        #endregion
    }
}
