/*
 * Declares a socket message handler delegate, short-backed message type codes, a broadcast or
 * block policy, and a one-method contract that sends EventData and reports a bool.
 */
namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public delegate void MessageHandlerDelegate(SocketClient socket, DataPacket packet);

    public enum MessageTypes : short
    {
        // Communication//
        Welcome = 1,
        Ack = 2,

        // Socket Keep Alive //
        Heartbeat = 3,
        Wakeup = 4,

        // Hybrid Support //
        InstanceName = 5,
    }

    public enum ThreadBroadcastPolicy
    {
        Broadcast,
        Block
    }
    public interface IEventsProcessor
    {
        bool SendEvent( EventData data );
    }
}
