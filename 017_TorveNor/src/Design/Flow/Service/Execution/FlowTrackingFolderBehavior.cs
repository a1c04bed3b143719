/*
 * Supplies the behavior for process-tracking folders, whose extension data is
 * FlowTrackingFolderData: which actions they offer, which view pages they show, what named data
 * pages can bind to, and a set of fixed policy answers. GetFolderActions filters the caller's
 * proposed actions, then appends the tracking-id, delete and assignment actions, then flow-driven
 * actions found through ConfigurationExtensionCache at three scopes: this behavior type, the
 * folder's extension type, and the runtime type of the data nested inside FlowTrackingFolderData.
 * GetViewPages picks one of four default process pages from portal settings, then adds a custom
 * page and designer pages for the nested data type. The designer pages are kept in the shared
 * DefaultDynamicViewPages cache keyed by type name. GetAdditionalFolderViewData builds the
 * name/value pairs that feed both the page-design action and the folder view.
 */
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Users can never attach or remove this behavior, a folder using it can't be a root folder,
    /// and the folder shows in browse view but not in the tree. Adding and removing entities is
    /// unrestricted, and permissions are inherited.
    /// </summary>
    public class FlowTrackingFolderBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// The result keeps the order in which actions are appended: the filtered proposed actions,
        /// the tracking-id action, the delete action, assignment actions, flow actions for
        /// behavior, extension and nested-data scopes, and last the studio data-names action.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            foreach (BaseActionType a in proposedActions)
            {
                // Every proposed action is set to Secondary before filtering, including ones that
                // are then dropped. Only navigation actions are changed again afterwards.
                a.DisplayType = ActionDisplayType.Secondary;
                // Among "Manage" actions, only names containing one of four substrings survive.
                // String.Contains is ordinal and case-sensitive, so "Edit Permissions" is kept
                // while "edit permissions" and "Rename" are dropped.
                if (a.Category == "Manage")
                {
                    if (a.Name.Contains("Permission") || a.Name.Contains("Description") || a.Name.Contains("Move") || a.Name.Contains("Email"))
                    {
                        actions.Add(a);
                    }
                }
                else if (a.ActionAddsType == typeof(TorveNor.ServiceLayer.Services.Comment.Comment)
                || a.ActionAddsType == typeof(TorveNor.ServiceLayer.Services.Document.Document)
                || a.ActionAddsType == typeof(TorveNor.ServiceLayer.Services.Assignments.Assignment)
                || a.ActionAddsType == typeof(TorveNor.ServiceLayer.Services.Notifications.Notification))
                {
                    // Actions that add comments, documents, assignments or notifications are kept
                    // whatever their category. Any other action outside "Manage" is dropped unless
                    // it is a folder navigation action.
                    actions.Add(a);
                }
                else if (a is TorveNor.ServiceLayer.Actions.Common.NavigateToFolderAction)
                { //Show the Subfolder link
                    // The navigation action is kept but given display type None instead of
                    // Secondary.
                    a.DisplayType = ActionDisplayType.None;
                    actions.Add(a);
                }
            }

            // The is-test is false for null, so the null check is redundant. Only folders holding
            // FlowTrackingFolderData with a non-empty FlowTrackingId get the "Get Flow Tracking
            // Id" action.
            if (folder.ExtensionData != null && folder.ExtensionData is FlowTrackingFolderData)
            {
                FlowTrackingFolderData pfd = ((FlowTrackingFolderData)folder.ExtensionData);
                if (!string.IsNullOrEmpty(pfd.FlowTrackingId))
                {
                    // The root user context's display type picks the form of the action.
                    // Silverlight clients get a CopyTextAction carrying the id. Every other
                    // display type gets a short-text GetStringAction preset to the id, whose OK
                    // action is named "DONE" and whose cancel name is null.
                    if (ServiceLayer.Utilities.UserContextHolder.GetRootUserContext().DisplayType == TorveNor.ServiceLayer.Services.Folder.DisplayType.Silverlight)
                    {
                        actions.Add(new CopyTextAction("Get Flow Tracking Id", null, "Manage", pfd.FlowTrackingId));
                    }
                    else
                    {
                        actions.Add(new GetStringAction("Get Flow Tracking Id", null, "Manage", null, "Get Flow Tracking Id",
                                "Flow Tracking Id", pfd.FlowTrackingId, GetTextType.ShortText) { 
                            OkActionName = "DONE", CancelActionName = null
                        });
                    }
                }
            }

            // This value is read again at the end for the studio check. It stays null if the
            // lookup below throws. A null value masked with CanAdministrate stays null and never
            // equals CanAdministrate, so no data-names action is offered.
            TorveNor.ServiceLayer.Services.Folder.FolderPermission? currentFolderPerm = null;

            if (currentFolderPerm == null)
            {
                try
                {
                    // The lookup runs under a new SystemUserContext, but the account whose
                    // effective rights are computed is the current user's account.
                    currentFolderPerm = TorveNor.ServiceLayer.Services.Folder.FolderService.GetAccountEffectivePermissionInternal(new ServiceLayer.Utilities.SystemUserContext(), folder.FolderID, ServiceLayer.Utilities.UserContextHolder.GetCurrent().GetAccount().AccountID);
                    // This is a flag test: it passes only when the CanAdministrate bit is set in
                    // the effective permission. Other bits, with or without it, don't change the
                    // outcome.
                    if (TorveNor.ServiceLayer.Services.Folder.FolderPermission.CanAdministrate == (currentFolderPerm & TorveNor.ServiceLayer.Services.Folder.FolderPermission.CanAdministrate))
                    {
                        // The confirmation dialog leads to DeleteProcessFolder through
                        // InvokeServiceMethod. The refresh scope is set to the owning folder, and
                        // the action is filed under "Manage" next to the kept proposed actions.
                        actions.Add(new TorveNor.ServiceLayer.Actions.Common.YesNoAction("Delete Process Data", "This deletes the process, comments, and attachments.",
                            new TorveNor.ServiceLayer.Actions.Common.InvokeServiceMethod(DeleteProcessFolder), "Are you sure?", "Delete all process data?") 
                        { 
                            RefreshScope = TorveNor.ServiceLayer.Actions.ActionRefreshScope.OwningFolder, 
                            Category = "Manage" 
                        });
                    }
                }
                catch (Exception e) { }
            }

            // Only assignments directly inside this folder are scanned. Each one contributes
            // actions only if it is current, its lease is held by the caller or unheld, and the
            // root user's account is effectively assigned to it.
            TorveNor.ServiceLayer.Services.Assignments.Assignment[] assignments = TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<TorveNor.ServiceLayer.Services.Assignments.Assignment>(folder.FolderID);
            if (assignments != null)
            {
                foreach (TorveNor.ServiceLayer.Services.Assignments.Assignment assignment in assignments)
                {
                    // Eligibility and handler actions use the root user context, while the factory
                    // actions further down use the current context. The two contexts differ when
                    // they are not the same user.
                    if (assignment.IsCurrent && assignment.AmILeaseHolderOrUnleased(false) && TorveNor.ServiceLayer.Services.Assignments.AssignmentService.Instance.IsAccountEffectivelyAssignedTo(ServiceLayer.Utilities.UserContextHolder.GetRootUserContext(), ServiceLayer.Utilities.UserContextHolder.GetRootUserContext().GetAccount().AccountID, assignment.AssignmentId))
                    {
                        if (assignment.Handler != null)
                        {
                            foreach (BaseActionType action in assignment.Handler.GetAssignmentActions(ServiceLayer.Utilities.UserContextHolder.GetRootUserContext(), assignment))
                            {
                                // Each handler action is stamped with the assignment's id and full
                                // type name, so invoking it targets that assignment rather than
                                // the folder.
                                action.InvokeEntityId = assignment.AssignmentId;
                                action.InvokeEntityType = assignment.GetType().FullName;
                                // "Mark Complete" confirmations move to the "Assignments" category
                                // and get the assignment name appended. For example, "Mark
                                // Complete" on an assignment named "Review" becomes "Mark Complete
                                // [Review]", so several assignments' buttons can be told apart.
                                if (action is YesNoAction && action.Name.Contains("Mark Complete"))
                                {
                                    action.Category = "Assignments";
                                    action.Name = $"{action.Name} [{assignment.EntityName}]";
                                }
                                // Handler actions are shown as Primary, unlike the proposed
                                // actions, which were set to Secondary above.
                                action.DisplayType = ActionDisplayType.Primary;
                                actions.Add(action);
                            }
                            // Factories registered for the Assignment type add more actions for
                            // each eligible assignment, but only when a handler exists, because
                            // this sits inside that check. A factory that returns null adds
                            // nothing.
                            TorveNor.ServiceLayer.Actions.IEntityActionFactory[] factoryCaches = ServiceLayer.Actions.EntityActionFactoriesHolder.GetInstance().GetAll(typeof(TorveNor.ServiceLayer.Services.Assignments.Assignment));
                            if (factoryCaches != null)
                            {
                                foreach (TorveNor.ServiceLayer.Actions.IEntityActionFactory factoryCache in factoryCaches)
                                {
                                    BaseActionType[] factoryActions = factoryCache.GetActions(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), types, assignment, assignment.GetEntityId());
                                    if (factoryActions != null)
                                    {
                                        actions.AddRange(factoryActions);
                                    }
                                }
                            }
                        }
                    }
                }
            }


            //######## Start Predefined Flows on the Outside of the Folder #########
            foreach (TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration er in ConfigurationExtensionCache.GetElementRegistrationsForType(this.GetType(), typeof(FlowExecutionExtensionActionsFlowBehavior), false))
            {
                // Each element registration under FlowExecutionExtensionActionsFlowBehavior for
                // this behavior type names a flow. The flow's rules are evaluated against state
                // data built from this folder, and a RunUserFolderFlowAction is offered only when
                // all of them pass.
                Flow erFlow = FlowEngine.LoadFlowByID(er.ComponentRegistrationId, false, true, false);
                FlowStateData sdata = new FlowStateData();
                ExtensionHelper.ProcessDataForEntity(typeof(TorveNor.ServiceLayer.Services.Folder.Folder), sdata, folder.FolderID, folder);
                if (erFlow.IsEnabledAllRules(sdata))
                {
                    BaseActionType ba = new TorveNor.Design.EntityActions.RunUserFolderFlowAction(er.Name, null, null, er.ComponentRegistrationId);
                    // ProcessExtensionsAndExcludeAction returning true removes the action. Any
                    // other result adds it.
                    if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folder, er, ba, null))
                    {
                        actions.Add(ba);
                    }
                }
            }

            // Shared action flows are loaded from cache with ThrowErrorIfNotFound set to false, so
            // a registration whose flow no longer exists yields null and is skipped. This block
            // fills the state data with only a "Folder" entry, unlike every other block, which
            // uses ProcessDataForEntity.
            foreach (RegisterSharedActionFlow sharedActionFlowRegistration in ConfigurationExtensionCache.GetSharedActionFlows(this.GetType()))
            {
                Flow sharedRegistrationFlow = FlowEngine.LoadFlowByID(
                    new FlowLoadParameters(
                        sharedActionFlowRegistration.FlowId,
                        false,
                        true,
                        false,
                        true)
                {
                    ReturnNewOnEmptyConfiguration = false,
                    UseCached = true,
                    ReturnIamEditing = false,
                    ThrowErrorIfNotFound = false
                });
                if (sharedRegistrationFlow != null)
                {
                    FlowStateData sdata = new FlowStateData();
                    sdata["Folder"] = folder;
                    if (sharedRegistrationFlow.IsEnabledAllRules(sdata))
                    {
                        // The data pairs start with FolderId, followed by the registration's
                        // ExtraData. For example, ExtraData [Mode=Quick] gives [FolderId=<folder
                        // id>, Mode=Quick]. The exclusion check receives the flow's Source rather
                        // than an element registration.
                        BaseActionType action = new UserRunFlowWithDataAction(sharedActionFlowRegistration.ActionName, null, sharedActionFlowRegistration.CategoryName, sharedRegistrationFlow.Id, new ServiceLayer.Services.ContextData.DataPair[]
                        {
                            new ServiceLayer.Services.ContextData.DataPair("FolderId", folder.FolderID),
                        }.Concat(sharedActionFlowRegistration.ExtraData).ToArray(), false);
                        if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folder, sharedRegistrationFlow.Source, action, sharedActionFlowRegistration))
                        {
                            actions.Add(action);
                        }
                    }
                }
            }
            //######## End Predefined Flows on the Outside of the Folder #########

            if (folder.GetExtensionType() != null)
            {
                // The same two passes repeat for registrations keyed on the folder's extension
                // type. Element registrations are skipped when ExtensionData is null, even though
                // an extension type is known.
                foreach (ElementRegistration er in ConfigurationExtensionCache.GetElementRegistrationsForType(folder.GetExtensionType(), typeof(FlowExecutionExtensionActionsFlowBehavior), false))
                {
                    if (folder.ExtensionData != null)
                    {
                        Flow erFlow = FlowEngine.LoadFlowByID(er.ComponentRegistrationId, false, true, false);
                        FlowStateData sdata = new FlowStateData();
                        ExtensionHelper.ProcessDataForEntity(typeof(TorveNor.ServiceLayer.Services.Folder.Folder), sdata, folder.FolderID, folder);
                        if (erFlow.IsEnabledAllRules(sdata))
                        {
                            BaseActionType ba = new TorveNor.Design.EntityActions.RunUserFolderFlowAction(er.Name, null, null, er.ComponentRegistrationId);
                            if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folder, er, ba, null))
                            {
                                actions.Add(ba);
                            }
                        }
                    }
                }

                // Shared flows for the extension type build their state data through
                // ProcessDataForEntity, as the element registrations do.
                foreach (RegisterSharedActionFlow sharedActionFlowRegistration in ConfigurationExtensionCache.GetSharedActionFlows(folder.GetExtensionType()))
                {
                    Flow sharedRegistrationFlow = FlowEngine.LoadFlowByID(
                        new FlowLoadParameters(
                            sharedActionFlowRegistration.FlowId,
                            false,
                            true,
                            false,
                            true)
                    {
                        ReturnNewOnEmptyConfiguration = false,
                        UseCached = true,
                        ReturnIamEditing = false,
                        ThrowErrorIfNotFound = false
                    });
                    if (sharedRegistrationFlow != null)
                    {
                        FlowStateData sdata = new FlowStateData();
                        ExtensionHelper.ProcessDataForEntity(typeof(TorveNor.ServiceLayer.Services.Folder.Folder), sdata, folder.FolderID, folder);
                        if (sharedRegistrationFlow.IsEnabledAllRules(sdata))
                        {
                            BaseActionType action = new UserRunFlowWithDataAction(sharedActionFlowRegistration.ActionName, null, sharedActionFlowRegistration.CategoryName, sharedRegistrationFlow.Id, new ServiceLayer.Services.ContextData.DataPair[]
                            {
                                new ServiceLayer.Services.ContextData.DataPair("FolderId", folder.FolderID),
                            }.Concat(sharedActionFlowRegistration.ExtraData).ToArray(), false);
                            if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folder, sharedRegistrationFlow.Source, action, sharedActionFlowRegistration))
                            {
                                actions.Add(action);
                            }
                        }
                    }
                }

                //First, we get the elementRegistrations and then create actions accordingly based on the data.
                if (folder.ExtensionData is FlowTrackingFolderData && (folder.ExtensionData as FlowTrackingFolderData).ExtensionData != null)
                {
                    // Third scope: the runtime type of the object nested inside
                    // FlowTrackingFolderData. Flows registered against a specific process data
                    // class therefore appear only on folders carrying that class.
                    Type extensionType = (folder.ExtensionData as FlowTrackingFolderData).ExtensionData.GetType();
                    foreach (ElementRegistration er in ConfigurationExtensionCache.GetElementRegistrationsForType(extensionType, typeof(FlowExecutionExtensionActionsFlowBehavior), false))
                    {
                        Flow erFlow = FlowEngine.LoadFlowByID(er.ComponentRegistrationId, false, true, false);
                        FlowStateData sdata = new FlowStateData();
                        ExtensionHelper.ProcessDataForEntity(typeof(TorveNor.ServiceLayer.Services.Folder.Folder), sdata, folder.FolderID, folder);
                        if (erFlow.IsEnabledAllRules(sdata))
                        {
                            BaseActionType ba = new TorveNor.Design.EntityActions.RunUserFolderFlowAction(er.Name, null, null, er.ComponentRegistrationId);
                            if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folder, er, ba, null))
                            {
                                actions.Add(ba);
                            }
                        }
                    }

                    foreach (RegisterSharedActionFlow sharedActionFlowRegistration in ConfigurationExtensionCache.GetSharedActionFlows(extensionType))
                    {
                        Flow sharedRegistrationFlow = FlowEngine.LoadFlowByID(
                            new FlowLoadParameters(
                                sharedActionFlowRegistration.FlowId,
                                false,
                                true,
                                false,
                                true) { 
                                    ReturnNewOnEmptyConfiguration = false,
                                    UseCached = true,
                                    ReturnIamEditing = false,
                                    ThrowErrorIfNotFound = false
                                });
                        if (sharedRegistrationFlow != null)
                        {
                            FlowStateData sdata = new FlowStateData();
                            ExtensionHelper.ProcessDataForEntity(typeof(TorveNor.ServiceLayer.Services.Folder.Folder), sdata, folder.FolderID, folder);
                            if (sharedRegistrationFlow.IsEnabledAllRules(sdata))
                            {
                                BaseActionType action = new UserRunFlowWithDataAction(sharedActionFlowRegistration.ActionName, null, sharedActionFlowRegistration.CategoryName, sharedRegistrationFlow.Id, new ServiceLayer.Services.ContextData.DataPair[]
                                {
                                    new ServiceLayer.Services.ContextData.DataPair("FolderId", folder.FolderID),
                                }.Concat(sharedActionFlowRegistration.ExtraData).ToArray(), false);
                                if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folder, sharedRegistrationFlow.Source, action, sharedActionFlowRegistration))
                                {
                                    actions.Add(action);
                                }
                            }
                        }
                    }

                    // Group action flows registered under EntityGroupActionFlowBehavior for the
                    // nested type become RunUserFolderFlowGroupAction entries. This is the only
                    // registration list checked for null before it is looped over.
                    List<ElementRegistration> elementRegistrations = ConfigurationExtensionCache.GetElementRegistrationsForType(extensionType, typeof(EntityGroupActionFlowBehavior), false);
                    if (elementRegistrations != null)
                    {
                        foreach (ElementRegistration elementRegistration in elementRegistrations)
                        {
                            Flow erFlow = FlowEngine.LoadFlowByID(elementRegistration.ComponentRegistrationId, false, true, false);
                            FlowStateData sdata = new FlowStateData();
                            ExtensionHelper.ProcessDataForEntity(typeof(TorveNor.ServiceLayer.Services.Folder.Folder), sdata, folder.FolderID, folder);
                            if (erFlow.IsEnabledAllRules(sdata))
                            {
                                RunUserFolderFlowGroupAction ba = new RunUserFolderFlowGroupAction(elementRegistration.Name, null, null, elementRegistration.ComponentRegistrationId);
                                if (!ConfigurationExtensionCache.ProcessExtensionsAndExcludeAction(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folder, elementRegistration, ba, null))
                                {
                                    actions.Add(ba);
                                }
                            }
                        }
                    }
                }
            }

            // In the studio portal only, administrators get a DisplayStringAction listing every
            // data name and value that GetAdditionalFolderViewData produces for this folder.
            if (ServiceLayer.Utilities.UserContextHolder.GetCurrent().StudioPortal)
            {
                if (TorveNor.ServiceLayer.Services.Folder.FolderPermission.CanAdministrate == (currentFolderPerm & TorveNor.ServiceLayer.Services.Folder.FolderPermission.CanAdministrate))
                {
                    var dataPairs = GetAdditionalFolderViewData(folder);
                    actions.Add(new DisplayStringAction("View Data Names for Page Design", "This action shows you all the data names for this folder that can be used with various page parts to make custom pages.", "Manage", GetFolderText(dataPairs), false, false));
                }
            }
            
            return actions.ToArray();
        }

        private string GetFolderText(ServiceLayer.Services.ContextData.DataPair[] dataElements)
        {
            // Each pair becomes "Name: value", with null values shown as "[No Value]", and the
            // pairs are joined with ", ". For example, ProcessName=Order 7 and ModifiedBy=null
            // give "ProcessName: Order 7, ModifiedBy: [No Value]".
            string[] vars = dataElements.Select(x => $"{x.Name}: {x.OutputValue ?? "[No Value]"}").ToArray();
            return string.Join(", ", vars);
        }
        /// <summary>
        /// Folders with this behavior are reported as not exportable.
        /// </summary>
        public override bool IsExportable(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            return false;
        }

        /// <summary>
        /// Target of the delete action's InvokeServiceMethod. The entity id it receives is passed
        /// to DeleteFolder as the folder id, under the invoking user's context.
        /// </summary>
        private void DeleteProcessFolder(ServiceLayer.Utilities.AbstractUserContext userContext, string entityID)
        {
            TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.DeleteFolder(userContext, entityID, false);
        }

        /// <summary>
        /// Fetches the FlowExecutionExtensionActionsFolderExtention records whose type_name column
        /// equals the given full type name and returns their EntityId values. It returns null, not
        /// an empty array, when nothing matches.
        /// </summary>
        private string[] GetExtensionTypeDesignerFolderIds(string extensionTypeName)
        {
            TorveNor.Data.ORMapper.ORM<FlowExecutionExtensionActionsFolderExtention> orm = new TorveNor.Data.ORMapper.ORM<FlowExecutionExtensionActionsFolderExtention>();
            FlowExecutionExtensionActionsFolderExtention[] extensions = orm.Fetch(
                new TorveNor.Data.ORMapper.WhereCondition[] {
                    new TorveNor.Data.ORMapper.FieldWhereCondition("type_name", TorveNor.Data.ORMapper.QueryMatchType.Equals, extensionTypeName)
                }, false, false);
            if (extensions != null && extensions.Length > 0)
            {
                return extensions.Select(eaf => eaf.EntityId).ToArray();
            }
            return null;
        }

        #region IFolderBehaviorAttribute implementation

        /// <summary>
        /// These properties read portal module settings each time they are accessed, so a settings
        /// change applies to the next GetViewPages call.
        /// </summary>
        private string DefaultProcessViewPage => TorveNor.ServiceLayer.ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.Instance.ProcessViewPage;
        private string DefaultProcessViewPageName => TorveNor.ServiceLayer.ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.Instance.ProcessViewPageName;
        private string DefaultSubProcessViewPage => TorveNor.ServiceLayer.ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.Instance.SubProcessViewPage;
        private string DefaultProcessViewPageWithParentProcessLink => TorveNor.ServiceLayer.ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.Instance.ProcessViewPageWithParentProcessLink;
        private string DefaultSubProcessViewPageWithParentProcessLink => TorveNor.ServiceLayer.ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.Instance.SubProcessViewPageWithParentProcessLink;

        /// <summary>
        /// Any entity may be removed from these folders, and any entity may be added.
        /// </summary>
        public override bool CanRemoveEntity(TorveNor.ServiceLayer.AbstractFolderEntity folderEntity)
        {
            return true;
        }

        public override bool CanAddEntity(TorveNor.ServiceLayer.AbstractFolderEntity folderEntity)
        {
            return true;
        }

        /// <summary>
        /// The behavior can't be removed from a folder, and users can't assign it.
        /// </summary>
        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }

        /// <summary>
        /// The folder can't be a root folder. It appears in browse view and is left out of the tree
        /// view.
        /// </summary>
        public override bool? CanBeRootFolder()
        {
            return false;
        }

        public override bool? ShowBrowseView()
        {
            return true;
        }

        public override bool? ShowInTreeView()
        {
            return false;
        }

        /// <summary>
        /// Reports that state changes are recorded for these folders.
        /// </summary>
        public override bool RecordStateChange
        {
            get { return true; }
        }

        /// <summary>
        /// Adds nothing to the base handling of state changes.
        /// </summary>
        public override void OnStateChange(TorveNor.ServiceLayer.Services.Folder.Folder f, string oldState, string newState)
        {
            base.OnStateChange(f, oldState, newState);
        }

        /// <summary>
        /// ProcessTypeName wins when it is set. Otherwise the nested data's type name is passed
        /// through StringUtils.SplitCamelCaseString and " (Process Data)" is appended. Without
        /// either value, or when the extension data isn't FlowTrackingFolderData, the name is
        /// "Process Data".
        /// </summary>
        public override string GetFolderShortTypeName(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            if ((f.ExtensionData as FlowTrackingFolderData)?.ProcessTypeName != null)
            {
                return (f.ExtensionData as FlowTrackingFolderData)?.ProcessTypeName;
            }
            else
            {
                Type extensionType = (f.ExtensionData as FlowTrackingFolderData)?.ExtensionData?.GetType();
                if (extensionType != null)
                {
                    return StringUtils.SplitCamelCaseString(extensionType.Name) + " (Process Data)";
                }
                return "Process Data";
            }
        }

        /// <summary>
        /// The folder service uses this type for the extension data these folders carry.
        /// </summary>
        public override Type GetFolderExtensionDataType()
        {
            return typeof(TorveNor.Design.Flow.Service.Execution.FlowTrackingFolderData);
        }

        /// <summary>
        /// Permissions come from the containing folder rather than being set on each folder.
        /// </summary>
        public override TorveNor.ServiceLayer.Services.Folder.FolderPermissionBehavior PermissionBehavior
        {
            get { return TorveNor.ServiceLayer.Services.Folder.FolderPermissionBehavior.InheritPermissions; }
        }

        /// <summary>
        /// Starts from the base pages, adds one default process page, an optional custom page and
        /// the designer pages for the nested data type, then renames the legacy "Folder View" page.
        /// </summary>
        public override TorveNor.ServiceLayer.Services.Folder.ViewPageData[] GetViewPages(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            List<TorveNor.ServiceLayer.Services.Folder.ViewPageData> vps = new List<TorveNor.ServiceLayer.Services.Folder.ViewPageData>(base.GetViewPages(folder));
            // True when any folder directly inside this one uses this same behavior, compared by
            // the behavior type's full name.
            bool isSubProcess = folder.GetEntitiesOfType<TorveNor.ServiceLayer.Services.Folder.Folder>()
                .Any(f => f.FolderBehaviorType == typeof(FlowTrackingFolderBehavior).FullName);

            //add parent link if this process has a folder which is a PubProcess
            TorveNor.ServiceLayer.Services.Folder.Folder parentFolder = null;
            // The parent is loaded only if the current account has CanUse on it. Otherwise
            // parentFolder stays null, and the variant without a parent-process link is chosen
            // below.
            if (TorveNor.Utilities.FolderPermissionHelper.VerifyAccountPermission(folder.EntityFolderID,
                    ServiceLayer.Utilities.UserContextHolder.GetCurrent().GetAccount(), TorveNor.ServiceLayer.Services.Folder.FolderPermission.CanUse))
            {
                parentFolder = TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.GetByID(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folder.EntityFolderID);
            }

            // Two booleans pick one of four settings pages. With tracking children and a tracking
            // parent it is SubProcessViewPageWithParentProcessLink; with tracking children only,
            // SubProcessViewPage; with a tracking parent only,
            // ProcessViewPageWithParentProcessLink; otherwise ProcessViewPage. Each uses
            // ProcessViewPageName, order 10 and the same three display types.
            if (isSubProcess)
            {
                if (parentFolder != null && parentFolder.FolderBehaviorType == typeof(FlowTrackingFolderBehavior).FullName)
                {
                    vps.Add(new TorveNor.ServiceLayer.Services.Folder.SilverlightPortalPage(
                        DefaultProcessViewPageName,
                        10,
                        null,
                        DefaultSubProcessViewPageWithParentProcessLink,
                        new TorveNor.ServiceLayer.Services.Folder.DisplayType[] { TorveNor.ServiceLayer.Services.Folder.DisplayType.Silverlight, TorveNor.ServiceLayer.Services.Folder.DisplayType.Html, TorveNor.ServiceLayer.Services.Folder.DisplayType.HtmlWithSilverlight }));
                }
                else
                {
                    vps.Add(new TorveNor.ServiceLayer.Services.Folder.SilverlightPortalPage(
                        DefaultProcessViewPageName,
                        10,
                        null,
                        DefaultSubProcessViewPage,
                        new TorveNor.ServiceLayer.Services.Folder.DisplayType[] { TorveNor.ServiceLayer.Services.Folder.DisplayType.Silverlight, TorveNor.ServiceLayer.Services.Folder.DisplayType.Html, TorveNor.ServiceLayer.Services.Folder.DisplayType.HtmlWithSilverlight }));
                }
            }
            else
            {
                if (parentFolder != null && parentFolder.FolderBehaviorType == typeof(FlowTrackingFolderBehavior).FullName)
                {
                    vps.Add(new TorveNor.ServiceLayer.Services.Folder.SilverlightPortalPage(
                        DefaultProcessViewPageName,
                        10,
                        null,
                        DefaultProcessViewPageWithParentProcessLink,
                        new TorveNor.ServiceLayer.Services.Folder.DisplayType[] { TorveNor.ServiceLayer.Services.Folder.DisplayType.Silverlight, TorveNor.ServiceLayer.Services.Folder.DisplayType.Html, TorveNor.ServiceLayer.Services.Folder.DisplayType.HtmlWithSilverlight }));
                }
                else
                {
                    vps.Add(new TorveNor.ServiceLayer.Services.Folder.SilverlightPortalPage(
                        DefaultProcessViewPageName,
                        10,
                        null,
                        DefaultProcessViewPage,
                        new TorveNor.ServiceLayer.Services.Folder.DisplayType[] { TorveNor.ServiceLayer.Services.Folder.DisplayType.Silverlight, TorveNor.ServiceLayer.Services.Folder.DisplayType.Html, TorveNor.ServiceLayer.Services.Folder.DisplayType.HtmlWithSilverlight }));
                }
            }

            if (folder.ExtensionData is FlowTrackingFolderData pfd)
            {
                if (!string.IsNullOrEmpty(pfd.ViewPageId))
                {
                    // A folder-specific page from ViewPageId is added with order -1, below the
                    // default's 10. Its name falls back to "Custom Process View".
                    vps.Add(new TorveNor.ServiceLayer.Services.Folder.SilverlightPortalPage(pfd.ViewPageName ?? "Custom Process View",
                                        -1, null, pfd.ViewPageId,
                                        new TorveNor.ServiceLayer.Services.Folder.DisplayType[] { TorveNor.ServiceLayer.Services.Folder.DisplayType.Silverlight, TorveNor.ServiceLayer.Services.Folder.DisplayType.Html, TorveNor.ServiceLayer.Services.Folder.DisplayType.HtmlWithSilverlight }));
                }

                if (pfd.ExtensionData != null)
                {
                    Type extType = pfd.ExtensionData.GetType();

                    string extensionFullName = extType.FullName;

                    // DefaultDynamicViewPages is shared across folders and keyed by the nested
                    // type's full name. The first request builds the entry and every later request
                    // reuses it, so pages created afterwards in designer folders don't appear
                    // while the entry stays cached.
                    if (TorveNor.ServiceLayer.Services.Folder.DefaultFolderBehavior.DefaultDynamicViewPages[extensionFullName] == null)
                    {
                        List<TorveNor.ServiceLayer.Services.Folder.ViewPageData> viewPageDatas = new List<TorveNor.ServiceLayer.Services.Folder.ViewPageData>();

                        // Every designer folder linked to this type name contributes pages. For
                        // each non-empty id, EnsurePageData is called for each Page configuration
                        // in the folder, and then each PageData entity found there becomes a view
                        // page.
                        string[] ssIds = this.GetExtensionTypeDesignerFolderIds(extensionFullName);
                        if (ssIds != null)
                        {
                            foreach (string ssId in ssIds)
                            {
                                if (!string.IsNullOrEmpty(ssId))
                                {
                                    TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration[] ers = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance.FindConfigurationsInFolder(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), ssId,
                                        TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Page);
                                    if (ers != null)
                                    {
                                        foreach (TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration er in ers)
                                        {
                                            EntityActionsFolderBehavior.EnsurePageData(ssId, er);
                                        }
                                    }

                                    foreach (TorveNor.ServiceLayer.Services.Folder.PageData data in TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<TorveNor.ServiceLayer.Services.Folder.PageData>(ssId))
                                    {
                                        // Each page copies name, id, storage id, order and display
                                        // types. Note that MaximumResolutionThreshold takes
                                        // DisplayIfResolutionLessThan and
                                        // MinimumResolutionThreshold takes
                                        // DisplayIfResolutionGreaterThan.
                                        TorveNor.ServiceLayer.Services.Folder.SilverlightPortalPage vp = new TorveNor.ServiceLayer.Services.Folder.SilverlightPortalPage();
                                        vp.ViewPageName = data.EntityName;
                                        vp.ViewPageID = data.PageDataID;
                                        vp.ConfigurationStorageID = data.ConfigurationStorageID;
                                        vp.Order = data.Order;
                                        vp.DisplayType = data.GetDisplayTypes();
                                        vp.MaximumResolutionThreshold = data.DisplayIfResolutionLessThan;
                                        vp.MinimumResolutionThreshold = data.DisplayIfResolutionGreaterThan;
                                        viewPageDatas.Add(vp);
                                    }
                                }
                            }
                        }

                        // The entry is stored even when it is empty. A type with no designer
                        // folders therefore caches an empty array, and the query isn't repeated
                        // for it.
                        TorveNor.ServiceLayer.Services.Folder.DefaultFolderBehavior.DefaultDynamicViewPages[extensionFullName] = viewPageDatas.ToArray();
                    }
                    vps.AddRange(TorveNor.ServiceLayer.Services.Folder.DefaultFolderBehavior.DefaultDynamicViewPages[extensionFullName]);
                }
            }

            //Folder View is the old name
            var folderViewVps = vps.FirstOrDefault(vpd => vpd.ViewPageName == "Folder View");
            // Only the first page named exactly "Folder View" is renamed to "Process Data View".
            // Any later ones keep the old name.
            if (folderViewVps != null)
            {
                folderViewVps.ViewPageName = "Process Data View";
            }
            return vps.ToArray();
        }

        /// <summary>
        /// The default page is whatever the base behavior chooses.
        /// </summary>
        public override string GetDefaultPageName(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            return base.GetDefaultPageName(folder);
        }

        /// <summary>
        /// The base pairs come first, followed by fixed process fields and then the nested data's
        /// properties. The same list feeds GetFolderText for the studio data-names action.
        /// </summary>
        public override ServiceLayer.Services.ContextData.DataPair[] GetAdditionalFolderViewData(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            var dataPairList = new List<ServiceLayer.Services.ContextData.DataPair>();
            var defaultDataPairs = base.GetAdditionalFolderViewData(f);
            if (defaultDataPairs != null)
            {
                dataPairList.AddRange(defaultDataPairs);
            }
            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("ProcessName", f.EntityName));
            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("ProcessDescription", f.EntityDescription));

            // The invariant culture fixes the text format as MM/dd/yyyy HH:mm:ss, whatever the
            // server's locale.
            string dtStr = f.CreatedOnDate.ToString(System.Globalization.CultureInfo.InvariantCulture);
            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("CreatedOn", dtStr));
            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("CreatedBy", f.CreatedBy));
            // "Created" combines the two values above as "<CreatedBy> on <date>". "Modified" below
            // is built the same way.
            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("Created", $"{f.CreatedBy} on {dtStr}"));

            dtStr = f.ModifiedDate.ToString(System.Globalization.CultureInfo.InvariantCulture);
            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("ModifiedOn", dtStr));
            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("ModifiedBy", f.ModifiedBy));
            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("Modified", $"{f.ModifiedBy} on {dtStr}"));


            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("ProcessState", f.State));
            // CurrentTime is taken when the data is built, not when a page renders it.
            dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("CurrentTime", Utilities.DateUtilities.Now()));
            if (f.ExtensionData is FlowTrackingFolderData folderData)
            {
                dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("ProcessID", folderData.FlowRunId));

                // Elapsed time runs from creation to EndTime when it is set, otherwise to now. For
                // example, created at 10:00 and ended at 12:30 gives a 2:30 span passed to
                // GetTimeSpanString.
                var timeSpan = folderData.EndTime == null ? Utilities.DateUtilities.Now().Subtract(f.CreatedOnDate) : folderData.EndTime.Value.Subtract(f.CreatedOnDate);
                dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("ProcessTime", TorveNor.Utilities.DateUtilities.GetTimeSpanString(timeSpan)));

                dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("PercentageComplete", folderData.PercentComplete));
                dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("AnticipatedFlowEndTime", folderData.AnticipatedFlowEndTime));
                dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("ExpectedStates", folderData.ExpectedStates));
                dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair("FlowId", folderData.FlowId));
                if (folderData.ExtensionData != null)
                {
                    // Every public property of the nested data that carries [DataMember] is added
                    // under its own property name. A getter that throws skips only that property.
                    // A name that matches a fixed entry, such as ProcessState, adds a second pair
                    // with the same name.
                    foreach (PropertyInfo pi in folderData.ExtensionData.GetType().GetProperties())
                    {
                        DataMemberAttribute dma = pi.GetCustomAttribute(typeof(DataMemberAttribute)) as DataMemberAttribute;
                        if (dma != null)
                        {
                            try
                            {
                                dataPairList.Add(new ServiceLayer.Services.ContextData.DataPair(pi.Name, pi.GetValue(folderData.ExtensionData)));
                            }
                            catch (Exception e) { }
                        }
                    }
                }
            }

            return dataPairList.ToArray();
        }

        /// <summary>
        /// The folder view's context is built by ProcessViewData from the folder id alone.
        /// </summary>
        public override IContextProvider GetContext(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            return ProcessViewData.GetProcessViewContextProvider(folder.FolderID);
        }
        #endregion

    }
}
