/*
 * Serializable vertical alignments; LabelAnchorPoint shifts their values (0 to 2) left by two
 * bits.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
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
