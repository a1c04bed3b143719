/*
 * Routes message operations by queue name to the queues held by MessageServerEndpoint and wires
 * message flow registrations to those queues. The instance methods, exposed through
 * IMessagingService, each look the queue up and throw a LoggedException when the name is unknown
 * before delegating to the queue. The static members keep per-queue stacks of pickup handlers and
 * a registry of subscriber thread jobs shared across the process. SyncQueueFlowRegistration picks
 * between a subscriber path, which restarts the queue's subscriber and its thread jobs, and a
 * passive path, which schedules jobs that add pickup handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;

namespace TorveNor.Data.Messaging
{
    [AutoRegisterService("MessagingService", typeof(IMessagingService))]
    public class MessagingService : IMessagingService
    {
        static Log LOG = new Log("Messaging Service");
        /// <summary>
        /// Keyed by queue name; a Stack means the most recently registered handler is the first one
        /// Pop or Peek returns.
        /// </summary>
        static ConcurrentDictionary<string, Stack<IMessagePickupHandler>> pickupHandlers = new ConcurrentDictionary<string, Stack<IMessagePickupHandler>>();
        /// <summary>
        /// Keyed by thread id of the form MQS-{registration key}-{flow number}, so a registration's
        /// jobs can be found and stopped by prefix when it is synced again.
        /// </summary>
        static ConcurrentDictionary<string, MessageSubscriberThreadJob> MESSAGE_SUBSCRIBER_THREAD_JOBS = new ConcurrentDictionary<string, MessageSubscriberThreadJob>();

        public MessageQueueMessage GetMessage(AbstractUserContext context, string messageQueue, string messageHandlerId, MessageFetchType messageFetchType, bool blockForMessage)
        {
            IMessageQueue iQueue = GetQueueByName(messageQueue);
            if (iQueue == null)
            {
                throw new LoggedException("Message Queue Not Found");
            }

            // The fetch type and blockForMessage are passed through unchanged; whether the call
            // waits is decided by the queue.
            return iQueue.GetMessage(messageHandlerId, messageFetchType, blockForMessage);
        }

        public void RenewLessageLease(AbstractUserContext context, string messageQueue, string messageHandlerId, string id)
        {
            IMessageQueue iQueue = GetQueueByName(messageQueue);
            if (iQueue == null)
            {
                throw new LoggedException("Message Queue Not Found");
            }

            iQueue.RenewMessageLease(messageHandlerId, id);
        }

        public void ReleaseMessageLease(AbstractUserContext context, string messageQueue, string messageHandlerId, string id)
        {
            IMessageQueue iQueue = GetQueueByName(messageQueue);
            if (iQueue == null)
            {
                throw new LoggedException("Message Queue Not Found");
            }

            iQueue.ReleaseMessageLease(messageHandlerId, id);
        }

        public void CompleteMessageLease(AbstractUserContext context, string messageQueue, string messageHandlerId, string id)
        {
            IMessageQueue iQueue = GetQueueByName(messageQueue);
            if (iQueue == null)
            {
                throw new LoggedException("Message Queue Not Found");
            }
            iQueue.CompleteMessageLease(messageHandlerId, id);
        }

        public void AddMessage(AbstractUserContext context, string messageQueue, string id, Byte[] data)
        {
            IMessageQueue iQueue = GetQueueByName(messageQueue);
            if (iQueue == null)
            {
                throw new LoggedException("Message Queue Not Found");
            }

            iQueue.PushMessage(id, data);
        }

        /// <summary>
        /// These static members only forward to MessageServerEndpoint, which holds the queue list
        /// itself.
        /// </summary>
        public static IMessageQueue[] AllQueues
        {
            get { return MessageServerEndpoint.AllQueues; }
        }
        public static void AddQueue(IMessageQueue queue)
        {
            MessageServerEndpoint.AddQueue(queue);
        }
        public static void RemoveQueue(string queueName)
        {
            MessageServerEndpoint.RemoveQueue(queueName);
        }
        public static IMessageQueue GetQueueByName(string queueName)
        {
            return MessageServerEndpoint.GetQueueByName(queueName);
        }

        public static void RegisterHandler(string queueName, IMessagePickupHandler handler)
        {
            GetHandlersForQueue(queueName).Push(handler);
        }

        /// <summary>
        /// Creates and stores an empty stack the first time a queue name is seen, so callers get a
        /// stack back and RegisterHandler can push straight onto the result.
        /// </summary>
        public static Stack<IMessagePickupHandler> GetHandlersForQueue(string queueName)
        {
            Stack<IMessagePickupHandler> pickupHandlersForQueue = null;

            if(!pickupHandlers.TryGetValue(queueName, out pickupHandlersForQueue))
            {
                pickupHandlersForQueue = new Stack<IMessagePickupHandler>();
                pickupHandlers.TryAdd(queueName, pickupHandlersForQueue);
            }

            return pickupHandlersForQueue;
        }

        /// <summary>
        /// A registration naming an unknown queue is ignored without error.
        /// </summary>
        public static void SyncQueueFlowRegistration(MessageQueueFlowRegistration queueFlowRegistration)
        {
            var queue = GetQueueByName(queueFlowRegistration.MessageQueueName);
            if (queue == null)
                return;

            if(queue is IMessageQueueSubscriber)
                RegisterSubscriptionMessageHandlers((IMessageQueueSubscriber)queue, queueFlowRegistration);
            else
                RegisterPassiveStyleFlowMessageHandlers(queue, queueFlowRegistration);
        }

        private static void RegisterSubscriptionMessageHandlers(IMessageQueueSubscriber messageQueue, 
            MessageQueueFlowRegistration registration)
        {
            if (messageQueue.IsRunning)
            {
                try
                {
                    messageQueue.StopSubscriber();
                }
                catch (Exception e)
                {
                    LOG.Warn("Error Stopping Message Queue Subscribers", new[] { e.ToString() });
                }
                    
            }
            // The trailing dash keeps registrations apart: the prefix MQS-1- matches MQS-1-2 but
            // not MQS-12-2.
            string jobStart = $"MQS-{registration.PrimaryKeyValue}-";
            // ConcurrentDictionary.Keys returns a snapshot, so removing entries inside this loop
            // does not disturb the enumeration.
            foreach (string key in MESSAGE_SUBSCRIBER_THREAD_JOBS.Keys)
            {
                if(key.StartsWith(jobStart))
                {
                    MESSAGE_SUBSCRIBER_THREAD_JOBS[key].Stop();
                    MESSAGE_SUBSCRIBER_THREAD_JOBS.TryRemove(key, out MessageSubscriberThreadJob val);
                }
            }
            // The subscriber is restarted only after the old jobs are stopped and removed, and
            // before the new jobs are queued.
            messageQueue.StartSubscriber();
            // Flow numbers start at 1: with three active flows and key 7 the jobs are MQS-7-1,
            // MQS-7-2 and MQS-7-3; zero flows leaves the subscriber running with no jobs.
            for (int i = 0; i < registration.NumberOfActiveFlows; i++)
            {
                string threadId = $"MQS-{registration.PrimaryKeyValue}-{i + 1}";
                MessageSubscriberThreadJob job = new MessageSubscriberThreadJob(messageQueue, registration, i + 1);
                MESSAGE_SUBSCRIBER_THREAD_JOBS[threadId] = job;
                ThreadJobService.AddToQueue(DateUtilities.Now(), job, threadId);
            }
        }
        private static void RegisterPassiveStyleFlowMessageHandlers(IMessageQueue messageQueue, 
            MessageQueueFlowRegistration registration)
        {
            // Numbering here starts at 0, e.g. two flows with key 7 give MQ-7-0 and MQ-7-1;
            // nothing is stopped or removed first, so each call schedules a further set of jobs.
            for (int i = 0; i < registration.NumberOfActiveFlows; i++)
            {
                var idAndQueue = $"MQ-{registration.PrimaryKeyValue}-{i}";
                if (messageQueue == null) continue;
                // idAndQueue is declared inside the loop, so each delegate captures its own id;
                // the pickup handler is added only when ThreadJobService runs the job, not during
                // this call.
                DefaultThreadJob threadJob = new DefaultThreadJob(new SimpleDelegate(() =>
                        {
                            messageQueue.AddPickupHandler(new RunFlowFromMessageHandler(idAndQueue, registration));
                        }));
                ThreadJobService.AddToQueue(DateUtilities.Now(), threadJob, idAndQueue);
            }
        }
    }
}
