/*
 * Three cooperating classes handle entity configuration folders and the actions offered on
 * entities. EntitiesFolderBehavior adds two actions to such a folder: one that navigates to it and
 * one that creates a configuration extension for a chosen type. That second action uses
 * AddEntityFolderEditObject to pick and check the type, then runs CreateEntityActionFolder.
 * EntityActionsFactory builds the actions for a given entity. It adds ID and dependency actions,
 * gated by folder permissions, plus flow-based actions found through ConfigurationExtensionCache.
 * UpdateCacheItem clears that cache whenever a folder entity changes, so the factory's lookups
 * pick up new registrations.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    public class EntitiesFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }
        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }
        public override bool CanBeSetByUser()
        {
            return false;
        }

        /// <summary>
        /// Appends two actions to the ones the base behavior returns: a navigate action marked as
        /// the default grid action, and the add-entity action built by CreateEntityAddAction.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types)) {
                new NavigateToFolderAction("Goto Actions Folder", "Goto Actions Folder", null, folder.FolderID)
                {
                    IsDefaultGridAction = true
                },
                CreateEntityAddAction(folder)
                }.ToArray();
        }

        /// <summary>
        /// Builds the add action with an edit object that already carries the target folder's id.
        /// When the user submits, CreateEntityActionFolder is invoked. A null folder throws before
        /// any action is built.
        /// </summary>
        public static BaseActionType CreateEntityAddAction(Folder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            var action = new AddEntityActionFolderAction(typeof(AddEntityFolderEditObject), "Add Entity Actions And Configuration", "Add Entity Configuration Extension", null, "Add Entity Configuration Extension", new AddEntityFolderEditObject() { FolderId = folder.FolderID }, CreateEntityActionFolder)
            {
                CreateGalleryBehaviorIcon = "entity-actions-and-configuration.svg",
                DisplayType = ActionDisplayType.Primary,
            };
            return action;
        }
        private static void CreateEntityActionFolder(AbstractUserContext usercontext, object obj)
        {
            AddEntityFolderEditObject v = (AddEntityFolderEditObject)obj;
            // TypeName has the form shown in AvailableEntityTypes, "Name     [Full.Name]".
            // Splitting on '[' and ']' gives "Name     ", "Full.Name" and "", so index 1 is the
            // full type name.
            string typename = v.TypeName.Split(new char[] { '[', ']' })[1];
            EntityActionsFolderExtention newExtensionData = new EntityActionsFolderExtention();
            newExtensionData.TypeName = typename;
            // If the full name does not resolve to a type, nothing is created and no error is
            // reported here.
            Type existingType = TypeUtilities.FindTypeByFullName(typename, false);
            if (existingType != null)
            {
                // The folder is named from the short type name. For example, the type Shop.Order
                // gives "Order Configuration Extension", created in the folder the action was
                // started from.
                EntityActionsFolderService.Instance.Create(usercontext, String.Format("{0} Configuration Extension", existingType.Name), "", v.FolderId, newExtensionData);
            }
        }

        public override void UpdateCacheItem(Folder f, AbstractFolderEntity value, bool createIfNotExist = true)
        {
            // The base update runs first. Clearing the cache afterwards means the next
            // GetElementRegistrationsForType call rebuilds from the updated data instead of
            // returning stale registrations.
            base.UpdateCacheItem(f, value, createIfNotExist);
            ConfigurationExtensionCache.ClearCache();
        }


    }

    [DataContract]
    [ValidationRules]
    public class AddEntityFolderEditObject : IValidationSource
    {
        [DataMember]
        [SelectStringEditor("AvailableEntityTypes", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Type Name", new string[] { "Customize Entity Behavior" })]
        [RequiredProperty("Type Name Must Be Specified")]
        public string TypeName { get; set; }

        [DataMember]
        [PropertyHidden]
        public string FolderId { get; set; }

        [DataMember]
        [PropertyHidden(true)]
        public string[] AvailableEntityTypes
        {
            get
            {
                // Collects non-abstract public types from three roots and formats each as "Name
                // [FullName]". The bracketed part is what validation and CreateEntityActionFolder
                // extract later.
                List<string> results = new List<string>(TypeUtilities.FindAllPublicTypes(typeof(BaseORMEntity)).Where(item => !item.IsAbstract).Select(item => item.Name + "     [" + item.FullName + "]").ToArray());
                results.AddRange(TypeUtilities.FindAllPublicTypes(typeof(AbstractEntityExtensionData)).Where(item => !item.IsAbstract).Select(item => item.Name + "     [" + item.FullName + "]").ToArray());
                results.AddRange(TypeUtilities.FindAllPublicTypes(typeof(IPlatformEntity)).Where(item => !item.IsAbstract).Select(item => item.Name + "     [" + item.FullName + "]").ToArray());
                // A type that matches more than one root, such as an ORM entity that also
                // implements IPlatformEntity, produces the same string twice. Distinct keeps only
                // one copy.
                return results.Distinct().ToArray();
            }
        }
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // An empty TypeName adds no issue here.
            if (!String.IsNullOrEmpty(this.TypeName))
            {
                string typeName = null;
                var type_name = this.TypeName.Split(new char[] { '[', ']' });
                // Text without brackets splits into a single element. typeName then stays null and
                // falls through to the fatal issue further down.
                if (type_name != null && type_name.Length > 1)
                {
                    typeName = type_name[1];
                }
                if (!String.IsNullOrEmpty(typeName))
                {                    
                    Type existingType = TypeUtilities.FindTypeByFullName(typeName, false);
                    if (existingType == null)
                    {
                        issues.Add(new ValidationIssue(this, "Selected Type Is Not Valid", null, BreakLevel.Fatal, nameof(this.TypeName)));
                    }
                    else
                    {
                        ORM<EntityActionsFolderExtention> orm = new ORM<EntityActionsFolderExtention>();
                        // Searches for existing extensions whose type_name equals the full type
                        // name. A match adds only a warning, so saving is still allowed.
                        EntityActionsFolderExtention[] fetched = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("type_name", QueryMatchType.Equals, typeName) }, false, false);
                        if (fetched != null && fetched.Length > 0)
                        {
                            // This warning is not tied to a property name, unlike the two fatal
                            // issues in this method.
                            issues.Add(new ValidationIssue(this, "There is already a configuration folder for this data type that you can use to create Actions, Visibility Rules, and Custom Pages (Views).  Creating another configuration folder is allowed but not recommended.  Please consider this carefully before saving.", null, BreakLevel.Warning));
                        }
                    }
                }
                else
                {
                    issues.Add(new ValidationIssue(this, "Selected Type Is Not Valid", null, BreakLevel.Fatal, nameof(this.TypeName)));
                }
            }

            return issues.ToArray();
        }
    }


    public class EntityActionsFactory : IEntityActionFactory
    {
        /// <summary>
        /// Builds the action list for one entity in a fixed order: the ID action, the dependency
        /// actions, per-entity flow actions, then group flow actions.
        /// </summary>
        public BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] actionTypes, IPlatformEntity target, string entityId)
        {
            List<BaseActionType> actionsList = new List<BaseActionType>();
            // Uses the given id when there is one. Otherwise, for ORM entities, it falls back to
            // the primary key read from the target.
            string myEntityId = entityId;
            if (myEntityId == null && target is IORMEntity)
            {
                myEntityId = (target as IORMEntity).GetPrimaryKeyValue(false);
            }
            // Defaults to All, so targets with no folder get both the edit and administrate flags.
            // Only a folder entity with a folder id is checked against the account's effective
            // permission.
            FolderPermission effectivePermission = FolderPermission.All;
            var abstractEntity = (target as AbstractFolderEntity);
            if (abstractEntity != null && !String.IsNullOrEmpty(abstractEntity.EntityFolderID))
            {
                effectivePermission = FolderService.GetAccountEffectivePermissionInternal(userContext, abstractEntity.EntityFolderID, userContext.GetAccount().AccountID);
            }
            // Each flag is true only when all bits of that permission are set in the effective
            // value.
            bool canChangeConfiguration = ((effectivePermission & FolderPermission.CanEdit) == FolderPermission.CanEdit);
            bool canAdministrate = ((effectivePermission & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate);
            // get id action
            if ((target is BaseORMEntity) && (canAdministrate || canChangeConfiguration))
            {
                // there are other types of BaseORMEntity that aren't abstract folder entities
                if (userContext.StudioPortal || DesignerSettings.Instance.GetIDActions == StudioVisibilityPolicy.StudioAndUserPortal)
                {
                    if (target is AbstractFolderEntity)
                    {
                        // The ID action only shows the id: NullMeth ignores the answer. The dialog
                        // gets a single "DONE" button, no cancel, and is not offered as a group
                        // action.
                        actionsList.Add(new GetStringAction(String.Format("Get {0} ID", (target as AbstractFolderEntity).GetEntityShortName()), "", "Manage", NullMeth, "ID", (target as AbstractFolderEntity).GetEntityShortName() + " ID", myEntityId, GetTextType.ShortText, true) { AllowGroupActions = false, OkActionName = "DONE", CancelActionName = null });
                    }
                }
            }
            if (canChangeConfiguration)
            {
                if (target is IUpdatableDependencies)
                {
                    // Rebuilds dependencies for this one entity, running inside the action itself.
                    actionsList.Add(new SimpleAction("Update Dependencies", "Dependencies", () =>
                    {
                        RenroNix.ModuleResourceDependency.UpdateDependenciesForEntity(target as IUpdatableDependencies);
                    }));

                    actionsList.Add(new SimpleAction("Update Dependencies [All Objects]", "Dependencies", () =>
                    {
                        // The account id is read from the root user context before the job is
                        // queued, and the queued job then uses this captured value.
                        var accountId = UserContextHolder.GetRootUserContext().GetAccount()?.AccountID;
                        DefaultThreadJob job = new DefaultThreadJob(() =>
                        {
                            if (accountId != null) NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), accountId, UserIdentifierType.AccountID, new NotificationMessage("Dependencies", "Update Started (Will take at least a few minutes)") { PopupLocation = Design.Flow.CoreSteps.PopupLocation.Side });
                            try
                            {
                                int count = 0;
                                // Goes through every public type implementing
                                // IUpdatableDependencies and loads every stored instance through
                                // DynamicORM. That is why the start notice warns it will take
                                // minutes.
                                var types = TypeUtilities.FindAllPublicTypes(typeof(IUpdatableDependencies));
                                DynamicORM orm = new DynamicORM();
                                foreach (var type in types)
                                {
                                    var loadedEntities = orm.Fetch(type, false, false).OfType<IUpdatableDependencies>();
                                    foreach (var entity in loadedEntities)
                                    {
                                        try
                                        {
                                            RenroNix.ModuleResourceDependency.UpdateDependenciesForEntity(entity);
                                            // Counts only entities that updated without throwing,
                                            // so the final count excludes failures.
                                            count++;
                                        }
                                        catch
                                        {
                                            if (entity is AbstractEntity)
                                            {
                                                NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), accountId, UserIdentifierType.AccountID, new NotificationMessage("Dependencies", "Could not update dependencies on " + (entity as AbstractEntity).EntityName) { PopupLocation = Design.Flow.CoreSteps.PopupLocation.Side });
                                            }
                                        }
                                    }
                                }
                                if (accountId != null) NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), accountId, UserIdentifierType.AccountID, new NotificationMessage("Dependencies",$"Update Complete.   Count: {count}") { PopupLocation = Design.Flow.CoreSteps.PopupLocation.Side });
                            }
                            catch (Exception ex)
                            {
                                if (accountId != null) NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), accountId, UserIdentifierType.AccountID, new NotificationMessage("Dependencies", "Update Error - " + ex.ToString()) { PopupLocation = Design.Flow.CoreSteps.PopupLocation.Side });
                            }
                            
                        });
                        // Queued to run as of the current time under the name "Update
                        // Dependencies". The action returns without waiting for the job.
                        ThreadJobService.AddToQueue(DateTime.Now, job, "Update Dependencies");
                    }));
                }
            }

            Type entityType = target.GetType();
            // When extension data is attached, registrations are looked up by the extension's type
            // rather than the entity's own type.
            if (target is AbstractEntity && (target as AbstractEntity).ExtensionData != null)
            {
                    entityType = (target as AbstractEntity).ExtensionData.GetType();
            }

            // Custom Action Flows
            foreach (var element in ConfigurationExtensionCache.GetElementRegistrationsForType(entityType, typeof(EntityActionFlowBehavior), false))
            {
                // Each registration gets a fresh FlowStateData filled from this entity, so the
                // rule results of one flow do not carry over to the next.
                Flow.Flow flow = FlowEngine.LoadFlowByID(element.ComponentRegistrationId);
                FlowStateData stateData = new FlowStateData();
                ExtensionHelper.ProcessDataForEntity(entityType, stateData, myEntityId, target);
                if (flow.IsEnabledAllRules(stateData))
                {
                    BaseActionType action = null;
                    // The EntityType pair carries the target's own type name, even when the
                    // registrations were found through the extension data type.
                    action = new RunUserFlowWithDataAction(element.Name, null, null, element.ComponentRegistrationId, new ServiceLayer.Services.ContextData.DataPair[] {
                            new ServiceLayer.Services.ContextData.DataPair("EntityID", myEntityId),
                            new ServiceLayer.Services.ContextData.DataPair("EntityType", target.GetType().FullName)
                    });
                    // The action is kept only when the cache's extension processing returns false
                    // for it.
                    if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(userContext, target, element, action))
                    {
                        actionsList.Add(action);
                    }
                }
            }
            // Group flow registrations are read in a separate call and null-checked before the
            // loop. Each passes the same enabled-rules and exclusion checks as the per-entity
            // flows.
            var groupActions = ConfigurationExtensionCache.GetElementRegistrationsForType(entityType, typeof(EntityGroupActionFlowBehavior), false);
            if (groupActions != null)
            {
                foreach (var element in groupActions)
                {
                    Flow.Flow flow = FlowEngine.LoadFlowByID(element.ComponentRegistrationId);
                    FlowStateData stateData = new FlowStateData();
                    ExtensionHelper.ProcessDataForEntity(entityType, stateData, myEntityId, target);
                    if (flow.IsEnabledAllRules(stateData))
                    {
                        var actionData = new RunUserFolderFlowGroupAction(element.Name, null, null, element.ComponentRegistrationId, entityId);
                        if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(userContext, target, element, actionData))
                        {
                            actionsList.Add(actionData);
                        }
                    }
                }
            }

            return actionsList.ToArray();
        }

        private void NullMeth(AbstractUserContext usercontext, string entityid, string answer)
        {
        }
    }
}
