/*
 * Presents one named queue to the messaging layer and forwards each operation to a backend chosen
 * once at construction from the configured storage type. After each push the queue signals every
 * listener thread registered under its name on the server endpoint, so waiting listeners can fetch
 * again. The backend receives this queue itself and reads lease time, batch time, storage type and
 * entity name from its configuration.
 */
using System;
using TorveNor.Data.Messaging.Implementations;
using TorveNor.Utilities.Data;
using System.Net.Sockets;

namespace TorveNor.Data.Messaging
{
	public class LocalMessageQueue: BaseMessageQueue
	{
		/// <summary>
		/// Internal so backends can read it directly, for example LeaseTimeInSeconds.
		/// </summary>
		internal LocalMessageQueueConfiguration config;
		private string overrideName;
		private AbstractLocalQueue impl;

		public LocalMessageQueue(LocalMessageQueueConfiguration config, String overrideName = null)
			: base(config.EntityName)
		{
			this.config = config;
			// A null override falls back to the entity name, so Name reports the entity name
			// unless an override is given.
			this.overrideName = overrideName ?? config.EntityName;
			// InMemory and Local pick the memory and file backends; every other storage type,
			// including the immediate and batched database modes, goes to DBLocalQueue. The choice
			// is not revisited if Config is replaced later.
			if (config.StorageType == StorageType.InMemory)
				this.impl = new MemoryLocalQueue(this);
			else if (config.StorageType == StorageType.Local)
				this.impl = new FileLocalQueue(this);
			else
				this.impl = new DBLocalQueue(this);
		}
		public LocalMessageQueueConfiguration Config { get { return config; } set { config = value; } }
		public override String Name { get { return overrideName ?? config.EntityName; } }
		public override bool ExposeOnEndpoint { get { return config.ExposeInService; } }
		public override MessageQueueMessage GetMessage(string handlerId, MessageFetchType messageFetchType, bool blockForMessage)
		{
			return impl.GetMessage(handlerId, messageFetchType, blockForMessage);
		}
		public override void RenewMessageLease(string handlerId, string id)
		{
			impl.RenewMessageLease(handlerId, id);
		}
		public override void ReleaseMessageLease(string handlerId, string id)
		{
			impl.ReleaseMessageLease(handlerId, id);
		}
		public override void CompleteMessageLease(string handlerId, string id)
		{
			impl.CompleteMessageLease(handlerId, id);
		}
		public override bool IsMessageLocked(string id)
		{
			return impl.IsMessageLocked(id);
		}
		public override long MessageCount { get { return impl.MessageCount; } }
		public override void PushMessage(string id, byte[] message)
		{
			impl.PushMessage(id, message);
			this.ReleaseListenerThreads();
		}
		public override void PushAndConsumeMessage(string consumeMessageId, string handlerId, string pushMessageId, byte[] message)
		{
			impl.PushAndConsumeMessage(consumeMessageId, handlerId, pushMessageId, message);
			this.ReleaseListenerThreads();
		}
		public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime)
		{
			return impl.GetMessages(handlerId, maxNumber, messageFetchType, blockForMessage, afterDateTime);
		}
		public override bool GetMessageWhenHandlerAdded()
		{
			// Returns true unconditionally for this queue type.
			return true;
		}

		public override void CleanExpiredItems()
		{
			// Base cleanup runs first, then the backend's own expiry cleanup.
			base.CleanExpiredItems();
			impl.CleanExpiredItems();
		}
		public override MessageQueueMessage[] GetMessages(string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, long afterSequence)
		{
			return impl.GetMessages(handlerId, maxNumber, messageFetchType, blockForMessage, afterSequence);
		}

		public override void PushMessage(string id, string message)
		{
			impl.PushMessage(id, message);
			this.ReleaseListenerThreads();
		}

		public override void PushMessage(MessageQueueMessage message)
		{
			impl.PushMessage(message);
			this.ReleaseListenerThreads();
		}

		public override MessageQueueMessage[] QueryMessages(string handlerId, int maxNumber, MessageFetchType fetchType, string attribute1QueryValue, string attribute2QueryValue, string attribute3QueryValue, string attribute4QueryValue, string attribute5QueryValue)
		{
			return impl.QueryMessages(handlerId, maxNumber, fetchType, attribute1QueryValue, attribute2QueryValue, attribute3QueryValue, attribute4QueryValue, attribute5QueryValue);
		}

		/// <summary>
		/// Each ResetEvent is set while holding the list's SyncRoot, so code taking the same lock
		/// cannot change the list mid-iteration; if no listeners are registered under Name, nothing
		/// happens.
		/// </summary>
		private void ReleaseListenerThreads()
		{
			SyncList<MessageQueueListenerThreadObject> collection;
			if (MessageServerEndpoint.ThreadListeners.ContainsKey(this.Name) && MessageServerEndpoint.ThreadListeners.TryGetValue(this.Name, out collection))
			{
				lock (collection.SyncRoot)
				{
					foreach (MessageQueueListenerThreadObject eventObj in collection)
						eventObj.ResetEvent.Set();
				}
			}
		}
	}
}
