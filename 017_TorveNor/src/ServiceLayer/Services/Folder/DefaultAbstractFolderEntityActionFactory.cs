/*
 * Builds the list of actions offered for an entity stored in a folder. The choice depends on the
 * caller's effective folder permission, administrator or designer status, the deployment lock, and
 * whether the request comes from the studio portal. GetActions works out its permission flags once
 * and then appends groups of actions: export and module dependency flows, delete and move, tag
 * management, audit history, declared dependencies, adding a comment, and actions borrowed from
 * the entity's history folder. Several actions call back into this class: ToDelete wraps the
 * entity for the delete check and the delete itself, AddDeclaredEntity stores a dependency record,
 * and AddCommentToEntity files a comment in a history folder. The other private helpers work on
 * ModuleResource records and the import/export steps to export entities, pick modules and select
 * sub-items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Association;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;
using TorveNor.Design;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Administration;
using RenroNix;
using RenroNix.Modules;
using TorveNor.ServiceLayer.Services.Module;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// The factory has no fields, so each GetActions call builds its result only from its arguments
    /// and the stored data it reads.
    /// </summary>
    public class DefaultAbstractFolderEntityActionFactory :  IEntityActionFactory
    {
        /// <summary>
        /// Binds one entity to the delete action. The action's callbacks receive only a context and
        /// an id, so they act on the captured instance and ignore the id.
        /// </summary>
        private class ToDelete
        {
            public ToDelete(BaseORMEntity entity)
            {
                this.entity = entity;
            }
            private BaseORMEntity entity;

            /// <summary>
            /// Deletes the captured entity directly. The context and id passed in by the action are
            /// not used.
            /// </summary>
            public void DeleteThis(AbstractUserContext context, string id)
            {
                entity.Delete();
            }
            /// <summary>
            /// Returns an empty string when BeforeDelete completes. If BeforeDelete throws, the
            /// exception becomes its message string instead of propagating, so a non-empty result
            /// carries the reason.
            /// </summary>
            public string CheckCanBeDeleted(AbstractUserContext context, string id)
            {
                try
                {
                    // BeforeDelete is called here only to see whether it throws. Delete itself is
                    // not called at this step.
                    entity.BeforeDelete();
                    return string.Empty;
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
        }

        /// <summary>
        /// Returns an empty array when the target is not an AbstractFolderEntity, is a
        /// FolderEntityAssociation, or is a non-folder entity with no EntityFolderID viewed by a
        /// non-administrator. actionTypes is used only when asking the history folder for its
        /// actions. entityId is used by the dependency actions and their callbacks.
        /// </summary>
        public BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] actionTypes, IPlatformEntity target, string entityId)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // This ORM serves both the parent-folder and history-folder lookups, and it also
            // stores the entity when its history folder link has gone stale.
            ORM<Folder> orm = new ORM<Folder>();

            if (target is AbstractFolderEntity && !(target is FolderEntityAssociation))
            {
                if (userContext.GetAccount().IsAdministrator() 
                    || !string.IsNullOrEmpty((target as AbstractFolderEntity).EntityFolderID) 
                    || target is Folder)
                {
                    FolderPermission permission;
                    // A Folder's permission comes from its own FolderID, while any other entity
                    // uses its containing folder. The lookup runs under a new SystemUserContext
                    // but is resolved for the caller's AccountID.
                    if (target is Folder)
                        permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), (target as Folder).FolderID, userContext.GetAccount().AccountID);
                    else
                        permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), (target as AbstractFolderEntity).EntityFolderID, userContext.GetAccount().AccountID);

                    Folder parentFolder = null;
                    AbstractFolderEntity folderEntity = target as AbstractFolderEntity;
                    // parentFolder stays null for an entity with no containing folder, and that
                    // later suppresses the Add Comment action.
                    if (!string.IsNullOrEmpty(folderEntity.EntityFolderID))
                    {
                        parentFolder = orm.Fetch(folderEntity.EntityFolderID);
                    }

                    // Read grants no editing right: Edit, Modify and Delegate come from the
                    // account's own Edit and Administrate rights, or from being an administrator.
                    bool hasRead = userContext.GetAccount().IsAdministrator() || (permission & FolderPermission.CanUse) == FolderPermission.CanUse;
                    // When DeploymentLockEnabled is set, edit, modify and delegate are off for
                    // everyone, administrators included. hasRead is not affected by the lock.
                    bool hasEdit = !Settings.GetSettings().DeploymentLockEnabled && (userContext.GetAccount().IsAdministrator() || (permission & FolderPermission.CanEdit) == FolderPermission.CanEdit);
                    // hasModify is the same as hasEdit, except that it is false for
                    // AbstractModuleSettings targets. Module settings therefore never get the
                    // Delete or Move actions.
                    bool hasModify = !Settings.GetSettings().DeploymentLockEnabled && (userContext.GetAccount().IsAdministrator() || (permission & FolderPermission.CanEdit) == FolderPermission.CanEdit)
                        && !(target is AbstractModuleSettings);
                    bool hasDelegate = !Settings.GetSettings().DeploymentLockEnabled && (userContext.GetAccount().IsAdministrator() || (permission & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate);
                    // Accounts and folders count as indexable here, which keeps them out of the
                    // delete and move group below.
                    bool isIndexableType = target is Account || target is Folder;
                    bool noExportOrDelete = false;
                    // A GroupFolderAccessRight whose group id is "DESIGNERS GROUP" is also kept
                    // out of delete and move. The null check on GroupValue stops the id comparison
                    // from throwing.
                    bool isSecondLevelGroupDesigner = target is GroupFolderAccessRight
                        && ((GroupFolderAccessRight)target).GroupValue != null
                        && ((GroupFolderAccessRight)target).GroupValue.GroupId == "DESIGNERS GROUP";
                    bool canShowDeleteAndManageTagsActions = hasModify;
                    bool isDesigner = Accounts.AccountUtility.IsInDesignerOrAdminGroup(userContext);
                    bool canSeeAuditHistory = userContext.GetAccount().IsAdministrator() || CanSeeAuditHistory.CheckUserCanSeeAuditHistory(userContext);

                    // The short name is used only to build the Delete action's label.
                    string entityDescription = target.GetEntityShortName();

                    // Export actions need read access and designer or admin group membership. The
                    // target's runtime type must not be exactly Account, so subclasses of Account
                    // pass. Because the attribute lookups pass false, the target's type must
                    // declare Exportable and Writable itself; attributes inherited from base
                    // classes are not found.
                    if ((hasRead && isDesigner)
                        && target.GetType() != typeof(Account)
                        && target.GetType().GetCustomAttribute<ExportableAttribute>(false) != null
                        && target.GetType().GetCustomAttribute<WritableAttribute>(false) != null
                        )
                    {
                        // An IConditionalExportable target can still veto export at runtime
                        // through IsExportable.
                        if (!(target is IConditionalExportable && !(target as IConditionalExportable).IsExportable()))
                        {
                            string id = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(target, false);
                            // res is null when the entity has no ModuleResource record. That null
                            // value hides the two module-related actions below.
                            ModuleResource res = ModuleResource.GetModuleResources(id, target.GetType().FullName);

                            // Export appears in the studio portal always. In the user portal it
                            // appears only when the ExportActions policy is StudioAndUserPortal.
                            if (userContext.StudioPortal || DesignerSettings.Instance.ExportActions == StudioVisibilityPolicy.StudioAndUserPortal)
                            {
                                // The plain Export action is skipped only for an IDoNotIndexEntity
                                // with NeverExport set. The module actions below do not check
                                // this.
                                if (!(target is IDoNotIndexEntity) || !(target as IDoNotIndexEntity).NeverExport)
                                {
                                    // Order 1, 2 and 3 fix the position of Export, Export New
                                    // Dependencies and Add Dependencies.
                                    actions.Add(new RunFlowWithDataAction("Export", null, "Import/Export", "feb3576b-d3c9-11e4-abaa-902b3460db21",
                                    new[] {
                                    new DataPair("id", id),
                                    new DataPair("typeName", target.GetType().FullName) })
                                    {
                                        MobileSupportedAction = false,
                                        Order = 1
                                    });
                                }
                            }

                            // These two actions need an existing module record and no deployment
                            // lock, on top of the same portal visibility rule as Export.
                            if (res != null && !Settings.GetSettings().DeploymentLockEnabled )
                            {
                                if (userContext.StudioPortal || DesignerSettings.Instance.ExportActions == StudioVisibilityPolicy.StudioAndUserPortal)
                                {
                                    actions.Add(new RunFlowWithDataAction("Export New Dependencies", null, "Import/Export", "96640847-435b-4766-8cda-02891a9afedd",
                                            new[] {
                                            new DataPair("id", id),
                                            new DataPair("typeName", target.GetType().FullName) })
                                    {
                                        MobileSupportedAction = false,
                                        Order = 2
                                    });

                                    // The target module is the one already recorded for the
                                    // entity, and branchName is always sent empty.
                                    actions.Add(new RunFlowWithDataAction("Add Dependencies to [" + res.ModuleName + "]", "Add Dependencies", "Import/Export", "8796de6f-9078-422f-b131-3c7980d7d545",
                                            new[] {
                                            new DataPair("id", id),
                                            new DataPair("typeName", target.GetType().FullName),
                                            new DataPair("moduleName", res.ModuleName),
                                            new DataPair("branchName", "") }) { Order = 3 });
                                }
                            }

                        }
                    }

                    // Delete and Move require modify rights and designer status, and are skipped
                    // for accounts, folders and the designers-group access right.
                    if (!noExportOrDelete && !isIndexableType && !isSecondLevelGroupDesigner && (canShowDeleteAndManageTagsActions && isDesigner)
                        //and user is designer
                    )
                    {
                        // A new ToDelete is made on each call, so the check and delete callbacks
                        // stay tied to the instance that existed when the menu was built.
                        ToDelete toDelete = new ToDelete(target as BaseORMEntity);
                        // After a delete, only the owning folder is refreshed. ActionGroupName and
                        // the group message apply when several entities are deleted together.
                        actions.Add(new WarningBeforeDeleteAction("Delete " + entityDescription,
                            "Deletes an Entity", null, toDelete.CheckCanBeDeleted,
                            toDelete.DeleteThis,
                            "Confirm Delete", "Do you really want to delete this entity?"
                            )
                        {
                            RefreshScope = ActionRefreshScope.OwningFolder,
                            ActionGroupName = "Delete Entities",
                            GroupActionConfirmationMessage = "Do you really want to delete these entities?"
                        });

                        // The move action reads the key with the true flag, while the export
                        // actions above pass false.
                        actions.Add(new MoveEntityToFolderAction(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(target,true), target.GetType().FullName,"Manage", "Moves entity to a folder"));
                    }

                    // Manage Tags depends on hasDelegate. It therefore needs the Administrate
                    // right or administrator status, and it is hidden under the deployment lock.
                    if (hasDelegate)
                    {
                        actions.Add(new ManageTagsAction("Manage Tags", "Add Tag", "Add") { SubCategory = "Setup" });
                    }

                    if (canSeeAuditHistory)
                    {
                        // Audit history follows the same studio-or-policy visibility rule as
                        // export, but uses the AuditActions setting.
                        if (userContext.StudioPortal || DesignerSettings.Instance.AuditActions == StudioVisibilityPolicy.StudioAndUserPortal)
                        {
                            string checkId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(target, false);
                            // Opens the auditing folder in a new window, filtered by the entity's
                            // key. RefreshScope None leaves the current view as it is.
                            actions.Add(new NavigateToFolderAction("See Audit History", "Navigates to Auditing folder",
                                "Manage", Constants.AUDITING_FOLDER_ID)
                            {
                                PageParameters = new[]
                                {
                                ServiceLayer.Services.AuditService.Default.DefaultAuditListenerDataSource.GetParamsForEntityId(checkId)
                                },
                                RefreshScope = ActionRefreshScope.None,
                                NavigationType = Actions.Common.NavigateType.NewWindow
                            });
                        }
                    }

                    // The dependency section appears only in the studio portal, and only for types
                    // that take part in the dependency tree.
                    if (userContext.StudioPortal && ModuleResourceDependency.IsTypeInDependencyTree(target.GetType().FullName))
                    {
                        // One "Add … Dependency" action is added per dependency type. The label
                        // uses the last dotted segment of the type name, for example
                        // "TorveNor.ServiceLayer.Services.Folder.Folder" becomes "Add Folder
                        // Dependency". Empty type names are skipped.
                        foreach (string t in ModuleResourceDependency.AllDependencyTypes)
                        {
                            if(!string.IsNullOrEmpty(t))
                            {
                                // Folder dependencies use a folder picker. Every other type uses
                                // an entity picker limited to that one type.
                                if (t == typeof (Folder).FullName)
                                {
                                    actions.Add(new SelectFolderAction("Add " + t.Split('.').LastOrDefault() + " Dependency", null,
                                        "Dependencies",
                                        delegate(AbstractUserContext context, string id, string answer)
                                        {
                                            // In C# 5 and later each foreach iteration has its own
                                            // t. Each callback therefore records the type of the
                                            // action it belongs to, not the last one in the list.
                                            AddDeclaredEntity(target, entityId, t, answer);
                                        })
                                    {
                                        SubCategory = "Declare",
                                    });
                                }
                                else
                                {
                                    actions.Add(new SelectEntityAction("Add " + t.Split('.').LastOrDefault() + " Dependency", null,
                                        "Dependencies",
                                        new[] { t }, null,
                                        delegate (AbstractUserContext context, string id, string answer)
                                        {
                                            AddDeclaredEntity(target, entityId, t, answer);
                                        })
                                    {
                                        SubCategory = "Declare"                                        
                                    });
                                }

                            }
                        }

                        // Both description strings are shown as long text with their line count in
                        // the label. The answer is handed to DoNothing, so the dialog only
                        // displays the text.
                        string uses = ModuleResourceDependency.GetDependienciesToObjectDescription(target.GetType().FullName, entityId);
                        if (!string.IsNullOrEmpty(uses))
                        {
                            actions.Add(new GetStringAction("Used By Entities (" + uses.CountLines() + ")", "", "Dependencies",
                                                            DoNothing,
                                                            "Uses","Entities", uses, GetTextType.LongText) { OkActionName = "DONE", CancelActionName = null });
                        }

                        string usedBy = ModuleResourceDependency.GetDependienciesFromObjectDescription(target.GetType().FullName, entityId);
                        if (!string.IsNullOrEmpty(usedBy))
                        {
                            actions.Add(new GetStringAction("Uses Entities (" + usedBy.CountLines() + ")", "", "Dependencies",
                                                            DoNothing,
                                                            "Used By","Entities", usedBy, GetTextType.LongText) { OkActionName = "DONE", CancelActionName = null });
                        }

                        // This test uses IsNullOrWhiteSpace while the ones above use
                        // IsNullOrEmpty. A whitespace-only description still gets its text action
                        // but does not add the browse action.
                        if (!string.IsNullOrWhiteSpace(uses) || !string.IsNullOrWhiteSpace(usedBy)) {
                            actions.Add(new BrowseDependenciesAction(target.GetType().FullName, entityId));
                        }

                        // Always added in this section, whether or not any dependencies exist.
                        actions.Add(new NavigateToFolderAction("Manage Declared Dependencies", null, "Dependencies", "DECLARED_DEPENDENCY_FOLDER_ID"));                        

                    }


                    if (!(target is Folder))
                    {
                        if (hasEdit)
                        {
                            // A comment can be added only when the entity sits in a non-history
                            // parent folder and has no history folder yet. Once a history folder
                            // exists, this action is no longer offered and that folder's own
                            // actions are added further down.
                            if (parentFolder != null && !parentFolder.IsHistoryFolder() && string.IsNullOrEmpty((target as AbstractFolderEntity).HistoryFolderID))
                            {
                                // The label uses the runtime type's short Name, and the dialog
                                // requires a non-empty title before it saves.
                                actions.Add(new GetTitleAndDescriptionAction("Add Comment About [" + target.GetType().Name + "]", "Adds default comment", "Manage",
                                    delegate(AbstractUserContext usercontext, string id, TitleAndDescription commentInfo)
                                    {
                                        AddCommentToEntity(usercontext, target as AbstractFolderEntity, commentInfo);
                                    }, "Comment", null, new TitleAndDescription(), TextType.HTML)
                                {
                                    ActionAddsType = typeof(Comment.Comment),
                                    EnsureTitleNotEmpty = true,
                                    OkActionName = "SAVE",
                                    CancelActionName = null
                                });
                            }
                        }
                    }

                    // A HistoryFolderID that no longer resolves to a folder is cleared, and the
                    // entity is stored. Building the menu therefore writes to the database in this
                    // case.
                    if (!string.IsNullOrEmpty(folderEntity.HistoryFolderID))
                    {
                        Folder history = orm.Fetch((target as AbstractFolderEntity).HistoryFolderID);
                        if (history == null)
                        {
                            folderEntity.HistoryFolderID = null;
                            orm.Store(folderEntity);
                        }
                        else
                        {
                            //only allow certain actions
                            Array.ForEach(history.GetFolderBehavior().GetFolderActions(history, new BaseActionType[0], actionTypes)
                                .Where(a => a.Category != "Manage").ToArray(),
                                a =>
                                    {
                                        a.Category = "History/Documentation Actions";
                                        actions.Add(a);
                                    });
                        }
                    }

                }

            }

            return actions.ToArray();
        }
        /// <summary>
        /// The duplicate check compares only FromEntityId and ToEntityId, not the types, and a
        /// match throws a BusinessRuleException. If the target type cannot be resolved, nothing is
        /// stored and no error is raised.
        /// </summary>
        private static void AddDeclaredEntity(IPlatformEntity target, string entityId, string toEntityType, string toEntityId)
        {
            if (EntityCache<DeclaredModuleResourceDependency>.GetCache().AllEntities.FirstOrDefault(e => e.FromEntityId == entityId && e.ToEntityId == toEntityId) != null )
            {
                throw new BusinessRuleException("Declared dependency already exists");
            }

            Type t = TypeUtilities.FindTypeByFullName(toEntityType, true);
            if (t != null)
            {
                DynamicORM dormToEntity = new DynamicORM();
                // toEntity can be null when no record has the id, so the "?." below gives a null
                // ToEntityName.
                IORMEntity toEntity = dormToEntity.Fetch(t, toEntityId);

                DeclaredModuleResourceDependency entity = new DeclaredModuleResourceDependency
                {
                    FromEntityType = target.GetType().FullName,
                    FromEntityId = entityId,
                    FromEntityName = (target as AbstractEntity)?.EntityName ?? target.ToString(),
                    ToEntityId = toEntityId,
                    ToEntityType = toEntityType,
                    ToEntityName = (toEntity as AbstractEntity)?.EntityName ?? toEntity?.ToString(),
                };
                // The display name joins both ends, for example "Order Form -> Approvals". With a
                // null ToEntityName the result ends in "-> ".
                entity.EntityName = entity.FromEntityName + " -> " + entity.ToEntityName;
                entity.Store();
            }
        }

        /// <summary>
        /// Used as the answer callback for the read-only dependency dialogs, so whatever text comes
        /// back is discarded.
        /// </summary>
        private void DoNothing(AbstractUserContext usercontext, string entityid, string answer)
        {
        }
        /// <summary>
        /// Removes the entity's ModuleResource record if there is one. With no record, nothing
        /// happens.
        /// </summary>
        private void ClearExportModule(AbstractUserContext usercontext, string entityid)
        {
            ORM<ModuleResource> orm = new ORM<ModuleResource>();
            ModuleResource moduleResource = ModuleResource.GetModuleResources(entityid);
            if (moduleResource != null)
            {
                orm.Delete(moduleResource);
            }
        }
        /// <summary>
        /// obj must be an ExportFolderData, otherwise the cast throws InvalidCastException.
        /// </summary>
        private void ExportFolder(AbstractUserContext usercontext, object obj)
        {
            ModulesHelper.ExportFolder((ExportFolderData)obj);
        }
        /// <summary>
        /// Throws a BusinessRuleException when no entity has the id. The module record is looked up
        /// by key and type and may be null when handed to the serializer.
        /// </summary>
        private void ExportSingle(AbstractUserContext usercontext, string entityid)
        {
            AbstractEntity entity = AbstractEntity.GetEntityById(entityid);

            if (entity == null)
            {
                throw new BusinessRuleException("could not find entity " + entityid);
            }

            ModuleResource res = ModuleResource.GetModuleResources(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity,true), entity.GetType().FullName);

            EntitySerializer.ExportOneEntity(entity,res);
        }
        /// <summary>
        /// Stores the answer as the export file name on the entity's module record, found by key
        /// and type.
        /// </summary>
        private void SetOverrideName(AbstractUserContext usercontext, string entityid, string answer)
        {
            AbstractEntity entity = AbstractEntity.GetEntityById(entityid);

            if (entity == null)
            {
                throw new BusinessRuleException("could not find entity " + entityid);
            }

            ModuleResource res = ModuleResource.GetModuleResources(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, true), entity.GetType().FullName);
            res.OverrideFileName = answer;
            new DynamicORM().Store(res);
        }
        
        /// <summary>
        /// Model shown in a property editor. Entity and Items are hidden, and SelectedItems is
        /// shown as a checkbox list whose options come from the property named "Items".
        /// </summary>
        private class SelectItemsToInclude
        {
            public SelectItemsToInclude(IExportable entity)
            {
                this.entity = entity;
            }

            internal object GetSubItemObject()
            {
                return this;
            }

            [PropertyHidden]
            public IExportable Entity
            {
                get { return entity; }
                set { entity = value; }
            }
            [PropertyClassification(new string[] { "Items To Include" },"Items To Include",0)]
            [CheckboxListEditor("Items")]
            public string[] SelectedItems { get; set; }

            private IExportable entity;
            private string[] items;

            /// <summary>
            /// Items is computed once, on first read, from the entity's export graph. It can be
            /// null when the graph is empty, and the setter replaces the cached list.
            /// </summary>
            [PropertyHidden]
            public string[] Items
            {
                get
                {
                    if (items == null)
                    {
                        items = GetSubItems(entity);
                    }

                    return items;
                }
                set { items = value; }
            }
        }

      
        /// <summary>
        /// Exports each sub-entity whose display name is among the selected items into the parent's
        /// module. It returns without doing anything when the parent has no module record. Matching
        /// is by name, so sub-entities that share a name are all exported.
        /// </summary>
        private void SetSubItems(AbstractUserContext usercontext, object obj)
        {
            SelectItemsToInclude s = (SelectItemsToInclude)obj;

            IExportable entity = s.Entity;

            ModuleResource res = ModuleResource.GetModuleResources(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity,true), entity.GetType().FullName);
            if (res == null)
            {
                return;
            }

            foreach (IORMEntity subEntity in GetSubItemEntities(entity))
            {
                if (s.SelectedItems.Contains(GetNameForEntity(subEntity)))
                {
                    ImportExportService.Instance.ExportEntityToServer(usercontext, ORMPrimaryKeyFieldAttribute.GetKeyOnObject(subEntity,true),false, res.ModuleName,false, false);
                }

            }

        }
        /// <summary>
        /// Loads the module zip file for the entity id as a file reference.
        /// </summary>
        private FileReference.FileReference GetModuleFile(AbstractUserContext usercontext, string entityid)
        {
            return FileReferenceSteps.LoadFromPath(ImportExportSteps.GetModuleZipFileForEntity(entityid));
        }
        /// <summary>
        /// Returns null, not an empty array, when the graph is empty. Otherwise it returns the
        /// display names of graph entities that have no module record, which is an empty array when
        /// every entity already has one.
        /// </summary>
        public static string[] GetSubItems(IExportable entity)
        {
            HashSet<IORMEntity> newEntities = GetSubItemEntities(entity);
            if (newEntities.Count == 0)
            {
                return null;
            }

            List<string> s = new List<string>();

            foreach (IORMEntity e in newEntities)
            {
                ModuleResource res = ModuleResource.GetModuleResources(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(e,true), e.GetType().FullName);
                if (res == null)
                {
                    string name = null;
                        // Each name uses the same format that SetSubItems compares against, so the
                        // selected checkbox entries match again later.
                        name = GetNameForEntity(e);
                    s.Add(name);
                }               
            }

            return s.ToArray();
        }

        private static HashSet<IORMEntity> GetSubItemEntities(IExportable entity)
        {
            HashSet<IORMEntity> newEntities = new HashSet<IORMEntity>();
            // MakeGraph fills newEntities with the entity's related entities. A fresh dictionary
            // is passed in each time.
            EntitySerializer.MakeGraph(entity, newEntities, new Dictionary<IORMEntity, Storage<string,ModuleResource>>(), null, false);
            return newEntities;
        }

        /// <summary>
        /// Builds "EntityName - ShortName" for AbstractEntity, for example "Invoice - Form". For
        /// anything else it builds "TypeName - ToString()".
        /// </summary>
        private static string GetNameForEntity(IORMEntity e)
        {
            string name;
            if (e is AbstractEntity)
            {
                AbstractEntity entity = (AbstractEntity)e;
                name = entity.EntityName + " - " + entity.GetEntityShortName();
            }
            else
            {
                name = e.GetType().Name + " - " + e.ToString();
            }

            return name;
        }

        
        /// <summary>
        /// Exports the module, then sends a success notification to the root user context's
        /// account, not to the usercontext passed in.
        /// </summary>
        private void ExportModuleAction(AbstractUserContext usercontext, string entityid, bool answer)
        {
            string name = ExportModule(usercontext, entityid, answer);

            NotificationMessage message = new NotificationMessage("Export Module", String.Format("'{0}' has been successfully exported ", name));

            ClientEventsService.SendEvent(UserContextHolder.GetRootUserContext().GetAccount().AccountID, Constants.UI_NOTIFICATION_QUEUE_NAME, message);
        }
        private string ExportModule(AbstractUserContext usercontext, string entityid, bool answer)
        {
            return ImportExportSteps.ExportModuleForEntity(entityid, answer);
        }
        /// <summary>
        /// Renames the entity's module record if one exists. The export to the server then runs in
        /// every case, using the answer as the module name.
        /// </summary>
        private void SelectModule(AbstractUserContext usercontext, string entityid, string answer)
        {
            ORM<ModuleResource> orm = new ORM<ModuleResource>();
            ModuleResource moduleResource = ModuleResource.GetModuleResources(entityid);
            if (moduleResource != null)
            {
                moduleResource.ModuleName = answer;
                orm.Store(moduleResource);
            }
            ImportExportService.Instance.ExportEntityToServer(usercontext, entityid, false, answer, false, false);
        }
        
        /// <summary>
        /// Throws ArgumentNullException for any null argument. The type check uses exact full
        /// names, so only a plain Folder is skipped.
        /// </summary>
        private void AddCommentToEntity(AbstractUserContext usercontext, AbstractFolderEntity entity, TitleAndDescription commentInfo)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            if (usercontext == null)
                throw new ArgumentNullException(nameof(usercontext));

            if (commentInfo == null)
                throw new ArgumentNullException(nameof(commentInfo));


            if (entity.GetType().FullName != typeof(Folder).FullName)
            {

                string entityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, true);

                string historyFolderId = entity.HistoryFolderID;

                // When the entity has no history folder, a default one is created, and the comment
                // is filed in whichever folder id results.
                if (string.IsNullOrEmpty(historyFolderId))
                    historyFolderId = FolderService.Instance.CreateDefaultHistoryFolder(usercontext, entityId, entity.GetType().FullName);

                Comment.Comment comment = new Comment.Comment()
                {
                    CommentName = commentInfo.Title,
                    CommentDescription = commentInfo.Description
                };

                CommentService.Instance.AddComment(usercontext, historyFolderId, comment);
            }
        }
    }
}
