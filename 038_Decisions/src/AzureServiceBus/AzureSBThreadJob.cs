/*
 * Runs one worker loop that takes messages from an Azure Service Bus receiver and starts the
 * registered flow for each. Run loops until Shutdown clears isRunning. Stop and Start only toggle
 * isProcessing, so a stopped job idles in one-second sleeps and keeps its client. The
 * registration's fetch type picks the mode: either one peek-locked message at a time, completed or
 * abandoned by the flow's outcome, or batches of up to 100 completed before any is processed. Each
 * message is converted, passed to FlowEngine with its properties as headers, and bracketed by
 * onThreadActive and onThreadInactive. When the loop ends, the owning queue implementation is told
 * JobDone and its waitHandle is set.
 */
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Decisions.AzureServiceBus
{
    public class AzureSBThreadJob : IThreadJob
    {
        /// <summary>
        /// Milliseconds the loop sleeps between checks while processing is stopped.
        /// </summary>
        private static int STOPPED_RETRY_WAIT_LENGTH = 1000; // 1 second

        private static int HIGH_SPEED_BATCH_SIZE = 100;
        /// <summary>
        /// Used as whole seconds in a TimeSpan, so Receive and ReceiveBatch each wait at most one
        /// second before returning empty.
        /// </summary>
        private static int LEASE_MESSAGE_POLL_INTERVAL = 1; // seconds
        private static int POP_MESSAGE_WAIT_INTERVAL = 1; // seconds

        private AzureQueueImplementation queueImpl;
        private MessageQueueFlowRegistration registration;

        /// <summary>
        /// Taken once at construction and used only to build Id.
        /// </summary>
        private String queueName;
        private string jobId;

        /// <summary>
        /// Both start as true, and Run sets them to true again on entry. A Stop call made before
        /// Run begins is therefore undone.
        /// </summary>
        private bool isRunning = true;
        private bool isProcessing = true;

        /// <summary>
        /// Created inside Run. Stays null if Run has not reached GetClientForReceiving.
        /// </summary>
        private MessageReceiver client = null;

        private static Log LOG = new Log("Azure Service Bus");

        public AzureSBThreadJob(AzureQueueImplementation queueImplementation, MessageQueueFlowRegistration registration)
        {
            // A fresh GUID per job, so several jobs on the same queue get distinct Ids.
            jobId = Guid.NewGuid().ToString();
            queueImpl = queueImplementation;
            this.registration = registration;
            this.queueName = queueImplementation.QueueDefinition.QueueName;
        }

        public string Id
        {
            // For example, queue "orders" gives "orders-ASBJOB-" followed by the GUID. This is the
            // HandlerId passed to each flow.
            get { return String.Format("{0}-ASBJOB-{1}", queueName, jobId); }
        }

        public void Run()
        {
            isRunning = true;
            isProcessing = true;

            try
            {
                // PeekLock keeps each message locked until it is completed or abandoned. The batch
                // path completes messages explicitly by lock token.
                client = queueImpl.GetClientForReceiving(ReceiveMode.PeekLock);

                // Loop, waiting for client.Receive();
                LOG.Debug("Azure consumer looping and checking for available handlers for queue: {0}", 
                    queueImpl.QueueDefinition.QueueName);

                // Created once per Run and disposed after every message. The same instance is
                // reused for the whole loop.
                ThreadVariableDisposer disposer = new ThreadVariableDisposer();

                while (isRunning)
                {

                    // The client stays open while stopped, so a later Start resumes without
                    // reconnecting.
                    if (!isProcessing)
                    {
                        Thread.Sleep(STOPPED_RETRY_WAIT_LENGTH);
                        continue;
                    }

                    // The solution here determines how quickly messages are processed (high speed or not).
                    // HighSpeed means more messages are read each call, but it binds the job for the duration of the
                    // Batch process.  The downside also means that if the application fails during the batch process,
                    // then the messages that were received but unprocessed are lost, since they are completed up front.
                    // This means that it doesn't make sense to use HighSpeed AND acked messages.  If you're going to ack
                    // messages, you might as well do it one at a time and take a slightly larger processing hit (slightly
                    // slower processing) so that messages don't appear to be stuck after a failure during batch processing.
                    
                    if (ThreadWillAck())
                    {
                        // Standard queue handling
                        BrokeredMessage message = client.Receive(new TimeSpan(0, 0, LEASE_MESSAGE_POLL_INTERVAL));

                        // Receive returns null when nothing arrives within the one-second wait.
                        // The loop then simply polls again.
                        if (message != null)
                        {
                            MessageQueueMessage messageResult = CreateMessageResult(message);

                            queueImpl.onThreadActive(this);
                            // True completes the message and removes it from the queue. False
                            // abandons it, which releases the lock so it can be delivered again.
                            if (ProcessMessage(messageResult, message.Properties))
                            {
                                message.Complete();
                            }
                            else
                            {
                                message.Abandon();
                            }
                            disposer.Dispose();
                            queueImpl.onThreadInactive(this);
                        }
                    }
                    else
                    {
                        // Takes up to 100 messages in one call, waiting at most one second.
                        IEnumerable<BrokeredMessage> messages = client.ReceiveBatch(HIGH_SPEED_BATCH_SIZE, new TimeSpan(0, 0, POP_MESSAGE_WAIT_INTERVAL));

                        if (messages != null && messages.Count() > 0)
                        {
                            client.CompleteBatch(messages.Select(m => m.LockToken));
                            foreach (BrokeredMessage message in messages)
                            {
                                MessageQueueMessage messageResult = CreateMessageResult(message);

                                queueImpl.onThreadActive(this);
                                // In batch mode the result is ignored, because the messages were
                                // already completed. A failed flow is only logged.
                                ProcessMessage(messageResult, message.Properties);
                                disposer.Dispose();
                                queueImpl.onThreadInactive(this);
                            }
                        } 

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop for good. The job does not restart itself; the
                // finally block reports it as done to the owner.
                LOG.Warn("Error running flow for Azure Message: {0}", ex.ToString());

                try
                {
                    if (!client.IsClosed)
                        client.Close();
                }
                catch (Exception e2)
                {
                    LOG.Warn("Exception trying to close connection during error handling. {0}", e2.ToString());
                }
            }
            finally
            {
                try
                {
                    // Runs on both normal exit and error, so the owner always learns the job has
                    // finished.
                    queueImpl.onThreadInactive(this);
                    queueImpl.JobDone(this);
                    LOG.Warn("In finally of loop. ");
                }
                catch
                {
                    LOG.Warn("Failure unloading Azure MQ handler.");
                }
                // Set outside the inner try, so the wait handle is signalled even if JobDone
                // throws.
                queueImpl.waitHandle.Set();
            }

            LOG.Debug("WORKER THREAD HAS EXITED FOR QUEUE " + queueImpl.QueueDefinition.QueueName);

            // A second close attempt after the loop. Errors here are logged only at debug level.
            try
            {
                if (!client.IsClosed)
                    client.Close();
            }
            catch (Exception ex)
            {
                LOG.Debug("Error cancelling client: " + ex.ToString());
            }

        }

        /// <summary>
        /// Tries the body as a string, then as byte[], then as a Stream. A body can be read only
        /// once, so each attempt reads from a clone. UTF-8 is used both ways: "é"
        /// becomes 2 bytes. An empty text leaves Payload null.
        /// </summary>
        private MessageQueueMessage CreateMessageResult(BrokeredMessage message)
        {

            MessageQueueMessage messageResult = new MessageQueueMessage
            {
                Id = message.MessageId
            };
            try
            {
                BrokeredMessage cloned = message.Clone();
                string payload = cloned.GetBody<String>();
                messageResult.StringPayload = payload;
                if (!string.IsNullOrEmpty(messageResult.StringPayload))
                    messageResult.Payload = new UTF8Encoding().GetBytes(messageResult.StringPayload);
            }
            catch
            {
                try
                {
                    messageResult.Payload = message.Clone().GetBody<byte[]>();
                    if (messageResult.Payload != null)
                        messageResult.StringPayload = new UTF8Encoding().GetString(messageResult.Payload);
                }
                catch
                {
                    BrokeredMessage cloned = message.Clone();
                    Stream source = cloned.GetBody<Stream>();
                    using (StreamReader reader = new StreamReader(source))
                    {
                        messageResult.StringPayload = reader.ReadToEnd();
                        if (!string.IsNullOrEmpty(messageResult.StringPayload))
                            messageResult.Payload = new UTF8Encoding().GetBytes(messageResult.StringPayload);
                    }
                }
                
            }
            return messageResult;
        }

        /// <summary>
        /// Only LockMessage and PeekMessage take the single-message, acknowledged path. Every other
        /// fetch type uses batches.
        /// </summary>
        private bool ThreadWillAck()
        {
            return registration.FetchType == MessageFetchType.LockMessage 
                || registration.FetchType == MessageFetchType.PeekMessage;
        }

        private bool ProcessMessage(MessageQueueMessage message, IDictionary<String,object> headers)
        {
            bool success = true;

            // Each message property becomes a DataPair. Null headers yield an empty array rather
            // than null.
            List<DataPair> headerDataPairs = new List<DataPair>();
            if (headers != null)
            {
                foreach (string key in headers.Keys)
                {
                    headerDataPairs.Add(new DataPair(key, headers[key]));
                }
            }

            try
            {
                // The flow gets three inputs: Message, Headers and HandlerId. Success only means
                // that starting the flow threw no exception.
                FlowEngine.Start(
                    FlowEngine.GetFlow(registration.FlowId),
                    new FlowStateData(
                        new KeyValuePairDataStructure("Message", message),
                        new KeyValuePairDataStructure("Headers", headerDataPairs.ToArray()),
                        new KeyValuePairDataStructure("HandlerId", Id)
                    )
                );
                    
            }
            catch (Exception e)
            {
                success = false;
                LOG.Warn("Exception trying to run flow for Azure Service Bus Message {0} in Thread {1}. {2}", message.Id, Id, e.ToString());
            }

            return success;
        }

        /// <summary>
        /// Replacing the registration here lets the next loop pass use the new flow id and fetch
        /// type.
        /// </summary>
        public void Start(MessageQueueFlowRegistration registration)
        {
            this.registration = registration;
            this.isProcessing = true;
        }

        public void Stop()
        {
            this.isProcessing = false;
        }


        /// <summary>
        /// The loop exits after its current pass, which may still wait up to one second inside
        /// Receive.
        /// </summary>
        public void Shutdown()
        {
            this.isRunning = false;
            Stop();
        }
    }
}
