/*
 * Queue handler identified by Id; HandleMessage receives the queue and one message.
 */
namespace TorveNor.Data.Messaging
{
    public interface IMessagePickupHandler
    {
        string Id { get; }
        MessageFetchType FetchType { get; }
        void HandleMessage(IMessageQueue messageQueue, MessageQueueMessage message);
    }
}
