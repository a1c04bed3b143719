/*
 * Marks a user message as either incoming or outgoing.
 */
namespace TorveNor.ServiceLayer.Services.UserMessage
{
    public enum UserMessageDirection
    {
        Incoming,
        Outgoing
    }
}
