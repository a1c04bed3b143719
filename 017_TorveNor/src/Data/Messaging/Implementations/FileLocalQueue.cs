/*
 * Keeps one named queue's messages on disk in a DataStore of MessageQueueMessage, placed under the
 * instance base directory, and maps queue operations onto the store's item states. Pushing stores
 * an item as Current with five indexed attribute values. Locking fetches move items to Locked with
 * Current as the future state at the end of the lease, pops move them to Deleted, and peeks read
 * without changing state. Renew, release and complete act on one item by id, and the lease length
 * is read from the queue's configuration on every call. Single-message reads poll the store, while
 * batch reads select by date or by add order and stamp one lease id on the whole batch.
 */
using CyroTec.Data.DataStore;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using static TorveNor.ServiceLayer.Settings;
using System.IO;
using System.Threading;

namespace TorveNor.Data.Messaging.Implementations
{
    public class FileLocalQueue : AbstractLocalQueue
    {
        /// <summary>
        /// Queue definition whose Name picks the storage folder and whose Config.LeaseTimeInSeconds
        /// sets the length of every lock and renewal.
        /// </summary>
        private LocalMessageQueue q;
        private DataStore<MessageQueueMessage> storage;

        public FileLocalQueue(LocalMessageQueue q)
        {
            this.q = q;

            // The store folder is the queue name with "queue" appended, so a queue named orders
            // uses MessageStorage/ordersqueue. The five text indexes match the attribute names
            // that PushMessage writes and QueryMessages filters on, each 256 characters wide,
            // which is why PushMessage rejects longer values.
            this.storage = new DataStore<MessageQueueMessage>(Path.Combine(MessageStoreDirectoryPath, q.Name + "queue"),
                new TimeSpan(0, 5, 0), new TimeSpan(0, 0, 60), new IDataStoreIndexDefinition[]
                {
                    new TextDataStoreIndexDefinition("attribute1", false, 256), new TextDataStoreIndexDefinition("attribute2", false, 256),
                    new TextDataStoreIndexDefinition("attribute3", false, 256), new TextDataStoreIndexDefinition("attribute4", false, 256)
                    , new TextDataStoreIndexDefinition("attribute5", false, 256)
                });
        }

        /// <summary>
        /// Builds BaseDirectory/MessageStorage and creates it on first use; the check is repeated
        /// inside the shared lock so that only one thread goes on to create the directory.
        /// </summary>
        private static String MessageStoreDirectoryPath
        {
            get
            {
                string messageStorageDir = Path.Combine(InstanceSettings.BaseDirectory, "MessageStorage");

                if (!Directory.Exists(messageStorageDir))
                {
                    lock (lockObject)
                    {
                        if (!Directory.Exists(messageStorageDir))
                        {
                            Directory.CreateDirectory(messageStorageDir);
                        }
                    }
                }

                return messageStorageDir;
            }
        }

        /// <summary>
        /// Shared by all instances and used only to guard directory creation.
        /// </summary>
        private static object lockObject = new object();

        public override MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType,
            bool blockForMessage)
        {
            // A first attempt runs before the loop and the loop tries again at once, so a
            // non-blocking call on an empty queue makes two store reads before it returns null.
            MessageQueueMessage message = TryToGetMessage(handlerId, messageFetchType);

            while (message == null)
            {
                message = TryToGetMessage(handlerId, messageFetchType);
                if (message == null)
                {
                    if (!blockForMessage)
                    {
                        break;
                    }

                    // Blocking callers poll every 250 ms with no upper limit until an eligible
                    // message appears.
                    Thread.Sleep(250);
                }
            }

            return message;
        }


        public override void RenewMessageLease(string handlerId, string id)
        {
            // Passes Locked as the state and Current as the future state, due at now plus
            // LeaseTimeInSeconds, so each renewal moves the lease end out from the moment of the
            // call.
            this.storage.SetCurrentAndFutureStorageState(id, StorageState.Locked, StorageState.Current, DateTime.Now.Add(TimeSpan.FromSeconds(this.q.Config.LeaseTimeInSeconds)), true);
        }


        public override void ReleaseMessageLease(string handlerId, string id)
        {
            // Setting Current makes the message count again in MessageCount and eligible for lock
            // and pop fetches.
            this.storage.SetStorageState(id, StorageState.Current, true);
        }

        public override void CompleteMessageLease(string handlerId, string id)
        {
            // The item is marked Deleted rather than removed, which takes it out of MessageCount.
            this.storage.SetStorageState(id, StorageState.Deleted, true);
        }

        public override bool IsMessageLocked(string id)
        {
            // A missing header is raised as an error instead of being reported as unlocked.
            DataStoreItem<MessageQueueMessage> item = this.storage.GetHeader(id);
            if (item == null)
            {
                throw new LoggedException(string.Format("Message {0} not found", id));
            }

            return item.StorageState == StorageState.Locked;
        }

        /// <summary>
        /// Counts only Current items, so messages held under a lease are left out; the full index
        /// is walked on every read.
        /// </summary>
        public override long MessageCount => this.storage.GetIndex().Count(h => h.StorageState == StorageState.Current);

        public override void PushMessage(string id, byte[] message)
        {
            MessageQueueMessage m = new MessageQueueMessage();
            m.Id = id;
            m.Payload = message;
            this.PushMessage(m);
        }

        public override void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message)
        {
            // The consumed message is completed before the new one is stored; if the push then
            // fails, for example on an attribute over 256 characters, the consumed message stays
            // Deleted.
            CompleteMessageLease(handlerId, consumeMessageId);
            PushMessage(pushMessageId, message);
        }

        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime)
        {
            DataStoreItem<MessageQueueMessage>[] messageQueueMessages = null;
            List<MessageQueueMessage> messages = new List<MessageQueueMessage>();
            // One lease id is shared by every message in the returned batch.
            string leaseId = SequentialGuid.NewGuid().ToString();


            // Lock types set Locked with Current due at the lease end, PopMessage sets Deleted
            // with an Undefined future state at now, and any other value, null included, only
            // reads.
            if (messageFetchType == MessageFetchType.LockMessage ||
                messageFetchType == MessageFetchType.LockMessageWithAutoUnlock)
            {
                messageQueueMessages =
                    storage.QueryWithCountAndSetStateWithHeader(maxNumber, StorageState.Locked, StorageState.Current, DateTime.Now.Add(TimeSpan.FromSeconds(this.q.Config.LeaseTimeInSeconds)), afterDateTime);
            }
            else if (messageFetchType == MessageFetchType.PopMessage)
            {
                messageQueueMessages =
                    storage.QueryWithCountAndSetStateWithHeader(maxNumber, StorageState.Deleted, StorageState.Undefined, DateTime.Now, afterDateTime);
            }
            else
            {
                messageQueueMessages =
                    storage.QueryWithCountWithHeader(maxNumber, afterDateTime);
            }


            if (messageQueueMessages != null)
            {
                foreach (DataStoreItem<MessageQueueMessage> dataStoreItem in messageQueueMessages)
                {
                    // Sequence is replaced with the store's AddOrder, the value the other overload
                    // compares afterSequence against.
                    MessageQueueMessage message = dataStoreItem.Value;
                    message.LeaseId = leaseId;
                    message.Sequence = dataStoreItem.AddOrder;
                    messages.Add(message);
                }
            }

            return messages.ToArray();
        }

        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage,
            long afterSequence)
        {
            DataStoreItem<MessageQueueMessage>[] messageQueueMessages = null;
            List<MessageQueueMessage> messages = new List<MessageQueueMessage>();
            string leaseId = SequentialGuid.NewGuid().ToString();


            if (messageFetchType == MessageFetchType.LockMessage ||
                messageFetchType == MessageFetchType.LockMessageWithAutoUnlock)
            {
                // Same state choices as the date-based overload, but selects up to maxNumber items
                // whose add order comes after afterSequence.
                messageQueueMessages =
                    storage.GetNextByAddOrderAndSetStateWithHeader(afterSequence, StorageState.Locked, StorageState.Current, DateTime.Now.Add(TimeSpan.FromSeconds(this.q.Config.LeaseTimeInSeconds)), maxNumber);
            }
            else if (messageFetchType == MessageFetchType.PopMessage)
            {
                messageQueueMessages =
                    storage.GetNextByAddOrderAndSetStateWithHeader(afterSequence, StorageState.Deleted, StorageState.Undefined, DateTime.Now, maxNumber);
            }
            else
            {
                messageQueueMessages =
                    storage.GetNextByAddOrderWithHeader(afterSequence, maxNumber);
            }


            if (messageQueueMessages != null)
            {
                foreach (DataStoreItem<MessageQueueMessage> dataStoreItem in messageQueueMessages)
                {
                    MessageQueueMessage message = dataStoreItem.Value;
                    message.LeaseId = leaseId;
                    message.Sequence = dataStoreItem.AddOrder;
                    messages.Add(message);
                }
            }

            return messages.ToArray();
        }

        public override void PushMessage(string id, string message)
        {
            MessageQueueMessage m = new MessageQueueMessage();
            m.Id = id;
            m.StringPayload = message;
            this.PushMessage(m);
        }

        public override void PushMessage(MessageQueueMessage message)
        {
            // Sequence is set here from the base counter, but reads replace it with the store's
            // AddOrder.
            message.Sequence = NextSequenceNumber();
            var attributes = new List<DataPair>();

            // Each attribute may be null but not longer than 256 characters, the width of its text
            // index; a 257-character Attribute3, for example, throws BusinessRuleException before
            // anything is stored.
            if (message.Attribute1 != null)
            {
                if (message.Attribute1.Length > 256)
                {
                    throw new BusinessRuleException(
                        "Attribute1 is longer than 256 characters");
                }
            }

            if (message.Attribute2 != null)
            {
                if (message.Attribute2.Length > 256)
                {
                    throw new BusinessRuleException(
                        "Attribute2 is longer than 256 characters");
                }
            }

            if (message.Attribute3 != null)
            {
                if (message.Attribute3.Length > 256)
                {
                    throw new BusinessRuleException(
                        "Attribute3 is longer than 256 characters");
                }
            }

            if (message.Attribute4 != null)
            {
                if (message.Attribute4.Length > 256)
                {
                    throw new BusinessRuleException(
                        "Attribute4 is longer than 256 characters");
                }
            }

            if (message.Attribute5 != null)
            {
                if (message.Attribute5.Length > 256)
                {
                    throw new BusinessRuleException(
                        "Attribute5 is longer than 256 characters");
                }
            }

            // All five pairs are always written, null values included, so every stored key carries
            // the same index names.
            attributes.Add(new DataPair("attribute1", message.Attribute1));
            attributes.Add(new DataPair("attribute2", message.Attribute2));
            attributes.Add(new DataPair("attribute3", message.Attribute3));
            attributes.Add(new DataPair("attribute4", message.Attribute4));
            attributes.Add(new DataPair("attribute5", message.Attribute5));


            // With an expiration the key starts Current and moves to Deleted at
            // ExpirationDateTime; without one the store's default key is used.
            if (message.ExpirationDateTime != null)
            {
                storage.Store(
                    new DataStoreKey(message.Id, attributes.ToArray(),
                        StorageState.Current,
                        StorageState.Deleted, message.ExpirationDateTime),
                    message);
            }
            else
            {
                storage.Store(new DataStoreKey(message.Id, attributes.ToArray()),
                    message);
            }
        }


        /// <summary>
        /// Takes the first eligible item starting from add order 0. Lock and pop ask for one item;
        /// peek has no upper bound (-1) and uses only the first one. Every call gets a new LeaseId,
        /// even when it only peeks.
        /// </summary>
        private MessageQueueMessage TryToGetMessage(string handlerId, MessageFetchType messageFetchType)
        {
            MessageQueueMessage messageQueueMessage = null;

            string leaseId = SequentialGuid.NewGuid().ToString();

            // While Retrieval and Lease
            if (messageFetchType == MessageFetchType.LockMessage ||
                messageFetchType == MessageFetchType.LockMessageWithAutoUnlock)
            {
                // Starts from add order 0, so the oldest eligible item is chosen, and the lock
                // holds until now plus the configured lease.
                messageQueueMessage = this.storage
                    .GetNextByAddOrderAndSetState(0,
                        StorageState.Locked, StorageState.Current, DateTime.Now.Add(TimeSpan.FromSeconds(this.q.Config.LeaseTimeInSeconds)), 1)?.FirstOrDefault();

                if (messageQueueMessage != null)
                {
                    messageQueueMessage.LeaseId = leaseId;
                }
            }
            // Remove While Retrieval
            else if (messageFetchType == MessageFetchType.PopMessage)
            {
                // Pop marks the item Deleted at once, with an Undefined future state.
                messageQueueMessage =
                    this.storage.GetNextByAddOrderAndSetState(0,
                        StorageState.Deleted, StorageState.Undefined, DateTime.Now, 1)?.FirstOrDefault();

                if (messageQueueMessage != null)
                {
                    messageQueueMessage.LeaseId = leaseId;
                }
            }
            // Just peek while retrieval
            else
            {
                // Peek changes no state in the store.
                messageQueueMessage = this.storage.GetNextByAddOrder(0, -1)?.FirstOrDefault();

                if (messageQueueMessage != null)
                {
                    messageQueueMessage.LeaseId = leaseId;
                }
            }

            return messageQueueMessage;
        }

        public override MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType fetchType,
            string attribute1QueryValue, string attribute2QueryValue, string attribute3QueryValue,
            string attribute4QueryValue,
            string attribute5QueryValue)
        {
            // Only non-blank values become Match filters; a blank or null value leaves that
            // attribute unfiltered, and with all five blank an empty query array is passed.
            List<DataStoreQuery> queryList = new List<DataStoreQuery>();
            if (!string.IsNullOrWhiteSpace(attribute1QueryValue))
            {
                queryList.Add(new DataStoreQuery("attribute1", attribute1QueryValue, DataStoreQueryType.Match));
            }

            if (!string.IsNullOrWhiteSpace(attribute2QueryValue))
            {
                queryList.Add(new DataStoreQuery("attribute2", attribute2QueryValue, DataStoreQueryType.Match));
            }

            if (!string.IsNullOrWhiteSpace(attribute3QueryValue))
            {
                queryList.Add(new DataStoreQuery("attribute3", attribute3QueryValue, DataStoreQueryType.Match));
            }

            if (!string.IsNullOrWhiteSpace(attribute4QueryValue))
            {
                queryList.Add(new DataStoreQuery("attribute4", attribute4QueryValue, DataStoreQueryType.Match));
            }

            if (!string.IsNullOrWhiteSpace(attribute5QueryValue))
            {
                queryList.Add(new DataStoreQuery("attribute5", attribute5QueryValue, DataStoreQueryType.Match));
            }

            // Results come straight from the store, so LeaseId and Sequence are not set here as
            // they are in GetMessages.
            return storage.QueryWithCount(maxNumber, queryList.ToArray());
        }
        
        public override void CleanExpiredItems()
        {
            
        }
    }
}
