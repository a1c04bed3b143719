/*
 * Lists the body formats a user message can have: plain text or HTML.
 */
namespace TorveNor.ServiceLayer.Services.UserMessage
{
    public enum UserMessageBodyType
    {
        Text,
        HTML
    }
}
