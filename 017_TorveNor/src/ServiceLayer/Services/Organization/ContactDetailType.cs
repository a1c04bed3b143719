/*
 * Kinds of contact detail, from phone, pager and fax to email and messenger entries.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    public enum ContactDetailType
    {
        /// <summary>
        /// Phone is zero and so the default value.
        /// </summary>
        [EnumMember]
        Phone,
        [EnumMember]
        Pager,
        [EnumMember]
        Fax,
        [EnumMember]
        Email,
        [EnumMember]
        MSN,
        [EnumMember]
        GoogleTalk,
        [EnumMember]
        IMOther
    }
}
