/*
 * Holds one node of a folder navigation tree: folder and parent ids, label, icon, colour, menu and
 * tree display flags, and a mutable Children list that callers fill. The FolderForTree,
 * FolderViewData and SubFolderViewData constructors each map a different folder source onto these
 * fields. Each of them marks the entity as the Folder type, with EntityId equal to FolderId. Two
 * comparison methods decide whether two nodes stand for the same folder, one by id alone and one
 * by id and label.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Folder;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;

namespace ZalvoVia.MVC.Host.Controllers
{
    public class FolderNavigationItem
    {
        #region Properties
        public string FolderId { get; protected set; }
        public string ParentId { get; set; }
        public string EntityClassName { get; private set; }
        public String EntityId { get; private set; }
        public List<string> VirtualParents { get; set; }
        public bool ShowInTree { get; set; }
        public SubMenuBehavior SubMenuBehavior { get; set; }
        public string SubMenuGroupName { get; set; }
        public bool ShowInMenus { get; set; }
        public bool HasChildren { get; set; }
        public string Label { get; set; }
        public string CustomLabel { get; set; }
        public bool IsWellKnownNode { get; set; }
        public int Index { get; set; }
        internal bool IsInitialized { get; set; }
        #endregion Properties

        public string IconUrl { get; set; }
        public string Color { get; set; }

        public List<FolderNavigationItem> Children = new List<FolderNavigationItem>();

        /// <summary>
        /// Defaults used directly and by the chained constructors: an empty FolderId, shown in
        /// menus, and a non-null VirtualParents list.
        /// </summary>
        public FolderNavigationItem() {
            FolderId = string.Empty;
            ShowInMenus = true;
            VirtualParents = new List<string>();
        }

        /// <summary>
        /// Prefers the folder's explicit IconUrl; when it is null or empty, the Icon name is turned
        /// into an image URL through GetImage. This constructor does not chain to the default one,
        /// so it creates VirtualParents itself and ShowInMenus stays false.
        /// </summary>
        public FolderNavigationItem(FolderForTree folder) {
            IconUrl = String.IsNullOrEmpty(folder.IconUrl)
                ? HtmlHelperExtensions.GetImage(folder.Icon, null)
                : folder.IconUrl;
            Color = folder.Color;
            HasChildren = folder.HasSubFolders;
            FolderId = folder.FolderID;
            ParentId = folder.EntityFolderID;
            EntityClassName = typeof(Folder).FullName;
            EntityId = FolderId;
            Label = folder.FolderName;
            ShowInTree = folder.ShowInTree;
            SubMenuBehavior = folder.SubMenuBehavior;
            SubMenuGroupName = folder.SubMenuGroupName;
            VirtualParents = new List<string>();
        }

        public FolderNavigationItem(Folder folder)
        {
            if (folder != null) {
            }
        }

        /// <summary>
        /// When folderViewData is null, only the defaults from the parameterless constructor remain
        /// and the folderId argument is not stored.
        /// </summary>
        public FolderNavigationItem(string folderId, FolderViewData folderViewData)
            : this() {
                if (folderViewData != null) {
                    FolderId = folderId;
                    // The first entry of Parents is taken as the direct parent; with no parents
                    // the node gets an empty ParentId.
                    ParentId = folderViewData.Parents.Length > 0 ? folderViewData.Parents[0].FolderId : string.Empty;
                    EntityClassName = typeof (Folder).FullName;
                    EntityId = FolderId;
                    Label = folderViewData.FolderName;
                    ShowInTree = folderViewData.ShowInTree;
                }
        }

        /// <summary>
        /// Matches on FolderId alone, so two nodes with different labels for the same folder count
        /// as the same entity.
        /// </summary>
        public bool IsSameEntity(FolderNavigationItem item) {
            if (item == null)
                return false;
            if (FolderId == item.FolderId)
                return true;
            return false;
        }

        /// <summary>
        /// Stricter than IsSameEntity: both Label and FolderId must be equal, compared ordinally,
        /// with null equal to null.
        /// </summary>
        public bool IsSame(FolderNavigationItem item)
        {
            if (item == null)
                return false;
            if (Label == item.Label && string.Equals(FolderId, item.FolderId))
                return true;
            return false;
        }

        /// <summary>
        /// Sub-folder nodes are always shown in the tree; ParentId is not set here and stays null.
        /// </summary>
        public FolderNavigationItem(SubFolderViewData subFolderData) : this() {
            FolderId = subFolderData.FolderId;
            EntityClassName = typeof (Folder).FullName;
            EntityId = FolderId;
            Label = subFolderData.FolderDisplayName;
            ShowInTree = true;
            HasChildren = subFolderData.HasSubFolders;
            SubMenuBehavior = subFolderData.SubMenuBehavior;
            SubMenuGroupName = subFolderData.SubMenuGroupName;
        }
    }
}
