/*
 * Backs the property-grid value editors: each endpoint turns what an editor posts (text, an
 * upload, a picker selection) into a typed value and writes it into an editing context at a
 * comma-separated property path. Writers whose context id starts with "DynamicContextID_" send the
 * raw value to DynamicObjectContextProvider. The others go through SetValue or through
 * ContextProviderService with a DataPair named "value". Other endpoints render the editors'
 * partial views, tree nodes and picker lists. The approval chain editor needs
 * GetApprovalChainEditorContextId to register a working chain before the level, save and view
 * endpoints can find it by that id.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.ContainerTypes;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory;
using TorveNor.ServiceLayer.Services.Approvals;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;

using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Managers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

using ZalvoVia.Mvc.Host.Utilities;
using System.Xml.Linq;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public partial class ActionController : DecisionsController
    {
        /// <summary>
        /// Stores the uploaded file's bytes as the property value and returns the size as a short
        /// "K" label for the editor to show. The upload is located by the id that FileDataHelper
        /// derives from the posted file name.
        /// </summary>
        public ActionResult FileContentPicker(string actionUniqueId, string editingContextId, string path, string fileName)
        {
            path = HttpUtility.HtmlDecode(path);

            actionUniqueId = HttpUtility.HtmlDecode(actionUniqueId);
            string fileContentPickerUploadedId = FileDataHelper.GetIdFromUploadedFileName(fileName);
            FileData contents = FileDataHelper.DownloadContentInChunk(fileContentPickerUploadedId);
            
            SetValue(editingContextId, path, contents.Contents);
            
            // Files over 10240 bytes (10 KB) are rounded to whole kilobytes and smaller ones to
            // two decimals. For example, 20480 bytes gives "20K" and 5000 bytes gives 4.8828125,
            // shown as "4.88K". The number is formatted in the current culture.
            float fileSizeBytes = contents.Length;
            float sizeKB = fileSizeBytes / 1024;
            string fileSize;
            if (fileSizeBytes > 10240)
            {
                fileSize = Math.Round(sizeKB) + "K";
            }
            else
            {
                fileSize = Math.Round(sizeKB, 2) + "K";
            }
            return Json(fileSize);
        }
        /// <summary>
        /// Clears a file content picker by writing null at the decoded path.
        /// </summary>
        public ActionResult ClearFileContentPickerEditorValue(string editingContextId, string path)
        {
            path = HttpUtility.HtmlDecode(path);

            SetValue(editingContextId, path, null);
            return new EmptyResult();
        }

        public ActionResult SetTextArrayValue(string editingContextId, string path, string stringArrayText)
        {
            path = HttpUtility.HtmlDecode(path);
            // Splits on '\n' only, so lines sent with CRLF keep a trailing '\r'. Null, empty or
            // whitespace-only text is turned into null below, which clears the property instead of
            // storing an array of blank lines.
            string[] value = stringArrayText == null ? null : stringArrayText.Split('\n');
            string[] pathParts = path.Split(',');
            if (string.IsNullOrWhiteSpace(stringArrayText))
                value = null;
            // Only an id that starts with the prefix is treated as a dynamic object context. The
            // dynamic provider takes the path already split into parts, while SetValue takes the
            // raw path string.
            if (editingContextId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
            {
                DynamicObjectContextProvider.SetValue(editingContextId, pathParts, value);
            }
            else
            {
                SetValue(editingContextId, path, value);
            }
            return new EmptyResult();
        }

        /// <summary>
        /// Parses one number per line into an array of the chosen numeric type. This path is not
        /// HTML-decoded, unlike the text array path.
        /// </summary>
        public ActionResult SetNumericArrayValue(string editingContextId, string path, string numericArrayText, NumericArrayEditorType NumericArrayType)
        {
            string[] value = numericArrayText.Split('\n');
            string[] pathParts = path.Split(',');

            Array parsedValues = null;
            try
            {
                parsedValues = ParseNumericArrayEditorType(NumericArrayType, value);
            }
            catch (OverflowException)
            {
                ValidationIssue[] validationResult = new[] {new ValidationIssue(null, "Some value(s) exceeds maximum limit.","",BreakLevel.Fatal,String.Join("\\",pathParts))};
                return new DecisionsJsonResult { Data = validationResult, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
            }

            if (editingContextId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
            {
                DynamicObjectContextProvider.SetValue(editingContextId, pathParts, parsedValues);
            }
            else
            {
                SetValue(editingContextId, path, parsedValues);
            }
            return new EmptyResult();
        }

        /// <summary>
        /// Converts each text line to the element type. The result is a typed array, such as int[]
        /// rather than object[], because it is created from the runtime type of the first converted
        /// element.
        /// </summary>
        public static Array ParseNumericArrayEditorType(NumericArrayEditorType type, string[] txt)
        {
            if (ArrayUtilities.IsEmpty(txt))
                return null;

            ArrayList convertedValues = new ArrayList();

            foreach (string s in txt)
            {
                double number = 0;

                // A line that does not parse leaves number at 0, so blank or bad lines become zero
                // elements instead of errors. Parsing uses the current culture.
                double.TryParse(s, out number);

                switch (type)
                {
                    case NumericArrayEditorType.Byte:
                        // Convert.ToByte rounds to the nearest value (half to even), while the
                        // integer cases below take the floor first. So "3.7" gives byte 4 but
                        // Int32 3, and "-2.5" gives Int32 -3.
                        convertedValues.Add(Convert.ToByte(number));
                        break;
                    case NumericArrayEditorType.Int16:
                        convertedValues.Add(Convert.ToInt16(Math.Floor(number)));
                        break;
                    case NumericArrayEditorType.Int32:
                        convertedValues.Add(Convert.ToInt32(Math.Floor(number)));
                        break;
                    case NumericArrayEditorType.Int64:
                        convertedValues.Add(Convert.ToInt64(Math.Floor(number)));
                        break;
                    case NumericArrayEditorType.Double:
                        convertedValues.Add(number);
                        break;
                    case NumericArrayEditorType.Decimal:
                        convertedValues.Add(Convert.ToDecimal(number));
                        break;
                }
            }
            // The list stays empty only when the type matches none of the cases. The method then
            // returns null, as it does for empty input.
            if (convertedValues.Count > 0)
            {
                Array result = Array.CreateInstance(convertedValues[0].GetType(), convertedValues.Count);
                Array.Copy(convertedValues.ToArray(), result, convertedValues.Count);
                return result;
            }
            return null;
        }

        public ActionResult SetCharArrayValue(string editingContextId, string path, string charArrayText)
        {
            // An empty string writes nothing and leaves the current value as it is. MVC turns the
            // null result into an empty response.
            if (string.IsNullOrEmpty(charArrayText)) return null;

            // Each character of the text, line breaks included, becomes one element of the char
            // array.
            char[] characters = charArrayText.ToCharArray();
            string[] pathParts = path.Split(',');
            if (editingContextId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
            {
                DynamicObjectContextProvider.SetValue(editingContextId, pathParts, characters);
            }
            else
            {
                SetValue(editingContextId, path, characters);
            }

            return new EmptyResult();
        }
        /// <summary>
        /// Writes the whole posted list as a new string array, so it replaces the stored list
        /// instead of appending to it.
        /// </summary>
        public ActionResult AddGroupNameToList(string editingContextId, string path, string[] groupListBoxText)
        {
            List<string> groupNames = new List<string>();
            foreach (string newValue in groupListBoxText)
            {
                groupNames.Add(newValue);
            }
            SetValue(editingContextId, path, groupNames.ToArray());
            return new EmptyResult();
        }

        public ActionResult SetShortcutValue(string editingContextId, string path, string shortcutEditorText)
        {
            try
            {
                // Parses text such as "Control + Shift + F5". Each modifier is found in the
                // original text and removed from KeyName, and the remainder is trimmed, so the
                // example gives Control and Shift set with KeyName "F5". Only the exact forms
                // "Shift +", "Control +" and "Alt +" are recognised.
                ShortcutInfo shortcut = new ShortcutInfo();
                shortcut.KeyName = shortcutEditorText;
                if (shortcutEditorText.Contains("Shift +"))
                {
                    shortcut.Shift = true;
                    shortcut.KeyName = shortcut.KeyName.Replace("Shift +", "");
                }
                if (shortcutEditorText.Contains("Control +"))
                {
                    shortcut.Control = true;
                    shortcut.KeyName = shortcut.KeyName.Replace("Control +", "");
                }
                if (shortcutEditorText.Contains("Alt +"))
                {
                    shortcut.Alt = true;
                    shortcut.KeyName = shortcut.KeyName.Replace("Alt +", "");
                }
                shortcut.KeyName = shortcut.KeyName.Trim();
                string[] pathParts = path.Split(',');
                DataPair contextPair = new DataPair();
                contextPair.Name = "value";
                contextPair.OutputValue = shortcut;
                // This always writes through ContextProviderService, whatever the context id. Any
                // exception here or above is caught and dropped, so the client gets the same empty
                // result whether or not the value was stored.
                ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContextId, pathParts, contextPair);
            }
            catch (Exception ex)
            {
            }
            return new EmptyResult();
        }
        public ActionResult RemoveGroupNameFromList(string editingContextId, string path, string[] listBoxText)
        {
            try
            {
                string[] pathParts = path.Split(',');
                List<string> groupNames = new List<string>();
                // A null list means every entry was removed. An empty array is then written, so
                // the property is emptied instead of left unchanged.
                if (listBoxText != null)
                {
                    foreach (string groupName in listBoxText)
                    {
                        groupNames.Add(groupName);
                    }
                }
                else
                {
                    groupNames.Clear();
                }

                DataPair contextPair = new DataPair();
                contextPair.Name = "value";
                contextPair.OutputValue = groupNames.ToArray();
                ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContextId, pathParts, contextPair);
            }
            catch (Exception ex)
            {
            }
            return new EmptyResult();
        }

        public ActionResult TimeSpanValue(string editingContextId, string path, string timeSpanValue)
        {
            path = HttpUtility.HtmlDecode(path);
            // Expects four colon-separated integers. TimeSpan's four-integer constructor takes
            // days, hours, minutes, seconds, so "1:2:30:15" gives 1 day, 2 hours, 30 minutes and
            // 15 seconds. Fewer fields or non-numeric text throw before anything is written.
            string[] split = timeSpanValue.Split(':');
            int hours = Convert.ToInt32(split[0]);
            TimeSpan value = new TimeSpan(hours, Convert.ToInt32(split[1]), Convert.ToInt32(split[2]), Convert.ToInt32(split[3]));
            string[] pathParts = path.Split(',');
            if (editingContextId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
            {
                DynamicObjectContextProvider.SetValue(editingContextId, pathParts, value);
            }
            else
            {
                DataPair contextPair = new DataPair();
                contextPair.Name = "value";
                contextPair.OutputValue = value;
                ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContextId, pathParts, contextPair);
            }

            // Returns an empty JSON string instead of an EmptyResult.
            return Json("");
        }

        #region "circle relations editor"
        /// <summary>
        /// Renders a single placeholder folder labelled with the node model's label. HasSubFolders
        /// is true so the tree shows it as expandable, and it has no folder id because it only
        /// stands for a relations node. A null model renders nothing.
        /// </summary>
        public ActionResult GetRelationsTreeView(IHtmlNodeModel model)
        {
            if (model == null) return new EmptyResult();
            FolderForTreeViewModel viewModel = null;

            viewModel = new FolderForTreeViewModel()
            {
                FolderForTree = new FolderForTree()
                {
                    FolderID = "",
                    FolderName = model.Label,
                    FolderTypeName = "Folder",
                    CreatedBy = string.Empty,
                    Hidden = false,
                    FullPath = string.Empty,
                    EntityFolderID = string.Empty,
                    ShowInTree = true,
                    SubMenuBehavior = SubMenuBehavior.ShowAllFolders,
                    SubMenuGroupName = string.Empty,
                    HasSubFolders = true
                }
            };
            return PartialView("~/Views/Shared/DisplayTemplates/FolderForTreeViewModel.cshtml", viewModel);
        }
        /// <summary>
        /// Lists the labels of the children under one root node of a cached relations model. The
        /// model is fetched from ControlDataCache by ModelKey. The root is the first node whose
        /// label equals the trimmed Label, and its model is initialized before its nodes are read.
        /// A missing cache entry or no match gives an empty array.
        /// </summary>
        public ActionResult GetRelationTreeExpandedNodes(string ModelKey, string Label)
        {
            ViewRelationsRootNodeModel WorkingModel = null;
            if (!string.IsNullOrWhiteSpace(ModelKey))
            {
                ControlDataModel dataModel = ControlDataCache.GetControlData(ModelKey);
                if (dataModel != null)
                {
                    WorkingModel = (ViewRelationsRootNodeModel)dataModel.Model;
                }
            }

            List<string> Result = new List<string>();
            var nodes = new List<IHtmlNodeModel>();
            if (WorkingModel != null && WorkingModel.Model.Nodes.Any())
            {
                IHtmlNodeModel rootNode = WorkingModel.Model.Nodes.FirstOrDefault(n => n.Label == Label.Trim());
                HtmlNodeModelBase<ViewRelationsTreeModel> relationTreeModel = (HtmlNodeModelBase<ViewRelationsTreeModel>)rootNode;
                if (relationTreeModel != null)
                {
                    relationTreeModel.Model.Initialize();
                    nodes.AddRange(relationTreeModel.Model.Nodes);
                }
            }
            Result.AddRange(nodes.Select(n => n.Label));
            return Json(Result.ToArray());
        }

        /// <summary>
        /// Builds one expandable placeholder folder for each '#'-separated label, so "A#B" renders
        /// two nodes. A label that contains '#' would be split into two.
        /// </summary>
        public ActionResult GetRelationTreeExpandedView(string nodeModels)
        {
            string[] nodes = nodeModels.Split('#');
            var viewModels = new List<FolderForTreeViewModel>();
            for (int i = 0; i < nodes.Length; i++)
            {
                viewModels.Add(new FolderForTreeViewModel()
                    {
                        FolderForTree = new FolderForTree()
                        {
                            FolderID = "",
                            FolderName = nodes[i],
                            FolderTypeName = "Folder",
                            CreatedBy = string.Empty,
                            Hidden = false,
                            FullPath = string.Empty,
                            EntityFolderID = string.Empty,
                            ShowInTree = true,
                            SubMenuBehavior = SubMenuBehavior.ShowAllFolders,
                            SubMenuGroupName = string.Empty,
                            HasSubFolders = true
                        }
                    });
            }
            return PartialView("~/Views/Action/RelationsTreeView.cshtml", viewModels.ToArray());
        }
        #endregion

        #region Approval chain editor
        public ActionResult GetApprovalChainEditorView(string contextId)
        {
            return PartialView("~/Areas/HtmlPage/Views/Page/_ApprovalChainEditorView.cshtml", contextId);
        }

        /// <summary>
        /// Returns the number of levels in the chain registered under contextId, or 0 when no chain
        /// or no level array is registered.
        /// </summary>
        public JsonResult GetApprovalChainEditorLevel(string contextId)
        {
            int level = 0;
            ApprovalChain Chain = DynamicObjectContextProvider.GetRegisteredObject(contextId) as ApprovalChain;
            if (Chain != null)
            {
                if (Chain.Levels != null)
                {
                    level = Chain.Levels.Count();
                }
            }
            return Json(level, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Writes the registered working chain back to the property after dropping every level with
        /// no approvers. For example, levels with 2, 0 and 1 approvers are saved as two levels. An
        /// empty contextId writes an empty string. An id that resolves to no ApprovalChain writes
        /// null.
        /// </summary>
        public ActionResult SetApprovalChainEditorValue(string editingContextId, string path, string contextId)
        {
            object chain = string.Empty;
            List<ApprovalData> chainSet = new List<ApprovalData>();
            if (contextId != string.Empty)
            {
                ApprovalChain strategy = DynamicObjectContextProvider.GetRegisteredObject(contextId) as ApprovalChain;

                if (strategy != null)
                {
                    foreach (ApprovalData data in strategy.Levels)
                    {
                        if (data.Approvers != null && data.Approvers.Length > 0)
                            chainSet.Add(data);
                    }
                    strategy.Levels = chainSet.ToArray();
                }
                chain = strategy;
            }

            SetValue(editingContextId, path, chain);
            return new EmptyResult();
        }

        /// <summary>
        /// Copies the property's current chain, or a new empty chain when it holds none, into a
        /// dynamic object context. The returned id is what the other approval chain endpoints take
        /// as contextId.
        /// </summary>
        public JsonResult GetApprovalChainEditorContextId(string editingContextId, string path)
        {
            string[] ContextProviderNodePath = path.Split(',');
            ApprovalChain strategy = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId, ContextProviderNodePath).Value.OutputValue as ApprovalChain;
            if (strategy == null)
            {
                strategy = new ApprovalChain();
            }
            string finalId = DynamicObjectContextProvider.RegisterDynamicObjectContext(strategy, string.Empty);
            return Json(finalId, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region ImageInfoEditor
        /// <summary>
        /// Passes the editor's identifiers to the image editor view through ViewData.
        /// </summary>
        public ActionResult LoadImageInfoEditorContent(string editorId, string pathString, string imageType, string instanceId)
        {
            ViewData["editorId"] = editorId;
            ViewData["pathString"] = pathString;
            ViewData["imageType"] = imageType;
            ViewData["instanceId"] = instanceId;
            return PartialView("~/Views/Action/PropertyGrid/ImageInfoEditorContent.cshtml");
        }

        public ActionResult OpenImageInfoFilePicker(string editorId, string pathString)
        {
            string[] path = pathString.Split(',');
            ContextProviderNode contextProviderNodeModel = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editorId, path);
            ContextProviderNodeModel viewModel = new ContextProviderNodeModel();
            viewModel.EditingContextID = editorId;
            viewModel.ContextProviderNode = contextProviderNodeModel;
            viewModel.Path = path;
            // Replaces the node's editor configuration with a single FileType.Images entry. The
            // shared file content picker view is then limited to images, and any other
            // configuration the node carried is dropped.
            viewModel.ContextProviderNode.EditorConfigurationValues = new DataPair[] { new DataPair("FileType", FileType.Images) };

            return View("~/Views/Action/PropertyGrid/FileContentPickerEditor.cshtml", viewModel);
        }

        /// <summary>
        /// Receives a raw upload in the request body, with the file name in the "qqfile" request
        /// value. It replies with a two-item array: the stored byte count, then the id under which
        /// FileHolder keeps the file in session.
        /// </summary>
        public ActionResult ImageInfoFilePicker(string actionUniqueId, string editingContextId, string path)
        {
            if (Request["qqfile"] == null || Request.InputStream == null) throw new Exception("No file to upload");

            List<string> response = new List<string>();

            Stream requestInputStream = Request.InputStream;
            // The buffer has the declared content length, and the loop copies chunks until Read
            // returns 0. With a zero-length body, the first Read returns 0 and an empty file is
            // stored.
            byte[] buffer = new byte[Request.ContentLength];
            using (MemoryStream stream = new MemoryStream())
            {
                int byteCountRead;
                while ((byteCountRead = requestInputStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, byteCountRead);
                }
                response.Add(stream.Length.ToString());

                FileData file = new FileData(Request["qqfile"], stream.ToArray());
                string id = FileHolder.StorInSession(file, "");
                response.Add(id); //Id of the item
                return Json(response.ToArray());
            }
        }

        /// <summary>
        /// Renders the generic picker shell, which is given the image info type through ViewData.
        /// </summary>
        public ActionResult OpenGenericPicker(string imageInfoType)
        {
            ViewData["ImageInfoType"] = imageInfoType;
            return PartialView("~/Views/Action/PropertyGrid/GenericPicker.cshtml");
        }

        /// <summary>
        /// Returns HTML list items for one folder: image entries when the type is StoredImage,
        /// document entries when it is Document, and an empty list for any other type. Ids and
        /// names are HTML-encoded before being put into the markup.
        /// </summary>
        public ActionResult LoadGenericPickerEntities(string folderId, string imageInfoType)
        {
            ImageServiceClient imageService = ServiceHolder.ImageService;
            DocumentServiceClient documentService = ServiceHolder.DocumentService;
            ImageDocument[] images = null;
            Document[] documentInfos = null;
            if (imageInfoType == ImageInfoType.StoredImage.ToString())
            {
                images = imageService.GetStoredImages(ContextHolder.GetCurrentUserContext(), folderId);
            }
            else if (imageInfoType == ImageInfoType.Document.ToString())
            {
                documentInfos = documentService.GetDocumentsByFolderId(ContextHolder.GetCurrentUserContext(), folderId);
            }
            List<string> response = GetImageList(images);

            if (documentInfos != null)
            {
                foreach (Document d in documentInfos)
                {
                    string serialized = "<li Id='" + HttpUtility.HtmlEncode(d.DocumentID) + "' class='docListItem'>" +
                        "<span class='imageLabel'>" + HttpUtility.HtmlEncode(d.DocumentName) + "</span>" +
                        "</li>";
                    response.Add(serialized);
                }
            }
            return new DecisionsJsonResult
            {
                Data = response
            };
        }

        /// <summary>
        /// Searches shared images only for the StoredImage type with a non-blank search string, and
        /// otherwise returns an empty list. The list is capped at 500 entries after all matches
        /// have been fetched and rendered. Json without AllowGet answers only non-GET requests.
        /// </summary>
        public ActionResult GetSearchImagesResult(string searchString, string imageInfoType)
        {
            List<string> imageStr = new List<string>();
            if (imageInfoType == ImageInfoType.StoredImage.ToString() && !string.IsNullOrWhiteSpace(searchString))
            {
                ImageServiceClient imageService = ServiceHolder.ImageService;
                var images = imageService.SearchSharedImages(ContextHolder.GetCurrentUserContext(), searchString);
                imageStr = GetImageList(images);
            }
            return Json(imageStr.Take(500));
        }
        /// <summary>
        /// Makes one GetStoredImageById call per image and inlines the bytes as a base64 data URI.
        /// The URI is always labelled image/jpeg, whatever format the stored bytes are in. A null
        /// array gives an empty list.
        /// </summary>
        public List<string> GetImageList(ImageDocument[] images)
        {
            ImageServiceClient imageService = ServiceHolder.ImageService;
            var imageStr = new List<string>();
            if (images != null)
            {
                foreach (ImageDocument image in images)
                {
                    var imageFile = imageService.GetStoredImageById(ContextHolder.GetCurrentUserContext(), image.ImageId);
                    var base64 = Convert.ToBase64String(imageFile);
                    var imgsrc = string.Format("data:image/jpeg;base64,{0}", base64);

                    string serialized = "<li Id='" + HttpUtility.HtmlEncode(image.ImageId) + "' class='imageListItem'>" + "<img class='imageIcon' src='" + @imgsrc + "'/>" +
                        "<span class='imageLabel'>" + HttpUtility.HtmlEncode(image.Name) + "</span>" + "</li>";
                    imageStr.Add(serialized);
                }
            }
            return imageStr;
        }

        /// <summary>
        /// Builds an ImageInfo from the picker selection and writes it. A blank selection or a type
        /// name that Enum.TryParse rejects writes nothing. A parsed type with no case below is
        /// still written, with only ImageType set.
        /// </summary>
        public ActionResult SubmitImageInfoEditorValue(string editingContextId, string path, string imageInfoType, string selectedValue, int? width, int? height, string colorName)
        {
            if (string.IsNullOrWhiteSpace(selectedValue))
                return new EmptyResult();

            ImageInfo info = new ImageInfo();
            ImageInfoType result;

            if (Enum.TryParse(imageInfoType, out result))
            {
                info.ImageType = result;

                switch (result)
                {
                    case ImageInfoType.None:
                        info.ImageType = ImageInfoType.None;
                        // Keeps the text before the first underscore as the file reference id, so
                        // "abc123_photo.png" gives "abc123".
                        info.ImageFileReferenceId = selectedValue.Split('_')[0];
                        break;
                    case ImageInfoType.Url:
                        info.ImageType = ImageInfoType.Url;
                        info.ImageUrl = selectedValue;
                        break;
                    case ImageInfoType.StoredImage:
                        info.ImageType = ImageInfoType.StoredImage;
                        // The image name is everything after the first '|', or empty when there is
                        // no '|'.
                        info.ImageName = selectedValue.Contains("|") ? selectedValue.Substring(selectedValue.IndexOf('|') + 1) : string.Empty;
                        string[] imageInfoArray = selectedValue.Split('|');

                        // The extension check is case-insensitive. For "shared|icon.svg" with
                        // width 16, height 16 and a colour name, the last segment becomes
                        // "icon_16_16_" plus the colour code from the image service and ".png".
                        // ImageId then names a sized PNG rendering, and the other segments are
                        // left unchanged.
                        if (width != null && height != null && !string.IsNullOrEmpty(colorName) && Path.GetExtension(imageInfoArray[imageInfoArray.Length - 1]).ToLower() == ".svg")
                        {
                            string imageInfoFileName = Path.GetFileNameWithoutExtension(imageInfoArray[imageInfoArray.Length - 1]);
                            string hexColorCode = ServiceHolder.ImageService.GetKnownColorName(ContextHolder.GetCurrentUserContext(), colorName);
                            imageInfoArray[imageInfoArray.Length - 1] = imageInfoFileName + "_" + width.Value.ToString() + "_" + height.Value.ToString() + "_" + hexColorCode + ".png";
                            info.ImageId = string.Join("|", imageInfoArray);
                        }
                        else
                            info.ImageId = selectedValue;

                        break;
                    case ImageInfoType.Document:
                        info.ImageType = ImageInfoType.Document;
                        info.DocumentId = selectedValue;
                        break;
                }

                SetValue(editingContextId, path, info);
            }

            return new EmptyResult();
        }
        #endregion

        #region "Active Directory Picker"
        /// <summary>
        /// The posted path array is always replaced by splitting pathString. pathString is
        /// URL-decoded twice before the split. The AD server registration comes from the node's
        /// "object" editor configuration value, and inputList arrives as a JSON array of strings.
        /// </summary>
        public ActionResult LoadADContent(string contextId, string pathString, string title, string isOrgUnit, string inputList, string editingContextId, string[] path)
        {
            pathString = Server.UrlDecode(HttpUtility.UrlDecode(pathString));
            path = pathString.Split(',');
            ContextProviderNode ADSnapshot = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId, path);
            ActiveDirectoryServerRegistation target = PropertyGridHelper.GetEditorConfigurationValue<ActiveDirectoryServerRegistation>(ADSnapshot.EditorConfigurationValues, "object");

            ViewData["contextId"] = HttpUtility.UrlDecode(contextId);
            ViewData["pathString"] = pathString;
            ViewData["title"] = HttpUtility.UrlDecode(title);
            ViewData["isOrgUnit"] = HttpUtility.UrlDecode(isOrgUnit);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            ViewData["target"] = target;
            ViewData["inputList"] = serializer.Deserialize<string[]>(inputList);

            return PartialView("~/Views/Action/PropertyGrid/ActiveDirectoryPickerContent.cshtml");
        }

        /// <summary>
        /// Splits the '#'-separated entity ids into the stored array, so "A#B" gives ["A", "B"] and
        /// an empty string gives [""].
        /// </summary>
        public ActionResult SubmitActiveDirectoryPickerEditorValue(string editingContextId, string path, string entityIds)
        {
            SetValue(editingContextId, path, entityIds.Split('#'));
            return new EmptyResult();
        }
        #endregion

        /// <summary>
        /// Parses the posted text exactly in the format from GetDateTimeFormat, using the invariant
        /// culture and treating it as local time. When parsing fails, null is written, which clears
        /// the property instead of keeping the old value.
        /// </summary>
        public void SubmitDateTimeValue(string editingContextId, string path, string dateTime)
        {
            DataPair contextPair = new DataPair();
            string[] pathParts = path.Split(',');
            var dateFormat = GetDateTimeFormat();

            contextPair.Name = "value";
            contextPair.OutputValue = null;
            DateTime parsedDateTime;
            bool success = DateTime.TryParseExact(dateTime, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out parsedDateTime);
            if (success)
                contextPair.OutputValue = parsedDateTime;

            // The dynamic provider gets the bare DateTime or null, while the service gets the
            // DataPair that wraps it.
            if (editingContextId.IndexOf("DynamicContextID_", StringComparison.InvariantCulture) == 0)
            {
                DynamicObjectContextProvider.SetValue(editingContextId, pathParts, contextPair.OutputValue);
            }
            else
            {
                ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContextId, pathParts, contextPair);
            }
        }

        /// <summary>
        /// Renders the root of an Active Directory tree for the given folder and organizational
        /// unit. The helper's key becomes the folder id and its value the label. HasSubFolders is
        /// false here, unlike the relations placeholders. A blank folderId returns null, which MVC
        /// renders as an empty response.
        /// </summary>
        public ActionResult GetADFolderTreeView(string folderId, string ounit)
        {
            if (string.IsNullOrWhiteSpace(folderId))
                return null;

            var data = ActiveDirectoryHelper.GetADRootFolderForTree(folderId, ounit);
            FolderForTreeViewModel viewModel = null;

            viewModel = new FolderForTreeViewModel()
            {
                FolderForTree = new FolderForTree()
                {
                    FolderID = data.Key,
                    FolderName = data.Value,
                    FolderTypeName = "Folder",
                    CreatedBy = string.Empty,
                    Hidden = false,
                    FullPath = string.Empty,
                    EntityFolderID = string.Empty,
                    ShowInTree = true,
                    SubMenuBehavior = SubMenuBehavior.ShowAllFolders,
                    SubMenuGroupName = string.Empty,
                    HasSubFolders = false
                }
            };
            return PartialView("~/Views/Shared/DisplayTemplates/FolderForTreeViewModel.cshtml", viewModel);
        }
    }
}
