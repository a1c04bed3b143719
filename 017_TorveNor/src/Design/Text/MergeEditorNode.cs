/*
 * A serializable record for one merge editor node: its name, path, design-text flag and node type.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Text
{
    [DataContract]
    public class MergeEditorNode
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public bool HasDesignText { get; set; }

        [DataMember]
        public MergeEditorNodeType DescriptionType { get; set; }
    }
}
