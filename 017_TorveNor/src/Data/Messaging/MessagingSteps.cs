using TorveNor.Design.Flow;
using System;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.Data.Messaging
{
    /// <summary>
    /// Each method looks the queue up by name and throws a business rule exception when it is
    /// missing, unlike the step classes, which do not check.
    /// </summary>
    [Obsolete]
    public class MessagingSteps
    {
        /// <summary>
        /// Deprecated. Use the "Get Message" or "Get String Message" steps instead.
        /// </summary>
        [Obsolete]
        [ExcludeMethodOnAutoRegister()]
        public MessageQueueMessage GetMessage(
            string messageQueueName,
            string messageHandlerId,
            MessageFetchType fetchType,
            bool blockForMessage = false)
        {
            IMessageQueue queue = MessagingService.GetQueueByName(messageQueueName);

            if (queue == null)
            {
                throw new BusinessRuleException("Message queue " + messageQueueName + " was not found");
            }

            // Blocking is off by default, so without blockForMessage the call returns what is
            // available right now.
            return queue.GetMessage(messageHandlerId, fetchType, blockForMessage);
        }

        /// <summary>
        /// Renews the message lease.
        /// </summary>
        /// <param name="messageQueueName">Name of the message queue.</param>
        /// <param name="id">The id.</param>
        [Obsolete]
        [ExcludeMethodOnAutoRegister()]
        public void RenewMessageLease(
            string messageQueueName,
            string messageHandlerId,
            string id)
        {
            IMessageQueue queue = MessagingService.GetQueueByName(messageQueueName);

            if (queue == null)
            {
                throw new BusinessRuleException("Message queue " + messageQueueName + " was not found");
            }

            // Leases are tied to a handler id, so the same handler id that fetched the message has
            // to be passed back here.
            queue.RenewMessageLease(messageHandlerId, id);
        }

        /// <summary>
        /// Frees up the lock on the item to so that it will be returned as a candidate on QueryMessages calls.
        /// </summary>
        /// <param name="messageQueueName">Name of the message queue.</param>
        /// <param name="id">The id.</param>
        [Obsolete]
        [ExcludeMethodOnAutoRegister()]
        public void ReleaseMessageLease(
            string messageQueueName,
            string messageHandlerId,
            string id)
        {
            IMessageQueue queue = MessagingService.GetQueueByName(messageQueueName);

            if (queue == null)
            {
                throw new BusinessRuleException("Message queue " + messageQueueName + " was not found");
            }

            // After release the message becomes a candidate again for other fetches.
            queue.ReleaseMessageLease(messageHandlerId, id);
        }

        /// <summary>
        /// Deletes the specified message from the queue.
        /// </summary>
        /// <param name="messageQueueName">Name of the message queue.</param>
        /// <param name="id">The id.</param>
        [Obsolete]
        [ExcludeMethodOnAutoRegister()]
        public void CompleteMessageLease(
            string messageQueueName,
            string messageHandlerId,
            string id)
        {
            IMessageQueue queue = MessagingService.GetQueueByName(messageQueueName);

            if (queue == null)
            {
                throw new BusinessRuleException("Message queue " + messageQueueName + " was not found");
            }

            // Completing the lease removes the message, so it must follow successful processing.
            queue.CompleteMessageLease(messageHandlerId, id);
        }

        /// <summary>
        /// Posts a message to a queue. This is not a dynamic step and should not be used much going forward. It is available still 
        /// to allow posting messages via a rule.
        /// </summary>
        /// <param name="messageQueueName">Name of the message queue.</param>
        /// <param name="id">The id.</param>
        /// <param name="message">The message.</param>
        [Obsolete]
        public void PostMessageWithId(
            [SelectStringEditor("QueueNames", SelectStringEditorType.DropdownList, true)]
            string messageQueueName, 
            string id,
            byte[] message)
        {
            IMessageQueue queue = MessagingService.GetQueueByName(messageQueueName);

            if (queue == null)
            {
                throw new BusinessRuleException("Message queue " + messageQueueName + " was not found");
            }

            // The push runs as a background job scheduled for now, so this method returns before
            // the message is on the queue and any push failure is not seen by the caller.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(new SimpleDelegate(() =>  {
                queue.PushMessage(id, message);
            })));
        }
    }
}
