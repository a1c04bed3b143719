/*
 * Adapts an Azure Service Bus queue, or a topic subscription, to the platform's message queue
 * contract, and runs a pool of consumer jobs for it. Each send or single receive opens a
 * short-lived sender or receiver from one cached messaging factory and closes it afterwards. Start
 * finds the flow registration for this queue and queues a monitor job that adds consumer jobs in
 * batches until Stop clears isRunning. Consumer jobs report back through onThreadActive,
 * onThreadInactive and JobDone, which keep the runningJobs and activeJobs maps that the monitor
 * compares. Restart reuses existing jobs and starts a new monitor only if the old loop has exited.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Data.Messaging.Implementations;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;


namespace Decisions.AzureServiceBus
{
    public class AzureQueueImplementation : BaseMessageQueue, IDisposable
    {
        private static Log LOG = new Log(AzureConstants.LOG_CAT);
        /// <summary>
        /// At most this many consumer jobs are added in one monitor pass.
        /// </summary>
        private static int THREAD_BATCH_SIZE = 5;
        /// <summary>
        /// Seconds the monitor waits between passes, unless waitHandle is set earlier.
        /// </summary>
        private static int MONITOR_INTERVAL = 30;

        /// <summary>
        /// Set by Start; its NumberOfActiveFlows caps the consumer jobs, and Restart reads it
        /// again, so Restart relies on an earlier Start that found a registration.
        /// </summary>
        private MessageQueueFlowRegistration registration;

        /// <summary>
        /// Leaves QueueDefinition null, so it must be assigned before any member that reads it is
        /// called.
        /// </summary>
        public AzureQueueImplementation() : base(string.Empty)
        {
        }

        /// <summary>
        /// The full queue name given to the base is also the key that Start matches against each
        /// registration's MessageQueueName.
        /// </summary>
        public AzureQueueImplementation(AzureMessageQueue queueDefinition) : base(queueDefinition.GetFullQueueName())
        {
            QueueDefinition = queueDefinition;
        }

        public AzureMessageQueue QueueDefinition { get; set; }


        /// <summary>
        /// One messaging factory is kept per connection string and shared across calls.
        /// </summary>
        internal MessageSender GetClientForSending()
        {
            MessagingFactory messageFactory = GetMessagingFactory();
            if (messageFactory == null)
                throw new Exception("Azure queue couldn't create factory");
            return messageFactory.CreateMessageSender(QueueDefinition.QueueName);

        }

        internal MessageReceiver GetClientForReceiving(ReceiveMode mode = ReceiveMode.PeekLock)
        {
            MessagingFactory messageFactory = GetMessagingFactory();
            if (messageFactory == null)
                throw new Exception("Azure queue couldn't create factory");
            string path;

            // Queues are read by name and subscriptions by entity path: QueueName "orders" with
            // SubscriptionName "audit" gives "orders/subscriptions/audit".
            if (QueueDefinition.MessagingType == AzureMessagingType.Queue)
                path = QueueDefinition.QueueName;
            else
                path = $"{QueueDefinition.QueueName}/subscriptions/{QueueDefinition.SubscriptionName}";
            return messageFactory.CreateMessageReceiver(path, mode);
        }

        public override void CompleteMessageLease(string handlerId, string id)
        {
        }

        public override bool GetMessageWhenHandlerAdded()
        {
            return false;
        }

        /// <summary>
        /// Performs one receive with a fresh receiver, waits up to 10 seconds, and returns null if
        /// nothing arrives in that time; only the message id and the body bytes are copied into the
        /// result.
        /// </summary>
        public override MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType, bool blockForMessage)
        {
            MessageQueueMessage returnMessage = null;
            LOG.Info("Message Received from handler {0}", handlerId);
            // PopMessage removes the message on receipt; every other fetch type peek-locks it
            // instead.
            ReceiveMode receiveMode = messageFetchType == MessageFetchType.PopMessage ? ReceiveMode.ReceiveAndDelete : ReceiveMode.PeekLock;
            MessageReceiver messageReceiver = GetClientForReceiving(receiveMode);
            try
            {
                BrokeredMessage receivedMessage = messageReceiver.Receive(TimeSpan.FromSeconds(10));

                if (receivedMessage != null)
                {
                    returnMessage = new MessageQueueMessage();
                    returnMessage.Id = receivedMessage.MessageId;

                    // Pairs with PushMessage, which builds each BrokeredMessage from a byte array.
                    returnMessage.Payload = receivedMessage.GetBody<byte[]>();

                }
            }
            finally
            {
                // Runs even when Receive throws, so a failed receive still closes its receiver.
                messageReceiver.Close();
            }
            return returnMessage;
        }

        public override long MessageCount
        {
            get
            {
                // A new NamespaceManager is built on every read, so each count uses the current
                // connection string and reflects the service at call time.
                NamespaceManager namespaceManager = NamespaceManager.CreateFromConnectionString(GetConnectionString());
                return QueueDefinition.MessagingType == AzureMessagingType.Queue ? namespaceManager.GetQueue(QueueDefinition.QueueName).MessageCount
                    : namespaceManager.GetSubscription(QueueDefinition.QueueName, QueueDefinition.SubscriptionName).MessageCount;
            }
        }

        public bool IsRunning
        {
            get => throw new NotSupportedException("Functionality Not Supported by Azure Messaging");
        }

        public override void PushMessage(MessageQueueMessage message)
        {
            PushMessage(message.Id, message.Payload);
        }

        public override MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType fetchType, string attribute1QueryValue, string attribute2QueryValue, string attribute3QueryValue, string attribute4QueryValue, string attribute5QueryValue)
        {
            throw new NotSupportedException("Functionality Not Supported by Azure Messaging");
        }

        public override void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message)
        {
            throw new System.NotSupportedException("Functionality Not Supported by Azure Messaging");    
        }

        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime)
            => throw new System.NotSupportedException("Functionality Not Supported by Azure Messaging");

        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, long afterSequence)
            => throw new System.NotSupportedException("Functionality Not Supported by Azure Messaging");

        public override void PushMessage(string id, string message)
        {
            // Strings are sent as UTF-8 bytes through the byte-array overload.
            PushMessage(id, Encoding.UTF8.GetBytes(message));
        }

        /// <summary>
        /// The id becomes the Service Bus MessageId, which GetMessage hands back as the message Id.
        /// </summary>
        public override void PushMessage(string id, byte[] message)
        {
            MessageSender sender = GetClientForSending();
            BrokeredMessage brokeredMessage = new BrokeredMessage(message);
            brokeredMessage.MessageId = id;
            try
            {
                sender.Send(brokeredMessage);
            }
            finally
            {
                // The sender is closed after each send, whether it succeeded or not; the factory
                // behind it stays cached.
                sender.Close();
            }
        }

        /// <summary>
        /// A non-empty CustomConnectionString on the queue definition wins; otherwise the
        /// module-wide default applies. GetMessagingFactory calls this on each use, so a change in
        /// either one is noticed.
        /// </summary>
        internal string GetConnectionString()
        {
            if (!string.IsNullOrEmpty(QueueDefinition.CustomConnectionString))
                return QueueDefinition.CustomConnectionString;

            return ModuleSettingsAccessor<AzureServiceBusSettings>.Instance.DefaultConnectionString;
        }

        public override void ReleaseMessageLease(string handlerId, string id)
        {
        }

        public override void RenewMessageLease(string handlerId, string id)
        {
        }

        /// <summary>
        /// Does nothing unless a stored registration names this queue. Otherwise it marks the
        /// monitor as running and alive, then queues one background monitor job; consumer jobs are
        /// created only inside that loop.
        /// </summary>
        internal void Start()
        {
            LOG.Warn("Starting Azure Service Bus for: {0}", QueueDefinition.QueueName);

            ORM<MessageQueueFlowRegistration> orm = new ORM<MessageQueueFlowRegistration>();
            MessageQueueFlowRegistration[] registrationArray = orm.Fetch(false, false);

            if (registrationArray == null || registrationArray.Length == 0)
            {
                return;
            }
            // Only the first registration whose MessageQueueName equals the full queue name is
            // used.
            registration = registrationArray.FirstOrDefault(x => x.MessageQueueName == QueueDefinition.GetFullQueueName());
           
            if (registration == null)
            {
                return;
            }
            // if registration doesn't exist do not start

            lock (monitorLock)
            {
                // Both flags change together under monitorLock, so Restart and KeepMonitoring
                // always see a consistent pair.
                isRunning = true;
                monitorAlive = true;
            }

            string monitorName = string.Format("__ASB-{0}", QueueDefinition.QueueName);
            string handlerQueueName = string.Format("__ASB-{0}-Handler", QueueDefinition.QueueName);

            DefaultThreadJob thread = new DefaultThreadJob(() =>
            {
                while (KeepMonitoring())
                {
                    LOG.Debug("Azure consumer looping and checking for available handlers for queue: {0}", QueueDefinition.QueueName);
                    
                    try
                    {
                        // New jobs are added only when every running job has reported itself
                        // active and the pool is below NumberOfActiveFlows, so a batch that has
                        // not started yet holds back the next one. With NumberOfActiveFlows 12,
                        // successive passes add 5, 5 and then 2 (Math.Min(5, 12 - 10)).
                        if (activeJobs.Count == runningJobs.Count && runningJobs.Count < registration.NumberOfActiveFlows)
                        {
                            int numberOfJobs = Math.Min(THREAD_BATCH_SIZE, (registration.NumberOfActiveFlows - runningJobs.Count));
                            while (numberOfJobs > 0)
                            {
                                numberOfJobs--;
                                AzureSBThreadJob threadJob = new AzureSBThreadJob(this, registration);
                                // The job is recorded before it is queued, so JobDone finds it
                                // even if it finishes at once.
                                runningJobs[threadJob.Id] = threadJob;
                                ThreadJobService.AddToQueue(DateTime.Now, threadJob, handlerQueueName + "-" + threadJob.Id);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // A failure only logs a warning; the loop keeps going and tries again on
                        // the next pass.
                        LOG.Warn("Error adding Azure consumer for queue: {0}.  Exception: {1}", QueueDefinition.QueueName, ex.Message);    
                    }
                    
                    // Because of this Reset, only a Set that comes after this point shortens the
                    // wait; otherwise the next pass starts after MONITOR_INTERVAL seconds.
                    waitHandle.Reset();
                    waitHandle.WaitOne(TimeSpan.FromSeconds(MONITOR_INTERVAL));
                }
            });
            thread.Id = Guid.NewGuid().ToString();
            ThreadJobService.AddToQueue(DateTime.Now, thread, monitorName);
        }

        /// <summary>
        /// Called when a consumer job finishes. Removing an id that is already gone is ignored, so
        /// repeated calls are harmless, and the monitor fills the freed slot on a later pass.
        /// </summary>
        internal void JobDone(IThreadJob completedThread)
        {
            IThreadJob oldThread;
            if (!runningJobs.TryRemove(completedThread.Id, out oldThread))
            {
                // already done
            }
            LOG.Debug("Currently Running Message Threads: {0}", runningJobs.Count);

        }
        /// <summary>
        /// Setting this wakes the monitor before its interval has run out.
        /// </summary>
        internal ManualResetEvent waitHandle = new ManualResetEvent(false);

        /// <summary>
        /// Every consumer job the monitor has created, keyed by job id, until JobDone removes it;
        /// its count is compared with NumberOfActiveFlows.
        /// </summary>
        internal ConcurrentDictionary<string, IThreadJob> runningJobs = new ConcurrentDictionary<string, IThreadJob>();
        /// <summary>
        /// Jobs that have reported themselves active; the monitor adds more only when this count
        /// equals runningJobs.Count.
        /// </summary>
        internal ConcurrentDictionary<string, IThreadJob> activeJobs = new ConcurrentDictionary<string, IThreadJob>();

        /// <summary>
        /// TryAdd ignores a second report for the same id.
        /// </summary>
        internal void onThreadActive(IThreadJob thread)
        {
            
            activeJobs.TryAdd(thread.Id, thread);
        }
        
        internal void onThreadInactive(IThreadJob thread)
        {
            IThreadJob outThread;
            activeJobs.TryRemove(thread.Id, out outThread);
        }

        /// <summary>
        /// Cleared by Stop and set by Start and Restart; the monitor loop checks it once per pass.
        /// </summary>
        private bool isRunning = false;

        private readonly object monitorLock = new object();
        /// <summary>
        /// True while a monitor loop is running. KeepMonitoring clears it as the loop exits, and
        /// Restart reads it to decide whether a new monitor is needed.
        /// </summary>
        private bool monitorAlive = false;

        private MessagingFactory messagingFactory;
        private string factoryConnectionString;
        private readonly object factoryLock = new object();

        /// <summary>
        /// Builds the factory the first time, and again whenever the resolved connection string
        /// differs from the one it was built with; the lock keeps concurrent callers from building
        /// two.
        /// </summary>
        private MessagingFactory GetMessagingFactory()
        {
            lock (factoryLock)
            {
                string connectionString = GetConnectionString();
                if (messagingFactory == null || connectionString != factoryConnectionString)
                {
                    messagingFactory = MessagingFactory.CreateFromConnectionString(connectionString);
                    factoryConnectionString = connectionString;
                }
                return messagingFactory;
            }
        }

        /// <summary>
        /// Clears monitorAlive under the same lock that Restart takes, so Restart either sees the
        /// loop still alive and lets it continue, or sees it gone and starts a new one.
        /// </summary>
        private bool KeepMonitoring()
        {
            lock (monitorLock)
            {
                if (!isRunning)
                    monitorAlive = false;
                return isRunning;
            }
        }

        /// <summary>
        /// Stops the consumer jobs but leaves them in runningJobs so that Restart can start them
        /// again; the monitor exits at its next check, which can be up to MONITOR_INTERVAL seconds
        /// later.
        /// </summary>
        internal void Stop()
        {
            isRunning = false;

            foreach (string key in runningJobs.Keys)
            {
                IThreadJob threadJob = null;
                if (runningJobs.TryGetValue(key, out threadJob))
                {
                    (threadJob as AzureSBThreadJob).Stop();
                }
            }

        }


        public override bool IsMessageLocked(string id)
        {
            return false;
        }

        /// <summary>
        /// Stops as Stop does, then shuts down each job still held in runningJobs.
        /// </summary>
        public void Dispose()
        {
            Stop();
            foreach (string key in runningJobs.Keys)
            {
                IThreadJob threadJob = null;
                if (runningJobs.TryGetValue(key, out threadJob))
                {
                    (threadJob as AzureSBThreadJob).Shutdown();
                }
            }
        }

        /// <summary>
        /// Turns monitoring back on, restarts up to NumberOfActiveFlows of the existing jobs with
        /// the stored registration, and shuts the rest down; for example, 8 jobs with
        /// NumberOfActiveFlows 5 restart 5 and shut down 3.
        /// </summary>
        internal void Restart()
        {
            bool startMonitor;
            lock (monitorLock)
            {
                isRunning = true;
                // A loop that is still alive picks up isRunning on its next check, so only a loop
                // that has exited leads to a second Start.
                startMonitor = !monitorAlive;
            }
            ConcurrentBag<AzureSBThreadJob> cancelJobs = new ConcurrentBag<AzureSBThreadJob>();

            int counter = 0;

            foreach (string key in runningJobs.Keys)
            {
                IThreadJob threadJob = null;
                if (runningJobs.TryGetValue(key, out threadJob))
                {
                    if (counter < registration.NumberOfActiveFlows)
                    {
                        counter++;
                        (threadJob as AzureSBThreadJob).Start(registration);
                        
                    }
                    else
                    {

                        // Surplus jobs are collected here and shut down after the key loop ends.
                        cancelJobs.Add(threadJob as AzureSBThreadJob);
                    }
                    
                }
            }

            AzureSBThreadJob cancelThread = null;
            while(cancelJobs.TryTake(out cancelThread))
            {
                if (cancelThread != null)
                    cancelThread.Shutdown();
            }

            // Start reloads the registration before it queues the new monitor.
            if (startMonitor)
                Start();
        }


        #region Obsolete

        public void StartSubscriber()
        {
        }

        public void StopSubscriber()
        {
        }

        public MessageQueueMessage GetMessageBySubscribing()
        {
            return null;
        }


        #endregion
    }
}
