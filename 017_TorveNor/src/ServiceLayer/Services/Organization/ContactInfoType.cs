/*
 * Top-level contact info categories, serialized through the DataContract and EnumMember
 * attributes.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    public enum ContactInfoType
    {
        /// <summary>
        /// Address is zero, so an unset value reads as Address.
        /// </summary>
        [EnumMember]
        Address,
        [EnumMember]
        Phone,
        [EnumMember]
        EmailAddress,
        [EnumMember]
        InstantMessengerAddress,
        [EnumMember]
        Other
    }
}
