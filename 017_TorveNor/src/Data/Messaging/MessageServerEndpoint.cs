/*
 * Routes message-queue requests to named queues kept in a static registry shared by every instance
 * and by the cleanup job. Queue names are resolved lazily. A name containing a dash that is not
 * yet registered is matched by its first dash-separated part against cached database queue
 * configurations, and a matching queue is created and registered. The Pop, Get and Lease families
 * map onto the PopMessage, PeekMessage and LockMessage fetch types. The wait variants poll the
 * queues, park a listener object under each queue name in ThreadListeners, and block on its event
 * until messages arrive or the timeout passes. Results are reduced to plain MessageQueueMessage
 * objects, and each constructed instance schedules a cleanup job that reschedules itself every ten
 * minutes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorveNor.Data.Messaging.Implementations;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.Messaging
{
    /// <summary>
    /// Declares the registration name and service interface for this class through
    /// AutoRegisterService; all queue state below is static, so every instance created this way
    /// shares the same registry and listener map.
    /// </summary>
    [AutoRegisterService("MessageServerEndpoint", typeof(IMessageServerEndpoint))]
    public class MessageServerEndpoint : IMessageServerEndpoint, IInitializable
    {
        /// <summary>
        /// Maps a queue name to the listener objects of calls currently blocked in
        /// GetWaitForMessagesInternal; it is internal static, so the rest of the assembly can reach
        /// the waiters of a queue name, and entries added here are never removed from the
        /// dictionary in this class.
        /// </summary>
        internal static readonly ConcurrentDictionary<string, SyncList<MessageQueueListenerThreadObject>> ThreadListeners
            = new ConcurrentDictionary<string, SyncList<MessageQueueListenerThreadObject>>();

        // all message queues should be added in here
        private static List<IMessageQueue> allQueues = new List<IMessageQueue>();

        /// <summary>
        /// Used only by PostMessages to record messages rejected for having no queue name.
        /// </summary>
        private Log log = new Log("Messaging");

        /// <summary>
        /// Every construction schedules its own CleanExpiredItems job, so two instances lead to two
        /// cleanup jobs running on separate ten-minute cycles.
        /// </summary>
        public MessageServerEndpoint()
        {
            // The first cleanup runs ten minutes after construction, using local time as
            // ThreadJobService is given it here.
            ThreadJobService.AddToQueue(DateTime.Now.AddMinutes(10), new CleanExpiredItems());
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers such as SyncQueues and the cleanup job
        /// can enumerate it while other threads add or remove queues.
        /// </summary>
        public static IMessageQueue[] AllQueues { get { lock (allQueues) { return allQueues.ToArray(); } } }

        /// <summary>
        /// No duplicate check is made here; GetQueueByName returns the first queue with a matching
        /// name, so a later queue with the same name is never found by name.
        /// </summary>
        public static void AddQueue(IMessageQueue queue)
        {
            lock (allQueues)
            {
                allQueues.Add(queue);
            }
        }

        /// <summary>
        /// Removes every registered queue with that name, not just the first; an unknown name
        /// leaves the registry unchanged.
        /// </summary>
        public static void RemoveQueue(string queueName)
        {
            lock (allQueues)
            {
                allQueues.RemoveAll(q => q.Name == queueName);
            }
        }

        /// <summary>
        /// The lookup and any lazy creation both happen under the registry lock, so two concurrent
        /// calls for the same dash-name cannot each create and register a LocalMessageQueue.
        /// </summary>
        public static IMessageQueue GetQueueByName(string queueName)
        {
            lock (allQueues)
            {
            // An exact, case-sensitive name match on an already registered queue wins before any
            // configuration lookup.
            IMessageQueue result = allQueues.FirstOrDefault(q => q.Name == queueName);

            // For queue names with a dash: check for database queues
            if (result == null)
            {
                // Names without a dash that are not registered yield null, which callers turn into
                // a "Message Queue Not Found" BusinessRuleException.
                if (queueName.Contains("-"))
                {
                    // Empty pieces are dropped, so "Orders-1" and "-Orders-1" both give "Orders"
                    // as the first part, and "Orders--1" gives the parts "Orders" and "1".
                    string[] parts = queueName.Split(new[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

                    // The configurations come from the entity cache, so a configuration the cache
                    // does not yet hold is not found here.
                    var cache = EntityCache<LocalMessageQueueConfiguration>.GetCache().AllEntities;
                    // Only the part before the first dash is compared with EntityName; the rest of
                    // the name is ignored for matching and kept only as the new queue's full name.
                    var resultConfig = cache.FirstOrDefault((n) => n.EntityName == parts[0]);

                    if (resultConfig != null)
                    {
                        // The queue is built from the matched configuration plus the full
                        // requested name, so "Orders-1" and "Orders-2" become two separate queues
                        // sharing the "Orders" configuration.
                        result = new LocalMessageQueue(resultConfig, queueName);
                        // Adds directly to the list because the registry lock is already held;
                        // once added, later calls for this name take the exact-match path.
                        allQueues.Add(result);
                    }
                }
            }

            // Null here means neither a registered queue nor a matching configuration was found.
            return result;
            }
        }

        /// <summary>
        /// Delegates to SyncQueues, which is also public static so the queues can be resynchronised
        /// later without a new instance.
        /// </summary>
        public void Initialize()
        {
            // Sync the database-based queues and the memoryqueues
            SyncQueues();
        }
        /// <summary>
        /// Can be called repeatedly: existing database queues get their configuration refreshed
        /// instead of being duplicated, and memory queues already present are left alone.
        /// </summary>
        public static void SyncQueues()
        {
            // Sync the database-based queues
            var queueConfigs = EntityCache<LocalMessageQueueConfiguration>.GetCache().AllEntities; //Gets new queues
            // Database queues are matched by configuration Id, not by name, so a renamed
            // configuration updates the existing queue object.
            foreach (var queueConfig in queueConfigs)
            {
                // Each iteration takes a fresh AllQueues snapshot, so a queue added in an earlier
                // iteration is seen by later ones.
                LocalMessageQueue queue = AllQueues.OfType<LocalMessageQueue>().FirstOrDefault((q) => q.Config.Id == queueConfig.Id);

                if (queue == null)
                {
                    // Queues created here get null as their name argument, unlike the lazily
                    // created dash-name queues in GetQueueByName, which receive the full requested
                    // name.
                    queue = new LocalMessageQueue(queueConfig, null);
                    AddQueue(queue);
                }
                else
                {
                    // Swapping the configuration keeps the same queue object, so anything already
                    // holding a reference to it keeps working with the new settings.
                    queue.Config = queueConfig;
                }
            }

            // Sync the configured memory message queues
            MemoryMessageQueueConfiguration mmqConfig = ModuleSettingsAccessor<MemoryMessageQueueConfiguration>.GetSettings();
            // With no configured memory queue list this part is skipped entirely.
            if (mmqConfig.MemoryMessageQueues != null)
            {
                // Every configured memory queue shares the single LeaseTimeSpan from the module
                // settings.
                foreach (string queueName in mmqConfig.MemoryMessageQueues)
                {
                    // The existence check goes through MessagingService rather than this class's
                    // own GetQueueByName.
                    if (MessagingService.GetQueueByName(queueName) == null)
                    {
                        // if there is a name conflict, the queue gets ignored
                        MemoryMessageQueue queue = new MemoryMessageQueue(queueName, mmqConfig.LeaseTimeSpan);
                        // Registration also goes through MessagingService instead of AddQueue.
                        MessagingService.AddQueue(queue);
                    }
                }
            }
        }

        /// <summary>
        /// Messages are pushed one by one in array order; the first message whose queue cannot be
        /// found throws, so with [A, B, C] where B's queue is missing, A is already pushed and C is
        /// never attempted.
        /// </summary>
        public void PostMessages(AbstractUserContext context, MessageQueueMessage[] messages)
        {
            if (messages == null)
            {
                throw new ArgumentNullException("messages");
            }

            foreach (MessageQueueMessage message in messages)
            {
                // A message with a null or empty queue name does not stop the batch: it is logged
                // as rejected and the loop moves on.
                if (!string.IsNullOrEmpty(message.MessageQueueName))
                {
                    // A dash-name that is not registered yet may create its database queue here as
                    // a side effect of the lookup.
                    IMessageQueue queue = GetQueueByName(message.MessageQueueName);
                    if (queue == null)
                    {
                        throw new BusinessRuleException("Message Queue Not Found: " + message.MessageQueueName);
                    }

                    queue.PushMessage(message);
                }
                else
                {
                    // The warning identifies the message only by its Id.
                    this.log.Warn(message.Id + " does not have a MessageQueueName and has been rejected");
                }
            }
        }

        /// <summary>
        /// Pop variants remove what they return: each delegates with MessageFetchType.PopMessage,
        /// leaving the shared WithFetchType helpers to do the lookup and post-processing.
        /// </summary>
        public MessageQueueMessage[] PopMessagesByQuery(AbstractUserContext context, string messageQueueName, string handlerId,
            int maxNumber, MessageQueueQuery query)
        {
            return GetMessagesByQueryWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PopMessage, query);
        }
        public MessageQueueMessage[] PopMessages(AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber)
        {
            return GetMessagesWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PopMessage);
        }
        public MessageQueueMessage[] PopMessagesAfterDateTime(AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, DateTime messagesAfterDateTime)
        {
            return GetMessagesAfterDateTimeWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PopMessage, messagesAfterDateTime);
        }
        public MessageQueueMessage[] PopMessagesAfterSequence(AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, long sequenceNumber)
        {
            return GetMessagesAfterSequenceWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PopMessage, sequenceNumber);
        }
        public MessageQueueMessage[] PopWaitForMessages(AbstractUserContext context,
            string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds)
        {
            return GetWaitForMessagesWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PopMessage, maxWaitTimeInSeconds);
        }

        /// <summary>
        /// Get variants read without removing or locking: each delegates with
        /// MessageFetchType.PeekMessage.
        /// </summary>
        public MessageQueueMessage[] GetMessagesByQuery(AbstractUserContext context, string messageQueueName, string handlerId,
            int maxNumber, MessageQueueQuery query)
        {
            return GetMessagesByQueryWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PeekMessage, query);
        }
        public MessageQueueMessage[] GetMessages(AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber)
        {
            return GetMessagesWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PeekMessage);
        }
        public MessageQueueMessage[] GetMessagesAfterDateTime(AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, DateTime messagesAfterDateTime)
        {
            return GetMessagesAfterDateTimeWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PeekMessage, messagesAfterDateTime);
        }
        public MessageQueueMessage[] GetMessagesAfterSequence(AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, long sequenceNumber)
        {
            return GetMessagesAfterSequenceWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PeekMessage, sequenceNumber);
        }
        public MessageQueueMessage[] GetWaitForMessages(AbstractUserContext context,
            string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds)
        {
            return GetWaitForMessagesWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PeekMessage, maxWaitTimeInSeconds);
        }

        /// <summary>
        /// The wait helpers run the same sequence through GetWaitForMessagesInternal, with a date
        /// or a sequence number as the starting point.
        /// </summary>
        public MessageQueueMessage[] GetWaitForMessagesAfterDateTime(AbstractUserContext context,
            string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime)
        {
            return GetWaitForMessagesAfterDateTimeWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PeekMessage,
                maxWaitTimeInSeconds, messagesAfterDateTime);
        }
        public MessageQueueMessage[] GetWaitForMessagesAfterSequence(AbstractUserContext context,
            string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, long sequenceNumber)
        {
            return GetWaitForMessagesAfterSequenceWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.PeekMessage,
                maxWaitTimeInSeconds, sequenceNumber);
        }

        /// <summary>
        /// Lease variants lock what they return: each delegates with MessageFetchType.LockMessage,
        /// and the lease is then finished through the renew, release or complete methods below.
        /// </summary>
        public MessageQueueMessage[] LeaseMessagesByQuery(AbstractUserContext context, string messageQueueName, string handlerId,
            int maxNumber, MessageQueueQuery query)
        {
            return GetMessagesByQueryWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.LockMessage, query);
        }
        public MessageQueueMessage[] LeaseMessages(AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber)
        {
            return GetMessagesWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.LockMessage);
        }
        public MessageQueueMessage[] LeaseMessagesAfterDateTime(AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, DateTime messagesAfterDateTime)
        {
            return GetMessagesAfterDateTimeWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.LockMessage, messagesAfterDateTime);
        }
        public MessageQueueMessage[] LeaseMessagesAfterSequence(AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, long sequenceNumber)
        {
            return GetMessagesAfterSequenceWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.LockMessage, sequenceNumber);
        }
        public MessageQueueMessage[] LeaseWaitForMessages(AbstractUserContext context,
            string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds)
        {
            return GetWaitForMessagesWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.LockMessage, maxWaitTimeInSeconds);
        }
        public MessageQueueMessage[] LeaseWaitForMessagesAfterDateTime(AbstractUserContext context,
            string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime)
        {
            return GetWaitForMessagesAfterDateTimeWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.LockMessage,
                maxWaitTimeInSeconds, messagesAfterDateTime);
        }
        public MessageQueueMessage[] LeaseWaitForMessagesAfterSequence(AbstractUserContext context,
            string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, long sequenceNumber)
        {
            return GetWaitForMessagesAfterSequenceWithFetchType(context, messageQueueName, handlerId, maxNumber, MessageFetchType.LockMessage,
                maxWaitTimeInSeconds, sequenceNumber);
        }

        /// <summary>
        /// Each lease operation follows the same pattern: a null queue name throws
        /// ArgumentNullException, an unknown name throws BusinessRuleException, and otherwise the
        /// handler id and message id are handed to the queue unchanged.
        /// </summary>
        public void RenewMessageLease(AbstractUserContext userContext, string messageQueueName, string handlerId, string id)
        {
            if (messageQueueName == null)
            {
                throw new ArgumentNullException("messageQueueName");
            }

            IMessageQueue queue = GetQueueByName(messageQueueName);
            if (queue == null)
            {
                throw new BusinessRuleException("Message Queue Not Found: " + messageQueueName);
            }
            queue.RenewMessageLease(handlerId, id);
        }
        public void ReleaseMessageLease(AbstractUserContext userContext, string messageQueueName, string handlerId, string id)
        {
            if (messageQueueName == null)
            {
                throw new ArgumentNullException("messageQueueName");
            }

            IMessageQueue queue = GetQueueByName(messageQueueName);
            if (queue == null)
            {
                throw new BusinessRuleException("Message Queue Not Found: " + messageQueueName);
            }
            queue.ReleaseMessageLease(handlerId, id);
        }
        public void CompleteMessageLease(AbstractUserContext userContext, string messageQueueName, string handlerId, string id)
        {
            if (messageQueueName == null)
            {
                throw new ArgumentNullException("messageQueueName");
            }

            IMessageQueue queue = GetQueueByName(messageQueueName);
            if (queue == null)
            {
                throw new BusinessRuleException("Message Queue Not Found: " + messageQueueName);
            }
            queue.CompleteMessageLease(handlerId, id);
        }
        /// <summary>
        /// Lease status is answered by the queue's IsMessageLocked; no handler id is involved, so
        /// it reports whether any handler holds the message.
        /// </summary>
        public bool IsMessageLeased(AbstractUserContext userContext, string messageQueueName, string id)
        {
            if (messageQueueName == null)
            {
                throw new ArgumentNullException("messageQueueName");
            }

            IMessageQueue queue = GetQueueByName(messageQueueName);
            if (queue == null)
            {
                throw new BusinessRuleException("Message Queue Not Found: " + messageQueueName);
            }
            return queue.IsMessageLocked(id);
        }

        /// <summary>
        /// Gets messages from a queue with the Query Option passed in
        /// </summary>
        /// <param name="context">the current user's context object</param>
        /// <param name="messageQueueName">the message queue name to fetch the messages from</param>
        /// <param name="handlerId">the current handler pulling the messages - should not be null </param>
        /// <param name="maxNumber">the maximum number of messages to fetch</param>
        /// <param name="fetchType">how the messages should be fetched - with or without locking the messages</param>
        /// <param name="query">the query option for matching messages returned</param>
        /// <returns></returns>
        public MessageQueueMessage[] GetMessagesByQueryWithFetchType(AbstractUserContext context, string messageQueueName, string handlerId,
            int maxNumber, MessageFetchType fetchType, MessageQueueQuery query)
        {
            // A null name is rejected here before GetQueueByName, whose dash check would otherwise
            // dereference it.
            if (messageQueueName == null)
            {
                throw new ArgumentNullException("messageQueueName");
            }

            IMessageQueue queue = GetQueueByName(messageQueueName);
            if (queue == null)
            {
                throw new BusinessRuleException("Message Queue Not Found: " + messageQueueName);
            }

            // The query is read directly, so it must not be null; its five attributes are passed
            // positionally to QueryMessages in the order Attribute1 to Attribute5.
            MessageQueueMessage[] messages = queue.QueryMessages(handlerId, maxNumber, fetchType, query.Attribute1, query.Attribute2, query.Attribute3, query.Attribute4, query.Attribute5);

            return ProcessMessages(messages);
        }

        /// <summary>
        /// Gets messages from a queue, with the fetchType indicating whether the message will remain in the queue or be removed
        /// </summary>
        /// <param name="context">the current user's context object</param>
        /// <param name="messageQueueName">the message queue name</param>
        /// <param name="handlerId">the current user's id - should not be null</param>
        /// <param name="maxNumber">the maximum number of messages to fetch</param>
        /// <param name="fetchType">the type of message fetch to perform - includes locking the message or popping it the queue</param>
        /// <returns></returns>
        public MessageQueueMessage[] GetMessagesWithFetchType(AbstractUserContext context, string messageQueueName,
            string handlerId, int maxNumber, MessageFetchType fetchType)
        {
            if (messageQueueName == null)
            {
                throw new ArgumentNullException("messageQueueName");
            }

            IMessageQueue queue = GetQueueByName(messageQueueName);
            if (queue == null)
            {
                throw new BusinessRuleException("Message Queue Not Found: " + messageQueueName);
            }

            // The cast makes the null argument select the date-based GetMessages overload; the
            // false flag is the same value every GetMessages call in this class passes.
            MessageQueueMessage[] messages = queue.GetMessages(handlerId, maxNumber, fetchType, false, (DateTime?)null);

            return ProcessMessages(messages);
        }

        /// <summary>
        /// Unlike its siblings this method has no explicit null check on the name; the supplied
        /// date is cast to DateTime? to reach the date-based overload.
        /// </summary>
        public MessageQueueMessage[] GetMessagesAfterDateTimeWithFetchType(AbstractUserContext context, string messageQueueName,
            string handlerId, int maxNumber, MessageFetchType fetchType, DateTime messagesAfterDateTime)
        {
            IMessageQueue queue = GetQueueByName(messageQueueName);
            if (queue == null)
            {
                throw new BusinessRuleException("Message Queue Not Found: " + messageQueueName);
            }

            MessageQueueMessage[] messages = queue.GetMessages(handlerId, maxNumber, fetchType, false, (DateTime?)messagesAfterDateTime);

            return ProcessMessages(messages);
        }

        /// <summary>
        /// A single queue name is wrapped in a one-element array so single and multiple queue waits
        /// share GetWaitForMessagesInternal.
        /// </summary>
        public MessageQueueMessage[] GetWaitForMessagesWithFetchType(AbstractUserContext context, string messageQueueName,
            string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds)
        {
            return GetWaitForMessagesInMultipleWithFetchType(context, new[] { messageQueueName }, handlerId,
                maxNumber, fetchType, maxWaitTimeInSeconds);
        }

        /// <summary>
        /// Passing false selects the date-based path; because no date is given,
        /// messagesAfterDateTime reaches the queues as null.
        /// </summary>
        public MessageQueueMessage[] GetWaitForMessagesInMultipleWithFetchType(AbstractUserContext context,
            string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds)
        {
            return GetWaitForMessagesInternal(context, messageQueueNames, handlerId, maxNumber, fetchType,
                maxWaitTimeInSeconds, false);
        }

        public MessageQueueMessage[] GetMessagesAfterSequenceWithFetchType(AbstractUserContext context, string messageQueueName,
            string handlerId, int maxNumber, MessageFetchType fetchType, long sequenceNumber)
        {
            if (messageQueueName == null)
            {
                throw new ArgumentNullException("messageQueueName");
            }

            IMessageQueue queue = GetQueueByName(messageQueueName);
            if (queue == null)
            {
                throw new BusinessRuleException("Message Queue Not Found: " + messageQueueName);
            }

            // The long argument selects the sequence-based GetMessages overload.
            MessageQueueMessage[] messages = queue.GetMessages(handlerId, maxNumber, fetchType, false, sequenceNumber);

            return ProcessMessages(messages);
        }

        public MessageQueueMessage[] GetWaitForMessagesAfterDateTimeWithFetchType(AbstractUserContext context,
            string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime)
        {
            return GetWaitForMessagesInMultipleAfterDateTimeWithFetchType(context, new[] { messageQueueName },
                handlerId, maxNumber, fetchType, maxWaitTimeInSeconds, messagesAfterDateTime);
        }

        public MessageQueueMessage[] GetWaitForMessagesInMultipleAfterDateTimeWithFetchType(AbstractUserContext context,
            string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds,
            DateTime messagesAfterDateTime)
        {
            // The 0 fills the sequence parameter only to reach the date parameter; with
            // sequenceBased false, CheckQueueForMessages never uses it.
            return GetWaitForMessagesInternal(context, messageQueueNames, handlerId, maxNumber, fetchType, maxWaitTimeInSeconds, false,
                0, messagesAfterDateTime);
        }

        public MessageQueueMessage[] GetWaitForMessagesInMultipleAfterSequenceWithFetchType(AbstractUserContext context,
            string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, long sequenceNumber)
        {
            // Passing true makes CheckQueueForMessages use the sequence overload, and the date
            // parameter keeps its null default.
            return GetWaitForMessagesInternal(context, messageQueueNames, handlerId, maxNumber, fetchType, maxWaitTimeInSeconds, true,
                sequenceNumber);
        }
        public MessageQueueMessage[] GetWaitForMessagesAfterSequenceWithFetchType(AbstractUserContext context, string messageQueueName,
            string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, long sequenceNumber)
        {
            return GetWaitForMessagesInMultipleAfterSequenceWithFetchType(context, new[] { messageQueueName }, handlerId,
                maxNumber, fetchType, maxWaitTimeInSeconds, sequenceNumber);
        }

        /// <summary>
        /// Checks every named queue once, and only when nothing was found registers a listener
        /// under each name and waits. Whatever is collected, up to the timeout, is post-processed
        /// as one array.
        /// </summary>
        private MessageQueueMessage[] GetWaitForMessagesInternal(AbstractUserContext context,
    string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds,
            bool sequenceBased, long sequenceNumber = 0, DateTime? messagesAfterDateTime = null)
        {
            // An empty array is reported with ArgumentNullException too, the same exception as a
            // null array.
            if (messageQueueNames == null || messageQueueNames.Length == 0)
            {
                throw new ArgumentNullException("messageQueueNames");
            }
            List<MessageQueueMessage> messagesList = new List<MessageQueueMessage>();
            foreach (string messageQueueName in messageQueueNames)
            {
                CheckQueueForMessages(messageQueueName, handlerId, maxNumber, fetchType, sequenceBased, sequenceNumber, messagesAfterDateTime, messagesList);
            }
            // When the first pass finds anything the call returns at once without ever registering
            // a listener or waiting.
            if (messagesList.Count == 0) // we didn't find messages - go to wait...
            {
                // Setup wait structure
                MessageQueueListenerThreadObject threadObject = new MessageQueueListenerThreadObject(messageQueueNames, handlerId);
                // The deadline is absolute in UTC, defaulting to 45 seconds: a call at 12:00:00
                // with a null timeout waits at most until about 12:00:45, and each later WaitOne
                // gets only the time remaining.
                DateTime maxTimeToWait = DateTime.UtcNow.Add(TimeSpan.FromSeconds(maxWaitTimeInSeconds ?? 45));
                foreach (string messageQueueName in messageQueueNames)
                {
                    // A queue name seen for the first time gets its listener list created here,
                    // and the same listener object is then added under every name, so one signal
                    // on any of the queues wakes the call.
                    if (!ThreadListeners.ContainsKey(messageQueueName))
                    {
                        ThreadListeners[messageQueueName] = new SyncList<MessageQueueListenerThreadObject>();
                    }
                    ThreadListeners[messageQueueName].Add(threadObject);
                }

                // Wait for new messages to arrive
                while (messagesList.Count == 0)
                {
                    // Clearing the event first means only a signal arriving after this point wakes
                    // the wait; a signal left over from the previous round would otherwise make
                    // WaitOne return at once every time.
                    threadObject.ResetEvent.Reset();
                    // Waits for the remaining time until the deadline; WaitOne returns either on a
                    // signal or when that time runs out, and the loop then checks the queues in
                    // both cases.
                    threadObject.ResetEvent.WaitOne(maxTimeToWait.Subtract(DateTime.UtcNow));

                    // After waking, the thread pauses 100 ms before checking, so each round costs
                    // at least that long even after a signal.
                    Thread.Sleep(100); // allow some additional time for other synchronized lists to populate

                    foreach (string messageQueueName in messageQueueNames)
                    {
                        CheckQueueForMessages(messageQueueName, handlerId, maxNumber, fetchType, sequenceBased, sequenceNumber, messagesAfterDateTime, messagesList);
                    }
                    // Messages end the wait at once; otherwise the loop ends only after the
                    // deadline, so an early signal that still finds no messages starts another
                    // round with the time left.
                    if (messagesList.Count > 0 || DateTime.UtcNow > maxTimeToWait)
                    {
                        // exit while Loop
                        break;
                    }
                }

                // Cleanup wait structure
                foreach (string messageQueueName in messageQueueNames)
                {
                    // The listener is removed from each name's list so later signals no longer
                    // target this finished call; the dictionary key itself stays.
                    ThreadListeners[messageQueueName].Remove(threadObject);
                }
            }
            return ProcessMessages(messagesList.ToArray());
        }
        /// <summary>
        /// Appends into the caller's list instead of returning a result. maxNumber goes to each
        /// queue on its own, so with three names and maxNumber 10 the combined list can hold
        /// results of all three calls together.
        /// </summary>
        private static void CheckQueueForMessages(string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType,
            bool sequenceBased, long sequenceNumber, DateTime? messagesAfterDateTime,
            List<MessageQueueMessage> messagesList)
        {
            IMessageQueue queue = GetQueueByName(messageQueueName);
            if (queue == null)
            {
                throw new BusinessRuleException("Message Queue Not Found: " + messageQueueName);
            }

            MessageQueueMessage[] messages = null;
            // The flag decides which GetMessages overload gets called; the sequence number and the
            // date are never passed together.
            if (sequenceBased)
            {
                messages = queue.GetMessages(handlerId, maxNumber, fetchType, false, sequenceNumber);
            }
            else
            {
                messages = queue.GetMessages(handlerId, maxNumber, fetchType, false, messagesAfterDateTime);
            }
            // A queue returning null adds nothing, so such a queue counts as empty for the wait
            // loop.
            if (messages != null)
            {
                messagesList.AddRange(messages);
            }
        }
        /// <summary>
        /// Do some post process om the messages
        /// </summary>
        /// <param name="messages">the raw result from the gets/pops</param>
        /// <returns>if a pop produced nothing - then returns null, or return any message that was not consumed in the lease</returns>
        private static MessageQueueMessage[] ProcessMessages(MessageQueueMessage[] messages)
        {
            // When ArrayUtilities.IsEmpty reports the input empty, it is returned unchanged, so
            // callers may receive either null or an empty array, depending on what the queue
            // returned.
            if (ArrayUtilities.IsEmpty(messages))
            {
                return messages;
            }

            // if Type is not MessageQueueMessage - ConvertToBase
            List<MessageQueueMessage> newMessages = new List<MessageQueueMessage>();
            foreach (MessageQueueMessage message in messages)
            {
                // Each message goes through its own ProcessMessage; a null result drops the
                // message, so three inputs with one null result give an array of two.
                MessageQueueMessage processedMessage = message.ProcessMessage();
                if (processedMessage != null)
                {
                    // The comparison is on the exact runtime type, so any subclass instance is
                    // rebuilt, while instances that are already exactly MessageQueueMessage are
                    // passed through as returned.
                    if (processedMessage.GetType() != typeof(MessageQueueMessage))
                    {
                        // The MessageQueueMessage constructor takes the processed message and a
                        // null string, so every returned element is exactly of the base type.
                        processedMessage = new MessageQueueMessage(processedMessage, (string)null);
                    }
                    newMessages.Add(processedMessage);
                }
            }

            return newMessages.ToArray();
        }

        /// <summary>
        /// A recurring job that asks each registered queue to remove its expired items and then
        /// queues itself again.
        /// </summary>
        private class CleanExpiredItems : IThreadJob
        {
            /// <summary>
            /// Every instance reports the same fixed Id, including those scheduled by separate
            /// endpoint instances.
            /// </summary>
            public string Id { get { return "Message Server Clean Job"; } }
            public void Run()
            {
                // Works on an AllQueues snapshot, so queues added or removed during the run do not
                // disturb the loop; a queue added later is cleaned in the next run.
                try
                {
                    foreach (IMessageQueue queue in MessageServerEndpoint.AllQueues)
                    {
                        queue.CleanExpiredItems();
                    }
                }
                finally
                {
                    // Rescheduling sits in finally, so the ten-minute cycle continues even when a
                    // queue's CleanExpiredItems throws; the exception still leaves Run after the
                    // job is queued again, and the remaining queues are not cleaned in that run.
                    ThreadJobService.AddToQueue(DateTime.Now.AddMinutes(10), this);
                }
            }

        }
    }
}
