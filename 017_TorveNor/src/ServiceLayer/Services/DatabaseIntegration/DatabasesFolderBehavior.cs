/*
 * Folder behavior for the folder that holds database connection folders. It inherits permissions,
 * cannot be unset, may appear as recent, and cannot be a root folder. GetFolderActions adds a
 * "Create Connection" flow action to the base actions for the current user. Administrators always
 * get it; other users need all of these: the database-integration license, connection-creation
 * rights, the portal administrator right, and CanAdd permission on this folder. CanAddEntity
 * rejects history folders. It accepts subfolders whose behavior type resolves exactly to
 * DatabaseFolderBehavior, and it accepts access-right entities; it logs a warning for other
 * behavior types or ones that cannot be resolved.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.LicensingCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    class DatabasesFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        public override BaseActionType[] GetFolderActions(Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // A null result from the base is treated as no actions, so the list below can always
            // be added to.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // The account is read once from the current user context and used in all the checks
            // below.
            Account account = UserContextHolder.GetCurrent().GetAccount();

            // static, named GUID for system flow to create resource connection
            if (account.IsAdministrator() ||
                LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.IntegrateWithDatabase) &&
                DatabaseIntegrationService.CanUserCreateConnection(UserContextHolder.GetCurrent()) &&
                account.GetUserRights<PortalAdministratorModuleRight>() != null &&
                FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, account, FolderPermission.CanAdd))
            {
                // The empty DataPair array passes no context data to the flow.
                actions.Add(new RunFlowWithDataAction("Create Connection", "Create Connection", "", "b502c56c-fa1f-11e4-bf14-d850e6bbcdbe", new ServiceLayer.Services.ContextData.DataPair[0], false)
                {
                    RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                    DisplayType = ActionDisplayType.Primary //Use primary so it's right next to the add button
                });
            }


            return actions.ToArray();
        }

        /// <summary>
        /// One log instance per behavior object, used for the warnings in CanAddEntity.
        /// </summary>
        Log log = new Log("Database");
        public DatabasesFolderBehavior()
        {
        }

        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Checked first, so a history folder is rejected whatever its behavior type.
            if (folderEntity.IsHistoryFolder())
                return false;
            if (folderEntity is Services.Folder.Folder && (folderEntity as Services.Folder.Folder).FolderBehaviorType != null)
            {
                string folderTypename = (folderEntity as Services.Folder.Folder).FolderBehaviorType;
                if (!String.IsNullOrWhiteSpace(folderTypename))
                {
                    // The resolved type is compared by exact equality, so a subclass of
                    // DatabaseFolderBehavior does not match and falls to the warning branch.
                    Type type = TypeUtilities.FindTypeByFullName(folderTypename, true);
                    if (type == null)
                    {
                        // An unresolved type is only logged, and the entity then goes on to the
                        // access-right check.
                        log.Warn(String.Format("folderBehavior '{0}' is not loaded", folderTypename));
                    }
                    else if (type == typeof(DatabaseFolderBehavior))
                    {
                        return true;
                    }
                    else
                    {
                        log.Warn(String.Format("folderBehavior '{0}' must be of type DatabaseFolderBehavior to be added under Flow Management/DataBases/", folderTypename));
                    }
                }
            }
            // Access-right entities are accepted whether or not they are folders.
            if (folderEntity is AbstractFolderAccessRight)
            {
                return true;
            }
            return false;
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns an explicit false rather than null, so the folder is never offered as a root
        /// folder.
        /// </summary>
        public override bool? CanBeRootFolder()
        {
            return false;
        }
    }
}
