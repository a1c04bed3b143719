/*
 * Declares an authenticated WCF contract for user messages. It covers creating a message, listing
 * messages with or without archived ones, changing a message's read status, archiving, and
 * fetching one message or a whole thread. It also inherits IBaseEntityActivationService.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.UserMessage
{
    [ServiceContract]
    public interface IUserMessageService : IBaseEntityActivationService, IAuthenticatedService
    {
        [OperationContract]
        string CreateMessage(AbstractUserContext userContext, UserMessage message);
        
        [OperationContract]
        UserMessage[] GetMessages(AbstractUserContext userContext, bool includeArchived);

        [OperationContract]
        void UpdateMessageStatus(AbstractUserContext userContext, string messageId, UserMessageStatus status);

        [OperationContract]
        void ArchiveMessage(AbstractUserContext userContext, string messageId);

        [OperationContract]
        UserMessage GetById(AbstractUserContext userContext, string messageId);

        /// <summary>
        /// Finds a thread from one of its message ids, whereas the next operation takes the thread
        /// id itself.
        /// </summary>
        [OperationContract]
        UserMessage[] GetMessagesThreadByMessageId(AbstractUserContext userContext, string messageId);

        [OperationContract]
        UserMessage[] GetMessagesThreadByThreadId(AbstractUserContext userContext, string threadId);
    }
}
