using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Implemented by services that contribute group actions for a batch of entities at once.
    /// </summary>
    public interface IGroupActionHandler
    {
        /// <summary>
        /// Returns the actions that apply across all the given entities for the requested action
        /// types.
        /// </summary>
        GroupAction[] GetGroupActionsForEntities(AbstractUserContext userContext, EntityActionType[] actionTypes, EntityTypeAndId[] entities);
    }

    /// <summary>
    /// WCF contract. Only members marked OperationContract are exposed, and operation names must be
    /// unique within the contract, so any new overload needs a distinct name.
    /// </summary>
    [ServiceContract]
    public interface IPageService : IBaseEntityService<PageData>, IBaseEntityActivationService
    {
        // Creation

        /// <summary>
        /// Create a new private page with the selected platoforms
        /// </summary>
        /// <param name="user"></param>
        /// <param name="folderId"></param>
        /// <param name="name"></param>
        /// <param name="order"></param>
        /// <param name="templateId"></param>
        /// <param name="platforms"></param>
        /// <returns></returns>
        [OperationContract]
        string CreatePrivatePageForPlatforms(AbstractUserContext user, string folderId, string name, int order, string templateId, string[] platforms);

        /// <summary>
        /// Creates a new private page from an existing template.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="folderID"></param>
        /// <param name="name"></param>
        /// <param name="order"></param>
        /// <param name="templateId"></param>
        /// <returns></returns>
        [OperationContract]
        string CreatePrivatePageFromTemplate(AbstractUserContext user, String folderID, string name, int order, String templateId);

        /// <summary>
        /// Creates a new private page.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="folderID"></param>
        /// <param name="name"></param>
        /// <param name="order">The order that the page will be placed in the folder.</param>
        /// <returns>The new page's id.</returns>
        [OperationContract]
        string CreatePrivatePage(AbstractUserContext user, String folderID, string name, int order);

        /// <summary>
        /// Creates a new public page for the specified platforms.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="folderID"></param>
        /// <param name="configurationStorageFolderID"></param>
        /// <param name="name"></param>
        /// <param name="order">The order that the page will be placed in the folder.</param>
        /// <param name="platforms"></param>
        /// <returns>The new page's id.</returns>
        [OperationContract]
        string CreatePublicPageForPlatforms(AbstractUserContext user, String folderID, String configurationStorageFolderID, string name, int order, string templateId, String[] platforms);

        /// <summary>
        /// Creates a new public page.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="folderID">The folder to put the page in.</param>
        /// <param name="configurationStorageFolderID">The folder to put the page's configuration settings in. If null, a folder will be created with the same name as the page.</param>
        /// <param name="name"></param>
        /// <param name="order">The order that the page will be placed in the folder.</param>
        /// <returns>The new page's id.</returns>
        [OperationContract]
        string CreatePublicPage(AbstractUserContext user, String folderID, String configurationStorageFolderID, string name, int order);

        /// <summary>
        /// Creates a new public page from a template.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="folderID">The folder to put the page in.</param>
        /// <param name="configurationStorageFolderID">The folder to put the page's configuration settings in. If null, a folder will be created with the same name as the page.</param>
        /// <param name="name"></param>
        /// <param name="order">The order that the page will be placed in the folder.</param>
        /// <param name="templateId">The id of the template page.</param>
        /// <returns>The new page's id.</returns>
        [OperationContract]
        string CreatePublicPageFromTemplate(AbstractUserContext user, String folderID, String configurationStorageFolderID, string name, int order, String templateId);

        /// <summary>
        /// Unlike the other create operations, this one returns nothing, so callers cannot get the
        /// new page's id from it.
        /// </summary>
        [OperationContract]
        void CreatePage(AbstractUserContext user, String folderID, string name, String configurationStorageID, int order);

        /// <summary>
        /// Same as CreatePage, but limits the page to the given platform names.
        /// </summary>
        [OperationContract]
        void CreatePageForPlatforms(AbstractUserContext user, String folderID, string name, String configurationStorageID, int order, String[] platforms);

        /// <summary>
        /// Renames an existing page, identified by its page data id.
        /// </summary>
        [OperationContract]
        void SetPageName(AbstractUserContext userContext, String pageDataId, String name);
        
        /// <summary>
        /// Copies the page under the new name. The new page's id is not returned.
        /// </summary>
        [OperationContract]
        void CreatePageCopy(AbstractUserContext userContext, String pageDataID, String newPageName);

        /// <summary>
        /// Stores the folder and public or private choice under a new context id, which the other
        /// context operations then use.
        /// </summary>
        [OperationContract]
        String RegisterPageContextInfo(AbstractUserContext userContext, String folderId, bool isPublicPage);

        /// <summary>
        /// Releases a context id returned by RegisterPageContextInfo. Do not use the id after this
        /// call.
        /// </summary>
        [OperationContract]
        void UnRegisterPageContextInfo(AbstractUserContext userContext, String pageInfoContextId);

        /// <summary>
        /// Reads back what was stored under a context id from RegisterPageContextInfo.
        /// </summary>
        [OperationContract]
        PageContextInfo GetPageInfoFromContext(AbstractUserContext userContext, String contextId);

        /// <summary>
        /// Creates the page described by a registered context and returns its id.
        /// </summary>
        [OperationContract]
        string CreatePageFromContext(AbstractUserContext userContext, String contextId);

        /// <summary>
        /// Display counterpart of RegisterPageContextInfo. Pair it with
        /// UnRegisterDisplayPageContextInfo.
        /// </summary>
        [OperationContract]
        string RegisterDisplayPageContextInfo(AbstractUserContext userContext, String folderId);

        /// <summary>
        /// Releases a display context id returned by RegisterDisplayPageContextInfo.
        /// </summary>
        [OperationContract]
        void UnRegisterDisplayPageContextInfo(AbstractUserContext userContext, String contextId);

        /// <summary>
        /// The attribute sends this call to whoever registered the context provider, so it runs
        /// where the context is held.
        /// </summary>
        [ForwardCallToContextProviderRegistrationOwner(true)]
        [OperationContract]
        void DisplayExisitingPageFromContext(AbstractUserContext userContext, String contextId);

        /// <summary>
        /// Returns the id of the new page context. The base context id and url are stored with it.
        /// </summary>
        [OperationContract]
        string CreatePageContext(AbstractUserContext userContext, String pageContextId, String folderId, string baseContextId, String url);

        /// <summary>
        /// The page-parameter operations below are routed to whoever owns the page context info, so
        /// state held by the owner stays consistent.
        /// </summary>
        [ForwardCallToPageContextInfoOwner(true)]
        [OperationContract]
        void SetPageParameter(AbstractUserContext userContext, String pageContextId, DataPair parm);

        /// <summary>
        /// Bulk form of SetPageParameter. It is routed to the same owner.
        /// </summary>
        [ForwardCallToPageContextInfoOwner(true)]
        [OperationContract]
        void SetPageParameters(AbstractUserContext userContext, String pageContextId, DataPair[] parms);

        /// <summary>
        /// Reads one parameter by key from the owning page context.
        /// </summary>
        [ForwardCallToPageContextInfoOwner(true)]
        [OperationContract]
        DataPair GetPageParameter(AbstractUserContext userContext, String pageContextId, string key);

        /// <summary>
        /// The filter keys restrict which parameters are returned.
        /// </summary>
        [ForwardCallToPageContextInfoOwner(true)]
        [OperationContract]
        DataPair[] GetPageParameters(AbstractUserContext userContext, String pageContextId, string[] filterKeys);

        /// <summary>
        /// Clears the parameters held in the page context. The context id itself is not released
        /// here.
        /// </summary>
        [ForwardCallToPageContextInfoOwner(true)]
        [OperationContract]
        void ClearPageContext(AbstractUserContext userContext, String pageContextId);

        /// <summary>
        /// The default for designerSessionId applies only to direct .NET calls. Callers over WCF
        /// get no default and must send the value.
        /// </summary>
        [OperationContract]
        Dictionary<String, Object> GetInitialPartsData(AbstractUserContext userContext, String pageId, string folderId, String designerSessionId = "");

        /// <summary>
        /// This function is to get the portal part layout data when support of AJAX/SHOW PARTS is
        /// enabled in the configuration controller. In that case, everytime the showParts method is
        /// called on the portal, instead of incosistency in the id, as the controller does not automatically
        /// generates the id for the dynamically added controllers, this function is called that regenerates
        /// the ids of hte controllers.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="pageId"></param>
        /// <param name="partId"></param>
        /// <param name="designerSessionId"></param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<String, Object> GetPartData(AbstractUserContext userContext, String pageId, String[] partId, DataPair[] personalization, String designerSessionId = "");

        /// <summary>
        /// Not marked OperationContract, so it is not exposed by the service. It can only be called
        /// in-process.
        /// </summary>
        Boolean IsPageSessionInfoOwner(AbstractUserContext userCotnext, string pageContextId);
    }

    /// <summary>
    /// Implemented by items limited to particular states.
    /// </summary>
    public interface IValidInStates
    {
        /// <summary>
        /// Names of the states in which the item is valid.
        /// </summary>
        string[] ValidInStates { get; set; }
    } //interface

    /// <summary>
    /// This is a plain enum with no explicit values, so each member's number comes from its
    /// position. Reordering members changes any stored numbers.
    /// </summary>
    public enum KeepOptions
    {
        /// <summary>
        /// Items are moved to the parent folder.
        /// </summary>
        MoveToParent,
        /// <summary>
        /// Items are moved to a chosen folder.
        /// </summary>
        MoveToFolder
    }

    /// <summary>
    /// This is a DataContract enum, so only members marked EnumMember cross the wire. A new member
    /// needs the attribute too.
    /// </summary>
    [DataContract]
    public enum SearchType
    {
        /// <summary>
        /// Search by name.
        /// </summary>
        [EnumMember]
        Name,

        /// <summary>
        /// Search by id.
        /// </summary>
        [EnumMember]
        ID,

        /// <summary>
        /// Free-text search.
        /// </summary>
        [EnumMember]
        TextSearch
    }

    /// <summary>
    /// Sources a page variable can be read from. FolderId is read-only and has no counterpart in
    /// PageVariableTypeSet.
    /// </summary>
    public enum PageVariableTypeGet
    {
        /// <summary>
        /// The numbers follow position, so append new members at the end.
        /// </summary>
        PageVariable, FolderId, URLVariable, CookieValue
    } //enum PageVariableTypeGet

    /// <summary>
    /// Sources a page variable can be written to. Keep them aligned by name with
    /// PageVariableTypeGet.
    /// </summary>
    public enum PageVariableTypeSet
    {
        /// <summary>
        /// The numbers follow position, so append new members at the end.
        /// </summary>
        PageVariable, URLVariable, CookieValue
    } //enum PageVariableTypeSet

    /// <summary>
    /// How an item is treated when resolved.
    /// </summary>
    public enum ResolutionBehavior
    {
        /// <summary>
        /// Members are numbered by position.
        /// </summary>
        AlwaysShow, Hide, MakeNotDefault
    }

    /// <summary>
    /// Target device classes. CreatePageForPlatforms takes these names as strings.
    /// </summary>
    public enum PageDisplayPlatform
    {
        /// <summary>
        /// Desktop display.
        /// </summary>
        Computer,
        /// <summary>
        /// Tablet display.
        /// </summary>
        Tablet,
        /// <summary>
        /// Phone display.
        /// </summary>
        Mobile
    }

    /// <summary>
    /// Visibility of the portal actions bar.
    /// </summary>
    public enum PortalActionsBarVisibility
    {
        /// <summary>
        /// Members are numbered by position.
        /// </summary>
        Show, Collapse, Hide
    }

    /// <summary>
    /// Controls how a submenu is built.
    /// </summary>
    public enum SubMenuBehavior
    {
        /// <summary>
        /// Default behavior covers the logic for adding an adhoc link if there are module features
        /// or a folder with the same name.
        /// </summary>
        Default,
        /// <summary>
        /// Will hide the submenu 
        /// </summary>
        Hide,
        /// <summary>
        /// Will put all child features into a submenu/group but will not automatically add an adhoc link.
        /// </summary>
        Group
    }
    /// <summary>
    /// Well-known system folders. Members are numbered by position, so do not reorder them.
    /// </summary>
    public enum SystemFolder
    {
        /// <summary>
        /// Root system folder.
        /// </summary>
        System,
        /// <summary>
        /// Accounts folder.
        /// </summary>
        Accounts,
        /// <summary>
        /// Groups folder.
        /// </summary>
        Groups,
        /// <summary>
        /// Settings folder.
        /// </summary>
        Settings,
        /// <summary>
        /// Protocols folder.
        /// </summary>
        Protocols,
        /// <summary>
        /// Service protocols folder.
        /// </summary>
        ServicesProtocols,
        /// <summary>
        /// Manager protocols folder.
        /// </summary>
        ManagerProtocols,
        /// <summary>
        /// Data structures folder.
        /// </summary>
        DataStructures,
        /// <summary>
        /// Components folder.
        /// </summary>
        Components,
        /// <summary>
        /// Recycle bin.
        /// </summary>
        RecycleBin,
        /// <summary>
        /// Users folder.
        /// </summary>
        Users,
        /// <summary>
        /// Modules folder.
        /// </summary>
        Modules,
        /// <summary>
        /// Common data elements folder.
        /// </summary>
        CommonDataElements,
        /// <summary>
        /// External services folder.
        /// </summary>
        ExternalServices,
        /// <summary>
        /// User-defined folder types folder.
        /// </summary>
        UserDefinedFolderTypes,
        /// <summary>
        /// Flow management folder.
        /// </summary>
        FlowManagement,
        /// <summary>
        /// Flow data folder.
        /// </summary>
        FlowData,
        /// <summary>
        /// Flow assignments folder.
        /// </summary>
        FlowAssignments,
        /// <summary>
        /// Images folder.
        /// </summary>
        Images
    }
}
