/*
 * Enum of thread choices for messages; SenderThread is 0 and so the default value.
 */
namespace TorveNor.Utilities.Messaging
{
    public enum MessageThreadOption
    {
        SenderThread,
        UIThread,
        BackgroundThread
    }
}
