/*
 * Directory schema kind, ActiveDirectory or OpenLDAP, as a data contract enum.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    [DataContract]
    public enum LDAPSchema
    {
        [EnumMember]
        ActiveDirectory,
        [EnumMember]
        OpenLDAP
    }
}
