using System;
using System.Runtime.Serialization;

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
    }
}
