/*
 * Concrete tree node whose Children and Parent are plain properties, marked as data contract
 * members for serialization.
 */
using System.Runtime.Serialization;

namespace TorveNor
{
    [DataContract]
    public class SimpleTreeNode : AbstractTreeNode
    {
        [DataMember]
        public override AbstractTreeNode[] Children { get; set; }
        
        [DataMember]
        public override AbstractTreeNode Parent { get; set; }
    }
}
