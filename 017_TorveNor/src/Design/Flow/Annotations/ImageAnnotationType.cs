using TorveNor.ServiceLayer;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// There are multiple ways to specify an image.
    /// The type is specified here.
    /// </summary>
    [DataContract]
    public enum ImageAnnotationType
    {
        /// <summary>
        /// Each member names a different source for the image.
        /// </summary>
        [EnumMember]
        StaticImage,
        [EnumMember]
        Document,
        [EnumMember]
        URL,
        [EnumMember]
        StoredImage
    } ;
}
