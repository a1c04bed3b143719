using System;
using System.Threading;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.Kafka
{
    /// <summary>
    /// One handler of a Kafka queue: takes messages from the topic one after another and runs the
    /// registered flow for each, until it is shut down. Stop only suspends it (it idles), Start
    /// resumes it with the current registration.
    /// </summary>
    public class KafkaThreadJob : IThreadJob
    {
        private static Log LOG = new Log("Kafka Flow Worker");

        /// <summary>
        /// Milliseconds a suspended job sleeps before it looks at its flags again.
        /// </summary>
        private static int STOPPED_RETRY_WAIT_LENGTH = 1000;

        /// <summary>
        /// Milliseconds the job waits after a failure before trying again.
        /// </summary>
        private static int ERROR_RETRY_WAIT_LENGTH = 5000;

        private readonly KafkaMessageQueueImpl queueImpl;
        private MessageQueueFlowRegistration registration;
        private readonly string jobId;
        private volatile bool isRunning = true;
        private volatile bool isProcessing = true;

        public KafkaThreadJob(KafkaMessageQueueImpl queueImplementation, MessageQueueFlowRegistration registration)
        {
            this.jobId = Guid.NewGuid().ToString();
            this.queueImpl = queueImplementation;
            this.registration = registration;
        }

        public string Id
        {
            get { return queueImpl.QueueDefinition.DisplayName + "-KafkaJob-" + jobId; }
        }

        public void Run()
        {
            this.isRunning = true;
            queueImpl.onThreadActive(this);
            try
            {
                while (isRunning)
                {
                    if (!isProcessing)
                    {
                        Thread.Sleep(STOPPED_RETRY_WAIT_LENGTH);
                        continue;
                    }

                    MessageQueueMessage message;
                    try
                    {
                        // Waits for a message for a while; null means none arrived.
                        message = queueImpl.GetMessage(Id, registration.FetchType, false);
                    }
                    catch (Exception e)
                    {
                        LOG.Warn("Error getting a message from Kafka queue {0}: {1}", queueImpl.QueueDefinition.DisplayName, e.Message);
                        Thread.Sleep(ERROR_RETRY_WAIT_LENGTH);
                        continue;
                    }

                    if (message != null)
                    {
                        ProcessMessage(message);
                    }
                }
            }
            finally
            {
                try
                {
                    queueImpl.onThreadInactive(this);
                    queueImpl.JobDone(this);
                }
                catch (Exception e)
                {
                    LOG.Warn("Failure unloading Kafka handler. {0}", e.Message);
                }
                queueImpl.waitHandle.Set();
                LOG.Debug("Worker thread has exited for Kafka queue {0}", queueImpl.QueueDefinition.DisplayName);
            }
        }

        /// <summary>
        /// The offset of the message is already stored, so the topic does not hand it out again:
        /// with "At Least Once" handling the flow is started again until it starts (or the job is
        /// shut down), with "At Most Once" a flow that fails to start is only logged.
        /// </summary>
        private void ProcessMessage(MessageQueueMessage message)
        {
            while (true)
            {
                try
                {
                    FlowEngine.Start(FlowEngine.GetFlow(registration.FlowId), new FlowStateData(
                        new KeyValuePairDataStructure("Message", message),
                        new KeyValuePairDataStructure("HandlerId", Id)));
                    return;
                }
                catch (Exception e)
                {
                    LOG.Warn("Exception trying to run flow for Kafka message {0} in thread {1}. {2}", message.Id, Id, e.ToString());
                    if (queueImpl.QueueDefinition.MessageHandlingPreference != KafkaMessageHandlingPreference.AtLeastOnce || !isRunning)
                    {
                        return;
                    }
                    Thread.Sleep(ERROR_RETRY_WAIT_LENGTH);
                }
            }
        }

        /// <summary>
        /// Resumes a suspended job, taking the registration as it now stands.
        /// </summary>
        internal void Start(MessageQueueFlowRegistration registration)
        {
            this.registration = registration;
            this.isProcessing = true;
        }

        /// <summary>
        /// Suspends the job after the message it handles, if any; it idles until Start or Shutdown.
        /// </summary>
        public void Stop()
        {
            this.isProcessing = false;
        }

        /// <summary>
        /// Ends the job after the message it handles, if any.
        /// </summary>
        internal void Shutdown()
        {
            this.isProcessing = false;
            this.isRunning = false;
        }
    }
}
