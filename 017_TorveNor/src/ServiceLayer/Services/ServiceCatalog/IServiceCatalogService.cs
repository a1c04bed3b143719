/*
 * Defines the WCF contract for service catalog items. It extends the initializable, authenticated
 * and activation contracts and the generic base entity service for ServiceCatalogItem. It adds
 * operations that list catalog items with subfolders, create items from a URL, a flow or another
 * folder, resolve action headers, read offline and mobile items, and take offline form
 * submissions. Every operation added here takes an AbstractUserContext first, so callers need a
 * user context before any call.
 */
using System.Collections.Generic;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;
using TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Design.Form;


namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
	[ServiceContract]
	public interface IServiceCatalogService : IInitializableService, IBaseEntityService<ServiceCatalogItem>, IBaseEntityActivationService, IAuthenticatedService
	{        
        [OperationContract]
        CatalogItemDto[] GetCatalogItemsAndSubfolders(AbstractUserContext userContext, string folderId);

        [OperationContract]
        string CreateURLServiceCatalogItem(AbstractUserContext userContext, string folderID, string url);

        [OperationContract] 
        string CreateFlowServiceCatalogItem(AbstractUserContext userContext, string folderID, string flowID);

        /// <summary>
        /// actionsName is an array, so headers for several actions of one entity come back from a
        /// single call.
        /// </summary>
        [OperationContract]
        ActionHeader[] GetActionHeadersForActions(AbstractUserContext userContext, string entityID, string[] actionsName);

        [OperationContract] 
        string CreateInternalLinkServiceCatalogItem(AbstractUserContext userContext, string entityFolderID, string folderID);

        [OperationContract]
        ServiceCatalogItem[] GetServiceCatalogItemsByFolderId(AbstractUserContext userContext, string folderID);

        [OperationContract]
        ServiceCatalogItem[] GetAllOfflineCatalogItems(AbstractUserContext userContext);

        [OperationContract]
        Dictionary<string, string[]> GetAllOfflineFormSurfaces(AbstractUserContext userContext);

        /// <summary>
        /// Sends several OfflineFormSubmission records for one catalog item in a single call and
        /// returns one EventsReturn for the whole batch.
        /// </summary>
        [OperationContract]
        EventsReturn SubmitOfflineForms(AbstractUserContext userContext, string catalogItemId, OfflineFormSubmission[] formSubmissions);

        [OperationContract]
        ServiceCatalogItem[] GetAllMobileServiceCatalogItems(AbstractUserContext userContext);
        [OperationContract]
        ServiceCatalogItem[] GetMobileServiceCatalogItemsByFolderId(AbstractUserContext userContext, string folderID);

        /// <summary>
        /// Checks by category id and item name together, so the same name under another category is
        /// a separate case.
        /// </summary>
        [OperationContract]
        bool ExistsItemByCategoryIDAndName(AbstractUserContext userContext, string categoryID, string itemName);

        [OperationContract]
        Folder.Folder[] GetCatalogsWithItems(AbstractUserContext userContext);

        [OperationContract]
        FolderForTree[] GetCatalogsWithItemsForTree(AbstractUserContext userContext);

        [OperationContract]
        EntityHeaderData[] GetHeadersForCatalogItems(AbstractUserContext userContext, string folderId);


    }
}
