/*
 * Supplies the actions offered on a To Do assignment: a confirmed Mark Complete and a link to the
 * folder of the underlying entity. It first resolves the current user's folder permission, then
 * adds each action only when its check passes. The assignment is kept in a field for the
 * completion callback, so an instance completes the assignment from its latest
 * GetAssignmentActions call. Completing records the user's email as CompletedBy, marks the
 * assignment completed and hidden, and saves it.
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
    public class ToDoAssignmentHandler : IAssignmentHandler
    {
        private Assignment assignment;

        public ToDoAssignmentHandler() { }
        #region IAssignmentHandler Members

        public BaseActionType[] GetAssignmentActions(AbstractUserContext userContext, Assignment assignment)
        {
            this.assignment = assignment;

            List<BaseActionType> actions = new List<BaseActionType>();
           
                   
            // resolve personal folder permissions
            FolderPermission pf = TorveNor.ServiceLayer.Services.Folder.FolderPermission.All; 
            // With no folder ID, the permission stays All and no lookup runs.
            if (assignment.EntityFolderID != null)
            {
                pf = TorveNor.ServiceLayer.Services.Folder.FolderService.GetAccountEffectivePermissionInternal(
                    new TorveNor.ServiceLayer.Utilities.SystemUserContext(),
                    assignment.EntityFolderID,
                    userContext.GetAccount().AccountID);
            }
            
            // only add the complete action if the user can edit the underlying entity or is assigned
            if ((pf & FolderPermission.CanEdit) == FolderPermission.CanEdit ||
               AssignmentService.Instance.IsAccountEffectivelyAssignedTo(userContext, userContext.GetAccount().AccountID, assignment.AssignmentId))
            {
                
                // The callback runs only after the user confirms, and it uses the assignment
                // stored above.
                actions.Add(
                     new YesNoAction(
                      "Mark Complete",
                       "Marks the To Do assignment complete",
                        new InvokeServiceMethod(CompleteAssignment),
                        "Mark Complete",
                        "Mark the To Do assignment complete") { RefreshScope = ActionRefreshScope.OwningFolder, RequiresLeaseCheck = true });
                
            }
            // Any exception while building the open action is swallowed and that action is simply
            // left out, while Mark Complete is still returned. For example, if the folder lookup
            // returns null, reading EntityName fails.
            try
            {
                if ((pf & FolderPermission.CanView) == FolderPermission.CanView)
                {
                    // The label puts the assignment's entity name in brackets before the folder's
                    // name, for example Open [Report] Finance.
                    actions.Add(
                        new NavigateToFolderAction(
                            "Open [" + assignment.EntityName + "] " + TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.GetByID(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), assignment.EntityFolderID).EntityName,
                            "Goes to the parent folder",
                            null,
                            assignment.EntityFolderID) { RefreshScope = ActionRefreshScope.None, AllowGroupActions = false });
                }
            }
            catch
            {
            }

            return actions.ToArray();
        }


        /// <summary>
        /// entityid is ignored; the saved assignment is the one stored by the last
        /// GetAssignmentActions call.
        /// </summary>
        private void CompleteAssignment(AbstractUserContext usercontext, string entityid)
        {
            this.assignment.Completed = true;
            // Records who completed the assignment as the email address of the account acting in
            // usercontext.
            this.assignment.CompletedBy = usercontext.GetAccount().EmailAddress;
            this.assignment.Hidden = true;
            AssignmentService.Instance.Save(usercontext, assignment);
        }


        public string GetEntityShortName(Assignment assignment)
        {
            return "To Do Assignment";
        }
        #endregion
    }
}
