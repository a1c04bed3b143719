/*
 * Limits a system folder to FlowConstant entities. For accounts whose effective permission on the
 * folder includes CanAdd, it adds a primary Create Constant action, whose save callback stores the
 * new constant through the ORM.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.SystemConstants
{
    /// <summary>
    /// The folder of the lookup lists and constants that flows read; holds only constants, and
    /// offers to create one to accounts that may add to it.
    /// </summary>
    public class FlowConstantsFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is FlowConstant;
        }

        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Copies the base actions into a list, treating a null result as none, so the create
            // action can be appended.
            List<BaseActionType> proposed = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // The permission is read under a system user context for the current account's ID, and
            // the CanAdd bits must all be set for the action to appear.
            if ((FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID) & FolderPermission.CanAdd)
                == FolderPermission.CanAdd)
            {
                // The new constant starts out assigned to this folder, and the dialog gets no
                // cancel action name.
                proposed.Add(new EditObjectAction(typeof(FlowConstant), "Create Constant", "Creates a lookup list or constant", null, "Constant", new FlowConstant { EntityFolderID = folder.FolderID }, AddFlowConstant) {
                    DisplayType = ActionDisplayType.Primary,
                    OkActionName = "SAVE",
                    CancelActionName = null
                });
            }
            return proposed.ToArray();
        }

        private void AddFlowConstant(AbstractUserContext usercontext, object obj)
        {
            FlowConstant constant = (FlowConstant)obj;
            // A null result is ignored instead of stored.
            if (constant != null)
            {
                new ORM<FlowConstant>().Store(constant);
            }
        }
    }
}
