/*
 * Declares the chat contract, built on the extensible folder service over ChatData. CreateChat
 * returns a string id that the other operations take as chatId or chatID, and the caller picks a
 * ChatType and a ChatClosingOptions value when creating the chat. Users and groups are invited,
 * people join and leave, and messages or documents are posted. A chat can be closed, deleted or
 * have its summary moved to a folder. History is read by time range, from the start up to a time,
 * or by message count.
 */
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.Chat
{
    /// <summary>
    /// Value passed to CreateChat that sets what happens to a chat when it closes: Archive, Delete
    /// or History.
    /// </summary>
    public enum ChatClosingOptions
    {
        Archive,
        Delete,
        History
    }

    public enum ChatType
    {
        OpenEnded,
        Closed
    }

    [ServiceContract()]
    public interface IChatService : IExtensibleFolderService<ChatData>
    {
        #region - Chat Methods - 
        /// <summary>
        /// creates a new chat
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="title"></param>
        /// <param name="type"></param>
        /// <param name="closingOptions"></param>
        /// <param name="entityFolderId"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        [OperationContract()]
        string CreateChat(AbstractUserContext userContext, string title, ChatType type, ChatClosingOptions closingOptions, string entityFolderId, string period);

        [OperationContract()]
        ChatParticipant[] CurrentParticipants(AbstractUserContext userContext, string chatID);

        /// <summary>
        /// The user is passed as a plain string, while InviteGrouptoChat takes a group id.
        /// </summary>
        [OperationContract()]
        void InviteUsertoChat(AbstractUserContext userContext, string chatId, string user);

        [OperationContract()]
        void InviteGrouptoChat(AbstractUserContext userContext, string chatId, string groupId);

        [OperationContract()]
        void JoinChat(AbstractUserContext userContext, string chatId);

        [OperationContract()]
        void LeaveChat(AbstractUserContext userContext, string chatId);

        [OperationContract()]
        void PostMessage(AbstractUserContext userContext, string chatId, string message);

        [OperationContract()]
        void PostDocument(AbstractUserContext userContext, string chatID, string title, string description, FileData filedata);

        [OperationContract()]
        void CloseChat(AbstractUserContext userContext, string chatId);

        [OperationContract()]
        void DeleteChat(AbstractUserContext userContext, string chatId);

        [OperationContract()]
        void MoveSummaryToFolder(AbstractUserContext userContext, string chatId, string folderid); 
        #endregion

        #region - Chat Messages Methods -
        [OperationContract()]
        DateTime GetOldestMessageDate(AbstractUserContext userContext, string chatID);

        /// <summary>
        /// Reads the messages between fromTime and toTime, and GetOldestMessageDate can supply the
        /// lower bound.
        /// </summary>
        [OperationContract()]
        ChatMessage[] GetMessageHistory(AbstractUserContext userContext, string chatID, DateTime fromTime, DateTime toTime);

        [OperationContract()]
        ChatMessage[] GetMessageHistoryFromBeginning(AbstractUserContext userContext, string chatID, DateTime toTime);

        [OperationContract()]
        ChatMessage[] GetMessageHistoryByCount(AbstractUserContext userContext, string chatID, int count);
        #endregion

        /// <summary>
        /// Takes only the user context and no chat id, so the list is not tied to one chat.
        /// </summary>
        [OperationContract]
        string[] GetCannedMessages(AbstractUserContext userContext);
    }
}
