/*
 * Queue that can also be started and stopped as a subscriber.
 */
namespace TorveNor.Data.Messaging
{
	public interface IMessageQueueSubscriber : IMessageQueue
	{
		void StartSubscriber();
		void StopSubscriber();

		bool IsRunning { get; }

		MessageQueueMessage GetMessageBySubscribing( MessageFetchType fetchType );
	}
}
