/*
 * Builds the list of actions a user can run on an entity given by type name and ID, plus the
 * entity's description, action headers and image. GetActionsForAnyEntity resolves the type and
 * fetches the entity, then gathers actions from the entity itself and from registered factories.
 * It then narrows them by client type and by the registered platform action filters, and removes
 * duplicates by unique name. When filtering is on, it also processes favorites, sorts by name,
 * fills in default order values and applies rule-filter behaviors. If the fetch throws for an
 * entity that is logically deleted, only undelete and archive-date actions are offered, and only
 * to users allowed to see it.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.ActionRuleFilter;
using TorveNor.Utilities.Service;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Profiler;
using TorveNor.Design.EntityActions;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public partial class FolderService : BaseEntityService<Folder>, IFolderService
    {
        /// <summary>
        /// Runs the filtered static lookup and returns the first action whose ClientActionId
        /// matches, or null if none matches. A null result from the lookup, which happens for types
        /// that are not platform entities, makes Where throw.
        /// </summary>
        public BaseActionType GetActionByClientActionId(AbstractUserContext userContext, EntityActionType[]

         actionTypes, string typeName, string entityID, string clientActionId)
        {
            return GetActionsForAnyEntity(userContext, actionTypes, typeName, entityID, true).Where(p => p.ClientActionId == clientActionId).FirstOrDefault();
        }

        /// <summary>
        /// Instance entry point that always runs the full pipeline with filtering on, so favorites,
        /// sorting, order numbering and rule filters are applied.
        /// </summary>
        public BaseActionType[] GetActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string typeName, string entityID)
        {
            return GetActionsForAnyEntity(userContext, actionTypes, typeName, entityID, true);
        }
        /// <summary>
        /// With filter false, the favorites step, the name sort, the order numbering and the
        /// FilterActions rule check are all skipped. Type filtering, platform filters and
        /// de-duplication still run.
        /// </summary>
        public static BaseActionType[] GetActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[]

         actionTypes, string typeName, string entityID, bool filter)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }
            if (entityID == null)
            {
                throw new ArgumentNullException("entityID");
            }

            // The actionTypes argument is replaced here by the set derived from the user's display
            // type, so the value the caller passed does not reach any later step.
            actionTypes = DisplayTypeHelper.ConvertDisplayTypeToEntityActionType(userContext.DisplayType);

            // Store a reference into the Replay Service
            ReplayService.RegisterSavedObjectKey(entityID, "EntityActions");

            // Type resolution failures become LoggedException, and a type name that resolves to
            // nothing also throws, whereas an entity that cannot be found only returns an empty
            // array.
            log.Debug($"looking for type '{typeName}'");

            Type type;
            try
            {
                type = TypeUtilities.FindTypeByFullName(typeName);
            }
            catch (Exception ex)
            {
                throw new LoggedException("error finding entity type '" + typeName + "'", ex);
            }
            if (type == null)
            {
                throw new LoggedException($"entity type '{typeName}' was not found");
            }

            // Types that are not platform entities return null rather than an empty array, so
            // callers must handle both.
            if (!typeof(IPlatformEntity).IsAssignableFrom(type))
            {
                return null;
            }

            object o;
            try
            {
                // Any exception from this fetch sends control into the logically deleted recovery
                // path below. An ordinary missing entity that comes back as null is handled after
                // the catch.
                o = FetchPlatformEntity(entityID, type, false);
            }
            catch (Exception ex)
            {
                // The recovery path only applies to types that support logical deletion. Every
                // other failure, and any entity that is not marked Deleted, ends in the warning
                // and the empty array at the end of the catch.
                if (typeof(ILogicalDeleteEntity).IsAssignableFrom(type))
                {
                    // The entity is fetched again through folderOrm with different flags. If the
                    // result does not implement ILogicalDeleteEntity, the as cast yields null and
                    // the recovery is skipped.
                    ILogicalDeleteEntity l = folderOrm.Fetch(type, entityID, true, false) as ILogicalDeleteEntity;
                    if (l != null)
                    {
                        if (l.Deleted)
                        {
                            // Check if the underlying folder has permissions - must have admin
                            bool isAdmin = userContext.GetAccount().IsAdministrator();

                            // Administrators skip the folder check. Other users count as admin
                            // only if they hold CanSeeHidden on the item's folder, or if the item
                            // has no folder at all.
                            if (!isAdmin && l is AbstractFolderEntity)
                            {
                                // If the folder is still in the system, check if we have the Permission to view all items
                                if (!string.IsNullOrWhiteSpace((l as AbstractFolderEntity).EntityFolderID))
                                {
                                    // The effective permission is computed for the current account
                                    // on the entity's own folder, not on the folder being browsed.
                                    FolderPermission fp = GetAccountEffectivePermissionInternal(userContext, (l as AbstractFolderEntity).EntityFolderID, userContext.GetAccount().AccountID);
                                    // FolderPermission is a flag set, so the CanSeeHidden bit is
                                    // tested with a mask rather than with equality.
                                    if ((fp & FolderPermission.CanSeeHidden) == FolderPermission.CanSeeHidden)
                                    {
                                        isAdmin = true;
                                    }
                                }
                                else
                                {
                                    // If its a entity without a folder, allow access.
                                    isAdmin = true;
                                }
                            }

                            // Users who do not qualify fall through to the empty result, so they
                            // see no actions at all for a deleted item.
                            if (isAdmin)
                            {
                                List<BaseActionType> actions = new List<BaseActionType>();
                                // Uses the entity's short name in action captions when it is an
                                // AbstractEntity, otherwise the runtime class name, e.g. "Undelete
                                // Report".
                                string entityShortName = l is AbstractEntity ? (l as AbstractEntity).GetEntityShortName() : l.GetType().Name;


                                // The holder captures the deleted entity so the confirmation
                                // action can call its undelete method later, when the user
                                // confirms.
                                UndeleteHolder holder = new UndeleteHolder(l);
                                OkCancelAction ok = new OkCancelAction($"Undelete {entityShortName}", "", new InvokeServiceMethod(holder.UndeleteEntity), $"Undelete {entityShortName}", $"Do you want to undelete this {entityShortName}?");
                                // Unique names are set on each recovery action here because this
                                // branch returns before the de-duplication loop that normally
                                // assigns them.
                                ok.ActionUniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(entityID, typeName, ok.Name, ok.Category, ok.SubCategory);
                                actions.Add(ok);

                                // Archive-date actions need AbstractEntity members, so other
                                // logically deleted types get only the undelete action.
                                if (l is AbstractEntity)
                                {
                                    ChangeArchivedDateHolder archivedHolder = new ChangeArchivedDateHolder((AbstractEntity)l);
                                    // The date picker starts at the current time from
                                    // DateUtilities.Now, has no cancel button and refreshes only
                                    // the item itself after saving.
                                    GetDateTimeAction archiveAction = new GetDateTimeAction("Set Archived Date", "Set Archived Date", null, new InvokeServiceParamMethod<DateTime>(archivedHolder.ChangeArchivedDate), "Set Archived Date", "Archived Date", DateUtilities.Now())
                                    { RefreshScope = ActionRefreshScope.Self, OkActionName = "SAVE", CancelActionName = null };
                                    archiveAction.ActionUniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(entityID, typeName, archiveAction.Name, archiveAction.Category, archiveAction.SubCategory);
                                    actions.Add(archiveAction);


                                    // Unarchive is offered only when the entity is already
                                    // archived, and it refreshes the owning folder because the
                                    // item's place in the listing may change.
                                    if ((l as AbstractEntity).Archived)
                                    {
                                        OkCancelAction unarchiveAction = new OkCancelAction($"Unarchive {entityShortName}", "", new InvokeServiceMethod(archivedHolder.UnArchiveEntity), $"Unarchive {entityShortName}", $"Do you want to unarchive this {entityShortName}?")
                                        { RefreshScope = ActionRefreshScope.OwningFolder };
                                        unarchiveAction.ActionUniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(entityID, typeName, unarchiveAction.Name, unarchiveAction.Category, unarchiveAction.SubCategory);
                                        actions.Add(unarchiveAction);
                                    }
                                }

                                // This early return skips the type filter, platform filters,
                                // favorites, sorting and rule filters, so the recovery actions
                                // reach the client unfiltered.
                                return actions.ToArray();
                            }
                        }
                    }
                }
                // The original exception is logged as a warning and swallowed, so the caller sees
                // an empty list rather than an error.
                log.Warn(ex, "Error getting actions for any entity");
                return new BaseActionType[0];
            }
            // A null fetch result means the entity does not exist; this is logged and answered
            // with an empty array rather than an exception.
            if (o == null)
            {
                log.Warn($"entity '{entityID}' doesn't exist");
                return new BaseActionType[0];
            }
            if (!(o is IPlatformEntity))
            {
                throw new LoggedException("this object is not an IPlatformEntity");
            }
            IPlatformEntity entity = (IPlatformEntity)o;

            List<BaseActionType> sortedActions = new List<BaseActionType>();

            // The entity's own actions come first. A null result is treated as no actions.
            BaseActionType[] baseActions = entity.GetEntityActions(userContext, actionTypes);
            if (baseActions != null)
            {
                sortedActions.AddRange(baseActions);
            }
            // Get all added Actions


            Type entityType = TypeUtilities.FindTypeByFullName(typeName);
            if (entityType == null)
            {
                throw new EntityTypeNotFoundException() { EntityTypeName = typeName };
            }

            // Non-folder types also receive actions from every factory registered for the type.
            // For Folder, the only extra action is a root-folder creation action, added when the
            // helper finds it missing from the list.
            if (entityType != typeof(Folder))
            {
                // Regular Folder only has the Favorite Action and the stuff the object itself provided.
                IEntityActionFactory[] additionalActionFactories = Actions.EntityActionFactoriesHolder.GetInstance().GetAll(entityType);
                // Factory results are appended in registration order, and that order decides which
                // duplicate survives the unique-name pass below.
                if (additionalActionFactories != null)
                {
                    foreach (IEntityActionFactory factory in additionalActionFactories)
                    {
                        BaseActionType[] actionFromFactory = factory.GetActions(userContext, actionTypes, entity, entityID);
                        if (actionFromFactory != null)
                        {
                            log.Debug("adding actions from factory '{0}'", actionFromFactory);
                            sortedActions.AddRange(actionFromFactory);
                        }
                    }
                }
            }
            else if (CreateFolderHelper.ShouldAddCreateRootFolderAction(sortedActions))
            {
                // CreateRootFolderAction is added only when the helper approves, based on the
                // actions already collected.
                sortedActions.Add(new CreateRootFolderAction());
            }

            if (sortedActions != null)
            {
                if (filter)
                {
                    // Favorites processing sees every collected action before any filtering, and
                    // it works on a snapshot array, so later list changes do not affect it.
                    Array.ForEach(sortedActions.ToArray(), a =>
                    {
                        FavoritesManager.ProcessActionForFavorite(entity, a);
                    });
                }
            }

            // Drops actions that have no handler for any of the active client types, and any null
            // entries, before the platform filters run.
            sortedActions = FilterActionListByType(actionTypes, sortedActions.ToArray());
            // Registered platform filters run next, then any filter implemented by the entity or
            // by its extension data.
            sortedActions = FilterPlatformEntityActions(entity, sortedActions);

            // Duplicates are detected by the unique name built from entity ID, type name, action
            // name, category and subcategory. The first occurrence wins and only it receives
            // ActionUniqueName.
            List<BaseActionType> finalList = new List<BaseActionType>();
            foreach (BaseActionType action in sortedActions)
            {
                string uniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(entityID, typeName, action.Name, action.Category, action.SubCategory);
                // Two actions that share name, category and subcategory for the same entity
                // collapse into one even if their handlers differ.
                if (!finalList.Any(act => string.Equals(act.ActionUniqueName, uniqueName)))
                {
                    action.ActionUniqueName = uniqueName;
                    finalList.Add(action);
                }
            }

            if (filter)
            {
                log.Debug("sorting actions");
                // Null names sort as empty strings and therefore come first. The comparison is the
                // culture-sensitive string.CompareTo.
                finalList.Sort((x, y) => (x.Name ?? "").CompareTo(y.Name ?? ""));
                // Only actions with Order 0 receive their sorted position as Order; explicit
                // orders are kept. For example, sorted Archive(0), Copy(0), Delete(7) become
                // Orders 0, 1 and 7.
                for (int i = 0; i < finalList.Count; i++)
                {
                    if (finalList[i].Order == 0)
                    {
                        finalList[i].Order = i;
                    }
                }

                // The rule-filter pass runs last, on the sorted, numbered list, and also removes
                // any action flagged Filtered.
                return FilterActions(o, finalList);
            }

            return finalList.ToArray();
        }

        /// <summary>
        /// Collects ActionRuleFilterBehavior registrations from up to four types: the folder's
        /// behavior, the entity's extension data, nested flow-tracking extension data, and the
        /// object's own runtime type. The merged registrations decide each action.
        /// </summary>
        private static BaseActionType[] FilterActions(object o, IEnumerable<BaseActionType> list)
        {
            using (ProfilerService.StartProfile(ProfilerType.Method, "Filtering Actions"))
            {
                // items stays null until at least one registration is found, and a null value
                // means no rule filtering is applied.
                List<ElementRegistration> items = null;
                List<ElementRegistration> singleTypeItem = null;
                if (o is Folder)
                {
                    // For folders, rules registered on the folder's behavior type apply to the
                    // folder's actions.
                    singleTypeItem = ConfigurationExtensionCache.GetElementRegistrationsForType((o as Folder).GetFolderBehavior().GetType(), typeof(ActionRuleFilterBehavior), false);
                    if (singleTypeItem != null && singleTypeItem.Count > 0)
                    {
                        if (items == null)
                        {
                            items = new List<ElementRegistration>();
                        }
                        items.AddRange(singleTypeItem);
                    }
                }
                // Registrations on the extension data's runtime type are added to those of the
                // folder behavior, not used instead of them.
                if (o is AbstractEntity && (o as AbstractEntity).ExtensionData != null)
                {
                    singleTypeItem = ConfigurationExtensionCache.GetElementRegistrationsForType((o as AbstractEntity).ExtensionData.GetType(), typeof(ActionRuleFilterBehavior), false);
                    if (singleTypeItem != null && singleTypeItem.Count > 0)
                    {
                        if (items == null)
                        {
                            items = new List<ElementRegistration>();
                        }
                        items.AddRange(singleTypeItem);
                    }
                    // Flow-tracking folder data carries its own extension data, whose type can
                    // contribute rules one level deeper.
                    if ((o as AbstractEntity).ExtensionData is Design.Flow.Service.Execution.FlowTrackingFolderData)
                    {
                        Design.Flow.Service.Execution.FlowTrackingFolderData flowTrackingData = ((o as AbstractEntity).ExtensionData) as Design.Flow.Service.Execution.FlowTrackingFolderData;
                        if (flowTrackingData.ExtensionData != null)
                        {
                            singleTypeItem = ConfigurationExtensionCache.GetElementRegistrationsForType(flowTrackingData.ExtensionData.GetType(), typeof(ActionRuleFilterBehavior), false);
                            if (singleTypeItem != null && singleTypeItem.Count > 0)
                            {
                                if (items == null)
                                {
                                    items = new List<ElementRegistration>();
                                }
                                items.AddRange(singleTypeItem);
                            }
                        }
                    }
                }
                // Rules registered directly on the entity's runtime class are always looked up,
                // whatever the kinds of extension data checked above.
                singleTypeItem = ConfigurationExtensionCache.GetElementRegistrationsForType(o.GetType(), typeof(ActionRuleFilterBehavior), false);
                if (singleTypeItem != null && singleTypeItem.Count > 0)
                {
                    if (items == null)
                    {
                        items = new List<ElementRegistration>();
                    }
                    items.AddRange(singleTypeItem);
                }

                // An action survives only if IsAllowed accepts it against the combined
                // registrations. Filtered actions are removed in both branches.
                if (o is IPlatformEntity && items != null && items.Count > 0)
                {
                    List<BaseActionType> returned = new List<BaseActionType>();
                    foreach (BaseActionType action in list)
                    {
                        if (ActionRuleFilterBehavior.IsAllowed(o as IPlatformEntity, action.GetHeaderData(), items))
                        {
                            returned.Add(action);
                        }
                    }

                    return returned.Where(a => !a.Filtered).ToArray();
                }
                else
                {
                    return list.Where(a => !a.Filtered).ToArray();
                }
            }
        }

        /// <summary>
        /// Each registered filter for the entity's runtime type narrows the list in turn, so an
        /// action must pass every filter. Entity-level and extension-level filters are then applied
        /// together in a second pass.
        /// </summary>
        private static List<BaseActionType> FilterPlatformEntityActions(IPlatformEntity e, List<BaseActionType> list)
        {
            using (ProfilerService.StartProfile(ProfilerType.Method, "Filtering Platform Actions"))
            {
                // Second Filtering Step
                IPlatformEntityActionFilter[] filters = PlatformEntityFilterRegistration.Instance.GetAll(e.GetType());
                // Each iteration builds a fresh list, so a later filter only sees actions that
                // earlier filters kept.
                if (filters != null && filters.Length > 0)
                {
                    foreach (IPlatformEntityActionFilter filter in filters)
                    {
                        List<BaseActionType> innerList = new List<BaseActionType>();
                        foreach (BaseActionType action in list)
                        {
                            if (filter.ShowAction(e, action))
                            {
                                innerList.Add(action);
                            }
                        }
                        // Replaces the working list, which makes the filters act as a logical AND.
                        list = innerList;
                    }
                }
                // The entity itself, its extension data, or both may implement the filter
                // interface. When both do, an action must pass both.
                if (e is IPlatformEntityActionFilter || (e is AbstractEntity && (e as AbstractEntity).ExtensionData != null && (e as AbstractEntity).ExtensionData is IPlatformEntityActionFilter))
                {
                    List<BaseActionType> innerList = new List<BaseActionType>();
                    IPlatformEntityActionFilter entityFilter = e as IPlatformEntityActionFilter;

                    IPlatformEntityActionFilter extensionFilter = null;
                    if (e is AbstractEntity && (e as AbstractEntity).ExtensionData != null)
                    {
                        extensionFilter = (e as AbstractEntity).ExtensionData as IPlatformEntityActionFilter;
                    }

                    foreach (BaseActionType action in list)
                    {
                        // A missing entity filter passes everything. If the entity filter rejects
                        // an action, the extension filter is never asked about it.
                        if (entityFilter == null || entityFilter.ShowAction(e, action))
                        {
                            if (extensionFilter == null || extensionFilter.ShowAction(e, action))
                            {
                                innerList.Add(action);
                            }
                        }
                    }
                    list = innerList;
                }

                return list;
            }
        }

        /// <summary>
        /// Group actions for several entities are produced entirely by the configured group-action
        /// handler.
        /// </summary>
        public GroupAction[] GetGroupActionsForEntities(AbstractUserContext userContext, EntityActionType[] actionTypes, EntityTypeAndId[] entities)
        {
            return GroupActionHandlingFactory.Handler.GetGroupActionsForEntities(userContext, actionTypes, entities);
        }

        /// <summary>
        /// Resolves and fetches the entity, then assembles its name, image-provider flag,
        /// description and action headers. Lookup, fetch or not-found failures throw instead of
        /// returning an empty result.
        /// </summary>
        public EntityDescriptionAndActions

        GetDescriptionAndActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string typeName, string entityID)
        {
            log.Debug($"looking for type '{typeName}'");

            Type type;
            try
            {
                type = TypeUtilities.FindTypeByFullName(typeName);
            }
            catch (Exception ex)
            {
                throw new LoggedException("error finding entity type '" + typeName + "'", ex);
            }
            if (type == null)
            {
                throw new LoggedException($"entity type '{typeName}' was not found");
            }

            object o = null;
            try
            {
                // Any fetch exception is replaced by a LoggedException naming the type and ID; a
                // null result becomes EntityNotFoundException below.
                o = FetchPlatformEntity(entityID, type);
            }
            catch (Exception)
            {
                throw new LoggedException($"Could not fetch entity [{typeName}]  {entityID}");
            }
            if (o == null)
            {
                throw new EntityNotFoundException()
                {
                    EntityID = entityID,
                    EntityTypeName = type.FullName
                };
            }


            EntityDescriptionAndActions entityDescriptionAndActions = new EntityDescriptionAndActions();
            // Only AbstractEntity instances supply a name; other platform entities leave Name
            // null.
            entityDescriptionAndActions.Name = o is AbstractEntity ? ((AbstractEntity)o).EntityName : null;
            // The image-provider flag is decided from the resolved type, not from the fetched
            // instance.
            entityDescriptionAndActions.IsImageProvider = typeof(IPlatformEntityImageProvider).IsAssignableFrom(type);
            entityDescriptionAndActions.Description = GetDescriptionForAnyEntity(userContext, typeName, entityID);
            entityDescriptionAndActions.Actions = this.GetActionsForAnyEntity(userContext, actionTypes, typeName, entityID);
            entityDescriptionAndActions.ActionHeaders = CommonActionService.Instance.GetActionHeadersForAnyEntity(userContext, actionTypes, typeName, entityID);

            entityDescriptionAndActions.Actions = null;

            return entityDescriptionAndActions;
        }

        /// <summary>
        /// An action is kept when it has a handler for at least one requested client. With only
        /// MvcMobile requested, an action with an MVC handler but MobileSupportedAction false is
        /// dropped; adding Mvc or MvcTablet keeps it.
        /// </summary>
        private static List<BaseActionType> FilterActionListByType(EntityActionType[] actionTypes, BaseActionType[] actions)
        {
            List<BaseActionType> returnedActions = new List<BaseActionType>();

            // System/User Selected Action Type
            bool cliEOR = actionTypes.Contains(EntityActionType.CLI);
            bool silverlightEOR = actionTypes.Contains(EntityActionType.Silverlight);
            bool mvcEOR = actionTypes.Contains(EntityActionType.Mvc);
            bool mvcMobileEOR = actionTypes.Contains(EntityActionType.MvcMobile);
            bool mvcTabletEOR = actionTypes.Contains(EntityActionType.MvcTablet);


            if (actions != null)
            {
                foreach (BaseActionType action in actions)
                {
                    if (action != null)
                    {
                        // Because && binds tighter than ||, each client type is paired with its
                        // own handler check. All MVC variants need MvcActionHandler.
                        if (cliEOR && action.CLIActionHandler != null ||
                            silverlightEOR && action.SilverLightActionHandler != null ||
                            (mvcEOR || (mvcMobileEOR && action.MobileSupportedAction) || mvcTabletEOR) && action.MvcActionHandler != null)
                        {
                            returnedActions.Add(action);
                        }
                    }
                }
            }

            return returnedActions;
        }

        /// <summary>
        /// Never throws: every failure, including null arguments, is logged and replaced with the
        /// default image for the requested image type.
        /// </summary>
        public ImageInfo GetImageForAnyEntity(AbstractUserContext userContext, string typeName, string entityID, EntityImageType imageType)
        {
            ImageInfo returnedImageData = null;
            try
            {
                if (userContext == null)
                {
                    throw new ArgumentNullException("userContext");
                }
                if (typeName == null)
                {
                    throw new ArgumentNullException("typeName");
                }

                log.Debug("looking for type '" + typeName + "'");

                Type type;
                try
                {
                    type = TypeUtilities.FindTypeByFullName(typeName);
                }
                catch (Exception ex)
                {
                    throw new LoggedException("error finding entity type '" + typeName + "'", ex);
                }
                if (type == null)
                {
                    throw new LoggedException("entity type '" + typeName + "' was not found");
                }

                // A null or empty entity ID skips the fetch and yields the default image.
                if (!string.IsNullOrEmpty(entityID))
                {


                    object o = null;
                    try
                    {
                        o = FetchPlatformEntity(entityID, type);
                    }
                    catch (Exception ex)
                    {
                        throw new LoggedException("Could not fetch entity [" + typeName + "]  " + entityID, ex);
                    }
                    if (o == null)
                    {
                        throw new EntityNotFoundException()
                        {
                            EntityID = entityID,
                            EntityTypeName = type.FullName
                        };
                    }
                    // Entities that do not provide images also end with the default image rather
                    // than an error.
                    IPlatformEntityImageProvider imageProvider = o as IPlatformEntityImageProvider;
                    if (imageProvider != null)
                    {
                        returnedImageData = PlatformEntityImageProvision.GetFromImageProvider(imageProvider, imageType);
                    }
                }
            }
            catch (Exception ex)
            {
                // Both the type name and the entity ID are logged, including for argument errors
                // raised inside this try block.
                log.Error(ex, "could not get image for " + typeName + " : " + entityID);
            }
            // The fallback also covers providers that returned null, so callers always receive an
            // image.
            if (returnedImageData == null)
            {
                returnedImageData = PlatformEntityImageProvision.GetDefaultEntityImage(imageType);
            }
            return returnedImageData;
        }
    }
}
