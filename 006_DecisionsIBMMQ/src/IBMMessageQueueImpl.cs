/*
 * Adapts an IBM MQ queue to the platform's BaseMessageQueue: single-message get, put and depth
 * each open their own connection through ConnectToQueue, built from the IBMMessageQueue
 * definition, while lease, batch and query operations are no-ops or throw NotImplementedException.
 * Start finds the flow registration for the full queue name and schedules a monitor thread job
 * that, every MONITOR_INTERVAL seconds or when waitHandle is signalled, adds IBMMQThreadJob
 * handlers up to the registration's NumberOfActiveFlows. Handler jobs report back through JobDone,
 * onThreadActive and onThreadInactive, which maintain runningJobs and activeJobs. Stop, Restart
 * and Dispose act on the jobs held in runningJobs.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Data.Messaging;
using TorveNor.Data.Messaging.Implementations;
using TorveNor.ServiceLayer.Actions.Common;

using IBM.WMQ;

namespace Decisions.IBMMQ
{
    public class IBMMessageQueueImpl : BaseMessageQueue, IDisposable
    {
        private static Log LOG = new Log("IBM MQ");
        private static int THREAD_BATCH_SIZE = 5;
        private static int MONITOR_INTERVAL = 30;
        private const string NOT_SUPPORTED_EXCEPTION_MESSAGE = "Functionality Not Supported by IBM MQ Messaging";
        private MessageQueueFlowRegistration registration;
        /// <summary>
        /// Handler jobs created by the monitor, keyed by job Id; an entry leaves only through
        /// JobDone.
        /// </summary>
        internal ConcurrentDictionary<string, IThreadJob> runningJobs = new ConcurrentDictionary<string, IThreadJob>();
        /// <summary>
        /// Jobs that reported active through onThreadActive; the monitor treats equal counts here
        /// and in runningJobs as every created job having started.
        /// </summary>
        internal ConcurrentDictionary<string, IThreadJob> activeJobs = new ConcurrentDictionary<string, IThreadJob>();
        private bool isRunning;
        /// <summary>
        /// The monitor sleeps on this between passes, so setting it makes the monitor check the job
        /// counts before the interval ends.
        /// </summary>
        internal ManualResetEvent waitHandle = new(false);

        public IBMMessageQueue QueueDefinition { get; set; }

        /// <summary>
        /// Passes an empty queue name, so QueueDefinition must be assigned before any member that
        /// reads it is used.
        /// </summary>
        public IBMMessageQueueImpl() : base(string.Empty)
        {
        }

        /// <summary>
        /// The base queue name is the definition's full name, the same value Start uses to find the
        /// flow registration.
        /// </summary>
        public IBMMessageQueueImpl(IBMMessageQueue queueDefinition) : base(queueDefinition.GetFullQueueName()) =>
            QueueDefinition = queueDefinition;

        #region Un/Supported Methods
        /// <summary>
        /// The lease methods do nothing because GetMessage takes the message off the queue with a
        /// plain Get, so no lease exists to complete, release or renew.
        /// </summary>
        public override void CompleteMessageLease(string handlerId, string id)
        {
        }

        /// <summary>
        /// Returning false tells the base queue not to fetch a message as soon as a handler is
        /// added.
        /// </summary>
        public override bool GetMessageWhenHandlerAdded() => false;

        public override void ReleaseMessageLease(string handlerId, string id)
        {
        }

        public override void RenewMessageLease(string handlerId, string id)
        {
        }

        public override bool IsMessageLocked(string id) => false;
        #endregion

        #region GetMessage Methods
        /// <summary>
        /// Each call opens a new connection; handlerId is only logged and messageFetchType is not
        /// read. A null return means the wait ended with no message, and any other MQ error is
        /// rethrown to the caller.
        /// </summary>
        public override MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType, bool blockForMessage)
        {
            LOG.Info($"Trying to get message on queue '{QueueDefinition.DisplayName}'. Handler ID is '{handlerId}'.");
            MQQueue queue = ConnectToQueue();
            MQMessage message = new();
            MQGetMessageOptions getOptions = new() { Options = MQC.MQGMO_WAIT };
            if (blockForMessage)
            {
                getOptions.WaitInterval = MQC.MQWI_UNLIMITED;
            }
            else
            {
                // WaitInterval is in milliseconds, so a non-blocking call still waits up to five
                // seconds.
                getOptions.WaitInterval = 5000;
            }

            try
            {
                queue.Get(message, getOptions);
                // The message id is Base64-encoded so it can travel as a string and be decoded
                // back to the same bytes by PushMessage, e.g. a 24-byte id becomes a 32-character
                // string.
                var payload = message.ReadBytes(message.MessageLength);
                var messageId = Convert.ToBase64String(message.MessageId);
                return new MessageQueueMessage()
                {
                    Id = messageId,
                    Payload = payload
                };
            }
            catch (MQException e)
            {
                if (e.ReasonCode == 2033)
                {
                    // No Message Available - this error represents a successful wait for a message and no message was available.
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Each read opens a connection; reading CurrentDepth relies on the MQOO_INQUIRE flag that
        /// ConnectToQueue sets.
        /// </summary>
        public override long MessageCount => ConnectToQueue().CurrentDepth;
        #endregion

        #region PushMessage Methods
        /// <summary>
        /// A non-empty id must be Base64 as produced by GetMessage, or Convert.FromBase64String
        /// throws FormatException before anything is put; a null or empty id leaves MessageId
        /// unset.
        /// </summary>
        public override void PushMessage(string id, byte[] message)
        {
            MQQueue queue = ConnectToQueue();
            byte[] msgId = null;
            if (!string.IsNullOrEmpty(id))
            {
                msgId = Convert.FromBase64String(id);
            }
            MQMessage mqMessage = new();
            if (msgId != null)
            {
                mqMessage.MessageId = msgId;
            }
            mqMessage.Write(message);
            queue.Put(mqMessage);
        }

        public override void PushMessage(MessageQueueMessage message) => PushMessage(message.Id, message.Payload);

        /// <summary>
        /// String payloads are encoded as UTF-8 bytes; GetMessage returns the raw bytes without
        /// decoding them.
        /// </summary>
        public override void PushMessage(string id, string message) => PushMessage(id, System.Text.Encoding.UTF8.GetBytes(message));


        public override void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message) =>
            throw new NotImplementedException(NOT_SUPPORTED_EXCEPTION_MESSAGE);
        #endregion

        #region Unsupported GetMessages Methods
        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType,
            bool blockForMessage, DateTime? afterDateTime) => throw new NotImplementedException(NOT_SUPPORTED_EXCEPTION_MESSAGE);

        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType,
            bool blockForMessage, long afterSequence) => throw new NotImplementedException(NOT_SUPPORTED_EXCEPTION_MESSAGE);
        #endregion

        #region Query Message Methods
        public override MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType fetchType, string attribute1QueryValue,
                                                            string attribute2QueryValue, string attribute3QueryValue, string attribute4QueryValue,
                                                            string attribute5QueryValue) => throw new NotImplementedException(NOT_SUPPORTED_EXCEPTION_MESSAGE);
        #endregion

        #region MQ Helper Methods
        /// <summary>
        /// Uses the managed client transport and adds a user id or password only when the
        /// definition supplies a non-empty value. The open options combine inquire, output and
        /// input, so one handle serves get, put and depth.
        /// </summary>
        internal MQQueue ConnectToQueue()
        {
            Hashtable connectionProperties = new Hashtable
            {
                { MQC.HOST_NAME_PROPERTY, QueueDefinition.GetHost() },
                { MQC.PORT_PROPERTY, QueueDefinition.GetPort() },
                { MQC.CHANNEL_PROPERTY, QueueDefinition.GetChannel() },
                { MQC.TRANSPORT_PROPERTY, MQC.TRANSPORT_MQSERIES_MANAGED }
            };

            var username = QueueDefinition.GetUsername();
            if (!string.IsNullOrEmpty(username))
            {
                connectionProperties[MQC.USER_ID_PROPERTY] = username;
            }

            var password = QueueDefinition.GetPassword();
            if (!string.IsNullOrEmpty(password))
            {
                connectionProperties[MQC.PASSWORD_PROPERTY] = password;
            }

            MQQueueManager qMgr = new MQQueueManager(QueueDefinition.GetQueueManager(), connectionProperties);

            var options = MQC.MQOO_INQUIRE | MQC.MQOO_OUTPUT | MQC.MQOO_INPUT_AS_Q_DEF | MQC.MQOO_FAIL_IF_QUIESCING;
            return qMgr.AccessQueue(this.QueueDefinition.Queue, options);
        }
        #endregion

        /// <summary>
        /// Without a registration whose MessageQueueName equals the full queue name, it logs a
        /// warning and returns before setting isRunning or scheduling the monitor.
        /// </summary>
        internal void Start()
        {
            LOG.Debug("Starting IBM MQ for: {0}", QueueDefinition.DisplayName);
            registration = new ORM<MessageQueueFlowRegistration>().Fetch(false, false)?
               .FirstOrDefault(x => x.MessageQueueName == QueueDefinition.GetFullQueueName()); 
            if (registration == null)
            {
                LOG.Warn("Can't start '{0}' - no message queue handler found.", QueueDefinition.DisplayName);
                return;
            }
            isRunning = true;

            string monitorQueueName = string.Format("__IBMMQ-{0}", QueueDefinition.DisplayName);
            string handlerQueueName = string.Format("__IBMMQ-{0}-Handler", QueueDefinition.DisplayName);
            DefaultThreadJob monitorJob = new DefaultThreadJob(new SimpleDelegate(() =>
            {
                while (isRunning)
                {
                    try
                    {
                        // New handlers are added only when every running job has reported active
                        // and the total is below the limit. With NumberOfActiveFlows = 12: 5 are
                        // added on the first pass, then 5 more once all are active, then min(5, 12
                        // − 10) = 2.
                        if ((activeJobs.Count == runningJobs.Count) && runningJobs.Count < registration.NumberOfActiveFlows)
                        {
                            int numberOfHandlerThreadsToAdd = Math.Min(THREAD_BATCH_SIZE, registration.NumberOfActiveFlows - runningJobs.Count);
                            if (numberOfHandlerThreadsToAdd > 0)
                            {
                                LOG.Debug($"Creating {numberOfHandlerThreadsToAdd} IBM MQ handler threads for queue {QueueDefinition.DisplayName}.");
                            }
                            while (numberOfHandlerThreadsToAdd-- > 0)
                            {
                                IBMMQThreadJob job = new IBMMQThreadJob(this, registration);
                                runningJobs[job.Id] = job;
                                // Each handler is queued under the handler queue name plus its own
                                // Id, so each runs as a separate thread job.
                                ThreadJobService.AddToQueue(DateTime.Now, job, handlerQueueName + "-" + job.Id);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are logged and the loop carries on, so a failed pass is retried
                        // after the next wait.
                        LOG.Error(e, "Error adding IBM MQ consumer for queue: " + QueueDefinition.DisplayName + ". ");
                    }
                    // Resetting first clears any earlier signal, so only a Set raised after this
                    // point cuts the 30-second wait short.
                    waitHandle.Reset();
                    waitHandle.WaitOne(TimeSpan.FromSeconds((double)MONITOR_INTERVAL));
                }
            }));
            monitorJob.Id = Guid.NewGuid().ToString();
            ThreadJobService.AddToQueue(DateTime.Now, monitorJob, monitorQueueName);
        }

        /// <summary>
        /// A missing Id is ignored; activeJobs is not touched here and is cleared through
        /// onThreadInactive.
        /// </summary>
        internal void JobDone(IThreadJob completedThread)
        {
            _ = runningJobs.TryRemove(completedThread.Id, out _);
            LOG.Debug("Currently Running IBM MQ Message Threads: {0}", this.runningJobs.Count);
        }

        internal void onThreadActive(IThreadJob thread)
        {
            activeJobs.TryAdd(thread.Id, thread);
        }

        internal void onThreadInactive(IThreadJob thread)
        {
            activeJobs.TryRemove(thread.Id, out _);
        }

        /// <summary>
        /// Needs the registration found by Start. Existing jobs are restarted in key order up to
        /// NumberOfActiveFlows, and the rest are collected and shut down after the loop.
        /// </summary>
        internal void Restart()
        {
            isRunning = true;

            var keysToRemove = new ConcurrentBag<IBMMQThreadJob>();

            int activeThreadCount = 0;
            foreach (var key in runningJobs.Keys)
            {
                IThreadJob job = null;
                // TryGetValue guards against a job removed by JobDone after the keys were read.
                var found = runningJobs.TryGetValue(key, out job);
                if (found)
                {
                    if (activeThreadCount < registration.NumberOfActiveFlows)
                    {
                        ++activeThreadCount;
                        (job as IBMMQThreadJob).Start(registration);
                    }
                    else
                    {
                        keysToRemove.Add(job as IBMMQThreadJob);
                    }
                }
            }

            IBMMQThreadJob jobToStop = null;
            while (keysToRemove.TryTake(out jobToStop))
            {
                jobToStop?.Shutdown();
            }
        }

        /// <summary>
        /// Clearing isRunning ends the monitor loop once its current pass or wait finishes, which
        /// can take up to MONITOR_INTERVAL seconds; each job still in runningJobs is then told to
        /// stop.
        /// </summary>
        internal void Stop()
        {
            isRunning = false;
            foreach (var key in runningJobs.Keys)
            {
                IThreadJob job = null;
                var found = runningJobs.TryGetValue(key, out job);
                if (found)
                {
                    (job as IBMMQThreadJob).Stop();
                }
            }
        }

        /// <summary>
        /// Stops all jobs first, then shuts down every job still in runningJobs.
        /// </summary>
        public void Dispose()
        {
            LOG.Debug($"IBM MQ '{QueueDefinition.DisplayName}' being shut down, stopping message handler threads...");

            Stop();

            foreach (var key in runningJobs.Keys)
            {
                IThreadJob job = null;
                var found = runningJobs.TryGetValue(key, out job);
                if (found)
                {
                    (job as IBMMQThreadJob).Shutdown();
                }
            }
        }
    }
}
