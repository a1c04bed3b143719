/*
 * Supplies the default rules for how a folder behaves: which actions it offers, how state changes
 * are recorded, which view pages it shows and how its contained entities are cached. Action and
 * transition lists are built from flows registered against the behavior type, the folder's
 * extension type and, for flow-tracking folders, the inner extension data type; each flow is kept
 * only when its rules pass for the folder. State changes are stored as ordered FolderState
 * entries, and transition flows are queued to start after the folder is saved. View pages come
 * from the folder itself, the portal default page and folders bound to the behavior type, with the
 * shared part cached per type. Entity lists per folder and type are kept as fixed-slot arrays in
 * configured caches, where null slots are free space that AddToCache fills and RemoveFromCache
 * frees.
 */
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using NorbeTix.UI.Utilities;
using System.Linq.Expressions;
using System.Text;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.EntityActions;
using TorveNor.Design.EntityActions.Shared;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Folder.FolderCount;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Scheduling;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using System.Collections.Concurrent;
using System.Threading;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.Caching;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Base behavior that subclasses extend by overriding the virtual members; several members
    /// check for the exact DefaultFolderBehavior type, so a subclass gets a different answer unless
    /// it overrides them too.
    /// </summary>
    public class DefaultFolderBehavior : IFolderBehavior
    {
        /// <summary>
        /// Keyed by the behavior type's full name and holding pages gathered from folders bound to
        /// that type; both constructor spans are 24 hours.
        /// </summary>
        internal static TimeBoundCache<string, ViewPageData[]> DefaultDynamicViewPages = new TimeBoundCache<string, ViewPageData[]>(TimeSpan.FromHours(24), TimeSpan.FromHours(24));
        /// <summary>
        /// Used by SetupViewsForFolder to write back only the has_specified_view column.
        /// </summary>
        private static ORM<Folder> folderOrm = new ORM<Folder>();
        /// <summary>
        /// Used by GetFolderObjectsArray to read the entities created on the current thread.
        /// </summary>
        private static ORM<Folder> orm = new ORM<Folder>();

        /// <summary>
        /// Result order is fixed: the edit action, then the proposed actions, then flow actions
        /// from the behavior type's registrations, its shared flows, the folder extension type's
        /// shared flows and the flow-tracking inner type's shared flows. Duplicates are not
        /// removed.
        /// </summary>
        public virtual BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> rv = new List<BaseActionType>();

            // make sure the user can edit and if they can add the edit action
            if (LookAndFeelHelper.IsUserAllowedToEdit())
            {
                rv.Add(LookAndFeelHelper.GetEditAction(folder));
            }

            if (proposedActions != null)
            {
                rv.AddRange(proposedActions);
            }

            // Registrations are looked up for the concrete runtime type, so a subclass sees its
            // own registrations rather than those of DefaultFolderBehavior.
            foreach (ElementRegistration reg in ConfigurationExtensionCache.GetElementRegistrationsForType(this.GetType(), typeof(FolderBehaviorActionFlowBehavior)))
            {
                // A registration whose flow cannot be loaded is skipped, as in the loops below.
                Flow actionFlow = FlowEngine.LoadFlowByID(reg.ComponentRegistrationId);
                if (actionFlow == null)
                {
                    continue;
                }
                FlowStateData input = new FlowStateData();
                ExtensionHelper.ProcessDataForEntity(typeof(Folder), input, folder.FolderID, folder);

                if (actionFlow.IsEnabledAllRules(input))
                {
                    // The action is named after the registration and runs the registered flow.
                    BaseActionType action = new RunUserFolderFlowAction(reg.Name, null, null, reg.ComponentRegistrationId);

                    // A true result means an extension excluded the action, so it is only added on
                    // false.
                    if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(UserContextHolder.GetCurrent(), folder, reg, action))
                    {
                        rv.Add(action);
                    }
                }

            }

            // Unlike the other three loops, the rule input here holds only the folder under the
            // "Folder" key instead of data filled by ProcessDataForEntity.
            foreach (RegisterSharedActionFlow sharedFlowReg in ConfigurationExtensionCache.GetSharedActionFlows(GetType()))
            {
                Flow actionFlow = FlowEngine.LoadFlowByID(sharedFlowReg.FlowId);
                if (actionFlow == null)
                {
                    continue;
                }
                FlowStateData inputData = new FlowStateData();
                inputData["Folder"] = folder;

                if (actionFlow.IsEnabledAllRules(inputData))
                {
                    // The folder id is passed first as "FolderId", followed by the registration's
                    // own extra data pairs.
                    BaseActionType action = new UserRunFlowWithDataAction(
                        sharedFlowReg.ActionName, null, sharedFlowReg.CategoryName, actionFlow.Id,
                        new DataPair[] { new DataPair("FolderId", folder.FolderID) }.Concat(sharedFlowReg.ExtraData).ToArray(),
                        false);

                    if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(UserContextHolder.GetCurrent(), folder, actionFlow.Source, action, sharedFlowReg))
                    {
                        rv.Add(action);
                    }
                }
            }

            // With no extension type, neither the extension-type flows nor the flow-tracking flows
            // are considered.
            var extType = folder.GetExtensionType();
            if (extType != null)
            {
                foreach (RegisterSharedActionFlow sharedFlowReg in ConfigurationExtensionCache.GetSharedActionFlows(extType))
                {
                    Flow actionFlow = FlowEngine.LoadFlowByID(sharedFlowReg.FlowId);
                    if (actionFlow == null)
                    {
                        continue;
                    }
                    FlowStateData inputData = new FlowStateData();
                    ExtensionHelper.ProcessDataForEntity(typeof(Folder), inputData, folder.FolderID, folder);

                    if (actionFlow.IsEnabledAllRules(inputData))
                    {
                        BaseActionType action = new UserRunFlowWithDataAction(
                            sharedFlowReg.ActionName, null, sharedFlowReg.CategoryName, actionFlow.Id,
                            new DataPair[] { new DataPair("FolderId", folder.FolderID) }.Concat(sharedFlowReg.ExtraData).ToArray(),
                            false);

                        if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(UserContextHolder.GetCurrent(), folder, actionFlow.Source, action, sharedFlowReg))
                        {
                            rv.Add(action);
                        }
                    }
                }


                // Process bpm shared flows 
                if (folder.ExtensionData is FlowTrackingFolderData data && data.ExtensionData != null)
                {
                    // Shared flows registered for the type of the data held inside the
                    // flow-tracking folder data.
                    foreach (RegisterSharedActionFlow sharedFlowReg in ConfigurationExtensionCache.GetSharedActionFlows(((FlowTrackingFolderData)folder.ExtensionData).ExtensionData.GetType()))
                    {
                        Flow actionFlow = FlowEngine.LoadFlowByID(sharedFlowReg.FlowId);
                        if (actionFlow == null)
                        {
                            continue;
                        }
                        FlowStateData inputData = new FlowStateData();
                        ExtensionHelper.ProcessDataForEntity(typeof(Folder), inputData, folder.FolderID, folder);

                        if (actionFlow.IsEnabledAllRules(inputData))
                        {
                            BaseActionType action = new UserRunFlowWithDataAction(
                                sharedFlowReg.ActionName, null, sharedFlowReg.CategoryName, actionFlow.Id,
                                new DataPair[] { new DataPair("FolderId", folder.FolderID) }.Concat(sharedFlowReg.ExtraData).ToArray(),
                                false);

                            if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(UserContextHolder.GetCurrent(), folder, actionFlow.Source, action, sharedFlowReg))
                            {
                                rv.Add(action);
                            }
                        }
                    }
                }
            }
            
            // Returns a fresh array, so callers can modify it without touching the lists built
            // here.
            return rv.ToArray();
        }

        public virtual bool CanRemoveEntity(AbstractFolderEntity folderEntity)
        {
            return true;
        }

        public virtual bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return true;
        }

        /// <summary>
        /// Whether or not the folder behavior can be unset.  Defaults to true, but is overridden by folder behaviors that cannot be unset.
        /// </summary>
        /// <returns></returns>
        public virtual bool CanBeUnset()
        {
            // True only when the instance is exactly DefaultFolderBehavior; any subclass returns
            // false unless it overrides this.
            return GetType() == typeof(DefaultFolderBehavior);
        }

        /// <summary>
        /// A backslash is rejected only for the exact base type; subclasses accept it unless they
        /// override. A null name throws from Contains for the base type.
        /// </summary>
        public virtual void ValidateFolderName(string folderName)
        {
            // by default, we keep the \ character from being used for this folder since it is a special character
            if (this.GetType() == typeof(DefaultFolderBehavior) && folderName.Contains("\\"))
                throw new BusinessRuleException("Cannot have a \\ in the folder name");
        }

        public virtual bool CanBeSetByUser()
        {
            // Only the exact base type may be chosen by a user; subclasses return false unless
            // overridden.
            return this.GetType() == typeof(DefaultFolderBehavior);
        }

        public virtual bool? CanBeRootFolder()
        {
            // Exact type gives true, subclasses false; null is never returned here even though the
            // type allows it.
            return GetType() == typeof(DefaultFolderBehavior) ? true : false;
        }

        public virtual bool? ShowInTreeView()
        {
            return null;
        }

        public virtual bool? ShowBrowseView()
        {
            return null;
        }

        public virtual bool CanChangeNameAndDescription()
        {
            return true;
        }

        public virtual string GetFolderEntityDescription(Folder f, string currentDescription, bool forHeader)
        {
            // When the folder has a description, the HTML summary built below replaces
            // currentDescription; otherwise currentDescription is returned. forHeader is not used.
            return GetFolderEntityDescription(f) ?? currentDescription;
        }

        public virtual string FolderBehaviorName
        {
            // The simple class name, so two behaviors with the same name in different namespaces
            // report the same value.
            get { return this.GetType().Name; }
        }

        public virtual string GetFolderEntityName(Folder f, string currentName)
        {
            return currentName;
        }

        public virtual void OnBehaviorAssigned(Folder f) { }
        public virtual void AfterBehaviorAssigned(Folder f) { }


        /// <summary>
        /// Nothing is recorded unless RecordStateChange is true, the state really changes and the
        /// current context has an account. The previous state's entry is completed and the new
        /// state's entry is started, with flags marking a non-sequential path.
        /// </summary>
        public virtual void OnStateChange(Folder f, string oldState, string newState)
        {
            if (this.RecordStateChange && oldState != newState)
            {
                AbstractUserContext currentContext = UserContextHolder.GetCurrent();
                if (currentContext != null)
                {
                    if (currentContext.GetAccount() != null)
                    {
                        FolderState[] states = Folder.GetEntitiesInFolder<FolderState>(f.FolderID);
                        // Sorts in place by ascending Order, so each LastOrDefault below picks the
                        // matching entry with the highest order.
                        Array.Sort(states, (state, folderState) => state.Order.CompareTo(folderState.Order));


                        // Find the last occurrence (by order) of the entered state and complete it
                        bool skippedUncompletedFolderState = false;
                        bool skippedFoundFolderState = false;
                        // Prefers the latest entry for the old state that is still open; if all
                        // are completed it falls back to the latest one and completes it again.
                        FolderState statePrevious = states
                            .LastOrDefault(fs => fs.EntityName == oldState && fs.Completed != true);
                        if (statePrevious == null)
                        {
                            statePrevious = states.LastOrDefault(fs => fs.EntityName == oldState);
                        }


                        // When only completed entries exist for the new state, the state is being
                        // revisited, so the previous entry's completion is flagged as
                        // non-sequential.
                        FolderState stateCurrent = states.LastOrDefault(fs => fs.EntityName == newState && fs.Completed != true);
                        if (stateCurrent == null) // there are no uncompleted states, so move on to the last completed one
                        {
                            stateCurrent = states.LastOrDefault(fs => fs.EntityName == newState);
                            skippedFoundFolderState = stateCurrent != null;
                        }

                        // Walking from the highest order down, furtherState becomes the first
                        // entry below stateCurrent whose name differs from the new state. Example:
                        // entries A(1), B(2), C(3), moving A to C gives furtherState B, which is
                        // not A, so both flags are set; moving B to C gives B, and nothing is
                        // flagged.
                        FolderState furtherState = null;
                        if (stateCurrent != null)
                        {

                            bool nextStateAfter = false;
                            foreach (FolderState fs in states.Reverse())
                            {
                                if (nextStateAfter)
                                {
                                    if (fs?.EntityName != newState)
                                    {
                                        furtherState = fs;
                                        break;
                                    }
                                }
                                else
                                {
                                    // Matching is by FolderStateId, so the exact entry chosen
                                    // above is located even when several share its name.
                                    if (fs?.FolderStateId == stateCurrent?.FolderStateId)
                                    {
                                        nextStateAfter = true;
                                    }
                                }
                            }
                        }
                        // The entry ordered just before the new state is not the state being left,
                        // so the move skipped over it.
                        if (furtherState != null && furtherState.EntityName != oldState)
                        {
                            skippedUncompletedFolderState = true;
                            skippedFoundFolderState = true;
                        }


                        // If the new state has already been completed before, it is being
                        // re-entered out of sequence.
                        if (
                            !skippedUncompletedFolderState
                            && stateCurrent != null
                            && states.Any(s => s.EntityName == newState && s.Completed)
                        )
                        {
                            // Marks the new entry as started out of sequence.
                            skippedUncompletedFolderState = true;
                        }

                        // Check if the previous source state did not go forward sequentially
                        if (
                            !skippedFoundFolderState
                            && states
                                .Where(s => s.EntityName == oldState)
                                .Count() > 1
                        )
                        {
                            // An old state that occurs more than once has been visited before, so
                            // leaving it is flagged as non-sequential.
                            skippedFoundFolderState = true;
                        }

                        // One timestamp is shared by the completion of the old entry and the start
                        // of the new one, so they line up exactly.
                        DateTime now = DateUtilities.Now();

                        // Record the previous state
                        if (statePrevious != null)
                        {
                            // Completes the old entry, records where it led and whether the path
                            // was non-sequential, then saves it.
                            statePrevious.Completed = true;
                            statePrevious.CompletedDateTime = now;
                            statePrevious.ToState = newState;
                            statePrevious.CompletedFromNonSequentialStatePath = skippedFoundFolderState;
                            statePrevious.Store();
                        }

                        // Record the new state
                        if (stateCurrent == null || stateCurrent.Completed == true)
                        {
                            // A new entry is made when the state has no entry or only a completed
                            // one. Its order reuses the completed entry's order, else one past the
                            // previous or last entry, else 1. Example: previous entry at order 2
                            // and no entry for the new state gives order 3.
                            int order = 1;
                            if (stateCurrent != null)
                            {
                                order = stateCurrent.Order;
                            }
                            else
                            {
                                FolderState st = statePrevious ?? states.LastOrDefault();
                                order = st == null ? 1 : (st.Order + 1);
                            }
                            // Keeps the color of the completed entry being replaced; a brand new
                            // state gets none.
                            DesignerColor designerColor = stateCurrent?.Color;
                            stateCurrent = new FolderState()
                            {
                                EntityName = newState,
                                EntityFolderID = f.FolderID,
                                Order = order,
                                Color = designerColor
                            };
                        }
                        // An uncompleted existing entry is reused and restarted; new and reused
                        // entries are both saved here.
                        stateCurrent.StartedFromNonSequentialStatePath = skippedUncompletedFolderState;
                        stateCurrent.StartedDateTime = now;
                        stateCurrent.FromState = oldState;
                        stateCurrent.Store();
                    }
                }
            }
        }

        /// <summary>
        /// Gathers transition flows for the new state from shared registrations and element
        /// registrations for Folder, the extension type and the flow-tracking inner type, then
        /// starts each one after save if its rules pass.
        /// </summary>
        public virtual void OnStateChangeCompleted(Folder folder, string newState)
        {
            // start flow with state instead of launching flow for every state
            List<Flow> flows = new List<Flow>();
            // Keyed by flow id; shared registrations pass their registration id under
            // SHARED_REGISTRATION_INPUT_ID. A flow id reached by two shared registrations keeps
            // the data of the later one.
            Dictionary<string, DataPair[]> initialData = new Dictionary<string, DataPair[]>();
            foreach (RegisterSharedTransitionFlow sharedFlowReg in ConfigurationExtensionCache.GetSharedTransitionFlows(typeof(Folder)))
            {
                Flow transitionFlow = FlowEngine.LoadFlowByID(sharedFlowReg.FlowId);
                // Flows that fail to load or whose registration does not list the new state are
                // skipped.
                if (transitionFlow == null || !sharedFlowReg.IsValidForState(newState))
                {
                    continue;
                }
                
                flows.Add(transitionFlow);
                initialData[transitionFlow.Id] = new DataPair[] { 
                    new (SharedFlowConsts.SHARED_REGISTRATION_INPUT_ID, sharedFlowReg.EntityId)
                };
            }
                
            
            foreach (ElementRegistration reg in ConfigurationExtensionCache.GetElementRegistrationsForType(typeof(Folder), typeof(FolderBehaviorTransitionFlowBehavior), false))
            {
                Flow transitionFlow = FlowEngine.LoadFlowByID(reg.ComponentRegistrationId);
                // Element registrations are filtered by ValidForState, which allows all states
                // when none are listed.
                if (transitionFlow == null || !ValidForState(reg, newState))
                {
                    continue;
                }
                
                flows.Add(transitionFlow);
            }

            var extType = folder.GetExtensionType();
            if (extType != null)
            {
                foreach (RegisterSharedTransitionFlow sharedFlowReg in ConfigurationExtensionCache.GetSharedTransitionFlows(extType))
                {
                    Flow transitionFlow = FlowEngine.LoadFlowByID(sharedFlowReg.FlowId);
                    if (transitionFlow == null || !sharedFlowReg.IsValidForState(newState))
                    {
                        continue;
                    }
                    
                    flows.Add(transitionFlow);
                    initialData[transitionFlow.Id] = new DataPair[] { 
                        new (SharedFlowConsts.SHARED_REGISTRATION_INPUT_ID, sharedFlowReg.EntityId)
                    };
                }

                foreach (ElementRegistration reg in ConfigurationExtensionCache.GetElementRegistrationsForType(extType, typeof(FolderBehaviorTransitionFlowBehavior), false))
                {
                    Flow transitionFlow = FlowEngine.LoadFlowByID(reg.ComponentRegistrationId);
                    if (transitionFlow == null || !ValidForState(reg, newState))
                    {
                        continue;
                    }

                    flows.Add(transitionFlow);
                }

                // Only flow-tracking folder data with non-null inner data adds further transition
                // flows.
                if (folder.ExtensionData is FlowTrackingFolderData data && data.ExtensionData != null)
                {
                    Type extensionType = ((FlowTrackingFolderData)folder.ExtensionData).ExtensionData?.GetType();
                    if (extensionType != null)
                    {
                        foreach (RegisterSharedTransitionFlow sharedFlowReg in ConfigurationExtensionCache.GetSharedTransitionFlows(extensionType))
                        {
                            Flow transitionFlow = FlowEngine.LoadFlowByID(sharedFlowReg.FlowId);
                            if (transitionFlow == null || !sharedFlowReg.IsValidForState(newState))
                            {
                                continue;
                            }

                            flows.Add(transitionFlow);
                            initialData[transitionFlow.Id] = new DataPair[] {
                                new (SharedFlowConsts.SHARED_REGISTRATION_INPUT_ID, sharedFlowReg.EntityId)
                            };
                        }

                        foreach (ElementRegistration reg in ConfigurationExtensionCache.GetElementRegistrationsForType(extensionType, typeof(FolderBehaviorTransitionFlowBehavior)))
                        {
                            Flow transitionFlow = FlowEngine.LoadFlowByID(reg.ComponentRegistrationId);
                            if (transitionFlow == null || !ValidForState(reg, newState))
                            {
                                continue;
                            }

                            flows.Add(transitionFlow);
                        }
                    }
                }
            }

            
            // A flow appearing more than once in the list gets a separate input and start for each
            // entry.
            foreach (Flow transitionFlow in flows)
            {
                // A new input per flow keeps data written by one flow's rules or run out of
                // another's.
                FlowStateData input = new FlowStateData();
                input["Folder"] = folder;
                input["FolderId"] = folder.FolderID;
                input["State"] = newState;
                AbstractEntityExtensionData data = folder.ExtensionData;
                // Shared registrations' initial data is copied in after the standard keys, so a
                // pair with the same name overwrites them.
                if (initialData.TryGetValue(transitionFlow.Id, out DataPair[] flowData))
                {
                    foreach (DataPair dp in flowData)
                    {
                        input[dp.Name] = dp.OutputValue;
                    }
                }


                // Flow-tracking data is exposed as "FlowTrackingData" with its inner data as
                // "FlowExtensionData"; any other extension data goes under "ExtensionData".
                if (data != null)
                {
                    if (data is FlowTrackingFolderData)
                    {
                        input["FlowTrackingData"] = data;
                        if ((data as FlowTrackingFolderData).ExtensionData != null)
                        {
                            input["FlowExtensionData"] = (data as FlowTrackingFolderData).ExtensionData;
                        }
                    }
                    else
                    {
                        input["ExtensionData"] = data;
                    }
                }
                ExtensionHelper.ProcessDataForEntity(typeof(Folder), input, folder.FolderID, folder);

                // Rules are checked now against the current data, but the flow itself starts only
                // once the folder has been saved, on a job that captures this input.
                if (transitionFlow.IsEnabledAllRules(input))
                {
                    folder.RunAfterSave(new DefaultThreadJob(() =>
                    {
                        FlowEngine.Start(transitionFlow, input);
                    }));
                }
            }

        }

        /// <summary>
        /// True when the registration has no ActionClassificationExtension or its ValidInStates is
        /// null or empty; otherwise the state must match an entry exactly. Example: ValidInStates
        /// ["Open", "Closed"] with "open" gives false, since comparison is case-sensitive.
        /// </summary>
        private bool ValidForState(ElementRegistration er, string newState)
        {
            if ((er.ExtensionData as ActionClassificationExtension)?.ValidInStates.IsEmpty() != false
                || Array.Exists((er.ExtensionData as ActionClassificationExtension).ValidInStates, x => x == newState))
            {
                return true;
            }
            return false;
        }



        public virtual bool RecordStateChange
        {
            // OnStateChange records nothing when an override returns false.
            get { return true; }
        }

        public virtual void OnFolderHidden(Folder f) { }
        public virtual void OnFolderUnhidden(Folder f) { }

        public virtual string GetFolderShortTypeName(Folder f)
        {
            // Short type name used for every folder of this behavior, whatever the folder holds.
            return "Folder";
        }

        public virtual Type GetFolderExtensionDataType()
        {
            return null;
        }

        public virtual bool? GetSendEventsOnFolderSave()
        {
            return null;
        }

        public virtual bool? GetSendEventsOnFolderOwnedDataSave()
        {
            return null;
        }

        public virtual bool? GetSendEventsOnAddingToFolder()
        {
            return null;
        }

        public virtual bool CanUserChangeDefaultPage()
        {
            return true;
        }

        /// <summary>
        /// Throws when there is no user context. Result order: the folder's own pages, the portal
        /// default page if not already present, then pages from folders bound to the behavior type.
        /// </summary>
        public virtual ViewPageData[] GetViewPages(Folder folder)
        {

            AbstractUserContext currentContext = UserContextHolder.GetCurrent();

            if (currentContext == null)
            {
                throw new LoggedException("no current user context");
            }

            List<ViewPageData> rv = new List<ViewPageData>();
            // processPages is false here, so page registrations in this folder are not synced into
            // page data.
            this.SetupViewsForFolder(folder, rv, false);


            // Add in system pages

            PortalSettings portal = PortalSettingsService.GetInternalPortalSettings();
            // With order -1 the default page sorts before any page with order 0 or more in
            // GetDefaultPageName; with 100 it sorts after lower-ordered pages.
            int overrideOrder = 100; // Default
            if (portal.ShowDefaultPageIfSystemPageSpecified)
            {
                overrideOrder = -1;
            }

            // The default page is added only when no page already points at the same configuration
            // storage id.
            if (portal.ShowDefaultPage && rv.OfType<SilverlightPortalPage>().FirstOrDefault(p => p.ConfigurationStorageID == portal.NavigateDefaultHTMLPageId) == null)
            {
                rv.Add(new SilverlightPortalPage() { ConfigurationStorageID = portal.NavigateDefaultHTMLPageId, ViewPageName = portal.NavigateDefaultPageName, Order = overrideOrder, DisplayType = new DisplayType[] { DisplayType.Html, DisplayType.HtmlWithSilverlight, DisplayType.HtmlMobile, DisplayType.HtmlTablet } });
            }

            // The entries are copied into the list, so the caller's array is not the cached one.
            rv.AddRange(GetViewPagesForTypeFolder());

            return rv.ToArray();
        }

        /// <summary>
        /// Pages from folders attached to this behavior type, or to its extension data type, are
        /// shared by every folder of the type. They are cached per type name for 24 hours, unless a
        /// web page passes user or session data. An empty result is not served from the cache, so
        /// it is rebuilt on every call.
        /// </summary>
        protected virtual ViewPageData[] GetViewPagesForTypeFolder()
        {
            var typeName = GetType().FullName;
            // Returns the cached array itself, which is shared by every caller for this type.
            var dynamicViewPages = DefaultDynamicViewPages[typeName];
            if(dynamicViewPages != null && dynamicViewPages.Length > 0)
            {
                return dynamicViewPages;
            }
            List<ViewPageData> rv = new List<ViewPageData>();
            bool userSpecific = false;
            //behaviors add views when their extension data is set that are based on the extension data, so process those first
            if (GetFolderExtensionDataType() != null)
            {
                // Folders bound to the extension data type are processed first so their pages come
                // before those bound to the behavior type.
                var extensionDataTypeFolders = EntityCache<EntityActionsFolderExtention>.GetCache().FindAll(fb => fb.TypeName == GetFolderExtensionDataType().FullName);
                if ((extensionDataTypeFolders?.Length ?? 0) > 0)
                {
                    foreach (EntityActionsFolderExtention extension in extensionDataTypeFolders)
                    {
                        Folder f = extension.GetEntity<Folder>();
                        if (f != null)
                        {
                            // processPages is true so page registrations in the bound folder are
                            // synced into page data before reading it.
                            SetupViewsForFolder(f, rv, true);
                            // Any web page passing session, email or user id makes the result
                            // differ per user, which keeps it out of the shared cache.
                            userSpecific |= Folder.GetEntitiesInFolder<WebPageData>(f.FolderID).Any(w => w.PassSessionID || w.PassUserEmailAddress || w.PassUserID);
                        }
                    }
                }
            }
            
            var folders = EntityCache<FolderBehaviorActionsFolderExtention>.GetCache().FindAll(fb => fb.TypeName == typeName);
            if ((folders?.Length ?? 0) > 0)
            {
                foreach (FolderBehaviorActionsFolderExtention extension in folders)
                {
                    Folder f = extension.GetEntity<Folder>();
                    if (f != null)
                    {
                        SetupViewsForFolder(f, rv, true);
                        userSpecific |= Folder.GetEntitiesInFolder<WebPageData>(f.FolderID).Any(w => w.PassSessionID || w.PassUserEmailAddress || w.PassUserID);
                    }
                    else
                    {
                        // A binding whose folder no longer exists is logged and skipped.
                        LogConstants.SYSTEM.Warn("A Flow Behavior Extension Definition was found without a corresponding folder.  This is likely orphaned data and can / should be cleaned up.  Missing ID = " + extension.EntityId);
                    }
                }
            }
            if (!userSpecific)
            {
                // Only pages that are the same for every user are cached for the type.
                DefaultDynamicViewPages[typeName] = rv.ToArray();
            }
            return rv.ToArray();
        }

        /// <summary>
        /// Appends the folder's flow, web and portal pages to the list and records on the folder
        /// whether it has any, so later calls can skip the lookup.
        /// </summary>
        protected virtual void SetupViewsForFolder(Folder folder, List<ViewPageData> viewPageDataList, bool processPages)
        {
            string folderId = folder.FolderID;
            bool ignoreHasSpecifiedViewCheck = false;
            if (processPages)
            {
                ElementRegistration[] pageElementRegistrations = ConfigurationStorageService.Instance.FindConfigurationsInFolder(UserContextHolder.GetCurrent(), folderId, ElementType.Page);
                if (pageElementRegistrations != null && pageElementRegistrations.Length > 0)
                {
                    // Page registrations force a rescan, so a folder earlier recorded as having no
                    // views is checked again.
                    ignoreHasSpecifiedViewCheck = true; //add all pages in the folder
                    foreach (ElementRegistration er in pageElementRegistrations)
                    {
                        EntityActionsFolderBehavior.EnsurePageData(folderId, er);
                    }
                }
            }

            // The rescan flag survives only when HasSpecifiedView is explicitly false; for null or
            // true the folder is scanned anyway.
            ignoreHasSpecifiedViewCheck = ignoreHasSpecifiedViewCheck && folder.HasSpecifiedView.HasValue && !folder.HasSpecifiedView.Value;
            // Scans when it is not yet known whether the folder has views, when it has them, or
            // when a rescan is forced.
            if (!folder.HasSpecifiedView.HasValue || folder.HasSpecifiedView.Value == true || ignoreHasSpecifiedViewCheck)
            {
                // The list may already hold pages from other folders, so the count difference
                // measures only this folder's additions.
                int countBefore = viewPageDataList.Count;

                FlowPageData[] flowDatas = Folder.GetEntitiesInFolder<FlowPageData>(folderId);
                foreach (FlowPageData flowPageData in flowDatas)
                {
                    viewPageDataList.Add(new FlowViewPageData()
                    {
                        FlowId = flowPageData.ConfigurationStorageID,
                        ViewPageName = flowPageData.EntityName,
                        DisplayType = flowPageData.GetDisplayTypes()
                    });
                }

                WebPageData[] webPageDatas = Folder.GetEntitiesInFolder<WebPageData>(folderId);
                foreach (WebPageData webPageData in webPageDatas)
                {
                    // Parameters are appended in a fixed order: folder id, session id, email
                    // address, user id.
                    string url = webPageData.Url ?? "";

                    if (webPageData.PassFolderID)
                    {
                        url = AddToURL(url, webPageData.FolderIDName, folderId);
                    }

                    if (webPageData.PassSessionID)
                    {
                        // Uses the root context's session; if the root context is not a session
                        // context, it is logged in to obtain one.
                        SessionUserContext sessionContext = UserContextHolder.GetRootUserContext() as SessionUserContext;
                        if (sessionContext == null)
                        {
                            sessionContext = AccountService.Instance.LoginUser(UserContextHolder.GetRootUserContext());
                        }

                        url = AddToURL(url, webPageData.SessionIDName, sessionContext.SessionValue);
                    }

                    if (webPageData.PassUserEmailAddress)
                    {
                        // Email address and account id come from the root context's account, not
                        // from the current context.
                        url = AddToURL(url, webPageData.UserEmailAddressName, UserContextHolder.GetRootUserContext().GetAccount().EmailAddress);
                    }

                    if (webPageData.PassUserID)
                    {
                        url = AddToURL(url, webPageData.UserIDName, UserContextHolder.GetRootUserContext().GetAccount().AccountID);
                    }

                    viewPageDataList.Add(new WebPageViewData()
                    {
                        Url = url,
                        RelativeToWebHost = webPageData.IsRelativeToWebHost,
                        ViewPageName = webPageData.EntityName,
                        Order = webPageData.Order,
                        DisplayType = webPageData.GetDisplayTypes(),
                        ShowBorder = webPageData.ShowBorder
                    });
                }

                PageData[] pageDatas = Folder.GetEntitiesInFolder<PageData>(folderId);
                foreach (PageData pageData in pageDatas)
                {
                    SilverlightPortalPage pageDataViewData = new SilverlightPortalPage
                    {
                        ViewPageName = pageData.EntityName,
                        ViewPageID = pageData.PageDataID,
                        ConfigurationStorageID = pageData.ConfigurationStorageID,
                        Order = pageData.Order,
                        DisplayType = pageData.GetDisplayTypes(),
                        MaximumResolutionThreshold = pageData.DisplayIfResolutionLessThan,
                        MinimumResolutionThreshold = pageData.DisplayIfResolutionGreaterThan,
                    };

                    viewPageDataList.Add(pageDataViewData);
                }

                // Writes only the has_specified_view column. Example: a folder with null
                // HasSpecifiedView and no pages is stored as false, so later calls skip its scan
                // unless page registrations force one.
                if (!folder.HasSpecifiedView.HasValue || ignoreHasSpecifiedViewCheck)
                {
                    //fallback so we don't keep searching every time
                    folder.HasSpecifiedView = viewPageDataList.Count != countBefore;
                    folderOrm.Store(folder, false, false, "has_specified_view");
                }
            }
        }

        /// <summary>
        /// A manually set default page wins; otherwise the page with the lowest Order is used.
        /// Example: orders [100, 5, 5] pick the first page with order 5, since only a strictly
        /// lower order replaces the choice. Returns null with no pages.
        /// </summary>
        public virtual string GetDefaultPageName(Folder folder)
        {
            //if they have manually set the default page, use it
            if (folder.DefaultPageName != null)
            {
                return folder.DefaultPageName;
            }
            //otherwise, use ordering
            else
            {
                // We must reinitialize since view pages may have changed which would throw off an old value for when we find the view page based on 
                // if the default view.

                //behaviors add views when their extension data is set that are based on the extension data, so load them first
                ViewPageData[] viewPages = this.GetViewPages(folder);
                if ((viewPages?.Length ?? 0) > 0)
                {
                    ViewPageData viewPageData = viewPages[0];
                    for (int i = 1; i < viewPages.Length; i++)
                    {
                        if (viewPages[i].Order < viewPageData.Order)
                        {
                            viewPageData = viewPages[i];
                        }
                    }

                    return viewPageData.ViewPageName;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds "?" if the URL has none, then "&amp;" unless it already ends with "?" or "&amp;".
        /// Example: "page" gives "page?id=7"; "page?a=1" gives "page?a=1&amp;id=7". Name and value
        /// are appended as given.
        /// </summary>
        private static String AddToURL(string url, string parmName, string parmValue)
        {
            if (!url.Contains("?"))
            {
                url = url + "?";
            }

            if (!url.EndsWith("?") && !url.EndsWith("&"))
            {
                url = url + "&";
            }

            url = url + parmName + "=" + parmValue;
            return url;
        }

        /// <summary>
        /// Builds an HTML summary of name, state and description; returns null when there is no
        /// description, which lets the public overload fall back to the current description.
        /// </summary>
        private string GetFolderEntityDescription(Folder f)
        {
            //if there is not description, then there is nothing to do
            if (String.IsNullOrEmpty(f.EntityDescription))
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<html><body>");

            sb.Append("<p><span style=\"font-weight:bold\">Name: </span><span>");
            if (f.EntityName != null)
            {
                // A null name leaves the name span empty rather than skipping the line.
                sb.Append(f.EntityName);
            } 
            sb.Append("</span></p>");

            if (!String.IsNullOrEmpty(f.State))
            {
                sb.Append("<p><span style=\"font-weight:bold\">State: </span><span>" + f.State + "</span></p>");
            }


            if (!String.IsNullOrEmpty(f.EntityDescription))
            {
                sb.Append("<p><span style=\"font-weight:bold\">Description: </span></p>");

                sb.Append(TorveNor.StringUtils.GetBodyInnerHtml(f.EntityDescription));
            }

            sb.Append("</body></html>");
            return sb.ToString();
        }

        public virtual FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                // Folders of this behavior take their permissions from their parent.
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        /// <summary>
        /// Whether or not the item can be flagged as recent on the user's portal
        /// </summary>
        public virtual bool CanBeRecent
        {
            get { return true; }
        }

        /// <summary>
        /// Whether or not an item can be marked as the user portal default item
        /// </summary>
        public virtual bool CanBeDefaultFolder
        {
            get { return true; }
        }

        /// <summary>
        /// When forcing an action to go through, this determines if the folder should always be opened in a new window instead of a dialog
        /// </summary>
        public virtual bool AlwaysOpenInNewWindow
        {
            get { return false; }
        }

        /// <summary>
        /// When viewing the folder, we don't want to be able to access other views if set to false
        /// </summary>
        public virtual bool ShowAlternateViews
        {
            get { return true; }
        }

        public virtual DataPair[] GetAdditionalFolderViewData(Folder f)
        {
            return new DataPair[0];
        }

        public virtual void CommitAdditionalFolderData(Folder folder, DataPair[] data)
        {

        }

        public virtual bool IsAdditionalFolderViewDataReadOnly(Folder folder, FolderPermission currentUserPermissions)
        {
            // Read-only unless the permissions include CanEdit or CanAdministrate; either one
            // alone makes the data editable.
            return !currentUserPermissions.HasFlag(FolderPermission.CanEdit)
                && !currentUserPermissions.HasFlag(FolderPermission.CanAdministrate);
        }

        public virtual bool CanBeFavorites
        {
            get { return true; }
        }

        public virtual bool IgnoreShowInTreeForSubFolders { get { return false; } }


        public virtual void AfterDelete(AbstractFolderEntity folderEntity)
        {
            // Marks the folder containing the entity as changed so its counts are maintained after
            // a delete.
            FolderCountsToMaintain.FolderChanged(folderEntity.EntityFolderID);
        }

        public virtual void AfterSave(AbstractFolderEntity folderEntity)
        {
            // Same count update as AfterDelete, run after a save.
            FolderCountsToMaintain.FolderChanged(folderEntity.EntityFolderID);
        }

        /// <summary>
        /// The action name to use when overriding the behavior of a create
        /// </summary>
        public virtual string OverrideCreateActionName
        {
            // "Folder" only for the exact base type; subclasses get an empty name unless they
            // override.
            get { return this.GetType() == typeof(DefaultFolderBehavior) ? "Folder" : string.Empty; }
        }

        public virtual SubMenuBehavior GetSubMenuBehavior()
        {
            return SubMenuBehavior.Default;
        }

        public virtual string SubMenuGroupName
        {
            get { return null; }
        }

        public virtual bool ShouldAutoLockScreen(Folder folder)
        {
            // Without portal settings the screen never auto-locks.
            PortalSettings portalSettings = ModuleSettingsAccessor<PortalSettings>.Instance;

            return portalSettings != null && portalSettings.AutoLockScreen;
        }

        public virtual TimeSpan GetLockScreenTimeout(Folder folder)
        {
            // Without portal settings the timeout is zero.
            PortalSettings portalSettings = ModuleSettingsAccessor<PortalSettings>.Instance;

            if (portalSettings != null)
            {
                return portalSettings.AutoLockTimeout;
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// This method allows for a folder behavior to order the sub folders shown on a portal.
        /// </summary>
        /// <param name="subFolders"></param>
        /// <returns></returns>
        public virtual SubFolderViewData[] OrderSubFolders(SubFolderViewData[] subFolders)
        {
            // Folders with a positive order come first, ascending; zero or negative orders sort
            // last, then by display name. Example: X(3), Y(0), Z(1) gives Z, X, Y.
            return subFolders
                .OrderBy(l => l.FolderOrder > 0 ? l.FolderOrder : Int32.MaxValue)
                .ThenBy(subFolder => subFolder.FolderDisplayName)
                .ToArray();
        }

        /// <summary>
        /// This method allows for processing all entities that are related to the folder
        ///  This takes precedence over the behavior ProcessExportEntities
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public virtual IORMEntity[] ProcessExportEntities(string folderId, IORMEntity[] entities)
        {
            // Returns the entities unchanged; GetSuggestedExports passes its list through here.
            return entities;
        }

        public virtual bool IsExportable(Folder f)
        {
            // Every folder of this behavior is exportable unless overridden.
            return true;
        }

        /// <summary>
        /// This method allows a folder behavior to tell if the folder contains structure entities
        /// </summary>
        /// <returns></returns>
        public virtual bool ContainsStructures() { return false; }

        /// <summary>
        /// If true, this will cause all new interactions / views to the folder to be audited.  Use with caution; this can cause a large volume of audit entries to be generated and can be resource-heavy
        /// </summary>
        public virtual bool AuditFolderViews
        {
            get { return false; }
        }

        /// <summary>
        /// Defines the default visibility of the portal action bar for this folder type.
        /// </summary>
        public virtual PortalActionsBarVisibility DefaultActionsVisibility
        {
            get { return PortalActionsBarVisibility.Show; }
        }

        /// <summary>
        /// Determines whether users are allowed to “pin” actions to the portal action bar from this folder. If set to false, users will not be able to pin any actions from protal or studio lookandfeel components.
        /// </summary>
        public virtual bool AllowUserPinActions
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the cache for this folder and entity type, or null when no cache configuration
        /// applies, in which case callers read from the database.
        /// </summary>
        internal ICache<AbstractEntity[]> GetCache(Folder f, Type t)
        {
            // Once the folder is used from another thread, its created-on-thread mark is cleared,
            // so the thread-local shortcut in GetFolderObjectsArray no longer applies.
            if (f.createdOnThreadId.HasValue && f.createdOnThreadId.Value != Thread.CurrentThread.ManagedThreadId)
            {
                f.createdOnThreadId = null;
            }
            // A type-specific configuration wins; the behavior-wide default is only used when
            // there is none.
            string configName = this.GetCacheConfigurationNameForType(t);
            if (string.IsNullOrEmpty(configName))
            {
                configName = GetDefaultCacheConfigurationName();
            }
            if (string.IsNullOrEmpty(configName))
            {
                return null;
            }

            ConcurrentBag<string> configs = null;

            // ConcurrentBag is thread-safe, so this is somewhat redundant, but the only way to assign to it is if we have gone through this
            // TryAdd has a race condition.  It is possible for the locking inside of ORM to go horribly wrong if we simultaneously try to fill the same cache.  The clear/add here protects against that.
            if (!Folder.foldersToCaches.TryGetValue(f.FolderID, out configs))
            {
                configs = new ConcurrentBag<string>();
                Folder.foldersToCaches[f.FolderID] = configs;
            }
            // The name is added on every call, so the bag can hold the same name many times.
            configs.Add(configName);
            // The cache is keyed by configuration name and folder id; entries inside it are keyed
            // by entity type name.
            return CacheFactory.Get<AbstractEntity[]>(configName, f.FolderID, true);
        }

        protected virtual string GetCacheConfigurationNameForType(Type t)
        {
            // Only these types, including subclasses, are cached by default; every other type
            // returns null and is not cached.
            if (typeof(AbstractSchedule).IsAssignableFrom(t) || typeof(PageData).IsAssignableFrom(t) ||
                typeof(WebPageData).IsAssignableFrom(t) || typeof(FlowPageData).IsAssignableFrom(t) ||
                typeof(FolderState).IsAssignableFrom(t) || typeof(Assignment).IsAssignableFrom(t) ||
                typeof(TorveNor.ServiceLayer.Services.Notifications.Notification).IsAssignableFrom(t))
            {
                return "Default.DefaultTimeCache";
            }
            return null;
        }

        protected virtual string GetDefaultCacheConfigurationName()
        {
            // Null means types without a specific configuration are not cached.
            return null;
        }

        /// <summary>
        /// Throws for non-folder-entity types. If the folder was created on this thread, entities
        /// are taken from the ORM's created-on-thread list; otherwise the folder cache is read and,
        /// on a miss with createAndFetchIfDoesNotExist, filled from the database.
        /// </summary>
        public AbstractEntity[] GetFolderObjectsArray(Folder f, Type t, bool createAndFetchIfDoesNotExist, bool checkORMThreadCache = true)
        {
            if (!typeof(AbstractFolderEntity).IsAssignableFrom(t))
            {
                throw new Exception("You can only use the folder cache for types that are entities.  " + t.Name + " is not an entity type.");
            }

            if (checkORMThreadCache && f.createdOnThreadId.HasValue)
            {
                var items = orm.GetCreatedOnThread();
                if (items != null && items.Contains(f))
                {
                    // GetType() equality keeps only entities of exactly type t, excluding
                    // subclasses.
                    return items.Where(o => o.GetType() == t && (o as AbstractFolderEntity)?.EntityFolderID == f.FolderID).OfType<AbstractEntity>().ToArray();
                }
            }

            var cache = GetCache(f, t);
            if (cache != null)
            {
                var results = cache.Get(t.FullName);
                // A cached empty array counts as a hit; only a missing entry triggers the database
                // fetch.
                if (results == null && createAndFetchIfDoesNotExist)
                {
                    var allObjects = new List<AbstractFolderEntity>();

                    var dynamicORM = new DynamicORM();
                    var objects = dynamicORM.Fetch(t, new WhereCondition[]
                    {
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, f.FolderID)
                        {
                            FieldConverter = new KeyFieldConverter()
                        }
                    }, false, false, true);
                    if (objects != null)
                    {
                        foreach (var x in objects)
                        {
                            allObjects.Add(x as AbstractFolderEntity);
                        }
                    }
                    results = allObjects.ToArray();
                    try
                    {
                        // The try/finally pairs the start and end calls so the end still runs if
                        // Put throws.
                        NotifyClusterHelper.StartDoNotUpdate();
                        cache.Put(t.FullName, results.ToArray());
                    }
                    finally
                    {
                        NotifyClusterHelper.EndDoNotUpdate();
                    }
                }

                // Null when nothing is cached and fetching was not requested.
                return results;
            }
            return null;
        }

        /// <summary>
        /// Gets the objects in the folder, disregarding deleted state. You can query for specific deleted types
        /// by calling the overloaded method.
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public virtual T[] GetFolderObjects<T>(Folder f, bool includeDeleted = false, bool loadIfNotExists = true)
            where T : AbstractEntity
        {
            // Returns an empty array rather than null when nothing is found.
            var lst = new List<T>();

            var arr = GetFolderObjects(f, typeof(T), includeDeleted, loadIfNotExists);
            if (arr != null)
            {
                foreach (var x in arr)
                {
                    lst.Add(x as T);
                }
            }

            return lst.ToArray();
        }

        public T[] GetFolderObjectsWithExtensionType<T, ExtensionType>(Folder f, bool includeDeleted = false, bool loadIfNotExists = true)
        where T : AbstractEntity
        {
            // Keeps entities whose extension type is assignable to ExtensionType and that carry
            // extension data.
            var fullList = GetFolderObjects(f, typeof(T), includeDeleted, loadIfNotExists);

            return FilterForExtension(typeof(ExtensionType), fullList).OfType<T>().ToArray();
        }

        private static List<AbstractFolderEntity> FilterForExtension(Type ExtensionType, AbstractEntity[] fullList)
        {
            var rVal = new List<AbstractFolderEntity>();
            foreach (var entity in fullList)
            {
                var folderEntity = entity as AbstractFolderEntity;
                // Both an extension type and non-null extension data are required; a type match
                // alone is not enough.
                if (folderEntity.GetExtensionType() != null 
                    && ExtensionType.IsAssignableFrom(folderEntity.GetExtensionType()) 
                    && folderEntity.ExtensionData != null)
                {
                    rVal.Add(folderEntity);
                }
            }

            return rVal;
        }

        /// <summary>
        /// With a cache available, null slots, deleted entities and entries from other folders are
        /// dropped, so includeDeleted only affects the database fetch used when there is no cache.
        /// </summary>
        public virtual AbstractFolderEntity[] GetFolderObjects(Folder f, Type t, bool includeDeleted = false, bool loadIfNotExists = true)
        {
            using (ProfilerService.StartProfile(ProfilerType.ORM, $"Fetching From Folder ({t.Name})"))
            {
                var allObjects = GetFolderObjectsArray(f, t, loadIfNotExists);
                
                if (allObjects != null)
                {
                    return allObjects
                        .OfType<AbstractFolderEntity>()
                        .Where(l => l != null && !l.Deleted && (l == null || l.EntityFolderID == f.FolderID)).ToArray();
                }

                var dynamicORM = new DynamicORM();
                return (AbstractFolderEntity[]) dynamicORM.Fetch(t, new WhereCondition[]
                {
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, f.FolderID)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                }, includeDeleted, false, true);
            }
        }

        /// <summary>
        /// Replaces the entry with the same key or fills a free slot; when the array is full it is
        /// replaced by a larger copy under a lock on the folder id.
        /// </summary>
        public virtual void AddToCache(Folder f, AbstractFolderEntity value, bool createIfNotExist = true)
        {
            // The thread-local shortcut is bypassed so the array written to is the cached one.
            var currentCache = GetFolderObjectsArray(f, value.GetType(), createIfNotExist, false);
            if (currentCache != null)
            {
                var primaryKey = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(value, true);
                if (TryReplaceValue(value, currentCache, primaryKey))
                {
                    return;
                }

                // Both TryReplaceValue calls return on a matching key or a free null slot, so a
                // second check under the lock catches a slot filled or freed by another thread
                // between the unlocked check and here. Growing the array is done under the lock so
                // two adders for the same folder do not each build and store their own copy.
                lock (f.FolderID) // stays in-memory, object is unlikely to get collected
                {
                    if (TryReplaceValue(value, currentCache, primaryKey))
                    {
                        return;
                    }
                    // Adds the value plus twelve free slots. Example: a full array of 4 becomes 17
                    // entries: the 4 old ones, the new value and 12 nulls.
                    var expand = currentCache.Concat(new AbstractFolderEntity[] { value, null, null, null, null, null, null, null, null, null, null, null, null });

                    ICache<AbstractEntity[]> cache = GetCache(f, value.GetType());
                    // Without a cache configuration the grown array is dropped and nothing is
                    // stored.
                    if (cache == null) return;

                    cache.Put(value.GetType().FullName, expand.ToArray());
                }
            }
        }

        /// <summary>
        /// Keys are compared as strings by value. Example: adding B' with B's key to [A, null, B]
        /// replaces index 2 rather than filling index 1.
        /// </summary>
        private static bool TryReplaceValue(AbstractFolderEntity value, AbstractEntity[] cache, string key)
        {
            int free = -1;
            for (int i = 0; i < cache.Length; i++)
            {
                var o = cache[i];
                // An entry with the same key is replaced. Otherwise the value fills the first
                // free slot.
                if (o == null)
                {
                    if (free < 0)
                    {
                        free = i;
                    }
                }
                else if (o.GetPrimaryKeyValue(true) == key)
                {
                    cache[i] = value;
                    return true;
                }
            }
            if (free >= 0)
            {
                cache[free] = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans in order and nulls the first slot that is empty or carries the value's key, then
        /// stops; the array is never shrunk, so freed slots are reused by AddToCache.
        /// </summary>
        public virtual void RemoveFromCache(Folder f, AbstractFolderEntity value, bool createIfNotExist = true)
        {
            var currentCache = GetFolderObjectsArray(f, value.GetType(), createIfNotExist);
            if (currentCache != null)
            {
                var primaryKey = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(value, true);
                for (int i = 0; i < currentCache.Length; i++)
                {
                    var o = currentCache[i];
                    if (o == null || o.GetPrimaryKeyValue(true) == primaryKey)
                    {
                        currentCache[i] = null;
                        break;
                    }
                }
            }
        }

        public virtual void UpdateCacheItem(Folder f, AbstractFolderEntity value, bool createIfNotExist = true)
        {
            // AddToCache already replaces an entry with the same key, so an update is the same
            // operation.
            AddToCache(f, value, createIfNotExist);
        }

        /// <summary>
        /// Replaces the whole cached array for T with the given entities; does nothing when T has
        /// no cache configuration.
        /// </summary>
        public void PopulateCache<T>(Folder f, T[] entities)
        {
            var cache = GetCache(f, typeof(T));
            if (cache == null) return;

            if (entities is AbstractFolderEntity[])
                cache.Put(typeof(T).FullName, entities as AbstractFolderEntity[]);
            else
                cache.Put(typeof(T).FullName, entities.OfType<AbstractEntity>().ToArray());
        }


        public virtual bool TranslatePageNames()
        {
            return true;
        }

        public virtual bool TranslateFolderNames()
        {
            return false;
        }

        /// <summary>
        /// Keyed by behavior type simple name followed by the display type text; values never
        /// expire.
        /// </summary>
        private static SyncDictionary<string, bool> displayByType = new SyncDictionary<string, bool>();

        public static bool? GetCachedVisibiltyResult(string folderBehaviorType, DisplayType type)
        {
            bool val;
            // The caller must pass the behavior's simple type name to match keys written by
            // IsFormAvailableInDisplayType.
            var key = folderBehaviorType + type.ToString();
            if (displayByType.TryGetValue(key, out val))
            {
                return val;
            }
            return null;
        }

        public virtual bool IsFormAvailableInDisplayType(Folder folder, DisplayType type)
        {
            bool val;
            // The result is cached per behavior type, not per folder, so the first folder checked
            // decides the answer for every folder of the behavior.
            var key = this.GetType().Name + type.ToString();
            if (displayByType.TryGetValue(key, out val))
            {
                return val;
            }

            // GetViewPages throws when there is no user context.
            ViewPageData[] vpds = this.GetViewPages(folder);
            if ((vpds?.Length ?? 0) > 0)
            {
                if (vpds.Any(vp => vp.DisplayType.Contains(type)))
                {
                    displayByType[key] = true;
                    return true;
                }
            }

            displayByType[key] = false;
            return false;
        }

        /// <summary>
        /// Reports registered in a fixed folder come first, "All Folder Entities" with order 100
        /// and others with 101, then the folder's own page reports with their own order. The list
        /// is not sorted.
        /// </summary>
        public virtual DefaultFolderReport[] GetFolderReports(Folder f)
        {
            var val = new List<DefaultFolderReport>();

            // A missing result is replaced by an empty array, so the loop runs over nothing.
            foreach (var registration in (Folder.GetEntitiesInFolder<ElementRegistration>("74bc3562-a120-4e0f-bd9f-54704240f20a") ?? new ElementRegistration[0])
                .Where(p => p.ElementAttribute.Contains(ElementType.Report)))
            {
                if (registration.EntityName == "All Folder Entities")
                {
                    val.Add(new DefaultFolderReport() { Order = 100, ReportId = registration.ComponentRegistrationId, ReportName = registration.EntityName });
                }
                else
                {
                    val.Add(new DefaultFolderReport() { Order = 101, ReportId = registration.ComponentRegistrationId, ReportName = registration.EntityName });
                }
            }

            // We need to filter by folder ID first so that we can get a true index on the query result
            var reportsInFolder = EntityCache<PageReport>.GetCache().FindAll(report => report.EntityFolderID == f.FolderID, f.FolderID);
            if (reportsInFolder != null)
            {
                foreach (var report in reportsInFolder)
                {
                    // One database fetch per report; a missing registration shows as "(not
                    // found)".
                    ElementRegistration registration = new ORM<ElementRegistration>().Fetch(report.ReportId, false, false);

                    val.Add(new DefaultFolderReport() { Order = report.Order, ReportId = report.ReportId, ReportName = (registration == null ? "(not found)" : registration.EntityName) });
                }
            }


            return val.ToArray();
        }

        public virtual TorveNor.Design.Properties.IContextProvider GetContext(Folder folder)
        {
            return null; // no context by default
        }

        public virtual FolderNavigationPanel GetNavigationPanelInfo(Folder folder)
        {
            return null;
        }

        /// <summary>
        /// Studio portal users see every folder; otherwise a folder is visible unless
        /// ShowInUserPortal is explicitly false.
        /// </summary>
        public virtual bool IsVisible(Folder f)
        {
            if (UserContextHolder.GetRootUserContext().StudioPortal)
            {
                return true;
            }

            if (!f.ShowInUserPortal.HasValue)
            {
                return true;
            }

            return f.ShowInUserPortal.Value;
        }

        /// <summary>
        /// Suggests every writable child entity, skipping nulls and those that report themselves
        /// not exportable, then lets ProcessExportEntities adjust the list.
        /// </summary>
        public virtual IORMEntity[] GetSuggestedExports(Folder folder)
        {
            List<IORMEntity> suggestions = new List<IORMEntity>();

            foreach (AbstractFolderEntity child in folder.AllFolderEntities)
            {
                if (child == null)
                {
                    continue;
                }
                
                if (child is IConditionalExportable &&
                    !((IConditionalExportable) child).IsExportable())
                {
                    continue;
                }

                if (WritableHelper.IsWritable(child.GetType()))
                {
                    suggestions.Add(child);
                }
            }
            
            return ProcessExportEntities(folder.FolderID, suggestions.ToArray());
        }

        public virtual ImageInfo GetIcon()
        {
            // All folders of this behavior share the icon stored under the "folder" key.
            return PlatformEntityImageProvision.GetEntityIcon("folder");
        }

        /// <summary>
        /// Whether or not an individual folder can be deleted.
        /// </summary>
        /// <param name="folderID"></param>
        /// <returns></returns>
        public virtual bool CanDeleteFolder(string folderID)
        {
            // Every folder may be deleted unless a subclass overrides this.
            return true;
        }
    }
}
