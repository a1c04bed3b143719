/*
 * Serializable horizontal alignments; LabelAnchorPoint packs their values (0 to 2) into its low
 * bits.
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
}
