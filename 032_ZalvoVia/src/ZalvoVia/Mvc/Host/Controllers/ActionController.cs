/*
 * Resolves an action definition into a handler view and renders it as a partial view, falling back
 * to an unknown-handler view when none is found. Each entry point (single entity, a JSON array of
 * entities, a specified group action, a prebuilt action, an import that appends an uploaded file)
 * builds an MvcExecuteActionModel and names the handler the same way: the action type's
 * MvcActionHandler.HandlerName if set, otherwise the type name plus "Handler". IsViewAvailable
 * caches file-system lookups in a shared dictionary under a lock. The property grid actions read
 * context provider snapshots into node views, and SetValue writes one value back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorveNor.Utilities.Data;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.ContextProvider;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;

using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Attributes;
using ZalvoVia.Mvc.Host.Areas.HtmlPage;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;




namespace ZalvoVia.Mvc.Host.Controllers
{
    public partial class ActionController : DecisionsController
    {   
        // Constants
        private const string NAMED_SESSION_VALUE_PREFIX = "NS-";
        public const string ERROR_KEY = "Error";

        #region PropertyGridHandlers

        /// <summary>
        /// This method is used to save value in the context provider node property grid.
        /// </summary>
        /// <param name="editingContextId"></param>
        /// <param name="path"></param>
        /// <param name="outputValue"></param>
        public static void SetValue(string editingContextId, string path, object outputValue)
        {
            // The path is comma-separated, so "Settings,Name" becomes ["Settings","Name"]. The
            // value is wrapped in a DataPair named "value" before it is sent to the editing
            // context.
            string[] pathArray = path.Split(',');
            DataPair dataPair = new DataPair("value", outputValue);
            ServiceHolder.ContextProviderService.SetValue(ContextHolder.GetCurrentUserContext(), editingContextId, pathArray, dataPair);
        }

        #endregion


        [DecisionsActionAuthorize]
        public ActionResult RunActionMobile(ActionDetailsModel model)
        {
            // A missing model or missing ParamsPair redirects to Home/Index instead of rendering
            // the partial.
            if (model == null || model.ParamsPair == null)
            {
                return RedirectToAction("Index", "Home");
            }

            ViewBag.IsMobileRequest = isMobileRequest;
            // A null title is replaced with an empty string before decoding, so the view never
            // receives null.
            model.Title = HttpUtility.UrlDecode(model.Title ?? string.Empty);
            return PartialView(model);
        }

        [DecisionsActionAuthorize]
        public ActionResult RunAction(string actionUniqueId, string entityId, string className, string folderId = null, string navigationBehavior = "Default")
        {
            // Both ids arrive URL-encoded and are decoded before the emptiness checks, so the
            // checks apply to the decoded values.
            actionUniqueId = HttpUtility.UrlDecode(actionUniqueId);
            entityId = HttpUtility.UrlDecode(entityId);

            if (string.IsNullOrEmpty(actionUniqueId)) throw new ArgumentNullException("actionUniqueId");
            if (string.IsNullOrEmpty(entityId)) throw new ArgumentNullException("entityId");

            ViewBag.EntityID = entityId;
            ViewBag.NavigationBehavior = navigationBehavior;
            // The unique id is expected to be pipe-separated with at least three parts; "a|b|c"
            // yields "c", and fewer than three parts throws IndexOutOfRangeException.
            ViewBag.actionUniqueId = actionUniqueId.Split('|')[2];
            ViewBag.IsMobileRequest = isMobileRequest;

            var model = new MvcExecuteActionModel(actionUniqueId, entityId, className);

            // When the model resolves no action type, both view searches are skipped and the
            // unknown-handler view is rendered.
            if (model.BaseActionType != null)
            {
                model.FolderId = HttpUtility.UrlDecode(folderId);

                // An explicit handler name wins; otherwise an action type named FooAction gives
                // "FooActionHandler".
                string handler = (model.BaseActionType.MvcActionHandler != null && !string.IsNullOrEmpty(model.BaseActionType.MvcActionHandler.HandlerName))
                                    ? model.BaseActionType.MvcActionHandler.HandlerName
                                    : string.Format("{0}Handler", model.BaseActionType.GetType().Name);

                // Find Action handler in system folder ~/Views/Action/..
                string viewName = handler;
                // The first search is under ~/Views/Action and its subfolders, through the cached
                // lookup.
                if (IsViewAvailable(viewName, ControllerContext))
                    return PartialView(viewName, model);

                // find action handler in plugins folder ~/Areas/{pluginFolder}
                string pluginFolder = PageController.FindRegisteredView(model.BaseActionType.GetType().FullName);
                // If the action type's full name is registered to a plugin folder, the path is
                // built directly; folder "Reports" with handler "FooActionHandler" gives
                // "~/Areas/Reports/FooActionHandler.cshtml". This branch does not check that the
                // file exists.
                if (!string.IsNullOrEmpty(pluginFolder))
                {
                    var viewPath = string.Format("~/Areas/{0}/{1}.cshtml", pluginFolder, viewName);
                    // The resolved path is recorded in PageController.availableViews under the
                    // model's type full name, overwriting any earlier entry.
                    PageController.availableViews[model.GetType().FullName] = viewPath;
                    return PartialView(viewPath, model);
                }
            }

            // If handler view not found return unkown handler view;
            return PartialView("~/Views/Action/UnkownActionHandler.cshtml", model);
        }


        
        [DecisionsActionAuthorize]
        public ActionResult RunGroupAction(string actionUniqueId, string entityId, string folderId, string className, string navigationBehavior = "Default")
        {
            actionUniqueId = HttpUtility.UrlDecode(actionUniqueId);
            entityId = HttpUtility.UrlDecode(entityId);
            folderId = HttpUtility.UrlDecode(folderId);
            var serializer = new JavaScriptSerializer();
            // Here entityId carries a JSON array of EntityAction rather than a single id. The
            // first element's EntityId seeds the model, so an empty array throws
            // IndexOutOfRangeException.
            var entityActions = serializer.Deserialize<TorveNor.ServiceLayer.Services.Folder.EntityAction[]>(entityId);
            var model = new MvcExecuteActionModel(actionUniqueId, entityActions[0].EntityId, className);
            // BaseActionType is dereferenced directly here, so a model with no action type throws
            // NullReferenceException instead of reaching the unknown-handler view.
            var handler = (model.BaseActionType.MvcActionHandler != null && !string.IsNullOrEmpty(model.BaseActionType.MvcActionHandler.HandlerName))
                            ? model.BaseActionType.MvcActionHandler.HandlerName
                            : string.Format("{0}Handler", model.BaseActionType.GetType().Name);

            model.FolderId = folderId;
            ViewBag.EntityInfo = entityActions;

            // The entity list is exposed both as ViewBag.EntityInfo and on the model.
            model.EntityActionsInfo = entityActions;
            ViewBag.NavigationBehavior = navigationBehavior;
            ViewBag.IsMobileRequest = isMobileRequest;
            ViewBag.IsGroupAction = true;

            var viewName = handler;
            // Group actions are searched for only under ~/Views/Action, with no plugin area
            // lookup.
            if (IsViewAvailable(viewName, ControllerContext))
                return PartialView(viewName, model);
            else
                return PartialView("~/Views/Action/UnkownActionHandler.cshtml", model);
        }

        /// <summary>
        /// This API is called when the user enters from a dynamic report.  A lot of times, no info is known (id or otherwise),
        /// so we give it the serialized SpecifiedGroupAction and pass that in to find an applicable group action for that user,
        /// create it on the server, and then return it.
        ///
        /// The client AJAXes this and on success, calls executeAction via a callback.
        /// </summary>
        /// <param name="serializedEntityTypeAndIds"></param>
        /// <param name="serializedSpecifiedGroupAction"></param>
        /// <returns></returns>
        [DecisionsActionAuthorize]
        [HttpGet, HttpPost]
        public ActionResult RunSpecifiedGroupAction(string serializedEntityTypeAndIds, string serializedSpecifiedGroupAction)
        {
            var serializer = new JavaScriptSerializer();
            // Both parameters are JSON strings, and the lookup is limited to the MULTI_USER entity
            // action type.
            var entityTypeAndIds = serializer.Deserialize<EntityTypeAndId[]>(serializedEntityTypeAndIds);
            var specifiedGroupAction = serializer.Deserialize<SpecifiedGroupAction>(serializedSpecifiedGroupAction);
            var group = ServiceHolder.FolderService.GetActionBySpecifiedGroupAction(UserContextHolder.GetCurrentUserContext(),
                                                                      new[] {EntityActionType.MULTI_USER}, entityTypeAndIds, 
                                                                      specifiedGroupAction);
            // A missing group raises BusinessRuleException rather than rendering the
            // unknown-handler view.
            if (group == null)
            {
                throw new BusinessRuleException("Group action not found");
            }

            var model = new MvcExecuteActionModel(group.Action);
            var handler = (model.BaseActionType.MvcActionHandler != null && !string.IsNullOrEmpty(model.BaseActionType.MvcActionHandler.HandlerName))
                            ? model.BaseActionType.MvcActionHandler.HandlerName
                            : string.Format("{0}Handler", model.BaseActionType.GetType().Name);

            // Remove Extension data doesn't support POSTING complex objects.. So this should fix our issues..
            foreach (var entityAction in group.Entities)
            {
                entityAction.ExtensionData = null;
            }
            // The first entity supplies the model's EntityId, so an empty entity list throws
            // IndexOutOfRangeException.
            model.EntityId = group.Entities[0].EntityId;

            ViewBag.EntityInfo = group.Entities;

            model.EntityActionsInfo = group.Entities;
            ViewBag.IsMobileRequest = isMobileRequest;

            var viewName = handler;
            // Like group actions, this checks only ~/Views/Action, and its fallback view is
            // rendered without a model.
            if (IsViewAvailable(viewName, ControllerContext))
                return PartialView(viewName, model);
            else
                return PartialView("~/Views/Action/UnkownActionHandler.cshtml");
        }

        [DecisionsActionAuthorize]
        public ActionResult RunBaseActionTypeAction(BaseActionType action, string entityId, string folderId = null, string navigationBehavior = "Default")
        {
            // The action object is used as given, with no lookup by id, so callers can pass an
            // action they have already modified.
            var model = new MvcExecuteActionModel(action, entityId);

            model.FolderId = folderId;

            var handler = (model.BaseActionType.MvcActionHandler != null && !string.IsNullOrEmpty(model.BaseActionType.MvcActionHandler.HandlerName))
                            ? model.BaseActionType.MvcActionHandler.HandlerName
                            : string.Format("{0}Handler", model.BaseActionType.GetType().Name);

            var viewName = handler;
            if (IsViewAvailable(viewName, ControllerContext))
                return PartialView(viewName, model);
            else
                return PartialView("~/Views/Action/UnkownActionHandler.cshtml", model);
        }

        [DecisionsActionAuthorize]
        public ActionResult RunImportAction(string actionUniqueName, string entityId, string fileName, string folderId = null, string navigationBehavior = "Default")
        {
            // The action is looked up by unique name, and only a RunFlowWithDataAction is
            // accepted.
            var action = ServiceHolder.FolderService.GetActionByUniqueName(ContextHolder.GetCurrentUserContext(), actionUniqueName);

            if ((action as RunFlowWithDataAction) == null)
                throw new InvalidOperationException($"'Import' action not found.");

            FileReference importFile = FileDataHelper.GetFileReference(fileName);
            // Existing Data is copied (null counts as empty), a "FileUpload" pair holding the file
            // reference is appended, and the array is written back to the action; an action with
            // two pairs ends with three.
            List<DataPair> actionData = new List<DataPair>((action as RunFlowWithDataAction).Data ?? new DataPair[] {});
            actionData.Add(new DataPair { Name = "FileUpload", OutputValue = importFile });

            (action as RunFlowWithDataAction).Data = actionData.ToArray();

            // Delegating reuses the same handler-name rule and view lookup as other prebuilt
            // actions.
            return RunBaseActionTypeAction(action, entityId, folderId, navigationBehavior);
        }
        
        [DecisionsActionAuthorize]
        public ActionResult RunActionsInNewWindow(string actionUniqueId, string entityId)
        {
            // Only decodes the ids and places them in ViewBag; the full view is rendered, not a
            // partial.
            actionUniqueId = HttpUtility.UrlDecode(actionUniqueId);
            entityId = HttpUtility.UrlDecode(entityId);
            ViewBag.ActionUniqName = actionUniqueId;
            ViewBag.EntityId = entityId;

            return View("~/Views/Action/RunActionsInNewWindow.cshtml");
        }

        /// <summary>
        /// This method used to check if view is available or not.
        /// The purpose is to avoid unwanted file IO each time, used ConcurrentDictionary for the same!
        /// </summary>
        /// <param name="viewName"></param>
        /// <param name="controllerContext"></param>
        public static bool IsViewAvailable(string viewName, ControllerContext controllerContext)
        {
            // One lock covers the cache check, the file-system search and the update, so
            // concurrent requests serialize on every lookup.
            lock (isViewAvailable)
            {
            if (isViewAvailable.ContainsKey(viewName))
                return isViewAvailable[viewName];

            // The entry is added as false before the file system is searched, so a failed search
            // leaves false cached. The lookup and the add run under one lock, so requests for the
            // same name cannot both add it.
            isViewAvailable.Add(viewName, false);
            
            // This is the default root, used for plain handler names.
            var searchDir = controllerContext.HttpContext.Server.MapPath($"~/Views/Action/");

            // Names starting with ~/Views are treated as full virtual paths and checked as one
            // file. Other names are searched recursively as "<name>.cshtml", so "FooActionHandler"
            // matches ~/Views/Action/Sub/FooActionHandler.cshtml.
            if (viewName.StartsWith("~/Views", StringComparison.OrdinalIgnoreCase))
            {
                searchDir = controllerContext.HttpContext.Server.MapPath(viewName);
                if (System.IO.File.Exists(searchDir))
                {
                    isViewAvailable[viewName] = true;
                }
            }
            else
            {
                var result = Directory.GetFiles(searchDir, $"{viewName}.cshtml", SearchOption.AllDirectories);
                if (result.Length != 0)
                {
                    isViewAvailable[viewName] = true;
                }
            }

            // The cached result, true or false, is returned on every later call for this name,
            // since nothing here removes entries; a view added afterward is not found through this
            // method.
            return isViewAvailable[viewName];
            }
        }

        #region Controller Actions for PropertyGrid

        public ActionResult RefreshPropertyGridNode(string editorId, string pathString, string reportInstanceId = "", string showRteFilter = "1")
        {
            // The path uses the same comma-separated form as SetValue.
            string[] path = pathString.Split(',');
            ContextProviderNode node = null;
            try
            {
                // Only the node at the given path is fetched, not the whole editing context.
                node = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(),
                                                                               editorId, path);
            }
            catch (Exception)
            {
                // We get a node not found since it's an internal class and no longer exists.
                return Content("");
            }
            // The model carries the editor id and path so the rendered node can address itself in
            // later refreshes.
            var nodemodel = new ContextProviderNodeModel();
            nodemodel.EditingContextID = editorId;
            nodemodel.ContextProviderNode = node;
            nodemodel.Path = path;
            ViewBag.IsMobile = isMobileRequest;
            // Category nodes get the category view; every other node gets the property view along
            // with the RTE settings.
            if (node.Node is ContextCategoryNode)
            {
                return PartialView("~/Views/Action/PropertyGrid/CategoryNodeView.cshtml", nodemodel);
            }
            else
            {
                // The key is suffixed with the report instance id, so "r1" gives
                // "LoadReportRTEOpenClose_r1", and the default empty id gives
                // "LoadReportRTEOpenClose_".
                ViewData["LoadReportRTEOpenClose"] = "LoadReportRTEOpenClose_" + reportInstanceId;
                ViewData["ShowRTEFilter"] = showRteFilter;
                return PartialView("~/Views/Action/PropertyGrid/PropertyNodeView.cshtml", nodemodel);
            }
        }

        public ActionResult RefreshPropertyGrid(string editingContextId)
        {
            // A null or empty id returns EmptyResult without calling the context provider service.
            if (!string.IsNullOrEmpty(editingContextId))
            {
                // Unlike the node refresh, this takes the full snapshot, and its exceptions are
                // not caught.
                ContextProviderNode node = ServiceHolder.ContextProviderService.GetSnapshot(ContextHolder.GetCurrentUserContext(),
                                                                                   editingContextId);
                var nodemodel = new ContextProviderNodeModel()
                                    {
                                        ContextProviderNode = node,
                                        EditingContextID = editingContextId,
                                        HideOkCancelButtons = true // Hide Ok/Cancel buttons for internal RTE's
                                    };
                // This flag is set only on this path; the node refresh does not set it.
                ViewBag.IsDynamicObject = true;
                return PartialView("~/Views/Action/PropertyGrid/PropertyNodesView.cshtml", nodemodel);
            }

            return new EmptyResult();
        }
        #endregion

    }
}
