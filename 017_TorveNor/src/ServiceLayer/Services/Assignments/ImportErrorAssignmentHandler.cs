/*
 * Supplies the actions offered on an import-error assignment: a link to open the error's folder
 * and a confirmed dismiss. GetAssignmentActions stores the assignment in a field so the dismiss
 * callback can act on it later. An instance therefore targets the assignment from its latest call.
 * Dismissing marks the assignment completed and hidden, saves it, then broadcasts a
 * RefreshStartupDialogEvent.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [Writable]
    public class ImportErrorAssignmentHandler : IAssignmentHandler
    {
        private Assignment assignment;

        public ImportErrorAssignmentHandler() { }
        #region IAssignmentHandler Members

        public BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment)
        {
            this.assignment = assignment;

            List<BaseActionType> actions = new List<BaseActionType>();

            // resolve personal folder permissions
            FolderPermission pf = TorveNor.ServiceLayer.Services.Folder.FolderPermission.All;
            // With no folder ID, the default All is kept and no permission lookup runs.
            if (assignment.EntityFolderID != null)
            {
                // The permission is resolved with a system context for the current user's account,
                // so the lookup reports that user's effective rights without being limited by the
                // caller's own context.
                pf = TorveNor.ServiceLayer.Services.Folder.FolderService.GetAccountEffectivePermissionInternal(
                    new SystemUserContext(),
                    assignment.EntityFolderID,
                    userContext.GetAccount().AccountID);
            }

            // only add the navigate action if the user can open the underlying entity
            if ((pf & FolderPermission.CanOpen) == FolderPermission.CanOpen)
            {
                actions.Add(
                    new NavigateToFolderAction(
                        "Open Error Details",
                        "Goes to the parent folder",
                        null,
                        assignment.EntityFolderID) { RefreshScope = ActionRefreshScope.None, AllowGroupActions = false, Order=1 });
            }
            // Dismiss is offered when the permission contains every CanEdit bit, or when the user
            // is effectively assigned to this assignment.
            if ((pf & FolderPermission.CanEdit) == FolderPermission.CanEdit ||
               AssignmentService.Instance.IsAccountEffectivelyAssignedTo(userContext, userContext.GetAccount().AccountID, assignment.AssignmentId))
            {
                // Order 2 places dismiss after the open action, which has Order 1; the user must
                // confirm before the callback runs.
                actions.Add(
                     new YesNoAction(
                      "Dismiss Error",
                       "Dismiss the error",
                        new InvokeServiceMethod(CompleteAssignment),
                        "Dismiss Error",
                        "Do you want to dismiss this error?") { RefreshScope = ActionRefreshScope.OwningFolder, RequiresLeaseCheck = true, Order=2 });
            }

            return actions.ToArray();
        }

        /// <summary>
        /// The signature matches InvokeServiceMethod. entityid is ignored and the assignment stored
        /// by GetAssignmentActions is used instead. The event ID passed equals
        /// RefreshStartupDialogEvent.ID.
        /// </summary>
        private void CompleteAssignment(AbstractUserContext usercontext, string entityid)
        {
            this.assignment.Completed = true;
            this.assignment.Hidden = true;
            AssignmentService.Instance.Save(usercontext, assignment);
            ClientEvents.ClientEventsService.SendEvent("RefreshStartupDialogEventID",  new RefreshStartupDialogEvent());
        }

        public string GetEntityShortName(Assignment assignment)
        {
            return "Import Error Assignment";
        }

        #endregion
    }
}
