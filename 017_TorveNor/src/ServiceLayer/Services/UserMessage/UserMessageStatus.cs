/*
 * Holds the read state of a user message, which UpdateMessageStatus changes.
 */
namespace TorveNor.ServiceLayer.Services.UserMessage
{
    public enum UserMessageStatus
    {
        Unread,
        Read
    }
}
