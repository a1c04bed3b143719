/*
 * Lists four kinds of image annotation source, each serialized by member name through
 * DataContract.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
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
        StoredImage,
    }
}
