/*
 * Contract for a named message queue. Consumers fetch by handler id with a MessageFetchType and
 * can choose to block. A leased message is then renewed, released or completed using the same
 * handler id and message id. Producers push a message by id as bytes or a string, or push a
 * prepared message.
 */
using System;
using TorveNor.Data.Caching.Interface;

namespace TorveNor.Data.Messaging
{
	public interface IMessageQueue	{ 
		string Name { get; }
		MessageQueueMessage GetMessage( string handlerId, MessageFetchType messageFetchType, bool blockForMessage );
		void RenewMessageLease( string handlerId, string id );
		void ReleaseMessageLease( string handlerId, string id );
		void CompleteMessageLease( string handlerId, string id );
		bool IsMessageLocked( string id );

		long MessageCount { get; }
		void PushMessage( string id, byte[] message );
		void PushMessage( string id, string message );
		void PushMessage( MessageQueueMessage message );
		/// <summary>
		/// Pushes a new message and consumes another in one call, taking the consumed message id,
		/// the handler id and the new message id.
		/// </summary>
		void PushAndConsumeMessage( string consumeMessageId, string handlerId, string pushMessageId, byte[] message );
		
		void AddPickupHandler( IMessagePickupHandler handler );

		bool ExposeOnEndpoint { get; }

		/// <summary>
		/// These two batch overloads differ only in the last filter: a nullable DateTime or a
		/// sequence number.
		/// </summary>
		MessageQueueMessage[] GetMessages( string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, DateTime? afterDateTime );
		MessageQueueMessage[] GetMessages( string handlerId, int maxNumber, MessageFetchType? messageFetchType, bool blockForMessage, long afterSequence );

		MessageQueueMessage[] QueryMessages( string handlerId, int maxNumber, MessageFetchType fetchType, string attribute1QueryValue, string attribute2QueryValue, string attribute3QueryValue, string attribute4QueryValue, string attribute5QueryValue);

        void AddMessageListener(IMessagePickupHandler handler);

        void RemoveMessageListener(IMessagePickupHandler handler);

        IMessagePickupHandler[] GetMessageListeners();
        void CleanExpiredItems();
    }
}
