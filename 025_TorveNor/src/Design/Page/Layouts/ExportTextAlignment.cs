/*
 * Lists near, middle or far alignment for exported text, each serialized by member name.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    [DataContract]
    public enum ExportTextAlignment
    {
        [EnumMember]
        Near,
        [EnumMember]
        Middle,
        [EnumMember]
        Far,
    }
}
