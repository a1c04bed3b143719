/*
 * Serializable node of the designer's quick-add tree. It carries an id, a path, a label,
 * information text, a node type, creation data, favorite state, an item kind and an image.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public sealed class QuickAddTreeNode
    {
        /// <summary>
        /// A new node starts as a non-favorite, collapsed Step item. FavoriteType is None from its
        /// initializer, and CanCreate stays false until it is set.
        /// </summary>
        public QuickAddTreeNode()
        {
            CanBeFavorite = false;
            ItemType = FlowStepToolboxItemType.Step;
            ExpandWhenLoaded = false;
        }

        [DataMember]
        public string NodeId { get; set; }

        [DataMember]
        public string NodePath { get; set; }

        [DataMember]
        public string Label { get; set; }

        [DataMember]
        public string Information { get; set; }

        [DataMember]
        public QuickAddTreeNodeType NodeType { get; set; }

        [DataMember]
        public bool CanCreate { get; set; }

        [DataMember]
        public StepCreationInfo CreationInfo { get; set; }

        [DataMember]
        public bool CanBeFavorite { get; set; }

        [DataMember]
        public FavoriteType FavoriteType { get; set; } = FavoriteType.None;

        [DataMember]
        public bool ExpandWhenLoaded { get; set; }

        [DataMember]
        public FlowStepToolboxItemType ItemType { get; set; }

        [DataMember]
        public ImageInfo Image { get; set; }
    }
}
