/*
 * Node kinds in the merge editor; EnumMember makes each member name its serialized value, so
 * renaming a member changes the wire format.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Text
{
    [DataContract]
    public enum MergeEditorNodeType
    {
        [EnumMember]
        Category,

        [EnumMember]
        Data,

        [EnumMember]
        DynamicData,

        [EnumMember]
        CalculatedData
    }
}
