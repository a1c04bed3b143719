using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.Messaging
{
    /// <summary>
    /// One handler of a subscriber queue: takes the messages the subscription delivers, one after
    /// another, and runs the registered flow for each (like RunFlowFromMessageHandler does for
    /// passive queues), until it is stopped. It runs in a job queue of its own, named by its Id.
    /// </summary>
    public class MessageSubscriberThreadJob : IThreadJob
    {
        private static Log log = new Log("MessageQueue");

        /// <summary>
        /// How long the job waits when the subscription had no message.
        /// </summary>
        private const int NoMessageWaitInMilliseconds = 250;

        private readonly IMessageQueueSubscriber messageQueue;
        private readonly MessageQueueFlowRegistration registration;
        private readonly string id;
        private volatile bool stopped;

        public MessageSubscriberThreadJob(IMessageQueueSubscriber messageQueue, MessageQueueFlowRegistration registration, int number)
        {
            this.messageQueue = messageQueue;
            this.registration = registration;
            this.id = $"MQS-{registration.PrimaryKeyValue}-{number}";
        }

        public string Id
        {
            get { return id; }
        }

        public void Run()
        {
            while (!stopped && messageQueue.IsRunning)
            {
                MessageQueueMessage message = null;
                try
                {
                    message = messageQueue.GetMessageBySubscribing(registration.FetchType);
                    if (message == null)
                    {
                        System.Threading.Thread.Sleep(NoMessageWaitInMilliseconds);
                        continue;
                    }

                    FlowEngine.Start(FlowEngine.GetFlow(registration.FlowId), new FlowStateData(
                        new KeyValuePairDataStructure("Message", message),
                        new KeyValuePairDataStructure("HandlerId", Id)
                        ));

                    // Only auto-unlock leases are completed here; with plain LockMessage the flow
                    // completes or releases the lease itself.
                    if (registration.FetchType == MessageFetchType.LockMessageWithAutoUnlock)
                    {
                        messageQueue.CompleteMessageLease(id, message.Id);
                    }
                }
                catch (Exception e)
                {
                    if (message != null && (registration.FetchType == MessageFetchType.LockMessage || registration.FetchType == MessageFetchType.LockMessageWithAutoUnlock))
                    {
                        messageQueue.ReleaseMessageLease(id, message.Id);
                    }
                    log.Warn(e, "error handling message");
                }
            }
        }

        /// <summary>
        /// The job ends after the message it handles, if any.
        /// </summary>
        public void Stop()
        {
            stopped = true;
        }
    }
}
