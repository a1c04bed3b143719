/*
 * Stored, exportable record that names an account as a user message recipient; the account id is
 * mapped through KeyFieldConverter, and both properties are marked writable.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.UserMessage
{
    [ORMEntity("user_message_user_recipient")]
    [Writable]
    [Exportable]
    public class UserMessageUserRecipient : BaseORMEntity
    {
        [WritableValue, ORMPrimaryKeyField]
        public string Id { get; set; }

        [WritableValue, ORMField(typeof(KeyFieldConverter))]
        public string AccountId { get; set; }
    }
}
