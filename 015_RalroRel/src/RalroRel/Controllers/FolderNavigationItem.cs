/*
 * Plain data holder for navigation tree nodes. The parameterless constructor gives an empty node,
 * and the other copies a FolderForTree and resolves its icon through ImageInfoExtension. Children
 * starts empty in both, and nothing here fills it.
 */
using System;
using System.Collections.Generic;
using RalroRel.Helpers;
using TorveNor.ServiceLayer.Services.Folder;

namespace RalroRel.Controllers
{
    /// <summary>
    /// One node of the folder navigation tree, built from the various folder view types; EntityId
    /// always equals FolderId for folders.
    /// </summary>
    public class FolderNavigationItem
    {
        #region Properties
        /// <summary>
        /// Settable only inside this class or a subclass.
        /// </summary>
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
        #endregion Properties

        public string IconUrl { get; set; }
        public string Color { get; set; }

        public List<FolderNavigationItem> Children = new List<FolderNavigationItem>();

        /// <summary>
        /// Only this constructor sets ShowInMenus to true; EntityClassName and EntityId stay null.
        /// </summary>
        public FolderNavigationItem() {
            FolderId = string.Empty;
            ShowInMenus = true;
            VirtualParents = new List<string>();
        }

        /// <summary>
        /// Uses the folder's IconUrl when set; otherwise the URL of its Icon image.
        /// </summary>
        public FolderNavigationItem(FolderForTree folder, ImageInfoExtension imageInfoExtension) {
            // An empty IconUrl counts as unset, just like null.
            IconUrl = String.IsNullOrEmpty(folder.IconUrl)
                ? imageInfoExtension.GetImage(folder.Icon, null)
                : folder.IconUrl;
            Color = folder.Color;
            HasChildren = folder.HasSubFolders;
            FolderId = folder.FolderID;
            ParentId = folder.EntityFolderID;
            // Set to the Folder type's full name, though the source object is a FolderForTree.
            EntityClassName = typeof(Folder).FullName;
            EntityId = FolderId;
            Label = folder.FolderName;
            ShowInTree = folder.ShowInTree;
            SubMenuBehavior = folder.SubMenuBehavior;
            SubMenuGroupName = folder.SubMenuGroupName;
            // ShowInMenus, IsWellKnownNode, Index and CustomLabel are not assigned here, so a node
            // built from a folder has false, false, 0 and null. This differs from the
            // parameterless constructor, which sets ShowInMenus to true.
            VirtualParents = new List<string>();
        }
    }
}
