/*
 * Exposes a folder's assignment roles to a property editor. The role list is loaded from the
 * AssignmentRole cache on first read and can be replaced by the editor through the setter. The
 * comparer treats two entries as equal when their roles share an AssignmentRoleId, whatever folder
 * they came from.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Assignments;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [System.Serializable]
    public class ManageFolderAssignmentRoles : IValidationSource
    {
        string folderId;
        FolderAssignmentRoleInfo[] folderRoles;

        public ManageFolderAssignmentRoles(string folderId)
        {
            this.folderId = folderId;
        }

        [PropertyClassification(1, "Role Information", new string[] { "Roles" })]
        public FolderAssignmentRoleInfo[] FolderAssignmentRoles
        {
            get
            {
                // Lazy load: the list is fetched once, and assigning null makes the next read
                // fetch it again.
                if (folderRoles == null)
                {
                    folderRoles = GetFolderRolesInfo();
                }
                return folderRoles;
            }
            set
            {
                folderRoles = value;
            }
        }

        [PropertyHidden]
        public string EntityFolderId
        {
            get
            {
                return folderId;
            }
        }
        public FolderAssignmentRoleInfo[] GetFolderRolesInfo()
        {
            List<FolderAssignmentRoleInfo> entries = new List<FolderAssignmentRoleInfo>();
            AssignmentRole[] foundEntries = EntityCache<AssignmentRole>.GetCache().GetByFolder(folderId);
            foreach (var entry in foundEntries)
            {
                // Entries built from stored roles start with IsDirty false.
                entries.Add(new FolderAssignmentRoleInfo(entry.AssignmentRoleId, folderId) { IsDirty = false});
            }
            return entries.ToArray();
        }

        /// <summary>
        /// Always returns an empty array, so role edits never raise issues.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            return issues.ToArray();
        }

    }
    public class FolderAssignmentRoleInfoEqualityComparer : IEqualityComparer<FolderAssignmentRoleInfo>
    {
        public bool Equals(FolderAssignmentRoleInfo x, FolderAssignmentRoleInfo y)
        {

            if (Object.ReferenceEquals(x, y))
                return true;

            if (x == null || y == null)
                return false;

            // Only role ids are compared; the folder id each entry carries is ignored.
            return x.Role.AssignmentRoleId == y.Role.AssignmentRoleId;
        }

        public int GetHashCode(FolderAssignmentRoleInfo obj)
        {
            if (obj == null)
                return 0;

            // A null role id hashes to 0, which matches Equals treating two null ids as equal.
            if (obj.Role.AssignmentRoleId == null)
                return 0;

            return obj.Role.AssignmentRoleId.GetHashCode();

        }
    }
}
