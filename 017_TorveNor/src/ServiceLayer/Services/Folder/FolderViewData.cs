/*
 * Defines the data-contract types that describe a folder view to clients: its pages, actions,
 * sub-folders, parent chain and count results, plus a handler that gathers actions shared by
 * several entities. The FolderViewData and SubFolderViewData constructors read count results from
 * FolderCount and colour and icon from LookAndFeelHelper, using a default LookAndFeel when none is
 * stored for the folder. ParentFolderData can also be built from the first table of a DataSet.
 * GroupActionHandlingFactory resolves each entity's type, fetches its header to learn its folder,
 * asks FolderService for the entity's actions, and buckets the group-enabled ones under a
 * composite key, so one GroupAction lists every entity it applies to.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class FolderViewData
    {
        /// <summary>
        /// Set only by the Folder constructor; it stays null when the parameterless constructor is
        /// used.
        /// </summary>
        private readonly Folder _folder;
        public const string REPORT_KEY = "reportId";
        private ActionHeader[] _actionHeaders;
        private bool _alwaysOpenInNewWindow;
        private bool _showAlternateViews;
        private string defaultPageName;
        private BaseActionType[] _folderActions;
        /// <summary>
        /// Starts true, so ShowBrowseView is on for constructed objects unless a caller switches it
        /// off.
        /// </summary>
        private bool _showBrowseView = true;

        [DataMember]
        public FavoriteType FavoriteType { get; set; } =FavoriteType.None;

        public FolderViewData()
        {
            
        }

        /// <summary>
        /// Fills only the folder reference, count results, Color and Icon; every other property is
        /// left for the caller to set.
        /// </summary>
        public FolderViewData(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            this._folder = folder;
            this.FolderCountResults = FolderCount.FolderCountsToMaintain.GetResultsForFolder(_folder);
            // When no look-and-feel is stored for this folder ID, a fresh LookAndFeel supplies
            // Color and Icon, so the two lines after this one never dereference null.
            var lookAndFeel = LookAndFeelHelper.GetForFolder(folder.FolderID) ?? new LookAndFeel();
            Color = lookAndFeel.Color;
            Icon = lookAndFeel.Icon;
        }
        [DataMember]
        public bool AvailableForDisplayType { get; set; }
        [DataMember]
        public ViewPageData[] Pages { get; set; }

        [DataMember]
        public DefaultFolderReport[] DefaultReports { get; set; }

        [DataMember]
        public FolderPermission CurrentUserPermissions { get; set; }

        [DataMember]
        public bool ReadOnlyEditControls { get; set; }

        [DataMember]
        public SubFolderViewData[] SubFolders { get; set; }

        [DataMember]
        public ParentFolderData[] Parents { get; set; }

        [DataMember]
        public BaseActionType[] FolderActions
        {
            get { return _folderActions; }
            set { _folderActions = value; }
        }

        /// <summary>
        /// Headers are built lazily from FolderActions on the first read and then cached. Later
        /// changes to FolderActions are not reflected unless ActionHeaders is first set back to
        /// null.
        /// </summary>
        [DataMember]
        public ActionHeader[] ActionHeaders
        {
            get
            {
                // Example: with no headers set and three folder actions, the first get maps all
                // three to headers and stores them. If FolderActions is null, the getter returns
                // null.
                if (_actionHeaders == null && _folderActions != null)
                {
                    _actionHeaders =_folderActions
                        .Select(item => item.GetHeaderData())
                        .ToArray();
                }
                return _actionHeaders;
            }
            set { _actionHeaders = value; }
        }

        /// <summary>
        /// Performs the same mapping as the ActionHeaders getter but for any array and without
        /// caching. A null input gives null, and an empty array gives an empty array.
        /// </summary>
        internal ActionHeader[] GetActionHeaders(BaseActionType[] actions)
        {
            ActionHeader[] result = null;
            if (actions != null)
            {
                result = actions
                    .Select(item => item.GetHeaderData())
                    .ToArray();
            }
            return result;
        }
        
        [DataMember]
        public string FolderDescription { get; set; }

        [DataMember]
        public FolderNavigationPanel NavigationPanel { get; set; }

        [DataMember]
        public string FolderName { get; set; }

        [DataMember]
        public string FolderID { get; set; }

        [DataMember]
        public DataPair[] FolderData { get; set; }

        [DataMember]
        public bool AlwaysOpenInNewWindow
        {
            get { return _alwaysOpenInNewWindow; }
            set { _alwaysOpenInNewWindow = value; }
        }

        [DataMember]
        public bool ShowAlternateViews
        {
            get { return _showAlternateViews; }
            set { _showAlternateViews = value; }
        }

        [DataMember]
        public bool ShowBrowseView
        {
            get { return _showBrowseView; }
            set { _showBrowseView = value; }
        }

        [DataMember]
        public string DefaultPageName
        {
            get { return defaultPageName; }
            set { defaultPageName = value; }
        }

        [DataMember]
        public bool CanSeeHidden { get; set; }
        [DataMember]
        public string HeaderDisplay { get; set; }
        [DataMember]
        public bool ShowInTree { get; set; }
        
        [DataMember]
        public TimeSpan? AutoLockTimeout { get; set; }

        [DataMember]
        public bool SendEventsOnFolderSave { get; set; }

        [DataMember]
        public bool SendEventsOnFolderOwnedDataSave { get; set; }

        [DataMember]
        public bool SendEventsOnAddingToFolder { get; set; }

        [DataMember]
        public bool TranslateFolderName { get; set; }

        [DataMember]
        public bool TranslatePageNames { get; set; }

        [DataMember]
        public string FolderPath { get; set; }

        [DataMember]
        public int FolderOrder { get; set; }

        [DataMember]
        public bool IsFavorite { get; set; }

        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public int OrderNum { get; set; }

        [DataMember]
        public string ContextProviderID { get; set; }

        [DataMember]
        public FolderCountResults FolderCountResults { get; set; }

        [DataMember]
        public PortalActionsBarVisibility DefaultActionsVisibility { get; set; }

        [DataMember]
        public bool AllowUserPinActions { get; set; }

        [DataMember]
        public string IconUrl { get; set; }

        [DataMember]
        public string Color { get; set; }

        [DataMember]
        public ImageInfo Icon { get; set; }
        
        [DataMember]
        public string FolderBehaviorType { get; set; }

        [DataMember]
        public string  AliasFolderId { get; set; }
    }

    /// <summary>
    /// Lightweight description of a folder as it appears under another folder: its ID, display
    /// name, order, translation flags, favourite flag and count results.
    /// </summary>
    [DataContract]
    public class SubFolderData
    {
        private string folderID;
        private string folderDisplayName;
        private int folderOrder;
        public SubFolderData()
        {
            
        }

        public SubFolderData(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            // Count results come from the same FolderCount lookup that FolderViewData uses, so
            // parent and child views report counts the same way.
            FolderCountResults = FolderCount.FolderCountsToMaintain.GetResultsForFolder(f);
            folderID = f.FolderID;
            // The display name is the folder's EntityName, not a translated value;
            // TranslateFolderName tells the client whether to translate it.
            folderDisplayName = f.EntityName;
            TranslateFolderName = f.GetFolderBehavior().TranslateFolderNames();
            TranslatePageNames = f.GetFolderBehavior().TranslatePageNames();
            folderOrder = f.FolderOrder;
            // Checked for the folder's own ID under the Folder reference type, with null passed as
            // the third argument.
            IsFavorite = FavoritesManager.IsFavorite(FavoriteReferenceType.Folder, f.FolderID, null);
        }

        [DataMember]
        public string FolderId
        {
            get { return folderID; }
            set { folderID = value; }
        }

        [DataMember]
        public int FolderOrder
        {
            get { return folderOrder; }
            set { folderOrder = value; }
        }

        [DataMember]
        public string FolderDisplayName
        {
            get { return folderDisplayName; }
            set { folderDisplayName = value; }
        }

        [DataMember]
        public bool TranslateFolderName { get; set; }

        [DataMember]
        public bool TranslatePageNames { get; set; }

        [DataMember]
        public bool IsFavorite { get; set; }

        [DataMember]
        public FolderCountResults FolderCountResults { get; set; }
    }

    /// <summary>
    /// Sub-folder entry for a folder view, adding child-presence, sub-menu placement and
    /// look-and-feel to the base summary.
    /// </summary>
    [DataContract]
    public class SubFolderViewData : SubFolderData
    {
        private bool hasSubFolders;
        public SubFolderViewData()
        {
        }

        /// <summary>
        /// The base constructor runs first and fills ID, name, order, flags and counts. This
        /// constructor then adds the sub-menu settings and colour and icon.
        /// </summary>
        public SubFolderViewData(TorveNor.ServiceLayer.Services.Folder.Folder f, bool hasSubFolders, 
            SubMenuBehavior subMenuBehavior, string subMenuGroupName) : base(f)
        {
            this.hasSubFolders = hasSubFolders;
            SubMenuBehavior = subMenuBehavior;
            SubMenuGroupName = subMenuGroupName;
            // Uses the same fallback as FolderViewData: a default LookAndFeel when none is stored
            // for the folder.
            var lookAndFeel = LookAndFeelHelper.GetForFolder(f.FolderID) ?? new LookAndFeel();
            Color = lookAndFeel.Color;
            Icon = lookAndFeel.Icon;
        }

        [DataMember]
        public bool HasSubFolders
        {
            get { return hasSubFolders; }
            set { hasSubFolders = value; }
        }
        [DataMember]
        public SubMenuBehavior SubMenuBehavior { get; set; }
        [DataMember]
        public string SubMenuGroupName { get; set; }

        [DataMember]
        public bool AvailableForDisplayType { get; set; }

        [DataMember]
        public string IconUrl { get; set; }

        [DataMember]
        public string Color { get; set; }

        [DataMember]
        public ImageInfo Icon { get; set; }
    }

    /// <summary>
    /// Entry in a folder's parent chain, adding whether that parent is shown in the tree.
    /// </summary>
    [DataContract]
    public class ParentFolderData : SubFolderData
    {
        /// <summary>
        /// Reads only the first table of the DataSet and makes one item per row, in row order. The
        /// table must have folder_id, entity_name and show_in_tree columns. A null cell leaves its
        /// property at the default (null name or ID, ShowInTree false), and an empty table gives an
        /// empty array.
        /// </summary>
        public static ParentFolderData[] ParseDataSet(System.Data.DataSet ds)
        {
            // A null DataSet and a DataSet without tables are rejected before any row is read.
            if (ds == null)
            {
                throw new ArgumentNullException("ds");
            }

            if(ds.Tables.Count == 0)
            {
                throw new ArgumentException("DataSet contains no table", "ds");
            }

            List<ParentFolderData> resultList = new List<ParentFolderData>();

            System.Data.DataTable table = ds.Tables[0];

            foreach(System.Data.DataRow row in table.Rows)
            {
                ParentFolderData item = new ParentFolderData();

                if(!row.IsNull("folder_id"))
                    item.FolderId = (string)row["folder_id"];

                if(!row.IsNull("entity_name"))
                    item.FolderDisplayName = (string)row["entity_name"];

                if(!row.IsNull("show_in_tree"))
                    item.ShowInTree = (bool)TypeUtilities.ChangeTypeWithMessage(row["show_in_tree"], typeof(bool), "show_in_tree");

                resultList.Add(item);
            }

            return resultList.ToArray();
        }
        private bool showInTree;

        public ParentFolderData() { }

        public ParentFolderData(TorveNor.ServiceLayer.Services.Folder.Folder f, bool showInTree)
            : base(f)
        {
            this.showInTree = showInTree;
        }

        [DataMember]
        public bool ShowInTree
        {
            get { return showInTree; }
            set { showInTree = value; }
        }
    }

    /// <summary>
    /// Count and important flag reported for one folder ID; it also implements IPlatformEvent.
    /// </summary>
    [DataContract]
    public class FolderCountResults : IPlatformEvent
    {
        private int count;
        private bool important;
        private string folderId;

        [DataMember]
        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        [DataMember]
        public bool Important
        {
            get { return important; }
            set { important = value; }
        }

        [DataMember]
        public string FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }
    }

    /// <summary>
    /// One action offered across several entities, with the entities it applies to and the name
    /// shown for the group.
    /// </summary>
    [DataContract]
    public class GroupAction
    {
        public GroupAction() { }

        [DataMember]
        public BaseActionType Action { get; set; }

        [DataMember]
        public EntityAction[] Entities { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    /// <summary>
    /// Target of one group action for one entity: which action to invoke, on which entity and type,
    /// and the folder that entity belongs to.
    /// </summary>
    [DataContract]
    public class EntityAction
    {
        [DataMember]
        public string EntityFolderId { get; set; }
        [DataMember]
        public string EntityTypeName { get; set; }
        [DataMember]
        public string EntityId { get; set; }
        [DataMember]
        public string ActionUniqueName { get; set; }

        public EntityAction() { }

    }

    /// <summary>
    /// Input pair naming an entity by its full type name and its ID.
    /// </summary>
    [DataContract]
    public class EntityTypeAndId
    {
        [DataMember]
        public string EntityTypeName { get; set; }
        [DataMember]
        public string EntityId { get; set; }

        public EntityTypeAndId() { }
    }

    /// <summary>
    /// Serves both as the default IGroupActionHandler and as the holder of the shared Handler
    /// instance.
    /// </summary>
    public class GroupActionHandlingFactory : IGroupActionHandler
    {
        /// <summary>
        /// Starts as a new instance of this class. Setting Handler replaces the handler for every
        /// caller that reads it.
        /// </summary>
        private static IGroupActionHandler handler = new GroupActionHandlingFactory();

        public static IGroupActionHandler Handler
        {
            get { return GroupActionHandlingFactory.handler; }
            set { GroupActionHandlingFactory.handler = value; }
        }

        Log log = new Log("Service Layer");
        /// <summary>
        /// The ORM instance used to fetch extension entities and entity headers in
        /// GetGroupActionsForEntities.
        /// </summary>
        TorveNor.Data.ORMapper.ORM<TorveNor.ServiceLayer.Services.Folder.Folder> orm = new TorveNor.Data.ORMapper.ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
        /// <summary>
        /// For each entity, in input order, it collects its group-enabled actions, merges actions
        /// that share a key across entities, and returns one GroupAction per key with the entities
        /// it applies to. The first action seen for a key represents the whole group.
        /// </summary>
        public GroupAction[] GetGroupActionsForEntities(AbstractUserContext userContext, EntityActionType[] actionTypes, EntityTypeAndId[] entities)
        {
            // Both dictionaries use the same keys: groupActions holds the first action seen for a
            // key, and actionEntities holds every entity that action applies to.
            Dictionary<string, BaseActionType> groupActions = new Dictionary<string, BaseActionType>();
            Dictionary<string, List<EntityAction>> actionEntities = new Dictionary<string, List<EntityAction>>();
            foreach (EntityTypeAndId item in entities)
            {
                Type entityType = null;
                try
                {
                    // Any failure while finding the type, or a type that is not found, throws a
                    // LoggedException, so one bad entity type aborts the whole call.
                    entityType = TypeUtilities.FindTypeByFullName(item.EntityTypeName, false);
                }
                catch (Exception ex)
                {
                    throw new LoggedException(string.Format("error finding entity type '{0}'", item.EntityTypeName), ex);
                }
                if (entityType == null)
                {
                    throw new LoggedException(string.Format("entity type '{0}' was not found", item.EntityTypeName));
                }
                EntityHeaderData headerData;
                
                // An extension-data entity has no header of its own, so the extension is fetched
                // first and its EntityId is used to fetch the owning header. Other entities fetch
                // the header directly by the given ID.
                if(entityType.IsSubclassOf(typeof(AbstractEntityExtensionData)))
                {
                    AbstractEntityExtensionData entity = orm.Fetch(entityType, item.EntityId, false, false) as AbstractEntityExtensionData;
                    headerData = orm.Fetch(typeof(EntityHeaderData), entity.EntityId, false, false) as EntityHeaderData;
                }
                else
                {
                    headerData = 
                        orm.Fetch(typeof (EntityHeaderData), item.EntityId, false, false) as EntityHeaderData;
                }

               
                // Actions are those FolderService returns for this entity and the requested action
                // types.
                BaseActionType[] actions = FolderService.Instance.GetActionsForAnyEntity(userContext, actionTypes, item.EntityTypeName, item.EntityId);
                foreach (BaseActionType action in actions)
                {
                    // Only actions that allow group actions take part; the rest are ignored.
                    if (action.AllowGroupActions)
                    {
                        string key;
                        // Example: Category "Edit" and Name "Close" give "BYNAMEEdit|Close". With
                        // ActionGroupName "Bulk" the key becomes "BYGROUPIDEdit|Bulk". The
                        // prefixes keep a name and a group name with the same text in separate
                        // groups.
                        if (string.IsNullOrEmpty(action.ActionGroupName))
                        {
                            key = "BYNAME" + action.Category + "|" + action.Name;
                        }
                        else
                        {
                            key = "BYGROUPID" + action.Category + "|" + action.ActionGroupName;
                        }
                        
                        // Handler class names are appended only for the requested action types.
                        // This way actions with the same name but different handlers stay in
                        // separate groups, e.g. "BYNAMEEdit|Close|SomeHandler".
                        if (actionTypes.Contains(EntityActionType.Silverlight) && action.SilverLightActionHandler != null)
                        {
                            key += "|" + action.SilverLightActionHandler.ClassName;
                        }
                        if (actionTypes.Contains(EntityActionType.CLI) && action.CLIActionHandler != null)
                        {
                            key += "|" + action.CLIActionHandler.ClassName;
                        }
                        if (actionTypes.Contains(EntityActionType.WebForm) && action.WebFormActionHandler != null)
                        {
                            key += "|" + action.WebFormActionHandler.ClassName;
                        }

                        // Only the first action for a key is stored. Every matching action,
                        // including the first, then adds an EntityAction with its own
                        // ActionUniqueName, its invoke entity ID and type when given, and the
                        // header's folder ID, which is null when no header was found.
                        if (!groupActions.ContainsKey(key))
                        {
                            groupActions.Add(key, action);
                            actionEntities.Add(key, new List<EntityAction>());
                        }
                        //if the invoke entity ID/type are available, use those instead of the originally passed in entity ID/type.
                        actionEntities[key].Add(new EntityAction()
                        {
                            ActionUniqueName = action.ActionUniqueName,
                            EntityId = action.InvokeEntityId??item.EntityId,
                            EntityTypeName = action.InvokeEntityType??item.EntityTypeName,
                            EntityFolderId = headerData == null?null:headerData.FolderID
                        });
                    }
                }

            }
            // Builds one GroupAction for each key that has entities, in the dictionary's
            // enumeration order.
            List<GroupAction> result = new List<GroupAction>();
            foreach (string key in actionEntities.Keys)
            {
                if (actionEntities[key].Count > 0)
                {
                    // The group name is ActionGroupName when present and the action name
                    // otherwise, which matches the choice made when building the key.
                    BaseActionType action = groupActions[key];
                    result.Add(new GroupAction()
                    {
                        Action = action, Entities = actionEntities[key].ToArray(),
                        Name = string.IsNullOrEmpty(action.ActionGroupName)?action.Name:action.ActionGroupName
                    });
                }
            }
            // An empty entities array, or entities with no group-enabled actions, gives an empty
            // array.
            return result.ToArray();
        }
    }
}
