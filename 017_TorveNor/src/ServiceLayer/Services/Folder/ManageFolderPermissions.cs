/*
 * Loads a folder's account and group access rights into editable DTO arrays for a property editor,
 * and checks that no account or group is listed twice. Both arrays are filled in the constructor,
 * so they reflect the stored rights at construction time. The editor replaces them through the
 * setters. Each loader copies every standard flag and the twenty custom flags from the ORM rows,
 * and drops rows whose account or group is null. The comparers match entries on access-rights id
 * plus account or group, but hash on the access-rights id alone.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [System.Serializable]
    public class ManageFolderPermissions : IValidationSource
    {
        /// <summary>
        /// Folder id handed to the FolderPermissionHelper fetches.
        /// </summary>
        string ID;
        AccountPermissionInfo[] folderAccountPermissions;
        GroupPermissionInfo[] folderGroupPermissions;

        public ManageFolderPermissions(string id)
        {
            this.ID = id;
            // Both lists are loaded only here. Later changes to stored rights are not seen until a
            // new instance is built.
            this.folderAccountPermissions = GetAccountPermissionInfo();
            this.folderGroupPermissions = GetGroupPermissionInfo();
        }

        [PropertyClassification(1, "Accounts Information", new string[] { "Accounts" }), LinkArrayEditor(150)]
        public AccountPermissionInfo[] FolderAccountPermissions
        {
            get
            {
                return folderAccountPermissions;
            }
            set
            {
                folderAccountPermissions = value;
            }
        }

        [PropertyClassification(2, "Groups Information", new string[] { "Groups" }), LinkArrayEditor(150)]
        public GroupPermissionInfo[] FolderGroupPermissions
        {
            get
            {
                return folderGroupPermissions;
            }
            set
            {
                folderGroupPermissions = value;
            }
        }

        /// <summary>
        /// Turns each AccountFolderAccessRight row into an AccountPermissionInfo. The account is
        /// stored by its AccountID, and the row's UserAccessRightsId becomes AccessRightsId.
        /// </summary>
        public AccountPermissionInfo[] GetAccountPermissionInfo()
        {
            AccountFolderAccessRight[] accountPermissions = FolderPermissionHelper.FetchAccountFolderAccessRights(ID);

            List<AccountPermissionInfo> folderDtoPermissions = new List<AccountPermissionInfo>();

            foreach (var ORMperm in accountPermissions)
            {
                // Rows with no account are dropped silently, so the result can be shorter than the
                // fetched array.
                if (ORMperm != null && ORMperm.Account!= null)
                {
                    AccountPermissionInfo dtoPerm = new AccountPermissionInfo();
                    dtoPerm.Account = ORMperm.Account.AccountID;
                    dtoPerm.FolderId = ORMperm.EntityFolderID;
                    dtoPerm.CanAdd = ORMperm.CanAdd;
                    dtoPerm.CanAdministrate = ORMperm.CanAdministrate;
                    dtoPerm.CanDelete = ORMperm.CanDelete;
                    dtoPerm.CanEdit = ORMperm.CanEdit;
                    dtoPerm.CanSeeArchived = ORMperm.CanSeeArchived;
                    dtoPerm.CanSeeHidden = ORMperm.CanSeeHidden;
                    dtoPerm.CanView = ORMperm.CanView;
                    dtoPerm.CanViewBrowsePage = ORMperm.CanViewBrowsePage;
                    dtoPerm.CanOpen = ORMperm.CanOpen;
                    dtoPerm.CanUse = ORMperm.CanUse;
                    dtoPerm.CustomPermission1 = ORMperm.CustomPermission1;
                    dtoPerm.CustomPermission2 = ORMperm.CustomPermission2;
                    dtoPerm.CustomPermission3 = ORMperm.CustomPermission3;
                    dtoPerm.CustomPermission4 = ORMperm.CustomPermission4;
                    dtoPerm.CustomPermission5 = ORMperm.CustomPermission5;
                    dtoPerm.CustomPermission6 = ORMperm.CustomPermission6;
                    dtoPerm.CustomPermission7 = ORMperm.CustomPermission7;
                    dtoPerm.CustomPermission8 = ORMperm.CustomPermission8;
                    dtoPerm.CustomPermission9 = ORMperm.CustomPermission9;
                    dtoPerm.CustomPermission10 = ORMperm.CustomPermission10;
                    dtoPerm.CustomPermission11 = ORMperm.CustomPermission11;
                    dtoPerm.CustomPermission12 = ORMperm.CustomPermission12;
                    dtoPerm.CustomPermission13 = ORMperm.CustomPermission13;
                    dtoPerm.CustomPermission14 = ORMperm.CustomPermission14;
                    dtoPerm.CustomPermission15 = ORMperm.CustomPermission15;
                    dtoPerm.CustomPermission16 = ORMperm.CustomPermission16;
                    dtoPerm.CustomPermission17 = ORMperm.CustomPermission17;
                    dtoPerm.CustomPermission18 = ORMperm.CustomPermission18;
                    dtoPerm.CustomPermission19 = ORMperm.CustomPermission19;
                    dtoPerm.CustomPermission20 = ORMperm.CustomPermission20;
                    dtoPerm.AccessRightsId = ORMperm.UserAccessRightsId;
                    // Copies start with IsDirty false, so an unedited entry is not marked as
                    // changed.
                    dtoPerm.IsDirty = false;
                    folderDtoPermissions.Add(dtoPerm);
                }
            }
            return folderDtoPermissions.ToArray();
        }

        /// <summary>
        /// Group counterpart of GetAccountPermissionInfo. It keys entries by GroupId and takes
        /// AccessRightsId from GroupAccessRightsId.
        /// </summary>
        public GroupPermissionInfo[] GetGroupPermissionInfo()
        {
            GroupFolderAccessRight[] groupPermissions = FolderPermissionHelper.FetchGroupFolderAccessRights(ID);

            List<GroupPermissionInfo> folderDtoPermissions = new List<GroupPermissionInfo>();

            foreach (var ORMperm in groupPermissions)
            {
                // Rows without a group are dropped, the same way null accounts are dropped above.
                if (ORMperm != null && ORMperm.GroupValue != null)
                {
                    GroupPermissionInfo dtoPerm = new GroupPermissionInfo();
                    dtoPerm.Group = ORMperm.GroupValue.GroupId;
                    dtoPerm.CanAdd = ORMperm.CanAdd;
                    dtoPerm.CanAdministrate = ORMperm.CanAdministrate;
                    dtoPerm.CanDelete = ORMperm.CanDelete;
                    dtoPerm.CanEdit = ORMperm.CanEdit;
                    dtoPerm.CanSeeArchived = ORMperm.CanSeeArchived;
                    dtoPerm.CanSeeHidden = ORMperm.CanSeeHidden;
                    dtoPerm.CanView = ORMperm.CanView;
                    dtoPerm.CanViewBrowsePage = ORMperm.CanViewBrowsePage;
                    dtoPerm.CanOpen = ORMperm.CanOpen;
                    dtoPerm.CanUse = ORMperm.CanUse;
                    dtoPerm.FolderId = ORMperm.EntityFolderID;
                    dtoPerm.AccessRightsId = ORMperm.GroupAccessRightsId;
                    dtoPerm.CustomPermission1 = ORMperm.CustomPermission1;
                    dtoPerm.CustomPermission2 = ORMperm.CustomPermission2;
                    dtoPerm.CustomPermission3 = ORMperm.CustomPermission3;
                    dtoPerm.CustomPermission4 = ORMperm.CustomPermission4;
                    dtoPerm.CustomPermission5 = ORMperm.CustomPermission5;
                    dtoPerm.CustomPermission6 = ORMperm.CustomPermission6;
                    dtoPerm.CustomPermission7 = ORMperm.CustomPermission7;
                    dtoPerm.CustomPermission8 = ORMperm.CustomPermission8;
                    dtoPerm.CustomPermission9 = ORMperm.CustomPermission9;
                    dtoPerm.CustomPermission10 = ORMperm.CustomPermission10;
                    dtoPerm.CustomPermission11 = ORMperm.CustomPermission11;
                    dtoPerm.CustomPermission12 = ORMperm.CustomPermission12;
                    dtoPerm.CustomPermission13 = ORMperm.CustomPermission13;
                    dtoPerm.CustomPermission14 = ORMperm.CustomPermission14;
                    dtoPerm.CustomPermission15 = ORMperm.CustomPermission15;
                    dtoPerm.CustomPermission16 = ORMperm.CustomPermission16;
                    dtoPerm.CustomPermission17 = ORMperm.CustomPermission17;
                    dtoPerm.CustomPermission18 = ORMperm.CustomPermission18;
                    dtoPerm.CustomPermission19 = ORMperm.CustomPermission19;
                    dtoPerm.CustomPermission20 = ORMperm.CustomPermission20;
                    dtoPerm.IsDirty = false;
                    folderDtoPermissions.Add(dtoPerm);
                }
            }
            return folderDtoPermissions.ToArray();
        }

        /// <summary>
        /// Finds duplicates by comparing the total count with the distinct count. For example,
        /// accounts A, B, A give 3 &gt; 2, which adds one fatal issue no matter how many duplicates
        /// there are. Entries with a null account or group also count as duplicates of each other.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            var folderAccountPermissionCount = FolderAccountPermissions.Count();
            var distinctFolderAccountPermissionCount = FolderAccountPermissions.Select(fap => fap.Account).Distinct().Count();
            var folderGroupPermissionCount = FolderGroupPermissions.Count();
            var distinctFolderGroupPermissionCount = FolderGroupPermissions.Select(fgp => fgp.Group).Distinct().Count();

            if (folderAccountPermissionCount > distinctFolderAccountPermissionCount)
            {
                // The final argument names the property the issue is attached to.
                issues.Add(new ValidationIssue(this, "Cannot add multiple permissions for same account", null, BreakLevel.Fatal, "FolderAccountPermissions"));
            }
            if (folderGroupPermissionCount > distinctFolderGroupPermissionCount)
            {
                issues.Add(new ValidationIssue(this, "Cannot add multiple permissions for same group", null, BreakLevel.Fatal, "FolderGroupPermissions"));
            }

            return issues.ToArray();
        }

    }
    /// <summary>
    /// Equal entries must share both AccessRightsId and Account. Hashing on AccessRightsId alone
    /// stays consistent, because equal entries always share that id.
    /// </summary>
    public class AccountPermissionInfoEqualityComparer : IEqualityComparer<AccountPermissionInfo>
    {
        public bool Equals(AccountPermissionInfo x, AccountPermissionInfo y)
        {

            if (Object.ReferenceEquals(x, y))
                return true;

            if (x == null || y == null)
                return false;

            return (x.AccessRightsId == y.AccessRightsId && x.Account == y.Account);
        }

        public int GetHashCode(AccountPermissionInfo obj)
        {
            if (obj == null)
                return 0;

            // A null AccessRightsId hashes to 0, so all such entries fall in one bucket and are
            // then told apart by Equals.
            if (obj.AccessRightsId == null)
                return 0;

            return obj.AccessRightsId.GetHashCode();

        }
    }
    /// <summary>
    /// Same rules as the account comparer, with Group in place of Account.
    /// </summary>
    public class GroupPermissionInfoEqualityComparer : IEqualityComparer<GroupPermissionInfo>
    {
        public bool Equals(GroupPermissionInfo x, GroupPermissionInfo y)
        {

            if (Object.ReferenceEquals(x, y))
                return true;

            if (x == null || y == null)
                return false;

            return (x.AccessRightsId == y.AccessRightsId && x.Group == y.Group);
        }

        public int GetHashCode(GroupPermissionInfo obj)
        {
            if (obj == null)
                return 0;

            if (obj.AccessRightsId == null)
                return 0;

            return obj.AccessRightsId.GetHashCode();

        }
    }
}
