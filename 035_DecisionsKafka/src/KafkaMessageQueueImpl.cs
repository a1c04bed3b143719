/*
 * Links a message-queue abstraction to one Kafka topic through a lazily built consumer and a
 * lazily built producer, each guarded by its own lock. GetMessage polls for one record, turns it
 * into a MessageQueueMessage and records its offset through the queue definition. The
 * partition-assignment handler and MessageCount read those stored offsets back. PushMessage can
 * run a flow to compute a key, then sends synchronously. Start launches a manager job that keeps
 * up to MaxFlows handler jobs, tracked in runningJobs and activeJobs. Stop, Restart and Dispose
 * act on those jobs, and Dispose also closes the clients.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Confluent.Kafka;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Data.Messaging.Implementations;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Decisions.Kafka
{
    /// <summary>
    /// Nearly every member reads topic, offsets or settings from QueueDefinition, so it must be set
    /// before the queue is used.
    /// </summary>
    public class KafkaMessageQueueImpl : BaseMessageQueue, IDisposable
    {
        public KafkaMessageQueue QueueDefinition { get; set; }
        /// <summary>
        /// One consumer is shared by every GetMessage and MessageCount caller. EnsureConsumer
        /// builds it and Dispose sets it back to null, after which the next call builds a new one.
        /// </summary>
        private IConsumer<byte[], byte[]> consumer;
        /// <summary>
        /// Poll sets this when the client reports the end of a partition. GetMessage clears it
        /// before each poll and repeats the poll while it is true.
        /// </summary>
        private bool consumerEOF;
        /// <summary>
        /// Holds the record Poll last received, or null. GetMessage clears it before polling and
        /// again after turning it into a message.
        /// </summary>
        private ConsumeResult<byte[], byte[]> consumerLastMessage;
        private object consumerLock = new object();
        /// <summary>
        /// Built on the first PushMessage and reused. Because producerLock is held for the whole
        /// send, pushes run one at a time.
        /// </summary>
        private IProducer<byte[], byte[]> producer;
        private object producerLock = new object();

        /// <summary>
        /// Leaves QueueDefinition null and passes an empty name to the base, so the property has to
        /// be assigned before use.
        /// </summary>
        public KafkaMessageQueueImpl() : base(string.Empty)
        {
        }

        /// <summary>
        /// The base receives the full queue name, the same name Start matches against flow
        /// registrations.
        /// </summary>
        public KafkaMessageQueueImpl(KafkaMessageQueue queueDefinition) : base(queueDefinition.GetFullQueueName())
        {
            QueueDefinition = queueDefinition;
        }

        /// <summary>
        /// Leases are not used here because GetMessage records the offset as soon as it reads a
        /// record. Completing, releasing and renewing therefore do nothing.
        /// </summary>
        public override void CompleteMessageLease(string handlerId, string id)
        { } // NA

        public override bool GetMessageWhenHandlerAdded()
        { return false; }

        public override void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message)
        {
            // Pushing and consuming in one step is not offered. Callers use PushMessage and
            // GetMessage separately.
            throw new NotImplementedException("Functionality Not Supported by Kafka Messaging");
        }

        public override void ReleaseMessageLease(string handlerId, string id)
        { } // NA

        public override void RenewMessageLease(string handlerId, string id)
        { } // NA

        /// <summary>
        /// No message is ever reported as locked, which matches the lease methods that do nothing.
        /// </summary>
        public override bool IsMessageLocked(string id)
        {
            return false;
        }

        /// <summary>
        /// Stores the position through the queue definition. The partition-assignment handler and
        /// MessageCount later read positions back through GetNextOffset on that same definition.
        /// </summary>
        private void CommitOffset(int partition, long offset)
        {
            LOG.Debug($"Committing offset {offset} for partition {partition}. ");
            QueueDefinition.CommitOffset(partition, offset);
        }

        /// <summary>
        /// The client configuration as the Kafka client takes it: every value as text, booleans in
        /// lower case.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> ToClientConfig(Dictionary<string, object> config)
        {
            // Null values are dropped, so the client never receives those keys. Other values are
            // converted with the invariant culture, so 1.5 becomes "1.5" whatever the server
            // locale.
            return config.Where(x => x.Value != null).Select(x => new KeyValuePair<string, string>(x.Key, x.Value is bool b ? (b ? "true" : "false") : Convert.ToString(x.Value, System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Created lazily under consumerLock and reused until Dispose. Poll writes shared fields
        /// that GetMessage reads, so it must only be called while that lock is held.
        /// </summary>
        private void EnsureConsumer()
        {
            // Later calls return at once. GetConfigDictionary is only read when the consumer is
            // built, so changed settings apply only after Dispose drops it.
            if (consumer != null) return;
            
            LOG.Debug("Creating consumer for '" + QueueDefinition.DisplayName + "'");
            var config = QueueDefinition.GetConfigDictionary();
            // End of partition is reported, so GetMessage can tell it from an empty poll.
            config["enable.partition.eof"] = true;
            consumer = new ConsumerBuilder<byte[], byte[]>(ToClientConfig(config))
                .SetKeyDeserializer(new ByteArrayDeserializer())
                .SetValueDeserializer(new ByteArrayDeserializer())
                .SetPartitionsAssignedHandler((src, partitions) =>
                {
                    try
                    {
                        LOG.Debug("Got partitions for '" + QueueDefinition.DisplayName + "' (" + string.Join(",", partitions.Select(x => x.Partition.Value)) + ")");
                        // In specific-partition mode, the partitions handed out by the group are
                        // ignored. Only the configured partition is assigned, starting at its
                        // stored next offset; MaxFlows also drops to one in this mode.
                        if (QueueDefinition.GetMessagesFromSpecificPartition)
                        {
                            var partition = QueueDefinition.GetFromPartition;
                            return new TopicPartitionOffset[] { new TopicPartitionOffset(QueueDefinition.Topic, partition, QueueDefinition.GetNextOffset(partition)) };
                        }
                        // Otherwise each assigned partition starts at the offset the definition
                        // returns for it, so reading resumes from the definition's stored
                        // positions.
                        return partitions.Select(p => new TopicPartitionOffset(p, QueueDefinition.GetNextOffset(p.Partition.Value))).ToList();
                    }
                    catch (Exception ex)
                    {
                        // A failure while building the assignment yields an empty one, so the
                        // consumer reads nothing from this rebalance and the exception does not
                        // escape the callback.
                        LOG.Error(ex, "Exception while assigning partitions - might already be shut down.");
                        return new TopicPartitionOffset[0];
                    }
                })
                // The client unassigns the revoked partitions itself once this returns.
                .SetPartitionsRevokedHandler((src, partitions) => { LOG.Debug("Partitions revoked for '" + QueueDefinition.DisplayName + "' (" + string.Join(",", partitions.Select(x => x.Partition.Value)) + ")"); })
                .SetErrorHandler((src, error) => { string errorType = (error.IsBrokerError ? "(broker error)" : "") + (error.IsLocalError ? "(local error)" : ""); LOG.Debug($"OnError: {error.Code} [{errorType}] - {error.Reason}"); })
                .Build();
            // Subscribing starts group membership. Partitions arrive later through the assignment
            // handler, which the client runs during Consume calls.
            consumer.Subscribe(QueueDefinition.Topic);
        }

        /// <summary>
        /// Waits up to millisecondsTimeout for one event: a message is kept as the last message
        /// seen, reaching the end of a partition sets consumerEOF so GetMessage polls again, and a
        /// consume error is only logged.
        /// </summary>
        private void Poll(int millisecondsTimeout)
        {
            try
            {
                // Consume returns null when the timeout passes with no event, which leaves both
                // shared fields untouched.
                var result = consumer.Consume(millisecondsTimeout);
                if (result == null) return;
                if (result.IsPartitionEOF)
                {
                    LOG.Debug($"End of partition reached on: {result.Topic} - {result.Partition.Value} - {result.Offset.Value}, trying another.");
                    // Only the flag is set and consumerLastMessage keeps its value, so an
                    // end-of-partition event is never taken for a message.
                    consumerEOF = true;
                }
                else
                {
                    consumerLastMessage = result;
                }
            }
            catch (ConsumeException error)
            {
                // A consume error leaves consumerEOF false, so GetMessage's polling loop ends
                // after it.
                LOG.Debug($"OnConsumeError: {error.ConsumerRecord?.Topic} - {error.ConsumerRecord?.Partition.Value} - {error.ConsumerRecord?.Offset.Value} - {error.Error}");
            }
        }

        /// <summary>
        /// Returns at most one message per call and records its offset before returning. With
        /// blockForMessage false it makes one attempt and returns null if nothing arrives. With
        /// true it repeats the whole attempt until a record is read.
        /// </summary>
        public override MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType, bool blockForMessage)
        {
            MessageQueueMessage result;
            do
            {
                // Waiting at most 5 seconds for the lock keeps a non-blocking call from hanging
                // behind another thread's long poll. If the wait fails, this attempt is skipped.
                if (Monitor.TryEnter(consumerLock, 5000))
                {
                    LOG.Debug("GetMessage trying to consume message for '" + QueueDefinition.DisplayName + "'...");
                    try
                    {
                        EnsureConsumer();

                        // Cleared so that a record left over from an earlier call cannot be
                        // returned twice.
                        consumerLastMessage = null;
                        // The first poll waits up to 8 seconds. End-of-partition events restart
                        // it, and it ends on a message, a timeout or a consume error.
                        do
                        {
                            consumerEOF = false;
                            Poll(8000);
                        } while (consumerEOF);
                        
                        if (consumerLastMessage == null)
                        {
                            // This 5-second round runs only if the first round got nothing. An
                            // empty topic therefore costs about 13 seconds per attempt, plus up to
                            // 5 seconds spent waiting for the lock.
                            do
                            {
                                consumerEOF = false;
                                Poll(5000);
                            } while (consumerEOF);
                        }

                        if (consumerLastMessage != null)
                        {
                            // Joins queue id, topic, partition and offset. For example, queue
                            // "q1", topic "orders", partition 2 and offset 41 give
                            // "q1--orders--2--41", which is distinct for each record of the topic.
                            var id = $"{QueueDefinition.Id}--{QueueDefinition.Topic}--{consumerLastMessage.Partition.Value}--{consumerLastMessage.Offset.Value}";
                            var msg = new MessageQueueMessage(id, consumerLastMessage.Message.Value);
                            // The offset is recorded while the lock is still held and before the
                            // caller sees the message. Whatever the caller does with the message
                            // later does not change the stored offset.
                            CommitOffset(consumerLastMessage.Partition.Value, consumerLastMessage.Offset.Value);
                            consumerLastMessage = null;
                            return msg;
                        }
                        else
                        {
                            // Logging the current assignment shows whether the consumer held any
                            // partitions during the empty polls.
                            LOG.Debug("No message received for '" + QueueDefinition.DisplayName + "'. Current partitions: (" + string.Join(",", consumer.Assignment.Select(x => x.Partition.Value)) + ")");
                        }
                    }
                    finally
                    {
                        // Released in finally, so an exception from EnsureConsumer or CommitOffset
                        // still frees the lock for other callers and for Dispose.
                        Monitor.Exit(consumerLock);
                    }
                }                
                else
                {
                    // A blocking caller retries after a 50 ms pause. A non-blocking caller leaves
                    // the loop and gets null.
                    if (blockForMessage)
                    {
                        LOG.Debug("GetMessage waiting for consumer...");
                        Thread.Sleep(50);
                    }
                    else
                        LOG.Debug("Couldn't get consumer lock after 5 seconds - another thread might be waiting for a message.");
                }
            } while (blockForMessage);
            // Reached only when blockForMessage is false and no record was read.
            result = null;
            return result;
        }

        /// <summary>
        /// Counts unread messages as high watermark minus next offset, summed over the partitions
        /// this queue reads. It holds consumerLock, so it waits for a GetMessage in progress and
        /// can take 30 seconds for metadata plus 10 seconds per partition.
        /// </summary>
        public override long MessageCount
        {
            get
            {
                LOG.Debug("MessageCount waiting for consumer...");
                lock (consumerLock)
                {
                    EnsureConsumer();

                    LOG.Debug("MessageCount retrieving offset data from consumer...");
                    Metadata meta;
                    // The admin client reuses the consumer's client handle instead of building a
                    // separate client, and it is disposed as soon as the metadata is read.
                    using (var admin = new DependentAdminClientBuilder(consumer.Handle).Build())
                    {
                        meta = admin.GetMetadata(QueueDefinition.Topic, TimeSpan.FromSeconds(30));
                    }
                    if (meta == null)
                    {
                        var mePorPorString = "Error while retrieving message count: Could not connect within 30 seconds.";
                        LOG.Error(mePorPorString);
                        throw new Exception(mePorPorString);
                    }
                    // If the topic list is null or lacks this topic, the method throws rather than
                    // returning zero.
                    var topicMeta = meta.Topics?.FirstOrDefault(x => x.Topic == QueueDefinition.Topic);
                    if (topicMeta == null)
                    {
                        var msgString = "Error while retrieving message count: No metadata available for topic '" + QueueDefinition.Topic + "'.";
                        LOG.Error(msgString);
                        throw new Exception(msgString);
                    }

                    List<PartitionMetadata> partitions;
                    if (QueueDefinition.GetMessagesFromSpecificPartition)
                    {
                        // In specific-partition mode only the configured partition is counted,
                        // which matches what the assignment handler gives the consumer.
                        var partitionMeta = topicMeta.Partitions.FirstOrDefault(x => x.PartitionId == QueueDefinition.GetFromPartition);
                        if (partitionMeta == null)
                        {
                            var msgString = $"Error while retrieving message count: No metadata available for partition '{QueueDefinition.GetFromPartition}'.";
                            LOG.Error(msgString);
                            throw new Exception(msgString);
                        }
                        partitions = new List<PartitionMetadata> { partitionMeta };
                    }
                    else
                    {
                        partitions = topicMeta.Partitions;
                    }

                    long count = 0;
                    foreach (var p in partitions)
                    {
                        var wo = consumer.QueryWatermarkOffsets(new TopicPartition(QueueDefinition.Topic, p.PartitionId), TimeSpan.FromSeconds(10));
                        if (wo == null)
                        {
                            var msgString = "Error while retrieving message count: No response in 10 seconds.";
                            LOG.Error(msgString);
                            throw new Exception(msgString);
                        }
                        // For example, a high watermark of 120 and a stored next offset of 100
                        // give 20 unread in that partition.
                        var lowestUnreadOffset = (long)QueueDefinition.GetNextOffset(p.PartitionId);
                        // Offset.Beginning is the library's marker for the start of a partition,
                        // so it is replaced by the low watermark, the oldest offset still held.
                        // For example, low 30 and high 120 give 90.
                        if ((Offset)lowestUnreadOffset == Offset.Beginning)
                            lowestUnreadOffset = wo.Low.Value;
                        var partitionCount = wo.High.Value - lowestUnreadOffset;
                        // A negative difference means the stored offset lies beyond the high
                        // watermark. It makes the whole count fail instead of being clipped to
                        // zero.
                        if (partitionCount < 0)
                        {
                            var msgString = "Error while retrieving message count: Invalid data found in offset record.";
                            LOG.Error(msgString);
                            throw new Exception(msgString);
                        }
                        count += partitionCount;
                    }
                    return count;
                }
            }
        }

        /// <summary>
        /// Sends one message synchronously under producerLock, so concurrent pushes wait for each
        /// other and each waits for delivery or failure. Every failure, key-flow errors included,
        /// is rethrown wrapped in an exception naming the queue.
        /// </summary>
        public override void PushMessage(string id, byte[] message)
        {
            try
            {
                lock (producerLock)
                {
                    if (producer == null)
                    {
                        var config = QueueDefinition.GetConfigDictionary();
                        // Retries are turned off and a message may wait at most 10000 ms, so an
                        // undeliverable send fails within about 10 seconds instead of being
                        // retried.
                        config["message.send.max.retries"] = 0;
                        config["message.timeout.ms"] = 10000;
                        producer = new ProducerBuilder<byte[], byte[]>(ToClientConfig(config))
                            .SetKeySerializer(new ByteArraySerializer())
                            .SetValueSerializer(new ByteArraySerializer())
                            .Build();
                    }

                    byte[] key = null;
                    // In IncludeKey mode a flow computes the key: it gets the payload as input
                    // "Message" and must return an output named "Key". A missing output throws,
                    // and an output that is not a byte array gives a null key.
                    if (QueueDefinition.MessagePartitionPreference == KafkaMessagePartitionPreference.IncludeKey)
                    {
                        try
                        {
                            LOG.Debug("Running key flow '" + QueueDefinition.KeyFlowId + "' for '" + QueueDefinition.DisplayName + "'");
                            var fcInst = FlowEngine.StartSyncFlow(FlowEngine.GetFlow(QueueDefinition.KeyFlowId), new FlowStateData(new KeyValuePairDataStructure[]
                            {
                                new KeyValuePairDataStructure("Message", message)
                            }));
                            var dp = fcInst.ResultData.FirstOrDefault(p => p.Name == "Key");
                            if (dp == null) throw new Exception("No output from key flow. 'Key' byte array output expected.");
                            key = dp.OutputValue as byte[];
                        }
                        catch (Exception ex)
                        {
                            var msg = "Error running key flow '" + QueueDefinition.KeyFlowId + "' for '" + QueueDefinition.DisplayName + "'.";
                            LOG.Error(ex, msg);
                            // The outer catch wraps this exception again, so the key-flow error
                            // ends up as an inner exception.
                            throw new Exception(msg, ex);
                        }
                    }

                    Task<DeliveryResult<byte[], byte[]>> pResult;
                    var kafkaMessage = new Message<byte[], byte[]> { Key = key, Value = message };
                    // SpecificPartition sends straight to PostToPartition. Otherwise the client
                    // picks the partition, using the key when one was set.
                    if (QueueDefinition.MessagePartitionPreference == KafkaMessagePartitionPreference.SpecificPartition)
                    {
                        pResult = producer.ProduceAsync(new TopicPartition(QueueDefinition.Topic, new Partition(QueueDefinition.PostToPartition)), kafkaMessage);
                    }
                    else
                    {
                        pResult = producer.ProduceAsync(QueueDefinition.Topic, kafkaMessage);
                    }

                    // Blocking on the task turns a delivery failure into an exception here, which
                    // the outer catch then wraps.
                    var result = pResult.GetAwaiter().GetResult();
                    if (result != null)
                        LOG.Debug($"Sent Kafka message. Partition: {result.Partition.Value}, Offset: {result.Offset.Value} ");
                    else
                        LOG.Debug("Failed to send Kafka message.");
                }
            }
            catch (Exception ex)
            {
                var msg = "Error sending message on Kafka queue '" + QueueDefinition.DisplayName + "'.";
                LOG.Error(ex, msg);
                throw new Exception(msg, ex);
            }
        }

        internal int MaxFlows
        {
            // Returns one handler job in specific-partition mode, otherwise the registration's
            // flow count. It reads registration, so it depends on Start having found one.
            get => QueueDefinition.GetMessagesFromSpecificPartition ? 1 : registration.NumberOfActiveFlows;
        }

        /// <summary>
        /// The manager loop resets this handle and then waits on it for up to MONITOR_INTERVAL
        /// seconds. Setting it makes the loop check its jobs again at once.
        /// </summary>
        internal ManualResetEvent waitHandle = new ManualResetEvent(false);
        
        /// <summary>
        /// Holds every handler job the manager created, keyed by job Id. JobDone removes entries.
        /// </summary>
        internal ConcurrentDictionary<string, IThreadJob> runningJobs = new ConcurrentDictionary<string, IThreadJob>();

        /// <summary>
        /// Holds the jobs reported through onThreadActive. The manager compares its size with
        /// runningJobs before adding more.
        /// </summary>
        internal ConcurrentDictionary<string, IThreadJob> activeJobs = new ConcurrentDictionary<string, IThreadJob>();

        private MessageQueueFlowRegistration registration;

        private static Log LOG = new Log("Kafka MQ");
        /// <summary>
        /// At most this many handler jobs are created per manager pass.
        /// </summary>
        private static int THREAD_BATCH_SIZE = 5;
        /// <summary>
        /// Seconds between manager passes when nothing sets the wait handle.
        /// </summary>
        private static int MONITOR_INTERVAL = 30;
        /// <summary>
        /// Checked by the manager loop on every pass. Stop clears it, and Start and Restart set it.
        /// </summary>
        private bool isRunning = false;

        internal void Start()
        {
            LOG.Debug("Starting KafkaMQ for: {0}", QueueDefinition.DisplayName);
            // Finds the flow registration whose queue name equals this queue's full name. MaxFlows
            // and each new handler job use it.
            registration = new ORM<MessageQueueFlowRegistration>().Fetch(false, false)?.FirstOrDefault(x => x.MessageQueueName == QueueDefinition.GetFullQueueName());
            // Without a registration the method returns with isRunning still false and no manager
            // job queued.
            if (registration == null)
            {
                LOG.Warn("Can't start '{0}' - no message queue handler found.", QueueDefinition.DisplayName);
                return;
            }
            isRunning = true;
            var monitorQueueName = string.Format("__KafkaMQ-{0}", QueueDefinition.DisplayName);
            var handlerQueueName = string.Format("__KafkaMQ-{0}-Handler", QueueDefinition.DisplayName);
            var managerThread = new DefaultThreadJob(new SimpleDelegate(() =>
            {
                while (isRunning)
                {
                    try
                    {
                        // New jobs are added only when every created job is active and the total
                        // is below MaxFlows. For example, MaxFlows 12 gives 5, then 5, then 2 jobs
                        // over three passes, each step waiting until the earlier jobs are all
                        // active.
                        if (activeJobs.Count == runningJobs.Count && runningJobs.Count < MaxFlows)
                        {
                            var threadsToCreate = Math.Min(THREAD_BATCH_SIZE, MaxFlows - runningJobs.Count);
                            if (threadsToCreate > 0)
                                LOG.Debug($"Creating {threadsToCreate} Kafka handler threads for queue {QueueDefinition.DisplayName}.");
                            while (threadsToCreate > 0)
                            {
                                threadsToCreate--;
                                KafkaThreadJob job = new KafkaThreadJob(this, this.registration);
                                // Each job is added to runningJobs before it is queued, so the
                                // next pass already counts it. Its thread-job queue name ends with
                                // the job Id.
                                runningJobs[job.Id] = job;
                                ThreadJobService.AddToQueue(DateTime.Now, job, handlerQueueName + "-" + job.Id);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and the loop moves on to its next pass.
                        LOG.Error(ex, "Error adding Kafka consumer for queue: " + QueueDefinition.DisplayName + ". ");
                    }
                    // Resetting before the wait means a signal left from an earlier pass does not
                    // cut the next wait short.
                    waitHandle.Reset();
                    waitHandle.WaitOne(TimeSpan.FromSeconds(MONITOR_INTERVAL));
                }
            }));
            managerThread.Id = Guid.NewGuid().ToString();
            ThreadJobService.AddToQueue(DateTime.Now, managerThread, monitorQueueName);
        }

        internal void JobDone(IThreadJob completedThread)
        {
            IThreadJob job;
            // Removing the finished job lowers runningJobs, which lets the manager create a
            // replacement on a later pass.
            runningJobs.TryRemove(completedThread.Id, out job);
            LOG.Debug("Currently Running Kafka Message Threads: {0}", runningJobs.Count);
        }

        internal void onThreadActive(IThreadJob thread)
        {
            // TryAdd ignores a job that is already present, so repeated calls count a job once.
            activeJobs.TryAdd(thread.Id, thread);
        }

        internal void onThreadInactive(IThreadJob thread)
        {
            IThreadJob job;
            // Removing a job that is not present is ignored.
            activeJobs.TryRemove(thread.Id, out job);
        }

        internal void Restart()
        {
            // Sets isRunning again but queues no manager job. It restarts existing jobs up to
            // MaxFlows and shuts down the rest.
            isRunning = true;
            ConcurrentBag<KafkaThreadJob> threadsToKill = new ConcurrentBag<KafkaThreadJob>();

            int runningThreads = 0;
            // Keys gives a snapshot, and TryGetValue skips jobs removed since the snapshot was
            // taken.
            foreach (string jobId in runningJobs.Keys)
            {
                IThreadJob job = null;
                if (runningJobs.TryGetValue(jobId, out job))
                {
                    // For example, with MaxFlows 3 and five jobs, the first three seen are started
                    // with the current registration and the other two are shut down after the
                    // loop.
                    if (runningThreads < MaxFlows)
                    {
                        runningThreads++;
                        (job as KafkaThreadJob).Start(this.registration);
                    }
                    else
                        threadsToKill.Add(job as KafkaThreadJob);
                }
            }
            KafkaThreadJob thread = null;
            while (threadsToKill.TryTake(out thread))
            {
                if (thread != null)
                    thread.Shutdown();
            }
        }
        internal void Stop()
        {
            // The manager loop sees this at its next check, which can be up to MONITOR_INTERVAL
            // seconds later unless the wait handle is set.
            isRunning = false;
            
            foreach (string jobId in runningJobs.Keys)
            {
                IThreadJob job = null;
                if (runningJobs.TryGetValue(jobId, out job))
                {
                    (job as KafkaThreadJob).Stop();
                }
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Tears down in order. The consumer goes first under consumerLock, so GetMessage and
        /// MessageCount calls in progress finish first. Then the producer goes under producerLock,
        /// then the handler jobs. Both client fields end up null, so a later GetMessage,
        /// MessageCount or PushMessage would build new clients.
        /// </summary>
        public void Dispose()
        {
            LOG.Debug("Kafka queue '" + QueueDefinition.DisplayName + "' being shut down, waiting for GetMessage/MessageCount calls to finish...");
            lock (consumerLock)
            {
                if (consumer != null)
                {
                    try
                    {
                        // Close leaves the consumer group before the client is released.
                        consumer.Close();
                        consumer.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LOG.Error(ex, "Exception while disposing consumer - might already be shut down.");
                    }
                    // Cleared even when closing throws, so this instance never reuses a client
                    // left in an unknown state.
                    consumer = null;
                }
            }

            LOG.Debug("Kafka queue '" + QueueDefinition.DisplayName + "' being shut down, waiting for PushMessage calls to finish...");
            lock (producerLock)
            {
                if (producer != null)
                {
                    try
                    {
                        producer.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LOG.Error(ex, "Exception while disposing producer - might already be shut down.");
                    }
                    // Cleared even when disposal throws, for the same reason as the consumer.
                    producer = null;
                }
            }

            LOG.Debug("Kafka queue '" + QueueDefinition.DisplayName + "' being shut down, stopping message handler threads...");
            // Jobs are first stopped, and then each one still found in runningJobs is shut down.
            Stop();
            foreach (string jobId in runningJobs.Keys)
            {
                IThreadJob job = null;
                // Keys is a snapshot, so jobs that JobDone removes during this loop are skipped by
                // TryGetValue.
                if (runningJobs.TryGetValue(jobId, out job))
                {
                    (job as KafkaThreadJob).Shutdown();
                }
            }
        }

        /// <summary>
        /// Batch reads, string pushes, pushes of ready-made messages and queries are not offered
        /// here, and each of these overrides throws NotImplementedException.
        /// </summary>
        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime)
        {
            throw new NotImplementedException("Functionality Not Supported by Kafka Messaging");
        }

        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, long afterSequence)
        {
            throw new NotImplementedException("Functionality Not Supported by Kafka Messaging");
        }

        /// <summary>
        /// Only the byte-array PushMessage actually sends to Kafka.
        /// </summary>
        public override void PushMessage(string id, string message)
        {
            throw new NotImplementedException("Functionality Not Supported by Kafka Messaging");
        }

        public override void PushMessage(MessageQueueMessage message)
        {
            throw new NotImplementedException("Functionality Not Supported by Kafka Messaging");
        }

        public override MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType fetchType, string attribute1QueryValue, string attribute2QueryValue, string attribute3QueryValue, string attribute4QueryValue, string attribute5QueryValue)
        {
            throw new NotImplementedException("Functionality Not Supported by Kafka Messaging");
        }

        #endregion IDisposable Support
    }
}
