/*
 * Backs the browser-side editors for data structures and their members, and also serves file
 * upload and display, folder timelines, a folder tree built from path strings, and an entity
 * picker. Most actions take the current user context, pass it to a service in ServiceHolder, and
 * return the service's result either as JSON or as the model of a view. Data structure editing
 * works through sessions: a session is opened or created, members are added, changed or removed by
 * session id and member id, checked for validation issues, and then committed or cancelled. The
 * tree and timeline actions do their own shaping here: they turn slash-separated paths into linked
 * nodes and order folder states by start date.
 */
namespace ZalvoVia.Mvc.Host.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;
    using ZalvoVia.Mvc.Host.Helpers;
    using TorveNor;
    using TorveNor.Design.DataStructure;
    using TorveNor.Design.ObjectBrowser;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ObjectLockService;
    using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Actions.Folder;
    using TorveNor.ServiceLayer.Services.Document;
    using TorveNor.ServiceLayer.Services.Folder;
    using Newtonsoft.Json;
    using ZalvoVia.Security;
    using TorveNor.Data.DataTypes;
    using ZalvoVia.Mvc.Host.Models;
    using ZalvoVia.Mvc.Host.Models.PropertyGrid;
    using TorveNor.Utilities;
    using System.Web;

    public partial class ActionController : DecisionsController
    {
        #region DataMember

        /// <summary>
        /// Opens a quick-add edit context and renders it in the generic property grid. The three
        /// service calls depend on one another in order: the session id registers an editor, and
        /// the editing context id that the registration returns is the key for the snapshot. Both
        /// ids reach the client, so a later SubmitDataMemberQuickAddValues call can name them.
        /// </summary>
        public ActionResult DataMemberQuickAdd(Boolean isEnumDataType)
        {
            string sessionId = ServiceHolder.DataStructureService
                .GetEditContextForQuickAdd(ContextHolder.GetCurrentUserContext(), isEnumDataType);

            string editingContextId = ServiceHolder.ContextProviderService.RegisterEditor(ContextHolder.GetCurrentUserContext(), sessionId);
            ContextProviderNode node =  ServiceHolder.ContextProviderService.GetSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId);

            var model = new ContextProviderNodeModel()
            {
                EditingContextID = editingContextId,
                ContextProviderNode = node
            };
            ViewBag.IsMobileRequest = isMobileRequest;
            ViewBag.IsDynamicObject = true;
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
        }

        /// <summary>
        /// Json is called without JsonRequestBehavior.AllowGet, so MVC refuses GET requests to this
        /// action and to the other JSON actions below; the client has to post.
        /// </summary>
        public ActionResult SubmitDataMemberQuickAddValues(string editingContextId, string sessionId, bool isEnumList)
        {
            var model = ServiceHolder.DataStructureService.SubmitDataMemberQuickAddValues(ContextHolder.GetCurrentUserContext(), editingContextId, sessionId, isEnumList);

            return Json(model);
        }

        public ActionResult EditDefinedDataStructure(string sessionId, string entityType)
        {
            DataStructureSessionValue entity = ServiceHolder.DataStructureService.EditDefinedDataStructure(ContextHolder.GetCurrentUserContext(), sessionId, entityType);

            return Json(entity);
        }

        /// <summary>
        /// Returning null from an MVC action produces an empty response, so the client learns only
        /// whether the call succeeded or threw.
        /// </summary>
        public ActionResult CancelDataStructureOwnedSessionEdit(string sessionId)
        {
            ServiceHolder.DataStructureService.CancelDataStructureOwnedSessionEdit(ContextHolder.GetCurrentUserContext(), sessionId);
            return null;
        }

        public ActionResult CreateOwnedDefinedDataStructure(string sessionId, Boolean isEnumList)
        {
            DataStructureSessionValue entity = ServiceHolder.DataStructureService.CreateOwnedDefinedDataStructure(ContextHolder.GetCurrentUserContext(), sessionId, isEnumList);

            return Json(entity);
        }

        public ActionResult CreateDataMember(string sessionId, string name)
        {
            DataMemberSessionValue entity = ServiceHolder.DataStructureService.AddDataStructureMember(ContextHolder.GetCurrentUserContext(), sessionId, name);

            return Json(entity);
        }

        public ActionResult CheckDataMemberValidationIssues(string sessionId, string id)
        {
            return Json(ServiceHolder.DataStructureService.CheckDataMemberValidationIssues(ContextHolder.GetCurrentUserContext(), sessionId, id));
        }

        public ActionResult CheckDataStructureValidationIssues(string sessionId, string id)
        {
           return Json(ServiceHolder.DataStructureService.CheckDataStructureValidationIssues(ContextHolder.GetCurrentUserContext(), sessionId));
        }

        /// <summary>
        /// The posted id list is converted to an array so that every session's issues are collected
        /// in a single service call.
        /// </summary>
        public ActionResult GetAllValidationIssuesForDataStructure(List<string> sessionIds)
        {
            return Json(ServiceHolder.DataStructureService.GetAllValidationIssuesForDataStructure(ContextHolder.GetCurrentUserContext(), sessionIds.ToArray()));
        }

        /// <summary>
        /// Sends one edited field of a data member to the service call that matches that field.
        /// Both the session path and the member id go to each setter.
        /// </summary>
        public ActionResult SetDataMemberValue(string path, string fieldName, string value, string id, bool isComplexType)
        {
            // Enum.Parse is case-sensitive, so fieldName must match a DataMemberFieldType member
            // name exactly. An unknown name throws an ArgumentException before anything is
            // changed.
            DataMemberFieldType type = (DataMemberFieldType)Enum.Parse(typeof(DataMemberFieldType), fieldName);
            DataMemberSessionValue model = null;
            switch (type)
            {
                case DataMemberFieldType.RelationshipName:
                    model = ServiceHolder.DataStructureService.SetDataMemberName(ContextHolder.GetCurrentUserContext(), path, id, value);
                    break;
                // The same field takes one of two setters, depending on whether the client marks
                // the chosen type as complex.
                case DataMemberFieldType.RelatedToDataType:
                    if (!isComplexType)
                        model = ServiceHolder.DataStructureService.SetDataMemberType(ContextHolder.GetCurrentUserContext(), path, id, value);
                    else
                        model = ServiceHolder.DataStructureService.SetDataMemberComplexType(ContextHolder.GetCurrentUserContext(), path, id, value);
                    break;
                case DataMemberFieldType.IsList:
                    // bool.Parse accepts only "true" or "false", in any letter case. Any other
                    // text throws a FormatException.
                    bool newValue = bool.Parse(value);
                    model = ServiceHolder.DataStructureService.SetDataMemberIsList(ContextHolder.GetCurrentUserContext(), path, id, newValue);
                    break;
                // Any field type not handled above is rejected with an exception, and the member
                // is left unchanged.
                default:
                    throw new Exception();
            }

            return Json(model);
        }

        public ActionResult SetEnumDataTypeValue(string sessionId, string[] values, string id)
        {
            DataMemberSessionValue entity = ServiceHolder.DataStructureService.SetEnumDataTypeValue(ContextHolder.GetCurrentUserContext(), sessionId, id, values);

            return Json(entity);
        }

        public ActionResult SetValueListDataType(string sessionId, string value)
        {
            DataStructureSessionValue entity = ServiceHolder.DataStructureService.SetValueListDataType(ContextHolder.GetCurrentUserContext(), sessionId, value);

            return Json(entity);
        }

        public ActionResult SetDataStructureName(string sessionId, string name)
        {
            DataStructureSessionValue entity = ServiceHolder.DataStructureService.SetDataStructureName(ContextHolder.GetCurrentUserContext(), sessionId, name);

            return Json(entity);
        }

        public ActionResult GetDataStructureDataMemberNewRowPartial(string sessionId)
        {
            // The session id string is the view's model, so the new row can address its session.
            return PartialView("~/Views/Action/DataStructureEditor/NewDataMemberRow.cshtml", sessionId);
        }

        public ActionResult CommitDataStructureEditSession(string sessionId)
        {
            ServiceHolder.DataStructureService.CommitDataStructureEditSession(ContextHolder.GetCurrentUserContext(), sessionId);
            return null;
        }

        /// <summary>
        /// The editor is opened from the entity's id and type rather than from an existing session
        /// id, and the session value it returns becomes the editor view's model.
        /// </summary>
        public ActionResult LoadDataStructureEditor(string entityid ,string entityType)
        {
            DataStructureSessionValue entity = ServiceHolder.DataStructureService.EditDefinedDataStructureByName(ContextHolder.GetCurrentUserContext(), entityid, entityType);
            return PartialView("~/Views/Action/DataStructureEditor/DataStructureEditor.cshtml", entity);
        }

        public void ResetLock(string lockId)
        {
            // The lock is taken under the current user's context for sixty minutes, and the action
            // returns no content.
            ObjectLockServiceClient client = new ObjectLockServiceClient();
            //use the lock function instead of unlock with check for entity LogicalNameValue in DataMember: quick fix to unlock displayed variable locks after closing a dialog window without saving
            client.LockObject(ContextHolder.GetCurrentUserContext(), lockId, TimeSpan.FromMinutes(60));
        }

        #endregion

        /// <summary>
        /// This remove call answers with a DataStructureSessionInfo, not the session value that the
        /// other member actions return.
        /// </summary>
        public ActionResult DeleteDataMember(string sessionId, string id) {
            DataStructureSessionInfo entity = ServiceHolder.DataStructureService.RemoveDataMemberById(ContextHolder.GetCurrentUserContext(), sessionId, id);

            return Json(entity);
        }

        /// <summary>
        /// When the client leaves them out, translate defaults to false and openInDialog to true.
        /// </summary>
        public ActionResult GetFileUploadArea(string id, bool isMultiFileUpload, bool translate = false, bool openInDialog = true)
        {
            var model = new FileUploadAreaModel()
            {
                Id = id,
                IsMultiFileUpload = isMultiFileUpload,
                Translate = translate,
                OpenInDialog = openInDialog
            };
            return PartialView("~/Areas/HtmlPage/Views/Page/_CommonFileUploadAreaView.cshtml", model);
        }

        public ActionResult DisplayImageFile(string fname)
        {
            FileData fData = FileDataHelper.GetFileData(fname);
            // A file type missing from the MIME map is sent as a generic binary stream.
            String contentType = "application/octet-stream";
            if (MimeTypesHolder.MimeTypes.ContainsKey(fData.FileType))
            {
                contentType = MimeTypesHolder.MimeTypes[fData.FileType];
            }

            // Some file data arrives without contents, so ConvertToClient is called on it before
            // the bytes are written to the response.
            if (fData.Contents == null)
                FileDataHelper.ConvertToClient(fData);

            return File(fData.Contents, contentType);
        }

        public ActionResult GetFoldertimelineItems(FolderTimelineModel model)
        {
            var result = TimelineResultModel.Create(model);
            return View("~/Areas/HtmlPage/Views/Page/FolderTimeLineListItemsView.cshtml", result);
        }

        /// <summary>
        /// This action builds the same timeline result as GetFoldertimelineItems but renders it as
        /// a case state list. The view reads the time-stamp switch from ViewBag.
        /// </summary>
        public ActionResult GetRuntimeStateList(FolderTimelineModel model)
        {
            var result = TimelineResultModel.Create(model);
            ViewBag.TurnOffTimeStamps = model.TurnOffTimeStamps;
            return View("~/Areas/HtmlPage/Views/Page/RuntimeCaseStateList.cshtml", result);
        }

        /// <summary>
        /// Builds a flat list of tree nodes from comma-separated paths, linking each node to its
        /// parent through Parent. Example: the paths "A/B,A/C" with "A/C" selected give three
        /// nodes. A is a root with children, and B and C sit under it. On the second path, A is
        /// reused and expanded, and C is created and selected but not expanded. An empty or null
        /// treeNode returns null.
        /// </summary>
        public ActionResult GenerateNodesForTreeView(string treeNode, string defaultSelected) { 
        var nodes = new List<SimpleTreeNode>();
             if (!string.IsNullOrEmpty(treeNode))
            {
                var paths = treeNode.Split(',');
                foreach (var node in paths)
                {                    
                     // A whole path is selected only if it equals defaultSelected, ignoring case
                     // under the current culture. Every segment of that path then gets its flags.
                     var IsSelectedNode = node.Equals(defaultSelected, StringComparison.CurrentCultureIgnoreCase);
                     // Empty segments are dropped, so "/A//B/" gives the segments A and B. A path
                     // with no segments adds no nodes.
                     var folders = node.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                     SimpleTreeNode pre = null;
                     var n = folders.Length;
                     var level = 0;
                     foreach (var folder in folders)
                     {
                         level++;

                         // An existing node is found by folder name, searching the whole
                         // flat list. Among matches, the one under the current parent is used.
                         if (nodes.Any(m => m.Name.Equals(folder, StringComparison.CurrentCultureIgnoreCase)))
                         {
                             var item = nodes.Where(m => m.Name.Equals(folder, StringComparison.CurrentCultureIgnoreCase) && m.Parent == pre).Select(o => o).FirstOrDefault();
                             // The existing node is reused only when its parent is the node
                             // reached so far on this path (none for a root segment).
                             // Otherwise a new node with the same name is created below.
                             if (item != null)
                             {
                                 pre = item;

                                 // Every segment except the last is expanded on the selected path.
                                 // A single-segment path is both expanded and selected.
                                 if (((level <= n - 1 || n == 1)) && IsSelectedNode)
                                 {
                                     item.IsExpanded = true;
                                 }

                                 if (level == n && IsSelectedNode)
                                     {
                                     item.IsSelected = true;
                                 }
                                 continue;
                             }
                         }

                         var newNode = new SimpleTreeNode() {
                             Name = folder,
                             InstanceId = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId()
                         };

                         nodes.Add(newNode);
                         // Setting the parent also marks that parent as having children, which the
                         // tree needs before any children are loaded.
                         newNode.Parent = pre;
                         if(pre != null)
                         {
                             pre.HasChildren = true;
                         }
                         if (((level <= n - 1 || n == 1)) && IsSelectedNode)
                         {
                             newNode.IsExpanded = true;
                         }

                         if (level == n && IsSelectedNode)
                         {
                             newNode.IsSelected = true;
                         }

                         pre = newNode;

                     }
                 }
                 return Json(nodes);
            }
             return null;
        }

        /// <summary>
        /// Maps the uploaded file name to the id under which its chunks were stored, reads the
        /// content back, and adds it to the folder as a document titled with the file name. Missing
        /// contents become an empty byte array. The string that AddDocument returns is passed back
        /// to the caller.
        /// </summary>
        public string UploadFileAsDocument(string folderId, string fileName)
        {
            var realFileName = FileDataHelper.GetIdFromUploadedFileName(fileName);
            var fData = FileDataHelper.DownloadContentInChunk(realFileName);
            return ServiceHolder.DocumentService.AddDocument(UserContextHolder.GetCurrentUserContext(), folderId, new TitleDescriptionAndFile()
            {
                Title = fData.FileName,
                File = new FileData(fData.FileName, fData.Contents ?? new byte[0])
            });
        }

        #region Timeline

        public ActionResult GetHorizontalTimeline(string folderId, bool doNotUseStateColor = false)
        {
            // An empty folder id renders nothing instead of calling the folder service.
            if (!string.IsNullOrEmpty(folderId))
            {
                var states = ServiceHolder.FolderService.GetFolderStates(ContextHolder.GetCurrentUserContext(), folderId);
                var models = states.Select(s => new FolderStateModel(s)).ToArray();

                return RenderHorizontalTimeline(models);
            }
            else
                return new EmptyResult();
        }

        /// <summary>
        /// Builds a timeline from state names joined by "_*_". A null string becomes an empty
        /// timeline. Example: "Open_*_Review_*_Done" with currentState "Review" marks Review as
        /// Current and the other two as Completed, using an exact, case-sensitive comparison.
        /// </summary>
        public ActionResult GetDefinedHorizontalTimeline(string states, string currentState)
        {
            var values = (states ?? "").Split(new[] { "_*_" }, StringSplitOptions.RemoveEmptyEntries);
            var models = values.Select(s => new FolderStateModel()
            {
                StateName = s,
                StateType = s == currentState ? FolderStateType.Current : FolderStateType.Completed
            }).ToArray();

            return RenderHorizontalTimeline(models);
        }

        private ActionResult RenderHorizontalTimeline(FolderStateModel[] timelineDatas)
        {
            // OrderBy is stable, so states with equal start dates keep the order in which they
            // arrived.
            var reorderedModels = timelineDatas.OrderBy(f => f.StartDate).ToArray();
            return View("~/Areas/HtmlPage/Views/Page/HorizontalTimelineView.cshtml", reorderedModels);
        }

        #endregion

        #region Entity Picker Tree

        /// <summary>
        /// Gathers the manual service and manual user actions for each entity. Entities for which
        /// the service returns null are left out. Dictionary.Add throws if a pair equals one
        /// already added. A null array yields an empty list.
        /// </summary>
        public ActionResult GetEntitiesActions(EntityTypeAndId[] entityTypeAndIds)
        {
            var result = new Dictionary<EntityTypeAndId, ActionHeader[]>();
            var context = UserContextHolder.GetCurrentUserContext();
            if (entityTypeAndIds != null)
            {
                foreach (var pair in entityTypeAndIds)
                {
                    var actionHeaders = ServiceHolder.CommonActionService.GetActionHeadersForAnyEntity(context, 
                        new EntityActionType[] { EntityActionType.ManualServiceAction, EntityActionType.ManualUserAction }, pair.EntityTypeName, pair.EntityId);
                    if (actionHeaders != null)
                    {
                        result.Add(pair, actionHeaders);
                    }
                }
            }
            // Each dictionary entry is projected to a key/value object, so the response is a
            // sequence of pairs rather than a dictionary with object keys.
            var items = result.Select(s => new AnonymousObj<EntityTypeAndId,ActionHeader[]>(s.Key, s.Value));
            return new DecisionsJsonResult() { Data = items };
        }

        public ActionResult GetEntityPickerControl(string contextId, string pathString, string currentfolderid, string data, string currentEntityName, string currentEntityId)
        {
            
            var jsonSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The picker state arrives as a JSON string and is deserialized into the tree model.
            // The raw string is also passed on with the deserialized model.
            var dataContext = jsonSerializer.Deserialize(data, typeof(EntityPickerTreeModel)) as EntityPickerTreeModel;

            return EntityPickerControlView(contextId, dataContext, currentfolderid, data, currentEntityName, currentEntityId);
        }
        #endregion
    }
}
