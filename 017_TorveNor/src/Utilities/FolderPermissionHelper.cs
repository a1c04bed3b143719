/*
 * Computes, checks and stores folder permissions as a FolderPermission bit set. Rights come from a
 * stored procedure result, from DataRows, or from ORM entities (access-right rows and account
 * cross-references). Each reader ORs in one flag per true column or property, and SetPermission
 * writes flags back while also switching on implied rights. VerifyAccountPermission and
 * VerifyGroupPermission load the relevant records and grant a request when every requested bit is
 * present or CanAdministrate is set. Other helpers build and split "folder/entity" access-right
 * IDs, fetch access rights by folder and list permissions with display names.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Every member is static; the only shared state is the two fields at the end, log and orm,
    /// which are reused by every call that touches them.
    /// </summary>
    public static class FolderPermissionHelper
    {
        /// <summary>
        /// Name of the stored procedure run by DoFolderPermissionCalculation. The two
        /// parameter-name constants below are passed by name with each ProcedureParam, so they must
        /// match the procedure's own parameter names.
        /// </summary>
        public const string SP_GET_USER_PERMISSIONS = "GetUserPermissions";
        public const string SP_GET_USER_PERMISSIONS_FOLDER_ID_PARAM = "folder_id_to_find";
        public const string SP_GET_USER_PERMISSIONS_USER_ID_PARAM = "user_id";

        /// <summary>
        /// Executes a stored procedure and does the actual calculation of folder permissions.
        /// </summary>
        /// <param name="accountId">The user's accountID</param>
        /// <param name="folderId">A folderId that the user has some sort of permissions for</param>
        /// <exception cref="AccountNotFoundException">Thrown if the user is not an account or is not found</exception>
        /// <returns>A <see cref="FolderPermission"/> object that the user has in the requested folder.</returns>
        public static FolderPermission DoFolderPermissionCalculation(string accountId, string folderId)
        {
            // validate whether this is an account or not.
            if (((Account)(object)orm.Fetch(typeof(Account), accountId, false, false)).Deleted)
            {
                // The account check runs before the procedure. Only an account whose Deleted flag
                // is set leads to this exception. The fetch goes through the shared ORM<Folder>
                // field, with the Account type passed explicitly.
                throw new AccountNotFoundException
                {
                    AccountID = accountId
                };
            }

            // The procedure name and both IDs are logged before the query runs, so a failing call
            // can be matched to its inputs.
            log.Debug("executing stored procedure '{0}' to calculate effective permissions of user '{1}' in folder '{2}'", SP_GET_USER_PERMISSIONS, accountId, folderId);

            // The user and folder IDs go to the procedure as named parameters. Only the first
            // table of the returned DataSet is read below, and each of its rows is treated as one
            // partial grant.
            DataSet userPermissionSet = orm.RunQuery(
                new ExecuteStoredProcedureWithReturn(SP_GET_USER_PERMISSIONS, new ProcedureParam[]
                {
                    new ProcedureParam(SP_GET_USER_PERMISSIONS_USER_ID_PARAM, accountId),
                    new ProcedureParam(SP_GET_USER_PERMISSIONS_FOLDER_ID_PARAM, folderId)
                })
            );

            // Rows are combined with bitwise OR, so the result is the union of all rows. A row
            // with only can_view and another with only can_edit give CanView | CanEdit. With no
            // rows the result stays None, and a later row can never remove a flag set by an
            // earlier one.
            FolderPermission returnPermisisons = FolderPermission.None;
            // Tables[0] is read without checking the table count, so the procedure must return at
            // least one result set.
            foreach (DataRow permissionDataRow in userPermissionSet.Tables[0].Rows)
            {
                returnPermisisons |= ParseUserPermissionRow(permissionDataRow);
            }
            return returnPermisisons;
        }

        /// <summary>
        /// Turns one procedure row into flags. The ten standard columns go straight through
        /// Convert.ToBoolean, so the procedure is expected to put a value in each of them. The
        /// twenty custom columns are first tested with IsNull, and a null there simply leaves that
        /// flag off. Columns are looked up by name, so their order in the result does not matter.
        /// </summary>
        private static FolderPermission ParseUserPermissionRow(DataRow row)
        {
            FolderPermission thisPermission = FolderPermission.None;

            // If the column holds a number, any non-zero value counts as true; a string value must
            // read True or False.
            if (Convert.ToBoolean(row["can_view"]))
            {
                thisPermission |= FolderPermission.CanView;
            }
            if (Convert.ToBoolean(row["can_delete"]))
            {
                thisPermission |= FolderPermission.CanDelete;
            }
            if (Convert.ToBoolean(row["can_edit"]))
            {
                thisPermission |= FolderPermission.CanEdit;
            }
            if (Convert.ToBoolean(row["can_add"]))
            {
                thisPermission |= FolderPermission.CanAdd;
            }
            if (Convert.ToBoolean(row["can_administrate"]))
            {
                thisPermission |= FolderPermission.CanAdministrate;
            }
            if (Convert.ToBoolean(row["can_see_hidden"]))
            {
                thisPermission |= FolderPermission.CanSeeHidden;
            }
            if (Convert.ToBoolean(row["can_view_browse_page"]))
            {
                thisPermission |= FolderPermission.CanViewBrowsePage;
            }
            if (Convert.ToBoolean(row["can_see_archived"]))
            {
                thisPermission |= FolderPermission.CanSeeArchived;
            }
            if (Convert.ToBoolean(row["can_open"]))
            {
                thisPermission |= FolderPermission.CanOpen;
            }
            if (Convert.ToBoolean(row["can_use"]))
            {
                thisPermission |= FolderPermission.CanUse;
            }
            if (!row.IsNull("custom_permission_1") && (bool)TypeUtilities.ChangeType(row["custom_permission_1"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission1;
            }
            if (!row.IsNull("custom_permission_2") && (bool)TypeUtilities.ChangeType(row["custom_permission_2"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission2;
            }
            if (!row.IsNull("custom_permission_3") && (bool)TypeUtilities.ChangeType(row["custom_permission_3"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission3;
            }
            if (!row.IsNull("custom_permission_4") && (bool)TypeUtilities.ChangeType(row["custom_permission_4"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission4;
            }
            if (!row.IsNull("custom_permission_5") && (bool)TypeUtilities.ChangeType(row["custom_permission_5"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission5;
            }
            if (!row.IsNull("custom_permission_6") && (bool)TypeUtilities.ChangeType(row["custom_permission_6"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission6;
            }
            if (!row.IsNull("custom_permission_7") && (bool)TypeUtilities.ChangeType(row["custom_permission_7"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission7;
            }
            if (!row.IsNull("custom_permission_8") && (bool)TypeUtilities.ChangeType(row["custom_permission_8"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission8;
            }
            if (!row.IsNull("custom_permission_9") && (bool)TypeUtilities.ChangeType(row["custom_permission_9"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission9;
            }
            if (!row.IsNull("custom_permission_10") && (bool)TypeUtilities.ChangeType(row["custom_permission_10"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission10;
            }
            if (!row.IsNull("custom_permission_11") && (bool)TypeUtilities.ChangeType(row["custom_permission_11"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission11;
            }
            if (!row.IsNull("custom_permission_12") && (bool)TypeUtilities.ChangeType(row["custom_permission_12"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission12;
            }
            if (!row.IsNull("custom_permission_13") && (bool)TypeUtilities.ChangeType(row["custom_permission_13"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission13;
            }
            if (!row.IsNull("custom_permission_14") && (bool)TypeUtilities.ChangeType(row["custom_permission_14"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission14;
            }
            if (!row.IsNull("custom_permission_15") && (bool)TypeUtilities.ChangeType(row["custom_permission_15"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission15;
            }
            if (!row.IsNull("custom_permission_16") && (bool)TypeUtilities.ChangeType(row["custom_permission_16"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission16;
            }
            if (!row.IsNull("custom_permission_17") && (bool)TypeUtilities.ChangeType(row["custom_permission_17"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission17;
            }
            if (!row.IsNull("custom_permission_18") && (bool)TypeUtilities.ChangeType(row["custom_permission_18"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission18;
            }
            if (!row.IsNull("custom_permission_19") && (bool)TypeUtilities.ChangeType(row["custom_permission_19"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission19;
            }
            if (!row.IsNull("custom_permission_20") && (bool)TypeUtilities.ChangeType(row["custom_permission_20"], typeof(bool)))
            {
                thisPermission |= FolderPermission.CustomPermission20;
            }
            return thisPermission;
        }

        /// <summary>
        /// Convenience overload that always throws on a missing folder. A call with three arguments
        /// binds here rather than to the overload with the optional parameter.
        /// </summary>
        public static bool VerifyAccountPermission(string folderID, Account account, FolderPermission permission)
        {
            return VerifyAccountPermission(folderID, account, permission, true);
        }

        /// <summary>
        /// Checks whether the account holds every flag in permission on the folder. The order of
        /// checks matters. The two fixed folder IDs pass before any lookup. A missing folder is
        /// reported even for the system account or an administrator. Only after the folder is found
        /// are those two bypasses applied, and ordinary accounts are then judged by the
        /// AccountFolderXRef returned from FolderService.
        /// </summary>
        public static bool VerifyAccountPermission(string folderID, Account account, FolderPermission permission, bool throwExceptionOnMissingFolder = true)
        {
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            // nobody can explicitly set permissions on the Favories folder
            if (folderID == "FavoritesFolder" || folderID == "RecentFolder")
            {
                return true;
            }

            // Uses the shared ORM<Folder>; a null result is the only not-found signal checked
            // here.
            Folder folder = orm.Fetch(folderID, false, false);
            if (folder == null)
            {
                // With throwExceptionOnMissingFolder false, the caller cannot tell a missing
                // folder from a denied permission, since both return false.
                if (throwExceptionOnMissingFolder)
                {
                    throw new LoggedException(string.Format("folder {0} was not found", folderID));
                }
                return false;
            }

            // system account is all-powerful
            if (account.AccountID == "SYSTEM ACCOUNT")
            {
                return true;
            }

            // administrators also have all the power
            if (account.IsAdministrator())
            {
                return true;
            }

            log.Debug("verifying account permission {2} for folder {0}, account {1}", folderID, account.AccountID, permission);
            // No group access rights are read by this method itself; whatever FolderService
            // returns for this account and folder is the only source of rights.
            AccountFolderXRef folderXRef = FolderService.GetAccountFolderXRef(account.AccountID, folder);

            // No cross-reference means no rights at all, so even a request for None returns false
            // here, unlike the bitwise test below.
            if (folderXRef == null)
            {
                // no folder XRef found
                return false;
            }

            FolderPermission folderPermission = GetPermission(folderXRef);
            // Every requested bit must be present. With folderPermission = CanView and permission
            // = CanView | CanEdit, the AND gives CanView, which differs from the request, so the
            // result is false unless CanAdministrate is set. A request for None always passes,
            // because x & None equals None.
            return ((folderPermission & permission) == permission)
                || ((folderPermission & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate);
        }

        /// <summary>
        /// Checks a group's rights on a folder. Unlike the account check, it has no special folder
        /// IDs, no folder-existence check and no administrator or system bypass. It reads every
        /// GroupFolderAccessRight in the folder with one query, filters by GroupId in memory and
        /// ORs the matching rows together.
        /// </summary>
        public static bool VerifyGroupPermission(string folderID, Group group, FolderPermission permission)
        {
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            log.Debug("verifying group permission {2} for folder {0}, group {1}", folderID, group.GroupId, permission);

            // fetch all in this folder (1 query) then look at the group (no more queries)
            log.Debug(string.Format("fetching GroupFolderAccessRight entities in folder '{0}'", folderID));
            FolderPermission permissions = FolderPermission.None;
            try
            {
                // A group with several matching rows gets the union of them. Filtering here,
                // rather than querying per group, keeps the cost to the single fetch made by
                // FetchGroupFolderAccessRights.
                foreach (GroupFolderAccessRight ar in FetchGroupFolderAccessRights(folderID))
                {
                    if (ar.GroupValue.GroupId == group.GroupId)
                    {
                        permissions |= GetPermission(ar);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while fetching or reading the rows is wrapped, keeping the
                // original as the inner exception, so callers see one exception type for lookup
                // failures.
                throw new LoggedException(string.Format("error looking groups permissions on folder '{0}'", folderID), ex);
            }

            // Same all-bits-or-CanAdministrate rule as VerifyAccountPermission. A group with no
            // matching rows yields None and is denied unless permission is None.
            return ((permissions & permission) == permission)
                || ((permissions & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate);
        }

        /// <summary>
        /// Maps each boolean property of an access right to its flag and ORs them together; an
        /// access right with every property false gives None. Together with SetPermission this
        /// converts between entity and flag form. The round trip can add flags, because
        /// SetPermission switches on implied rights.
        /// </summary>
        public static FolderPermission GetPermission(AbstractFolderAccessRight accessRight)
        {
            if (accessRight == null)
            {
                // A null access right is rejected up front rather than being read as None.
                throw new ArgumentNullException("accessRight");
            }

            FolderPermission permission = FolderPermission.None;
            if (accessRight.CanAdd)
            {
                permission |= FolderPermission.CanAdd;
            }
            if (accessRight.CanDelete)
            {
                permission |= FolderPermission.CanDelete;
            }
            if (accessRight.CanEdit)
            {
                permission |= FolderPermission.CanEdit;
            }
            if (accessRight.CanView)
            {
                permission |= FolderPermission.CanView;
            }
            if (accessRight.CanAdministrate)
            {
                permission |= FolderPermission.CanAdministrate;
            }
            if (accessRight.CanSeeHidden)
            {
                permission |= FolderPermission.CanSeeHidden;
            }
            if (accessRight.CanSeeArchived)
            {
                permission |= FolderPermission.CanSeeArchived;
            }
            if (accessRight.CanViewBrowsePage)
            {
                permission |= FolderPermission.CanViewBrowsePage;
            }
            if (accessRight.CanOpen)
            {
                permission |= FolderPermission.CanOpen;
            }
            if (accessRight.CanUse)
            {
                permission |= FolderPermission.CanUse;
            }
            if (accessRight.CustomPermission1)
            {
                permission |= FolderPermission.CustomPermission1;
            }
            if (accessRight.CustomPermission2)
            {
                permission |= FolderPermission.CustomPermission2;
            }
            if (accessRight.CustomPermission3)
            {
                permission |= FolderPermission.CustomPermission3;
            }
            if (accessRight.CustomPermission4)
            {
                permission |= FolderPermission.CustomPermission4;
            }
            if (accessRight.CustomPermission5)
            {
                permission |= FolderPermission.CustomPermission5;
            }
            if (accessRight.CustomPermission6)
            {
                permission |= FolderPermission.CustomPermission6;
            }
            if (accessRight.CustomPermission7)
            {
                permission |= FolderPermission.CustomPermission7;
            }
            if (accessRight.CustomPermission8)
            {
                permission |= FolderPermission.CustomPermission8;
            }
            if (accessRight.CustomPermission9)
            {
                permission |= FolderPermission.CustomPermission9;
            }
            if (accessRight.CustomPermission10)
            {
                permission |= FolderPermission.CustomPermission10;
            }
            if (accessRight.CustomPermission11)
            {
                permission |= FolderPermission.CustomPermission11;
            }
            if (accessRight.CustomPermission12)
            {
                permission |= FolderPermission.CustomPermission12;
            }
            if (accessRight.CustomPermission13)
            {
                permission |= FolderPermission.CustomPermission13;
            }
            if (accessRight.CustomPermission14)
            {
                permission |= FolderPermission.CustomPermission14;
            }
            if (accessRight.CustomPermission15)
            {
                permission |= FolderPermission.CustomPermission15;
            }
            if (accessRight.CustomPermission16)
            {
                permission |= FolderPermission.CustomPermission16;
            }
            if (accessRight.CustomPermission17)
            {
                permission |= FolderPermission.CustomPermission17;
            }
            if (accessRight.CustomPermission18)
            {
                permission |= FolderPermission.CustomPermission18;
            }
            if (accessRight.CustomPermission19)
            {
                permission |= FolderPermission.CustomPermission19;
            }
            if (accessRight.CustomPermission20)
            {
                permission |= FolderPermission.CustomPermission20;
            }

            return permission;
        }

        /// <summary>
        /// Same mapping as the AbstractFolderAccessRight overload, applied to an account's folder
        /// cross-reference, and VerifyAccountPermission relies on it. Keep the two overloads in
        /// step; a flag mapped in one but not the other would make account and group checks
        /// disagree.
        /// </summary>
        public static FolderPermission GetPermission(AccountFolderXRef xRef)
        {
            if (xRef == null)
            {
                throw new ArgumentNullException("xRef");
            }

            FolderPermission permission = FolderPermission.None;
            if (xRef.CanAdd)
            {
                permission |= FolderPermission.CanAdd;
            }
            if (xRef.CanDelete)
            {
                permission |= FolderPermission.CanDelete;
            }
            if (xRef.CanEdit)
            {
                permission |= FolderPermission.CanEdit;
            }
            if (xRef.CanView)
            {
                permission |= FolderPermission.CanView;
            }
            if (xRef.CanAdministrate)
            {
                permission |= FolderPermission.CanAdministrate;
            }
            if (xRef.CanSeeHidden)
            {
                permission |= FolderPermission.CanSeeHidden;
            }
            if (xRef.CanSeeArchived)
            {
                permission |= FolderPermission.CanSeeArchived;
            }
            if (xRef.CanViewBrowsePage)
            {
                permission |= FolderPermission.CanViewBrowsePage;
            }
            if (xRef.CanOpen)
            {
                permission |= FolderPermission.CanOpen;
            }
            if (xRef.CanUse)
            {
                permission |= FolderPermission.CanUse;
            }
            if (xRef.CustomPermission1)
            {
                permission |= FolderPermission.CustomPermission1;
            }
            if (xRef.CustomPermission2)
            {
                permission |= FolderPermission.CustomPermission2;
            }
            if (xRef.CustomPermission3)
            {
                permission |= FolderPermission.CustomPermission3;
            }
            if (xRef.CustomPermission4)
            {
                permission |= FolderPermission.CustomPermission4;
            }
            if (xRef.CustomPermission5)
            {
                permission |= FolderPermission.CustomPermission5;
            }
            if (xRef.CustomPermission6)
            {
                permission |= FolderPermission.CustomPermission6;
            }
            if (xRef.CustomPermission7)
            {
                permission |= FolderPermission.CustomPermission7;
            }
            if (xRef.CustomPermission8)
            {
                permission |= FolderPermission.CustomPermission8;
            }
            if (xRef.CustomPermission9)
            {
                permission |= FolderPermission.CustomPermission9;
            }
            if (xRef.CustomPermission10)
            {
                permission |= FolderPermission.CustomPermission10;
            }
            if (xRef.CustomPermission11)
            {
                permission |= FolderPermission.CustomPermission11;
            }
            if (xRef.CustomPermission12)
            {
                permission |= FolderPermission.CustomPermission12;
            }
            if (xRef.CustomPermission13)
            {
                permission |= FolderPermission.CustomPermission13;
            }
            if (xRef.CustomPermission14)
            {
                permission |= FolderPermission.CustomPermission14;
            }
            if (xRef.CustomPermission15)
            {
                permission |= FolderPermission.CustomPermission15;
            }
            if (xRef.CustomPermission16)
            {
                permission |= FolderPermission.CustomPermission16;
            }
            if (xRef.CustomPermission17)
            {
                permission |= FolderPermission.CustomPermission17;
            }
            if (xRef.CustomPermission18)
            {
                permission |= FolderPermission.CustomPermission18;
            }
            if (xRef.CustomPermission19)
            {
                permission |= FolderPermission.CustomPermission19;
            }
            if (xRef.CustomPermission20)
            {
                permission |= FolderPermission.CustomPermission20;
            }

            return permission;
        }

        /// <summary>
        /// Reads all thirty columns with the same null-tolerant pattern. A null cell leaves the
        /// flag off, and only a non-null value that TypeUtilities.ChangeType turns into true sets
        /// it. Unlike ParseUserPermissionRow, the standard columns may be null here too. IsNull
        /// looks columns up by name, so the row must contain every one of the thirty columns.
        /// </summary>
        public static FolderPermission GetPermission(DataRow permissionRow)
        {
            if (permissionRow == null)
            {
                throw new ArgumentNullException("permissionRow");
            }

            FolderPermission permission = FolderPermission.None;
            if (!permissionRow.IsNull("can_add") && (bool)TypeUtilities.ChangeType(permissionRow["can_add"], typeof(bool)))
            {
                permission |= FolderPermission.CanAdd;
            }
            if (!permissionRow.IsNull("can_delete") && (bool)TypeUtilities.ChangeType(permissionRow["can_delete"], typeof(bool)))
            {
                permission |= FolderPermission.CanDelete;
            }
            if (!permissionRow.IsNull("can_edit") && (bool)TypeUtilities.ChangeType(permissionRow["can_edit"], typeof(bool)))
            {
                permission |= FolderPermission.CanEdit;
            }
            if (!permissionRow.IsNull("can_view") && (bool)TypeUtilities.ChangeType(permissionRow["can_view"], typeof(bool)))
            {
                permission |= FolderPermission.CanView;
            }
            if (!permissionRow.IsNull("can_administrate") && (bool)TypeUtilities.ChangeType(permissionRow["can_administrate"], typeof(bool)))
            {
                permission |= FolderPermission.CanAdministrate;
            }
            if (!permissionRow.IsNull("can_see_hidden") && (bool)TypeUtilities.ChangeType(permissionRow["can_see_hidden"], typeof(bool)))
            {
                permission |= FolderPermission.CanSeeHidden;
            }
            if (!permissionRow.IsNull("can_see_archived") && (bool)TypeUtilities.ChangeType(permissionRow["can_see_archived"], typeof(bool)))
            {
                permission |= FolderPermission.CanSeeArchived;
            }
            if (!permissionRow.IsNull("can_view_browse_page") && (bool)TypeUtilities.ChangeType(permissionRow["can_view_browse_page"], typeof(bool)))
            {
                permission |= FolderPermission.CanViewBrowsePage;
            }
            if (!permissionRow.IsNull("can_open") && (bool)TypeUtilities.ChangeType(permissionRow["can_open"], typeof(bool)))
            {
                permission |= FolderPermission.CanOpen;
            }
            if (!permissionRow.IsNull("can_use") && (bool)TypeUtilities.ChangeType(permissionRow["can_use"], typeof(bool)))
            {
                permission |= FolderPermission.CanUse;
            }
            if (!permissionRow.IsNull("custom_permission_1") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_1"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission1;
            }
            if (!permissionRow.IsNull("custom_permission_2") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_2"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission2;
            }
            if (!permissionRow.IsNull("custom_permission_3") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_3"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission3;
            }
            if (!permissionRow.IsNull("custom_permission_4") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_4"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission4;
            }
            if (!permissionRow.IsNull("custom_permission_5") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_5"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission5;
            }
            if (!permissionRow.IsNull("custom_permission_6") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_6"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission6;
            }
            if (!permissionRow.IsNull("custom_permission_7") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_7"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission7;
            }
            if (!permissionRow.IsNull("custom_permission_8") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_8"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission8;
            }
            if (!permissionRow.IsNull("custom_permission_9") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_9"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission9;
            }
            if (!permissionRow.IsNull("custom_permission_10") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_10"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission10;
            }
            if (!permissionRow.IsNull("custom_permission_11") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_11"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission11;
            }
            if (!permissionRow.IsNull("custom_permission_12") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_12"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission12;
            }
            if (!permissionRow.IsNull("custom_permission_13") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_13"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission13;
            }
            if (!permissionRow.IsNull("custom_permission_14") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_14"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission14;
            }
            if (!permissionRow.IsNull("custom_permission_15") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_15"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission15;
            }
            if (!permissionRow.IsNull("custom_permission_16") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_16"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission16;
            }
            if (!permissionRow.IsNull("custom_permission_17") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_17"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission17;
            }
            if (!permissionRow.IsNull("custom_permission_18") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_18"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission18;
            }
            if (!permissionRow.IsNull("custom_permission_19") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_19"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission19;
            }
            if (!permissionRow.IsNull("custom_permission_20") && (bool)TypeUtilities.ChangeType(permissionRow["custom_permission_20"], typeof(bool)))
            {
                permission |= FolderPermission.CustomPermission20;
            }

            return permission;
        }

        /// <summary>
        /// Writes a flag set onto an access right in three passes: standard flags are copied,
        /// implied standard flags are switched on, then custom flags are copied. A null access
        /// right is rejected before anything is written.
        /// </summary>
        public static void SetPermission(AbstractFolderAccessRight accessRight, FolderPermission permission)
        {
            if (accessRight == null)
            {
                throw new ArgumentNullException("accessRight");
            }

            // The first pass copies each standard flag exactly as given and clears any that are
            // absent, so earlier values on the entity never survive.
            accessRight.CanAdd = ((permission & FolderPermission.CanAdd) == FolderPermission.CanAdd);
            accessRight.CanDelete = ((permission & FolderPermission.CanDelete) == FolderPermission.CanDelete);
            accessRight.CanEdit = ((permission & FolderPermission.CanEdit) == FolderPermission.CanEdit);
            accessRight.CanView = ((permission & FolderPermission.CanView) == FolderPermission.CanView);
            accessRight.CanAdministrate = ((permission & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate);
            accessRight.CanSeeHidden = ((permission & FolderPermission.CanSeeHidden) == FolderPermission.CanSeeHidden);
            accessRight.CanSeeArchived = ((permission & FolderPermission.CanSeeArchived) == FolderPermission.CanSeeArchived);
            accessRight.CanViewBrowsePage = ((permission & FolderPermission.CanViewBrowsePage) == FolderPermission.CanViewBrowsePage);
            accessRight.CanOpen = ((permission & FolderPermission.CanOpen) == FolderPermission.CanOpen);
            accessRight.CanUse = ((permission & FolderPermission.CanUse) == FolderPermission.CanUse);

            // The second pass only turns flags on and follows a hierarchy in which the first
            // matching branch wins. CanAdministrate implies all nine other standard flags.
            // CanEdit, CanAdd or CanDelete imply CanView, CanOpen and CanUse. CanView implies
            // CanOpen and CanUse, and CanOpen implies CanUse. CanSeeHidden, CanSeeArchived and
            // CanViewBrowsePage are implied only by CanAdministrate.
            if ((permission & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate)
            {
                accessRight.CanAdd = true;
                accessRight.CanDelete = true;
                accessRight.CanEdit = true;
                accessRight.CanSeeArchived = true;
                accessRight.CanSeeHidden = true;
                accessRight.CanView = true;
                accessRight.CanViewBrowsePage = true;
                accessRight.CanOpen = true;
                accessRight.CanUse = true;
            }
            else if ((permission & FolderPermission.CanEdit) == FolderPermission.CanEdit
                || (permission & FolderPermission.CanAdd) == FolderPermission.CanAdd
                || (permission & FolderPermission.CanDelete) == FolderPermission.CanDelete)
            {
                // CanView is forced on even when the caller left it out. CanAdd alone ends with
                // CanAdd, CanView, CanOpen and CanUse set, while CanEdit and CanDelete stay false.
                accessRight.CanView = true;
                accessRight.CanOpen = true;
                accessRight.CanUse = true;
            }
            else if ((permission & FolderPermission.CanView) == FolderPermission.CanView)
            {
                // Reached only when CanAdministrate, CanEdit, CanAdd and CanDelete are all absent.
                // CanView alone ends with CanView, CanOpen and CanUse set.
                accessRight.CanOpen = true;
                accessRight.CanUse = true;
            }
            else if ((permission & FolderPermission.CanOpen) == FolderPermission.CanOpen)
            {
                // Lowest level of the hierarchy: CanOpen alone adds only CanUse.
                accessRight.CanUse = true;
            }

            // Custom flags are copied exactly and are never implied, not even by CanAdministrate.
            accessRight.CustomPermission1 = ((permission & FolderPermission.CustomPermission1) == FolderPermission.CustomPermission1);
            accessRight.CustomPermission2 = ((permission & FolderPermission.CustomPermission2) == FolderPermission.CustomPermission2);
            accessRight.CustomPermission3 = ((permission & FolderPermission.CustomPermission3) == FolderPermission.CustomPermission3);
            accessRight.CustomPermission4 = ((permission & FolderPermission.CustomPermission4) == FolderPermission.CustomPermission4);
            accessRight.CustomPermission5 = ((permission & FolderPermission.CustomPermission5) == FolderPermission.CustomPermission5);
            accessRight.CustomPermission6 = ((permission & FolderPermission.CustomPermission6) == FolderPermission.CustomPermission6);
            accessRight.CustomPermission7 = ((permission & FolderPermission.CustomPermission7) == FolderPermission.CustomPermission7);
            accessRight.CustomPermission8 = ((permission & FolderPermission.CustomPermission8) == FolderPermission.CustomPermission8);
            accessRight.CustomPermission9 = ((permission & FolderPermission.CustomPermission9) == FolderPermission.CustomPermission9);
            accessRight.CustomPermission10 = ((permission & FolderPermission.CustomPermission10) == FolderPermission.CustomPermission10);
            accessRight.CustomPermission11 = ((permission & FolderPermission.CustomPermission11) == FolderPermission.CustomPermission11);
            accessRight.CustomPermission12 = ((permission & FolderPermission.CustomPermission12) == FolderPermission.CustomPermission12);
            accessRight.CustomPermission13 = ((permission & FolderPermission.CustomPermission13) == FolderPermission.CustomPermission13);
            accessRight.CustomPermission14 = ((permission & FolderPermission.CustomPermission14) == FolderPermission.CustomPermission14);
            accessRight.CustomPermission15 = ((permission & FolderPermission.CustomPermission15) == FolderPermission.CustomPermission15);
            accessRight.CustomPermission16 = ((permission & FolderPermission.CustomPermission16) == FolderPermission.CustomPermission16);
            accessRight.CustomPermission17 = ((permission & FolderPermission.CustomPermission17) == FolderPermission.CustomPermission17);
            accessRight.CustomPermission18 = ((permission & FolderPermission.CustomPermission18) == FolderPermission.CustomPermission18);
            accessRight.CustomPermission19 = ((permission & FolderPermission.CustomPermission19) == FolderPermission.CustomPermission19);
            accessRight.CustomPermission20 = ((permission & FolderPermission.CustomPermission20) == FolderPermission.CustomPermission20);
        }

        /// <summary>
        /// Used to generated a long form ID for the folder permission entity 
        /// </summary>
        /// <returns>An ID of the folder permission entity, not to be confused with its "entityid". </returns>
        public static string MakeFolderAccessRightID(string folderID, string entityID)
        {
            // Joins the two parts with a single slash, so folder "F1" and entity "E2" give
            // "F1/E2". ParseFolderAccessRightID splits at the last slash. The pair therefore
            // round-trips only when entityID contains no slash and neither part is empty. A null
            // part is concatenated as an empty string, so a null folder ID gives "/E2", which the
            // parser rejects.
            return folderID + "/" + entityID;
        }

        /// <summary>
        /// The ID is a little confusing.  The above function generates this.  When reading from the database,  the associated Entity
        /// has both EntityID and ID, which provides the entity ID and Folder ID.  In Getting this for saving,  we have to deconstruct
        /// out FolderID and EntityID since when we are saving, we do not associate the entity with the accessrights.
        /// </summary>
        public static void ParseFolderAccessRightID(string folderAccessRightID, out string folderID, out string entityID)
        {
            if (folderAccessRightID == null)
            {
                throw new ArgumentNullException("folderAccessRightID");
            }
            // Splitting at the last slash lets the folder part contain slashes, so "a/b/c" gives
            // folder "a/b" and entity "c". The variable length is both the slash position and the
            // folder part's length. The check rejects an ID with no slash (-1, which includes the
            // empty string), one with the slash first (empty folder part) and one with the slash
            // last (empty entity part). Both outputs are therefore always non-empty.
            int length = folderAccessRightID.LastIndexOf('/');
            if (length == -1 || length == 0 || length == folderAccessRightID.Length - 1)
            {
                throw new LoggedException(string.Format("invalid id '{0}'", folderAccessRightID));
            }
            // Substring(0, length) takes everything before the slash; Substring(length + 1) skips
            // the slash itself.
            folderID = folderAccessRightID.Substring(0, length);
            entityID = folderAccessRightID.Substring(length + 1);
        }

        /// <summary>
        /// Loads, in one query, every AccountFolderAccessRight whose entity_folder_id equals
        /// folderID. A fresh ORM&lt;AccountFolderAccessRight&gt; is made per call, and the local
        /// orm hides the shared static ORM&lt;Folder&gt; field inside this method.
        /// </summary>
        public static AccountFolderAccessRight[] FetchAccountFolderAccessRights(string folderID)
        {
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            ORM<AccountFolderAccessRight> orm = new ORM<AccountFolderAccessRight>();

            return orm.Fetch(
                new WhereCondition[]
                {
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderID) { FieldConverter = new KeyFieldConverter() }
                }, false, false
            );
        }

        /// <summary>
        /// Same query for group access rights. VerifyGroupPermission depends on this returning
        /// every group's rows for the folder, because filtering by group happens in that caller.
        /// </summary>
        public static GroupFolderAccessRight[] FetchGroupFolderAccessRights(string folderID)
        {
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            ORM<GroupFolderAccessRight> orm = new ORM<GroupFolderAccessRight>();

            return orm.Fetch(
                new WhereCondition[]
                {
                    new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderID) { FieldConverter = new KeyFieldConverter() }
                }, false, false
            );
        }

        /// <summary>
        /// Reports whether the folder carries any explicit account or group access right. Both
        /// lookups run before either is tested, so the group query is made even when account rights
        /// exist. The result is true if either array is non-empty and false when both are empty. It
        /// reads through Folder.GetEntitiesInFolder rather than the Fetch methods above.
        /// </summary>
        public static bool HasPermissions(string folderID)
        {
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            AccountFolderAccessRight[] accountFolderAccessRightArray = Folder.GetEntitiesInFolder<AccountFolderAccessRight>(folderID);
            GroupFolderAccessRight[] groupFolderAccessRightArray = Folder.GetEntitiesInFolder<GroupFolderAccessRight>(folderID);
            if (!ArrayUtilities.IsNotEmpty(accountFolderAccessRightArray))
            {
                return ArrayUtilities.IsNotEmpty(groupFolderAccessRightArray);
            }
            return true;
        }

        /// <summary>
        /// Returns a new array on each call, so callers may change it freely. It lists seven
        /// standard flags and leaves out CanSeeHidden, CanSeeArchived and CanViewBrowsePage, so
        /// GetPermissionsWithNames never names those three.
        /// </summary>
        public static FolderPermission[] GetDefaultPermissions()
        {
            return new FolderPermission[]
            {
                FolderPermission.CanAdd,
                FolderPermission.CanAdministrate,
                FolderPermission.CanEdit,
                FolderPermission.CanDelete,
                FolderPermission.CanView,
                FolderPermission.CanOpen,
                FolderPermission.CanUse
            };
        }

        /// <summary>
        /// A new array of all twenty custom flags on each call, in the order listed, with 2 and 3
        /// before 1. GetPermissionsWithNames visits them in this order.
        /// </summary>
        public static FolderPermission[] GetCustomPermissions()
        {
            return new FolderPermission[]
            {
                FolderPermission.CustomPermission2,
                FolderPermission.CustomPermission3,
                FolderPermission.CustomPermission1,
                FolderPermission.CustomPermission4,
                FolderPermission.CustomPermission5,
                FolderPermission.CustomPermission6,
                FolderPermission.CustomPermission7,
                FolderPermission.CustomPermission8,
                FolderPermission.CustomPermission9,
                FolderPermission.CustomPermission10,
                FolderPermission.CustomPermission11,
                FolderPermission.CustomPermission12,
                FolderPermission.CustomPermission13,
                FolderPermission.CustomPermission14,
                FolderPermission.CustomPermission15,
                FolderPermission.CustomPermission16,
                FolderPermission.CustomPermission17,
                FolderPermission.CustomPermission18,
                FolderPermission.CustomPermission19,
                FolderPermission.CustomPermission20
            };
        }

        /// <summary>
        /// Builds flag-to-name pairs. A null filter admits every flag from the two lists, and an
        /// empty filter admits none. Otherwise a flag is kept only when the filter contains that
        /// exact value, so a combined value such as CanView | CanEdit matches neither flag. With a
        /// filter of {CanView, CustomPermission1}, the result holds CanView → "CanView", plus
        /// CustomPermission1 only if its setting lookup returns a non-empty name.
        /// </summary>
        public static Dictionary<FolderPermission, string> GetPermissionsWithNames(FolderPermission[] permissions = null)
        {
            Dictionary<FolderPermission, string> permissionNames = new Dictionary<FolderPermission, string>();

            FolderPermission[] defaultPermissions = FolderPermissionHelper.GetDefaultPermissions();
            foreach (FolderPermission permission in defaultPermissions)
            {
                if (permissions == null || permissions.Contains(permission))
                {
                    // Standard flags are named by their enum name, with no lookup.
                    string value = permission.ToString();
                    permissionNames.Add(permission, value);
                }
            }

            // Custom flags are visited after the standard ones, and a name lookup is made only for
            // flags that pass the filter.
            FolderPermission[] customPermissions = FolderPermissionHelper.GetCustomPermissions();
            foreach (FolderPermission permission in customPermissions)
            {
                if (permissions == null || permissions.Contains(permission))
                {
                    // The property name passed is the flag's enum name, such as
                    // "CustomPermission4". A null or empty result drops the flag from the
                    // dictionary instead of adding it with no name.
                    string name = CustomPermissionsSetting.GetSettingByPropertyName(permission.ToString(), null);

                    if (!string.IsNullOrEmpty(name))
                    {
                        permissionNames.Add(permission, name);
                    }
                }
            }

            return permissionNames;
        }

        /// <summary>
        /// Shared logger used for the debug traces in the permission calculation and verification
        /// methods.
        /// </summary>
        private static Log log = new Log("Service Layer");
        /// <summary>
        /// Shared ORM&lt;Folder&gt; used by DoFolderPermissionCalculation, including its account
        /// load, and by VerifyAccountPermission. The two fetch methods create their own typed ORM
        /// instead.
        /// </summary>
        private static ORM<Folder> orm = new ORM<Folder>();
    }
}
