/*
 * Serves the browser side of entity actions, property-grid editors, file upload and download,
 * timelines, images and data-structure editing, and every endpoint needs an authenticated user.
 * Each endpoint decodes its request arguments, which may be URL-encoded strings, JSON arrays of
 * EntityAction or delimiter-joined paths, and passes them with a user context to an injected
 * service. It then returns a partial view, JSON, a file stream, a view component or an empty
 * result. Property-grid endpoints mostly follow one sequence: obtain an editor context id,
 * register it with the context provider service to get an editing context id, take a snapshot, and
 * wrap it in a ContextProviderNodeModel for the PropertyGrid views. The user context is read once
 * at construction into a field, while some endpoints ask ContextHolder for it again on each call.
 */
using RalroRel.Helpers;
using ZalvoVia.Mvc.Host.Helpers;
using JalroTia.ViewComponents;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using RalroRel.Models;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using RalroRel.Utilities;
using System.Data.Common;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using Microsoft.Extensions.Configuration;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using Microsoft.Extensions.Primitives;

namespace RalroRel.Controllers
{
    /// <summary>
    /// Authorization is declared once at class level, so it covers every endpoint below, including
    /// the image, download and upload endpoints; no method here opts out.
    /// </summary>
    [Authorize]
    public class ActionController : Controller
    {
        /// <summary>
        /// Supplies the current user context; some endpoints call GetCurrentUserContext through the
        /// ContextHolder property on every request instead of using the cached userContext field.
        /// </summary>
        private readonly RalroRel.Helpers.ContextHolder contextHolder;
        private readonly TorveNor.Design.Report.Service.ReportViewService reportViewService;
        private readonly TorveNor.ServiceLayer.Services.Portal.PortalSettingsService portalSettingService;
        private readonly TorveNor.ServiceLayer.Services.Folder.FolderService folderService;
        /// <summary>
        /// Filled once in the constructor from contextHolder; it stays null when no holder was
        /// supplied, because the constructor uses a null-conditional call.
        /// </summary>
        private readonly AbstractUserContext userContext;
        private readonly TorveNor.ServiceLayer.Actions.Common.CommonActionService commonActionService;
        private readonly TorveNor.ServiceLayer.Services.FileReference.FileReferenceService fileReferenceService;

        private readonly TorveNor.Design.Properties.ContextProviderService contextProviderService;
        private readonly RalroRel.Models.CultureInfoModel cultureInfoModel;
        private readonly RalroRel.Models.PortalSettingsModel portalSettingsModel;
        private readonly TorveNor.Design.Form.FormEditService formEditService;
        private readonly TorveNor.ServiceLayer.Services.Image.ImageService imageService;
        private readonly TorveNor.ServiceLayer.Services.Assignments.AssignmentService assignmentService;
        private readonly TorveNor.ServiceLayer.Services.Document.DocumentService documentService;
        private readonly TorveNor.ServiceLayer.Services.ServiceInformation.ServiceInformationService serviceInformationService;
        private readonly TorveNor.Design.DataStructure.DataStructureService dataStructureService;
        /// <summary>
        /// Holds image bytes by id; LoadImageControlImage removes an entry after decoding it, so
        /// each cached id can be served only once.
        /// </summary>
        private readonly ImagesCache imageCache;
        private readonly ImageInfoExtension imageInfoExtension;
        private readonly DeviceUtilities deviceUtilities;
        private readonly GroupService groupService;
        private readonly ConfigurationStorageService configurationStorageService;
        private readonly IHttpContextAccessor httpContextAccessor;
        /// <summary>
        /// Static, so one logger is shared by every controller instance; LoadImageControlImage and
        /// LoadReportImageById log through a separate, newly created logger instead.
        /// </summary>
        private static TorveNor.Log log = new TorveNor.Log(typeof(ActionController));

        public ActionController(
            ContextHolder contextHolder,
            TorveNor.Design.Report.Service.ReportViewService reportViewService,
            TorveNor.ServiceLayer.Services.Portal.PortalSettingsService portalSettingService,
            TorveNor.ServiceLayer.Services.Folder.FolderService folderService,
            TorveNor.ServiceLayer.Actions.Common.CommonActionService commonActionService,
            TorveNor.ServiceLayer.Services.FileReference.FileReferenceService fileReferenceService,

            TorveNor.Design.Properties.ContextProviderService contextProviderService,
            RalroRel.Models.CultureInfoModel cultureInfoModel,
            RalroRel.Models.PortalSettingsModel portalSettingsModel,
            TorveNor.Design.Form.FormEditService formEditService,
            TorveNor.ServiceLayer.Services.Image.ImageService imageService,
            TorveNor.ServiceLayer.Services.Assignments.AssignmentService assignmentService,
            TorveNor.ServiceLayer.Services.Document.DocumentService documentService,
            TorveNor.ServiceLayer.Services.ServiceInformation.ServiceInformationService serviceInformationService,
            TorveNor.Design.DataStructure.DataStructureService dataStructureService,
            ImagesCache imageCache,
            ImageInfoExtension imageInfoExtension,
            DeviceUtilities deviceUtilities,
            GroupService groupService,
            ConfigurationStorageService configurationStorageService,
            IHttpContextAccessor httpContextAccessor
            )
        {
            this.contextHolder = contextHolder;
            this.reportViewService = reportViewService;
            this.portalSettingService = portalSettingService;
            this.folderService = folderService;
            // The user context is taken at construction, so every method that uses userContext
            // sees the user resolved for this controller instance; with a null holder the field is
            // null rather than the constructor throwing.
            this.userContext = contextHolder?.GetCurrentUserContext();
            this.commonActionService = commonActionService;
            this.fileReferenceService = fileReferenceService;
            this.contextProviderService = contextProviderService;
            this.cultureInfoModel = cultureInfoModel;
            this.portalSettingsModel = portalSettingsModel;
            this.formEditService = formEditService;
            this.imageService = imageService;
            this.assignmentService = assignmentService;
            this.documentService = documentService;
            this.serviceInformationService = serviceInformationService;
            this.dataStructureService = dataStructureService;
            this.imageCache = imageCache;
            this.imageInfoExtension = imageInfoExtension;
            this.deviceUtilities = deviceUtilities;
            this.groupService = groupService;
            this.configurationStorageService = configurationStorageService;
            this.httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Read-only access to the injected holder; the endpoints that call
        /// ContextHolder.GetCurrentUserContext() go through this property.
        /// </summary>
        public RalroRel.Helpers.ContextHolder ContextHolder
        {
            get
            {
                return contextHolder;
            }
        }


        /// <summary>
        /// The anonymous object's property names are matched by name to the parameters of the view
        /// component's Invoke method, so renaming any of them here breaks that binding.
        /// </summary>
        public ActionResult RunAction(string actionUniqueId, string entityId, string className, string folderId = null, string navigationBehavior = "Default")
        {
            return this.ViewComponent(typeof(RunActionViewComponent),
                new { actionUniqueId, entityId, folderId, navigationBehavior, className });
        }

        /// <summary>
        /// Defers and the dynamic one and sets properties for the runaction element
        /// </summary>
        /// <param name="actionUniqueId">Action Unique Id</param>
        /// <param name="entityId">Entity Id (ID of the user for a Person)</param>
        /// <param name="folderId">(Optional) Folder to run the Action on</param>
        /// <param name="className">Name of the CLR Class the Action</param>
        /// <returns></returns>
        public ActionResult RunGroupAction(string actionUniqueId, string entityId, string folderId, string className, string navigationBehavior = "Default")
        {
            // All three arguments arrive URL-encoded; entityId is not a single id but the
            // URL-encoded JSON text of an EntityAction array.
            actionUniqueId = WebUtility.UrlDecode(actionUniqueId);
            entityId = WebUtility.UrlDecode(entityId);
            folderId = WebUtility.UrlDecode(folderId);

            // The JSON is decoded into the selected entities; element zero is read next, so the
            // array must hold at least one entry.
            var entityInfo = JsonConvert.DeserializeObject<EntityAction[]>(entityId);
            // The action is looked up by its unique name, and only the first entity's EntityId
            // seeds the model, while the whole array is attached further down for the handler
            // view.
            MvcExecuteActionModel model = new MvcExecuteActionModel(folderService.GetActionByUniqueName(userContext, actionUniqueId), entityInfo[0].EntityId, className);

            // Method name <Action><Separator>Handler, for example: PickDateHandler, RedirectToUrlHandler, etc.
            string handlerViewName = model.BaseActionType.MvcActionHandler != null && !String.IsNullOrEmpty(model.BaseActionType.MvcActionHandler.HandlerName)
                ? model.BaseActionType.MvcActionHandler.HandlerName
                : $"{model.BaseActionType.GetType().Name}Handler";

            // FolderId is set after construction because the constructor overload used here takes
            // no folder argument.
            model.FolderId = folderId;

            // Set ViewBag properties
            ViewBag.EntityInfo = entityInfo;

            ViewBag.NavigationBehavior = navigationBehavior;

            // Tells the handler view whether the request comes from a phone or tablet, so it can
            // choose its layout.
            ViewBag.IsMobileRequest = deviceUtilities.IsMobileOrMobileTablet();

            // Marks the handler as running over several entities; RunBaseActionTypeAction renders
            // the same handler views without setting this flag.
            ViewBag.IsGroupAction = true;

            // The handler view gets the full entity list both here on the model and in
            // ViewBag.EntityInfo.
            model.EntityActionsInfo = entityInfo;

            // View names are static for now - e.g. for the UpdateDescription view name is "UpdateDescriptionHandler"
            return PartialView(handlerViewName, model);
        }

        /// <summary>
        /// Gets the default grid action for the supplied entity
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="entityTypeName">CLR Class for the Entity</param>
        /// <returns>The default action header</returns>
        public IActionResult GetDefaultAction(string entityId, string entityTypeName, bool filterByCategories = false, bool filterByName = false, string actionCategoriesToFilter = null, string actionNamesToFilter = null)
        {
            // Both arguments arrive URL-encoded and are decoded before the service lookup.
            entityId = HttpUtility.UrlDecode(entityId);
            entityTypeName = HttpUtility.UrlDecode(entityTypeName);

            // Only actions of the Mvc action type are requested, together with the entity's
            // description.
            EntityDescriptionAndActions entityActions = folderService.GetDescriptionAndActionsForAnyEntity(userContext, new[] { EntityActionType.Mvc }, entityTypeName, entityId);

            // With category filtering on, only headers whose Category appears in the supplied list
            // survive; a null or empty list leaves an empty allow-list, so every header is removed
            // and the method ends with an EmptyResult.
            if (filterByCategories)
            {
                string[] actionCategoriesToFilterList = null;
                if (actionCategoriesToFilter != null)
                {
                    // The categories arrive as a JSON array of strings, for example
                    // ["Edit","Review"].
                    actionCategoriesToFilterList = JsonConvert.DeserializeObject<string[]>(actionCategoriesToFilter);
                }

                List<string> categories = new List<string>();
                if (actionCategoriesToFilterList != null && actionCategoriesToFilterList.Length > 0)
                {
                    categories.AddRange(actionCategoriesToFilterList);
                }

                // A null header array is treated as empty before filtering, so the filter step
                // itself never sees null; for example, categories ["Edit"] keep only headers whose
                // Category is exactly "Edit".
                entityActions.ActionHeaders = (entityActions.ActionHeaders ?? new ActionHeader[] { })
                    .Where(action => categories.Contains(action.Category)).ToArray();
            }

            // The name filter runs after the category filter on the already reduced set, so when
            // both flags are on a header must match a listed category and a listed name.
            if (filterByName)
            {
                string[] actionNamesToFilterList = null;
                if (actionNamesToFilter != null)
                {
                    // Names arrive as a JSON array of strings and are compared exactly against
                    // each header's Name.
                    actionNamesToFilterList = JsonConvert.DeserializeObject<string[]>(actionNamesToFilter);
                }

                List<string> names = new List<string>();
                if (actionNamesToFilterList != null && actionNamesToFilterList.Length > 0)
                {
                    names.AddRange(actionNamesToFilterList);
                }

                entityActions.ActionHeaders = (entityActions.ActionHeaders ?? new ActionHeader[] { })
                    .Where(action => names.Contains(action.Name)).ToArray();
            }

            // The first header flagged as the default grid action wins, so when several are
            // flagged, the order the service returned them in decides the result.
            ActionHeader action = entityActions.ActionHeaders.FirstOrDefault(t => t.IsDefaultGridAction);

            // No default action means an empty response rather than JSON null, so the client has
            // to handle an empty body.
            if (action == null) return new EmptyResult();

            // The chosen header is serialized as JSON for the client.
            return Json(action);
        }

        /// <summary>
        /// This method receives the DateTime of a DateTimeAction (its standard Date Time control object cannot be modified on Angular) and processes
        /// the Miniworkflow using the ProcessDateTimeAction() method
        /// </summary>
        /// <param name="processDateTimeModel">The model with action details and DateTime value</param>      
        public void ProcessDateTimeAction([FromBody] ProcessDateTimeModel processDateTimeModel)
        {
            // The values from the request body are passed on unchanged; the endpoint returns
            // nothing, so the client learns of failure only through an error status.
            commonActionService.ProcessDateTimeAction(userContext, processDateTimeModel.actionUniqueName, processDateTimeModel.EntityId, processDateTimeModel.dateTime);
        }

        public void ProcessMultiDateTimeAction([FromBody] ProcessDateTimeModel processDateTimeModel)
        {
            // entityInfo is a JSON array of EntityAction held as a string inside the body model,
            // and it is decoded before the single date is applied to every entity.
            EntityAction[] entityInfos = JsonConvert.DeserializeObject<EntityAction[]>(processDateTimeModel.entityInfo);
            commonActionService.ProcessMultiDateTimeAction(userContext, entityInfos, processDateTimeModel.dateTime);
        }

        /// <summary>
        /// Saves the file referenced by the fileId to the attachments table using the ProcessFileAction() method
        /// </summary>
        /// <param name="actionUniqueName">The unique name for the action</param>
        /// <param name="entityId">The entity id of the attachment owner</param>
        /// <param name="fileId">The reference to the temporary ID of the file</param>
        public void ProcessFileAction(string actionUniqueName, string entityId, string fileId)
        {
            // Arguments are checked in the order entityId, actionUniqueName, fileId, and the
            // exception names the first one found empty.
            if (string.IsNullOrEmpty(entityId))
                throw new ArgumentNullException("entityId");

            if (string.IsNullOrEmpty(actionUniqueName))
                throw new ArgumentNullException("actionUniqueName");

            if (string.IsNullOrEmpty(fileId))
                throw new ArgumentNullException("fileId");

            // fileId refers to a file previously stored through the file reference service, for
            // example by UploadFile.
            var fileData = fileReferenceService.GetFileDataWithPath(userContext, fileId);
            // the action gets the file's contents, as ProcessTitleDescriptionAndFileAction reads them
            fileData.ConvertToServerValue();

            commonActionService.ProcessFileAction(userContext, actionUniqueName, entityId, fileData);
        }

        /// <summary>
        /// pathString is the URL-encoded, comma-joined path of property names leading from the
        /// editor's root to the property that gets its own popup editor.
        /// </summary>
        public async Task<IActionResult> OpenGridPopupEditor(string editorId, string pathString, string callbackOfAdvancedDialog)
        {
            pathString = HttpUtility.UrlDecode(pathString);
            string[] path = pathString.Split(',');

            // A new context is created for the property at that path, registered to obtain an
            // editing context id, and then snapshotted; the snapshot must use the registered id,
            // not the raw context id.
            var newEditorId = contextProviderService.CreateContextForProperty(ContextHolder.GetCurrentUserContext(), editorId, path);
            string editingContextId = contextProviderService.RegisterEditor(ContextHolder.GetCurrentUserContext(), newEditorId);

            ContextProviderNode node = contextProviderService.GetSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId);

            var model = new ContextProviderNodeModel();
            model.EditingContextID = editingContextId;
            model.ContextProviderNode = node;
            // The client's callback name is passed through unchanged for the view to use.
            ViewData["CallbackOfAdvancedDialog"] = callbackOfAdvancedDialog;

            ViewBag.IsMobileRequest = deviceUtilities.IsMobileOrMobileTablet();
            // Enables the load-from-data button in the property grid view for this popup only.
            ViewBag.ShowLoadFromDataButton = true;
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }

        public ActionResult OpenEntityBuilder(string editorId, string pathString, string typeName)
        {
            // All three arguments are required, and the exception names the first one found empty.
            if (String.IsNullOrEmpty(editorId))
                throw new ArgumentNullException("editorId");

            if (String.IsNullOrEmpty(pathString))
                throw new ArgumentNullException("pathString");

            if (String.IsNullOrEmpty(typeName))
                throw new ArgumentNullException("typeName");

            ViewBag.IsMobileRequest = deviceUtilities.IsMobileOrMobileTablet();

            // The path is URL-decoded but stays one comma-joined string here, unlike
            // OpenGridPopupEditor, which splits it into an array.
            var model = new EntityBuilderModel(editorId, HttpUtility.UrlDecode(pathString), typeName);
            return PartialView("~/Views/Action/PropertyGrid/EntityBuilder.cshtml", model);
        }

        /// <summary>
        /// Processes the miniworkflow after sending a title, description, and value of a file attachment
        /// </summary>
        /// <param name="entityId">The entity id of the octatype or user that owns the entity</param>
        /// <param name="ActionUniqueName">The Unique Name for the action being ran</param>
        /// <param name="title">The title of the file (i.e. the Attachment File name)</param>
        /// <param name="description">The description of the file (i.e. the Attachment's description)</param>
        /// <param name="fileId">The ID of a temporary saved file</param>
        public void ProcessTitleDescriptionAndFileAction(string entityId, string ActionUniqueName, string title, string description, string fileId)
        {
            // Only fileId is checked before the file lookup; entityId and ActionUniqueName are
            // checked after the file has been fetched.
            if (string.IsNullOrEmpty(fileId))
                throw new ArgumentNullException("fileId");

            var file = fileReferenceService.GetFileDataWithPath(userContext, fileId);

            if (string.IsNullOrEmpty(entityId))
                throw new ArgumentNullException("entityId");

            if (string.IsNullOrEmpty(ActionUniqueName))
                throw new ArgumentNullException("ActionUniqueName");

            // A missing title falls back to the stored file's own name, for example "invoice.pdf".
            if (string.IsNullOrEmpty(title))
            {
                title = file.FileName;
            }
            // A null description becomes empty so that the URL decode below always gets a string.
            if (description == null)
            {
                description = "";
            }

            // This single-entity path URL-decodes the description, whereas
            // ProcessMultiTitleDescriptionAndFileAction HTML-decodes it and wraps it in an HTML
            // page.
            description = HttpUtility.UrlDecode(description);

            TitleDescriptionAndFile titleDescriptionAndFile = new TitleDescriptionAndFile()
            {
                Title = title,
                Description = description,
                File = file
            };
            // Title, description and file travel together in one TitleDescriptionAndFile to the
            // common action service.
            commonActionService.ProcessTitleDescriptionAndFileAction(userContext, ActionUniqueName, entityId, titleDescriptionAndFile);
        }


        /// <summary>
        /// Processes the miniworkflow after sending a title, description, and value of a file attachment
        /// </summary>
        /// <param name="entityInfo">Array of entity infos </param>                
        public void ProcessMultiTitleDescriptionAndFileAction(string entityInfo, string title, string description, string fileId)
        {
            // Only entityInfo is checked up front; title and description get defaults, and fileId
            // is passed to the lookup as it is.
            if (String.IsNullOrEmpty(entityInfo))
                throw new ArgumentNullException("entityInfo");

            if (string.IsNullOrEmpty(description))
            {
                description = "";
            }

            // The description is HTML-decoded and then wrapped in a minimal HTML page with a fixed
            // Arial 12px style; for example "a &amp; b" becomes "<html><head></head><body
            // style=...>a & b</body></html>".
            description = HttpUtility.HtmlDecode(description);
            description = string.Format("<html><head></head><body style=\"font-family: 'Arial'; font-size: 12px\">{0}</body></html>", description);

            // The selected entities arrive as a JSON array of EntityAction, and the same title,
            // description and file go to every one of them.
            var entities = JsonConvert.DeserializeObject<EntityAction[]>(entityInfo);

            var file = fileReferenceService.GetFileDataWithPath(userContext, fileId);

            // As in the single-entity variant, an empty title is replaced with the stored file's
            // name.
            if (string.IsNullOrEmpty(title))
            {
                title = file.FileName;
            }
            TitleDescriptionAndFile titleDescriptionAndFile = new TitleDescriptionAndFile()
            {
                Title = title,
                Description = description,
                File = file
            };
            commonActionService.ProcessMultiTitleDescriptionAndFileAction(userContext, entities, titleDescriptionAndFile);
        }

        public void ProcessDownloadFileAction(string actionUniqueId, string entityId)
        {
            // A stored file reference is tried first; when the action yields one, the file is
            // streamed from that reference using its recorded Size, and the in-memory path is used
            // only as a fallback.
            var fileReference = commonActionService.ProcessDownloadFileActionForFileReference(ContextHolder.GetCurrentUserContext(), actionUniqueId, entityId);
            if (fileReference != null)
            {
                // The Content-Disposition header marks the response as an attachment;
                // SetHttpFileName writes both the plain and the encoded file name parameters, so
                // non-ASCII names survive.
                var contentDisposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                contentDisposition.SetHttpFileName(fileReference.FileName);
                // The header has to be added before any of the body is written, because headers
                // cannot change once the response has started.
                httpContextAccessor.HttpContext.Response.Headers.Add("Content-Disposition", new StringValues(contentDisposition.ToString()));
                Helpers.Helpers.DownloadFileInChunks(httpContextAccessor.HttpContext, fileReference, fileReference.Size);
            }
            else
            {
                // The fallback asks the action for the file contents themselves rather than a
                // reference.
                var fileData = commonActionService.ProcessDownloadFileAction(ContextHolder.GetCurrentUserContext(), actionUniqueId, entityId);
                // The file data is converted to its client form before its Contents are streamed.
                FileDataHelper.ConvertToClient(fileData);
                if(fileData != null)
                {
                    var contentDisposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                    contentDisposition.SetHttpFileName(fileData.FileName);
                    httpContextAccessor.HttpContext.Response.Headers.Add("Content-Disposition", new StringValues(contentDisposition.ToString()));
                    Helpers.Helpers.DownloadFileInChunks(httpContextAccessor.HttpContext, fileData.Contents);
                }
            }
        }

        /// <summary>
        /// The form carries a URL-encoded actionUniqueId and an HTML-encoded JSON array of
        /// EntityAction under "entities".
        /// </summary>
        public void ProcessMultipleDownloadFileAction(IFormCollection formCollection)
        {
            string actionUniqueId = HttpUtility.UrlDecode(formCollection["actionUniqueId"]);
            EntityAction[] entityInfos = JsonConvert.DeserializeObject<EntityAction[]>(HttpUtility.HtmlDecode(formCollection["entities"]));

            // One file is returned for the whole set of entities, and it is streamed as a single
            // attachment.
            var fileData = commonActionService.ProcessDownloadFileMultipleAction(ContextHolder.GetCurrentUserContext(), actionUniqueId, entityInfos);

            FileDataHelper.ConvertToClient(fileData);
            if (fileData != null)
            {
                var contentDisposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                contentDisposition.SetHttpFileName(fileData.FileName);
                httpContextAccessor.HttpContext.Response.Headers.Add("Content-Disposition", new StringValues(contentDisposition.ToString()));
                Helpers.Helpers.DownloadFileInChunks(httpContextAccessor.HttpContext, fileData.Contents);
            }
        }

        /// <summary>
        /// The whole upload is buffered in memory and then stored through the start, chunk, finish
        /// sequence of the file reference service, sent as one chunk.
        /// </summary>
        public async Task<JsonResult> UploadFile([FromForm] IFormFile upload)
        {
            try
            {
                byte[] content;
                using (var ms = new System.IO.MemoryStream())
                {
                    // Copying into a MemoryStream gives the byte array that UploadChunk needs; the
                    // stream is disposed once the array has been taken.
                    await upload.CopyToAsync(ms);
                    content = ms.ToArray();
                }
                // The static Instance is used here rather than the injected fileReferenceService;
                // the length is cast to int before StartUpload.
                TorveNor.ServiceLayer.Services.FileReference.FileReference fileReference =
                    TorveNor.ServiceLayer.Services.FileReference.FileReferenceService.Instance.StartUpload(userContext, upload.FileName, (int)upload.Length, DateTime.Now);

                // UploadChunk and FinishUpload must use the Id returned by StartUpload, and
                // FinishUpload must come last.
                TorveNor.ServiceLayer.Services.FileReference.FileReferenceService.Instance.UploadChunk(userContext, fileReference.Id, content);
                TorveNor.ServiceLayer.Services.FileReference.FileReferenceService.Instance.FinishUpload(userContext, fileReference.Id);
                // The returned url points back to DisplayImageFile with the new reference id,
                // prefixed with the current request's virtual path, so the client can show the
                // file straight away.
                return Json(new
                {
                    url = DecisionsApplicationContext.Current?.Request?.GetVirtualPath() + "/action/DisplayImageFile?fname=" + fileReference.Id,
                    uploaded = true
                });
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as uploaded = false with an empty url, so the
                // client receives a normal JSON response rather than an error status.
                log.Exception(ex);
                return Json(new { url = "", uploaded = false });
            }


        }
        public async Task<IActionResult> DisplayImageFile([FromQuery] string fname)
        {
            // fname is the file reference id produced by UploadFile.
            FileData fData = fileReferenceService.GetFileDataWithPath(userContext, fname);
            FileDataHelper.ConvertToClient(fData);
            string contentType = "application/octet-stream";
            // The MIME type is looked up by the file's FileType, and any type missing from the
            // table is served as application/octet-stream.
            if (MimeTypesHolder.MimeTypes.ContainsKey(fData.FileType))
            {
                contentType = MimeTypesHolder.MimeTypes[fData.FileType];
            }

            return File(fData.Contents, contentType);
        }

        public async Task<IActionResult> GetRuntimeStateList(FolderTimelineModel model)
        {
            // The timeline starts empty and is filled only when a folder id is given and the
            // folder exists, so a missing folder still renders the view with no entries.
            FolderEntitySummaryData[] entityTimelineData = new FolderEntitySummaryData[0];
            if (!string.IsNullOrEmpty(model.FolderId) && folderService.Exists(userContext, model.FolderId))
                entityTimelineData = folderService.GetFolderEntitySummaries(userContext, model.FolderId);

            TimelineResultModel timeline = TimelineResultModel.Create(model, entityTimelineData);

            // The flag to hide time stamps is passed straight from the request model to the view.
            ViewBag.TurnOffTimeStamps = model.TurnOffTimeStamps;

            return View("~/Areas/HtmlPage/Views/Page/RuntimeCaseStateList.cshtml", timeline);

        }

        public async Task<IActionResult> GetHorizontalTimeline(string folderId)
        {
            // The folder id is forwarded by name to the view component's Invoke parameter.
            return this.ViewComponent(typeof(RalroRel.ViewComponents.HorizontalTimelineViewComponent),
            new { folderId });
        }
        public ActionResult GetDefinedHorizontalTimeline(string states, string currentState)
        {
            // States arrive joined by "_*_", and empty segments are dropped; for
            // "Draft_*_Review_*_Done" with currentState "Review" the result is Draft Completed,
            // Review Current and Done Pending.
            string[] allStates = (states ?? "").Split(new string[] { "_*_" }, StringSplitOptions.RemoveEmptyEntries);
            FolderStateModel[] stateList= allStates
                .Select(state =>
                {
                    // Positions come from Array.IndexOf, so a repeated state name always takes its
                    // first position; a currentState that is absent or null gives -1, which makes
                    // every state Pending.
                    int indexOfState = Array.IndexOf(allStates, state);
                    int indexOfCurrentState = Array.IndexOf(allStates, currentState);
                    var folderState = new FolderStateModel();
                    folderState.StateName = state;
                    // A state at the current position is Current, states before it are Completed
                    // and states after it are Pending.
                    if(indexOfState == indexOfCurrentState)
                    {
                        folderState.StateType = FolderStateType.Current;
                    }
                    else if(indexOfState < indexOfCurrentState)
                    {
                        folderState.StateType = FolderStateType.Completed;
                    }
                    else
                    {
                        folderState.StateType = FolderStateType.Pending;
                    }
                    return folderState;
                }).ToArray();
            // The states built here carry no StartDate, so the sort in RenderHorizontalTimeline
            // sees equal keys.
            return RenderHorizontalTimeline(stateList);
        }

        // This shouldn't be here, extracted to RenderHorizontalTimeline to avoid code duplication
        private ActionResult RenderHorizontalTimeline(FolderStateModel[] timelineDatas)
        {
            // OrderBy is a stable sort, so states with equal StartDate, as produced by
            // GetDefinedHorizontalTimeline, keep their input order.
            var folderStateModels = timelineDatas.OrderBy(s => s.StartDate).ToArray();

            return View("~/Areas/HtmlPage/Views/Page/HorizontalTimelineView.cshtml", folderStateModels);
        }
        public async Task<IActionResult> AddEditSuggestionList(string propertyName, string listName, bool addPropertyToList = false)
        {
            // The service opens the named suggestion list for editing and can also add the
            // property to the list when addPropertyToList is true; the returned node already
            // carries its editing context id, so no separate registration happens here.
            var sublistNode = contextProviderService.EditExistingSuggestionList(userContext, listName, propertyName, addPropertyToList);

            var model = new ContextProviderNodeModel();
            model.EditingContextID = sublistNode.EditingContextId;
            model.ContextProviderNode = sublistNode;
            // Marks the grid as editing a dynamic object for the view.
            ViewBag.IsDynamicObject = true;
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);

        }

        /// <summary>
        /// Use DateUtilities to get DateTime value from the SelectedDateTimeValue text entered by user
        /// </summary>
        /// <param name="parseTextDateModel">Model which contains SelectedDateTimeValue, CurrentText and DateTimeFormat values.</param>
        /// <returns>Returns a Dictionary with parse date and whether is valid input or not</returns>
        public async Task<IActionResult> ParseTextDate([FromBody] ParseTextDateModel parseTextDateModel)
        {
            // A blank format falls back to the portal's configured date-time format, and the same
            // format is used for both parsing and output.
            if (String.IsNullOrWhiteSpace(parseTextDateModel.DateTimeFormat))
                parseTextDateModel.DateTimeFormat = portalSettingsModel.GetDateTimeFormat();

            // The user's culture is used to interpret CurrentText and to format the result, but
            // not to parse SelectedDateTimeValue.
            CultureInfo culture = cultureInfoModel.GetUserCulture();

            bool isValidInput = false;

            Dictionary<string, string> dic = new Dictionary<string, string>();

            DateTime? selectedDate = null;

            try
            {
                // If SelectedDateTimeValue is empty, take Now DateTime - in user (browser) culture and date time format
                if (String.IsNullOrEmpty(parseTextDateModel.SelectedDateTimeValue))
                {
                    // With no selected value, the current time is formatted and parsed back; the
                    // default format keeps only whole seconds, so fractions of a second are
                    // dropped.
                    selectedDate = DateTime.Parse(DateUtilities.Now().ToString());
                }
                else
                {
                    // Parse SelecteDateTimeValue using user (browser) culture and date time format
                    selectedDate = DateTime.ParseExact(parseTextDateModel.SelectedDateTimeValue, parseTextDateModel.DateTimeFormat, CultureInfo.InvariantCulture);
                }

                // CurrentText is interpreted relative to selectedDate with the user's culture; the
                // result replaces selectedDate only when the out flag reports valid input, so
                // invalid text leaves the earlier value in place.
                DateTime? dt = DateUtilities.ParseTextDate(selectedDate, parseTextDateModel.CurrentText, out isValidInput, culture, parseTextDateModel.DateTimeFormat);

                if (isValidInput)
                {
                    selectedDate = dt;
                }
            }
            catch (Exception)
            {
                isValidInput = false;
            }

            // If DateTime is valid, convert it to user (browser) culture and date time format and add to dictionary
            if (selectedDate.HasValue)
            {
                string formattedDateString = String.Empty;

                // The output is written with the user's culture; for example, format "dd/MM/yyyy"
                // turns 5 March 2024 into "05/03/2024".
                formattedDateString = selectedDate.Value.ToString(parseTextDateModel.DateTimeFormat, culture);
                dic.Add("ParseDate", formattedDateString);
            }
            // If not, add empty string
            else
            {
                dic.Add("ParseDate", "");
            }


            // Both entries are strings because the dictionary maps strings to strings, so the
            // client receives "true" or "false" as text.
            if (isValidInput)
                dic.Add("IsValidInput", "true");
            else
                dic.Add("IsValidInput", "false");

            // The JSON object always has exactly two keys, ParseDate and IsValidInput.
            return Json(dic);
        }

        /// <summary>
        /// Gets display the dialog property for runtime filtering a column
        /// </summary>
        /// <param name="reportContextId">Tge supplied instance</param>
        /// <param name="columnId">The column id to filter</param>
        /// <returns>partial view with the supplied filter for the column </returns>
        public async Task<IActionResult> ShowRuntimeFilterForColumn(string reportContextId, string columnId)
        {
            var contextProviderChildNode = string.Empty;
            var _nodeModel = new TorveNor.Design.Report.Service.Comunication.ReportViewContext();
            if (reportContextId != null)
            {
                // The report service builds an edit context for the one column's runtime filter;
                // an empty result means that column has no filter editor, and the method ends with
                // an EmptyResult.
                contextProviderChildNode = reportViewService.BuildReportColumnRuntimeEditContext(userContext, reportContextId, columnId);
                if (!string.IsNullOrEmpty(contextProviderChildNode))
                {
                    // The child context is registered to get the editor id that the snapshot call
                    // needs.
                    string editorId = contextProviderService.RegisterEditor(userContext, contextProviderChildNode);

                    ContextProviderNode n = contextProviderService.GetSnapshot(userContext, editorId);

                    var model = new ContextProviderNodeModel();
                    model.EditingContextID = editorId;
                    model.ContextProviderNode = n;
                    // Built-in OK and Cancel buttons are hidden, and the view is told to label its
                    // confirm action "Filter".
                    model.HideOkCancelButtons = true;

                    // The mobile flag is forced to false here instead of being taken from the
                    // device check.
                    ViewBag.IsMobileRequest = false;
                    ViewData["OkActionName"] = "Filter";

                    return PartialView("~/Views/Action/propertygrid/propertygridview.cshtml", model);
                }
            }
            return new EmptyResult();
        }

        public async Task<IActionResult> ShowfiltersRTE(string reportContextId, string instanceId, string ShowRTEFilter, string callbackOfAdvancedDialog)
        {
            var contextProviderChildNode = string.Empty;
            if (reportContextId != null)
            {
                // pass the designtime contextid (held in reportcontext.contextid to be used to get real context
                contextProviderChildNode = reportViewService.BuildRuntimeEditContext(userContext, reportContextId);
                string editorId = contextProviderService.RegisterEditor(userContext, contextProviderChildNode);

                ContextProviderNode n = contextProviderService.GetSnapshot(userContext, editorId);

                var model = new ContextProviderNodeModel();
                model.EditingContextID = editorId;
                model.ContextProviderNode = n;
                ViewData["CallbackOfAdvancedDialog"] = callbackOfAdvancedDialog;
                // The key includes instanceId so the view can address one report instance;
                // instanceId "r1" gives "LoadReportRTEOpenClose_r1".
                ViewData["LoadReportRTEOpenClose"] = "LoadReportRTEOpenClose_" + instanceId;
                // The ShowRTEFilter text is passed through unchanged for the view.
                ViewData["ShowRTEFilter"] = ShowRTEFilter;

                ViewBag.IsMobileRequest = deviceUtilities.IsMobileOrMobileTablet();
                ViewData["OkActionName"] = "Filter";
                return PartialView("~/Views/Action/propertygrid/propertygridview.cshtml", model);
            }
            return new EmptyResult();
        }

        /// <summary>
        /// Processes the event triggered by the Import button runflow
        /// </summary>
        /// <param name="runImportActionModel">Action unique name, entity id, folder id and name of the uploaded file</param>
        /// <returns>Action Result</returns>
        public async Task<IActionResult> RunImportAction([FromBody] RunImportActionModel runImportActionModel)
        {
            // Only a RunFlowWithDataAction is accepted as the import action; any other action
            // type, or none, raises InvalidOperationException.
            BaseActionType action = folderService.GetActionByUniqueName(userContext, runImportActionModel.ActionUniqueName);
            // Set the parameters for Execute Action
            if (!(action is RunFlowWithDataAction))
            {
                throw new InvalidOperationException("'Import' action not found.");
            }

            

            // The part of FileName before the first underscore is used as the file id;
            // "abc123_data.csv" gives "abc123", and a name with no underscore is used whole.
            String[] tempFileParts = runImportActionModel.FileName.Split("_");
            string temp = tempFileParts[0];
            var file = fileReferenceService.GetFile(userContext, temp);

            // The action's existing data pairs are kept, treating null as none, and the uploaded
            // file is appended under the name "FileUpload".
            List<DataPair> runFlowData = new List<DataPair>(((RunFlowWithDataAction)action).Data ?? new DataPair[0]);
            runFlowData.Add(new DataPair() { Name = "FileUpload", OutputValue = file });
            ((RunFlowWithDataAction)action).Data = runFlowData.ToArray();

            // The action object now carries the extra data pair and is rendered through the same
            // handler lookup as any other action.
            return RunBaseActionTypeAction(action, runImportActionModel.EntityId, runImportActionModel.FolderId);
        }

        /// <summary>
        /// Method to run a base action
        /// </summary>
        /// <param name="action"></param>
        /// <param name="entityId"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public ActionResult RunBaseActionTypeAction(BaseActionType action, string entityId, string folderId = null, string pageName = null)
        {
            // This constructor overload takes no class name, and the folder and page name are set
            // afterwards; RunImportAction also renders through this method.
            MvcExecuteActionModel model = new MvcExecuteActionModel(action, entityId);

            model.FolderId = folderId;
            model.PageName = pageName;
            // Method name <Action><Separator>Handler, for example: PickDateHandler, RedirectToUrlHandler, etc.
            string handlerViewName = model.BaseActionType.MvcActionHandler != null && !String.IsNullOrEmpty(model.BaseActionType.MvcActionHandler.HandlerName)
                ? model.BaseActionType.MvcActionHandler.HandlerName
                : $"{model.BaseActionType.GetType().Name}Handler";

            // View names are static for now - e.g. for the UpdateDescription view name is "UpdateDescriptionHandler"
            return base.PartialView(handlerViewName, model);
        }

        public async Task<IActionResult> RefreshPropertyGridNode([FromBody] RefreshPropertyGridNodeModel refreshPropertyGridNode)
        {
            // PathString is split on commas without URL-decoding, unlike OpenGridPopupEditor.
            string[] path = refreshPropertyGridNode.PathString.Split(',');

            ContextProviderNode retNode = null;
            try
            {
                // Any failure while taking the partial snapshot ends the refresh with an empty
                // body instead of an error response.
                retNode = contextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), refreshPropertyGridNode.EditorID, path);
            }
            catch (Exception)
            {
                return Content("");
            }

            var model = new ContextProviderNodeModel();
            model.EditingContextID = refreshPropertyGridNode.EditorID;
            model.ContextProviderNode = retNode;
            model.Path = path;

            // Category nodes and plain property nodes have separate views, so the node's type
            // chooses which one renders.
            if (retNode.Node is TorveNor.Design.Properties.ContextCategoryNode)
                return PartialView("~/Views/Action/PropertyGrid/CategoryNodeView.cshtml", model);

            return PartialView("~/Views/Action/PropertyGrid/PropertyNodeView.cshtml", model);
        }

        public async Task<IActionResult> RefreshPropertyGrid(string editingContextId)
        {
            // Without an editing context id there is nothing to refresh, and an EmptyResult is
            // returned.
            if (!String.IsNullOrEmpty(editingContextId))
            {
                TorveNor.Design.Properties.ContextProviderNode snapshot = contextProviderService.GetSnapshot(userContext, editingContextId);

                // The nodes are rendered without OK and Cancel buttons and marked as a dynamic
                // object.
                var model = new ContextProviderNodeModel { ContextProviderNode = snapshot, EditingContextID = editingContextId, HideOkCancelButtons = true };
                ViewBag.IsDynamicObject = true;

                return PartialView("~/Views/Action/PropertyGrid/PropertyNodesView.cshtml", model);
            }
            return new EmptyResult();
        }


        /// <summary>
        /// Adds a Value to the ContextProvider for the specified item type (via the ActivityTypeConverter) 
        /// and creates the editor if needed and Opens the SmartFormEditor
        /// </summary>
        /// <param name="editorId">Editor Id</param>
        /// <param name="pathString">Path string of the editor's property node</param>
        /// <param name="itemType">Fully qualified type of the object to create and add to the list node</param>
        /// <param name="listBoxId">Id of the listbox to be added once the editor is saved</param>
        /// <returns>A SmartGridEditor View using the values supplied</returns>

        public async Task<IActionResult> AddValueAndOpenEditor(string editorId, string pathString, string itemType, string listBoxId, string callbackOfAdvancedDialog)
        {
            // The path is split on commas without URL-decoding.
            string[] path = pathString.Split(',');
            // A new value of the fully qualified itemType is added to the list at that path, and a
            // context for it is created; that context must still be registered before it can be
            // snapshotted.
            var newEditorId = contextProviderService.AddValueAndCreateContext(userContext, editorId, path, itemType);
            string editingContextId = contextProviderService.RegisterEditor(userContext, newEditorId);

            TorveNor.Design.Properties.ContextProviderNode newObjectNode = contextProviderService.GetSnapshot(userContext, editingContextId);

            var model = new ContextProviderNodeModel();
            model.EditingContextID = editingContextId;
            model.ContextProviderNode = newObjectNode;

            // The list box id is handed to the view so it knows which list box the new item
            // belongs to.
            ViewBag.listBoxId = listBoxId;
            ViewData["CallbackOfAdvancedDialog"] = callbackOfAdvancedDialog;
            // A grid is opened only when the new object has child properties; otherwise an empty
            // body is returned.
            if (model.ContextProviderNode.Children.Length > 0)
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
            else return this.Content(string.Empty);

        }

        public async Task<IActionResult> EditValueAndOpenEditor(string editorId, string pathString, int itemIndex, string callbackOfAdvancedDialog)
        {
            string[] path = pathString.Split(',');
            // Like AddValueAndOpenEditor, but it opens an existing list element at itemIndex
            // instead of adding one.
            var newEditorId = contextProviderService.CreateContextForPropertyWithIndex(userContext, editorId, path, itemIndex);
            string editingContextId = contextProviderService.RegisterEditor(userContext, newEditorId);

            TorveNor.Design.Properties.ContextProviderNode newObjectNode = contextProviderService.GetSnapshot(userContext, editingContextId);

            var model = new ContextProviderNodeModel();
            model.EditingContextID = editingContextId;
            model.ContextProviderNode = newObjectNode;
            ViewData["CallbackOfAdvancedDialog"] = callbackOfAdvancedDialog;

            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }

        public async Task<IActionResult> GetPropertyNode(string editorId, string pathString)
        {
            string[] path = pathString.Split(',');
            // The partial snapshot covers only the node at the given path in the editor's tree.
            TorveNor.Design.Properties.ContextProviderNode retNode = contextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editorId, path);

            var model = new ContextProviderNodeModel();
            model.EditingContextID = editorId;
            model.ContextProviderNode = retNode;
            model.Path = path;

            return PartialView("~/Views/Action/PropertyGrid/PropertyNodeView.cshtml", model);
        }

        public async Task<IActionResult> GetPropertyNodes(string editingContextId, string pathsString)
        {
            if (!String.IsNullOrEmpty(editingContextId))
            {
                // Several node paths arrive joined by "_||_", each comma-separated; "A,B_||_C"
                // yields the node paths [A, B] and [C].
                string[] paths = pathsString.Split(new string[] { "_||_" }, StringSplitOptions.RemoveEmptyEntries);

                List<ContextProviderNodeModel> nodeModels = new List<ContextProviderNodeModel>();

                // The nodes are matched to paths by index, so the loop relies on the service
                // returning one node per path in the same order.
                TorveNor.Design.Properties.ContextProviderNode[] nodes = contextProviderService.GetPartialSnapshots(ContextHolder.GetCurrentUserContext(), editingContextId, paths);


                for (int i = 0; i < nodes.Length; i++)
                {
                    TorveNor.Design.Properties.ContextProviderNode node = nodes[i];

                    var model = new ContextProviderNodeModel();
                    model.EditingContextID = editingContextId;
                    model.ContextProviderNode = node;
                    model.Path = paths[i].Split(',');
                    nodeModels.Add(model);
                }

                return PartialView("~/Views/Action/PropertyGrid/NodesView.cshtml", nodeModels.ToArray());
            }

            return new EmptyResult();
        }

        public async Task<IActionResult> OpenEditorWithValues(ContactInfoModel contactInfoModel)
        {
            // The contact type string chooses which part of the contact model is edited; an
            // unmatched type leaves a plain object as the value to edit.
            object objectToEdit = new object();
            switch (contactInfoModel.TypeOfContact)
            {
                case "Address":
                    objectToEdit = contactInfoModel.Address;
                    break;
                case "Phone":
                    objectToEdit = contactInfoModel.Phone;
                    break;
                case "Email":
                    objectToEdit = contactInfoModel.EmailAddress;
                    break;
                case "IM":
                    objectToEdit = contactInfoModel.IMAddress;
                    break;
                case "OtherContact":
                    objectToEdit = contactInfoModel.OtherContact;
                    break;
            }

            // The chosen value is wrapped in a DataPair named "Input" to obtain an edit context
            // from the form edit service, and that context is then registered and snapshotted.
            string editorId = formEditService.GetEditObjectContext(userContext, new DataPair() { Name = "Input", OutputValue = objectToEdit });

            string editingContextId = contextProviderService.RegisterEditor(userContext, editorId);

            TorveNor.Design.Properties.ContextProviderNode node = contextProviderService.GetSnapshot(userContext, editingContextId);

            var model = new ContextProviderNodeModel();
            model.EditingContextID = editingContextId;
            model.ContextProviderNode = node;
            ViewData["CallbackOfAdvancedDialog"] = contactInfoModel.CallbackOfAdvancedDialog;

            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }

        public ActionResult GetFileByActionId(string actionId)
        {
            if (string.IsNullOrEmpty(actionId))
                throw new ArgumentNullException("actionId");

            // actionId is split on "|!~|" with empty parts removed; it needs at least three parts,
            // the second being the entity id and the third the full type name, as in
            // "x|!~|42|!~|TorveNor.ServiceLayer.Services.Document.Document".
            var splitActionId = actionId.Split(new string[] { "|!~|" }, StringSplitOptions.RemoveEmptyEntries);
            var id = splitActionId[1];
            var type = splitActionId[2];

            // Only documents and file reference entities are handled, matched by exact full type
            // name.
            switch (type)
            {
                case "TorveNor.ServiceLayer.Services.Document.Document":
                    return GetImageForDocument(id);
                case "TorveNor.ServiceLayer.Services.FileReference.FileReferenceEntity":
                    var fileReferenceEntity = fileReferenceService.GetByID(userContext, id);
                    // For a file reference entity, the entity is looked up by id and its
                    // FileReference is streamed.
                    return GetImageByFileReference(fileReferenceEntity.FileReference);
                default:
                    // Any other type is rejected with an exception.
                    throw new Exception("not supported");
            }
        }

        public ActionResult GetImageForDocument(string documentId)
        {
            if (string.IsNullOrEmpty(documentId))
                throw new ArgumentNullException("documentId");

            // A document with no data gives an EmptyResult instead of a file.
            var fileData = documentService.GetDocumentData(userContext, documentId);
            if (fileData != null)
            {
                string fileType = fileData.FileType;
                byte[] content = fileData.Contents;

                return GetFileStream(fileType, content);
            }

            return new EmptyResult();

        }

        public ActionResult GetAssignments(string folderId, string isCurrent, string stateName)
        {
            if (string.IsNullOrEmpty(folderId))
                throw new ArgumentNullException("folderId");

            if (string.IsNullOrEmpty(stateName))
                throw new ArgumentNullException("stateName");

            // Only the exact lowercase string "true" counts as current; "True" or null select the
            // all-assignments branch.
            var current = isCurrent == "true";

            List<AssignmentResult> assignmentResults = new List<AssignmentResult>();

            // If we're on this state, we want only the assignments that are actually within that state. The assignment service itself gets this.
            if (current)
            {
                assignmentResults =
                AssignmentHelper.GetCurrentAssignments(
                    assignmentService.GetAssignmentsInFolderByAssignmentState(userContext, folderId, stateName));
            }
            // If we're looking at a previous state, we're going to want to get ALL assignments regardless of the name of the state,
            // since we have no real way to know where each assignment was "fulfilled", unless we want to add extra backend.
            // We go through the "highest" count of data but is all within summary methods anyways.
            else
            {
                assignmentResults = AssignmentHelper.GetAllAssignments(folderService.GetFolderEntitySummaries(userContext, folderId));
            }

            return Json(assignmentResults);
        }


        public ActionResult GetFileStream(string fileType, byte[] content)
        {
            // The content type is resolved through the document type registered for the extension;
            // an unknown extension gives an EmptyResult.
            var documentType = documentService.GetDocumentTypeByExtension(userContext, fileType);
            if (documentType != null)
            {
                // A null MIME type falls back to application/octet-stream, and range processing
                // lets clients request parts of the content.
                return new FileContentResult(content, TorveNor.ServiceLayer.Services.Document.DocumentType.GetMimeType(documentType.Extension) ?? "application/octet-stream") { EnableRangeProcessing = true };
            }

            return new EmptyResult();
        }

        /// <summary>
        /// 108000 seconds is 30 hours of private client-side caching, with responses varied by the
        /// "imageId" request header.
        /// </summary>
        [ResponseCache(Duration = 108000, Location = ResponseCacheLocation.Client, VaryByHeader = "imageId")]
        public ActionResult GetStoredImageById(string imageId)
        {
            try
            {
                // The stored image is read under a new SystemUserContext rather than the
                // requesting user's context.
                using (var stream = new System.IO.MemoryStream(imageService.GetStoredImageById(new SystemUserContext(), imageId)))
                {
                    var image = Image.FromStream(stream);
                    return new RalroRel.Models.ImageResult(image, image.Width, image.Height);
                }
            }
            catch (Exception)
            {
                return new EmptyResult();
            }
        }

        private ActionResult GetImageByFileReference(TorveNor.ServiceLayer.Services.FileReference.FileReference fileReference)
        {
            var fileData = fileReferenceService.GetFileDataWithPath(userContext, fileReference.Id);

            // The file data is converted to its client form before its type and contents are used.
            FileDataHelper.ConvertToClient(fileData);

            return GetFileStream(fileData.FileType, fileData.Contents);
        }

        public ActionResult DisplayServiceDataTypeProperties(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                throw new ArgumentNullException("typeName");

            // The service returns the data types used by the named service type, and the model
            // wraps them for the view.
            var model = new DisplayServiceDataTypePropertiesModel(serviceInformationService.GetServiceUsedDataTypes(userContext, typeName));

            return PartialView("~/Views/Action/DisplayServiceDataTypeProperties.cshtml", model);
        }

        public ActionResult EditDataStructure(string sessionId)
        {
            // The service hands back an editor id that is passed directly to GetSnapshot, with no
            // RegisterEditor step in this method.
            string id = dataStructureService.GetDataStructureEditorId(userContext, sessionId);

            ContextProviderNode node = contextProviderService.GetSnapshot(userContext, id);

            // Validation issues for the whole session are attached to the snapshot's root node so
            // the grid can show them; a null result leaves the node unchanged.
            var validationIssues = dataStructureService.CheckDataStructureValidationIssues(userContext, sessionId);
            if (validationIssues != null)
            {
                node.ValidationIssues = validationIssues.Issues;
            }

            var model = new ContextProviderNodeModel { EditingContextID = id, ContextProviderNode = node };

            ViewBag.IsMobileRequest = deviceUtilities.IsMobileOrMobileTablet();
            ViewBag.IsDynamicObject = true;
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);

        }

        public ActionResult EditDataMember(string sessionId, string id)
        {
            // The editor id is for the member identified by id within the session.
            string editorId = dataStructureService.GetEditorIdForMember(userContext, sessionId, id);
            ContextProviderNode node = contextProviderService.GetSnapshot(userContext, editorId);

            // The issues checked here belong to the whole data structure session, not only to the
            // member being edited.
            var validationIssues = dataStructureService.CheckDataStructureValidationIssues(userContext, sessionId);
            if (validationIssues != null)
            {
                node.ValidationIssues = validationIssues.Issues;
            }
            var model = new ContextProviderNodeModel();
            model.EditingContextID = editorId;
            model.ContextProviderNode = node;
            ViewBag.IsMobileRequest = deviceUtilities.IsMobileOrMobileTablet();
            ViewBag.IsDynamicObject = true;
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }

        public ActionResult DataMemberQuickAdd(bool isEnumDataType)
        {
            // The quick-add context depends on whether the data type is an enum, and it must be
            // registered before it can be snapshotted.
            string editor = dataStructureService.GetEditContextForQuickAdd(userContext, isEnumDataType);
            string editorId = contextProviderService.RegisterEditor(userContext, editor);

            TorveNor.Design.Properties.ContextProviderNode node = contextProviderService.GetSnapshot(userContext, editorId);

            var model = new ContextProviderNodeModel();
            model.EditingContextID = editorId;
            model.ContextProviderNode = node;

            ViewBag.IsMobileRequest = deviceUtilities.IsMobileOrMobileTablet();
            ViewBag.IsDynamicObject = true;
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }


        public ActionResult LoadDataStructureEditor(string entityid, string entityType)
        {
            // An edit session for the defined data structure is opened, and its session value
            // drives the editor view.
            TorveNor.Design.DataStructure.DataStructureSessionValue sessionInfo = dataStructureService.EditDefinedDataStructureByName(userContext, entityid, entityType);
            return PartialView("~/Views/Action/DataStructureEditor/DataStructureEditor.cshtml", sessionInfo);
        }

        public ActionResult SystemInformation()
        {
            // A fresh SystemInformationPart is wrapped in the typed model with null as the second
            // argument, and the user context is set on the model afterwards.
            var model = new RalroRel.Overrides.TypedSilverlightComponentModel<Welnotec.Components.Page.SystemInformationPart>(new Welnotec.Components.Page.SystemInformationPart(), null);

            model.UserContext = userContext;
            ViewBag.IsSystemInformationPopup = true;

            return PartialView("~/Views/Shared/Components/DisplayComponent/SystemInformationPartView.cshtml", model);
        }

        /// <summary>
        /// Runs actions for mobile
        /// </summary>
        /// <param name="model">Model received from dynamic screens</param>
        /// <returns>Redirect to home in case running action failed, otherwise the partial view from corresponding action type view component</returns>
        public ActionResult RunActionMobile([FromBody] ActionDetailsModel model)
        {
            // A missing body or missing ParamsPair redirects to Home/Index instead of running the
            // action.
            if (model == null || model.ParamsPair == null)
                return this.RedirectToAction("Index", "Home");

            return this.ViewComponent(typeof(RalroRel.ViewComponents.RunMobileActionViewComponent), new { actionDetailsModel = model });
        }

        /// <summary>
        /// fieldName is parsed into these values by name, and the numbers are fixed so that numeric
        /// strings map to the same members.
        /// </summary>
        public enum DataMemberFieldType
        {
            RelationshipName = 0,
            RelatedToDataType = 1,
            IsList = 2,
        }

        public ActionResult SetDataMemberValue(string path, string fieldName, string value, string id, bool isComplexType)
        {
            // A null value becomes empty so that the service setters never receive null.
            if (value == null)
            {
                value = string.Empty;
            }
            // Enum.Parse is case-sensitive here and throws on unknown names; numeric text also
            // parses, so "2" gives IsList and an undefined number such as "7" falls through to the
            // default case.
            DataMemberFieldType type =
                (DataMemberFieldType)
                    Enum.Parse(typeof(DataMemberFieldType), fieldName);

            TorveNor.Design.DataStructure.DataMemberSessionValue sessionInfo = null;
            switch (type)
            {
                case DataMemberFieldType.RelationshipName:
                    sessionInfo = dataStructureService.SetDataMemberName(userContext, path, id, value);
                    break;
                case DataMemberFieldType.RelatedToDataType:
                    // A related type marked as complex goes to a separate service setter from a
                    // simple type.
                    if (!isComplexType)
                    {
                        sessionInfo = dataStructureService.SetDataMemberType(userContext, path, id, value);
                    }
                    else
                    {
                        sessionInfo = dataStructureService.SetDataMemberComplexType(userContext, path, id, value);
                    }
                    break;
                case DataMemberFieldType.IsList:
                    // bool.Parse accepts "true" or "false" in any letter case; the empty string
                    // produced from a null value throws.
                    sessionInfo = dataStructureService.SetDataMemberIsList(userContext, path, id, bool.Parse(value));
                    break;
                default:
                    throw new Exception();
            }

            // The updated member session value is returned as JSON.
            return Json(sessionInfo);
        }

        public ActionResult CheckDataMemberValidationIssues(string sessionId, string id)
        {
            // Issues are returned as JSON for the single member identified by id.
            var nodeIssues = dataStructureService.CheckDataMemberValidationIssues(userContext, sessionId, id);
            return Json(nodeIssues);
        }

        public ActionResult CommitDataStructureEditSession(string sessionId)
        {
            // Commits the session's changes; the empty result means the client relies on the
            // status code alone.
            dataStructureService.CommitDataStructureEditSession(userContext, sessionId);
            return new EmptyResult();
        }
        public ActionResult LoadDataStructureCreator(string entityid, string entityType)
        {
            // Creation opens a session for a new data structure and reuses the editor view used by
            // LoadDataStructureEditor.
            TorveNor.Design.DataStructure.DataStructureSessionValue sessionInfo = dataStructureService.CreateDefinedDataStructure(userContext, entityid, entityType);
            return PartialView("~/Views/Action/DataStructureEditor/DataStructureEditor.cshtml", sessionInfo);
        }
        public ActionResult ProcessMultiConfirmGoToFolderAction(string entityInfo)
        {
            // entityInfo is required and holds a JSON array of EntityAction.
            if (String.IsNullOrEmpty(entityInfo))
                throw new ArgumentNullException("entityInfo");

            var entities = JsonConvert.DeserializeObject<EntityAction[]>(entityInfo);

            commonActionService.ProcessMultiConfirmGoToFolderAction(ContextHolder.GetCurrentUserContext(), entities);

            return new EmptyResult();
        }

        public ActionResult AddEditDimension(string componentId, string editorId, string height)
        {
            // Without an editor id the dialog is not rendered, and an empty body is returned.
            if (editorId == null)
            {
                return Content("");
            }

            TorveNor.Design.Properties.ContextProviderNode rootNode = contextProviderService.GetSnapshot(userContext, editorId);

            var model = new ContextProviderNodeModel();
            model.EditingContextID = editorId;
            model.ContextProviderNode = rootNode;

            ViewBag.componentId = componentId;

            // The height text is converted with the current culture, and a null value converts to
            // 0.
            ViewBag.Height = Convert.ToDouble(height);
            return PartialView("~/Views/Action/AddAndEditDimensionHandler.cshtml", model);
        }

        public ActionResult ImportFile([FromBody] ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.ImportEntitiesActionModel importEntitiesActionModel)
        {
            // The "qqfile" query value and a request body are both required; their absence raises
            // an exception.
            if (string.IsNullOrEmpty(this.Request.Query["qqfile"]) || this.Request.Body == null)
                throw new Exception("No file to upload");

            if (importEntitiesActionModel == null)
                return Content("");

            byte[] fileData;
            using (var ms = new System.IO.MemoryStream())
            {
                // The remaining request body is read as raw bytes into memory.
                this.Request.Body.CopyTo(ms);
                fileData = ms.ToArray();
            }

            var fileName = this.Request.Query["qqfile"].ToString().Remove(0);

            // The bytes are added to the model's filesToImport list under the "qqfile" name
            // exactly as it appears in the query.
            importEntitiesActionModel.filesToImport.Add(new FileData(this.Request.Query["qqfile"], fileData));

            return new EmptyResult();
        }

        public ActionResult UploadImportedFile(
            [FromBody] ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.ImportEntitiesActionModel importEntitiesActionModel,
            [FromServices] TorveNor.ServiceLayer.Services.ImportExport.ImportExportService importExportService)
        {
            if (importEntitiesActionModel == null)
                return Content("");

            // The import option defaults to importing into the current folder when the parent is
            // missing, and two exact label strings select the other options; any other text keeps
            // the default.
            TorveNor.ServiceLayer.Services.ImportExport.ImportOptions selectedOption = TorveNor.ServiceLayer.Services.ImportExport.ImportOptions.ImportInCurrentFolderIfParentMissing;

            if (importEntitiesActionModel.SelectedOption == "Import all here (No Folder Hierarchy will be created)")
                selectedOption = TorveNor.ServiceLayer.Services.ImportExport.ImportOptions.ImportAllInCurrentFolder;
            else if (importEntitiesActionModel.SelectedOption == "Import any with Parent Folder Missing as Root Folder")
                selectedOption = TorveNor.ServiceLayer.Services.ImportExport.ImportOptions.ImportInRootFolderIfParentMissing;

            // All collected files are imported together into the model's folder with the chosen
            // option.
            var result = importExportService.Import(ContextHolder.GetCurrentUserContext(), importEntitiesActionModel.filesToImport.ToArray(), importEntitiesActionModel.FolderId, selectedOption);
            return Json(result);
        }

        /// <summary>
        /// The same 30-hour client cache, varied by the "imageId" header, as GetStoredImageById.
        /// </summary>
        [ResponseCache(Duration = 108000, Location = ResponseCacheLocation.Client, VaryByHeader = "imageId")]
        public RalroRel.Models.ImageResult LoadImageControlImage(string id)
        {
            try
            {
                using (var stream = new System.IO.MemoryStream(imageCache.GetValue(id)))
                {
                    var image = Image.FromStream(stream);
                    // The cache entry is removed once decoded, so a second request for the same id
                    // fails unless the browser serves it from its own cache.
                    imageCache.RemoveImage(id);
                    return new RalroRel.Models.ImageResult(image, image.Width, image.Height);
                }
            }
            catch (Exception e)
            {
                // The error is logged with the id and then rethrown, so the client gets an error
                // response rather than the empty result used by GetStoredImageById.
                new TorveNor.Log("ImageCache").Error(e, "Error loading image by Id: " + id);
                throw;
            }
        }

        public RalroRel.Models.ImageResult LoadReportImageById(string id)
        {
            try
            {
                var data = reportViewService.GetImageDataById(userContext, id);
                // Missing image data returns null instead of an image result.
                if (data == null) return null;

                using (var stream = new System.IO.MemoryStream(data))
                {
                    var image = Image.FromStream(stream);
                    return new RalroRel.Models.ImageResult(image, image.Width, image.Height);
                }
            }
            catch (Exception e)
            {
                new TorveNor.Log("ImageCache").Error(e, "Error loading image by Id: " + id);
                throw;
            }
        }

        public RalroRel.Models.ImageResult GetImageForEntity(string entityId, string typeName, TorveNor.ServiceLayer.EntityImageType imageType)
        {
            // The entity's image of the requested kind is resolved by type name and id, then
            // loaded with the current request and the entity id.
            var entityImage = folderService.GetImageForAnyEntity(userContext, typeName, entityId, imageType);

            return new RalroRel.Models.ImageResult(imageInfoExtension.LoadImage(Request, entityImage, entityId));
        }



        public RalroRel.Models.ImageResult GetElementTypeIcon(ElementType elementType, int width, int height, string color)
        {
            // Stored images are fetched already resized and recoloured by the image service; any
            // other icon kind is loaded through imageInfoExtension, keyed by the element type's
            // name.
            var elementTypeIcon = configurationStorageService.GetElementTypeIcon(userContext, elementType);

            if (elementTypeIcon.ImageType == TorveNor.ServiceLayer.Services.Image.ImageInfoType.StoredImage)
            {
                return new RalroRel.Models.ImageResult(imageService.GetStoredImageByIdWithSizeAndColor(userContext, elementTypeIcon.ImageId, width, height, color));
            }

            return new RalroRel.Models.ImageResult(imageInfoExtension.LoadImage(Request, elementTypeIcon, elementType.ToString()));
        }

        /// <summary>
        /// Gets the items of a folder timeline
        /// </summary>
        /// <param name="model">Folder timeline model</param>
        /// <returns>Timeline result as view component</returns>
        public ActionResult GetFoldertimelineItems([FromBody] FolderTimelineModel model)
        {
            // The request body model is forwarded to the view component's Invoke parameter named
            // model.
            return this.ViewComponent(typeof(RalroRel.ViewComponents.FolderTimeLineItemsViewComponent),
                new { model });

        }

        public ActionResult ProcessMultiIntAction(string entityInfo, string answer)
        {
            // Both arguments are required; the answer must be integer text, because
            // Convert.ToInt32 throws on anything else, while "3" gives 3.
            if (string.IsNullOrEmpty(entityInfo))
                throw new ArgumentNullException("entityInfo");

            if (string.IsNullOrEmpty(answer))
                throw new ArgumentNullException("answer");

            var answerValue = Convert.ToInt32(answer);

            // The same integer answer is applied to every entity in the JSON array.
            var entities = JsonConvert.DeserializeObject<EntityAction[]>(entityInfo);
            commonActionService.ProcessMultiIntAction(ContextHolder.GetCurrentUserContext(), entities, answerValue);

            return new EmptyResult();
        }

        public ActionResult PickAccounts([FromServices] TorveNor.ServiceLayer.Services.Accounts.AccountService accountService, [FromBody] PickAccountModel pickAccount)
        {
            var accounts = new List<TorveNor.ServiceLayer.Services.Accounts.Account>();

            var accountEmails = new List<string>();
            if (!String.IsNullOrWhiteSpace(pickAccount.GetAllListAccounts))
                accountEmails = pickAccount.GetAllListAccounts.Split(',').ToList();

            foreach (var accountEmail in accountEmails)
            {
                // Each account is fetched by email, and the result is added in list order whatever
                // the lookup returns.
                var account = accountService.GetByEmail(ContextHolder.GetCurrentUserContext(), accountEmail);
                accounts.Add(account);
            }

            // The accounts are applied by the named action to one entity; an empty list passes an
            // empty array.
            commonActionService.PickAccounts(ContextHolder.GetCurrentUserContext(), pickAccount.ActionUniqueName, pickAccount.EntityId, accounts.ToArray());
            return new EmptyResult();
        }

        public ActionResult PickGroups([FromBody] PickGroupsModel pickGroupsModel)
        {
            var groups = new List<TorveNor.ServiceLayer.Services.Accounts.Group>();
            
            // GroupIds holds group names, and each one is resolved with GetByGroupName; a missing
            // or empty array leaves the group list empty.
            if (pickGroupsModel != null && pickGroupsModel.GroupIds != null && pickGroupsModel.GroupIds.Length > 0)
            {
                foreach (string groupName in pickGroupsModel.GroupIds)
                {
                    var distGroup = groupService.GetByGroupName(ContextHolder.GetCurrentUserContext(), groupName);
                    groups.Add(distGroup);
                }
            }

            // The picked groups are applied by the named action to the single entity.
            commonActionService.PickGroups(ContextHolder.GetCurrentUserContext(), pickGroupsModel.ActionUniqueName, pickGroupsModel.EntityId, groups.ToArray());
            return new EmptyResult();
        }

        public ActionResult MultiPickGroups([FromBody] PickGroupsModel pickGroupsModel)
        {
            // A null body does nothing and still returns an empty result.
            if (pickGroupsModel != null)
            {
                // EntityInfo is a JSON array of EntityAction, and the same groups are applied to
                // every entity in it.
                EntityAction[] entities = JsonConvert.DeserializeObject<EntityAction[]>(pickGroupsModel.EntityInfo);

                var groups = new List<TorveNor.ServiceLayer.Services.Accounts.Group>();

                if (pickGroupsModel.GroupIds != null && pickGroupsModel.GroupIds.Length > 0)
                {
                    foreach (string groupName in pickGroupsModel.GroupIds)
                    {
                        var distGroup = groupService.GetByGroupName(ContextHolder.GetCurrentUserContext(), groupName);
                        groups.Add(distGroup);
                    }
                }

                commonActionService.MultiPickGroups(ContextHolder.GetCurrentUserContext(), entities, groups.ToArray());
            }
            return new EmptyResult();
        }
    }
}
