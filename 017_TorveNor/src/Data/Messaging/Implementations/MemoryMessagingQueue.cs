/*
 * Holds queue messages in process memory: a FIFO of undelivered messages, plus a dictionary of
 * leased messages keyed by id, each with an expiry and the handler that took it. Getting a message
 * dequeues, pops or peeks the FIFO, and locking moves the message into the leased dictionary;
 * expired leases go back to the FIFO tail on later gets. Pushes can hand a message straight to a
 * pickup handler from the base class instead of queueing it. A settings entity stores the queue
 * names and lease time and, on initialize and after save, registers a memory queue for each name
 * not already known to MessagingService.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TorveNor.Data.Messaging.Implementations
{
    public class MemoryMessageQueue : BaseMessageQueue
    {
        /// <summary>
        /// Lease length used for every lock and renewal, fixed at construction.
        /// </summary>
        private readonly TimeSpan _leaseTimeSpan;

        public MemoryMessageQueue(String name, TimeSpan leaseTimeSpan) : base(name)
        {
            this._leaseTimeSpan = leaseTimeSpan;
        }

        /// <summary>
        /// Messages waiting for delivery, oldest first; also the object that GetMessage locks on.
        /// </summary>
        private ConcurrentQueue<MessageQueueMessage> notDeliveredMessages =
            new ConcurrentQueue<MessageQueueMessage>();

        /// <summary>
        /// Leased messages by message id; an entry returns to notDeliveredMessages once its
        /// ExpireDate has passed and a get runs.
        /// </summary>
        private ConcurrentDictionary<String, MessageInfo> messagesLeased =
            new ConcurrentDictionary<string, MessageInfo>();

        public override MessageQueueMessage GetMessage(String handlerId, MessageFetchType messageFetchType,
            bool blockForMessage)
        {
            if (!blockForMessage)
            {
                // Quick exit for non-blocking callers when nothing is queued or leased; if
                // anything is leased, the call goes on to check for expired leases.
                if (notDeliveredMessages.Count == 0 && messagesLeased.Count == 0)
                {
                    return null;
                }
            }

            // The lock serializes getters only; pushes and lease calls do not take it.
            lock (notDeliveredMessages)
            {
                MessageQueueMessage message = TryToGetMessage(notDeliveredMessages, handlerId, messageFetchType);

                if (message == null && messagesLeased.Count > 0)
                {
                    DateTime dateNow = DateUtilities.Now();

                    // Check for any length out messages.
                    foreach (KeyValuePair<String, MessageInfo> keypair in messagesLeased.ToArray())
                    {
                        // An expired lease is moved back to the queue tail, so a message its
                        // handler never completed is delivered again, after any messages already
                        // waiting.
                        if (keypair.Value.ExpireDate < dateNow)
                        {
                            MessageInfo outBack;
                            messagesLeased.TryRemove(keypair.Key, out outBack);
                            notDeliveredMessages.Enqueue(keypair.Value.Message);
                        }
                    }
                }

                // Each pass tries once and then sleeps 50 ms, even when the try succeeded; a
                // non-blocking call leaves after the first pass, and a blocking call keeps polling
                // and requeuing expired leases until a message arrives. Pushes do not need the
                // lock, so they can end the wait.
                while (message == null)
                {
                    message = TryToGetMessage(notDeliveredMessages, handlerId, messageFetchType);
                    Thread.Sleep(50);

                    if (!blockForMessage)
                    {
                        break;
                    }

                    if (message == null)
                    {
                        RequeueExpiredLeases();
                    }
                }

                return message;
            }
        }

        public override bool GetMessageWhenHandlerAdded()
        {
            return true;
        }

        /// <summary>
        /// Iterates a snapshot so entries can be removed while looping; TryRemove must succeed
        /// before requeuing, so an entry taken by another thread in the meantime is not queued
        /// twice.
        /// </summary>
        private void RequeueExpiredLeases()
        {
            DateTime dateNow = DateUtilities.Now();
            foreach (KeyValuePair<String, MessageInfo> keypair in messagesLeased.ToArray())
            {
                MessageInfo outBack;
                if (keypair.Value.ExpireDate < dateNow && messagesLeased.TryRemove(keypair.Key, out outBack))
                {
                    notDeliveredMessages.Enqueue(keypair.Value.Message);
                }
            }
        }

        private MessageQueueMessage TryToGetMessage(ConcurrentQueue<MessageQueueMessage> messagesToCheck,
            String handlerId ,MessageFetchType messageFetchType)
        {
            MessageQueueMessage message = null;
            // While Retrieval and Lease
            if (messageFetchType == MessageFetchType.LockMessage ||
                messageFetchType == MessageFetchType.LockMessageWithAutoUnlock)
            {
                // A locked message leaves the queue and is recorded with an expiry of now plus the
                // lease and the requesting handler; if the id is already leased, TryAdd fails and
                // this message gets no lease record.
                if (messagesToCheck.TryDequeue(out message))
                {
                    messagesLeased.TryAdd(message.Id, new MessageInfo(DateUtilities.Now().Add(this._leaseTimeSpan), message, handlerId));
                }
            }
            // Remove While Retrieval
            else if (messageFetchType == MessageFetchType.PopMessage)
            {
                // Pop removes the message with no lease record, so it is never requeued.
                messagesToCheck.TryDequeue(out message);
            }
            // Just peek while retrieval
            else
            {
                // Peek leaves the message at the head, so later gets see it again.
                messagesToCheck.TryPeek(out message);
            }

            return message;
        }


        public override void RenewMessageLease(string handlerId, string id)
        {
            MessageInfo message = null;
            // Unknown or already removed ids are ignored without error; only the handler that
            // holds the lease may change it.
            if (!messagesLeased.TryGetValue(id, out message)) return;
            if (message == null) return;
            if (message.HandlerId != handlerId)
            {
                throw new LoggedException("cannot complete a message leased by another handler");
            }

            // Renew the lease timeout
            message.ExpireDate = DateUtilities.Now().Add(_leaseTimeSpan);
        }

        public override void ReleaseMessageLease(String handlerId, String id)
        {
            MessageInfo message = null;
            if (!messagesLeased.TryGetValue(id, out message)) return;
            if (message == null) return;
            if (message.HandlerId != handlerId)
            {
                throw new LoggedException("cannot release a message leased by another handler");
            }

            // The message goes back to the tail of the queue, behind any messages pushed since it
            // was leased.
            if (messagesLeased.TryRemove(message.Message.Id, out message))
            {
                notDeliveredMessages.Enqueue(message.Message);
            }
        }

        public override void CompleteMessageLease(String handlerId, String id)
        {
            MessageInfo message = null;
            if (!messagesLeased.TryGetValue(id, out message)) return;
            if (message == null) return;
            if (message.HandlerId != handlerId)
            {
                throw new LoggedException("cannot complete a message leased by another handler");
            }

            // Completion only drops the lease record; the message has already left the queue, so
            // nothing else holds it.
            messagesLeased.TryRemove(message.Message.Id, out message);
        }


        public override bool IsMessageLocked(string id)
        {
            MessageInfo message = null;
            // An entry whose expiry has passed but that has not yet been requeued counts as
            // unlocked.
            if (messagesLeased.TryGetValue(id, out message) && message.ExpireDate > DateUtilities.Now())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Leased messages are not counted.
        /// </summary>
        public override long MessageCount => notDeliveredMessages.Count;

        public override void PushMessage(string id, byte[] message)
        {
            // The duplicate check looks only at queued messages, not at leased ones.
            if (notDeliveredMessages.ToArray().FirstOrDefault(mess => mess.Id == id) != null)
            {
                throw new LoggedException("Cannot add message with a duplicate id");
            }

            if (message == null)
            {
                throw new LoggedException("Cannot add an empty message");
            }


            // When a handler is available the message goes to it directly: lock handlers get a
            // lease record and nothing is queued, peek handlers leave the message queued, and any
            // other fetch type gets it with no record kept.
            IMessagePickupHandler handler = GetNextPickupHandler();
            MessageQueueMessage messageQueueMessage = new MessageQueueMessage(id, message);

            if (handler != null)
            {
                if (handler.FetchType == MessageFetchType.LockMessage ||
                    handler.FetchType == MessageFetchType.LockMessageWithAutoUnlock)
                {
                    messagesLeased.TryAdd(messageQueueMessage.Id, new MessageInfo(DateUtilities.FastNow().Add(this._leaseTimeSpan), messageQueueMessage, handler.Id));
                }
                else if (handler.FetchType == MessageFetchType.PeekMessage)
                {
                    notDeliveredMessages.Enqueue(messageQueueMessage);
                }

                handler.HandleMessage(this, messageQueueMessage);
            }
            else
            {
                notDeliveredMessages.Enqueue(messageQueueMessage);
            }
        }

        public override void PushMessage(String id, String message)
        {
            throw new NotImplementedException("Functionality Not Supported by Memory Message Queue");
        }
        public override void PushMessage(MessageQueueMessage message)
        {
            throw new NotImplementedException("Functionality Not Supported by Memory Message Queue");
        }

        public override MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType fetchType, string attribute1QueryValue, string attribute2QueryValue,
            string attribute3QueryValue, string attribute4QueryValue, string attribute5QueryValue)
        {
            throw new NotImplementedException("Functionality Not Supported by Memory Message Queue");
        }
        
        
        public override void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message)
        {
            // Completion runs before the push, so a rejected push (duplicate id or null payload)
            // still leaves the consumed message completed.
            CompleteMessageLease(handlerId, consumeMessageId);
            PushMessage(pushMessageId, message);
        }


        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage,
            DateTime? afterDateTime)
        {
            throw new NotImplementedException("Functionality Not Supported by Memory Message Queue");
        }

        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage,
            long afterSequence)
        {
            throw new NotImplementedException("Functionality Not Supported by Memory Message Queue");
        }
    }

    /// <summary>
    /// Mutable record of one lease: when it expires, which message it covers and which handler
    /// holds it; RenewMessageLease changes ExpireDate in place.
    /// </summary>
    public class MessageInfo
    {
        private DateTime expireDate;

        private MessageQueueMessage messageQueue;

        //The handler who gathered this message

        private string handlerId;

        public MessageInfo(DateTime expireDate, MessageQueueMessage messageQueue, string handlerId)
        {
            this.expireDate = expireDate;
            this.messageQueue = messageQueue;
            this.handlerId = handlerId;
        }

        public DateTime ExpireDate
        {
            get { return expireDate; }
            set { this.expireDate = value; }
        }

        public MessageQueueMessage Message
        {
            get { return messageQueue; }
            set { this.messageQueue = value; }
        }

        public string HandlerId
        {
            get { return handlerId; }
            set { this.handlerId = value; }
        }
    }

    [ORMEntity("memory_queue_config")]
    public class MemoryMessageQueueConfiguration : AbstractModuleSettings, IInitializable
    {
        /// <summary>
        /// Queue names stored as one pipe-separated string.
        /// </summary>
        [ORMField] private string memoryMessageQueues;

        /// <summary>
        /// Lease length in milliseconds; the default of 300000 is five minutes.
        /// </summary>
        [ORMField] private long leaseTime = (long) TimeSpan.FromMinutes(5).TotalMilliseconds;

        public MemoryMessageQueueConfiguration() : base()
        {
            this.EntityName = "Messaging:  Memory Message Queues";
        }

        [ArrayEmptyRule]
        [PropertyClassification("Memory Queues")]
        public string[] MemoryMessageQueues
        {
            get
            {
                // Null reads as an empty array and empty segments are dropped, so "a||b" gives a
                // and b; a name containing | would split on the next read.
                return (memoryMessageQueues ?? "").Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            }
            set
            {
                if (value == null)
                {
                    this.memoryMessageQueues = null;
                    return;
                }
                memoryMessageQueues = String.Join("|", value);
            }
        }

        [PropertyClassification("Memory Queues")]
        public TimeSpan LeaseTimeSpan
        {
            get { return TimeSpan.FromMilliseconds(leaseTime); }
            set { this.leaseTime = (long) value.TotalMilliseconds; }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account acct = userContext.GetAccount();
            FolderPermission permissions =
                FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID,
                    acct.AccountID);
            // Edit is offered if the account can administrate the entity's folder, holds the
            // portal administrator right or is an administrator; otherwise no actions are
            // returned. The folder permission is read with a system context.
            if (((FolderPermission.CanAdministrate == (FolderPermission.CanAdministrate & permissions))
                 || (acct.GetUserRights<PortalAdministratorModuleRight>() != null)
                 || (acct.IsAdministrator())))
            {
                return new BaseActionType[]
                {
                    new EditEntityAction(GetType(), "Edit", null)
                };
            }
            else
            {
                return new BaseActionType[] { };
            }
        }


        public void Initialize()
        {
            // Uses the stored settings rather than this instance's fields.
            SyncQueues(ModuleSettingsAccessor<MemoryMessageQueueConfiguration>.GetSettings());
        }

        public override void AfterSave()
        {
            base.AfterSave();

            // Saving registers any newly listed queues at once.
            SyncQueues(this);
        }

        private static void SyncQueues(MemoryMessageQueueConfiguration queueInfo)
        {
            if (queueInfo.MemoryMessageQueues != null)
            {
                foreach (string queueStr in queueInfo.MemoryMessageQueues)
                {
                    // In this case, we are not configured for this queue.
                    if (MessagingService.GetQueueByName(queueStr) == null)
                    {
                        MessagingService.AddQueue(new MemoryMessageQueue(queueStr, queueInfo.LeaseTimeSpan));
                    }
                }
            }
        }
    }
}
