/*
 * Data contract returned by account lookups: an array of accounts, an array of groups, and string
 * ids in BadIds, all serialized as data members.
 */
using System;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class AccountAndGroupsReturn
    {
        [System.Runtime.Serialization.DataMember]
        public Account[] AccountsInfo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Group[] GroupInfo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string[] BadIds { get; set; }
    }
}
