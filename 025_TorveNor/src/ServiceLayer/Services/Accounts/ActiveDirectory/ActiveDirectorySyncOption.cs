/*
 * Scope of a directory sync: the entire domain, selected org units or selected groups, as a data
 * contract enum.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    [DataContract]
    public enum ActiveDirectorySyncOption
    {
        [EnumMember]
        EntireDomain,
        [EnumMember]
        SelectedOrgUnits,
        [EnumMember]
        SelectedGroups
    }
}
