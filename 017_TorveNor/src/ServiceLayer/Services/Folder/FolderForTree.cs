using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// A folder as a node of the folder tree: the folder and whether it can be opened further.
    /// </summary>
    [DataContract]
    public class FolderForTree
    {
        public FolderForTree()
        {
        }

        public FolderForTree(Folder folder) : this(folder, folder.HasSubFolders)
        {
        }

        public FolderForTree(Folder folder, bool hasSubFolders) : this(folder, hasSubFolders, folder.CanBeExpanded)
        {
        }

        /// <summary>
        /// canBeExpanded null means the node can be expanded when it has subfolders.
        /// </summary>
        public FolderForTree(Folder folder, bool hasSubFolders, bool? canBeExpanded)
        {
            this.Folder = folder;
            this.FolderID = folder.FolderID;
            this.FolderName = folder.EntityName;
            this.OrderNum = folder.FolderOrder;
            this.HasSubFolders = hasSubFolders;
            this.CanBeExpanded = canBeExpanded ?? hasSubFolders;
            this.EntityFolderID = folder.EntityFolderID;
            this.FullPath = folder.FullPath;
            this.ShowInTree = folder.ShowInTree;
            IFolderBehavior behavior = folder.GetFolderBehavior();
            this.SubMenuBehavior = behavior.GetSubMenuBehavior();
            this.SubMenuGroupName = behavior.SubMenuGroupName;
            // The look and feel gives the node's color and icon; IconUrl is left for the caller,
            // which turns the icon into a URL.
            LookAndFeel lookAndFeel = LookAndFeelHelper.GetForFolder(folder.FolderID);
            if (lookAndFeel != null)
            {
                this.Color = lookAndFeel.Color;
                this.Icon = lookAndFeel.Icon;
            }
        }

        [DataMember]
        public Folder Folder { get; set; }

        [DataMember]
        public string FolderID { get; set; }

        [DataMember]
        public string FolderName { get; set; }

        /// <summary>
        /// A name that replaces FolderName where the node is shown, e.g. for a favorite.
        /// </summary>
        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public bool HasSubFolders { get; set; }

        [DataMember]
        public bool CanBeExpanded { get; set; }

        [DataMember]
        public int OrderNum { get; set; }

        /// <summary>
        /// The id of the parent folder.
        /// </summary>
        [DataMember]
        public string EntityFolderID { get; set; }

        [DataMember]
        public string FullPath { get; set; }

        [DataMember]
        public bool ShowInTree { get; set; }

        [DataMember]
        public SubMenuBehavior SubMenuBehavior { get; set; }

        [DataMember]
        public string SubMenuGroupName { get; set; }

        [DataMember]
        public string Color { get; set; }

        [DataMember]
        public ImageInfo Icon { get; set; }

        [DataMember]
        public string IconUrl { get; set; }
    }
}
