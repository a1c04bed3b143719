/*
 * WCF contract for single-message queue access by queue name and handler id. It fetches one
 * message with a fetch type and optional blocking, manages that message's lease, or adds raw bytes
 * under an id.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Data.DataTypes;

namespace TorveNor.Data.Messaging
{
	[ServiceContract]
	public interface IMessagingService 
	{
		[OperationContract]
		MessageQueueMessage GetMessage(AbstractUserContext context, string messageQueue, string messageHandlerId, MessageFetchType messageFetchType, bool blockForMessage );

		[OperationContract]
		void RenewLessageLease( AbstractUserContext context, string messageQueue, string messageHandlerId, string id );
		[OperationContract]
		void ReleaseMessageLease( AbstractUserContext context, string messageQueue, string messageHandlerId, string id );
		[OperationContract]
		void CompleteMessageLease( AbstractUserContext context, string messageQueue, string messageHandlerId, string id );
		/// <summary>
		/// AddMessage sends the payload as a byte array under a caller-chosen id.
		/// </summary>
		[OperationContract]
		void AddMessage( AbstractUserContext context, string messageQueue, string id, byte[] data );
	}
}
