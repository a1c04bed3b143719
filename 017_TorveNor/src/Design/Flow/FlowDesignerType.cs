using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The type of flow designer that will show up based on an invariant of the flow.
    /// </summary>
    [DataContract]
    public enum FlowDesignerType
    {
        /// <summary>
        /// The standard flow designer.
        /// </summary>
        [EnumMember]
        Default,
        /// <summary>
        /// A designer that is constrained to a binary tree.
        /// </summary>
        [EnumMember]
        ConstrainedBinaryTree
    }
}
