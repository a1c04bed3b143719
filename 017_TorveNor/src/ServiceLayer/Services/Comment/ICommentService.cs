/*
 * Service contract for comments on entities and folders, built on the generic entity and
 * activation services for Comment. By entity id, callers add plain, audit and system comments, and
 * document comments that carry a FileData. By folder id, they add quick comments from a bare
 * description, optionally shared with account ids. They also read all folder comments or only user
 * comments, and add named links with a description.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.Comment
{
    public enum CommentType 
    {
        System,
        User,
        Audit
    }

    [ServiceContract]
    public interface ICommentService : IBaseEntityService<Comment>, IBaseEntityActivationService
    {
        
        [OperationContract]
        void AddComment(AbstractUserContext userContext, string entityid, Comment comment);

       [OperationContract]
        void AddDocumentComment(AbstractUserContext userContext, string entityid, Comment comment, FileData file);

        [OperationContract]
       void AddAuditComment(AbstractUserContext userContext, string entityid, Comment comment);

       [OperationContract]
       void AddSystemComment(AbstractUserContext userContext, string entityid, Comment comment);

       [OperationContract]
       void AddQuickComment(AbstractUserContext userContext, string folderid, string description);

       [OperationContract]
       void AddQuickCommentWithSharing(AbstractUserContext userContext, string folderid, string description, string[] accountIds);

       [OperationContract]
       Comment[] GetFolderComments(AbstractUserContext userContext, string folderid);

       [OperationContract]
       Comment[] GetUserCommentsforFolder(AbstractUserContext userContext, string folderid);

       /// <summary>
       /// Unlike AddQuickCommentWithSharing, this takes a full Comment rather than a description
       /// and returns a string.
       /// </summary>
       [OperationContract]
       string AddCommentWithSharing(AbstractUserContext userContext, string folderid, Comment comment, string[] accountIds);

       [OperationContract]
       void AddLink(AbstractUserContext userContext, string entityFolderID, string name, string link, string description);
    }

  
}
