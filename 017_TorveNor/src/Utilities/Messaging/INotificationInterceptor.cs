/*
 * Lists the bus ids it covers and receives events, each with its bus id and message.
 */
namespace TorveNor.Utilities.Messaging
{
    public interface INotificationInterceptor
    {
        string[] BusIds { get; }
        void SendEvent(string busId, object message);
    }
}
