/*
 * Defines shared state and helpers for the entity picker. LoadRootFolderTree fetches picker
 * folders and hands them, with the current selection, to a partial view through ViewBag.
 * GetEntityPickerModel builds the picker's content model from the element and entity types
 * configured on a context provider node. ActionDetailsModel carries an action's routing details
 * and turns its URL-encoded parameter pairs into a decoded route dictionary.
 */
using Decisions.DesignerRepository;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.Mapping;
using ZalvoVia.Mvc.Host.Models.Menu;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Mvc.Host.Utilities;
using ZalvoVia.Security;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ProviderFramework;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Context;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Controllers
{
    public partial class ActionController : DecisionsController
    {
        /// <summary>
        /// Evaluated once when each controller instance is created, so it reflects the request that
        /// instance serves.
        /// </summary>
        private readonly bool isMobileRequest = Helpers.Helpers.IsMobileOrMobileTablet();

        private static TorveNor.Log log = new TorveNor.Log("ActionController");
        /// <summary>
        /// Static, so every controller instance and request shares this one map.
        /// </summary>
        private static SyncDictionary<string, bool> isViewAvailable = new SyncDictionary<string, bool>();

        #region SearchView related Object
        public class SearchViewParameters
        {
            public string[] SearchResponse { get; set; }
            public string SearchText { get; set; }
        }
        #endregion

        public enum DataMemberFieldType
        {
            RelationshipName = 0,
            RelatedToDataType = 1,
            IsList = 2,
        }

        public ActionResult LoadRootFolderTree(String CurrentFolderId, EntityPickerTreeModel Model, string selectedEntityId, string selectedEntityName)
        {
            PickerFolder[] folders = new PickerFolder[0];
            // Folders are fetched unless EntityTypeInfos, Filters and Settings are all null. For
            // example, with only Settings set, the lookup still runs; with all three null, the
            // view receives an empty array.
            if (!(Model.EntityTypeInfos == null && Model.Filters == null)
                || Model.Settings != null)
            {
                folders = EntityPickerHelper.GetFolders("", CurrentFolderId, Model.EntityTypeInfos, Model.Filters, Model.Settings);
            }
            // The view reads the folders and the selected entity from ViewBag, so these
            // assignments must happen before the partial view is returned.
            ViewBag.FolderDataList = folders;
            ViewBag.SelectedEntityId = selectedEntityId;
            ViewBag.SelectedEntityName = selectedEntityName;
            return PartialView("~/Views/Action/EntityPicker/EntityPickerRootFolderTreeView.cshtml");
        }

        public EntityPickerContentModel GetEntityPickerModel(string editorId, string pathString, String folderId)
        {
            var node = GetContextProviderNodeModel(pathString, editorId);
            EntityPickerContentModel model = new EntityPickerContentModel
            {
                EditingContextID = node.EditingContextID,
                RootFolderId = folderId,
                ElementTypes = node.ContextProviderNode.EditorConfigurationValues.GetEditorConfigurationValue<ElementType[]>("ElementTypeInfo"),
                EntityTypeInfos = node.ContextProviderNode.EditorConfigurationValues.GetEditorConfigurationValue<EntityTypeInfo[]>("EntityTypesInfo")
            };
            // Overrides the node's EditingContextID set in the initializer, so the model always
            // carries the editor id passed in.
            model.EditingContextID = editorId;
            return model;
        }

    }

    public class ActionDetailsModel
    {
        public String ActionName { get; set; }
        public String ControllerName { get; set; }
        public String Title { get; set; }
        public Boolean HideHeader { get; set; }
        public Boolean GoToHomePage { get; set; }
        public Boolean DoNotLoadScriptsAndStyles { get; set; }
        public Dictionary<String, Object> ParamsPair { get; set; }
        public Dictionary<String, Object> GetRouteDict()
        {
            // Keys are URL-decoded, and string values are decoded as they are. Any other value is
            // treated as a string array and only its first element is kept, so ["a%20b","c"]
            // becomes "a b". A value that is neither a string nor a non-empty string array makes
            // the indexer throw. A null ParamsPair, or two keys that decode to the same text, make
            // ToDictionary throw.
            return ParamsPair.ToDictionary<KeyValuePair<String, Object>, String, Object>(o => System.Web.HttpUtility.UrlDecode(o.Key), o => o.Value is string ? System.Web.HttpUtility.UrlDecode(o.Value as String) : System.Web.HttpUtility.UrlDecode((o.Value as String[] ?? new String[0])[0]));
        }
    }
}
