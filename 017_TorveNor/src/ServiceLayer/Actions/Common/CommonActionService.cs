using System.Collections.Generic;
using System.Linq;
using System;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Service;
using TorveNor.Utilities.AOP;


namespace TorveNor.ServiceLayer.Actions.Common {
    /// <summary>
    /// The only instance state is the log field. Every method works from its arguments, the current
    /// user context and the other services, so nothing else is shared between calls on one
    /// instance.
    /// </summary>
    [LogCallStart]
    [LogCallEnd]
    [LogBeforeMethod]
    [LogAfterMethod]
    [RegisterUser]
    [RecordReplay]
    [HoldEvents]
    [ExcludeFromFlowStepFactory]
    [AutoRegisterService("CommonActionService", typeof(ICommonActionService))]
    public class CommonActionService : AuthenticatedService, ICommonActionService {
        /// <summary>
        /// Used only by DoAction, to record entities that were skipped during multi-entity runs and
        /// to trace each one that is processed.
        /// </summary>
        readonly Log log = new Log(typeof(CommonActionService));

        public CommonActionService() {
        }

        /// <summary>
        /// Resolves the service through ServicesHolder.GetService and hands it a factory that
        /// constructs a new CommonActionService; when that factory runs is up to the holder.
        /// </summary>
        public static ICommonActionService Instance {
            get { 
                return ServicesHolder.GetService<ICommonActionService>(() => new CommonActionService()); 
            }
        }

        /// <summary>
        /// Asks FolderService for the global actions of the requested types and turns each one into
        /// its ActionHeader with GetHeaderData. A null answer becomes an empty array, so callers
        /// never get null. Unlike GetActionHeadersForAnyEntity, no portal flag or folder permission
        /// filtering is applied here.
        /// </summary>
        public ActionHeader[] GetGlobalActionHeaders(AbstractUserContext userContext, EntityActionType[] actionTypes) {
            BaseActionType[] result = FolderService.Instance.GetGlobalActions(userContext, actionTypes);
            if (result == null) return new ActionHeader[0];
            return result.Select(ac => ac.GetHeaderData()).ToArray();
        }

        /// <summary>
        /// Builds headers for one entity's actions in three stages: fetch them from FolderService
        /// (null gives an empty array), drop actions flagged HideInUserPortal when the context is
        /// not the studio portal, then drop NavigateToFolderAction entries whose target folder the
        /// current account cannot open. Example: with navigation actions N1 and N2 to folder F1, N3
        /// to folder F2 and a plain action P, an account that may open F2 but not F1 gets headers
        /// for N3 and P, in their original order.
        /// </summary>
        public ActionHeader[] GetActionHeadersForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string typeName, string entityID) {
            BaseActionType[] result = FolderService.Instance.GetActionsForAnyEntity(userContext, actionTypes, typeName, entityID);
            if (result == null) return new ActionHeader[0];

            // This filter runs before the folder checks, so hidden navigation actions never cost a
            // permission lookup.
            if (!userContext.StudioPortal) {
                result = result.Where(ac => ac.HideInUserPortal == false).ToArray();
            }

            List<BaseActionType> actionsToRemove = null;
            // This existence probe skips the grouping and permission work entirely when the list
            // has no navigation action.
            if (result.FirstOrDefault(a => a is NavigateToFolderAction) != null) {
                // we have to do some folder access checks.
                var groupedActions = result.OfType<NavigateToFolderAction>().GroupBy(n => n.FolderId);
                foreach (var navigateActionsInFolder in groupedActions) {
                    // Permission is computed for the account behind userContext, so two users can
                    // see different header lists for the same entity.
                    FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(userContext, navigateActionsInFolder.Key, userContext.GetAccount().AccountID);
                    // check for read permissoins.
                    if (!((permission & FolderPermission.CanOpen) == FolderPermission.CanOpen)) {
                        // The list is created only when the first folder fails the check. It stays
                        // null when all folders pass, which selects the unfiltered return below.
                        if (actionsToRemove == null) {
                            actionsToRemove = new List<BaseActionType>();
                        }
                        actionsToRemove.AddRange(navigateActionsInFolder.ToArray());
                    }
                }
            }

            // remove the actions that should be removed.
            if (actionsToRemove == null) {
                return result.Select(ac => ac.GetHeaderData()).ToArray();
            } else {
                // List.Contains scans the removal list once for each action, so the cost grows
                // with both counts. Surviving actions keep their order.
                return result.Where(a => !actionsToRemove.Contains(a)).Select(ac => ac.GetHeaderData()).ToArray();
            }
        }

        /// <summary>
        /// Only a null name is rejected here, so an empty name still goes to the lookup. The
        /// generic lookup asks for a GetStringAction, and a null result is turned into
        /// ActionNotFoundException carrying the id and the expected type. ProcessMultiTextAction
        /// depends on that exception, because DoAction logs it and moves on to the next entity.
        /// </summary>
        public void ProcessTextAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string text) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }

            GetStringAction getStringAction = ActionIdentifierHelper.GetActionByUniqueName<GetStringAction>(userContext, actionUniqueName);
            if (getStringAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetStringAction)));
            }

            // The entity ID and the text are passed through unchanged; any validation of them
            // happens inside the action.
            getStringAction.Process(userContext, entityID, text);
        }

        /// <summary>
        /// Same lookup-then-process shape, with an int value. Through ProcessMultiIntAction, a
        /// value of 5 reaches this method once per entity, always as the same 5.
        /// </summary>
        public void ProcessIntAction(AbstractUserContext userContext, string actionUniqueName, string entityID, int value) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetIntAction getIntAction = ActionIdentifierHelper.GetActionByUniqueName<GetIntAction>(userContext, actionUniqueName);
            if (getIntAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetIntAction)));
            }
            getIntAction.Process(userContext, entityID, value);
        }

        /// <summary>
        /// Decimal counterpart of the typed lookup pattern; the value is forwarded as given.
        /// </summary>
        public void ProcessDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityID, decimal value) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetDecimalAction getDecimalAction = ActionIdentifierHelper.GetActionByUniqueName<GetDecimalAction>(userContext, actionUniqueName);
            if (getDecimalAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetDecimalAction)));
            }
            getDecimalAction.Process(userContext, entityID, value);
        }


        /// <summary>
        /// Nullable counterpart: a null value is forwarded as null rather than turned into zero, so
        /// the action can tell "no value" from 0.
        /// </summary>
        public void ProcessNullableDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityID, decimal? value)
        {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetNullableDecimalAction getNullableDecimalAction = ActionIdentifierHelper.GetActionByUniqueName<GetNullableDecimalAction>(userContext, actionUniqueName);
            if (getNullableDecimalAction == null)
            {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetDecimalAction)));
            }
            getNullableDecimalAction.Process(userContext, entityID, value);
        }

        /// <summary>
        /// The DateTime is forwarded exactly as received; no Kind or time zone adjustment happens
        /// in this method.
        /// </summary>
        public void ProcessDateTimeAction(AbstractUserContext userContext, string actionUniqueName, string entityID, DateTime value) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetDateTimeAction getDateTimeAction = ActionIdentifierHelper.GetActionByUniqueName<GetDateTimeAction>(userContext, actionUniqueName);
            if (getDateTimeAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetDateTimeAction)));
            }
            getDateTimeAction.Process(userContext, entityID, value);
        }

        /// <summary>
        /// TimeSpan counterpart of the typed lookup pattern.
        /// </summary>
        public void ProcessTimespanAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TimeSpan value) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetTimeSpanAction getTimespanAction = ActionIdentifierHelper.GetActionByUniqueName<GetTimeSpanAction>(userContext, actionUniqueName);
            if (getTimespanAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetTimeSpanAction)));
            }
            getTimespanAction.Process(userContext, entityID, value);
        }

        /// <summary>
        /// Stores a file through a GetFileAction. Unlike ProcessTitleDescriptionAndFileAction, the
        /// FileData is passed as is, with no FileDataWithReferencePath conversion.
        /// </summary>
        public void ProcessFileAction(AbstractUserContext userContext, string actionUniqueName, string entityID, FileData value) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetFileAction getFileAction = ActionIdentifierHelper.GetActionByUniqueName<GetFileAction>(userContext, actionUniqueName);
            if (getFileAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetFileAction)));
            }
            getFileAction.Process(userContext, entityID, value);
        }

        /// <summary>
        /// Reads the file back through the same GetFileAction type used by ProcessFileAction, so
        /// the name must resolve to that type for both storing and fetching.
        /// </summary>
        public FileData FetchFileActionFile(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetFileAction getFileAction = ActionIdentifierHelper.GetActionByUniqueName<GetFileAction>(userContext, actionUniqueName);
            if (getFileAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetFileAction)));
            }
            return getFileAction.FetchFile(userContext, entityID);
        }

        /// <summary>
        /// Bool counterpart of the typed lookup pattern.
        /// </summary>
        public void ProcessBoolAction(AbstractUserContext userContext, string actionUniqueName, string entityID, bool value) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetBoolAction getBoolAction = ActionIdentifierHelper.GetActionByUniqueName<GetBoolAction>(userContext, actionUniqueName);
            if (getBoolAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetBoolAction)));
            }
            getBoolAction.Process(userContext, entityID, value);
        }

        /// <summary>
        /// Resolves a GetTitleAndDescriptionAction (held in a variable named getBoolAction) and
        /// hands it the combined title and description value.
        /// </summary>
        public void ProcessTitleAndDescriptionAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TitleAndDescription value) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetTitleAndDescriptionAction getBoolAction = ActionIdentifierHelper.GetActionByUniqueName<GetTitleAndDescriptionAction>(userContext, actionUniqueName);
            if (getBoolAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetTitleAndDescriptionAction)));
            }
            getBoolAction.Process(userContext, entityID, value);
        }


        /// <summary>
        /// value must be non-null, because value.File is read before anything else. A
        /// FileDataWithReferencePath is replaced in place by its ConvertToServerValue result before
        /// the name is checked or the action is found, so the caller's object is changed even if an
        /// exception follows. In ProcessMultiTitleDescriptionAndFileAction the same value object is
        /// shared, so later entities see the File the first call put there.
        /// </summary>
        public void ProcessTitleDescriptionAndFileAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TitleDescriptionAndFile value) {

            if (value.File is FileDataWithReferencePath) {
                //just upload as normal.
                value.File = (((FileDataWithReferencePath)value.File).ConvertToServerValue() as FileData);
            }
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetTitleDescriptionAndFileAction getBoolAction = ActionIdentifierHelper.GetActionByUniqueName<GetTitleDescriptionAndFileAction>(userContext, actionUniqueName);
            if (getBoolAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetTitleDescriptionAndFileAction)));
            }
            getBoolAction.Process(userContext, entityID, value);
        }

        /// <summary>
        /// Fetch counterpart for the title, description and file action. It resolves the same
        /// action type as ProcessTitleDescriptionAndFileAction and returns what FetchFile gives for
        /// the entity.
        /// </summary>
        public FileData FetchTitleDescriptionAndFileActionFile(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            GetTitleDescriptionAndFileAction getFileAction = ActionIdentifierHelper.GetActionByUniqueName<GetTitleDescriptionAndFileAction>(userContext, actionUniqueName);
            if (getFileAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(GetTitleDescriptionAndFileAction)));
            }
            return getFileAction.FetchFile(userContext, entityID);
        }

        /// <summary>
        /// SimpleAction carries no value; only the context and the entity ID reach Process.
        /// </summary>
        public void ProcessSimpleAction(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            SimpleAction simpleAction = ActionIdentifierHelper.GetActionByUniqueName<SimpleAction>(userContext, actionUniqueName);
            if (simpleAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(SimpleAction)));
            }
            simpleAction.Process(userContext, entityID);
        }

        /// <summary>
        /// Besides direct use, this is the per-entity step of ProcessMultiConfirmAction and
        /// ProcessMultiConfirmActionWithWarning, and therefore of CheckAndDeleteEntities.
        /// </summary>
        public void ProcessConfirmAction(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            ConfirmAction confirmAction = ActionIdentifierHelper.GetActionByUniqueName<ConfirmAction>(userContext, actionUniqueName);
            if (confirmAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(ConfirmAction)));
            }
            confirmAction.Process(userContext, entityID);
        }

        /// <summary>
        /// Confirmation that also carries a bool answer, forwarded to the action's Process.
        /// </summary>
        public void ProcessConfirmWithBoolAnswerAction(AbstractUserContext userContext, string actionUniqueName, string entityID, bool value) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            ConfirmWithBoolAnswerAction confirmAction = ActionIdentifierHelper.GetActionByUniqueName<ConfirmWithBoolAnswerAction>(userContext, actionUniqueName);
            if (confirmAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(ConfirmWithBoolAnswerAction)));
            }
            confirmAction.Process(userContext, entityID, value);
        }

        /// <summary>
        /// Approve and Reject both resolve an ApproveRejectAction by the same name. They differ
        /// only in whether Approve or Reject receives the text.
        /// </summary>
        public void ProcessApproveAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string text) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            ApproveRejectAction approveAction = ActionIdentifierHelper.GetActionByUniqueName<ApproveRejectAction>(userContext, actionUniqueName);
            if (approveAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(ApproveRejectAction)));
            }
            approveAction.Approve(userContext, entityID, text);
        }

        /// <summary>
        /// Rejecting counterpart of ProcessApproveAction.
        /// </summary>
        public void ProcessRejectAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string text) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            ApproveRejectAction approveAction = ActionIdentifierHelper.GetActionByUniqueName<ApproveRejectAction>(userContext, actionUniqueName);
            if (approveAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(ApproveRejectAction)));
            }
            approveAction.Reject(userContext, entityID, text);
        }

        /// <summary>
        /// Forwards the id of the single chosen option to the MakeSelectionAction.
        /// </summary>
        public void ProcessMakeSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string idOfSelection) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            MakeSelectionAction makeSelectionAction = ActionIdentifierHelper.GetActionByUniqueName<MakeSelectionAction>(userContext, actionUniqueName);
            if (makeSelectionAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(MakeSelectionAction)));
            }
            makeSelectionAction.Process(userContext, entityID, idOfSelection);
        }

        /// <summary>
        /// Applies the option picked from a search. The candidates come from
        /// SearchMakeSelectionSearchActionItems on the same action name.
        /// </summary>
        public void ProcessMakeSelectionSearchAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string idOfSelection) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            MakeSelectionSearchAction makeSelectionSearchAction = ActionIdentifierHelper.GetActionByUniqueName<MakeSelectionSearchAction>(userContext, actionUniqueName);
            if (makeSelectionSearchAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(MakeSelectionSearchAction)));
            }
            makeSelectionSearchAction.Process(userContext, entityID, idOfSelection);
        }

        /// <summary>
        /// Each search call resolves the action again and returns what its Search produces for the
        /// text. No results are kept between calls in this class.
        /// </summary>
        public ActionSelectionItem[] SearchMakeSelectionSearchActionItems(AbstractUserContext userContext, string actionUniqueName, string entityID, string searchText) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            MakeSelectionSearchAction makeSelectionSearchAction = ActionIdentifierHelper.GetActionByUniqueName<MakeSelectionSearchAction>(userContext, actionUniqueName);
            if (makeSelectionSearchAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(MakeSelectionSearchAction)));
            }
            return makeSelectionSearchAction.Search(userContext, entityID, searchText);
        }

        /// <summary>
        /// The whole array of chosen ids is handed to the action in one Process call.
        /// </summary>
        public void ProcessMakeMultiSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string[] idsOfSelection) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            MakeMultiSelectionAction makeSelectionAction = ActionIdentifierHelper.GetActionByUniqueName<MakeMultiSelectionAction>(userContext, actionUniqueName);
            if (makeSelectionAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(MakeMultiSelectionAction)));
            }
            makeSelectionAction.Process(userContext, entityID, idsOfSelection);
        }

        /// <summary>
        /// The list is forwarded as given; how it replaces or merges existing items is decided by
        /// the EditListAction.
        /// </summary>
        public void ProcessEditListAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string[] list) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            EditListAction updateListAction = ActionIdentifierHelper.GetActionByUniqueName<EditListAction>(userContext, actionUniqueName);
            if (updateListAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(EditListAction)));
            }
            updateListAction.Process(userContext, entityID, list);
        }

        /// <summary>
        /// The single-entity download goes through the ProcessMultiple overload that takes one
        /// entity ID, and returns its FileData.
        /// </summary>
        public FileData ProcessDownloadFileAction(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            DownloadFileAction downFileAction = ActionIdentifierHelper.GetActionByUniqueName<DownloadFileAction>(userContext, actionUniqueName);
            if (downFileAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(DownloadFileAction)));
            }
            return downFileAction.ProcessMultiple(userContext, entityID);
        }

        /// <summary>
        /// Same DownloadFileAction lookup, but the action returns a FileReference from
        /// ProcessFileReference instead of file content.
        /// </summary>
        public FileReference ProcessDownloadFileActionForFileReference(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            DownloadFileAction downFileAction = ActionIdentifierHelper.GetActionByUniqueName<DownloadFileAction>(userContext, actionUniqueName);
            if (downFileAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(DownloadFileAction)));
            }
            return downFileAction.ProcessFileReference(userContext, entityID);
        }

        /// <summary>
        /// Resolves the DownloadFileAction once by the given name and passes the whole entity array
        /// in one ProcessMultiple call, unlike the other multi methods, which loop through
        /// DoMultiAction. The ActionUniqueName inside each EntityAction plays no part in the lookup
        /// here.
        /// </summary>
        public FileData ProcessDownloadFileMultipleAction(AbstractUserContext userContext, string actionUniqueName, EntityAction[] entities)
        {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            DownloadFileAction downFileAction = ActionIdentifierHelper.GetActionByUniqueName<DownloadFileAction>(userContext, actionUniqueName);
            if (downFileAction == null)
            {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(DownloadFileAction)));
            }
            return downFileAction.ProcessMultiple(userContext, entities);
        }

        /// <summary>
        /// Tries two action types for one name, DisplayMethodReturnAction first and then
        /// DisplayHtmlTextAction, and returns the first non-null result's Process output. Only when
        /// both lookups return null is ActionNotFoundException thrown, and its message names the
        /// first type.
        /// </summary>
        public string ProcessDisplayMethodReturnAction(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            DisplayMethodReturnAction displayAction = ActionIdentifierHelper.GetActionByUniqueName<DisplayMethodReturnAction>(userContext, actionUniqueName);
            if (displayAction != null) return displayAction.Process(userContext, entityID);

            DisplayHtmlTextAction displayHtmlTextAction = ActionIdentifierHelper.GetActionByUniqueName<DisplayHtmlTextAction>(userContext, actionUniqueName);
            if (displayHtmlTextAction != null) return displayHtmlTextAction.Process(userContext, entityID);

            throw new ActionNotFoundException(string.Format("Could not find action with id {0} of type {1}", actionUniqueName, typeof(DisplayMethodReturnAction)));
        }

        /// <summary>
        /// The context ID comes from the EditObjectAction using the caller's context; no entity is
        /// involved.
        /// </summary>
        public string RegisterEditObjectActionContextID(AbstractUserContext userContext, string actionUniqueName) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            EditObjectAction action = ActionIdentifierHelper.GetActionByUniqueName<EditObjectAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(EditObjectAction)));
            }
            return action.GetContextID(userContext);
        }

        /// <summary>
        /// Gets the render model from the MergeEditorAction with the isSwitch flag, then stamps the
        /// action's unique name onto it. The model must be non-null for that assignment.
        /// </summary>
        public MergeEditorModel RegisterMergeEditorsObjectActionContextID(AbstractUserContext userContext, string actionUniqueName, bool isSwitch)
        {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            MergeEditorAction action = ActionIdentifierHelper.GetActionByUniqueName<MergeEditorAction>(userContext, actionUniqueName);
            if (action == null)
            {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(MergeEditorAction)));
            }
            MergeEditorModel model = action.GetModelToRenderControl(userContext, isSwitch);
            model.MergeEditActionUniqueName = actionUniqueName;
            return model;
        }

        /// <summary>
        /// Here the context ID is derived from the entity ID alone; userContext is used only for
        /// the action lookup.
        /// </summary>
        public string RegisterEditEntityActionContextID(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            EditEntityAction action = ActionIdentifierHelper.GetActionByUniqueName<EditEntityAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(EditEntityAction)));
            }
            return action.GetContextID(entityID);
        }

        /// <summary>
        /// For adding, the context ID is derived from the target folder's ID, because no entity
        /// exists yet.
        /// </summary>
        public string RegisterAddEntityActionContextID(AbstractUserContext userContext, string actionUniqueName, string entityFolderID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            AddEntityAction action = ActionIdentifierHelper.GetActionByUniqueName<AddEntityAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(AddEntityAction)));
            }
            return action.GetContextID(entityFolderID);
        }

        /// <summary>
        /// EditProviderAction builds its context ID without any arguments.
        /// </summary>
        public string RegisterEditProviderActionContextID(AbstractUserContext userContext, string actionUniqueName) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            EditProviderAction action = ActionIdentifierHelper.GetActionByUniqueName<EditProviderAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(EditProviderAction)));
            }
            return action.GetContextID();
        }

        /// <summary>
        /// The action receives only the entity ID; the caller's context is used just to find it.
        /// DeleteMultiEntityAction calls this once for each entity.
        /// </summary>
        public void DeleteEntityAction(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            DeleteEntityAction action = ActionIdentifierHelper.GetActionByUniqueName<DeleteEntityAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(DeleteEntityAction)));
            }
            action.DeleteEntity(entityID);
        }

        /// <summary>
        /// Hands the FolderEntityData picked in a browse or search to the
        /// FolderEntityBrowseSearchAction for the given entity.
        /// </summary>
        public void PickEntity(AbstractUserContext userContext, string actionUniqueName, string entityID, FolderEntityData data) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            FolderEntityBrowseSearchAction folderBrowse = ActionIdentifierHelper.GetActionByUniqueName<FolderEntityBrowseSearchAction>(userContext, actionUniqueName);
            if (folderBrowse == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(FolderEntityBrowseSearchAction)));
            }
            folderBrowse.Process(userContext, entityID, data);
        }

        /// <summary>
        /// Returns the action's ResultData when it is already set; otherwise it computes data with
        /// GetEntityData for the entity ID. The computed value is not stored back here, so while
        /// ResultData stays null every call computes again.
        /// </summary>
        public ResultData GetEntityBrowseData(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            EntityBrowseAction entityBrowseAction = ActionIdentifierHelper.GetActionByUniqueName<EntityBrowseAction>(userContext, actionUniqueName);
            if (entityBrowseAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(EntityBrowseAction)));
            }
            if (entityBrowseAction.ResultData == null) {
                return entityBrowseAction.GetEntityData(userContext, entityID);
            } else {
                return entityBrowseAction.ResultData;
            }
        }

        /// <summary>
        /// Resolves a ConfirmGoToFolderAction and processes it for the entity; no value is passed.
        /// </summary>
        public void ProcessConfirmGoToFolderAction(AbstractUserContext userContext, string actionUniqueName, string entityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            ConfirmGoToFolderAction action = ActionIdentifierHelper.GetActionByUniqueName<ConfirmGoToFolderAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(ConfirmGoToFolderAction)));
            }
            action.Process(userContext, entityID);
        }

        /// <summary>
        /// Passes the chosen folder ID to a SelectFolderAction for the entity.
        /// </summary>
        public void PickFolder(AbstractUserContext userContext, string actionUniqueName, string entityID, string folderID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            SelectFolderAction action = ActionIdentifierHelper.GetActionByUniqueName<SelectFolderAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(SelectFolderAction)));
            }
            action.Process(userContext, entityID, folderID);
        }

        /// <summary>
        /// Same shape as PickFolder, but resolves a FolderBrowseSearchAction.
        /// </summary>
        public void PickFolderByBehaviorType(AbstractUserContext userContext, string actionUniqueName, string entityID, string folderID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            FolderBrowseSearchAction action = ActionIdentifierHelper.GetActionByUniqueName<FolderBrowseSearchAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(FolderBrowseSearchAction)));
            }
            action.Process(userContext, entityID, folderID);
        }

        /// <summary>
        /// Every entity is given the same folderID, while each uses the action name carried in its
        /// own EntityAction.
        /// </summary>
        public void MultiPickFolderByBehaviorType(AbstractUserContext userContext, EntityAction[] entities, string folderID) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.PickFolderByBehaviorType(userContext, entity.ActionUniqueName, entity.EntityId, folderID);
            });
        }

        /// <summary>
        /// The full accounts array goes to the SelectAccountsAction in one call.
        /// </summary>
        public void PickAccounts(AbstractUserContext userContext, string actionUniqueName, string entityID, TorveNor.ServiceLayer.Services.Accounts.Account[] accounts) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            SelectAccountsAction action = ActionIdentifierHelper.GetActionByUniqueName<SelectAccountsAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(SelectAccountsAction)));
            }
            action.Process(userContext, entityID, accounts);
        }

        /// <summary>
        /// The full groups array goes to the SelectGroupsAction in one call.
        /// </summary>
        public void PickGroups(AbstractUserContext userContext, string actionUniqueName, string entityID, TorveNor.ServiceLayer.Services.Accounts.Group[] groups) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            SelectGroupsAction action = ActionIdentifierHelper.GetActionByUniqueName<SelectGroupsAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(SelectGroupsAction)));
            }
            action.Process(userContext, entityID, groups);
        }

        /// <summary>
        /// The key and value pairs describing the new order are forwarded unchanged to the
        /// ReorderItemAction.
        /// </summary>
        public void ReorderItems(AbstractUserContext userContext, string actionUniqueName, string entityID, ReorderItemKeyValuePair[] reorderItemKeyValuePairs) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            ReorderItemAction reorderAction = ActionIdentifierHelper.GetActionByUniqueName<ReorderItemAction>(userContext, actionUniqueName);
            if (reorderAction == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(ReorderItemAction)));
            }
            reorderAction.Process(userContext, entityID, reorderItemKeyValuePairs);
        }

        /// <summary>
        /// The same reorder pairs array is applied to each entity in turn.
        /// </summary>
        public void MultiReorderItems(AbstractUserContext userContext, EntityAction[] entities, ReorderItemKeyValuePair[] reorderItemKeyValuePairs) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ReorderItems(userContext, entity.ActionUniqueName, entity.EntityId, reorderItemKeyValuePairs);
            });
        }

        /// <summary>
        /// Lease records are keyed by the action's unique name. If none exists, a LeasedAction
        /// holding the current account's EntityName is stored and string.Empty is returned;
        /// otherwise the existing record is left as it is and its LeasedBy is returned. Example:
        /// account A leasing "x" gets string.Empty and a new record; account B then leasing "x"
        /// gets A's entity name, and so would A on a second call.
        /// </summary>
        public string TryLease(AbstractUserContext userContext, string actionUniqueName) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            ORM<LeasedAction> ormLease = new ORM<LeasedAction>();
            if (!ormLease.Exists(actionUniqueName, false, false)) {
                ormLease.Store(new LeasedAction(actionUniqueName, userContext.GetAccount().EntityName));
                return string.Empty;
            } else {
                return ormLease.Fetch(actionUniqueName, false, false).LeasedBy;
            }
        }

        /// <summary>
        /// Deletes the lease record for the name when one exists, whoever holds it; userContext is
        /// not read. A name with no record is a no-op.
        /// </summary>
        public void BreakLease(AbstractUserContext userContext, string actionUniqueName) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            ORM<LeasedAction> ormLease = new ORM<LeasedAction>();
            if (ormLease.Exists(actionUniqueName, false, false)) {
                ormLease.Delete(actionUniqueName);
            }
        }

        /// <summary>
        /// Both the name and the email are required. The name is HTML-decoded before the lookup, so
        /// "a&amp;amp;b" is resolved as "a&amp;b"; no other method here decodes names. No entity ID
        /// is involved: the action gets only the context and the email.
        /// </summary>
        public void SendPortalUrl(AbstractUserContext userContext, string actionUniqueName, SimpleEmail email) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            if (email == null) { throw new ArgumentNullException("email"); }

            actionUniqueName = System.Web.HttpUtility.HtmlDecode(actionUniqueName);
            SendPortalUrlAction action = ActionIdentifierHelper.GetActionByUniqueName<SendPortalUrlAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(SendPortalUrlAction)));
            }
            action.Process(userContext, email);
        }

        /// <summary>
        /// Passes the entity ID and the email to the action's ProcessEmailSentAction.
        /// </summary>
        public void ProcessSendEmailAction(AbstractUserContext userContext, string actionUniqueName, string entityId, SimpleEmail email) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            if (email == null) { throw new ArgumentNullException("email"); }

            SendEmailAction action = ActionIdentifierHelper.GetActionByUniqueName<SendEmailAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(SendEmailAction)));
            }

            action.ProcessEmailSentAction(userContext, entityId, email);
        }


        /// <summary>
        /// First step of the form title flow: it creates a context ID that a later SetFormsTitle or
        /// MultiSetFormsTitle call must pass back.
        /// </summary>
        public string RegisterSetFormsTitleActionContextID(AbstractUserContext userContext, string actionUniqueName) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }

            SetFormsTitleAction action = ActionIdentifierHelper.GetActionByUniqueName<SetFormsTitleAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(EditObjectAction)));
            }
            return action.CreateContextId();
        }

        /// <summary>
        /// After processing, the context ID is given to the action's UnRegisterContext, so this
        /// method consumes the ID for one entity. MultiSetFormsTitle covers applying one context to
        /// many entities.
        /// </summary>
        public void SetFormsTitle(AbstractUserContext userContext, string actionUniqueName, string entityID, string contextId) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            SetFormsTitleAction action = ActionIdentifierHelper.GetActionByUniqueName<SetFormsTitleAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(SetFormsTitleAction)));
            }
            action.Process(userContext, entityID, contextId);
            action.UnRegisterContext(contextId);
        }

        /// <summary>
        /// Repeats the lookup inline instead of calling SetFormsTitle, because SetFormsTitle calls
        /// UnRegisterContext after each entity. Here the context stays registered for the whole
        /// loop and is unregistered once afterwards.
        /// </summary>
        public void MultiSetFormsTitle(AbstractUserContext userContext, EntityAction[] entities, string contextId) {
            this.DoMultiAction(entities, (entityAction) =>
            {
                if (entityAction.ActionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
                SetFormsTitleAction action = ActionIdentifierHelper.GetActionByUniqueName<SetFormsTitleAction>(userContext, entityAction.ActionUniqueName);
                if (action == null) {
                    throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", entityAction.ActionUniqueName, typeof(SetFormsTitleAction)));
                }
                action.Process(userContext, entityAction.EntityId, contextId);
            });
            // This is reached only when DoMultiAction finishes without an exception escaping the
            // loop.
            ContextProviderRegistration.UnregisterProvider(contextId);
        }

        /// <summary>
        /// IsNullOrEmpty means an empty name is rejected too, still with ArgumentNullException. It
        /// returns the action's validation issues for the proposed name and placement and creates
        /// nothing.
        /// </summary>
        public ValidationIssue[] GetCreateFolderActionIssues(AbstractUserContext userContext, string actionUniqueName, string folderName, bool addAtRoot) {
            if (string.IsNullOrEmpty(actionUniqueName)) { throw new ArgumentNullException("actionUniqueName"); }

            CreateFolderAction action = ActionIdentifierHelper.GetActionByUniqueName<CreateFolderAction>(userContext, actionUniqueName);
            return action.GetValidationIssues(folderName, addAtRoot);
        }

        /// <summary>
        /// Both the action name and the folder name must be non-empty. This method does not call
        /// GetCreateFolderActionIssues, so callers wanting validation call that first.
        /// </summary>
        public void ProcessCreateFolderAction(AbstractUserContext userContext, string actionUniqueName, string folderName, bool addAtRoot, bool createDesignerFolder){
            if (string.IsNullOrEmpty(actionUniqueName)) { throw new ArgumentNullException("actionUniqueName"); }
            if (string.IsNullOrEmpty(folderName)) { throw new ArgumentNullException("folderName"); }

            CreateFolderAction action = ActionIdentifierHelper.GetActionByUniqueName<CreateFolderAction>(userContext, actionUniqueName);
            action.Process(folderName, addAtRoot, createDesignerFolder);
        }

        

        /// <summary>
        /// Runs one entity's step for the multi methods. It first checks with the untyped lookup
        /// and UserContextHolder.GetCurrent(), not a passed-in context, that some action has the
        /// name; if none does, it logs a warning and returns without running the step. An
        /// ActionNotFoundException thrown by the step, such as the typed lookup returning null, is
        /// logged and swallowed. Any other exception propagates to the caller.
        /// </summary>
        private void DoAction(EntityAction entityAction, Action<EntityAction> action) {
            if (ActionIdentifierHelper.GetActionByUniqueName(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), entityAction.ActionUniqueName) == null) {
                log.Warn("could not find action with name {0} when procesing multiple items", entityAction.ActionUniqueName);
                return;
            }
            log.Debug("processing action '{0}' for entity '{1}'", entityAction.ActionUniqueName, entityAction.EntityId);
            try {
                action(entityAction);
            } catch (ActionNotFoundException ex) {
                log.Warn("could not find action with name {0} when procesing multiple items {1}", entityAction.ActionUniqueName, ex.ToString());
            }
        }

        /// <summary>
        /// Processes entities in array order. The array must be non-null, and an empty one does
        /// nothing. Example: for [e1, e2, e3] where e2's name is unknown, e2 is logged and skipped
        /// while e1 and e3 run. If e2 instead threw some other exception, e1 would stay processed
        /// and e3 would never run.
        /// </summary>
        private void DoMultiAction(EntityAction[] entities, Action<EntityAction> action) {
            foreach (EntityAction each in entities) {
                DoAction(each, action);
            }
        }

        /// <summary>
        /// Like DoMultiAction, but it catches every exception escaping DoAction, records its
        /// message and goes on. Example: e1 succeeds, e2 throws "locked", e3 throws "in use"; e1
        /// stays done, and one BusinessRuleException follows whose message is "locked" and "in use"
        /// joined by Environment.NewLine. Entities skipped as not found add no message.
        /// </summary>
        private void DoMultiDeleteAction(EntityAction[] entities, Action<EntityAction> action) {
            List<string> errors = new List<string>();
            foreach (EntityAction each in entities) {
                try {
                    DoAction(each, action);
                } catch (Exception ex) {
                    errors.Add(ex.Message);
                }
            }
            // Thrown only after every entity has been tried, so the successes are not rolled back
            // here.
            if (errors.Count > 0) {
                throw new BusinessRuleException(string.Join(Environment.NewLine, errors));
            }
        }

        /// <summary>
        /// The same text is applied to each entity, each through its own action name.
        /// </summary>
        public void ProcessMultiTextAction(AbstractUserContext userContext, EntityAction[] entities, string text) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessTextAction(userContext, entity.ActionUniqueName, entity.EntityId, text);
            });
        }

        /// <summary>
        /// Per-entity loop over ProcessIntAction with one shared value.
        /// </summary>
        public void ProcessMultiIntAction(AbstractUserContext userContext, EntityAction[] entities, int value) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessIntAction(userContext, entity.ActionUniqueName, entity.EntityId, value);
            });
        }

        /// <summary>
        /// Per-entity loop over ProcessDecimalAction with one shared value.
        /// </summary>
        public void ProcessMultiDecimalAction(AbstractUserContext userContext, EntityAction[] entities, decimal value) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessDecimalAction(userContext, entity.ActionUniqueName, entity.EntityId, value);
            });
        }

        /// <summary>
        /// A null value is shared by all entities just like a number would be.
        /// </summary>
        public void ProcessMultiNullableDecimalAction(AbstractUserContext userContext, EntityAction[] entities, decimal? value)
        {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessNullableDecimalAction(userContext, entity.ActionUniqueName, entity.EntityId, value);
            });
        }

        /// <summary>
        /// Per-entity loop over ProcessDateTimeAction with one shared value.
        /// </summary>
        public void ProcessMultiDateTimeAction(AbstractUserContext userContext, EntityAction[] entities, DateTime value) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessDateTimeAction(userContext, entity.ActionUniqueName, entity.EntityId, value);
            });
        }

        /// <summary>
        /// Per-entity loop over ProcessTimespanAction with one shared value.
        /// </summary>
        public void ProcessMultiTimespanAction(AbstractUserContext userContext, EntityAction[] entities, TimeSpan value) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessTimespanAction(userContext, entity.ActionUniqueName, entity.EntityId, value);
            });
        }

        /// <summary>
        /// The same FileData instance is handed to each entity's action.
        /// </summary>
        public void ProcessMultiFileAction(AbstractUserContext userContext, EntityAction[] entities, FileData value) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessFileAction(userContext, entity.ActionUniqueName, entity.EntityId, value);
            });
        }

        /// <summary>
        /// Per-entity loop over ProcessBoolAction with one shared value.
        /// </summary>
        public void ProcessMultiBoolAction(AbstractUserContext userContext, EntityAction[] entities, bool value) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessBoolAction(userContext, entity.ActionUniqueName, entity.EntityId, value);
            });
        }

        /// <summary>
        /// The same TitleAndDescription instance is handed to each entity's action.
        /// </summary>
        public void ProcessMultiTitleAndDescriptionAction(AbstractUserContext userContext, EntityAction[] entities, TitleAndDescription value) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessTitleAndDescriptionAction(userContext, entity.ActionUniqueName, entity.EntityId, value);
            });
        }
        /// <summary>
        /// Per-entity loop over ProcessSimpleAction; no value is involved.
        /// </summary>
        public void ProcessMultiSimpleAction(AbstractUserContext userContext, EntityAction[] entities) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessSimpleAction(userContext, entity.ActionUniqueName, entity.EntityId);
            });
        }

        /// <summary>
        /// Uses DoMultiAction, so the first failure other than a missing action stops the remaining
        /// entities.
        /// </summary>
        public void ProcessMultiConfirmAction(AbstractUserContext userContext, EntityAction[] entities) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessConfirmAction(userContext, entity.ActionUniqueName, entity.EntityId);
            });
        }

        /// <summary>
        /// Same per-entity step as ProcessMultiConfirmAction, but run through DoMultiDeleteAction:
        /// failures do not stop later entities and are reported together afterwards.
        /// CheckAndDeleteEntities relies on this variant.
        /// </summary>
        public void ProcessMultiConfirmActionWithWarning(AbstractUserContext userContext, EntityAction[] entities) {
            this.DoMultiDeleteAction(entities, (entity) =>
            {
                this.ProcessConfirmAction(userContext, entity.ActionUniqueName, entity.EntityId);
            });
        }

        /// <summary>
        /// Every entity is approved with the same text.
        /// </summary>
        public void ProcessMultiApproveAction(AbstractUserContext userContext, EntityAction[] entities, string text) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessApproveAction(userContext, entity.ActionUniqueName, entity.EntityId, text);
            });
        }

        /// <summary>
        /// Every entity is rejected with the same text.
        /// </summary>
        public void ProcessMultiRejectAction(AbstractUserContext userContext, EntityAction[] entities, string text) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessRejectAction(userContext, entity.ActionUniqueName, entity.EntityId, text);
            });
        }

        /// <summary>
        /// One selection id is applied to each entity.
        /// </summary>
        public void ProcessMultiMakeSelectionAction(AbstractUserContext userContext, EntityAction[] entities, string idOfSelection) {
            DoMultiAction(entities, (entity) => {
                this.ProcessMakeSelectionAction(userContext, entity.ActionUniqueName, entity.EntityId, idOfSelection);
            });
        }

        /// <summary>
        /// One searched selection id is applied to each entity.
        /// </summary>
        public void ProcessMultiMakeSelectionSearchAction(AbstractUserContext userContext, EntityAction[] entities, string idOfSelection) {
            DoMultiAction(entities, (entity) => {
                this.ProcessMakeSelectionSearchAction(userContext, entity.ActionUniqueName, entity.EntityId, idOfSelection);
            });

        }

        /// <summary>
        /// The same array of selected ids is applied to each entity.
        /// </summary>
        public void ProcessMultiMakeMultiSelectionAction(AbstractUserContext userContext, EntityAction[] entities, string[] idsOfSelection) {
            DoMultiAction(entities, (entity) =>
            {
                this.ProcessMakeMultiSelectionAction(userContext, entity.ActionUniqueName, entity.EntityId, idsOfSelection);
            });
        }

        /// <summary>
        /// The same list is applied to each entity.
        /// </summary>
        public void ProcessMultiEditListAction(AbstractUserContext userContext, EntityAction[] entities, string[] list) {
            DoMultiAction(entities, (entity) =>
            {
                this.ProcessEditListAction(userContext, entity.ActionUniqueName, entity.EntityId, list);
            });
        }

        /// <summary>
        /// Uses DoMultiAction, so the first failure other than a missing action stops the run,
        /// unlike the collecting behaviour of ProcessMultiConfirmActionWithWarning.
        /// </summary>
        public void DeleteMultiEntityAction(AbstractUserContext userContext, EntityAction[] entities) {
            DoMultiAction(entities, (entity) =>
            {
                this.DeleteEntityAction(userContext, entity.ActionUniqueName, entity.EntityId);
            });
        }

        /// <summary>
        /// The same picked entity data is applied to each entity.
        /// </summary>
        public void MultiPickEntity(AbstractUserContext userContext, EntityAction[] entities, FolderEntityData data) {
            DoMultiAction(entities, (entity) =>
            {
                this.PickEntity(userContext, entity.ActionUniqueName, entity.EntityId, data);
            });
        }

        /// <summary>
        /// Per-entity loop over ProcessConfirmGoToFolderAction.
        /// </summary>
        public void ProcessMultiConfirmGoToFolderAction(AbstractUserContext userContext, EntityAction[] entities) {
            DoMultiAction(entities, (entity) =>
            {
                this.ProcessConfirmGoToFolderAction(userContext, entity.ActionUniqueName, entity.EntityId);
            });
        }

        /// <summary>
        /// The same folder ID is applied to each entity through SelectFolderAction.
        /// </summary>
        public void MultiPickFolder(AbstractUserContext userContext, EntityAction[] entities, string folderID) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.PickFolder(userContext, entity.ActionUniqueName, entity.EntityId, folderID);
            });
        }

        /// <summary>
        /// The same accounts array is applied to each entity.
        /// </summary>
        public void MultiPickAccounts(AbstractUserContext userContext, EntityAction[] entities, TorveNor.ServiceLayer.Services.Accounts.Account[] accounts) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.PickAccounts(userContext, entity.ActionUniqueName, entity.EntityId, accounts);
            });
        }

        /// <summary>
        /// The same groups array is applied to each entity.
        /// </summary>
        public void MultiPickGroups(AbstractUserContext userContext, EntityAction[] entities, TorveNor.ServiceLayer.Services.Accounts.Group[] groups) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.PickGroups(userContext, entity.ActionUniqueName, entity.EntityId, groups);
            });
        }

        /// <summary>
        /// Because ProcessTitleDescriptionAndFileAction may replace value.File in place, later
        /// entities receive the file as the first call left it.
        /// </summary>
        public void ProcessMultiTitleDescriptionAndFileAction(AbstractUserContext userContext, EntityAction[] entities, TitleDescriptionAndFile value) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.ProcessTitleDescriptionAndFileAction(userContext, entity.ActionUniqueName, entity.EntityId, value);
            });
        }

        /// <summary>
        /// The same email object is sent through each entity's SendEmailAction.
        /// </summary>
        public void ProcessMultiSendEmailAction(AbstractUserContext userContext, EntityAction[] entities, SimpleEmail email) {
            DoMultiAction(entities, (entity) =>
            {
                this.ProcessSendEmailAction(userContext, entity.ActionUniqueName, entity.EntityId, email);
            });
        }
        /// <summary>
        /// Passes the chosen entity's ID to a SelectEntityAction for the target entity.
        /// </summary>
        public void SelectEntityAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedEntityID) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            SelectEntityAction action = ActionIdentifierHelper.GetActionByUniqueName<SelectEntityAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(SelectEntityAction)));
            }
            action.Process(userContext, entityID, selectedEntityID);
        }

        /// <summary>
        /// The same selected entity ID is applied to each entity in the array.
        /// </summary>
        public void SelectEntitiesAction(AbstractUserContext userContext, EntityAction[] entities, string selectedEntityID) {
            this.DoMultiAction(entities, (entity) =>
            {
                this.SelectEntityAction(userContext, entity.ActionUniqueName, entity.EntityId, selectedEntityID);
            });
        }

        /// <summary>
        /// Passes the array of chosen entity IDs to a SelectMultipleEntityAction in one call.
        /// </summary>
        public void SelectMultipleEntitiesAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string[] selectedEntityIDs)
        {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            SelectMultipleEntityAction action = ActionIdentifierHelper.GetActionByUniqueName<SelectMultipleEntityAction>(userContext, actionUniqueName);
            if (action == null)
            {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(SelectEntityAction)));
            }
            action.Process(userContext, entityID, selectedEntityIDs);
        }

        /// <summary>
        /// Returns whatever flow instruction the RunFlowFromInstructionAction gives for the entity.
        /// </summary>
        public FlowExecutionStateInstruction ProcessRunFlowFromInstructionAction(AbstractUserContext userContext, string actionUniqueName, string entityId) {
            if (actionUniqueName == null) { throw new ArgumentNullException("actionUniqueName"); }
            RunFlowFromInstructionAction action = ActionIdentifierHelper.GetActionByUniqueName<RunFlowFromInstructionAction>(userContext, actionUniqueName);
            if (action == null) {
                throw new ActionNotFoundException(string.Format("could not find action with id {0} of type {1}", actionUniqueName, typeof(RunFlowFromInstructionAction)));
            }
            return action.GetFlowInstruction(userContext, entityId);
        }

        /// <summary>
        /// Forwarded to FolderService with the type filter and desiredCount unchanged.
        /// </summary>
        public EntitySearchReturn GetEntitiesForFolder(AbstractUserContext userContext, string folderid, EntityTypeInfo[] typeNames, int desiredCount) {
            return FolderService.Instance.GetEntitiesForFolder(userContext, folderid, typeNames, desiredCount);
        }

        /// <summary>
        /// Forwarded to FolderService, adding the element type filter to the folder and type
        /// arguments.
        /// </summary>
        public EntitySearchReturn GetElementRegistrationEntitiesForFolder(AbstractUserContext userContext, string folderid, EntityTypeInfo[] types, ElementType[] elementTypes, int desiredCount) {
            return FolderService.Instance.GetElementRegistrationEntitiesForFolder(userContext, folderid, types, elementTypes, desiredCount);
        }

        /// <summary>
        /// Takes no caller context: the lookup runs under a freshly created SystemUserContext, so
        /// the caller's own permissions play no part.
        /// </summary>
        public Group GetByGroupName(string groupName) {
            SystemUserContext systemContext = new SystemUserContext();
            return ServiceLayer.Services.Groups.GroupService.Instance.GetByGroupName(systemContext, groupName);
        }

        /// <summary>
        /// Like GetByGroupName, the account lookup by email runs under a new SystemUserContext.
        /// </summary>
        public Account GetByEmail(string emailAddress) {
            SystemUserContext systemContext = new SystemUserContext();
            return ServiceLayer.Services.Accounts.AccountService.Instance.GetByEmail(systemContext, emailAddress);
        }

        /// <summary>
        /// Every filter, including the nullable dates and the folder search type, is passed
        /// unchanged to FolderService.SearchEntities.
        /// </summary>
        public EntityHeaderData[] SearchEntities(AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType) {
            return Services.Folder.FolderService.Instance.SearchEntities(userContext, textToSearch, entityType, excludeHidden, searchDescription, createdBefore, createdAfter, createdByMe, lastUpdatedByMe, updatedAfter, notUpdatedAfter, tags, rootFolderId, folderSearchType);
        }

        /// <summary>
        /// Forwarded to ConfigurationStorageService with the search text and element types.
        /// </summary>
        public ElementRegistration[] SearchConfigurations(AbstractUserContext userContext, string searchText, ElementType[] attributes) {
            return ConfigurationStorageService.Instance.SearchConfigurations(userContext, searchText, attributes);
        }

        /// <summary>
        /// Forwarded to ConfigurationStorageService; the result may be null, which
        /// FindRootFoldersForTreeWithConfigForUser handles.
        /// </summary>
        public Folder[] FindRootFoldersWithConfigForUser(AbstractUserContext userContext, ElementType[] attributes) {
            return ConfigurationStorageService.Instance.FindRootFoldersWithConfigurations(userContext, attributes);
        }

        /// <summary>
        /// Wraps each root folder for tree display together with its HasSubFolders flag; a null
        /// list becomes an empty array.
        /// </summary>
        public FolderForTree[] FindRootFoldersForTreeWithConfigForUser(AbstractUserContext userContext, ElementType[] attributes) {
            var folders = this.FindRootFoldersWithConfigForUser(userContext, attributes);
            if (folders == null) return new FolderForTree[0];
            return folders.Select(f => new FolderForTree(f, f.HasSubFolders)).ToArray();
        }

        /// <summary>
        /// Forwarded to FolderService unchanged.
        /// </summary>
        public FolderForTree[] GetRootFoldersForTree(AbstractUserContext userContext) {
            return FolderService.Instance.GetMyRootFoldersForTree(userContext);
        }

        /// <summary>
        /// Forwarded to FolderService; GetFolderForTreeByID handles a null result.
        /// </summary>
        public Folder GetFolderByID(AbstractUserContext userContext, string id) {
            return FolderService.Instance.GetByID(userContext, id);
        }

        /// <summary>
        /// A folder that is not found gives null rather than an exception; otherwise it is wrapped
        /// with its HasSubFolders flag.
        /// </summary>
        public FolderForTree GetFolderForTreeByID(AbstractUserContext userContext, string id) {
            var folder = this.GetFolderByID(userContext, id);
            if (folder == null) {
                return null;
            }
            return new FolderForTree(folder, folder.HasSubFolders);
        }

        /// <summary>
        /// Forwarded to FolderService unchanged.
        /// </summary>
        public FolderForTree[] GetMyRecentFoldersForTree(AbstractUserContext userContext) {
            return FolderService.Instance.GetMyRecentFoldersForTree(userContext);
        }

        /// <summary>
        /// Forwarded to FolderService unchanged.
        /// </summary>
        public FolderForTree[] GetMyFavoritesForTree(AbstractUserContext userContext) {
            return FolderService.Instance.GetMyFavoritesForTree(userContext);
        }

        /// <summary>
        /// Forwarded to FolderService with the parent node's ID.
        /// </summary>
        public FolderForTree[] GetSubFoldersForTreeNode(AbstractUserContext userContext, string id) {
            return FolderService.Instance.GetSubFoldersForTree(userContext, id);
        }

        /// <summary>
        /// Forwarded to ConfigurationStorageService; the result may be null.
        /// </summary>
        public Folder[] FindSubFoldersWithConfigForUser(AbstractUserContext userContext, string folderID, ElementType[] attributes) {
            return ConfigurationStorageService.Instance.FindSubFoldersWithConfigurations(userContext, folderID, attributes);
        }


        /// <summary>
        /// Subfolder counterpart of FindRootFoldersForTreeWithConfigForUser: null becomes an empty
        /// array, and each folder is wrapped with its HasSubFolders flag.
        /// </summary>
        public FolderForTree[] FindSubFoldersForTreeWithConfigForUser(AbstractUserContext userContext, string folderID, ElementType[] attributes) {
            var folders = this.FindSubFoldersWithConfigForUser(userContext, folderID, attributes);
            if (folders == null) return new FolderForTree[0];
            return folders.Select(f => new FolderForTree(f, f.HasSubFolders)).ToArray();
        }

        /// <summary>
        /// Forwarded to FolderService with the folder ID.
        /// </summary>
        public EntityHeaderData[] GetAllEntities(AbstractUserContext userContext, string id) {
            return FolderService.Instance.GetAllEntities(userContext, id);
        }

        /// <summary>
        /// A null or empty array returns at once. Otherwise EntityActionSort orders the entities
        /// and reports errors. Any error aborts before a single entity is touched, with all
        /// messages joined into one BusinessRuleException. Without errors, the sorted entities run
        /// through ProcessMultiConfirmActionWithWarning, so failures there are also gathered and
        /// reported together.
        /// </summary>
        public void CheckAndDeleteEntities(AbstractUserContext userContext, EntityAction[] entities) {
            if (entities == null || entities.Length == 0) {
                return;
            } else {
                EntityActionSort entityActionSort = EntityActionSort.GetSortedEntityActions(entities);
                List<EntityAction> sortedEntityActions = entityActionSort.SortedEntityActions;
                List<string> errors = entityActionSort.Errors;
                if (errors.Count == 0) {
                    // The sorted list may be null or empty even without errors; then nothing is
                    // processed.
                    if (sortedEntityActions != null && sortedEntityActions.Count() > 0) {
                        this.ProcessMultiConfirmActionWithWarning(userContext, sortedEntityActions.ToArray());
                    }                    
                } else {
                    throw new BusinessRuleException(string.Join(Environment.NewLine, errors));
                }
            }
        }
    }
}
