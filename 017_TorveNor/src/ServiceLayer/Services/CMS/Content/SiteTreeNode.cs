/*
 * A serializable tree node with a name and a path, whose Nodes array holds its child nodes
 * recursively.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    [DataContract]
    public class SiteTreeNode
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public SiteTreeNode[] Nodes { get; set; }
    }
}
