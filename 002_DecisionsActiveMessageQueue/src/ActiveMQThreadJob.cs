/*
 * Runs one worker that pulls messages from an ActiveMQ queue through Apache.NMS and starts the
 * registered workflow for each one. Run opens a connection, session and consumer for the queue
 * definition. It then loops, receiving with a one-second timeout, until Stop clears isRunning.
 * Each message's body and properties become the Message and Headers inputs of FlowEngine.Start.
 * While a message is handled, the job reports itself active to the owning ActiveMessageQueueImpl.
 * On every exit it reports itself inactive, calls JobDone and sets waitHandle. Connection failures
 * end Run after the connection is closed.
 */
using Apache.NMS;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Decisions.ActiveMessageQueue
{
    /// <summary>
    /// Each instance gets its own jobId, so several jobs on one queue have distinct Id values.
    /// </summary>
    public class ActiveMQThreadJob: IThreadJob
    {
        private ActiveMessageQueueImpl queueImpl;
        private MessageQueueFlowRegistration registration;
        private string queueName;
        private string jobId;

        private static int STOPPED_RETRY_WAIT_LENGTH = 1000;
        private static uint PREFETCH_SIZE = 0;
        private static ushort PREFETCH_COUNT = 1;
        private static int HIGH_SPEED_BATCH_SIZE = 100;
        private static int LEASE_MESSAGE_POLL_INTERVAL = 1000;      //Interval to wait before polling again when no message was available.
        private static int POP_MESSAGE_WAIT_INTERVAL = 1000;        //Used when using the Receive method.  Is the time to wait for a message to become available on the connection.
        private bool isRunning = true;
        private bool isProcessing = true; //if false, the job will idle on an infinite loop, that way it's suspended.
        /// <summary>
        /// Stays null until StartConnection sets it; each path that leaves the receive loop closes
        /// it and sets it back to null, so a later Run opens a fresh one.
        /// </summary>
        protected IConnection Connection;        

        protected IQueue Queue;

        private static Log LOG = new Log("ActiveMQ Flow Worker");

        public ActiveMQThreadJob(ActiveMessageQueueImpl queueImplementation, MessageQueueFlowRegistration registration) {
            this.jobId = Guid.NewGuid().ToString();
            this.queueImpl = queueImplementation;
            this.registration = registration;
            this.queueName = queueImplementation.QueueDefinition.QueueName;
        }

        public string Id
        {
            // For a queue named Orders this gives Orders-ActiveJob- followed by the GUID; the
            // value is passed to every started flow as HandlerId.
            get { return this.queueName + "-ActiveJob-" + this.jobId; }
        }
        public void Run()
        {
            this.isRunning = true;
            this.isProcessing = true;

            IConnectionFactory cf = ActiveMQUtils.GetConnectionFactoryForQueueDef(this.queueImpl.QueueDefinition);
            IMessageConsumer myConsumer = null;
            ISession session = null;

            try 
            {
                LOG.Debug("Checking ActiveMQ Connection");

                if (this.Connection == null) 
                {
                    AcknowledgementMode mode;
                    // The Get and Remove fetch (PopMessage) uses automatic acknowledgement, so the
                    // broker treats a message as handled once it is received, whether or not the
                    // workflow starts; the other fetch types acknowledge each message by hand after
                    // a successful start.
                    if (this.registration.FetchType == MessageFetchType.PopMessage) {
                        mode = AcknowledgementMode.AutoAcknowledge;
                    } else {
                        mode = AcknowledgementMode.IndividualAcknowledge;
                    }


                    myConsumer = StartConnection(cf, out session, queueImpl.QueueDefinition, mode);


                }

                

                LOG.Debug("ActiveMQ consumer looping and checking for available handlers for queue: {0}", this.queueImpl.QueueDefinition.QueueName);
                while(this.isRunning) {
                    // While isProcessing is false the loop sleeps STOPPED_RETRY_WAIT_LENGTH (1000
                    // ms) per pass instead of receiving, and still ends when isRunning turns
                    // false.
                    if (!isProcessing) {
                        Thread.Sleep(STOPPED_RETRY_WAIT_LENGTH);
                        continue;
                    }

                    // Blocks up to POP_MESSAGE_WAIT_INTERVAL (1000 ms) and returns null on
                    // timeout, which leads to the sleep below, so an empty queue costs about two
                    // seconds per pass.
                    IMessage receivedMessage = myConsumer.Receive(TimeSpan.FromMilliseconds(ActiveMQThreadJob.POP_MESSAGE_WAIT_INTERVAL));

                    if (receivedMessage != null) {
                        // Marks this job busy with the owner until the matching onThreadInactive
                        // after acknowledgement.
                        this.queueImpl.onThreadActive(this);

                        string nmsMessageId = receivedMessage.NMSMessageId;
                        byte[] body = null;

                        // Only bytes and text messages yield a body; any other message type goes
                        // on with a null payload. Text is encoded as UTF-8, so "hé" becomes three
                        // bytes.
                        if (receivedMessage is IBytesMessage)
                        {
                            IBytesMessage bytesMessage = (IBytesMessage)receivedMessage;
                            body = bytesMessage.Content;
                        }
                        else if (receivedMessage is ITextMessage)
                        {
                            ITextMessage textMessage = (ITextMessage)receivedMessage;
                            body = Encoding.UTF8.GetBytes(textMessage.Text);
                        }

                        // False only when the flow could not be fetched or started; the message is
                        // then not acknowledged here.
                        bool okToAcknowledge = this.ProcessMessage(nmsMessageId, body, receivedMessage.Properties);



                        if (okToAcknowledge) {
                            receivedMessage.Acknowledge();
                        }

                        
                        this.queueImpl.onThreadInactive(this);
                    } else {
                        // We looped but didn't find a message. This will happen because we set a wait time.
                        Thread.Sleep(ActiveMQThreadJob.LEASE_MESSAGE_POLL_INTERVAL);
                    }
                }

                // Reached only after Stop; closing and clearing the connection lets the next Run
                // build a new consumer.
                try {
                    LOG.Debug("If consume is true, closing the connection.");
                    if (this.Connection != null) {
                        LOG.Warn("Closing Connection so it can be restarted.");
                        this.Connection.Close();
                        this.Connection = null;
                    }
                }
                catch(Exception e) {
                    LOG.Error(e, "Trying to cancel ActiveMQ consumer but cancel failed.  Forcing Restart.");
                }

            }
            catch (NMSConnectionException consumerRemoved) {
                // The five-second sleep below delays the finally block's JobDone and waitHandle
                // signal, spacing out reconnect attempts.
                LOG.Error(consumerRemoved, "Consumer was removed or closed - CANCEL CONSUMER");
                if (this.Connection != null) {
                    this.Connection.Close();
                    this.Connection = null;
                }
                Thread.Sleep(5000);
            }
            catch (EndOfStreamException stream) {
                LOG.Error(stream, "The ActiveMQ Server / Queue cannnot be contacted.  It may have disconnected or shutdown.  Sleeping 5 seconds before retrying connection. - CANCEL CONSUMER");
                myConsumer = null;
                try {
                    // Close is wrapped because the broker link is already gone and closing may
                    // throw; Connection is cleared either way.
                    this.Connection.Close();
                }
                catch(Exception e) {
                    LOG.Warn("Exception trying to close connection during error handling. {0}", e.ToString());
                }
                this.Connection = null;
                Thread.Sleep(5000);
            }
            catch (Exception ex) {
                // Covers any other failure, including one from StartConnection; unlike the two
                // cases above it does not sleep before finally runs.
                LOG.Warn("Error running flow for ActiveMQ Message: {0}", ex.ToString()); 
                LOG.Error(ex, "Consumer may have been closed. - CANCEL CONSUMER");
                try {
                    this.Connection.Close();
                }
                catch(Exception e) {
                    LOG.Warn("Exception trying to close connection during error handling. {0}", e.ToString());
                }
                this.Connection = null;
            }
            finally {
                try {
                    // onThreadInactive is repeated so the owner is told even when an exception
                    // skipped the call inside the loop; failures here are logged and swallowed so
                    // waitHandle.Set still runs.
                    this.queueImpl.onThreadInactive(this);
                    this.queueImpl.JobDone(this);
                    LOG.Debug("In finally of loop, killing job.");
                }
                catch {
                    LOG.Warn("Failure unloading Active MQ handler.");
                }
                this.queueImpl.waitHandle.Set();
            }

            LOG.Debug("WORKER THREAD HAS EXITED FOR QUEUE " + this.queueImpl.QueueDefinition.QueueName);
            try
            {
                // Catches a connection still set because the Close in the shutdown block above
                // threw before it was cleared.
                if (this.Connection != null) {
                    this.Connection.Close();
                }
            }
            catch(Exception e) {
                LOG.Debug("Error canceling consumer: " + e.ToString());
            }
            LOG.Debug("WORKER THREAD COMPLETE CONSUMER RELEASE.");
        }

        /// <summary>
        /// Wraps the id and body in a MessageQueueMessage, copies each property into a header pair,
        /// and starts the registration's flow; null properties give an empty Headers array. Returns
        /// false only if getting or starting the flow throws, so the caller skips acknowledgement.
        /// </summary>
        private bool ProcessMessage(string id, byte[] body, IPrimitiveMap properties)
        {
            var okToAcknowledge = true;

            MessageQueueMessage message = new MessageQueueMessage();
            message.Id = id;

            message.Payload = body;

            List<DataPair> headers = new List<DataPair>();
            if (properties != null) {
                foreach(string key in properties.Keys) {
                    headers.Add(new DataPair(key, properties[key]));
                }
            }

            try {
                FlowEngine.Start(FlowEngine.GetFlow(this.registration.FlowId),
                    new FlowStateData(new KeyValuePairDataStructure("Message", message), new KeyValuePairDataStructure("Headers", headers.ToArray()), new KeyValuePairDataStructure("HandlerId", this.Id)));
            }
            catch(Exception e) {
                okToAcknowledge = false;
                LOG.Warn("Exception trying to run flow for Active Message {0} in Thread {1}. {2}", this.Id, message.Id, e.ToString()); 
            }

            return okToAcknowledge;
           
        }

        /// <summary>
        /// The consumer is created before Connection.Start so delivery begins only once it exists.
        /// Sets the Connection and Queue fields as side effects and hands the session back through
        /// the out parameter.
        /// </summary>
        private IMessageConsumer StartConnection(IConnectionFactory factory, out ISession session, ActiveMessageQueue queueDef, AcknowledgementMode ackMode)
        {
            this.Connection = ActiveMQUtils.GetConnectionFromFactory(factory, queueDef);            
            session = this.Connection.CreateSession(ackMode);
            this.Queue = session.GetQueue(this.queueName);            
            IMessageConsumer myConsumer = session.CreateConsumer(Queue);
            Connection.Start();            
            return myConsumer;            
        }

        public void Stop() {
            // The loop sees this at its next check, so the thread can run on for up to one receive
            // wait plus one poll sleep, or until the current flow start returns.
            this.isRunning = false;
        }
    }
}
