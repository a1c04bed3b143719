/*
 * Stored, exportable record that names a group by id as a user message recipient, with both
 * properties marked writable for configuration storage.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.UserMessage
{
    [ORMEntity("user_message_group_recipient")]
    [Writable]
    [Exportable]
    public class UserMessageGroupRecipient : BaseORMEntity
    {
        [WritableValue, ORMPrimaryKeyField]
        public string Id { get; set; }

        [WritableValue, ORMField]
        public string GroupId { get; set; }
    }
}
