/*
 * Serves the HTTP endpoints behind image display, file download, entity import and data-structure
 * editing. Entity import is a three-call sequence keyed by a control instance id. ImportFile is
 * called once per uploaded file and adds it to the cached ImportEntitiesActionModel.
 * UploadImportedFile then imports everything collected so far, and
 * ClearServerImportEntitiesActionData drops the cached entry. Image endpoints decode bytes into a
 * System.Drawing image wrapped in an ImageResult. File endpoints send raw bytes through
 * GetFileStream, which picks the MIME type from the file extension. The two edit endpoints
 * register a property-grid editor and return its snapshot.
 */
using ZalvoVia.Mvc.Host.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Forms;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities.Rendering;
using System.Web.UI;
using System.Reflection;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using ZalvoVia.Mvc.Host.Models.Tree;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ServerInformation;
using Newtonsoft.Json.Converters;
using Welnotec.Components.Page;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public partial class ActionController : DecisionsController
    {
        public ActionResult SystemInformation()
        {
            // The component model carries the current user context, and the ViewBag flag tells the
            // shared view it is rendering inside a popup.
            var systemInformationPart = new SystemInformationPart();
            var model = new TypedSilverlightComponentModel<SystemInformationPart>(systemInformationPart, null);
            model.UserContext = ContextHolder.GetCurrentUserContext();

            ViewBag.IsSystemInformationPopup = true;

            return PartialView("~/Areas/HtmlPage/Views/Page/SystemInformationPartView.cshtml", model);
        }

        public ActionResult ImportFile(string controlInstanceId)
        {
            // The file name comes from the "qqfile" field and the file bytes come from the raw
            // request body, so both must be present.
            if(Request["qqfile"] == null || Request.InputStream == null) throw new Exception("No file to upload");

            // If the cached control data is not an import model, the client gets an empty string
            // instead of its instance id back.
            var controlData = ControlDataCache.GetControlData(controlInstanceId);
            ImportEntitiesActionModel importEntitiesActionModel = controlData.Model as ImportEntitiesActionModel;
            if (importEntitiesActionModel == null)
            {
                return Content("");
            }

            byte[] fileValue;
            using (var ms = new MemoryStream())
            {
                // The whole request body is buffered in memory before it is stored, so the full
                // upload is held at once.
                Request.InputStream.CopyTo(ms);
                fileValue = ms.ToArray();
            }

            Request["qqfile"].Remove(0);
            // Files accumulate on the cached model, so several calls for the same instance build
            // up one batch for UploadImportedFile.
            importEntitiesActionModel.filesToImport.Add(new FileData(Request["qqfile"], fileValue));

            return Content(controlInstanceId);
        }

        public ActionResult UploadImportedFile(string controlInstanceId, string selectedOption)
        {
            var controlData = ControlDataCache.GetControlData(controlInstanceId);
            ImportEntitiesActionModel importEntitiesActionModel = controlData.Model as ImportEntitiesActionModel;
            if (importEntitiesActionModel == null)
            {
                return Content("");
            }

            // The option is matched by exact text. Any other text, null included, keeps
            // ImportOptions.Default.
            ImportOptions importOption = ImportOptions.Default;
            if (selectedOption == "Import all here (No Folder Hierarchy will be created)")
            {
                importOption = ImportOptions.HoistAll;
            }
            else if (selectedOption == "Import any with Parent Folder Missing as Root Folder")
            {
                importOption = ImportOptions.FolderMissingHoist;
            }

            // Every file collected by ImportFile is sent together into the folder held by the
            // model's ExecuteActionModel. The list is not emptied here.
            var importResult = ServiceHolder.ImportExportService.Import(ContextHolder.GetCurrentUserContext(),
              importEntitiesActionModel.filesToImport.ToArray(),
              importEntitiesActionModel.ExecuteActionModel.FolderId,
              importOption);

            return Json(importResult);
        }

        public void ClearServerImportEntitiesActionData(string controlInstanceId)
        {
            // Removing the cache entry discards the collected files and the model, so later
            // ImportFile or UploadImportedFile calls for this id will not find it.
            ControlDataCache.Remove(controlInstanceId);
        }

        public ActionResult LoadGradientPanelExampleGradients(string parentInstanceId, string instanceId)
        {
            GradientDialogModel gradientDialogModel = new GradientDialogModel(instanceId, parentInstanceId);
            return PartialView("~/Views/Action/PropertyGrid/GradientDialogView.cshtml", gradientDialogModel);
        }

        public JsonResult LoadThemeDataInJS()
        {
            string name = String.Empty;
            // The name starts empty and is passed by reference, so the cache may fill it in. Only
            // gradients, colors and brushes are copied for the client.
            ThemeData themeData = ServerCache.GetUserThemeData(ref name, false);
            ThemeDataForJs themeDataForJs = new ThemeDataForJs();
            themeDataForJs.ThemeGradients = themeData.Gradients;
            themeDataForJs.ThemeColors = themeData.Colors;
            themeDataForJs.ThemeBrushes = themeData.Brushes;

            return Json(themeDataForJs);
        }

        public ActionResult LoadBrushTree(string filter)
        {
            var root = new ThemeNodeModel("Root");

            string name = string.Empty;
            ThemeData themeInfo = ServerCache.GetUserThemeData(ref name);

            // A blank or whitespace filter is turned into an empty string, which the query below
            // treats as "no filter".
            if (String.IsNullOrWhiteSpace(filter))
            {
                filter = "";
            }

            // Brushes are grouped by Category, then by Control within each category, and kept only
            // when the control name starts with the filter, ignoring case. They are then regrouped
            // by category. For example, filter "but" keeps controls "Button" and "ButtonBar" but
            // drops "TextBox".
            var query = themeInfo.Brushes.GroupBy(themeBrush=> { return themeBrush.Category; })
                                         .SelectMany(level1 => { return level1.GroupBy(themeBrush => { return themeBrush.Control; }); }, (level1, level2) => new { level1, level2 })
                                         .Where(a => String.IsNullOrEmpty(filter) || a.level2.Key.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase))
                                         .GroupBy(a => a.level1.Key, a => a.level2);

            foreach (var item in query)
            {
                // A dotted category becomes nested nodes. "Forms.Inputs" yields Root > Forms >
                // Inputs, and GetChildren reuses existing nodes so categories with a shared prefix
                // share branches.
                var hierarchy = item.Key.Split('.');
                var currentLevel = root;
                foreach (var x in hierarchy)
                {
                    ThemeNodeModel next = currentLevel.GetChildren(x);
                    if (next == null)
                    {
                        next = new CategoryTreeNodeModel(x);
                        currentLevel.AddChildren(next);
                    }
                    currentLevel = next;
                }
                // Each surviving control becomes a leaf under the deepest category node, and it
                // carries the full dotted category as well.
                foreach (var themeBrush in item)
                {
                    var controlNode = new ControlTreeNodeModel(themeBrush.Key, item.Key);
                    currentLevel.AddChildren(controlNode);
                }
            }
            ActionResult render = PartialView("~/Views/Action/PropertyGrid/BrushTree.cshtml", root);
            return render;
        }

        /// <summary>
        /// The client caches the response per id for 108000 seconds, which is 30 hours.
        /// </summary>
        [OutputCache(VaryByParam = "id", Duration = 108000, Location = OutputCacheLocation.Client)] 
        public ImageResult LoadImageControlImage(string id)
        {
            try
            {
                // The bytes come from ImagesCache, and the entry is removed right after decoding.
                // Repeat requests for the same id are expected to be answered by the client cache.
                using (var ms = new MemoryStream(ImagesCache.GetValue(id)))

                {
                    var image = Image.FromStream(ms);
                    ImagesCache.RemoveImage(id);
                    return new ImageResult(image, image.Width, image.Height);
                }
            }
            catch (Exception e)
            {
                // Failures are logged together with the id and then rethrown, so the caller still
                // sees the error.
                new TorveNor.Log("ImageCache").Error(e, "Error loading image by Id: " + id);
                throw;
            }
        }

        public ImageResult LoadReportImageById(string id)
        {
            try
            {
                var bytes = ServiceHolder.ReportViewService.GetImageDataById(ContextHolder.GetCurrentUserContext(), id);
                // A missing image yields a null result rather than an error.
                if (bytes == null) return null;

                using (var ms = new MemoryStream(bytes))
                {
                    var image = Image.FromStream(ms);
                    return new ImageResult(image, image.Width, image.Height);
                }
            }
            catch (Exception e)
            {
                new TorveNor.Log("ImageCache").Error(e, "Error loading image by Id: " + id);
                throw;
            }
        }

        /// <summary>
        /// The gets the configured image for an entity (e.g. Get the image for a module, document element, etc.)
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="typeName">The type of the entity</param>
        /// <param name="imageType">The type of image (state image, etc.)</param>
        [OutputCache(VaryByParam = "entityId", Duration = 108000, Location = OutputCacheLocation.Client)]
        public ImageResult GetImageForEntity(string entityId, string typeName, EntityImageType imageType)
        {
            // The entity's image info is turned into a URL, and the image is fetched over HTTP by
            // the server itself.
            var imageInfo = ServiceHolder.FolderService.GetImageForAnyEntity(ContextHolder.GetCurrentUserContext(),
                typeName, entityId, imageType);
            var imageUrl = HtmlHelperExtensions.GetImage(imageInfo, entityId);
            WebClient w = new WebClient();

            if(!imageUrl.StartsWith("http:") && !imageUrl.StartsWith("https:"))
                imageUrl = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, imageUrl);

            var bytes = w.DownloadData(imageUrl);

            var ms = new MemoryStream(bytes);
            var image = Image.FromStream(ms);
            return new ImageResult(image, image.Width, image.Height);
        }

        /// <summary>
        /// Returns an image stored in the database.
        /// </summary>
        /// <param name="imageId">ID of image being acquired</param>
        /// <returns>ImageResult of image</returns>
        [OutputCache(VaryByParam = "imageId", Duration = 108000, Location = OutputCacheLocation.Client)]
        public ActionResult GetStoredImageById(string imageId)
        {
            try
            {
                // Any failure, including a missing or undecodable image, turns into an empty
                // response instead of an error.
                var bytes = ServiceHolder.ImageService.GetStoredImageById(ContextHolder.GetCurrentUserContext(), imageId);

                using (var ms = new MemoryStream(bytes))
                {
                    var image = Image.FromStream(ms);
                    return new ImageResult(image, image.Width, image.Height);
                }
            }
            catch (Exception)
            {
                return new EmptyResult();
            }
        }

        /// <summary>
        /// Gets the file from the server.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns></returns>
        public ActionResult GetImage(string fileName)
        {
            // The result is null when no file data is found for the name.
            FileData fileData = FileDataHelper.GetFileData(fileName);
            if(fileData != null)
            {
                return GetFileStream(fileData.FileType, fileData.Contents);
            }
            return null;
        }

        public ActionResult GetFileStream(string fileType, byte[] content)
        {
            // The MIME type comes from looking up the extension. An unknown extension returns
            // null, which MVC treats as an empty response.
            DocumentType docType = ServiceHolder.DocumentService.GetDocumentTypeByExtension(UserContextHolder.GetCurrentUserContext(), fileType);
            if(docType != null)
            {
                return new FileContentResult(content, docType.MIMEType);
            }
            return null;
        }

        /// <summary>
        /// method that gets the file reference so image component can do a get request.
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public ActionResult GetImageForFileReference(string strFileName)
        {
            // The file reference is stored in session under the file name and cast directly.
            FileReference fileReference = (FileReference)FileHolder.GetFromSession(strFileName);
            return GetImageByFileReference(fileReference);
        }

        private ActionResult GetImageByFileReference(FileReference fileReference)
        {
            FileReferenceServiceClient fileReferenceService = ServiceHolder.FileReferenceService;
            // The file is fetched in chunks of up to 50000 bytes. For size 120000, the reads are
            // (0,50000), (50000,50000) and (100000,20000), because totalSize drops to 20000 and
            // shrinks the last chunk. For a size under 50000 there is a single read, and for size
            // 0 there are none, which leaves fileType empty.
            int chunkSize = 50000;
            int intStart = 0;
            int totalSize = fileReference.Size;
            if (chunkSize > fileReference.Size)
            {
                chunkSize = fileReference.Size;
            }
            var bytes = new List<byte>();
            String fileType = string.Empty;

            for (int currentStart = intStart; currentStart < fileReference.Size; currentStart += chunkSize)
            {
                if (totalSize < chunkSize)
                {
                    chunkSize = totalSize;
                }

                FileData fileData = fileReferenceService.GetData(ContextHolder.GetCurrentUserContext(), fileReference, currentStart, chunkSize);
                if(fileData != null)
                {
                    bytes.AddRange(fileData.Contents);
                }
                totalSize -= chunkSize;

                // The file type is taken from the first chunk that supplies one.
                if(string.IsNullOrEmpty(fileType))
                {
                    fileType = fileData.FileType;
                }
            }

            
            return GetFileStream(fileType, bytes.ToArray());
        }

        public ActionResult GetImageForDocument(string documentId)
        {
            DocumentServiceClient documentService = ServiceHolder.DocumentService;
            FileData fileData = documentService.GetDocumentData(ContextHolder.GetCurrentUserContext(), documentId);
            if(fileData != null)
            {
                string fileType = fileData.FileType;
                byte[] content = fileData.Contents;

                return GetFileStream(fileType, content);
            }
            return null;
        }

        /// <summary>
        /// Gets the image of a document or file reference entity from an action id made of "|!~|"-separated parts.
        /// </summary>
        /// <param name="actionId"></param>
        /// <returns></returns>
        public ActionResult GetFileByActionId(string actionId)
        {
            // The id is the second piece and the type name the third. Because empty entries are
            // dropped, "a|!~|42|!~|T" gives id "42" and type "T". Fewer than three pieces makes
            // the indexing throw.
            string[] pieces = actionId.Split(new string[] { "|!~|" }, StringSplitOptions.RemoveEmptyEntries);
            string id = pieces[1];
            string type = pieces[2];
            switch (type)
            {
                case "TorveNor.ServiceLayer.Services.Document.Document":
                    return GetImageForDocument(id);
                case "TorveNor.ServiceLayer.Services.FileReference.FileReferenceEntity":
                    // A file-reference entity is loaded by id and its content is then read with
                    // the same chunked fetch.
                    FileReferenceEntity fileRefEntity = ServiceHolder.FileReferenceService.GetByID(UserContextHolder.GetCurrentUserContext(), id);
                    return GetImageByFileReference(fileRefEntity.FileReference);
                default:
                    throw new Exception("not supported");
            }
        }

        public ActionResult GetDocumentForDocumentViewer(string filePath, string fileType)
        {
            // The MIME type falls back to application/octet-stream when the extension is unknown
            // or has a blank type. A file with no bytes gets a plain text message instead.
            byte[] fileBytes = FileDataHelper.ReadFile(filePath);
            if (fileBytes != null)
            {
                string mimeType = "application/octet-stream";
                DocumentType docType = ServiceHolder.DocumentService.GetDocumentTypeByExtension(UserContextHolder.GetCurrentUserContext(), fileType);
                if (docType != null && !string.IsNullOrEmpty(docType.MIMEType))
                {
                    mimeType = docType.MIMEType;
                }
                return new FileContentResult(fileBytes, mimeType);
            }
            return Content("File has no content");
        }

        /// <summary>
        /// Opens the data structure session for editing in the property grid.
        /// </summary>
        /// <param name="sessionId">The data structure session id</param>
        /// <returns></returns>
        public ActionResult EditDataStructure(string sessionId)
        {
            //This should create an editing context provider node for the data structure node.
            string contextProviderId = ServiceHolder.DataStructureService.GetDataStructureEditContext(ContextHolder.GetCurrentUserContext(), sessionId);
            // The editor must be registered first, because the snapshot is requested by the
            // editing context id that registration returns.
            string editingContextId = ServiceHolder.ContextProviderService.RegisterEditor(ContextHolder.GetCurrentUserContext(), contextProviderId);
            ContextProviderNode cpn = ServiceHolder.ContextProviderService.GetSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId);

            // Validation issues for the session are attached to the snapshot, but only when
            // session info comes back.
            DataStructureSessionInfo sessInfo = ServiceHolder.DataStructureService.CheckDataStructureValidationIssues(ContextHolder.GetCurrentUserContext(), sessionId);
            if(sessInfo != null)
                cpn.ValidationIssues = sessInfo.Issues;
            var cpnModel = new ContextProviderNodeModel
            {
                EditingContextID = editingContextId,
                ContextProviderNode = cpn
            };
            
            // The controller's mobile flag and the dynamic-object flag tell the shared property
            // grid view how to render.
            ViewBag.IsMobileRequest = isMobileRequest;
            ViewBag.IsDynamicObject = true;

            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", cpnModel);
        }

        /// <summary>
        /// Edits a specific data structure member.
        /// </summary>
        /// <param name="sessionId">The data structure session id</param>
        /// <param name="id"></param>
        /// <returns></returns>
        public ActionResult EditDataMember(string sessionId, string id)
        {
            //This should create an editing context provider node for the data structure node.
            string contextProviderId = ServiceHolder.DataStructureService.GetEditContextForMember(ContextHolder.GetCurrentUserContext(), sessionId, id);
            // This is the same register-then-snapshot sequence as EditDataStructure, scoped to the
            // single member id.
            string editingContextId = ServiceHolder.ContextProviderService.RegisterEditor(ContextHolder.GetCurrentUserContext(), contextProviderId);
            ContextProviderNode cpn = ServiceHolder.ContextProviderService.GetSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId);

            DataStructureSessionInfo sessInfo = ServiceHolder.DataStructureService.CheckDataStructureValidationIssues(ContextHolder.GetCurrentUserContext(), sessionId);
            if (sessInfo != null)
                cpn.ValidationIssues = sessInfo.Issues;
            var cpnModel = new ContextProviderNodeModel
            {
                EditingContextID = editingContextId,
                ContextProviderNode = cpn
            };

            ViewBag.IsMobileRequest = isMobileRequest;
            ViewBag.IsDynamicObject = true;

            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", cpnModel);
        }
    }
}
