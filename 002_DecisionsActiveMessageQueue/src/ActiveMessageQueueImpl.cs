/*
 * Exposes an ActiveMQ queue through the platform's message queue interface and runs consumers for
 * it. Push, fetch and count each open their own short-lived connection and session from the
 * queue's factory, not the shared ones in ActiveMQConnectionManager. Start launches a watcher job
 * that, while isRunning holds, tops up consumer thread jobs every MONITOR_INTERVAL seconds up to
 * the registration's NumberOfActiveFlows. JobDone and the onThreadActive/onThreadInactive pair
 * keep the job bookkeeping. Stop clears isRunning and stops every running job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using TorveNor;
using TorveNor.ServiceLayer;
using System.Collections.Concurrent;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Data.Messaging.Implementations;
using Apache.NMS.ActiveMQ;
using System.Text;
using Apache.NMS;
using TorveNor.ServiceLayer.Actions.Common;

namespace Decisions.ActiveMessageQueue
{
    public class ActiveMessageQueueImpl : BaseMessageQueue, IDisposable
    {
        /// <summary>
        /// At most this many consumer jobs are queued per watcher pass.
        /// </summary>
        private static int THREAD_BATCH_SIZE = 5;
        /// <summary>
        /// Seconds the watcher waits between passes.
        /// </summary>
        private static int MONITOR_INTERVAL = 30;
        private static Log LOG = new Log("Active MQ");

        public ActiveMessageQueueImpl() : base(String.Empty) {
        }

        public ActiveMessageQueueImpl(ActiveMessageQueue queueDefinition) : base(queueDefinition.GetFullQueueName())
        {
            this.QueueDefinition = queueDefinition;
        }

        public ActiveMessageQueue QueueDefinition { get; set; }
        internal ManualResetEvent waitHandle = new ManualResetEvent(false);
        /// <summary>
        /// Holds consumer jobs that have been launched and not yet removed by JobDone, keyed by job
        /// Id. Its count caps new launches.
        /// </summary>
        internal ConcurrentDictionary<String, IThreadJob> runningJobs = new ConcurrentDictionary<string, IThreadJob>();
        /// <summary>
        /// Holds jobs currently marked active, added by onThreadActive and removed by
        /// onThreadInactive.
        /// </summary>
        internal ConcurrentDictionary<String, IThreadJob> activeJobs = new ConcurrentDictionary<string, IThreadJob>();
        private MessageQueueFlowRegistration registration = null;
        /// <summary>
        /// Start sets this only after a matching registration is found, and the watcher loop runs
        /// while it is true.
        /// </summary>
        private bool isRunning = false;

        public override void CompleteMessageLease(string handlerId, string id) {}

        public override bool GetMessageWhenHandlerAdded()
        {
            return false;
        }

        public override MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType, bool blockForMessage) {
            LOG.Info("Message Received from handler {0}", handlerId);
            MessageQueueMessage msgQueueMessage = null;

            // Each call opens a connection from a freshly built factory, so every fetch pays the
            // connect cost and closes the connection when the using block ends.
            using (IConnection conn = ActiveMQUtils.GetConnectionFromFactory(GetConnectionFactory(), this.QueueDefinition))
            {
                // LockMessage selects ClientAcknowledge and leaves the message unacknowledged
                // below. Any other fetch type uses AutoAcknowledge and also acknowledges
                // explicitly.
                using (ISession session = conn.CreateSession(messageFetchType == MessageFetchType.LockMessage ? AcknowledgementMode.ClientAcknowledge : AcknowledgementMode.AutoAcknowledge))
                {

                    IQueue queue = session.GetQueue(QueueDefinition.QueueName);

                    IMessageConsumer consumer = session.CreateConsumer(queue);

                    // This returns at once with null when no message is waiting, so an empty queue
                    // yields null from this method.
                    IMessage msg = consumer.ReceiveNoWait();

                    if (msg == null) {
                        return null;
                    }
                    msgQueueMessage = new MessageQueueMessage();


                    // Id and payload are read from the NMS message id and the bytes body, as
                    // written by PushMessage. A message that is not a bytes message gives a null
                    // payload.
                    msgQueueMessage.Id = msg.NMSMessageId;
                    msgQueueMessage.Payload = msg is IBytesMessage ? ((IBytesMessage)msg).Content : null;

                    if (messageFetchType != MessageFetchType.LockMessage)
                    {
                        msg.Acknowledge();
                    }
                }
            }
            return msgQueueMessage;
        }

        public override long MessageCount
        {
            get
            {
                using (IConnection conn = ActiveMQUtils.GetConnectionFromFactory(GetConnectionFactory(), this.QueueDefinition))
                {
                    using (ISession session = conn.CreateSession(AcknowledgementMode.ClientAcknowledge))
                    {
                        IQueue queue = session.GetQueue(QueueDefinition.QueueName);
                        // A browser reads messages without consuming them, so the count walks the
                        // whole queue: 40 waiting messages means 40 iterations on each read of
                        // this property.
                        var browser = session.CreateBrowser(queue);
                        int queueCount = 0;
                        foreach (var b in browser) {
                            queueCount++;
                        }
                        return queueCount;
                    }
                }
            }
        }

        public override void PushMessage(MessageQueueMessage message) {
            PushMessage(message.Id, message.Payload);
        }

        public override MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType fetchType, string attribute1QueryValue, string attribute2QueryValue, string attribute3QueryValue, string attribute4QueryValue, string attribute5QueryValue) {
            throw new NotImplementedException("Functionality Not Supported by Active Messaging");
        }
        public override void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message) {
            throw new NotImplementedException("Functionality Not Supported by Active Messaging");
        }
        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime) {
            throw new NotImplementedException("Functionality Not Supported by Active Messaging");
        }
        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, long afterSequence) {
            throw new NotImplementedException("Functionality Not Supported by Active Messaging");
        }

        public override void PushMessage(string id, string message) {
            PushMessage(id, Encoding.UTF8.GetBytes(message));
        }

        public override void PushMessage(string id, byte[] message) {
            using (IConnection conn = ActiveMQUtils.GetConnectionFromFactory(GetConnectionFactory(), this.QueueDefinition))
            {
                using (ISession session = conn.CreateSession())
                {

                    IQueue queue = session.GetQueue(QueueDefinition.QueueName);

                    using (IMessageProducer producer = session.CreateProducer(queue))
                    {
                        IBytesMessage msg = session.CreateBytesMessage(message);
                        msg.NMSMessageId = id;

                        // The caller's id goes into NMSMessageId, and the definition's durable
                        // flag picks persistent or non-persistent delivery for this one send.
                        producer.DeliveryMode = this.QueueDefinition.durable ? MsgDeliveryMode.Persistent : MsgDeliveryMode.NonPersistent;
                        producer.Send(msg);
                    }
                }
            }
        }

        public override void ReleaseMessageLease(string handlerId, string id) {}
        public override void RenewMessageLease(string handlerId, string id) {}

        internal void Start() {
            LOG.Warn("Starting ActiveMQ for: {0}", this.QueueDefinition.QueueName);
            var regs = new ORM<MessageQueueFlowRegistration>().Fetch();
            if (regs == null || regs.Length == 0)
            {
                return;
            }
            // Only the registration whose MessageQueueName equals the full queue name is used. If
            // none matches, Start returns without running anything.
            this.registration = regs.FirstOrDefault(x => x.MessageQueueName == this.QueueDefinition.GetFullQueueName());
            if (this.registration == null)
            {
                return;
            }

            this.isRunning = true;
            var server = this.QueueDefinition.OverrideServerInfo ?
                this.QueueDefinition.Server : ModuleSettingsAccessor<ActiveMQSettings>.Instance.Server;
            // Both names include the server and the queue name, so the same queue name on two
            // servers gets separate thread queues.
            String threadQueueName = String.Format("__ActiveMQ-Watcher-{0}-{1}", server, this.QueueDefinition.QueueName);
            String handlerQueueName = String.Format("__ActiveMQ-{0}-{1}-Handler", server, this.QueueDefinition.QueueName);
            DefaultThreadJob job = new DefaultThreadJob(
                new SimpleDelegate(() => {
                    // The loop checks isRunning only between passes, so after Stop it can still
                    // finish a wait of up to MONITOR_INTERVAL seconds.
                    while (this.isRunning)
                    {
                        LOG.Debug("ActiveMQ consumer looping and checking for available handlers for queue: {0}", this.QueueDefinition.QueueName);
                        try
                        {
                            LaunchThreadsForQueueConsumers(handlerQueueName);
                        }
                        catch (Exception e)
                        {
                            LOG.Warn("Error adding ActiveMQ consumer for queue: {0}.  Exception: {1}", this.QueueDefinition.QueueName, e.Message);
                        }
                        // Resetting before the wait stops a signal from an earlier pass from
                        // skipping it. A Set during the wait ends it early; otherwise the next
                        // pass runs after 30 seconds.
                        this.waitHandle.Reset();
                        this.waitHandle.WaitOne(TimeSpan.FromSeconds(MONITOR_INTERVAL));
                    }
                })
            );
            job.Id = Guid.NewGuid().ToString();
            ThreadJobService.AddToQueue(DateTime.Now, job, threadQueueName);
        }

        private void LaunchThreadsForQueueConsumers (String threadQueuePrefix)
        {
            if (this.registration != null && this.runningJobs.Count < this.registration.NumberOfActiveFlows)
            {
                // Jobs are topped up in batches. With NumberOfActiveFlows 12 and nothing running,
                // 5 jobs start; the next pass with 5 running starts min(5, 7) = 5; then, with 10
                // running, it starts 2.
                int count = Math.Min(THREAD_BATCH_SIZE, this.registration.NumberOfActiveFlows - this.runningJobs.Count);
                while (count > 0)
                {
                    count--;
                    ActiveMQThreadJob job = new ActiveMQThreadJob(this, this.registration);
                    this.runningJobs[job.Id] = job;
                    // Jobs go to thread queues named by the prefix and the remaining count, so a
                    // batch of 5 uses suffixes 4 down to 0.
                    ThreadJobService.AddToQueue(DateTime.Now, job, String.Format("{0}-{1}", threadQueuePrefix, count));
                }
            }
        }

        private IConnectionFactory GetConnectionFactory()
        {
           return ActiveMQUtils.GetConnectionFactoryForQueueDef(this.QueueDefinition); ;
        }

        internal void JobDone(IThreadJob completedThread)
        {
            IThreadJob doneJob = null;
            // Removing the job frees a slot that the watcher's next pass can fill with a new job.
            runningJobs.TryRemove(completedThread.Id, out doneJob);
            LOG.Debug("Currently Running Message Threads: {0}", runningJobs.Count);
        }

        internal void onThreadActive(IThreadJob thread) {
            this.activeJobs.TryAdd(thread.Id, thread);
        }

        internal void onThreadInactive(IThreadJob thread)
        {
            IThreadJob removeJob = null;
            this.activeJobs.TryRemove(thread.Id, out removeJob);
        }


        /// <summary>
        /// Stops every running job but leaves isRunning set, so the watcher keeps going and
        /// launches new jobs as slots free up.
        /// </summary>
        internal void Restart() {
            foreach (var jobId in runningJobs.Keys)
            {
                IThreadJob job = null;
                if (runningJobs.TryGetValue(jobId, out job))
                {
                    (job as ActiveMQThreadJob).Stop();
                }
            }
        }

        internal void Stop()
        {
            // This is cleared first so the watcher stops launching replacements for the jobs
            // stopped below.
            this.isRunning = false;
            foreach (var jobId in this.runningJobs.Keys)
            {
                IThreadJob job = null;
                if (this.runningJobs.TryGetValue(jobId, out job))
                {
                    (job as ActiveMQThreadJob).Stop();
                }
            }
        }

        public override bool IsMessageLocked(string id) {
            return false;
        }

        #region IDisposable Support
        /// <summary>
        /// Stops the watcher and the running jobs the same way Stop does. Connections here are
        /// opened per call, so no fields hold one to close.
        /// </summary>
        public void Dispose()
        {
            Stop();
            foreach (var jobId in this.runningJobs.Keys)
            {
                IThreadJob job = null;
                if (this.runningJobs.TryGetValue(jobId, out job))
                {
                    (job as ActiveMQThreadJob).Stop();
                }
            }
        }
        #endregion

    }

}
