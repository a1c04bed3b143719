/*
 * Declares a WCF service contract for CMS pages that also inherits folder, entity, activation,
 * authentication and initialization contracts. Every operation declared here takes the caller's
 * AbstractUserContext first, then page, folder, template or snippet identifiers. The operations
 * cover page content and titles, attached files, edit sessions, the site tree and site paths, CSS,
 * templates, snippets and page moves, copies, renames, ordering and visibility.
 * PageTemplateData.GetCssClasses calls GetCssContent with a SystemUserContext and treats a null
 * result as no stylesheet.
 */
using System;
using TorveNor.ServiceLayer.Services.CMS.Editing;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.CMS.Snippet;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.CMS.Templates;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    /// <summary>
    /// Each member marked [OperationContract] becomes a callable WCF operation of this contract.
    /// </summary>
    [ServiceContract]
    public interface IContentService : IExtensibleFolderService<ContentData>, IFolderService, IBaseEntityService<Folder.Folder>, IBaseEntityActivationService, IAuthenticatedService,
                                        IInitializableService, IInitializable
    {
        [OperationContract]
        String AddFile(AbstractUserContext userContext, String pageId, FileData file);

        [OperationContract]
        String GetTemplateContent(AbstractUserContext userContext, String templateId);

        [OperationContract]
        void SetSnippetContent(AbstractUserContext userContext, String snippetId, String content);

        [OperationContract]
        void SetTemplateContent(AbstractUserContext userContext, String templateId, String content);

        [OperationContract]
        FileData GetFileContent(AbstractUserContext userContext, String folderId, String filename);

        /// <summary>
        /// Written as Document.Document because, inside this namespace, plain Document resolves to
        /// the TorveNor.ServiceLayer.Services.Document namespace rather than the type;
        /// Folder.Folder above works the same way.
        /// </summary>
        [OperationContract]
        Document.Document GetFile(AbstractUserContext userContext, String folderId, String filename);

        [OperationContract]
        String GetContentData(AbstractUserContext userContext, String pageId);

        [OperationContract]
        String GetContentTitle(AbstractUserContext userContext, String pageId);

        [OperationContract]
        void SetContentTitle(AbstractUserContext userContext, String pageId, String title);

        [OperationContract]
        PageEditContext GetEditContext(AbstractUserContext userContext, String pageId);

        [OperationContract]
        void PageEditCompleted(AbstractUserContext userContext, String pageId, PageEditCompletedData pageEditCompletedData);

        [OperationContract]
        SiteTreeNode GetSiteTreeForPage(AbstractUserContext userContext, String pageId);

        /// <summary>
        /// This method and GetPageIDFromSitePath map in opposite directions between a page ID and
        /// its site path.
        /// </summary>
        [OperationContract]
        String GetSitePathFromPageID(AbstractUserContext userContext, String pageId);

        [OperationContract]
        String GetPageIDFromSitePath(AbstractUserContext userContext, String sitePath);

        /// <summary>
        /// Looked up by CSS name rather than by ID; a null return is handled by callers such as
        /// PageTemplateData.GetCssClasses.
        /// </summary>
        [OperationContract]
        String GetCssContent(AbstractUserContext userContext, String cssName);

        [OperationContract]
        String CreatePage(AbstractUserContext userContext, String folderId, String name, String description, String templateId, String[] keywords);

        [OperationContract]
        PageTemplate[] GetAllTemplates(AbstractUserContext userContext);

        [OperationContract]
        void MovePage(AbstractUserContext userContext, String pageId, String newParentId);

        [OperationContract]
        void RenamePage(AbstractUserContext userContext, String pageId, String newPageName);

        [OperationContract]
        void SetPageOrder(AbstractUserContext userContext, String pageId, Int32 order);

        [OperationContract]
        void CopyPage(AbstractUserContext userContext, String pageId, String folderId, String name);

        [OperationContract]
        void SetPageVisibility(AbstractUserContext userContext, String pageId, Boolean isVisible);

        [OperationContract]
        void SetPageTemplate(AbstractUserContext userContext, String pageId, String templateId);

        /// <summary>
        /// Takes a plain Object, unlike UpdateSnippet's SnippetData, so under WCF serialization the
        /// runtime type sent must be a known type of the contract.
        /// </summary>
        [OperationContract]
        void AddSnippet(AbstractUserContext userContext, Object obj);

        [OperationContract]
        void UpdateSnippet(AbstractUserContext userContext, SnippetData snippetData);

        [OperationContract]
        SnippetData GetSnippetByName(AbstractUserContext userContext, String snippetName);

        [OperationContract]
        SnippetData[] GetSnippet(AbstractUserContext userContext);

        [OperationContract]
        void SetSitePublishPath(AbstractUserContext userContext, String pageId, String publishPath);

        [OperationContract]
        CMSPageHeaderData GetCMSPageHeaderDataByFolderID(AbstractUserContext userContext, String folderId);
    }
}
