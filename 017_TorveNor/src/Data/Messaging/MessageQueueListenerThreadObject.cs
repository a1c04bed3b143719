/*
 * Holds the state of one blocked wait-for-messages request: the queue names it watches, its
 * handler id, and an initially unsignaled ManualResetEvent whose signal wakes the waiting thread.
 */
using System.Threading;

namespace TorveNor.Data.Messaging
{
    public class MessageQueueListenerThreadObject
    {
        readonly string[] queueNames;
        readonly ManualResetEvent resetEvent;
        readonly string handlerId;

        public MessageQueueListenerThreadObject(string[] queueNames, string handlerId)
        {
            this.queueNames = queueNames;
            this.handlerId = handlerId;
            this.resetEvent = new ManualResetEvent(false);
        }

        public string[] QueueNames { get { return queueNames; } }
        public ManualResetEvent ResetEvent { get { return resetEvent; } }
        public string HandlerId { get { return handlerId; } }
    }
}
