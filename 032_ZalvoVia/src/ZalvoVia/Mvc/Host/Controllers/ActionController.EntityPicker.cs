/*
 * Serves the entity picker UI: actions render the picker, search results and folder-tree partials,
 * and write a picked value back into an editing context. The picker state travels from the client
 * as a JSON string, which each action deserializes into an EntityPickerTreeModel, so the server
 * holds nothing between calls beyond the per-request ViewBag. The dialog actions end in
 * EntityPickerControlView, which renders the same control partial as the type picker. The two
 * submit actions turn a comma-separated path into an array, wrap the value in a DataPair named
 * "value", record the element as a recent pick and then call SetValue on the context provider.
 */
using System.Web.Mvc;
using System.Web.UI;
using System.Web.Script.Serialization;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Security;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Attributes.EntityPicker;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using ZalvoVia.Mvc.Host.Models;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using Newtonsoft.Json;
using Constants = TorveNor.ServiceLayer.Constants;
using Welnotec.Components.Page.Charts;
using TorveNor.ServiceLayer.Services.Folder.HierarchyProvider;
using TorveNor.ServiceLayer.Services;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public partial class ActionController : DecisionsController
    {
        /// <summary>
        /// Rejects a null or empty instanceId, then builds a picker over every pickable type with
        /// default settings; the id arrives URL-encoded and is decoded before the view uses it as
        /// the editing context.
        /// </summary>
        public ActionResult GetDecisionsTypePicker(String instanceId)
        {
            if (String.IsNullOrEmpty(instanceId))
                throw new System.ArgumentNullException("instanceId");

            DecisionsTypePickerModel model = new DecisionsTypePickerModel(Constants.ALL_PICKABLE_TYPES, null, new EntityPickerSettings(), TorveNor.ServiceLayer.Constants.USER_DEFINED_TYPES_PICKER_INFO);

            // Receives the same picker info object that was given to the model, and runs before
            // the partial is rendered.
            EntityPickerHelper.SetupUserDefinedTypeFolders(TorveNor.ServiceLayer.Constants.USER_DEFINED_TYPES_PICKER_INFO);

            ViewBag.EditingContextId = System.Web.HttpUtility.UrlDecode(instanceId);
            ViewBag.ShowOkCancelButton = false;
            ViewBag.ShowSearch = false;

            return PartialView("~/Views/Action/EntityPicker/EntityPickerControl.cshtml", model);
        }

        /// <summary>
        /// Builds a one-type model whose settings come from the registry default for typeName, and
        /// opens it with no current folder and no selected entity, since the last four arguments
        /// are null.
        /// </summary>
        public ActionResult GetEntityPickerControlForType(String instanceId, String typeName)
        {
            EntityPickerTreeModel model = new EntityPickerTreeModel();
            model.EntityTypeInfos = new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeName } };
            model.Settings = EntityPickerSettingsRegistry.GetDefault(typeName);

            ViewBag.ShowOkCancelButton = false;

            return EntityPickerControlView(instanceId, model, null, null, null, null);
        }

        public ActionResult GetAccountPickerControl(string instanceId)
        {
            return GetEntityPickerControlForType(instanceId, typeof(Account).FullName);
        }

        /// <summary>
        /// Pure delegation: pathString goes into the second argument of GetEntityPickerControl.
        /// </summary>
        public ActionResult GetEntityPickerDialog(String contextId, String pathString, String currentfolderid, String data, String currentEntityName, String currentEntityId)
        {
            return GetEntityPickerControl(contextId, pathString, currentfolderid, data, currentEntityName, currentEntityId);
        }

        /// <summary>
        /// The data string must deserialize to a model with non-null Settings, because the switch
        /// below writes into model.Settings directly.
        /// </summary>
        public ActionResult GetEntityPickerDialogForApprovalChain(String contextId, String dialogEntityTypeName, String currentfolderid, String data, String currentEntityName, String currentEntityId)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            EntityPickerTreeModel model = serializer.Deserialize(data, typeof(EntityPickerTreeModel)) as EntityPickerTreeModel;

            // Type names are matched as exact full-name strings. For example, a Group yields root
            // "GROUPS FOLDER" and title "Pick Group". ElementRegistration keeps whatever
            // RootFolderId the client sent. Any other type keeps all of its client settings.
            switch (dialogEntityTypeName)
            {
                case "TorveNor.ServiceLayer.Services.Accounts.Account":
                    model.Settings.ShowFolders = PickerFolders.Root | PickerFolders.Branch | PickerFolders.OtherFolders;
                    model.Settings.RootFolderId = "ACCOUNTS FOLDER";
                    model.Settings.Title = "Pick Account";
                    break;
                case "TorveNor.ServiceLayer.Services.Accounts.Group":
                    model.Settings.ShowFolders = PickerFolders.Root | PickerFolders.Branch | PickerFolders.OtherFolders;
                    model.Settings.RootFolderId = "GROUPS FOLDER";
                    model.Settings.Title = "Pick Group";
                    break;
                case "TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration":
                    model.Settings.ShowFolders = PickerFolders.Root | PickerFolders.Branch | PickerFolders.SystemFolders | PickerFolders.DesignFolders | PickerFolders.AllUserFolders;
                    model.Settings.Title = "Pick Element Registration";
                    break;
            }

            // Runs after the switch, so every dialog, matched or not, ends up restricted to
            // exactly the requested type, whatever type list the data held.
            model.EntityTypeInfos = new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = dialogEntityTypeName } }; 

            return EntityPickerControlView(contextId, model, currentfolderid, data, currentEntityName, currentEntityId);
        }

        /// <summary>
        /// Shared renderer for the dialog actions. Only contextId is URL-decoded; the folder and
        /// selection values go to the view as received. ShowOkCancelButton is not set here, so the
        /// caller's ViewBag value stays in effect.
        /// </summary>
        public ActionResult EntityPickerControlView(String contextId, EntityPickerTreeModel model, String currentfolderid, String data, String currentEntityName, String currentEntityId)
        {
            ViewBag.EditingContextId = System.Web.HttpUtility.UrlDecode(contextId);
            ViewBag.CurrentFolderId = currentfolderid;
            ViewBag.SelectedEntityName = currentEntityName;
            ViewBag.SelectedEntityId = currentEntityId;
            return PartialView("~/Views/Action/EntityPicker/EntityPickerControl.cshtml", model);
        }

        /// <summary>
        /// Returns null, so nothing is rendered, when the model JSON does not deserialize or when
        /// the folder service returns no array.
        /// </summary>
        public ActionResult GetEntityPickerSearchResult(String model, String searchString)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            EntityPickerTreeModel _model = serializer.Deserialize(model, typeof(EntityPickerTreeModel)) as EntityPickerTreeModel;
            if (_model == null) return null;

            FolderServiceClient service = ServiceHolder.FolderService;
            // Searches under the model's root folder, using its type list and filters; a null
            // search string is sent as an empty one.
            EntityHeaderData[] searchResult = service.SearchEntitiesWithFilters(ContextHolder.GetCurrentUserContext(), _model.EntityTypeInfos, _model.Settings.RootFolderId, searchString ?? String.Empty, _model.Filters);

            if (searchResult == null) return null;

            List<EntityHeaderData> headerDataList = EntityPickerHelper.CheckEntityHeaders(searchResult);
            // Headers kept by CheckEntityHeaders are sorted by EntityName ascending before nodes
            // are built. The nodes reach the view through ViewBag, not through the model.
            EntityHeaderData[] entityHeaderDatas = headerDataList.OrderBy(r => r.EntityName).ToArray();
            ViewBag.Nodes = EntityPickerHelper.LoadEntityNodes(entityHeaderDatas, false, null);

            return PartialView("~/Views/Action/EntityPicker/EntityPickerSearchView.cshtml", _model);
        }

        public ActionResult SubmitEntityPickerEditorValue(String editingContextId, String path, String elementId)
        {
            if (String.IsNullOrEmpty(path))
                throw new System.ArgumentNullException("path");

            
            // Because the routePath is going to be path/of/objects, I must split that into the string array that the set data method wants.
            string[] paths = HttpUtility.UrlDecode(path).Split(',');

            // The element id is stored as the value even when it is empty; only the recent-pick
            // step below is skipped in that case. A path of "a%2Cb" decodes to "a,b" and becomes
            // ["a","b"].
            DataPair input = new DataPair()
            {
                Name = "value",
                OutputValue = (object)elementId
            };

            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();

            // Add the entity to the user's recent favorites
            if (!string.IsNullOrEmpty(elementId))
            {
                RecentPickedEntityServiceClient service = ServiceHolder.RecentPickedEntityService;
                service.AddMyRecentPickedEntity(userContext, elementId);
            }

            // Runs after the recent-pick call, so if that call throws, the value is never written.
            ServiceHolder.ContextProviderService.SetValue(userContext, editingContextId, paths, input);

            return new EmptyResult();
        }

        /// <summary>
        /// Here path is split as received, with no URL decoding and no empty check. An unknown
        /// sourceMode makes Enum.Parse throw, because the name must match a ChartDataSourceMode
        /// member, case-sensitively.
        /// </summary>
        public ActionResult SubmitChartSourcePickerEditorValue(String editingContextId, String path, String elementId, String sourceMode, String defaultSeries = null)
        {
            string[] paths = path.Split(',');

            ChartSourceForTree activeSource;
            var userContext = ContextHolder.GetCurrentUserContext();

            var reportService = new ReportViewServiceClient();
            // The flag is true only when sourceMode is exactly "Report", which is the same string
            // Enum.Parse maps to ChartDataSourceMode.Report below.
            ChartSourceForTree[] stepLinkedSources = reportService.BuildChartsSourcesFromReport(userContext, elementId, sourceMode == ChartDataSourceMode.Report.ToString());
            // Only the first non-null source is used. If the report yields no sources or only null
            // entries, activeSource is null and the report id and series are then left null.
            activeSource = (stepLinkedSources ?? new ChartSourceForTree[] {}).FirstOrDefault(er => er != null);

            // DefaultSeries passes through from the caller unchanged, and is null when it is
            // omitted.
            ChartDataSource value = new ChartDataSource()
            {
                Mode = (ChartDataSourceMode)Enum.Parse(typeof(ChartDataSourceMode), sourceMode),
                ReportId = activeSource?.Id,
                Series = activeSource?.Series,
                DefaultSeries = defaultSeries
            };

            DataPair input = new DataPair()
            {
                Name = "value",
                OutputValue = value
            };

            // Add the entity to the user's recent favorites
            if (!string.IsNullOrEmpty(elementId))
            {
                RecentPickedEntityServiceClient service = ServiceHolder.RecentPickedEntityService;
                service.AddMyRecentPickedEntity(userContext, elementId);
            }

            // Same write as the plain picker, but the stored value is the whole ChartDataSource
            // object instead of an id string.
            ServiceHolder.ContextProviderService.SetValue(userContext, editingContextId, paths, input);

            return new EmptyResult();
        }

        /// <summary>
        /// Renders one folder's subtree. Unlike the other actions, editorId is used without URL
        /// decoding, and folderId goes to the view through ViewBag.
        /// </summary>
        public ActionResult GetSubFolderPickerContent(String editorId, String folderId, String data, String currentfolderid, String currentfoldervisibility)
        {
            ViewBag.EditingContextId = editorId;
            ViewBag.CurrentFolderId = currentfolderid;
            ViewBag.CurrentFolderVisibility = currentfoldervisibility;
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            EntityPickerTreeModel model = serializer.Deserialize(data, typeof(EntityPickerTreeModel)) as EntityPickerTreeModel;
            ViewBag.FolderId = folderId;
            return PartialView("~/Views/Action/EntityPicker/FolderTreeView.cshtml", model);
        }

        /// <summary>
        /// Re-renders the root tree from the client's model with no changes; a model string that
        /// fails to deserialize reaches LoadRootFolderTree as null.
        /// </summary>
        public ActionResult RefreshEntityPickerRootFolderTreeView(String CurrentFolderId, string model, String selectedEntityId, string selectedEntityName)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            EntityPickerTreeModel _model = serializer.Deserialize(model, typeof(EntityPickerTreeModel)) as EntityPickerTreeModel;
            return LoadRootFolderTree(CurrentFolderId, _model, selectedEntityId, selectedEntityName);
        }

        public ActionResult UpdateFolderVisibilityAndRefreshTree(String CurrentFolderId, string model, String selectedEntityId, string selectedEntityName, string selectedItem)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            EntityPickerTreeModel _model = serializer.Deserialize(model, typeof(EntityPickerTreeModel)) as EntityPickerTreeModel;
            // selectedItem is converted to a PickerFolderVisibility before the reload, so the tree
            // is drawn with the new visibility. The change lives only in this request's copy of
            // the model, so the client must send it back on later calls.
            _model.Settings.FolderVisibility = EnumUtility.GetValue<PickerFolderVisibility>(selectedItem);
            return LoadRootFolderTree(CurrentFolderId, _model, selectedEntityId, selectedEntityName);
        }

        public ActionResult GetUpdatedFavorites(string model)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            EntityPickerTreeModel _model = serializer.Deserialize(model, typeof(EntityPickerTreeModel)) as EntityPickerTreeModel;
            if (_model == null)
                return null;

            // Favorites are filtered by the model's type list and filters, and only their
            // ReferenceId values are sent back.
            var favoritesList = EntityPickerHelper.GetUpdatedFavorites(_model.EntityTypeInfos, _model.Filters);

            IEnumerable<string> favorites = favoritesList.Select(e => e.ReferenceId);
            // Returns one JSON string, not an array: ids "a1" and "b2" give "a1,b2", and no
            // favorites give "". Json without JsonRequestBehavior.AllowGet refuses GET requests.
            return Json(string.Join(",", favorites));
        }
    }
}
