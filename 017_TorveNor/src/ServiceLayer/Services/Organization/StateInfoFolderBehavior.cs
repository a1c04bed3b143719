/*
 * Folder behavior for a system folder that holds only StateInfo entities. It adds a create action
 * to the base actions when the current account has add permission, and the submitted form is saved
 * through StateInfoService.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Organization
{
    using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;

    /// <summary>
    /// System folder behavior for State Info entities: only State Info can be added, and users
    /// with add permission get an action to create a new State Info.
    /// </summary>
	public class StateInfoFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Unlike PersonFolderBehavior, this never consults the base rule, so the entity type
            // alone decides.
            return folderEntity is StateInfo;
        }
        public override BaseActionType[] GetFolderActions(Folder folder, 
            BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null base result is treated as empty.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(),folder.FolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);

            // Every bit of CanAdd must be present in the account's effective permission on this
            // folder.
            if (FolderPermission.CanAdd == (FolderPermission.CanAdd & permission))
            {
                // The new StateInfo is pre-bound to this folder's ID, so the saved entity belongs
                // to it.
                actions.Add(new EditObjectAction(typeof(StateInfo), "Create State Info", "Creates State Info", null, "State Info", new StateInfo() {EntityFolderID = folder.FolderID}, new SetValueDelegate(this.AddStateInfo))
                {
                    DisplayType = ActionDisplayType.Primary,
                    OkActionName = "SAVE",
                    CancelActionName = null
                });
            }

            return actions.ToArray();
        }
        private void AddStateInfo(AbstractUserContext usercontext, object obj)
        {
            // The cast yields null for a null argument, which the check then skips; any other type
            // throws InvalidCastException.
            StateInfo stateInfo = (StateInfo) obj;
            if ( stateInfo != null)
            {
                StateInfoService.Instance.Save(usercontext,stateInfo);
            }
        }
    }
}
