/*
 * Works out what a folder grants to accounts and groups, and lists the accounts and groups that
 * hold access entries on a folder. Account lookups go from GetMyAccountEffectivePermission through
 * GetAccountEffectivePermissionInternal, which checks the inputs and the target account, to
 * ResolveAccountEffectivePermission, which applies special folders, the administrator shortcut and
 * the caller's own rights before reading the account's folder cross-reference. Group lookups
 * either walk up the parent chain while folders inherit, or read one folder's entry directly. Most
 * listing methods follow one pattern: null checks, a folder existence check, a CanAdministrate
 * check on the caller, then a query of access-right rows or cross-references. All reads go through
 * the shared static folderOrm, and diagnostics go to the shared log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.Folder;

public partial class FolderService : BaseEntityService<Folder>, IFolderService, IBaseEntityService<Folder>, IBaseEntityActivationService, IAuthenticatedService, IInitializableService, IInitializable
{
    /// <summary>
    /// Resolves for the caller's own account id, so the resolver takes the own-account path and
    /// only requires CanUse on the folder from the caller.
    /// </summary>
    public FolderPermission GetMyAccountEffectivePermission(AbstractUserContext userContext, string folderId)
    {
        return GetAccountEffectivePermissionInternal(userContext,folderId,userContext.GetAccount().AccountID);
    }

    public static FolderPermission GetAccountEffectivePermissionInternal(AbstractUserContext userContext, string folderId, string accountId)
    {
        //no folder id => everything is accessible
        if (folderId == null || String.IsNullOrWhiteSpace(folderId))
        {
            return FolderPermission.All;
        }

        if (userContext == null) throw new ArgumentNullException(nameof(userContext));
        if (accountId == null) throw new ArgumentNullException(nameof(accountId));

        // The caller's own account comes from the context without a database read; any other
        // account is loaded through the ORM.
        var isMyAccount = userContext.GetAccount().AccountID == accountId;
        var account = isMyAccount
            ? userContext.GetAccount()
            : (Account)folderOrm.Fetch(typeof(Account), accountId);

        // A logically deleted account is treated the same as a missing one.
        if (account == null || account.Deleted)
        {
            throw new AccountNotFoundException
            {
                AccountID = accountId
            };
        }

        // Only the id is passed on; the resolver loads and checks the account itself.
        return ResolveAccountEffectivePermission(userContext, folderId, accountId);
    }

    /// <summary>
    /// The order of steps decides the result: the two special folder ids return All without a
    /// fetch, a missing folder returns None with a warning rather than throwing, and the
    /// administrator test is made on the target account and returns All before any check of the
    /// caller's rights.
    /// </summary>
    private static FolderPermission ResolveAccountEffectivePermission(AbstractUserContext userContext, string folderId,
        string accountId)
    {
        if (folderId == "FavoritesFolder" || folderId == "RecentFolder") // these special folders are always available for everyone
        {
            return FolderPermission.All;
        }
        
        // This fetch runs before the account is loaded, so an unknown folder yields None even when
        // the account id is bad.
        var folder = (Folder) folderOrm.Fetch(folderId);
        if (folder == null)
        {
            log.Warn("folder {0} was not found", folderId);
            return FolderPermission.None;
        }

        var isMyAccount = userContext.GetAccount().AccountID == accountId;
        var account = isMyAccount
            ? userContext.GetAccount()
            : (Account)folderOrm.Fetch(typeof(Account), accountId);

        if (account == null || account.Deleted)
        {
            throw new AccountNotFoundException
            {
                AccountID = accountId
            };
        }

        if (account == null) throw new AccountNotFoundException{AccountID = accountId};

        // The caller's account is kept separately from the target account, because the permission
        // the caller must hold depends on whether the two are the same.
        var ourAccount = userContext.GetAccount();

        if (ourAccount == null) throw new LoggedException("account gotten from AbstractUserContext.GetAccount() is null");

        log.Debug($"enforcing security for account '{ourAccount.AccountID}' in folder '{folderId}'");

        // Administrator status of the account being resolved, not of the caller, short-circuits
        // everything below.
        var isAdministrator = account.IsAdministrator();

        if (isAdministrator)
        {
            return FolderPermission.All;
        }

        // Any FolderPermissionException raised inside this block, whether by the caller check or
        // by the cross-reference lookup, is turned into None; every other exception is wrapped in
        // a LoggedException.
        try
        {
            //enforce that your own account permissions allows you to check resolve this
            if (ourAccount.AccountID == accountId)
            {
                // Resolving your own access needs only CanUse on the folder; resolving someone
                // else's needs CanAdministrate.
                EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanUse);
            }
            else
            {
                EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);
            }

            // A missing cross-reference means the account has no entry for this folder and
            // resolves to None.
            var fxRef = GetAccountFolderXRef(accountId, folder);

            return fxRef == null ? FolderPermission.None : FolderPermissionHelper.GetPermission(fxRef);
        }
        catch (Exception e)
        {
            if (e is FolderPermissionException)
            {
                return FolderPermission.None;
            }

            throw new LoggedException("Could not resolve account permissions", e);
        }
    }

    /// <summary>
    /// Empty folder id yields All, empty group id is rejected, and an unknown folder throws instead
    /// of returning None. The result is the union of the group's entries on this folder and on each
    /// ancestor reached through inheritance.
    /// </summary>
    public FolderPermission GetGroupEffectivePermission(AbstractUserContext userContext, string folderId, string groupId)
    {
        if (String.IsNullOrEmpty(folderId))
        {
            return FolderPermission.All;
        }
        if (String.IsNullOrEmpty(groupId))
        {
            throw new ArgumentException("groupId cannot be null nor empty", "groupId");
        }

        var folder = (Folder)folderOrm.Fetch(folderId);
        if (folder == null)
        {
            throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", folderId)){FolderID = folderId};
        }

        var permission = FolderPermission.None;

        // remember that we want recursively up the folder heirarchy so that we can get the full permission set.
        var finished = false;
        // Example: folder C inherits from B, B inherits from A, A does not inherit; C grants
        // CanUse and A grants CanAdministrate, so the result is CanUse plus CanAdministrate. If B
        // did not inherit, the walk would stop after reading B and A's entry would be ignored.
        while (!finished)
        {
            // The access-right key combines the current folder id with the group id, so each level
            // needs its own query; logically deleted rows are filtered out.
            var access_rights_id = FolderPermissionHelper.MakeFolderAccessRightID(folder.FolderID, groupId);
            var thisQuery = folderOrm.RunQuery(
                new SimpleSelectStatement("group_folder_access_right",
                    new AndWhereSet(
                        new FieldWhereCondition("group_access_rights_id", QueryMatchType.Equals, access_rights_id) {FieldConverter = new KeyFieldConverter()}, LogicalDeleteHelper.GetDeletedWhere()),
                    new List<string>()));

            if (thisQuery != null && thisQuery.Tables.Count > 0 && thisQuery.Tables[0].Rows.Count > 0)
            {
                // Only the first returned row is read, and bits are OR-ed in, so a parent can add
                // permissions but never remove one found lower down.
                permission |= FolderPermissionHelper.GetPermission(thisQuery.Tables[0].Rows[0]);
            }

            // The current folder's row has already been counted when this is evaluated, so a
            // folder that does not inherit still contributes its own entry before the walk stops.
            finished = String.IsNullOrEmpty(folder.FolderID) || !folder.InheritPermissions || String.IsNullOrEmpty(folder.EntityFolderID);

            // if it's not finished, go up by one.
            if (!finished)
            {
                var newID = folder.EntityFolderID;
                // A dangling parent reference throws rather than returning the partial set
                // gathered so far.
                folder = (Folder)folderOrm.Fetch(newID);
                if (folder == null)
                {
                    throw new FolderNotFoundException(String.Format("parent folder '{0}' was not found", newID)){FolderID = newID};
                }
            }
        }

        return permission;
    }
    /// <summary>
    /// Reads only the group's direct entry on this folder, with no inheritance, and requires the
    /// caller to hold CanAdministrate there.
    /// </summary>
    public FolderPermission GetGroupPermission(AbstractUserContext userContext, string folderId, string groupId)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (groupId == null)
        {
            throw new ArgumentNullException("groupId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        //resolve group's permissions
        var id = FolderPermissionHelper.MakeFolderAccessRightID(folderId, groupId);
        log.Debug("fetching GroupFolderAccessRight entity '{0}'", id);
        GroupFolderAccessRight gfAccessRight;
        try
        {
            // Fetch failures are wrapped with the entity id; a null result is not an error and is
            // handled below.
            gfAccessRight = (GroupFolderAccessRight)folderOrm.Fetch(typeof(GroupFolderAccessRight), id);
        }
        catch (Exception e)
        {
            throw new LoggedException(string.Format("error fetching GroupFolderAccessRight entity '{0}'", id), e);
        }
            
        if (gfAccessRight == null)
        {
            log.Debug("GroupFolderAccessRight {0} was not found.", id);
            // No access-right entity for this folder and group means no permission at all.
            return FolderPermission.None;
        }

        log.Debug("GroupFolderAccessRight {0} exists. Parsing it.", id);
            
        return FolderPermissionHelper.GetPermission(gfAccessRight);
    }

    /// <summary>
    /// Accounts with a direct entry on this folder whose bits include every bit of the requested
    /// permission; ids come from GetAllUsersIDsWithAccess, which repeats the argument and caller
    /// checks.
    /// </summary>
    public Account[] GetAllUsersWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        // get users
        var users = GetAllUsersIDsWithAccess(userContext, folderId, permission);
        // A null id list is replaced with an empty array so the batch fetch always receives an
        // array.
        if (users == null)
        {
            users = new string[0];
        }

        return (TorveNor.ServiceLayer.Services.Accounts.Account[]) folderOrm.Fetch(typeof(TorveNor.ServiceLayer.Services.Accounts.Account), users);
    }

    /// <summary>
    /// Same as GetAllUsersWithAccess but driven by the account folder cross-references rather than
    /// the raw access-right rows.
    /// </summary>
    public Account[] GetAllEffectiveUsersWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        // get users
        var users = GetAllEffectiveUsersIDsWithAccess(userContext, folderId, permission);
        if (users == null)
        {
            users = new string[0];
        }

        return (Account[]) folderOrm.Fetch(typeof(Account), users);
    }

    /// <summary>
    /// Every account with a cross-reference on the folder, whatever its permission bits.
    /// </summary>
    public Account[] GetAllEffectiveUsers(AbstractUserContext userContext, string folderId)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        // get users
        var users = GetAllEffectiveUsersIDs(userContext, folderId);
        if (users == null)
        {
            users = new string[0];
        }

        return (Account[]) folderOrm.Fetch(typeof(Account), users);
    }

    /// <summary>
    /// Walks the folder's group access-right entities and keeps a group only when
    /// VerifyGroupPermission accepts it for the requested permission.
    /// </summary>
    public Group[] GetAllGroupsWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        var folder = (Folder)folderOrm.Fetch(folderId);
        var result = new List<Group>();
        foreach (var fg in folder.GetEntitiesOfType<GroupFolderAccessRight>())
        {
            if (FolderPermissionHelper.VerifyGroupPermission(folderId, fg.GroupValue, permission))
            {
                result.Add(fg.GroupValue);
            }
        }

        return result.ToArray();
    }
        
    /// <summary>
    /// Every group with an access-right entity on the folder, with no permission filter.
    /// </summary>
    public Group[] GetAllGroups(AbstractUserContext userContext, string folderId)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        var folder = (Folder)folderOrm.Fetch(folderId);
        var result = new List<Group>();
        foreach (var fg in folder.GetEntitiesOfType<GroupFolderAccessRight>())
        {
            result.Add(fg.GroupValue);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Accounts with a direct access-right row on this folder, loaded in one batch fetch from the
    /// ids returned by GetAllUsersIDs.
    /// </summary>
    public Account[] GetAllUsers(AbstractUserContext userContext, string folderId)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        // get users
        var users = GetAllUsersIDs(userContext, folderId);
        if (users == null)
        {
            users = new string[0];
        }

        return (Account[]) folderOrm.Fetch(typeof(Account), users);
    }

    /// <summary>
    /// Ids of accounts whose non-deleted access-right row on this folder covers the requested
    /// permission.
    /// </summary>
    public string[] GetAllUsersIDsWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        var result = new List<string>();

        // get users
        var users = folderOrm.RunQuery(
            new SimpleSelectStatement(
                "account_folder_access_right",
                new AndWhereSet(
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) {FieldConverter = new KeyFieldConverter()}, LogicalDeleteHelper.GetDeletedWhere()),
                new List<string>()));
        if (users != null && users.Tables.Count > 0)
        {
            foreach (DataRow r in users.Tables[0].Rows)
            {
                // The mask test requires every requested bit: a row with CanUse and
                // CanAdministrate matches a request for CanUse, but a row with only CanUse fails a
                // request for both, since the AND keeps just CanUse. Requesting None matches every
                // row. Rows without a user id are skipped.
                if ((FolderPermissionHelper.GetPermission(r) & permission) == permission && !r.IsNull(SP_PARAM_USER_ID))
                {
                    result.Add((string)r[SP_PARAM_USER_ID]);
                }
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Same filter as GetAllUsersIDsWithAccess, applied to the folder's account cross-references
    /// instead of raw rows.
    /// </summary>
    public string[] GetAllEffectiveUsersIDsWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        var result = new List<string>();

        // get users
        foreach (var accFolderXRef in GetAccountFolderXRefsForFolder(folderId))
        {
            // The same all-bits test: an entry is kept only when ANDing it with the request gives
            // back the request unchanged.
            if ((FolderPermissionHelper.GetPermission(accFolderXRef) & permission) == permission)
            {
                result.Add(accFolderXRef.AccountID);
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Lists the account id of every cross-reference on the folder, with no permission filter.
    /// </summary>
    public string[] GetAllEffectiveUsersIDs(AbstractUserContext userContext, string folderId)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        var result = new List<string>();

        // get users
        foreach (var accFolderXRef in GetAccountFolderXRefsForFolder(folderId))
        {
            result.Add(accFolderXRef.AccountID);
        }

        return result.ToArray();
    }

    /// <summary>
    /// The existence and CanAdministrate checks happen inside GetAllGroupsWithAccess; this method
    /// only reduces the groups to their ids.
    /// </summary>
    public string[] GetAllGroupsIDsWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        var groups = GetAllGroupsWithAccess(userContext, folderId, permission);
        var ids = new List<string>();

        if (groups != null)
        {
            foreach (var g in groups)
            {
                // A null group in the result is treated as a data error rather than silently
                // skipped.
                if (g == null) throw new LoggedException("an item of returned groups array is null");
                ids.Add(g.GroupId);
            }
        }

        return ids.ToArray();
    }

    /// <summary>
    /// Id-only form of GetAllGroups; the folder checks run inside that call.
    /// </summary>
    public string[] GetAllGroupsIDs(AbstractUserContext userContext, string folderId)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        var groups = GetAllGroups(userContext, folderId);
        var ids = new List<string>();

        if (groups != null)
        {
            foreach (var g in groups)
            {
                if (g == null) throw new LoggedException("an item of returned groups array is null");
                ids.Add(g.GroupId);
            }
        }

        return ids.ToArray();
    }

    /// <summary>
    /// Ids of accounts with a non-deleted access-right row on this folder, whatever the permission
    /// bits.
    /// </summary>
    public string[] GetAllUsersIDs(AbstractUserContext userContext, string folderId)
    {
        if (userContext == null)
        {
            throw new ArgumentNullException("userContext");
        }

        if (folderId == null)
        {
            throw new ArgumentNullException("folderId");
        }

        if (!folderOrm.Exists(folderId))
        {
            throw new FolderNotFoundException{FolderID = folderId};
        }

        EnsureUserContextPermissions(userContext,folderId, FolderPermission.CanAdministrate);

        // get users
        var result = new List<string>();
        // Only the account_id column is requested, as nothing else from the row is used.
        var users = folderOrm.RunQuery(
            new SimpleSelectStatement(
                "account_folder_access_right",
                new AndWhereSet(
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) {FieldConverter = new KeyFieldConverter()}, LogicalDeleteHelper.GetDeletedWhere()),
                new List<string>(new string[]{"account_id"})));

        if (users != null && users.Tables.Count > 0)
        {
            foreach (DataRow r in users.Tables[0].Rows)
            {
                // Rows with a null account id are dropped rather than adding null entries.
                if (r.IsNull("account_id") == false)
                {
                    result.Add((string)r["account_id"]);
                }
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Lists every known permission with its name; no folder or caller state is involved. Each
    /// entry's Value is passed as the first DataPair argument and its Key as the second.
    /// </summary>
    public DataPair[] GetAllFolderPermissions(AbstractUserContext userContext)
    {
        var allRights = new List<DataPair>();

        FolderPermissionHelper.GetPermissionsWithNames().ToList().ForEach(
            item => allRights.Add(new DataPair(item.Value, item.Key))
        );

        return allRights.ToArray();
    }

    /// <summary>
    /// Forwards every argument unchanged to the longer overload, adding a null string array as the
    /// last argument.
    /// </summary>
    public EntityHeaderData[] SearchEntities(AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore,
        DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType)
    {
        return SearchEntities(userContext, textToSearch, entityType, excludeHidden, searchDescription, createdBefore,
        createdAfter, createdByMe, lastUpdatedByMe, updatedAfter, notUpdatedAfter, tags, rootFolderId, folderSearchType, (string[])null);
    }
}
