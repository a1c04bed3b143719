/*
 * Keeps a message queue entirely in memory: a list of waiting messages and a dictionary of leased
 * messages keyed by id. The waiting list is also the lock and Monitor object for changes to it. A
 * pushed message gets a sequence number and is offered first to the next pickup handler from the
 * owning queue; with no handler it waits in the list. Fetch, query and batch calls peek at, pop or
 * lease messages. Leasing moves a message out of the list into the dictionary until the lease is
 * completed, released, or reclaimed after it expires, and renew, release and complete check the
 * lease owner by handler id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using System.Threading;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Messaging;
using System.Linq.Expressions;
using System.Reflection;

namespace TorveNor.Data.Messaging
{
    public class MemoryLocalQueue : AbstractLocalQueue
    {

        /// <summary>
        /// Owning queue; it supplies the lease length through config.LeaseTimeInSeconds and the
        /// pool of pickup handlers used when a message is pushed.
        /// </summary>
        private LocalMessageQueue q;
        /// <summary>
        /// Messages waiting to be picked up, in insertion order; leased messages are taken out of
        /// it. Callers lock on this list and GetMessage waits on it with Monitor.Wait, so it must
        /// stay the same object.
        /// </summary>
        private List<MessageQueueMessage> notDeliveredMessages = new List<MessageQueueMessage>();
        /// <summary>
        /// Leases keyed by message id, each holding the message, the owning handler id and the
        /// expiry time. While a message is here it is not in the waiting list.
        /// </summary>
        private ConcurrentDictionary<string, MessageInfo> messagesLeased = new ConcurrentDictionary<string, MessageInfo>();

        public MemoryLocalQueue(LocalMessageQueue q)
        {
           this.q = q;
        }

        public override MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType, bool blockForMessage)
        {
            // Fast path taken without the lock: a non-blocking call with nothing waiting and
            // nothing leased returns null at once. Leases count because an expired one can still
            // be handed back out below.
            if (!blockForMessage && notDeliveredMessages.Count == 0 && messagesLeased.Count == 0)
            {
                return null;
            }

            lock (notDeliveredMessages)
            {
                MessageQueueMessage res = TryToGetMessage(notDeliveredMessages, handlerId, messageFetchType);
                if (res == null && messagesLeased.Count > 0)
                {
                    DateTime now = DateUtilities.Now();
                    // Copies the leases to an array so entries can be removed from the dictionary
                    // while looping over them.
                    KeyValuePair<string, MessageInfo>[] messagesLeased = this.messagesLeased.ToArray();

                    foreach (KeyValuePair<string, MessageInfo> leasedMessage in messagesLeased)
                    {
                        // Expired leases go back to the end of the waiting list. Leases made by
                        // LeaseMessage without auto-unlock expire at DateTime.MaxValue and are
                        // never reclaimed here.
                        if (leasedMessage.Value.ExpireDate < now)
                        {
                            MessageInfo removedMessage = null;
                            this.messagesLeased.TryRemove(leasedMessage.Key, out removedMessage);
                            notDeliveredMessages.Add(leasedMessage.Value.Message);
                        }
                    }
                }
                // When blocking this loops, releasing the lock while it waits so another thread
                // can take the same lock to add a message.
                while (res == null)
                {
                    // Each pass retries and then waits up to 50 ms, and the wait follows every
                    // attempt, including a successful one. A non-blocking call makes one retry and
                    // one wait before it gives up, so a miss takes about 50 ms.
                    res = TryToGetMessage(notDeliveredMessages, handlerId, messageFetchType);
                    Monitor.Wait(notDeliveredMessages, 50);
                    if (!blockForMessage) break;
                }
                return res;
            }
        }

        /// <summary>
        /// Finds the first waiting message that is not leased and applies the fetch type. Lock
        /// types lease it, which removes it from the list; pop removes it; any other type leaves it
        /// in place. Callers hold the list lock and LeaseMessage takes it again, which works
        /// because Monitor locks are reentrant. Returns null when the list is empty or every
        /// waiting message is leased.
        /// </summary>
        private MessageQueueMessage TryToGetMessage(List<MessageQueueMessage> messagesToCheck, string handlerId, MessageFetchType messageFetchType)
        {
            MessageQueueMessage res = null; 

            if (messageFetchType == MessageFetchType.LockMessage || messageFetchType == MessageFetchType.LockMessageWithAutoUnlock)
            {
                res = messagesToCheck
                                .Where(m => !messagesLeased.ContainsKey(m.Id))
                                .Take(1).FirstOrDefault();
                
                if (res != null)
                   this.LeaseMessage(res, messageFetchType == MessageFetchType.LockMessageWithAutoUnlock, handlerId);
            }
            else if (messageFetchType == MessageFetchType.PopMessage)
            {
                // Pop picks the message and removes it from the waiting list.
                res = messagesToCheck
                                .Where(m => !messagesLeased.ContainsKey(m.Id))
                                .Take(1).FirstOrDefault();
                if (res != null)
                    messagesToCheck.Remove(res);
            }
            else
            {
                res = messagesToCheck.Where(m => !messagesLeased.ContainsKey(m.Id)).FirstOrDefault();
            }
            return res;
        }


        /// <summary>
        /// Renews a message lease
        /// if the messages is expired the handlerId no longer matches, an exception will be thrown 
        /// this means that someone else has leased the message
        /// </summary>
        /// <param name="handlerId"></param>
        /// <param name="id"></param>
        public override void RenewMessageLease(string handlerId, string id)
        {
            // An unknown id or a null entry is ignored without error; a lease owned by another
            // handler throws.
            MessageInfo messageInfo = null;
            if (!messagesLeased.TryGetValue(id, out messageInfo))
            {
                return;
            }
            if (messageInfo == null)
            {
                return;
            }
            if (messageInfo.HandlerId != handlerId)
            {
                throw new LoggedException("cannot complete a message leased by another handler");
            }
            if (messageInfo == null)
            {
                throw new LoggedException("cannot renew a message that has already been completed or released");
            }
            // The new expiry is counted from now, for example 30 seconds from the call when
            // LeaseTimeInSeconds is 30. This also replaces a DateTime.MaxValue expiry with a
            // finite one.
            messageInfo.ExpireDate = DateUtilities.Now().Add(TimeSpan.FromSeconds(q.config.LeaseTimeInSeconds));
        }

        /// <summary>
        /// releases a message lease - the callback handlerId must match or else an Exception is thrown
        /// if the message is not on the leased list nothing happens
        /// </summary>
        /// <param name="handlerId"></param>
        /// <param name="id"></param>
        public override void ReleaseMessageLease(string handlerId, string id)
        {
            MessageInfo mess = null;
            if (!messagesLeased.TryGetValue(id, out mess))
            {
                return;
            }
            if (mess == null)
            {
                return;
            }
            if (mess.HandlerId != handlerId)
            {
                throw new LoggedException("cannot release a message leased by another handler");
            }

            // Only the caller that actually removes the lease re-queues the message, so two
            // concurrent releases add it once. It goes to the end of the list, behind messages
            // already waiting.
            if (messagesLeased.TryRemove(mess.Message.Id, out mess))
            {
                lock (notDeliveredMessages)
                {
                    notDeliveredMessages.Add(mess.Message);
                }
            }
        }

        /// <summary>
        /// completes a message by removing it from the leased queue
        /// does nothing if the message is not leased
        /// throws an exception of the message is leased by another handler
        /// </summary>
        /// <param name="handlerId"></param>
        /// <param name="id"></param>
        public override void CompleteMessageLease(string handlerId, string id)
        {
            MessageInfo mess = null;
            if (!messagesLeased.TryGetValue(id, out mess))
            {
                return;
            }
            if (mess == null)
            {
                return;
            }
            if (mess.HandlerId != handlerId)
            {
                throw new LoggedException("cannot complete a message leased by another handler");
            }

            // A leased message is held only in the lease dictionary, so removing the lease drops
            // it from this queue.
            messagesLeased.TryRemove(mess.Message.Id, out mess);
        }
        /// <summary>
        /// checks to see if a message is locked
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override bool IsMessageLocked(string id)
        {
            MessageInfo mess = null;
            if (messagesLeased.TryGetValue(id, out mess))
            {
                // An entry whose expiry has passed, but which GetMessage has not yet reclaimed,
                // counts as unlocked.
                if (mess.ExpireDate > DateUtilities.Now())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// returns the total number of messages in the main queue - not the leased ones
        /// </summary>
        public override long MessageCount
        {
            get
            {
                return notDeliveredMessages.Count;
            }
        }


        /// <summary>
        /// add a message to the queue
        /// </summary>
        /// <param name="id"></param>
        /// <param name="message"></param>
        public override void PushMessage(string id, byte[] message)
        {
            // Searches a snapshot of the waiting list only, so an id that is currently leased is
            // not reported as a duplicate. This check runs before the null check.
            if (notDeliveredMessages.ToArray().FirstOrDefault(mess => mess.Id == id) != null)
            {
                throw new LoggedException("Cannot add message with a duplicate id");
            }
            if (message == null)
            {
                throw new LoggedException("Cannot add an empty message");
            }
            MessageQueueMessage m = new MessageQueueMessage(id, message);
            PushMessageInternal(m);
        }


        private void PushMessageInternal(MessageQueueMessage m)
        {
            // Sequence numbers are assigned here, so every push path gets one; GetMessages by
            // sequence filters on them.
            m.Sequence = NextSequenceNumber();

            // The next pickup handler decides where the message goes. Lock fetch types lease it
            // straight to that handler with a LeaseTimeInSeconds expiry, even for plain
            // LockMessage; peek adds it to the waiting list; pop stores it nowhere, so only the
            // handler gets it. HandleMessage is called on the pushing thread before this method
            // returns.
            IMessagePickupHandler messageHandler = q.GetNextPickupHandler();
            try { 
                if (messageHandler != null)
                {
                    if (messageHandler.FetchType == MessageFetchType.LockMessage || messageHandler.FetchType == MessageFetchType.LockMessageWithAutoUnlock)
                    {
                        messagesLeased.TryAdd(m.Id, new MessageInfo(DateUtilities.FastNow().Add(TimeSpan.FromSeconds(q.config.LeaseTimeInSeconds)), m, messageHandler.Id));
                        
                    }
                    else if(messageHandler.FetchType == MessageFetchType.PeekMessage)
                    {
                        lock (notDeliveredMessages)
                        {
                            notDeliveredMessages.Add(m);
                        }
                    }
                    messageHandler.HandleMessage(q, m);
                } else
                {
                    // With no available handler, the message waits for a later fetch.
                    lock (notDeliveredMessages){
                        notDeliveredMessages.Add(m);
                    }
                }

            } finally
            {
                // The handler goes back into the pool only if it is still one of the queue's
                // listeners, so a handler removed in the meantime is not added again. A null
                // listener list counts as empty.
                if (messageHandler != null)
                {
                    if ((q.GetMessageListeners() ?? new IMessagePickupHandler[0]).Contains(messageHandler))
                    {
                        q.AddPickupHandler(messageHandler);
                    }
                }
            }
        }


        /// <summary>
        /// completes the existing message
        /// and pushes the new one
        /// </summary>
        /// <param name="consumeMessageId"></param>
        /// <param name="handlerId"></param>
        /// <param name="pushMessageId"></param>
        /// <param name="message"></param>
        public override void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message)
        {
            // The old lease is completed before the push. If the push throws for a duplicate id or
            // a null body, the consumed message is already gone.
            CompleteMessageLease(handlerId, consumeMessageId);
            PushMessage(pushMessageId, message);
        }


        /// <summary>
        /// Takes up to maxNumber waiting messages in list order, optionally only those dated
        /// strictly after afterDateTime, and defaults to peek when no fetch type is given. The
        /// result is made into an array before leasing or popping removes entries from the list.
        /// </summary>
        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime) 
        {
            lock (notDeliveredMessages)
            {
                MessageFetchType fetchType = messageFetchType ?? MessageFetchType.PeekMessage;
                MessageQueueMessage[] resultArray = null;
                if (afterDateTime == null)
                {
                    resultArray = notDeliveredMessages
                                    .Take(maxNumber)
                                    .ToArray();
                }
                else
                {
                    resultArray = notDeliveredMessages
                                    .Where(m => m.MessageDateTime > afterDateTime)
                                    .Take(maxNumber)
                                    .ToArray();
                }
                if (fetchType == MessageFetchType.LockMessage || fetchType == MessageFetchType.LockMessageWithAutoUnlock)
                {
                    Array.ForEach(resultArray, m => LeaseMessage(m, fetchType == MessageFetchType.LockMessageWithAutoUnlock, handlerId));
                }
                else if (fetchType == MessageFetchType.PopMessage)
                {
                    Array.ForEach(resultArray, m => notDeliveredMessages.Remove(m));
                }
                return resultArray;
            }
        }

        private void LeaseMessage(MessageQueueMessage mess, bool autoUnlock, string handlerId)
        {
            // With auto-unlock the lease expires after LeaseTimeInSeconds (60 gives now plus one
            // minute), and GetMessage can then reclaim it. Otherwise it lasts until
            // DateTime.MaxValue, and only complete, release or renew changes it. TryAdd keeps an
            // existing lease for the same id, but the message is still taken out of the waiting
            // list.
            this.messagesLeased.TryAdd(mess.Id, new MessageInfo(autoUnlock ? DateUtilities.Now().Add(TimeSpan.FromSeconds(q.config.LeaseTimeInSeconds)) : DateTime.MaxValue, mess, handlerId));
            lock (notDeliveredMessages)
            {
                this.notDeliveredMessages.Remove(mess);
            }
        }

        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, long afterSequence)
        {
            lock (notDeliveredMessages)
            {
                MessageFetchType fetchType = messageFetchType ?? MessageFetchType.PeekMessage;
                // The filter is strictly greater than: afterSequence 5 over sequences 4 to 8
                // yields 6, 7 and 8, then the result is cut to maxNumber.
                var resultArray = notDeliveredMessages.Where(m=>m.Sequence > afterSequence).Take(maxNumber).ToArray();

                if (fetchType == MessageFetchType.LockMessage || fetchType == MessageFetchType.LockMessageWithAutoUnlock)
                {
                    Array.ForEach(resultArray, m => LeaseMessage(m, fetchType == MessageFetchType.LockMessageWithAutoUnlock, handlerId));
                }
                else if (fetchType == MessageFetchType.PopMessage)
                {
                    Array.ForEach(resultArray, m => notDeliveredMessages.Remove(m));
                }
                return resultArray;
            }
        }


        /// <summary>
        /// Unlike the byte array overload, this overload and the next one skip the duplicate-id and
        /// null checks.
        /// </summary>
        public override void PushMessage(string id, string message)
        {
            MessageQueueMessage mess = new MessageQueueMessage(id, message);
            PushMessageInternal(mess);
        }

        public override void PushMessage(MessageQueueMessage message)
        {
            PushMessageInternal(message);
        }

        public override MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType messageFetchType, 
                string attribute1QueryValue, 
                string attribute2QueryValue,
                string attribute3QueryValue,
                string attribute4QueryValue,
                string attribute5QueryValue)
        {
            // define a predicate that is always true
            Expression<Func<MessageQueueMessage, bool>> pred = PredicateBuilder.True<MessageQueueMessage>();

            // update the predicate accordingly.
            pred = UpdateSearchConditions(pred, "Attribute1", attribute1QueryValue);
            // Null or empty values add no condition, so a query with none set matches every
            // waiting message.
            pred = UpdateSearchConditions(pred, "Attribute2", attribute2QueryValue);
            pred = UpdateSearchConditions(pred, "Attribute3", attribute3QueryValue);
            pred = UpdateSearchConditions(pred, "Attribute4", attribute4QueryValue);
            pred = UpdateSearchConditions(pred, "Attribute5", attribute5QueryValue);


            // Iterates a snapshot, so popping or leasing a match can change the list during the
            // loop.
            List<MessageQueueMessage> results = new List<MessageQueueMessage>();
            lock (notDeliveredMessages)
            {
                foreach (MessageQueueMessage message in notDeliveredMessages.ToArray())
                {
                    bool matches = message.IIF(true, false, pred.Compile());

                    if (matches == true)
                    {
                        results.Add(message);

                        if (messageFetchType == MessageFetchType.LockMessage || messageFetchType == MessageFetchType.LockMessageWithAutoUnlock)
                        {
                            LeaseMessage(message, messageFetchType == MessageFetchType.LockMessageWithAutoUnlock, handlerId);
                        }
                        else if (messageFetchType == MessageFetchType.PopMessage)
                        {
                            notDeliveredMessages.Remove(message);
                        }
                    }
                    // The limit is checked after each message, so with maxNumber of zero only the
                    // first waiting message is examined, and it is returned if it matches.
                    if (results.Count() >= maxNumber)
                    {
                        break;
                    }
                }
            }
            return results.ToArray();
        }


        public override void CleanExpiredItems()
        {

            lock (notDeliveredMessages)
            {
                // Only waiting messages whose expiration time has passed are dropped; leased
                // messages and messages with no expiration stay.
                var now = DateTime.Now;
                notDeliveredMessages.RemoveAll(m => m.ExpirationDateTime != null && m.ExpirationDateTime.Value < now);
            }
        }

        private Expression<Func<MessageQueueMessage, bool>> UpdateSearchConditions(Expression<Func<MessageQueueMessage, bool>> predicate, String fieldName, string attributeValue)
        {
            // The property value is compared as a string, so a property that is not a string reads
            // as null and never equals a non-empty query value.
            if (attributeValue == null || attributeValue == "")
                return predicate;

            // Looks the property up by name with reflection, so a property named AttributeN must
            // exist on MessageQueueMessage.
            return PredicateBuilder.And(predicate, M => (typeof(MessageQueueMessage).GetProperty(fieldName).GetValue(M) as string) == attributeValue);
        }

    }
}
