/*
 * Data contract that carries a success flag and a message, both serialized as data members.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    [DataContract]
    public class ActiveDirectoryLoginTestResult
    {
        [DataMember]
        public bool Success { get; set; }
        [DataMember]
        public string Message { get; set; }
    }
}
