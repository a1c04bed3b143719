/*
 * DataContract enum; each member carries EnumMember, so WCF can serialize it by name.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService
{
    [DataContract]
    public enum TokenEncodingType
    {
        [EnumMember]
        URLEncoded,
        [EnumMember]
        URLEscaped,
        [EnumMember]
        None
    }
}
