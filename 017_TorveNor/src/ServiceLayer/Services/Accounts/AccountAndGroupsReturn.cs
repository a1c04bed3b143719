using System;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class AccountAndGroupsReturn
    {
        public Account[] AccountsInfo { get; set; }
        public Group[] GroupInfo { get; set; }
        public string[] BadIds { get; set; }
    }
}
