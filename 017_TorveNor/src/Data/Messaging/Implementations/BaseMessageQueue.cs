using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Data.Messaging.Implementations
{
    public abstract class BaseMessageQueue : IMessageQueue
    {
        /// <summary>
        /// Static, so listeners are keyed by queue name and shared by every queue instance with the
        /// same name across the process.
        /// </summary>
        private static ConcurrentDictionary<string, IMessagePickupHandler[]> listeners = new ConcurrentDictionary<string, IMessagePickupHandler[]>();

        private string name;

        public BaseMessageQueue(string name)
        {
            this.name = name;
        }

        public abstract bool GetMessageWhenHandlerAdded();
        public abstract MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType, bool blockForMessage);

        public virtual string Name
        {
            get { return this.name; }
        }

        public abstract void RenewMessageLease(string handlerId, string id);
        public abstract void ReleaseMessageLease(string handlerId, string id);
        public abstract void CompleteMessageLease(string handlerId, string id);
        public abstract bool IsMessageLocked(string id);

        public abstract long MessageCount { get; }
        public abstract void PushMessage(string id, byte[] message);
        public abstract void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message);
        public abstract MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime);
        public abstract MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, long afterSequence);
        public abstract void PushMessage(string id, string message);
        public abstract void PushMessage(MessageQueueMessage message);
        public abstract MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber,
            MessageFetchType fetchType, string attribute1QueryValue,
            string attribute2QueryValue, string attribute3QueryValue, string attribute4QueryValue, string attribute5QueryValue);

        #region MessageListeners

        /// <summary>
        /// Loaded lazily from the messaging service on first use, so instances with the same name
        /// can share the stack the service returns.
        /// </summary>
        protected Stack<IMessagePickupHandler> _handlersInWaiting;

        private Stack<IMessagePickupHandler> HandlersInWaiting 
        { 
            get 
            {
                if (_handlersInWaiting == null)
                {
                    _handlersInWaiting = MessagingService.GetHandlersForQueue(this.Name);
                }

                return _handlersInWaiting;
            } 
        }

        /// <summary>
        /// Adds the pickup handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void AddPickupHandler(IMessagePickupHandler handler)
        {
            // Queues that support it try to satisfy a new handler at once; only when no message is
            // available is the handler parked to wait.
            if (this.GetMessageWhenHandlerAdded())
            {
                // is there a message that satisfies the handler?
                MessageQueueMessage message = this.GetMessage(handler.Id, handler.FetchType, false);

                if (message != null)
                {
                    handler.HandleMessage(this, message);
                }
                else
                {
                    this.HandlersInWaiting.Push(handler);
                }
            }
            else
            {
                // Without the immediate fetch the handler always waits for a later message.
                this.HandlersInWaiting.Push(handler);
            }
        }

        /// <summary>
        /// Adds the message listener for a single item as a message becomes available.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void AddMessageListener(IMessagePickupHandler handler)
        {
            // The array is copied and replaced rather than changed in place, so readers
            // holding the old array never see it change. The replacement is atomic, so
            // concurrent adds on one name keep every handler.
            listeners.AddOrUpdate(this.Name,
                new IMessagePickupHandler[] { handler },
                (key, currentListener) => currentListener.Concat(new[] { handler }).ToArray());

            // Registering as a listener also offers the handler a message or a place in the
            // waiting stack.
            this.AddPickupHandler(handler);
        }

        /// <summary>
        /// Removes the message listener.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public virtual void RemoveMessageListener(IMessagePickupHandler handler)
        {
            IMessagePickupHandler[] currentListener = null;
            if (listeners.TryGetValue(this.Name, out currentListener))
            {
                List<IMessagePickupHandler> handlerList = currentListener.ToList();
                // Removes only the first matching entry; a handler added twice stays listed once.
                handlerList.Remove(handler);
                listeners[this.Name] = handlerList.ToArray();
            }

            // A handler parked while waiting for a message leaves the waiting stack too.
            IMessagePickupHandler[] stillWaiting = this.HandlersInWaiting.Where(h => !object.Equals(h, handler)).Reverse().ToArray();
            this.HandlersInWaiting.Clear();
            foreach (IMessagePickupHandler waiting in stillWaiting)
            {
                this.HandlersInWaiting.Push(waiting);
            }
        }

        public virtual IMessagePickupHandler[] GetMessageListeners()
        {
            IMessagePickupHandler[] currentListener = null;
            listeners.TryGetValue(this.Name, out currentListener);

            // Returns null, not an empty array, when no listener was ever added for this queue
            // name.
            return currentListener;
        }

        public virtual void CleanExpiredItems()
        {
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="BaseMessageQueue"/> should be exposed remotely.
        /// </summary>
        /// <value><c>true</c> if expose remotely; otherwise, <c>false</c>.</value>
        public virtual bool ExposeOnEndpoint
        {
            get { return false; }
        }




        public IMessagePickupHandler GetNextPickupHandler()
        {
            // Handlers come out last-in first-out; null means nobody is waiting.
            if (HandlersInWaiting.Count == 0)
            {
                return null;
            }
            return HandlersInWaiting.Pop();
        }

        #endregion

    }
}
