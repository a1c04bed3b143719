/*
 * Stores queue messages as database rows through an ORM and hands them out under leases. Every
 * read and count is scoped by a queue-name condition built once from the owning queue's entity
 * name. Each fetch leases rows under a fresh sequential GUID, and the fetch type decides what
 * happens to that lease: it is held for the configured lease time, ended at once by logical
 * deletion (pop), or ended at once by unleasing (peek). Renew, release and complete look a row up
 * by message id and act on the lease reference stored on that row. Pushes stamp a sequence number,
 * then either store the row at once or join an automatic batch insert.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.Messaging
{
    public class DBLocalQueue : AbstractLocalQueue
    {
        /// <summary>
        /// One ORM instance per backend; every read, lease, write and delete in this class goes
        /// through it.
        /// </summary>
        ORM<LocalMessageStorage>orm = new ORM<LocalMessageStorage>();
        private LocalMessageQueue q;
        /// <summary>
        /// Built once in the constructor from Config.EntityName; replacing Config later does not
        /// change which rows this backend reads or counts.
        /// </summary>
        private WhereCondition[] messageConditions;
        public DBLocalQueue(LocalMessageQueue q)
        {
            this.q = q;
            messageConditions = new WhereCondition[]
            {
                new FieldWhereCondition("message_queue_name", QueryMatchType.Equals, q.Config.EntityName)
            };
        }
        
        /// <summary>
        /// The first attempt is outside the loop and a second runs at once inside it, so a
        /// non-blocking call on an empty queue makes two attempts and returns null. When blocking,
        /// it polls every 250 ms until a message is leased, with no timeout.
        /// </summary>
        public override MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType, bool blockForMessage)
        {
            MessageQueueMessage message = TryToGetMessage(handlerId, messageFetchType);
            while (message == null)
            {
                message = TryToGetMessage(handlerId, messageFetchType);
                if (message == null)
                {
                    if (!blockForMessage)
                        break;
                    else
                        System.Threading.Thread.Sleep(250);
                }
            }
            return message;
        }
        public override void RenewMessageLease(string handlerId, string id)
        {
            // An unknown id is ignored. The new expiry counts from now, not from the old expiry:
            // with LeaseTimeInSeconds 30, a renewal made 10 s after fetching runs to 40 s after
            // fetching.
            var storage = orm.Fetch(id);
            if (storage != null)
                orm.RenewLease(storage.LeaseReferenceId, handlerId, DateUtilities.Now().Add(TimeSpan.FromSeconds(q.config.LeaseTimeInSeconds)));
        }

        public override void ReleaseMessageLease(string handlerId, string id)
        {
            // Unleasing makes the row available to any handler again; an unknown id does nothing.
            var storage = orm.Fetch(id);
            if (storage != null)
                orm.ReleaseLease(storage.LeaseReferenceId, handlerId, ReleaseLeaseBehavior.UnLease);
        }

        public override void CompleteMessageLease(string handlerId, string id)
        {
            // Completion ends the lease by logically deleting the row; an unknown id does nothing.
            var storage = orm.Fetch(id);
            if (storage != null)
                orm.ReleaseLease(storage.LeaseReferenceId, handlerId, ReleaseLeaseBehavior.LogicallyDelete);
        }

        /// <summary>
        /// Unlike the lease calls, an unknown id throws LoggedException. Any recorded LeasedUntil
        /// value counts as locked; the value is not compared with the current time.
        /// </summary>
        public override bool IsMessageLocked(string id)
        {
            var storage = orm.Fetch(id);
            if (storage == null)
                throw new LoggedException("Message " + id + " not found");
            else if (storage.LeasedUntil.HasValue)
                return storage.LeasedUntil.HasValue;
            return false;
        }

        public override long MessageCount
        {
            get {
                // Counts rows matching only the queue-name condition, with no lease filter.
                return orm.GetCount(messageConditions);
            }
        }

        public override void PushMessage(string id, byte[] message)
        {
            MessageQueueMessage mqMessage = new MessageQueueMessage();
            mqMessage.Id = id;
            mqMessage.Payload = message;
            mqMessage.MessageQueueName = q.Name;
            PushMessage(mqMessage);
        }

        public override void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message)
        {
            // Completion of the consumed message runs before the push, so if the push throws, the
            // consumed message stays completed.
            CompleteMessageLease(handlerId, consumeMessageId);
            PushMessage(pushMessageId, message);
        }

        public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime)
        {
            // A null fetch type defaults to LockMessageWithAutoUnlock. One fetch attempt is made
            // whatever blockForMessage says, so an empty array can come back at once.
            return TryToGetMessages(handlerId, messageFetchType ?? MessageFetchType.LockMessageWithAutoUnlock, maxNumber, afterDateTime, null, null);
        }

		public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, long afterSequence)
		{
			// Filters on sequence strictly greater than afterSequence, so passing the last
			// sequence seen returns only newer messages: 41 yields 42 onward.
			return TryToGetMessages(handlerId, messageFetchType ?? MessageFetchType.LockMessageWithAutoUnlock, maxNumber, null, afterSequence, null);
		}

		public override void PushMessage(string id, string message)
        {
            MessageQueueMessage mqMessage = new MessageQueueMessage();
            mqMessage.Id = id;
            mqMessage.StringPayload = message;
            mqMessage.MessageQueueName = q.Name;
            PushMessage(mqMessage);
        }
        public override void PushMessage(MessageQueueMessage message)
        {
			// The sequence is assigned before the storage row is built, so every push overload
			// stores it; the sequence filter in TryToGetMessages relies on it.
			message.Sequence = NextSequenceNumber();
			LocalMessageStorage storage = new LocalMessageStorage(message);
            // ImmediateStored writes the row now; any other storage type hands it to the ORM's
            // automatic batch insert with BatchTime.
            if (q.Config.StorageType == StorageType.ImmediateStored)
                orm.Store(storage);
            else
                orm.AutoBatchInsert(storage, q.Config.BatchTime);
        }

        /// <summary>
        /// Gets a message from the local state.
        /// </summary>
        private MessageQueueMessage TryToGetMessage(string handlerId, MessageFetchType messageFetchType)
        {

            MessageQueueMessage res = null;
            // A new sequential GUID per attempt becomes the lease id and is copied onto the
            // returned message.
            string leaseId = SequentialGuid.NewGuid().ToString();
            var conditions = messageConditions;
            // Both lock types are handled alike here: the row stays leased until now plus
            // LeaseTimeInSeconds.
            if (messageFetchType == MessageFetchType.LockMessage || messageFetchType == MessageFetchType.LockMessageWithAutoUnlock)
            {
                var entity = orm.GetLeasedEntity(leaseId, handlerId, conditions, DateUtilities.Now().Add(TimeSpan.FromSeconds(q.config.LeaseTimeInSeconds)));
                if (entity != null)
                {
                    res = entity.ToMessage();
                    res.LeaseId = leaseId;
                }
            }
            else if (messageFetchType == MessageFetchType.PopMessage)
            {
                // Pop leases with an expiry of now, then logically deletes the leased row straight
                // away.
                var entity = orm.GetLeasedEntity(leaseId, handlerId, conditions, DateUtilities.Now());
                if (entity != null)
                {
                    res = entity.ToMessage();
                    res.LeaseId = leaseId;
                    orm.ReleaseLease(leaseId, handlerId, ReleaseLeaseBehavior.LogicallyDelete);
                }
            }
            else
            {
                // Any other fetch type peeks: the row is leased and then unleased at once, so it
                // stays available while the caller still gets a copy.
                var entity = orm.GetLeasedEntity(leaseId, handlerId, conditions, DateUtilities.Now());
                if (entity != null)
                {
                    res = entity.ToMessage();
                    res.LeaseId = leaseId;
                    orm.ReleaseLease(leaseId, handlerId, ReleaseLeaseBehavior.UnLease);
                }
            }

            return res;
        }

		/// <summary>
		/// Conditions are appended in order: queue name, caller extras, then a date bound (greater
		/// or equal) and a sequence bound (strictly greater). All returned messages share one lease
		/// id, and an empty or null result becomes an empty array.
		/// </summary>
		private MessageQueueMessage[] TryToGetMessages(string handlerId, MessageFetchType messageFetchType, int count, DateTime? afterDateTime, long? afterSequence, WhereCondition[] conditions)
		{
			string leaseId = SequentialGuid.NewGuid().ToString();
			List<WhereCondition> conds = new List<WhereCondition>();
			conds.AddRange(messageConditions);
			if (conditions != null)
				conds.AddRange(conditions);
			if (afterDateTime != null)
				conds.Add(new FieldWhereCondition("message_date_time", QueryMatchType.GreaterThanOrEqualTo, afterDateTime));
			if (afterSequence != null)
				conds.Add(new FieldWhereCondition("sequence", QueryMatchType.GreaterThan, afterSequence));
			LocalMessageStorage[] entities = null;
			if (messageFetchType == MessageFetchType.LockMessage || messageFetchType == MessageFetchType.LockMessageWithAutoUnlock)
			{
				entities = orm.GetLeasedEntities(leaseId, handlerId, conds.ToArray(), DateUtilities.Now().Add(TimeSpan.FromSeconds(q.config.LeaseTimeInSeconds)), count);
			}
			else if (messageFetchType == MessageFetchType.PopMessage)
			{
				entities = orm.GetLeasedEntities(leaseId, handlerId, conds.ToArray(), DateUtilities.Now(), count);
				// The delete goes by the shared lease id, so the whole leased batch is logically
				// deleted in one call.
				if (ArrayUtilities.IsNotEmpty(entities))
					orm.ReleaseLease(leaseId, handlerId, ReleaseLeaseBehavior.LogicallyDelete);
			}
			else
			{
				// Peek takes no lease here: it fetches up to count rows whose leased_until is null
				// or already past.
				OrWhereSet leasedUntil = new OrWhereSet(new FieldWhereCondition("leased_until", QueryMatchType.LessThan, DateUtilities.Now()), new FieldWhereCondition("leased_until", QueryMatchType.IsNull, null));
				conds.Add(leasedUntil);
				entities = orm.Fetch(conds.ToArray(), count);
			}

			if (ArrayUtilities.IsEmpty(entities))
				return new MessageQueueMessage[0];

			List<MessageQueueMessage> result = new List<MessageQueueMessage>();
			foreach (LocalMessageStorage storage in entities)
			{
				var msg = storage.ToMessage();
				msg.LeaseId = leaseId;
				result.Add(msg);
			}

			return result.ToArray();
		}
		
		/// <summary>
		/// Blank or whitespace values add no condition, so passing all five blank queries the whole
		/// queue under the given fetch type.
		/// </summary>
		public override MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType fetchType, string attribute1QueryValue, string attribute2QueryValue, string attribute3QueryValue, string attribute4QueryValue, string attribute5QueryValue)
		{
			List<WhereCondition> conds = new List<WhereCondition>();
			if (!string.IsNullOrWhiteSpace(attribute1QueryValue))
				conds.Add(new FieldWhereCondition("attribute1", QueryMatchType.Equals, attribute1QueryValue));
			if (!string.IsNullOrWhiteSpace(attribute2QueryValue))
				conds.Add(new FieldWhereCondition("attribute2", QueryMatchType.Equals, attribute2QueryValue));
			if (!string.IsNullOrWhiteSpace(attribute3QueryValue))
				conds.Add(new FieldWhereCondition("attribute3", QueryMatchType.Equals, attribute3QueryValue));
			if (!string.IsNullOrWhiteSpace(attribute4QueryValue))
				conds.Add(new FieldWhereCondition("attribute4", QueryMatchType.Equals, attribute4QueryValue));
			if (!string.IsNullOrWhiteSpace(attribute5QueryValue))
				conds.Add(new FieldWhereCondition("attribute5", QueryMatchType.Equals, attribute5QueryValue));
			return TryToGetMessages(handlerId, fetchType, maxNumber, null, null, conds.ToArray());
		}

		public override void CleanExpiredItems()
		{
			// Deletion uses one AND set of two expire_date conditions; no queue-name condition is
			// added, unlike the other queries.
			orm.Delete(new WhereCondition[] { new AndWhereSet(new FieldWhereCondition("expire_date", QueryMatchType.GreaterThan, DateTime.Now), new FieldWhereCondition("expire_date", QueryMatchType.IsNotNull, true)) });
		}
	}
}
