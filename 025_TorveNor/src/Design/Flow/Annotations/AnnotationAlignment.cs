/*
 * Defines horizontal and vertical alignment choices for annotations. Both enums are DataContract
 * types, so their members are serialized by name.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    [DataContract]
    public enum AnnotationHorizontalAlignment
    {
        [EnumMember]
        Left,
        [EnumMember]
        Center,
        [EnumMember]
        Right
    }

    [DataContract]
    public enum AnnotationVerticalAlignment
    {
        [EnumMember]
        Top,
        [EnumMember]
        Center,
        [EnumMember]
        Bottom
    }
}
