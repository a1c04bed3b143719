/*
 * Folder behavior for a system folder that holds cache definitions; it inherits permissions, can
 * be recent and cannot be unset. Its action list adds one Add action for each concrete public
 * BaseCache type to the base actions. Those actions go only to portal administrators or to
 * accounts with edit rights on the folder. As content it accepts only history folders, access
 * rights, caches and element registrations.
 */
using TorveNor.Data.Caching.Interface;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using static TorveNor.Utilities.Extenders;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Administration;

namespace TorveNor.ServiceLayer.Utilities
{
    internal class CacheFolder : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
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
            List<BaseActionType> actions = new List<BaseActionType>();
            actions.AddRange(base.GetFolderActions(folder, proposedActions, types));

            var account = UserContextHolder.GetCurrent().GetAccount();
            bool isSystemAdmin = account.GetUserRights<PortalAdministratorModuleRight>() != null;
            // The effective permission is looked up with a SystemUserContext. The test passes when
            // every CanEdit bit is present, whatever other bits are set.
            var permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, account.AccountID);
            if (isSystemAdmin || (int)FolderPermission.CanEdit == ((int)permission & (int)FolderPermission.CanEdit))
            {
                // Abstract cache types are skipped, since an Add action cannot create an instance
                // of them.
                var types1 = TypeUtilities.FindAllPublicTypes(typeof(BaseCache));
                foreach (var cacheType in types1)
                {
                    if (!cacheType.IsAbstract)
                    {
                        actions.Add(new AddEntityAction(cacheType, cacheType.Name, "Adds new cache definition", "Add", "Add Cache") { DisplayType = ActionDisplayType.Primary });
                    }
                }
            }
            return actions.ToArray();
        }

        /// <summary>
        /// A null entity throws. Any entity type outside the listed ones is refused with false.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity == null)
            {
                throw new ArgumentNullException("folderEntity");
            }
            if (folderEntity.IsHistoryFolder())
            {
                return true;
            }
            else if (folderEntity is AbstractFolderAccessRight || folderEntity is BaseCache || folderEntity is ElementRegistration)
            {
                return true;
            }
            return false;
        }


        public override bool CanBeUnset()
        {
            return false;
        }
    }
}
