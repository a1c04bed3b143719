/*
 * Folder behavior for component folders in a designer project. Users cannot set or unset it but
 * can rename it and change its description, and it inherits permissions. Its actions are, in
 * order: add a sub-folder with the same behavior, the proposed actions, the designer actions, then
 * register a method step. It accepts whatever the designer project folder accepts, plus
 * sub-folders with component or designer project behavior, and throws on any other folder.
 */
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServerManagement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Utilities
{
    class ComponentsFolder : DesignerProjectFolder, ISystemFolderBehavior, IFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanChangeNameAndDescription()
        {
            return true;
        }

        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The sub-folder action gives the new folder the ComponentsFolder behavior, and its
            // refresh scope updates both the tree and the owning folder.
            List<BaseActionType> toRet = new List<BaseActionType>()
            {
                new AddSubFolderWithBehavior(typeof(ComponentsFolder).FullName, "Add New SubFolder", "adds a new subfolder", null) { RefreshScope = ActionRefreshScope.TreeAndOwningFolder },

            };
            // A null proposedActions is treated as an empty array, so AddRange does not fail.
            toRet.AddRange(proposedActions ?? new BaseActionType[0]);
            toRet.AddRange(GetDesignerActions(folder, types));
            toRet.Add(new RegisterMethodInvokeStepAction(folder.FolderID, "Register Method Step", "Registers a new Invoke Method Step", "Register", "Add Register Method as Invoke Step"));

            var account = UserContextHolder.GetCurrent().GetAccount();
            bool isSystemAdmin = account.GetUserRights<PortalAdministratorModuleRight>() != null;
            var permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, account.AccountID);

            return toRet.ToArray();
        }

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
            {
                throw new ArgumentNullException("folderEntity");
            }
            // Only folders that the base refuses are checked here; every other entity reaches the
            // final return true. A folder with DesignerProjectFolder behavior is accepted, and one
            // with any other behavior raises a LoggedException instead of returning false.
            if (!base.CanAddEntity(folderEntity) && folderEntity is Folder)
            {
                if ((folderEntity as Folder).FolderBehaviorType == typeof(ComponentsFolder).FullName
                    || (folderEntity as Folder).FolderBehaviorType == typeof(DesignerProjectFolder).FullName)
                {
                    return true;
                }
                else
                {
                    throw new LoggedException("could not add entity " + folderEntity);
                }
            }
            return true;
        }
    }
}
