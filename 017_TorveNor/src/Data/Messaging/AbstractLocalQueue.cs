/*
 * Defines the operations every local message queue must provide (fetching, leasing, pushing,
 * attribute queries and expiry cleanup) and gives subclasses one shared sequence number source.
 * The counter and its lock are static, so all subclasses and instances in the process draw from
 * the same increasing series.
 */
using System;

namespace TorveNor.Data.Messaging {
	public abstract class AbstractLocalQueue
	{
		private static object lockObject = new object();
		/// <summary>
		/// Zero means not yet seeded; the first NextSequenceNumber call replaces it with the
		/// current time in ticks.
		/// </summary>
		private static long next;

		public abstract MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType, bool blockForMessage);
		public abstract void RenewMessageLease(string handlerId, string id);
		public abstract void ReleaseMessageLease(string handlerId, string id);
		public abstract void CompleteMessageLease(string handlerId, string id);
		public abstract bool IsMessageLocked(string id);
		public abstract long MessageCount { get; }
		public abstract void PushMessage(string id,byte[] message);
		public abstract void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message);
		public abstract MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime);
		public abstract MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, long afterSequence);
		public abstract void PushMessage(string id, string message);
		public abstract void PushMessage(MessageQueueMessage message);
		public abstract MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType fetchType, string attribute1QueryValue, string attribute2QueryValue, string attribute3QueryValue, string attribute4QueryValue, string attribute5QueryValue);
		public abstract void CleanExpiredItems();

		/// <summary>
		/// Seeds from DateTime.Now.Ticks once, then increments under the lock, so values rise
		/// strictly within the process. Example: a seed of 1000 returns 1001, and the next call
		/// returns 1002.
		/// </summary>
		protected static long NextSequenceNumber()
		{
			lock (lockObject)
			{
				if (next == 0)
				{
					next = DateTime.Now.Ticks;
				}
				next++;
				return next;
			}
		}
	}
}
