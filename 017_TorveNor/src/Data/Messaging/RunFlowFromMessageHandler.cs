/*
 * Pickup handler that runs a registered flow for each message it is given and keeps pulling more
 * from the same queue until none is left. It is tied to the registration's generation at
 * construction. Once that generation changes, it stops looping and no longer returns itself to the
 * queue's pool of handlers.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Data.Messaging
{
    public class RunFlowFromMessageHandler : IMessagePickupHandler
    {

        private String id;
        private MessageQueueFlowRegistration registration;
        /// <summary>
        /// Snapshot of registration.generation, compared on every loop pass and in the finally
        /// block.
        /// </summary>
        private int generation;
        private Log log = new Log("MessageQueue");

        public RunFlowFromMessageHandler(String id, MessageQueueFlowRegistration registration)
        {
            this.id = id;
            this.registration = registration;
            this.generation = registration.generation;
        }

        public string Id { get { return id; } }

        public MessageFetchType FetchType { get {  return registration.FetchType; } }

        public void HandleMessage(IMessageQueue messageQueue, MessageQueueMessage message)
        {
            try
            {
                while (message != null && generation == registration.generation)
                {
                    FlowEngine.Start(FlowEngine.GetFlow(registration.FlowId), new FlowStateData(
                        new KeyValuePairDataStructure("Message", message),
                        new KeyValuePairDataStructure("HandlerId", Id)
                        ));

                    // Auto-unlock leases are completed after the flow start returns; with plain
                    // LockMessage the lease is left in place here.
                    if (registration.FetchType == MessageFetchType.LockMessageWithAutoUnlock)
                    {
                        messageQueue.CompleteMessageLease(id, message.Id);
                    }
                    // The fetch does not block, so the loop ends as soon as no message is
                    // available.
                    message = messageQueue.GetMessage(id, registration.FetchType, false);
                }
            }
            catch (Exception e)
            {
                // On failure, a lease held on the current message is released so the message can
                // be fetched again.
                if (registration.FetchType == MessageFetchType.LockMessage || registration.FetchType == MessageFetchType.LockMessageWithAutoUnlock)
                {
                    messageQueue.ReleaseMessageLease(id, message.Id);
                }
                log.Warn(e, "error handling message");
            }
            finally
            {
                if (generation == registration.generation)
                {
                    // add ourselves to the list of available pickup handlers
                    messageQueue.AddPickupHandler(this);
                }
            }
        }

    }
}
