/*
 * Message type codes stored as short, numbered 1 to 5, with none at 0.
 */
namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public enum MessageTypes : short
    {
        Welcome = 1,
        Ack = 2,
        Heartbeat = 3,
        Wakeup = 4,
        InstanceName = 5
    }

}
