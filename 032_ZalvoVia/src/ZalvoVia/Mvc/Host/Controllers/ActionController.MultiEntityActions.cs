/*
 * Exposes the controller actions that browser-side editors call to change several entities at
 * once, to pick configuration elements, and to open property-grid dialogs for report runtime
 * filters and wizards. Most multi-entity actions take a JSON array of EntityAction in entityInfo,
 * deserialize it with JavaScriptSerializer and pass it to ServiceHolder.CommonActionService under
 * the current user context. The filter dialogs all follow the same order: build a runtime edit id
 * from the report service, register it with ContextProviderService to get an editing context id,
 * take a snapshot of that context, and render it in the shared PropertyGridView. The wizard
 * actions keep their model and a per-editor step counter in TempData and write them back on each
 * call so they survive into the next request.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using ZalvoVia.Security;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using System.Web.Script.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using System.Web;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Support;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Context;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ServiceCatalog;


namespace ZalvoVia.Mvc.Host.Controllers
{
    public partial class ActionController : DecisionsController
    {
        #region LoadSubElementRegistrationPickerTree/SetElementRegistrationPickerValue/LoadSubElementRegistrationPickerTree
        /// <summary>
        /// Returns the child elements of folderId for a registration picker, filtered by the
        /// picker's editor configuration; path must be non-null and comma-separated, so "a,b"
        /// becomes the node path ["a", "b"].
        /// </summary>
        public ActionResult LoadSubElementRegistrationPickerTree(string editingContextId, string path, string folderId)
        {
            var userContext = ContextHolder.GetCurrentUserContext();
            var realPath = path.Split(',');
            var contextProviderNode = ServiceHolder.ContextProviderService.GetPartialSnapshot(ContextHolder.GetCurrentUserContext(), editingContextId, realPath);

            var context = new ContextProviderNodeModel();
            context.EditingContextID = editingContextId;
            context.ContextProviderNode = contextProviderNode;
            context.Path = realPath;

            // The picker node is expected to carry the element types at configuration index 0 and
            // the filter at index 1; the hard cast throws if index 0 holds another type, while the
            // as-cast turns a wrong type at index 1 into a null filter.
            var typesToFilterBy = (ElementType[])context.ContextProviderNode.EditorConfigurationValues[0].OutputValue;
            var filter = context.ContextProviderNode.EditorConfigurationValues[1].OutputValue as BaseElementRegistrationFilter;

            var elems = ServiceHolder.ConfigurationStorageService.GetSubElementsForTree(userContext, folderId, true, typesToFilterBy, filter);

            // Json is called with the default JsonRequestBehavior, so MVC answers only POST
            // requests here and refuses GET.
            return Json(elems);
        }

        /// <summary>
        /// Writes the chosen entityId into the editing context at path through the controller's
        /// SetValue; note that SetValue takes path before the value.
        /// </summary>
        public ActionResult SetElementRegistrationPickerValue(string editingContextId, string entityId, string path)
        {
            SetValue(editingContextId, path, entityId);
            return new EmptyResult();
        }
        #endregion
        #region UpdateThemeValue
        /// <summary>
        /// Resolves the theme id from its display name and makes that theme the default for the
        /// current user context.
        /// </summary>
        public ActionResult UpdateThemeValue(string editingContextId, string path, string themeName)
        {
            var userContext = ContextHolder.GetCurrentUserContext();
            var entityID = ServiceHolder.ThemeService.GetThemeIdByName(userContext, themeName);

            ServiceHolder.ThemeService.SetDefaultTheme(userContext, entityID);
            return new EmptyResult();
        }
        #endregion
        #region Folder View Actions


        /// <summary>
        /// Persists a new display order for service catalog items and re-renders them as rows; keys
        /// is a '|'-separated list of item ids in their new order.
        /// </summary>
        public ActionResult ReorderItems(string entityId,
            string folderId,
            string componentId,
            string keys)
        {

            List<ServiceCatalogItem> updatedServices = new List<ServiceCatalogItem>();
            
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            // A null keys string leaves keysArray null, which skips the loop and renders an empty
            // list.
            string[] keysArray = keys?.Split('|');

            
            if (keysArray != null)
            {
                var serviceCatalog = ServiceHolder.ServiceCatalogService;
                
                // Each item's position in keys becomes its CatalogItemOrder, so keys "a|b|c"
                // stores 0 for a, 1 for b and 2 for c; every item is saved as soon as it is
                // updated, so an exception on one item leaves the items before it already saved.
                for (int i = 0; i < keysArray.Length; i++)
                {
                    var reorderPair = new ReorderItemKeyValuePair();
                    reorderPair.Key = keysArray[i].Split('|')[0];
                    var serviceInfo = serviceCatalog.GetByID(userContext, reorderPair.Key);
                    serviceInfo.CatalogItemOrder = i;
                    updatedServices.Add(serviceInfo);
                    serviceCatalog.Save(userContext, serviceInfo);
                }
            }

            ViewData["folderId"] = folderId;
            ViewData["componentId"] = componentId;
            ViewData["styleToDisplay"] = "RowDisplay";

            // The rendered list holds only the items named in keys, in that order, not the whole
            // folder.
            return View("~/Areas/HtmlPage/Views/Page/_PartialServiceCatalogView.cshtml", updatedServices.ToArray());
        }
        #endregion

        #region Common actions

        /// <summary>
        /// Calls the CommonAction Service; select the action you want.
        /// </summary>
        /// <param name="sessionId">Optional Session id</param>
        /// <param name="actionName">the unique name of the action</param>
        /// <param name="entityId">the current entity ID</param>
        /// <param name="selectedEntityId">the selected entity ID</param>
        public ActionResult SelectEntitiesAction(string sessionId, string actionName, string entityId, string selectedEntityId)
        {
            if (string.IsNullOrEmpty(entityId)) throw new ArgumentNullException("entityId");
            if (string.IsNullOrEmpty(selectedEntityId)) throw new ArgumentNullException("selectedEntityId");

            // A non-empty sessionId replaces the signed-in user's context with a session-based
            // one, so the action runs under that session instead.
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            if (!string.IsNullOrEmpty(sessionId))
            {
                userContext = new SessionUserContext { SessionValue = sessionId };
            }

            ServiceHolder.CommonActionService.SelectEntityAction(userContext, actionName, entityId, selectedEntityId);
            return new EmptyResult();
        }


        [HttpPost]
        public ActionResult ProcessMultiTitleAndDescriptionAction(string entityInfo, string title, string description)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // title and description are URL-decoded before use, so the caller is expected to send
            // them encoded; all three inputs must be non-empty or an ArgumentNullException is
            // thrown before any work is done.
            TitleAndDescription answer = new TitleAndDescription();
            if (string.IsNullOrEmpty(entityInfo)) throw new ArgumentNullException("entityInfo");
            if (string.IsNullOrEmpty(title)) throw new ArgumentNullException("title");
            if (string.IsNullOrEmpty(description)) throw new ArgumentNullException("description");

            answer.Title = HttpUtility.UrlDecode(title);
            answer.Description = HttpUtility.UrlDecode(description);
            EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
            ServiceHolder.CommonActionService.ProcessMultiTitleAndDescriptionAction(ContextHolder.GetCurrentUserContext(), entityActionInfo, answer);
            return new EmptyResult();
        }


        /// <summary>
        /// Returns void, so MVC sends an empty response; value is filled by MVC model binding from
        /// the request.
        /// </summary>
        public void ProcessDateTimeAction(string actionUniqueName, string entityID, DateTime value)
        {
            ServiceHolder.CommonActionService.ProcessDateTimeAction(ContextHolder.GetCurrentUserContext(), actionUniqueName, entityID, value);
        }

        [HttpPost]
        public void ProcessMultiDateTimeAction(string entityInfo, DateTime value)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // entityInfo is read as a JSON array of EntityAction and the same date-time value is
            // applied to every listed entity.
            EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
            ServiceHolder.CommonActionService.ProcessMultiDateTimeAction(ContextHolder.GetCurrentUserContext(), entityActionInfo, value);
        }


        /// <summary>
        /// Applies one text answer to every entity in the JSON array; both inputs must be
        /// non-empty.
        /// </summary>
        [HttpPost]
        public ActionResult ProcessMultiTextAction(string entityInfo, string answer)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            if (string.IsNullOrEmpty(entityInfo)) throw new ArgumentNullException("entityInfo");
            if (string.IsNullOrEmpty(answer)) throw new ArgumentNullException("answer");
            EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
            ServiceHolder.CommonActionService.ProcessMultiTextAction(ContextHolder.GetCurrentUserContext(), entityActionInfo, answer);
            return new EmptyResult();
        }


        /// <summary>
        /// Applies one picked folder to every entity listed in entityInfo; both inputs must be
        /// non-empty.
        /// </summary>
        [HttpPost]
        public ActionResult MultiPickFolder(string entityInfo, string folderId)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            if (string.IsNullOrEmpty(entityInfo)) throw new ArgumentNullException("entityInfo");
            if (string.IsNullOrEmpty(folderId)) throw new ArgumentNullException("folderId");

            EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
            ServiceHolder.CommonActionService.MultiPickFolder(ContextHolder.GetCurrentUserContext(), entityActionInfo, folderId);
            return new EmptyResult();
        }
        /// <summary>
        /// show runtime filters
        /// </summary>
        /// <param name="contextID"> Report Context ID</param>
        /// <returns>Runtime Filters</returns>
        public ActionResult ShowRTEFilters(string contextID, string instanceId, string ShowRTEFilter)
        {
            // Stays empty when contextID is null; in that case and when the report service returns
            // no runtime edit id, the action returns null, which MVC turns into an empty response.
            string runtimeEditID = string.Empty;
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            if (contextID != null)
            {
                ReportViewServiceClient _reportViewService = ServiceHolder.ReportViewService;
                runtimeEditID = _reportViewService.BuildRuntimeEditContext(userContext, contextID);
                if (runtimeEditID == null)
                    return null;
                // We need to create a runtime provider for this editor (in the property grid)
                string contextId = ServiceHolder.ContextProviderService.RegisterEditor(userContext, runtimeEditID);

                ContextProviderNode contextProviderNode = ServiceHolder.ContextProviderService.GetSnapshot(userContext, contextId);

                // Only grandchildren of the snapshot root are visited: their property labels are
                // replaced with translations before rendering, while deeper nodes keep their
                // labels.
                foreach(ContextProviderNode childNode in contextProviderNode.Children)
                {
                    foreach(ContextProviderNode childNode2 in childNode.Children)
                    {
                        if(childNode2!=null)
                        {
                                                    ContextPropertyNode contextPropertyNode = childNode2.Node as ContextPropertyNode;
                        if (contextPropertyNode!=null)
                        contextPropertyNode.DisplayLabel = TranslationHelper.GetTranslation(contextPropertyNode.DisplayLabel);

                        }
                    }
                }

                ContextProviderNodeModel context = new ContextProviderNodeModel();
                context.EditingContextID = contextId;
                context.ContextProviderNode = contextProviderNode;
                // The key is made per report instance, so instanceId "7" gives
                // "LoadReportRTEOpenClose_7" and several reports on one page keep separate open or
                // closed states.
                ViewData["LoadReportRTEOpenClose"] = "LoadReportRTEOpenClose_" + instanceId;
                ViewData["ShowRTEFilter"] = ShowRTEFilter; // to show or hide the Filters accordion
                ViewData["ReportInstanceId"] = instanceId;
                // Passes the controller's isMobileRequest value on to the view.
                ViewBag.IsMobileRequest = isMobileRequest;
                return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", context);
            }
            return null;
        }

        /// <summary>
        /// Shows Filters when pressing the Filter Icon on a Column Header
        /// </summary>
        public ActionResult ShowRuntimeFilterForColumn(string reportContextId, string columnId)
        {
            ReportViewConfiguration reportConfig = new ReportViewConfiguration();
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            string runtimeEditID = string.Empty;
            ReportViewContext context = new ReportViewContext();

            if (reportContextId != null)
            {
                runtimeEditID = ServiceHolder.ReportViewService.BuildReportColumnRuntimeEditContext(userContext, reportContextId, columnId);

                // We need to create a runtime provider for this editor (in the property grid)
                if (!String.IsNullOrEmpty(runtimeEditID))
                {
                    string contextId = ServiceHolder.ContextProviderService.RegisterEditor(userContext, runtimeEditID);
                    ContextProviderNode contextProviderNode = ServiceHolder.ContextProviderService.GetSnapshot(userContext, contextId);

                    ContextProviderNodeModel outputModels = new ContextProviderNodeModel();
                    outputModels.EditingContextID = contextId;
                    outputModels.ContextProviderNode = contextProviderNode;
                    // The grid's own OK and Cancel buttons are hidden, and OkActionName tells the
                    // view to label its confirming action "Filter".
                    outputModels.HideOkCancelButtons = true;
                    // The column filter always renders the non-mobile layout, whatever the
                    // request.
                    ViewBag.IsMobileRequest = false;
                    ViewData["OkActionName"] = "Filter";
                    return PartialView("~/Views/Action/propertygrid/propertygridview.cshtml", outputModels);
                }
            }
            return null;

        }

        /// <summary>
        /// Returns Advanced dialog for AddFilter
        /// </summary>
        /// <param name="reportContextId"> Report Context ID</param>
        /// <returns> Advanced dialog</returns>
 
        public ActionResult ShowfiltersRTE(string reportContextId, string instanceId, string ShowRTEFilter, string callbackOfAdvancedDialog)
        {
            ReportViewConfiguration reportConfig = new ReportViewConfiguration();
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            string runtimeEditID = string.Empty;
            ReportViewServiceClient _reportViewService = ServiceHolder.ReportViewService;
            ReportViewContext context = new ReportViewContext();

            if (reportContextId != null)
            {
                ReportViewServiceClient _reportViewService2 = ServiceHolder.ReportViewService;
                // Unlike ShowRTEFilters there is no check for a null runtime edit id before it is
                // registered as an editor.
                runtimeEditID = _reportViewService2.BuildRuntimeEditContext(userContext, reportContextId);

                // We need to create a runtime provider for this editor (in the property grid)
                string contextId = ServiceHolder.ContextProviderService.RegisterEditor(userContext, runtimeEditID);

                ContextProviderNode contextProviderNode = ServiceHolder.ContextProviderService.GetSnapshot(userContext, contextId);

                ContextProviderNodeModel context2 = new ContextProviderNodeModel();
                context2.EditingContextID = contextId;
                context2.ContextProviderNode = contextProviderNode;
                ViewData["CallbackOfAdvancedDialog"] = callbackOfAdvancedDialog;
                ViewData["LoadReportRTEOpenClose"] = "LoadReportRTEOpenClose_" + instanceId;
                ViewData["ShowRTEFilter"] = ShowRTEFilter;
                ViewBag.IsMobileRequest = isMobileRequest;
                ViewData["OkActionName"] = "Filter";
                return PartialView("~/Views/Action/propertygrid/propertygridview.cshtml", context2);
            }
            return null;
        }


        #endregion

		#region WCF actions


		[HttpPost]
		public ActionResult ProcessMultiConfirmAction(string entityInfo)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			if (string.IsNullOrEmpty(entityInfo)) throw new ArgumentNullException("entityInfo");
			EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
			ServiceHolder.CommonActionService.ProcessMultiConfirmAction(ContextHolder.GetCurrentUserContext(), entityActionInfo);
			return new EmptyResult();
		}


		[HttpPost]
		public ActionResult ProcessMultiApproveAction(string entityInfo, string notes)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			if (string.IsNullOrEmpty(entityInfo)) throw new ArgumentNullException("entityInfo");
			EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
			ServiceHolder.CommonActionService.ProcessMultiApproveAction(ContextHolder.GetCurrentUserContext(), entityActionInfo, notes);
			return new EmptyResult();
		}


		[HttpPost]
		public ActionResult ProcessMultiRejectAction(string entityInfo, string notes)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			if (string.IsNullOrEmpty(entityInfo)) throw new ArgumentNullException("entityInfo");
			EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
			ServiceHolder.CommonActionService.ProcessMultiRejectAction(ContextHolder.GetCurrentUserContext(), entityActionInfo, notes);
			return new EmptyResult();
		}

		[HttpPost]
		public ActionResult ProcessMultiConfirmGoToFolderAction(string entityInfo)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			if (string.IsNullOrEmpty(entityInfo)) throw new ArgumentNullException("entityInfo");
			EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
			ServiceHolder.CommonActionService.ProcessMultiConfirmGoToFolderAction(ContextHolder.GetCurrentUserContext(), entityActionInfo);
			return new EmptyResult();
		}

		[HttpPost]
		public ActionResult DeleteMultiEntityAction(string entityInfo)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			if (string.IsNullOrEmpty(entityInfo)) throw new ArgumentNullException("entityInfo");
			EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
			ServiceHolder.CommonActionService.DeleteMultiEntityAction(ContextHolder.GetCurrentUserContext(), entityActionInfo);
			return new EmptyResult();

		}

		[HttpPost]
		public ActionResult ProcessMultiIntAction(string entityInfo, string answer)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			if (string.IsNullOrEmpty(entityInfo)) throw new ArgumentNullException("entityInfo");
			if (string.IsNullOrEmpty(answer)) throw new ArgumentNullException("answer");
			// answer is converted before entityInfo is deserialized, so a non-numeric or
			// out-of-range answer throws here and no entity is touched.
			int value = Convert.ToInt32(answer);
			EntityAction[] entityActionInfo = serializer.Deserialize<EntityAction[]>(entityInfo);
			ServiceHolder.CommonActionService.ProcessMultiIntAction(ContextHolder.GetCurrentUserContext(), entityActionInfo, value);
			return new EmptyResult();
		}

		#endregion



		/// <summary>
		/// Re-renders a wizard's property grid and moves its step counter forward or back; the
		/// model itself comes from TempData under ComponentId, so an earlier request must have
		/// stored it there.
		/// </summary>
		public ActionResult GetWizardPropertyGridData(string EditorId, string ComponentId, string ButtonName)
        {
            ContextProviderNodeModel SessionEditorContext = new ContextProviderNodeModel();
            SessionEditorContext = (ContextProviderNodeModel)TempData[ComponentId];
            // Writing the model back keeps it in TempData for the next wizard request, since a
            // TempData value that has been read is dropped at the end of the request.
            TempData[ComponentId] = SessionEditorContext;
            TempData["EditorID"] = EditorId;
            string newEditorId = string.Empty;
            // The step counter is kept in TempData under the editor id itself; a missing value
            // converts to 0, and a string written by GetWizardPropertyGridNodeNumber still parses.
            int CurrentStackNode = Convert.ToInt16(TempData[EditorId]);

            // "Next" raises the counter by one, so step 2 becomes 3; a ButtonName of null throws
            // here.
            if (ButtonName.Equals("Next"))
            {
                // walk forward
                if (CurrentStackNode >= 0)
                {
                    newEditorId = Convert.ToString(CurrentStackNode + 1) + "_" + EditorId;
                    TempData[EditorId] = CurrentStackNode + 1;
                }
            }

            // "Prev" lowers the counter by one but never below 0, so step 0 stays 0 and step 3
            // becomes 2.
            if (ButtonName.Equals("Prev"))
            {
                if (CurrentStackNode >= 0)
                {
                    newEditorId = Convert.ToString(Convert.ToInt16(TempData[EditorId]) - 1) + "_" + EditorId;
                    // don't go lower then 0;
                    if (CurrentStackNode >= 1)
                        TempData[EditorId] = CurrentStackNode - 1;
                    else
                        TempData[EditorId] = 0;
                }
            }
            ViewBag.IsMobileRequest = isMobileRequest;
            ViewBag.IsDynamicObject = true;
            // The same stored model is rendered whatever the button was; only the counter in
            // TempData changes.
            return PartialView("~/Views/Action/PropertyGrid/PropertyGridView.cshtml", SessionEditorContext);
        }

        /// <summary>
        /// Returns the wizard's current step as text, or an empty string when no step is stored,
        /// and writes it back so the counter survives into the next request.
        /// </summary>
        public string GetWizardPropertyGridNodeNumber(string EditorId)
        {
            string CurrentStackNode = Convert.ToString(TempData[EditorId]);
            TempData[EditorId] = CurrentStackNode;
            return CurrentStackNode;
        }

        /// <summary>
        /// Renders the add-or-edit dimension handler for an already registered editing context; a
        /// null editorId returns empty content instead.
        /// </summary>
        public ActionResult AddEditDimension(string componentId, string editorId, string height)
        {
            if (editorId == null)
            {
                return Content("");
            }
            var userContext = ContextHolder.GetCurrentUserContext();
            // editorId is used directly as the editing context id, with no RegisterEditor step as
            // in the filter actions.
            ContextProviderNode contextProviderNode = ServiceHolder.ContextProviderService.GetSnapshot(userContext, editorId);

            var context = new ContextProviderNodeModel();
            context.EditingContextID = editorId;
            context.ContextProviderNode = contextProviderNode;
            ViewBag.componentId = componentId;
            // height must parse as a double; null gives 0, and any other non-numeric text throws a
            // FormatException.
            ViewBag.Height = Convert.ToDouble(height);

            return PartialView("~/Views/Action/AddAndEditDimensionHandler.cshtml", context);
        }

    }
}
