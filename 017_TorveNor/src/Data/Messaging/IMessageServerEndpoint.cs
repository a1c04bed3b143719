/*
 * WCF service contract exposing named message queues to remote callers. Every operation takes an
 * AbstractUserContext first, then usually a queue name, a handler id and maxNumber, and the read
 * operations return a MessageQueueMessage array. Reads come in Pop, Get and Lease families, each
 * with plain, query, after-date-time, after-sequence and waiting variants. A later group passes an
 * explicit MessageFetchType instead, and some of its methods take several queue names.
 * Single-message calls renew, release or complete a lease by message id.
 */
using TorveNor.Data.Caching.Interface;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.ServiceModel;

namespace TorveNor.Data.Messaging
{
	/// <summary>
	/// ServiceContract and OperationContract mark the interface and each method for WCF, so every
	/// parameter and return type here must be serializable for the chosen binding.
	/// </summary>
	[ServiceContract]
	public interface IMessageServerEndpoint {

		/// <summary>
		/// Posts a batch of messages; unlike the read calls below, it takes no separate queue name
		/// parameter.
		/// </summary>
		[OperationContract]
		void PostMessages( AbstractUserContext context, MessageQueueMessage[] message );

		/// <summary>
		/// Pop family: the query overload filters by a MessageQueueQuery, the AfterDateTime and
		/// AfterSequence overloads take a date or sequence bound, and PopWaitForMessages adds a
		/// wait limit in seconds.
		/// </summary>
		[OperationContract]
		MessageQueueMessage[] PopMessagesByQuery( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageQueueQuery query );
		[OperationContract] 
		MessageQueueMessage[] PopMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber );
		[OperationContract]
		MessageQueueMessage[] PopMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, DateTime messagesAfterDateTime );
		[OperationContract]
		MessageQueueMessage[] PopMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, long sequenceNumber );
		/// <summary>
		/// maxWaitTimeInSeconds is nullable, so a caller can send no limit; what null means is left
		/// to the implementation.
		/// </summary>
		[OperationContract]
		MessageQueueMessage[] PopWaitForMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds );
		

		/// <summary>
		/// Get family mirrors the Pop overloads and adds waiting variants combined with a date or
		/// sequence bound.
		/// </summary>
		[OperationContract]
		MessageQueueMessage[] GetMessagesByQuery( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageQueueQuery query );
		[OperationContract]
		MessageQueueMessage[] GetMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber );
		[OperationContract]
		MessageQueueMessage[] GetMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, DateTime messagesAfterDateTime );
		[OperationContract]
		MessageQueueMessage[] GetMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, long sequenceNumber );
		[OperationContract]
		MessageQueueMessage[] GetWaitForMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds );
		[OperationContract]
		MessageQueueMessage[] GetWaitForMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime );
		[OperationContract]
		MessageQueueMessage[] GetWaitForMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, long sequenceNumber );

		/// <summary>
		/// Lease family has the same seven shapes as the Get family; a leased message can then be
		/// renewed, released or completed through the id-based calls that follow.
		/// </summary>
		[OperationContract]
		MessageQueueMessage[] LeaseMessagesByQuery( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageQueueQuery query );
		[OperationContract]
		MessageQueueMessage[] LeaseMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber );
		[OperationContract]
		MessageQueueMessage[] LeaseMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, DateTime messagesAfterDateTime );
		[OperationContract]
		MessageQueueMessage[] LeaseMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, long sequenceNumber );
		[OperationContract]
		MessageQueueMessage[] LeaseWaitForMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds );
		[OperationContract]
		MessageQueueMessage[] LeaseWaitForMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime );
		[OperationContract]
		MessageQueueMessage[] LeaseWaitForMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, long sequenceNumber );

		/// <summary>
		/// These three act on a single message id for a handler id and return nothing.
		/// </summary>
		[OperationContract]
		void RenewMessageLease( AbstractUserContext context, string messageQueueName, string handlerId, string id );
		[OperationContract]
		void ReleaseMessageLease( AbstractUserContext context, string messageQueueName, string handlerId, string id );
		[OperationContract]
		void CompleteMessageLease( AbstractUserContext context, string messageQueueName, string handlerId, string id );

		/// <summary>
		/// Takes only the queue name and message id, with no handler id.
		/// </summary>
		[OperationContract]
		bool IsMessageLeased( AbstractUserContext context, string messageQueueName, string id );

		// With Fetch type
		[OperationContract]
		MessageQueueMessage[] GetMessagesByQueryWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, MessageQueueQuery query );
		/// <summary>
		/// These Get variants add a MessageFetchType parameter that the earlier Get overloads lack.
		/// </summary>
		[OperationContract]
		MessageQueueMessage[] GetMessagesWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType );
		[OperationContract]
		MessageQueueMessage[] GetMessagesAfterDateTimeWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, DateTime messagesAfterDateTime );
		[OperationContract]
		MessageQueueMessage[] GetMessagesAfterSequenceWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, long sequenceNumber );
		
		/// <summary>
		/// The fetch-type waiting variants come in single-queue and multiple-queue pairs: with no
		/// bound, with a date bound, and with a sequence bound.
		/// </summary>
		[OperationContract]
		MessageQueueMessage[] GetWaitForMessagesWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds );
		/// <summary>
		/// InMultiple variants take an array of queue names instead of one name, and use one
		/// handler id, maxNumber, fetch type and wait limit for all of them.
		/// </summary>
		[OperationContract]
		MessageQueueMessage[] GetWaitForMessagesInMultipleWithFetchType( AbstractUserContext context, string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds );
		[OperationContract]
		MessageQueueMessage[] GetWaitForMessagesAfterDateTimeWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime );
		[OperationContract]
		MessageQueueMessage[] GetWaitForMessagesInMultipleAfterDateTimeWithFetchType( AbstractUserContext context, string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime );
		[OperationContract]
		MessageQueueMessage[] GetWaitForMessagesAfterSequenceWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, long sequenceNumber );
		[OperationContract]
		MessageQueueMessage[] GetWaitForMessagesInMultipleAfterSequenceWithFetchType( AbstractUserContext context, string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, long sequenceNumber );
	}
}
