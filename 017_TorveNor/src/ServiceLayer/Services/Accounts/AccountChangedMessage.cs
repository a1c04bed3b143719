/*
 * Platform event that carries only the id of an account; the empty constructor leaves AccountId
 * null for a serializer or caller to set later.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [DataContract]
    public class AccountChangedMessage : IPlatformEvent
    {
        public AccountChangedMessage()
        {
        }

        public AccountChangedMessage(string accountId)
        {
            this.AccountId = accountId;
        }

        [DataMember]
        public string AccountId { get; set; }
    }
}
