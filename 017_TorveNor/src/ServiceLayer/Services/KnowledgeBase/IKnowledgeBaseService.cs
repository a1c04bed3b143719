/*
 * WCF contract for knowledge base items, extending the base entity and activation services. The
 * Add operations create FAQs, articles, links, alerts and internal links in the folder given by
 * entityFolderID. The other operations search or list items, and each call takes the caller's user
 * context.
 */
using System;
using System.ServiceModel;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Logging;

namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{
    [ServiceContract]
    public interface IKnowledgeBaseService : IBaseEntityService<KnowledgeBaseItem>, IBaseEntityActivationService
    {
        [OperationContract]
        void AddFAQ(AbstractUserContext userContext, string entityFolderID, string question, string answer);

        [OperationContract]
        void AddArticle(AbstractUserContext userContext, string entityFolderID, string title, string description);

        [OperationContract]
        void AddLink(AbstractUserContext userContext, string entityFolderID, string name, string link, string description);

        /// <summary>
        /// hideFrom and hideUntil are nullable, so an alert may be given either bound, both or
        /// neither.
        /// </summary>
        [OperationContract]
        void AddAlert(AbstractUserContext userContext, string entityFolderID, string name, string description, DateTime? hideFrom, DateTime? hideUntil);

        [OperationContract]
        void AddInternalLink(AbstractUserContext userContext, string entityFolderID, string name, string description, string folderID);

        [OperationContract]
        FAQ[] SearchFAQ(AbstractUserContext userContext, string searchText);

        [OperationContract]
        Article[] SearchArticle(AbstractUserContext userContext, string searchText);

        [OperationContract]
        Alert[] GetUnHiddenAlerts(AbstractUserContext userContext);

        [OperationContract]
        KnowledgeBaseResult[] GetKnowledgeBaseItemsByFolder(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Item kinds arrive as a string array rather than as KnowledgeBaseType values, and both
        /// date bounds are nullable.
        /// </summary>
        [OperationContract]
        KnowledgeBaseResult[] SearchKnowledeBaseItemsByType(AbstractUserContext userContext, string searchText, string emailAddress, string[] knowledgeBaseType, DateTime? fromDate, DateTime? toDate, string folderId);
    }
}
