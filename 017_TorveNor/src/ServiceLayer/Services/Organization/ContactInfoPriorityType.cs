/*
 * Preference rank of a contact entry; Primary is zero, the default when unset.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    public enum ContactInfoPriorityType
    {
        [EnumMember]
        Primary,
        [EnumMember]
        Secondry,
        [EnumMember]
        NotPreferred
    }
}
