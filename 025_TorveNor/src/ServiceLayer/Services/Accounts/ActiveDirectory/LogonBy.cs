/*
 * Logon identifier kind, Uid or EmailAddress, as a data contract enum.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    [DataContract]
    public enum LogonBy
    {
        [EnumMember]
        Uid,
        [EnumMember]
        EmailAddress
    }
}
