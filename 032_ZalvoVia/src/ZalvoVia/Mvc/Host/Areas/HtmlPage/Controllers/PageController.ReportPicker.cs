/*
 * Serves the HTML page area's report picker, tag picker, account details and file upload actions.
 * DisplayReportView and GetReportsForSuggestion both build on GetReportForTree. That method asks
 * the report view service for a report tree, drops the current folder unless the "Current" source
 * is chosen, and adds a placeholder "All Folders" root when "Root" is chosen. DisplayReportView
 * then expands that root along the folder path of a selected report that is not a top-level entry.
 * The upload actions return file bytes as Base64 strings, and AddDocument turns a stored file
 * reference into a document in a folder. Every service call runs under the current user context
 * from ContextHolder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.Account;
using ZalvoVia.Mvc.Host.Models.Login;
using ZalvoVia.Security;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Tag;
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;
using FolderServiceClient = TorveNor.ServiceLayer.Services.Folder.FolderServiceClient;
using JsonRequestBehavior = System.Web.Mvc.JsonRequestBehavior;
using JsonResult = System.Web.Mvc.JsonResult;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
        /// <summary>
        /// When the caller omits the size, it defaults to 1400 wide by 750 high, and the same
        /// values go both to the constructor and to the Height and Width initializers.
        /// </summary>
        public ActionResult DisplayReport(string reportID, string folderID, string navigationBehaviour, double height = 750, double width = 1400)
        {
            var model = new RunReportModel(width, height)
            {
                DefaultFolderId = folderID,
                FolderId = folderID,
                DefaultReportId = reportID,
                ComponentId = Guid.NewGuid().ToString(),
                IsOpenInDialog = !string.IsNullOrEmpty(navigationBehaviour),
                Height = height,
                Width = width,
            };
            // This is a second fresh Guid, so ViewBag.ComponentID never equals model.ComponentId.
            ViewBag.ComponentID = Guid.NewGuid();
            ViewBag.IsDrill = false;
            ViewBag.ThemeFilePath = GenerateThemeData(null, null, null);

            return View(Helpers.Helpers.GetView("~/Areas/HtmlPage/Views/Page/_DisplayReport.cshtml"), model);
        }

        public ActionResult DisplayReportView(ReportViewerTreeModel reportViewerTree)
        {
            ReportForTree[] report = GetReportForTree(reportViewerTree.DefaultReportId, reportViewerTree.DefaultFolderId, reportViewerTree.CurrentFolderId, reportViewerTree.SelectedPickerReportSource, reportViewerTree.ShowDefaultReportList);
            AbstractUserContext context = ContextHolder.GetCurrentUserContext();
            List<string> parentFolderIds = new List<string>();

            // Only top-level entries are searched, so a report nested inside a folder counts as
            // not found and triggers the folder expansion below.
            bool answer = report.Any(s => s.Id == reportViewerTree.SelectedReportId);
            if (answer == false && !string.IsNullOrWhiteSpace(reportViewerTree.SelectedReportId))
            {
                //find the folder.
                var folderService = Helpers.ServiceHolder.FolderService;
                var reportEntityHeader = folderService.GetEntityByID(context, reportViewerTree.SelectedReportId);
                if (reportEntityHeader != null && !string.IsNullOrEmpty(reportEntityHeader.FolderID))
                {
                    // The report's folder supplies the chain of parent folder ids that leads down
                    // to it.
                    ParentFolderData[] parentFolders = folderService.GetParentFolders(context, reportEntityHeader.FolderID);
                    parentFolderIds.AddRange(parentFolders.Select(s => s.FolderId));
                }
                if (parentFolderIds.Any())
                {
                    // Expansion happens only when the chain has more than one folder. A
                    // single-level path leaves the placeholder root unexpanded.
                    if (parentFolderIds.Count > 1)
                    {
                        // After reversing, index 0 must be a direct child of the "All Folders"
                        // node, because that is the only place the walk looks for its starting
                        // item.
                        parentFolderIds.Reverse();
                        if (report.Count(f => f.Name == "All Folders") > 0)
                        {
                            var rootFolder = report.FirstOrDefault(f => f.Name == "All Folders");
                            rootFolder.Name = reportViewerTree.RooltFolderLabel;
                            if (rootFolder != null && rootFolder.Children != null)
                            {
                                if (rootFolder.Children.Count(c => c.Id == parentFolderIds[0]) > 0)
                                {
                                    var item = rootFolder.Children.FirstOrDefault(c => c.Id == parentFolderIds[0]);
                                    ReportForTree[] childs = null;
                                    // Each pass loads one level of children and attaches it to the
                                    // node found in the level loaded before. For example, with the
                                    // chain [A, B], pass 0 loads A's children into A, and pass 1
                                    // finds B among them and loads B's children.
                                    for (int i = 0; i < parentFolderIds.Count; i++)
                                    {
                                        var parentFolderId = parentFolderIds[i];
                                        if (childs == null)
                                        {
                                            childs = AddChildrenToItem(item, parentFolderId);
                                        }
                                        else
                                        {
                                            childs = AddChildrenToItem(childs.FirstOrDefault(t => t.Id == parentFolderId), parentFolderId);
                                        }


                                    }
                                    // One more level is loaded for the report's own folder, so the
                                    // selected report itself shows up in the expanded tree.
                                    AddChildrenToItem(childs.FirstOrDefault(t => t.Id == reportEntityHeader.FolderID), reportEntityHeader.FolderID);
                                }
                            }

                        }
                    }
                }

            }


            // The placeholder root is relabelled with the caller's RooltFolderLabel even when no
            // expansion took place.
            var answer2 = report.FirstOrDefault(f => f.Name == "All Folders");
            if (answer2 != null)
            {
                answer2.Name = reportViewerTree.RooltFolderLabel;
            }

            // A fresh tree model gets only the settings listed here; any other settings of the
            // incoming model keep their defaults.
            var model = new ReportViewPickerModel();
            model.ReportViewerTreeModel = new ReportViewerTreeModel();
            model.ReportViewerTreeModel.DefaultReportId = reportViewerTree.DefaultReportId;
            model.ReportViewerTreeModel.InstanceId = reportViewerTree.InstanceId;
            model.ReportViewerTreeModel.CurrentFolderId = reportViewerTree.CurrentFolderId;
            model.ReportViewerTreeModel.DisplayViewType = reportViewerTree.DisplayViewType;
            model.ReportViewerTreeModel.OutputOption = reportViewerTree.OutputOption;
            model.ReportViewerTreeModel.AllowReportSelection = reportViewerTree.AllowReportSelection;
            model.ReportViewerTreeModel.HideHeader = reportViewerTree.HideHeader;
            model.ReportViewerTreeModel.ComponentId = reportViewerTree.ComponentId;
            model.ReportViewerTreeModel.SelectedReportId = reportViewerTree.SelectedReportId;
            model.ReportViewerTreeModel.ShowHeaderRightSide = reportViewerTree.ShowHeaderRightSide;
            model.ReportViewerTreeModel.ShowFavouriteIconButton = reportViewerTree.ShowFavouriteIconButton;
            model.ReportViewerTreeModel.DefaultFolderId = reportViewerTree.DefaultFolderId;
            List<FavoriteReportsModel> favouriteReports = new List<FavoriteReportsModel>();
            // Favourites come from the children of the first node marked IsFavorite.
            var reports = report.Where(t => t.IsFavorite == true).FirstOrDefault().Children;
            foreach (var favouriteReport in reports)
            {
                favouriteReports.Add(new FavoriteReportsModel()
                {
                    ReportId = favouriteReport.Id,
                    ReportName = favouriteReport.Name,
                });
            }
            model.FavoriteReportsModel = favouriteReports.ToArray();
            model.ReportsForTree = report.ToArray();
            return View("~/Areas/HtmlPage/Views/Page/_ReportViewPicker.cshtml", model);
        }

        /// <summary>
        /// Replaces parent.Children with a single level fetched from the service and returns that
        /// same array, so the caller can step one level deeper.
        /// </summary>
        private ReportForTree[] AddChildrenToItem(ReportForTree parent, string parentId)
        {
            ReportViewServiceClient reportViewService = Helpers.ServiceHolder.ReportViewService;
            ReportForTree[] childrenFolders = reportViewService.GetFolderReportsForTree(ContextHolder.GetCurrentUserContext(), parentId, false, null, null);
            parent.Children = childrenFolders;
            return childrenFolders;
        }

        private ReportForTree[] GetReportForTree(string defaultReportId, string defaultFolderId, string currentFolderID, string selectedPickerReportSource, bool showDefaultReportList)
        {
            AbstractUserContext context2 = ContextHolder.GetCurrentUserContext();
            ReportViewServiceClient reportViewService = Helpers.ServiceHolder.ReportViewService;
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            string[] selectedCategories = null;
            if (!string.IsNullOrEmpty(selectedPickerReportSource))
            {

                // selectedPickerReportSource is a JSON array of source names, for example
                // ["Current","Root"].
                selectedCategories = serializer.Deserialize<string[]>(selectedPickerReportSource);

            }
            // Without the "Current" source, the current folder is cleared before the service call,
            // so the service does not receive it.
            if (selectedCategories == null || !selectedCategories.Contains("Current"))
            {
                currentFolderID = null;
            }

            var report = reportViewService.GetReportsForTree(
                context2,
            defaultReportId,
            defaultFolderId,
                currentFolderID,
            showDefaultReportList, 
            true,
                false, 
                null, 
                null, 
                null);
            List<ReportForTree> reports = new List<ReportForTree>(report);
            // This removal runs only when "Current" was not chosen. List.Remove returns false and
            // leaves the list as it was when no item matches.
            if (defaultFolderId != currentFolderID)
            {
                if (selectedCategories == null || !selectedCategories.Contains("Current"))
                {
                    var reportItemToRemove = report.FirstOrDefault(rt => rt.Id == currentFolderID);
                    reports.Remove(reportItemToRemove);
                }
                
            }

            if (selectedCategories != null)
            {
                
                // The "Root" source adds a placeholder node with empty children. DisplayReportView
                // finds this node by its name and relabels it.
                if (selectedCategories.Contains("Root"))
                {
                    reports.Add(new ReportForTree()
                        { Name = "All Folders" , Children = new ReportForTree[]{} });
                }
               
            }
            return reports.ToArray();
        }

        /// <summary>
        /// Flattens the top of the tree into a list of reports for suggestions, without the default
        /// report list.
        /// </summary>
        public JsonResult GetReportsForSuggestion(string defaultReportId, string defaultFolderId, string currentFolderID, string selectedPickerReportSource)
        {
            ReportForTree[] reports = this.GetReportForTree(defaultReportId, defaultFolderId, currentFolderID, selectedPickerReportSource, false);
            List<ReportForTree> resultReports = new List<ReportForTree>();
            foreach (var report in reports)
            {
                // The exact type comparison skips any node whose runtime type is a subclass of
                // ReportForTree.
                if (report != null && report.GetType() == typeof(ReportForTree))
                {
                    // Non-default reports are kept as they are. Any other node adds only its
                    // direct children that pass the same test, so the search goes one level deep.
                    if (report.IsDefault == false && report.IsReport)
                    {
                        resultReports.Add(report);
                    }
                    else
                    {
                        if (report.Children.Length > 0)
                        {
                            resultReports.AddRange(this.IncludeInSearchResult(report.Children).ToList());
                        }
                    }
                }
            }

            // Items are sorted by name first, so when duplicate ids are removed, the first one in
            // name order is kept. For example, two entries with the same id named "B" and "A"
            // leave only "A".
            reports = resultReports.OrderBy(item => item.Name).ToArray();
            reports = reports.GroupBy(report => report.Id).Select(r => r.First()).ToArray();
            return new DecisionsJsonResult()
            {
                Data = reports.ToArray(),
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }


        private ReportForTree[] IncludeInSearchResult(ReportForTree[] element)
        {
            // Keeps only entries that are reports and are not marked default, in their original
            // order.
            element = element.Where(item => (item.IsDefault == false && item.IsReport)).ToArray();
           
            return element;
        }

        public ActionResult DisplayTagPicker(string entityTypeName, string entityId, string entityType)
        {
            // The three values pass straight through to the tag picker view without any lookup.
            this.ViewData["EntityTypeName"] = entityTypeName;
            this.ViewData["EntityId"] = entityId;
            this.ViewData["EntityType"] = entityType;
            return View("~/Areas/HtmlPage/Views/Page/_TagPicker.cshtml");
        }

        /// <summary>
        /// Returns no content; the service call is the only effect.
        /// </summary>
        public void AddReportToFavorites(string reportId)
        {
            AbstractUserContext context = ContextHolder.GetCurrentUserContext();
            ReportViewServiceClient service = Helpers.ServiceHolder.ReportViewService;
            service.AddReportToFavorites(context, reportId);
        }

        [HttpPost]
        public ActionResult SaveAccountInfo(AccountInfoModel model)
        {
           
            AbstractUserContext context = ContextHolder.GetCurrentUserContext();
            FolderServiceClient service = Helpers.ServiceHolder.FolderService;
            // The folder's data pairs come from the session cache, are changed in place and are
            // then committed as a whole.
            FolderViewData folderViewData = SessionSpecificCache.GetFolderViewData(model.FolderID);
            DataPair[] folderDataPairs = folderViewData.FolderData;
            // Only pairs whose Name matches a case get a new value. All other pairs are sent back
            // unchanged.
            foreach (DataPair pair in folderDataPairs)
                switch (pair.Name)
                {
                    case "FirstName":
                        pair.OutputValue = model.FirstName;
                        break;
                    case "MiddleInitial":
                        pair.OutputValue = model.MiddleInitial;
                        break;
                    case "LastName":
                        pair.OutputValue = model.LastName;
                        break;
                    case "AddressLine1":
                        pair.OutputValue = model.Address1;
                        break;
                    case "AddressLine2":
                        pair.OutputValue = model.Address2;
                        break;
                    case "City":
                        pair.OutputValue = model.City;
                        break;
                    case "State":
                        pair.OutputValue = model.State;
                        break;
                    case "Country":
                        pair.OutputValue = model.Country;
                        break;
                    case "PostalCode":
                        pair.OutputValue = model.PostalCode;
                        break;
                    case "EmailAddress":
                        pair.OutputValue = model.EmailAddress;
                        break;
                    case "TwitterID":
                       pair.OutputValue = model.TwitterId; 
                        break;

                }
            // The full array, including the pairs that were not changed, is written back for the
            // folder.
            service.CommitAdditionalFolderData(context, model.FolderID, folderDataPairs);
            return View("~/Areas/HtmlPage/Views/Page/_AccountInfoView.cshtml", model);
        }
        /// <summary>
        /// Returns a JSON array of three strings: the qqfile request value, the file's Base64
        /// content and its byte length.
        /// </summary>
        public ActionResult UploadDocument(string fileName)
        {
            FileData fileData = FileDataHelper.GetFileData(fileName);
            string base64String = Convert.ToBase64String(fileData.Contents, 0, fileData.Contents.Length);
            List<string> returnValues = new List<string>();
            returnValues.Add(Request["qqfile"]);
            returnValues.Add(base64String);
            returnValues.Add(Convert.ToString(fileData.Contents.Length));

            return Json(returnValues);
        }
        [HttpPost]
        public DecisionsJsonResult UploadImage(string actionUniqueId)
        {
            string base64String;
            byte[] bytes = null;
            // Two upload forms are handled. Without qqfile, the first file of a multipart post is
            // read; with qqfile, the raw request body is the file.
            if (string.IsNullOrEmpty(Request["qqfile"]))
            {
                HttpPostedFileBase fileBase = Request.Files[0];
                using (var ms = new MemoryStream())
                {
                    fileBase.InputStream.CopyTo(ms);
                    bytes = ms.ToArray();
                }
                base64String = Convert.ToBase64String(bytes, 0, bytes.Length);
            }
            else
            {

                bytes = new byte[Request.InputStream.Length];
                long bytesRead = Request.InputStream.Read(bytes, 0, (int)Request.InputStream.Length);
                base64String = Convert.ToBase64String(bytes, 0, bytes.Length);
            }
            // The Base64 text is sent with a text/html content type rather than application/json.
            return new DecisionsJsonResult(){ Data = base64String, ContentType = "text/html"};

        }

        /// <summary>
        /// Marked ChildActionOnly, so it can only be rendered from inside another view, not
        /// requested directly.
        /// </summary>
        [ChildActionOnly]
        public ActionResult AddDocumentPart(Welnotec.Components.Page.AddDocumentPart model
            ,string folderId,string InstanceId )
        {
            AddDocumentModel addDocumentModel = new AddDocumentModel();
            addDocumentModel.addDocumentpart = model;
            addDocumentModel.FolderID = folderId;
            addDocumentModel.InstanceID = InstanceId;
            addDocumentModel.CssClass = model.CssClass;
            AbstractUserContext context = ContextHolder.GetCurrentUserContext();


            DocumentServiceClient serviceClient = Helpers.ServiceHolder.DocumentService;

            // All documents already in the folder are passed to the partial view next to the
            // new-document form.
            Document[] documents = serviceClient.GetDocumentsByFolderId(context, folderId);
            addDocumentModel.AllExistingDocument = documents;
            return PartialView("~/Areas/HtmlPage/Views/Page/_AddDocument.cshtml", addDocumentModel);
        }

        [HttpPost]
        public ActionResult AddDocument(string document, string folderId, string title, string description)
        {
            try
            {
                // An empty document value throws here, and the catch below turns it into a 500
                // response.
                if (string.IsNullOrEmpty(document))
                    throw new ArgumentNullException("No file selected");
                
                FileDataWithReferencePath fileDataWithReferencePath =
                    FileDataHelper.GetFileDataWithReferencePath(document);

                // When no title is given, the stored file's name is used as the title.
                if (string.IsNullOrEmpty(title))
                    title = fileDataWithReferencePath.FileName;
                
                TitleDescriptionAndFile titleDescriptionAndFile = new TitleDescriptionAndFile();
                titleDescriptionAndFile.Title = title;
                titleDescriptionAndFile.File = fileDataWithReferencePath;
                titleDescriptionAndFile.Description = description;

                AbstractUserContext context = ContextHolder.GetCurrentUserContext();
                DocumentServiceClient serviceClient = Helpers.ServiceHolder.DocumentService;

                serviceClient.AddDocument(context, folderId, titleDescriptionAndFile);
            }
            catch (Exception)
            {
                Response.StatusCode = 500; //We need to return an error status or dropzone will think this was success
            }
            // Both success and failure return null, which MVC sends as an empty result; only the
            // status code tells them apart.
            return null;
        }
    }
}
