/*
 * Where a property node's label goes; all four values are data contract members.
 */
namespace TorveNor.Design.Properties {
    [System.Runtime.Serialization.DataContractAttribute()]
    public enum ContextPropertyNodeLabelPosition : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Top = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Left = 2,
        /// <summary>
        /// None is a value of its own, separate from Unspecified, which is 0.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 3,
    }
}
