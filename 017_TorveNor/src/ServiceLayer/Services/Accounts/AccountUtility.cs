/*
 * Static helpers for loading accounts and checking what a user context may do. Loads share one
 * ORM<Account> instance and exclude deleted rows without running checksums. Permission checks
 * combine account rights, group membership, the studio portal flag, global settings and folder
 * permissions; CanDesignWithFolderPermission composes CanDesign with HasPermissionToFolder, and
 * GetEmailAddresses builds on GetById.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public static class AccountUtility
    {
        static private ORM<Account> orm = new ORM<Account>();
        /// <summary>
        /// Checks if IEnumerable contains a specific account
        /// </summary>
        /// <param name="accounts">IEnumberable to check in</param>
        /// <param name="account">Account to check if in IEnumberable</param>
        public static bool HasAccount(this IEnumerable<Account> accounts, Account account)
        {
            // Matches by AccountID through object.Equals, so distinct instances with the same ID
            // match and two null IDs also count as equal.
            return accounts.Any(a => object.Equals(a.AccountID, account.AccountID));
        }

        /// <summary>
        /// Gets an account from the database using the account ID
        /// </summary>
        /// <returns>The account that matches the ID or null</returns>
        public static Account GetById(string accountId, bool throwIfNotFound = true)
        {
            // Null and empty IDs are both rejected before any fetch, each as
            // ArgumentNullException.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException("accountId");
            }
            Account acc = orm.Fetch(accountId, includeDeleted: false, runChecksum: false);
            // With throwIfNotFound false a missing or deleted account comes back as null;
            // otherwise the exception carries the requested ID.
            if (throwIfNotFound && acc == null)
            {
                throw new AccountNotFoundException()
                {
                    AccountID = accountId
                };
            }
            return acc;
        }

        /// <summary>
        /// Gets accounts from the database using IEnumerable of Ids
        /// </summary>
        /// <param name="ids">IEnumerable of account ids</param>
        /// <returns>The accounts that match the accountIds</returns>
        public static Account[] GetByIds(IEnumerable<string> ids)
        {
            if (ids == null)
            {
                throw new ArgumentNullException("ids");
            }
            return orm.Fetch(ids.ToArray<string>(), includeDeleted: false, runChecksum: false);
        }

        internal static string[] GetEmailAddresses(string[] accountIds)
        {
            List<string> toReturn = new List<string>();
            // Each ID goes through GetById with its default throw, so one unknown or empty ID
            // aborts the whole call; results keep the input order.
            foreach (string accountId in accountIds)
            {
                toReturn.Add(GetById(accountId).EmailAddress);
            }
            return toReturn.ToArray();
        }

        internal static bool HasAdminRights(AbstractUserContext userContext)
        {
            Account account = userContext.GetAccount();
            var hasAdminRights = account.GetUserRights<PortalAdministratorModuleRight>() != null;
            // Either the portal administrator module right or IsAdministrator is enough.
            return hasAdminRights || account.IsAdministrator();
        }

        internal static bool CanDesignWithFolderPermission(AbstractUserContext userContext, string folderId, FolderPermission permissionToCheck)
        {
            // The && short-circuits, so the folder permission lookup runs only when CanDesign
            // passes.
            return CanDesign(userContext) && HasPermissionToFolder(userContext, folderId, permissionToCheck);
        }

        internal static bool CanDesign(AbstractUserContext userContext)
        {
            // All three must hold: a studio portal context, access to the system Components
            // folder, and the deployment lock off in settings.
            return userContext.StudioPortal &&
                    FolderSecurityHelper.CanUseFolder(Folder.SystemFolder.Components) &&
                    !Settings.GetSettings().DeploymentLockEnabled;
        }

        internal static bool HasPermissionToFolder(AbstractUserContext userContext, string folderId, FolderPermission permissionToCheck)
        {
            // Effective permissions for the caller's account are computed under a system context
            // disposed after the lookup. HasFlag needs every bit of permissionToCheck, so two
            // flags ORed together pass only if both are granted.
            using (DisposableUserContext context = new DisposableUserContext(new SystemUserContext()))
            {
                FolderPermission folderPermissions = FolderService.GetAccountEffectivePermissionInternal(context, folderId, userContext.GetAccount().AccountID);

                return folderPermissions.HasFlag(permissionToCheck);
            }
        }

        internal static bool IsInDesignerOrAdminGroup(AbstractUserContext userContext)
        {
            // Matches on these literal group IDs, not on group names.
            return userContext.GetAccount().GetGroupsForCurrentAccount().Where(g => g.GroupId == "DESIGNERS GROUP" || g.GroupId == "ADMINISTRATORS GROUP").Count() > 0;
        }
    }
}
