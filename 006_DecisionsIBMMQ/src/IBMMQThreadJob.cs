using System;
using System.Threading;

using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.IBMMQ
{
    /// <summary>
    /// One handler of an IBM MQ queue: takes messages off the queue one after another and runs the
    /// registered flow for each, until it is shut down. Stop only suspends it (it idles), Start
    /// resumes it with the current registration.
    /// </summary>
    public class IBMMQThreadJob : IThreadJob
    {
        private static Log LOG = new Log("IBM MQ Flow Worker");

        /// <summary>
        /// Milliseconds a suspended job sleeps before it looks at its flags again.
        /// </summary>
        private static int STOPPED_RETRY_WAIT_LENGTH = 1000;

        /// <summary>
        /// Milliseconds the job waits after a failed get before trying the queue again.
        /// </summary>
        private static int ERROR_RETRY_WAIT_LENGTH = 5000;

        private readonly IBMMessageQueueImpl queueImpl;
        private MessageQueueFlowRegistration registration;
        private readonly string jobId;
        private volatile bool isRunning = true;
        private volatile bool isProcessing = true;

        public IBMMQThreadJob(IBMMessageQueueImpl queueImplementation, MessageQueueFlowRegistration registration)
        {
            this.jobId = Guid.NewGuid().ToString();
            this.queueImpl = queueImplementation;
            this.registration = registration;
        }

        public string Id
        {
            get { return queueImpl.QueueDefinition.DisplayName + "-IBMMQJob-" + jobId; }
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
                        // Waits up to the queue's get interval; null means nothing arrived.
                        message = queueImpl.GetMessage(Id, registration.FetchType, false);
                    }
                    catch (Exception e)
                    {
                        LOG.Warn("Error getting a message from IBM MQ queue {0}: {1}", queueImpl.QueueDefinition.DisplayName, e.Message);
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
                    LOG.Warn("Failure unloading IBM MQ handler. {0}", e.Message);
                }
                queueImpl.waitHandle.Set();
                LOG.Debug("Worker thread has exited for IBM MQ queue {0}", queueImpl.QueueDefinition.DisplayName);
            }
        }

        /// <summary>
        /// The get took the message off the queue, so a flow that fails to start is only logged.
        /// </summary>
        private void ProcessMessage(MessageQueueMessage message)
        {
            try
            {
                FlowEngine.Start(FlowEngine.GetFlow(registration.FlowId), new FlowStateData(
                    new KeyValuePairDataStructure("Message", message),
                    new KeyValuePairDataStructure("HandlerId", Id)));
            }
            catch (Exception e)
            {
                LOG.Warn("Exception trying to run flow for IBM MQ message {0} in thread {1}. {2}", message.Id, Id, e.ToString());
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
