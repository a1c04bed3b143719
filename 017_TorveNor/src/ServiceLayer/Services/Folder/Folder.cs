using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// A folder of the platform: a row of entity_folder. Its parent is the folder that holds it
    /// (EntityFolderID); what it shows and allows comes from its folder behavior, named by
    /// FolderBehaviorType.
    /// </summary>
    [ORMEntity("entity_folder")]
    [ORMFolderTrigger]
    [DataContract]
    [Writable]
    [Exportable]
    public class Folder : AbstractFolderEntity, IExportable, IConditionalExportable
    {
        /// <summary>
        /// Cache configurations used per folder id, so that ClearCacheForFolder can drop them.
        /// </summary>
        internal static ConcurrentDictionary<string, ConcurrentBag<string>> foldersToCaches = new ConcurrentDictionary<string, ConcurrentBag<string>>();

        private static ConcurrentDictionary<string, IFolderBehavior> behaviors = new ConcurrentDictionary<string, IFolderBehavior>();

        /// <summary>
        /// Set while the folder is new on the thread that created it; see DefaultFolderBehavior.GetCache.
        /// </summary>
        internal int? createdOnThreadId;

        [ORMPrimaryKeyField("folder_id")]
        private string folderID;

        [WritableValue, ORMField("folder_behavior_type")]
        private string folderBehaviorType;

        [WritableValue, ORMField("folder_type_name")]
        private string folderTypeName;

        [ORMField("full_path", typeof(TextFieldConverter))]
        private string fullPath;

        [ORMField("nesting_level")]
        private int nestingLevel;

        [WritableValue, ORMField("inherit_permissions")]
        private bool inheritPermissions = true;

        [WritableValue, ORMField("security_folder_id", typeof(KeyFieldConverter))]
        private string securityFolderId;

        [WritableValue, ORMField("is_security_folder")]
        private bool isSecurityFolder;

        [WritableValue, ORMField("has_specified_view")]
        private bool? hasSpecifiedView;

        [WritableValue, ORMField("default_page_name")]
        private string defaultPageName;

        [WritableValue, ORMField("show_in_tree")]
        private bool showInTree = true;

        [WritableValue, ORMField("show_in_user_portal")]
        private bool? showInUserPortal;

        [WritableValue, ORMField("can_be_expanded")]
        private bool? canBeExpanded;

        [WritableValue, ORMField("folder_order")]
        private int folderOrder;

        public Folder()
        {
            this.createdOnThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        }

        public Folder(string name, string parentFolderId) : this(null, name, parentFolderId)
        {
        }

        /// <summary>
        /// A new folder with the given behavior.
        /// </summary>
        public Folder(string name, string parentFolderId, IFolderBehavior behavior) : this(null, name, parentFolderId)
        {
            this.folderBehaviorType = behavior == null ? null : behavior.GetType().FullName;
        }

        /// <summary>
        /// An empty or null id is replaced by a new sequential id.
        /// </summary>
        public Folder(string folderId, string name, string parentFolderId) : this()
        {
            this.folderID = string.IsNullOrEmpty(folderId) ? SequentialGuid.NewGuid().ToString() : folderId;
            this.EntityName = name;
            this.EntityFolderID = string.IsNullOrEmpty(parentFolderId) ? null : parentFolderId;
        }

        [DataMember]
        public string FolderID
        {
            get { return folderID; }
            set { folderID = value; }
        }

        [DataMember]
        public string FolderBehaviorType
        {
            get { return folderBehaviorType; }
            set { folderBehaviorType = value; }
        }

        [DataMember]
        public string FolderTypeName
        {
            get { return folderTypeName; }
            set { folderTypeName = value; }
        }

        /// <summary>
        /// Names of the folder and its parents joined by '/', root first, e.g. "/a/b".
        /// </summary>
        [DataMember]
        public string FullPath
        {
            get { return fullPath; }
            set { fullPath = value; }
        }

        [DataMember]
        public int NestingLevel
        {
            get { return nestingLevel; }
            set { nestingLevel = value; }
        }

        [DataMember]
        public bool InheritPermissions
        {
            get { return inheritPermissions; }
            set { inheritPermissions = value; }
        }

        /// <summary>
        /// The folder whose permissions apply to this one.
        /// </summary>
        [DataMember]
        public string SecurityFolderId
        {
            get { return securityFolderId; }
            set { securityFolderId = value; }
        }

        [DataMember]
        public bool IsSecurityFolder
        {
            get { return isSecurityFolder; }
            set { isSecurityFolder = value; }
        }

        [DataMember]
        public bool? HasSpecifiedView
        {
            get { return hasSpecifiedView; }
            set { hasSpecifiedView = value; }
        }

        [DataMember]
        public string DefaultPageName
        {
            get { return defaultPageName; }
            set { defaultPageName = value; }
        }

        [DataMember]
        public bool ShowInTree
        {
            get { return showInTree; }
            set { showInTree = value; }
        }

        /// <summary>
        /// Null means the folder has no own setting; see DefaultFolderBehavior.IsVisible.
        /// </summary>
        [DataMember]
        public bool? ShowInUserPortal
        {
            get { return showInUserPortal; }
            set { showInUserPortal = value; }
        }

        [DataMember]
        public bool? CanBeExpanded
        {
            get { return canBeExpanded; }
            set { canBeExpanded = value; }
        }

        [DataMember]
        public int FolderOrder
        {
            get { return folderOrder; }
            set { folderOrder = value; }
        }

        public override string FolderName
        {
            get { return EntityName; }
        }

        public bool IsSystemFolder
        {
            get { return GetFolderBehavior() is ISystemFolderBehavior; }
        }

        public bool HasSubFolders
        {
            get { return GetSubFolder().Any(f => f != null && !f.Deleted); }
        }

        /// <summary>
        /// Every entity in the folder, of every folder entity type.
        /// </summary>
        public AbstractFolderEntity[] AllFolderEntities
        {
            get
            {
                IFolderBehavior behavior = GetFolderBehavior();
                List<AbstractFolderEntity> all = new List<AbstractFolderEntity>();
                foreach (Type t in TypeUtilities.FindAllPublicTypes(typeof(AbstractFolderEntity), true))
                {
                    if (ORMEntityAttribute.Of(t) == null)
                    {
                        continue;
                    }
                    AbstractFolderEntity[] entities = behavior.GetFolderObjects(this, t);
                    if (entities != null)
                    {
                        all.AddRange(entities.Where(e => e != null && e.GetType() == t));
                    }
                }
                return all.ToArray();
            }
        }

        /// <summary>
        /// The behavior named by FolderBehaviorType; a folder without one, or with a type that is not
        /// found, behaves as a DefaultFolderBehavior. One instance is kept per type.
        /// </summary>
        public IFolderBehavior GetFolderBehavior()
        {
            string typeName = string.IsNullOrEmpty(folderBehaviorType) ? typeof(DefaultFolderBehavior).FullName : folderBehaviorType;
            return behaviors.GetOrAdd(typeName, name =>
            {
                Type t = TypeUtilities.FindTypeByFullName(name, false);
                if (t == null || !typeof(IFolderBehavior).IsAssignableFrom(t))
                {
                    return new DefaultFolderBehavior();
                }
                return (IFolderBehavior)Activator.CreateInstance(t);
            });
        }

        /// <summary>
        /// The folder's own actions, those of the action factories registered for folders (each marked
        /// with the factory that added it) and the create actions of the activation services are
        /// proposed to the folder behavior, which gives the actions the folder offers.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> proposed = new List<BaseActionType>(base.GetActions(userContext, types));
            foreach (IEntityActionFactory factory in EntityActionFactoriesHolder.GetInstance().GetAll(typeof(Folder)) ?? new IEntityActionFactory[0])
            {
                foreach (BaseActionType action in factory.GetActions(userContext, types, this, FolderID) ?? new BaseActionType[0])
                {
                    action.AddedBy = factory.GetType();
                    proposed.Add(action);
                }
            }
            proposed.AddRange(FolderService.GetCreateActions(this, userContext));
            return GetFolderBehavior().GetFolderActions(this, proposed.ToArray(), types);
        }

        public T[] GetEntitiesOfType<T>() where T : AbstractEntity
        {
            return GetFolderBehavior().GetFolderObjects<T>(this);
        }

        public T[] GetFolderObjects<T>(bool includeDeleted = false, bool loadIfNotExists = true) where T : AbstractEntity
        {
            return GetFolderBehavior().GetFolderObjects<T>(this, includeDeleted, loadIfNotExists);
        }

        public T[] GetEntitiesOfTypeWithExtension<T, ExtensionType>() where T : AbstractEntity
        {
            return GetFolderBehavior().GetFolderObjectsWithExtensionType<T, ExtensionType>(this);
        }

        public IORMEntity[] GetFolderEntities(Type t)
        {
            return GetFolderBehavior().GetFolderObjects(this, t);
        }

        public Folder[] GetSubFolder()
        {
            return GetEntitiesOfType<Folder>();
        }

        /// <summary>
        /// Empty when the folder does not exist.
        /// </summary>
        public static T[] GetEntitiesInFolder<T>(string folderId) where T : AbstractEntity
        {
            Folder f = GetFolderById(folderId);
            return f == null ? new T[0] : f.GetEntitiesOfType<T>();
        }

        public static T[] GetEntitiesInFolderWithExtension<T, ExtensionType>(string folderId) where T : AbstractEntity
        {
            Folder f = GetFolderById(folderId);
            return f == null ? new T[0] : f.GetEntitiesOfTypeWithExtension<T, ExtensionType>();
        }

        public static AbstractFolderEntity[] GetEntitiesInFolderOfType(string folderId, Type t)
        {
            Folder f = GetFolderById(folderId);
            return f == null ? null : f.GetFolderBehavior().GetFolderObjects(f, t);
        }

        private static Folder GetFolderById(string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                return null;
            }
            return new ORM<Folder>().Fetch(folderId);
        }

        /// <summary>
        /// Drops every folder-content cache that was filled for the folder.
        /// </summary>
        public static void ClearCacheForFolder(string folderId)
        {
            if (string.IsNullOrEmpty(folderId))
            {
                return;
            }
            ConcurrentBag<string> configs;
            if (foldersToCaches.TryRemove(folderId, out configs))
            {
                foreach (string configName in configs.Distinct())
                {
                    CacheFactory.RemoveAllCachesWithConfigNameAndInstanceName(configName, folderId, typeof(AbstractEntity[]));
                }
            }
        }

        public void UpdateCacheItem(AbstractFolderEntity entity, bool createIfNotExist)
        {
            GetFolderBehavior().UpdateCacheItem(this, entity, createIfNotExist);
        }

        public void RemoveFromCache(AbstractFolderEntity entity, bool createIfNotExist)
        {
            GetFolderBehavior().RemoveFromCache(this, entity, createIfNotExist);
        }

        public bool IsExportable()
        {
            return GetFolderBehavior().IsExportable(this);
        }

        /// <summary>
        /// A folder depends on nothing of its own; the export takes its contents from its behavior's
        /// suggested exports.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            return new IORMEntity[0];
        }

        public bool HasAnyDefaultPattern()
        {
            return DesignPatternUtils.HasAnyDefaultPattern(FolderID);
        }

        /// <summary>
        /// The folder's color from its look and feel, or from an older designer folder extension.
        /// </summary>
        public string GetColor()
        {
            LookAndFeel lookAndFeel = LookAndFeelHelper.GetForFolder(FolderID);
            if (lookAndFeel != null)
            {
                return lookAndFeel.Color;
            }
            DesignerFolderExtension extension = ExtensionData as DesignerFolderExtension;
            return extension == null ? null : extension.Color;
        }

        /// <summary>
        /// Rebuilds FullPath from the parent's path.
        /// </summary>
        public void UpdateFullPath()
        {
            Folder parent = GetFolder();
            if (parent == null)
            {
                FullPath = "/" + EntityName;
                return;
            }
            if (parent.FullPath == null)
            {
                parent.UpdateFullPath();
            }
            FullPath = parent.FullPath + "/" + EntityName;
        }

        /// <summary>
        /// A root folder is at level 0, each subfolder one deeper than its parent.
        /// </summary>
        public void UpdateNestingLevel()
        {
            Folder parent = GetFolder();
            NestingLevel = parent == null ? 0 : parent.NestingLevel + 1;
        }

        /// <summary>
        /// A folder is stored with the path and level of its current name and parent, so a created,
        /// renamed, moved or imported folder keeps no stale ones.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            UpdateNestingLevel();
            UpdateFullPath();
        }

        /// <summary>
        /// Counts the folder's entities per type.
        /// </summary>
        public FolderSummary[] GetSummary(bool includeHidden)
        {
            return AllFolderEntities
                .Where(e => includeHidden || !e.Hidden)
                .GroupBy(e => e.GetType())
                .Select(g => new FolderSummary
                {
                    DisplayName = g.Key.Name,
                    DataTypeName = g.Key.FullName,
                    Count = g.Count()
                }).ToArray();
        }

        /// <summary>
        /// Counts the folder's entities per type and state.
        /// </summary>
        public FolderStateSummary[] GetStateSummary(bool includeHidden)
        {
            return AllFolderEntities
                .Where(e => includeHidden || !e.Hidden)
                .GroupBy(e => new { Type = e.GetType(), e.State })
                .Select(g => new FolderStateSummary
                {
                    DisplayName = g.Key.Type.Name,
                    DataTypeName = g.Key.Type.FullName,
                    StateName = g.Key.State,
                    Count = g.Count()
                }).ToArray();
        }
    }
}
