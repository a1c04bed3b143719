/*
 * Builds and serves an in-memory index of element registrations and of shared action and
 * transition flows. Entries are grouped by the full name of the entity type that folder extension
 * records point to. EnsureCache reads three kinds of folder extension records, loads each record's
 * folder and resolved type, and collects that folder's contents into fresh dictionaries before
 * swapping them into the static fields. The getters read those fields, start a build on first use,
 * and return empty results rather than null. ClearCache and ClearConfigurationExtensionCache
 * rebuild the index, and ProcessExtensionsAndExcludeAction uses a registration's settings to hide
 * or reshape a single action.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.ValidationProviders;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Design.EntityActions
{
    public static class ConfigurationExtensionCache
    {
        /// <summary>
        /// Shared empty result returned on every "nothing found" path of
        /// GetElementRegistrationsForType, so callers receive this same list instance each time.
        /// </summary>
        private static List<ElementRegistration> emptyList = new List<ElementRegistration>();
        /// <summary>
        /// Serialises cache builds in EnsureCache.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Rebuilds the cache at once rather than just dropping it, then queues a
        /// ResetConfigurationActionCache event through NotifyClusterHelper. Both steps are skipped
        /// while ObjectsImporter reports an import session.
        /// </summary>
        public static void ClearCache()
        {
            if (!ObjectsImporter.IsInImportSession)
            {
                EnsureCache();
                NotifyClusterHelper.AddServerEventToList(new ResetConfigurationActionCache(), false);
            }
        }



        /// <summary>
        /// Returns registrations whose BehaviorType string equals behaviorType.ToString(), which
        /// for a plain non-generic type is its namespace-qualified name. Nothing is returned until
        /// the instance settings exist and report Started. With onlyUseCached set, a missing cache
        /// yields the empty list instead of starting a build.
        /// </summary>
        public static List<ElementRegistration> GetElementRegistrationsForType(Type entityType, Type behaviorType, bool onlyUseCached = false)
        {
            if (Settings.InstanceSettings == null || Settings.InstanceSettings.Status != InstanceStatus.Started )
            {
                return emptyList;
            }
            // The field is read once so the rest of the method works on one snapshot, even if a
            // rebuild swaps the field meanwhile.
            ConcurrentDictionary<string, List<ElementRegistration>> cache = elementRegistrationCacheByitsBehaviour;
            if (cache == null)
            {
                // these are types that we are not going to be handling for event actions, if they get called
                // we do not want to create the cache
                if (entityType == typeof(ElementRegistration) ||
                    entityType == typeof(ElementConfigurationData) ||
                    entityType == typeof(DataDeclaration) ||
                    entityType == typeof(OutputScenario) ||
                    onlyUseCached)
                {
                    return emptyList;
                }

                // The first real lookup builds the cache synchronously on the calling thread.
                cache = EnsureCache();
            }

            // For an extension data class, for example one marked [ExtensionForType(typeof(Foo))],
            // extensionType becomes Foo. Registrations filed under both the extension class and
            // Foo are then returned together.
            Type extensionType = null;
            if ( entityType.IsSubclassOf(typeof(AbstractEntityExtensionData)) )
            {
                ExtensionForTypeAttribute extensionForTypeAttribute = entityType.GetCustomAttribute<ExtensionForTypeAttribute>();
                if ( extensionForTypeAttribute != null )
                {
                    extensionType = extensionForTypeAttribute.EntityType;
                }
            }
            List<ElementRegistration> results;
            if (extensionType == null)
            {                
                // The non-extension path returns a new filtered list. If the type has no entry at
                // all, control falls through to the shared empty list.
                if (cache.TryGetValue(entityType.FullName, out results))
                {
                    return results.Where(o => o.BehaviorType == behaviorType.ToString()).ToList();
                }
            } 
            else
            {
                // On the extension path, the class's own registrations come first and the base
                // entity's follow. The result is always a fresh list, possibly empty, never the
                // shared emptyList.
                var elementRegs = new List<ElementRegistration>();
                if (cache.TryGetValue(entityType.FullName, out results))
                {
                    elementRegs.AddRange(results.Where(o => o.BehaviorType == behaviorType.ToString()));
                }

                if (cache.TryGetValue(extensionType.FullName, out results))
                {
                    elementRegs.AddRange(results.Where(o => o.BehaviorType == behaviorType.ToString()));
                }

                return elementRegs;
            }



            return emptyList;
        }

        /// <summary>
        /// Empty arrays returned by the shared flow getters when a type has no entry.
        /// </summary>
        static RegisterSharedActionFlow[] EMPTY_ACTION_LIST = new RegisterSharedActionFlow[0];

        static RegisterSharedTransitionFlow[] EMPTY_TRANSITION_LIST = new RegisterSharedTransitionFlow[0];

        /// <summary>
        /// Unlike GetElementRegistrationsForType, this does no instance status check. A null field
        /// starts a build, and the result is re-read from the field afterwards. ToArray hands back
        /// a new array, so callers can't change the cached list through it.
        /// </summary>
        public static RegisterSharedActionFlow[] GetSharedActionFlows(Type entityType)
        {
            var cache = sharedActionFlows;
            if (cache == null)
            {
                EnsureCache();
                cache = sharedActionFlows;
            }
            if (cache != null)
            {
                List<RegisterSharedActionFlow> items = null;
                if (cache.TryGetValue(entityType.FullName, out items))
                {
                    return items.ToArray();
                }
            }
            return EMPTY_ACTION_LIST;
        }
        /// <summary>
        /// Published dictionaries keyed by entity type full name, null until the first build.
        /// EnsureCache replaces each one with a newly built dictionary rather than editing the
        /// published one.
        /// </summary>
        static ConcurrentDictionary<string, List<ElementRegistration>> elementRegistrationCacheByitsBehaviour;
        static ConcurrentDictionary<string, List<RegisterSharedActionFlow>> sharedActionFlows;
        static ConcurrentDictionary<string, List<RegisterSharedTransitionFlow>> sharedTranstionFlows;
        /// <summary>
        /// Mirrors GetSharedActionFlows for transition flows, with the same build-on-null and
        /// empty-array behaviour.
        /// </summary>
        public static RegisterSharedTransitionFlow[] GetSharedTransitionFlows(Type entityType)
        {
            var cache = sharedTranstionFlows;
            if (cache == null)
            {
                EnsureCache();
                cache = sharedTranstionFlows;
            }
            if (cache != null)
            {
                List<RegisterSharedTransitionFlow> items = null;
                if (cache.TryGetValue(entityType.FullName, out items))
                {
                    return items.ToArray();
                }
            }
            return EMPTY_TRANSITION_LIST;
        }
        /// <summary>
        /// Handles EntityActionsFolderExtention records. A record is skipped silently when its
        /// folder can't be fetched or its TypeName doesn't resolve to a type.
        /// </summary>
        private static void ProcessAllEntityFolders(ConcurrentDictionary<string, List<ElementRegistration>> cache, 
            ConcurrentDictionary<string, List<RegisterSharedActionFlow>> actionFlows,
            ConcurrentDictionary<string, List<RegisterSharedTransitionFlow>> transitionFlows)
        {
            var or = new ORM<EntityActionsFolderExtention>();
            var entityActionsExtensions = or.Fetch();
            if (entityActionsExtensions != null)
            {
                foreach (var entityActionsExtension in entityActionsExtensions)
                {
                    Folder folder = (Folder)or.Fetch(typeof(Folder), entityActionsExtension.EntityId);
                    if (folder != null)
                    {
                        Type type = TypeUtilities.FindTypeByFullName(entityActionsExtension.TypeName);
                        if (type != null)
                        {
                            ProcessSharedFlows(folder, type, actionFlows, transitionFlows);
                            // Registrations are appended, so several folders bound to the same
                            // type add up under one key. The other two folder passes append to
                            // these same lists.
                            var elementRegs = folder.GetEntitiesOfType<ElementRegistration>();
                            if (elementRegs != null && type != null)
                            {
                                List<ElementRegistration> existing = null;
                                if (!cache.TryGetValue(type.FullName, out existing))
                                {
                                    existing = new List<ElementRegistration>();
                                    cache[type.FullName] = existing;
                                }

                                existing.AddRange(elementRegs);


                                // Any registration with one of the three validation behaviours
                                // means the type needs an EntityValidationProvider.
                                foreach (ElementRegistration elementReg in elementRegs)
                                {
                                    if (!string.IsNullOrEmpty(elementReg.BehaviorType))
                                    {
                                        if ((elementReg.BehaviorType == typeof(EntityValidationActionFlowBehavior).FullName) ||
                                            (elementReg.BehaviorType == typeof(EntityValidationSimpleRuleFlowBehavior).FullName) ||
                                            (elementReg.BehaviorType == typeof(EntityValidationAdvancedRuleFlowBehavior).FullName))
                                        {
                                            var providers = ValidationProviderRegistration.GetValidationProvidersForType(type);
                                            // skip stays true only if no EntityValidationProvider
                                            // is registered for the type yet. A second validation
                                            // registration or a later rebuild therefore finds the
                                            // existing provider and registers none.
                                            bool skip = true;
                                            if (providers != null)
                                            {
                                                foreach (IValidationProvider provider in providers)
                                                {
                                                    if (provider is EntityValidationProvider)
                                                    {
                                                        skip = false;
                                                    }
                                                }
                                            }

                                            if (skip)
                                            {
                                                ValidationProviderRegistration.RegisterValidationProvider(type, new EntityValidationProvider());
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Files the folder's shared action and transition flows under t.FullName, creating each
        /// list on first use. A null result from GetEntitiesOfType counts as no items.
        /// </summary>
        private static void ProcessSharedFlows(Folder folder, Type t, ConcurrentDictionary<string, List<RegisterSharedActionFlow>> sharedFlowsLocal, ConcurrentDictionary<string, List<RegisterSharedTransitionFlow>> transitionFlowsLocal)
        {
            foreach (var sharedFlow in folder.GetEntitiesOfType<RegisterSharedActionFlow>() ?? new RegisterSharedActionFlow[0] )
            {
                List<RegisterSharedActionFlow> existing = null;
                if (!sharedFlowsLocal.TryGetValue(t.FullName, out existing))
                {
                    existing = new List<RegisterSharedActionFlow>();
                    sharedFlowsLocal[t.FullName] = existing;
                }
                existing.Add(sharedFlow);
            }

            foreach (var sharedFlow in folder.GetEntitiesOfType<RegisterSharedTransitionFlow>() ?? new RegisterSharedTransitionFlow[0] )
            {
                List<RegisterSharedTransitionFlow> existing = null;
                if (!transitionFlowsLocal.TryGetValue(t.FullName, out existing))
                {
                    existing = new List<RegisterSharedTransitionFlow>();
                    transitionFlowsLocal[t.FullName] = existing;
                }
                existing.Add(sharedFlow);
            }
        }

        /// <summary>
        /// Same pass as ProcessAllEntityFolders, but over FolderBehaviorActionsFolderExtention
        /// records and without the validation provider step.
        /// </summary>
        private static void ProcessAllExtensionFolders(ConcurrentDictionary<string, List<ElementRegistration>> cache,
            ConcurrentDictionary<string, List<RegisterSharedActionFlow>> actionFlows,
            ConcurrentDictionary<string, List<RegisterSharedTransitionFlow>> transitionFlows)
        {
            var or = new ORM<FolderBehaviorActionsFolderExtention>();
            var folderExtensions = or.Fetch();

            if (folderExtensions != null)
            {
                foreach( var folderExtension in folderExtensions )
                {
                    Folder folder = (Folder)or.Fetch(typeof(Folder), folderExtension.EntityId);
                    if (folder != null)
                    {
                        Type type = TypeUtilities.FindTypeByFullName(folderExtension.TypeName);
                        if (type != null)
                        {
                            ProcessSharedFlows(folder, type, actionFlows, transitionFlows);

                            var elementRegs = folder.GetEntitiesOfType<ElementRegistration>();
                            if (elementRegs != null)
                            {
                                List<ElementRegistration> existing = null;
                                if (!cache.TryGetValue(type.FullName, out existing))
                                {
                                    existing = new List<ElementRegistration>();
                                    cache[type.FullName] = existing;
                                }
                                existing.AddRange(elementRegs);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pass over FlowExecutionExtensionActionsFolderExtention records, also without the
        /// validation provider step.
        /// </summary>
        private static void ProcessAllProcessFolders(ConcurrentDictionary<string, List<ElementRegistration>> cache,
            ConcurrentDictionary<string, List<RegisterSharedActionFlow>> actionFlows,
            ConcurrentDictionary<string, List<RegisterSharedTransitionFlow>> transitionFlows)
        {
            var or = new ORM<FlowExecutionExtensionActionsFolderExtention>();
            var folderExtensions = or.Fetch();

            if (folderExtensions != null)
            {
                foreach (var folderExtension in folderExtensions)
                {
                    Folder folder = (Folder)or.Fetch(typeof(Folder), folderExtension.EntityId);
                    if (folder != null)
                    {
                        Type type = TypeUtilities.FindTypeByFullName(folderExtension.TypeName);
                        if (type != null)
                        {
                            ProcessSharedFlows(folder, type, actionFlows, transitionFlows);

                            var elementRegs = folder.GetEntitiesOfType<ElementRegistration>();
                            if (elementRegs != null)
                            {
                                List<ElementRegistration> existing = null;
                                if (!cache.TryGetValue(type.FullName, out existing))
                                {
                                    existing = new List<ElementRegistration>();
                                    cache[type.FullName] = existing;
                                }
                                existing.AddRange(elementRegs);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True while a build runs. It lets other callers take the previously published cache
        /// instead of waiting or rebuilding.
        /// </summary>
        static bool ensuringCache = false;
        public static ConcurrentDictionary<string, List<ElementRegistration>> EnsureCache()
        {

            // Unlocked fast path: during a build, the old cache is returned if one exists. When
            // nothing has been published yet, callers fall through and wait on the lock.
            if (ensuringCache)
            {
                if ( elementRegistrationCacheByitsBehaviour != null)
                {
                    return elementRegistrationCacheByitsBehaviour;
                }
            }
            lock( lockObj )
            {
                // Re-checked under the lock. Because a C# lock is reentrant, a nested call on the
                // building thread also reaches here, and it gets the previous cache when one
                // exists.
                if (ensuringCache)
                {
                    if (elementRegistrationCacheByitsBehaviour != null)
                    {
                        return elementRegistrationCacheByitsBehaviour;
                    }
                }
                ensuringCache = true;
                try
                {
                    // Building into fresh dictionaries means readers never see a half-filled
                    // cache. All three passes share these instances, so one type's entries from
                    // different folder kinds merge under one key.
                    var local = new ConcurrentDictionary<string, List<ElementRegistration>>();
                    var actionFlowList = new ConcurrentDictionary<string, List<RegisterSharedActionFlow>>();
                    var transitionFlowList = new ConcurrentDictionary<string, List<RegisterSharedTransitionFlow>>();
                    ProcessAllEntityFolders(local, actionFlowList, transitionFlowList);
                    ProcessAllExtensionFolders(local, actionFlowList, transitionFlowList);
                    ProcessAllProcessFolders(local, actionFlowList, transitionFlowList);
                    // Registrations are published last, after both flow dictionaries.
                    sharedActionFlows = actionFlowList;
                    sharedTranstionFlows = transitionFlowList;
                    elementRegistrationCacheByitsBehaviour = local;
                    return local;
                }
                finally
                {
                    // Reset even when a pass throws, so the next call retries the build. In that
                    // case the fields keep their earlier values.
                    ensuringCache = false;
                }
            }
        }

        /// <summary>
        /// Returns true to exclude the action and false to keep it, and the first failed check
        /// returns at once. The action is renamed or reconfigured only when every check passes and
        /// action data is present.
        /// </summary>
        public static bool ProcessExtensionsAndExcludeAction(AbstractUserContext userContext, IPlatformEntity target, ElementRegistration elementRegistration, BaseActionType action, IUserDefinedActionData actionData = null )
        {
            // A registration without configuration data always excludes the action.
            if (!elementRegistration.HasConfiguratonData)
            {
                return true;
            }

            if (actionData == null )
            {
                // Caller-supplied actionData takes precedence. Otherwise the registration's own
                // ExtensionData is used if it implements IUserDefinedActionData.
                actionData = elementRegistration.ExtensionData as IUserDefinedActionData;
            }

            if ( !string.IsNullOrEmpty(elementRegistration.EntityFolderID))
            {
                // The registration's own folder must grant CanUse, checked in the caller's
                // context.
                if ( (FolderService.GetAccountEffectivePermissionInternal(userContext, elementRegistration.EntityFolderID, userContext.GetAccount().AccountID) & FolderPermission.CanUse) != FolderPermission.CanUse )
                {
                    return true;
                }
            }

            if (actionData != null)
            {
                string folderId = null;
                // Folder is tested first, so a folder target uses its own FolderID. Other folder
                // entities use the folder they live in.
                if (target is Folder)
                {
                    folderId = (target as Folder).FolderID;
                } 
                else if ( target is AbstractFolderEntity)
                {
                    folderId = (target as AbstractFolderEntity).EntityFolderID;
                }
                // States exclude only when the target is an AbstractEntity with a non-empty State
                // missing from the list. An empty list or a stateless target passes.
                if ( actionData.ValidInStates != null && actionData.ValidInStates.Length > 0)
                {
                    if ( target is AbstractEntity && !string.IsNullOrEmpty((target as AbstractEntity).State) )
                    {
                        if ( ! actionData.ValidInStates.Contains((target as AbstractEntity).State) )
                        {
                            return true;
                        }
                    }
                }
                // With no folder id, none of the Can...Required flags are checked.
                if ( !string.IsNullOrWhiteSpace(folderId))
                {
                    // Permissions are read with a SystemUserContext for the caller's account, and
                    // each required flag then needs its bit. For example, CanEditRequired with
                    // permissions holding only CanView and CanUse excludes the action.
                    var permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folderId, userContext.GetAccount().AccountID);

                    if (actionData.CanAddRequired && (permissions & FolderPermission.CanAdd) != FolderPermission.CanAdd)
                    {
                        return true;
                    }

                    if (actionData.CanEditRequired && (permissions & FolderPermission.CanEdit) != FolderPermission.CanEdit)
                    {
                        return true;
                    }

                    if (actionData.CanAdministrateRequired && (permissions & FolderPermission.CanAdministrate) != FolderPermission.CanAdministrate)
                    {
                        return true;
                    }

                    if (actionData.CanDeleteRequired && (permissions & FolderPermission.CanDelete) != FolderPermission.CanDelete)
                    {
                        return true;
                    }

                    if (actionData.CanOpenRequired && (permissions & FolderPermission.CanOpen) != FolderPermission.CanOpen)
                    {
                        return true;
                    }

                    
                    if (actionData.CanSeeArchivedRequired && (permissions & FolderPermission.CanSeeArchived) != FolderPermission.CanSeeArchived)
                    {
                        return true;
                    }

                    if (actionData.CanSeeHiddenRequired && (permissions & FolderPermission.CanSeeHidden) != FolderPermission.CanSeeHidden)
                    {
                        return true;
                    }

                    if (actionData.CanUseRequired && (permissions & FolderPermission.CanUse) != FolderPermission.CanUse)
                    {
                        return true;
                    }

                    if (actionData.CanViewBrowsePageRequired && (permissions & FolderPermission.CanViewBrowsePage) != FolderPermission.CanViewBrowsePage)
                    {
                        return true;
                    }

                    if (actionData.CanViewRequired && (permissions & FolderPermission.CanView) != FolderPermission.CanView)
                    {
                        return true;
                    }
                }

                

                // Name and category are overridden only by non-blank values, and Order only when
                // it isn't -1. The three settings below are always copied.
                if (!string.IsNullOrWhiteSpace(actionData.ActionName))
                {
                    action.Name = actionData.ActionName;
                }

                if (!string.IsNullOrWhiteSpace(actionData.CategoryName))
                {
                    action.Category = actionData.CategoryName;
                }

                if (actionData.Order != -1)
                {
                    action.Order = actionData.Order;
                }

                action.DisplayType = actionData.DisplayType;
                action.IsDefaultGridAction = actionData.IsDefaultGridAction;
                action.MvcActionHandler.ShowLoadingIndicatorOutsideDialog = actionData.ShowLoadingIndicatorOutsideDialog;
            }

            return false; //false do not exclude;
        }

        internal static void ClearConfigurationExtensionCache(EventData[] events)
        {
            // Only the first event carrying an ActionMessage is examined; later ones are ignored.
            var actionMessageEvents = events.Where(e => e.Data != null && e.Data.OutputValue is TorveNor.Utilities.Messaging.ActionMessage);
            if ( actionMessageEvents.Any())
            {
                var actionMessage = actionMessageEvents.FirstOrDefault().Data.OutputValue as TorveNor.Utilities.Messaging.ActionMessage;
                if ( actionMessage != null )
                {
                    // Only these seven action type names trigger a rebuild. Any other action
                    // message leaves the cache as it is.
                    if (actionMessage.ActionTypeName == typeof(CreateEntityActionFlowAction).FullName
                        || actionMessage.ActionTypeName == typeof(CreateEntityAfterDeleteFlowAction).FullName
                        || actionMessage.ActionTypeName == typeof(CreateEntityAfterSaveFlowAction).FullName
                        || actionMessage.ActionTypeName == typeof(CreateEntityBeforeDeleteFlowAction).FullName
                        || actionMessage.ActionTypeName == typeof(CreateEntityBeforeSaveFlowAction).FullName
                        || actionMessage.ActionTypeName == typeof(CreateEntityValidationAdvanceRuleAction).FullName
                        || actionMessage.ActionTypeName == typeof(CreateEntityValidationSimpleRuleAction).FullName )
                    {
                        ClearCache();
                    }
                }
            }
        }
    }
}
