/*
 * Data contract enums for annotation image sources and for horizontal and vertical alignment, each
 * member marked for DataContractSerializer.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// A member added without EnumMember is left out of the contract, so serializing that value
    /// fails.
    /// </summary>
    [DataContract]
    public enum ImageAnnotationType
    {
        [EnumMember]
        StaticImage,
        [EnumMember]
        Document,
        [EnumMember]
        URL,
        [EnumMember]
        StoredImage
    }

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
