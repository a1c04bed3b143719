/*
 * Contract that lists bus ids and accepts a message sent for one of those ids.
 */
namespace TorveNor.Utilities.Messaging
{
    public interface INotificationInterceptor
    {
        string[] BusIds { get; }

        void SendEvent(string busId, object message);
    }
}
