using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Keeps the security folder of folders: the folder whose permissions apply to them, which is
    /// the folder itself when it does not inherit permissions (or is a root folder), and its
    /// parent's security folder otherwise.
    /// </summary>
    public static class FolderSecurityHelper
    {
        private static readonly ORM<Folder> folderOrm = new ORM<Folder>();

        /// <summary>
        /// True when the current user may use the given system folder.
        /// </summary>
        public static bool CanUseFolder(SystemFolder systemFolder)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            string folderId = FolderService.Instance.GetSystemFolderID(new SystemUserContext(), systemFolder);
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folderId, userContext.GetAccount().AccountID);
            return (permission & FolderPermission.CanUse) == FolderPermission.CanUse;
        }

        /// <summary>
        /// Sets the folder's security folder from its parent; true when it changed. The folder is
        /// not stored.
        /// </summary>
        public static bool SetSecurityFolder(Folder folder)
        {
            string securityFolderId = GetSecurityFolderId(folder);
            if (folder.SecurityFolderId == securityFolderId)
            {
                return false;
            }
            folder.SecurityFolderId = securityFolderId;
            return true;
        }

        /// <summary>
        /// The folder inherits permissions again: it and the folders below it that took their
        /// permissions from it now take them from its parent's security folder.
        /// </summary>
        public static void DisableSecurityFolder(Folder folder)
        {
            string oldSecurityFolderId = folder.FolderID;
            folder.IsSecurityFolder = false;
            folder.SecurityFolderId = GetSecurityFolderId(folder);
            folderOrm.Store(folder);
            UpdateSecurityForChildren(folder.FolderID, oldSecurityFolderId, folder.SecurityFolderId);
        }

        /// <summary>
        /// The folders below the folder whose security folder was oldSecurityFolderId get
        /// newSecurityFolderId.
        /// </summary>
        public static void UpdateSecurityForChildren(string folderId, string oldSecurityFolderId, string newSecurityFolderId)
        {
            if (oldSecurityFolderId == newSecurityFolderId)
            {
                return;
            }
            foreach (Folder child in FolderParentXref.GetAllChildrenOrderbyNestingLevel(folderId, ORMResultOrder.Ascending))
            {
                if (child.FolderID != folderId && child.SecurityFolderId == oldSecurityFolderId)
                {
                    child.SecurityFolderId = newSecurityFolderId;
                    folderOrm.Store(child);
                }
            }
        }

        /// <summary>
        /// After a folder moved: it (when it inherits) and the folders below it that shared its
        /// security folder take the security folder of the new parent.
        /// </summary>
        public static void UpdateSecurityOnMoveFolder(string folderId)
        {
            Folder folder = folderOrm.Fetch(folderId, false, false);
            if (folder == null)
            {
                return;
            }
            string oldSecurityFolderId = folder.SecurityFolderId;
            if (SetSecurityFolder(folder))
            {
                folderOrm.Store(folder);
                UpdateSecurityForChildren(folderId, oldSecurityFolderId, folder.SecurityFolderId);
            }
        }

        private static string GetSecurityFolderId(Folder folder)
        {
            if (!folder.InheritPermissions || string.IsNullOrEmpty(folder.EntityFolderID))
            {
                return folder.FolderID;
            }
            Folder parent = folderOrm.Fetch(folder.EntityFolderID, false, false);
            if (parent == null)
            {
                return folder.FolderID;
            }
            return string.IsNullOrEmpty(parent.SecurityFolderId) ? parent.FolderID : parent.SecurityFolderId;
        }
    }
}
