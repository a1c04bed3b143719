/*
 * Address category carried in WCF data contracts, each member marked EnumMember.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    public enum AddressType
    {
        /// <summary>
        /// NotSpecified is zero, so an unset field reads as this.
        /// </summary>
        [EnumMember]
        NotSpecified,
        [EnumMember]
        Home,
        [EnumMember]
        Office,
        [EnumMember]
        Other
    }
}
