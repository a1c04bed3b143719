/*
 * Declares a WCF service contract through which a client browses a module repository and moves
 * resources into and out of it; each method is exposed with OperationContract. Several flows run
 * across calls that share a string handle. StartCheckout and StartCheckoutofDate return a string,
 * and the checkout methods take a checkoutId string. The two StartImport methods return strings,
 * and the import progress calls take an importSessionId. StartCheckin returns a String, and the
 * checkin progress calls take a checkinSessionId. Every operation except IsEntityFromModule takes
 * an AbstractUserContext first.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.ImportExport;
using RenroNix;

namespace Decisions.DesignerRepository.Client.Service
{
    [ServiceContract]
    public interface IDesignerRepositoryClientService
    {
        #region

        [OperationContract]
        string[] GetModules(AbstractUserContext context);
        [OperationContract]
        string[] GetBranches(AbstractUserContext context, string moduleName);
        /// <summary>
        /// IsEntityFromModule is the one operation with no AbstractUserContext, so an
        /// implementation has no caller context to consult.
        /// </summary>
        [OperationContract]
        bool IsEntityFromModule(String entityId, String moduleName);
        [OperationContract]
        bool IsModuleCheckout(AbstractUserContext context, string moduleName);
        [OperationContract]
        string GetBranchForModule(AbstractUserContext context, string moduleName);
        [OperationContract]
        bool ModuleExistsOnServer(AbstractUserContext context, string moduleName);
        /// <summary>
        /// GetDetailDisplayLimit takes no module or branch, so its int applies to the calling
        /// context as a whole.
        /// </summary>
        [OperationContract]
        int GetDetailDisplayLimit(AbstractUserContext context);

        #endregion

        #region Repository Browser

        /// <summary>
        /// The three GetInfoFiles variants take the same module and branch and differ only in the
        /// extra filter: none, a DateTime or a revision string.
        /// </summary>
        [OperationContract]
        ModuleInfoFile[] GetInfoFiles( AbstractUserContext userContext, string moduleName, string branchName );
        
        [OperationContract]
        ModuleInfoFile[] GetInfoFilesByDate(AbstractUserContext userContext, string moduleName, string branchName, DateTime date );

        [OperationContract]
        ModuleInfoFile[] GetInfoFilesByRevision( AbstractUserContext userContext, string moduleName, string branchName, string revision );

        /// <summary>
        /// Each count method takes the same arguments as the matching list method and returns an
        /// int instead of a ModuleInfoFile array.
        /// </summary>
        [OperationContract]
        int GetInfoFileCount( AbstractUserContext userContext, string moduleName, string branchName );

        [OperationContract]
        int GetInfoFileCountByDate( AbstractUserContext userContext, string moduleName, string branchName, DateTime date );

        [OperationContract]
        int GetInfoFileCountByRevision(AbstractUserContext userContext, string moduleName, string branchName, string revision);

        #endregion

        #region Checkout/Import

        /// <summary>
        /// Get all the resources with the max revision that will be affected by changes to the 
        /// passed in repository resources.  Includes all child resources and parents.
        /// </summary>
        [OperationContract]
        CheckoutResources GetCheckoutResources(AbstractUserContext userContext, string moduleName, ModuleInfoFile[] repositoryResources);

        /// <summary>
        /// GetCheckoutResourceCounts and GetCheckoutResourcesForCheckout need only the checkoutId
        /// string, with no module or branch.
        /// </summary>
        [OperationContract]
        CheckoutResourceCounts GetCheckoutResourceCounts(AbstractUserContext userContext, string checkoutId);

        [OperationContract]
        CheckoutResources GetCheckoutResourcesForCheckout(AbstractUserContext userContext, string checkoutId);

        /// <summary>
        /// revisionId and accessInfo default to null; C# inserts these defaults at each call site
        /// that omits them.
        /// </summary>
        [OperationContract]
        string StartCheckout(AbstractUserContext context,
                          string moduleName,
                          string branchName,
                          string revisionId = null,
                          AbstractRepositoryProxyAccessInfo accessInfo = null);
        /// <summary>
        /// StartCheckoutofDate selects by DateTime instead of revision and has no accessInfo
        /// parameter.
        /// </summary>
        [OperationContract]
        string StartCheckoutofDate(AbstractUserContext context,
            string moduleName,
            string branchName,
            DateTime date);

        /// <summary>
        /// CommitCheckout and CancelCheckout both take the checkoutId; CancelCheckout also carries
        /// an errorMessage string.
        /// </summary>
        [OperationContract]
        void CommitCheckout( AbstractUserContext context, string checkoutId, AbstractRepositoryProxyAccessInfo accessInfo = null );

        [OperationContract]
        void CancelCheckout( AbstractUserContext context, string checkoutId, string errorMessage, AbstractRepositoryProxyAccessInfo accessInfo = null );

        /// <summary>
        /// StartImportResources takes an explicit CheckoutResources set, module and branch, whereas
        /// StartImportResourcesForCheckout needs only a destination folder and a checkoutId.
        /// </summary>
        [OperationContract]
        string StartImportResources(AbstractUserContext userContext, string moduleName, string branchName, string destinationFolderId, CheckoutResources resources, AbstractRepositoryProxyAccessInfo accessInfo = null);

        [OperationContract]
        string StartImportResourcesForCheckout( AbstractUserContext userContext, string destinationFolderId, string checkoutId );
        
        /// <summary>
        /// IsCheckoutCompleted takes an importSessionId, not a checkoutId, even though its name
        /// refers to checkout.
        /// </summary>
        [OperationContract]
        bool IsCheckoutCompleted( AbstractUserContext userContext, string importSessionId );
        
        [OperationContract]
        CheckoutRepositoryResourcesStats GetCheckoutRepositoryResourcesStats( AbstractUserContext userContext, string importSessionId );

        [OperationContract]
        CheckoutRepositoryResourcesStats GetCheckoutRepositoryResourcesCounts( AbstractUserContext userContext, string importSessionId );

        /// <summary>
        /// RetryCheckoutResources takes the module and branch names again alongside the
        /// importSessionId, plus an optional accessInfo.
        /// </summary>
        [OperationContract]
        void RetryCheckoutResources( AbstractUserContext userContext, String importSessionId, String moduleName, String branchName, AbstractRepositoryProxyAccessInfo accessInfo = null );



        // Used for merged / removed resources.
        [OperationContract]
        void AddMergedIssues(AbstractUserContext userContext, String importSessionId, CheckoutResources resources);

        /// <summary>
        /// AddRemovedIssues takes exactly the same arguments as AddMergedIssues.
        /// </summary>
        [OperationContract]
        void AddRemovedIssues(AbstractUserContext userContext, String importSessionId, CheckoutResources resources);

        /// <summary>
        /// FinishImportResources repeats module, branch, folder and resources next to the
        /// importSessionId, while FinishImportResourcesForCheckout takes only the checkoutId and
        /// importSessionId.
        /// </summary>
        [OperationContract]
        ImportResult FinishImportResources(AbstractUserContext userContext, string importSessionId, string moduleName, string branchName, string destinationFolderId, CheckoutResources resources);

        [OperationContract]
        ImportResult FinishImportResourcesForCheckout( AbstractUserContext userContext, string checkoutId, string importSessionId );
        

        /// <summary>
        /// ForceCheckout returns an ImportResult directly, with no session handle and no
        /// accessInfo; revision may be omitted.
        /// </summary>
        [OperationContract]
        ImportResult ForceCheckout(AbstractUserContext userContext, string moduleName, string branchName, string destinationFolderId, string revision = "");


        /// <summary>
        /// Three independent bool flags control sub-folder, history-folder and hidden-item
        /// inclusion.
        /// </summary>
        [OperationContract]
        ExportModuleData[] GetModuleDataForFolder(AbstractUserContext userContext, string moduleName,  string folderId, bool includeSubFolders, bool excludeHistoryFolders, bool excludeHiddenItems);






        #endregion

        #region Checkin


        [OperationContract]
        ResourceCheckinInfo[] GetCheckinInfos( AbstractUserContext userContext, string moduleName, string branchName );

        [OperationContract]
        CheckinTypeStats GetCheckinInfoStats( AbstractUserContext userContext, string moduleName, string branchName );

        [OperationContract]
        ResourceCheckinInfo[] GetRecentChanges(AbstractUserContext userContext);

        /// <summary>
        /// Checkin and ForceCheckin share one signature and return a CheckinResult at once, whereas
        /// StartCheckin takes a forceCheckin flag and returns a session string.
        /// </summary>
        [OperationContract]
        CheckinResult Checkin( AbstractUserContext userContext, string moduleName, string branchName, ResourceCheckinInfo[] infos, string notes );

        [OperationContract]
        CheckinResult ForceCheckin(AbstractUserContext userContext, string moduleName, string branchName, ResourceCheckinInfo[] infos, string notes);

        /// <summary>
        /// GetMissingParents returns ExportModuleData[], which is the array type
        /// AddExtraResourceToModule accepts, and that method returns ResourceCheckinInfo[] again.
        /// </summary>
        [OperationContract]
        ExportModuleData[] GetMissingParents( AbstractUserContext userContext, ResourceCheckinInfo[] infos );

        [OperationContract]
        ResourceCheckinInfo[] AddExtraResourceToModule(AbstractUserContext userContext, ExportModuleData[] data, string moduleName, string branchName);

        [OperationContract]
        String StartCheckin( AbstractUserContext userContext,
                             string moduleName,
                             string branchName,
                             ResourceCheckinInfo[] infos ,
                             string notes ,
                             bool forceCheckin);

        [OperationContract]
        bool IsCheckinCompleted( AbstractUserContext userContext, string checkinSessionId );

        [OperationContract]
        CheckinRepositoryResourcesStats GetCheckinRepositoryResourcesStats( AbstractUserContext userContext, string checkinSessionId );

        [OperationContract]
        void RetryCheckinResources(AbstractUserContext userContext, String checkinSessionId);

        /// <summary>
        /// CommitCheckin returns CheckinResultStats, while CancelCheckin returns a CheckinResult.
        /// </summary>
        [OperationContract]
        CheckinResultStats CommitCheckin( AbstractUserContext context, string checkinSessionId );

        [OperationContract]
        CheckinResult CancelCheckin( AbstractUserContext context, string checkinSessionId );
        #endregion

        #region Revert
        /// <summary>
        /// GetResourcesToRevert returns ResourceCheckinInfo[], but Revert takes ModuleInfoFile[],
        /// so its result cannot be passed to Revert unchanged.
        /// </summary>
        [OperationContract]
        ResourceCheckinInfo[] GetResourcesToRevert( AbstractUserContext userContext, string moduleName, string branchName );
        [OperationContract]
        ImportResult Revert(AbstractUserContext userContext, string moduleName, string branchName, string destinationFolderId, ModuleInfoFile[] resources);
        #endregion

        #region Checkin logs viewer
        /// <summary>
        /// count is an int that caps how many log entries are requested.
        /// </summary>
        [OperationContract]
        ModuleCheckinInfo[] GetChekinLogs( AbstractUserContext userContext, string moduleName, string branchName, int count );
        #endregion

        #region Module diffs
        /// <summary>
        /// CalculateDifferences returns nothing; GetLastModuleDifferences takes only the context,
        /// with no module name.
        /// </summary>
        [OperationContract]
        void CalculateDifferences( AbstractUserContext userContext, string moduleName );

        [OperationContract]
        void NotifyOnNewerRevision( AbstractUserContext userContext, string resourceId );

        [OperationContract]
        DiffModuleClientInfo GetLastModuleDifferences( AbstractUserContext userContext );
        #endregion

        #region Repository Server

        /// <summary>
        /// The three bool checks cover whether the server is configured, reachable, and has valid
        /// credentials for the user.
        /// </summary>
        [OperationContract]
        bool IsRepositoryServerConfigured( AbstractUserContext userContext );

        [OperationContract]
        bool IsRepositoryServerAccessible( AbstractUserContext userContext );

        [OperationContract]
        bool UserHasValidCredentialsForRepository( AbstractUserContext userContext );

        /// <summary>
        /// UpdateUserCredentials takes an email and a password, and an updateAccount flag.
        /// </summary>
        [OperationContract]
        void UpdateUserCredentials( AbstractUserContext userContext, String email, String password, bool updateAccount );

        [OperationContract]
        String GetRepositoryUser( AbstractUserContext userContext );

        [OperationContract]
        void ResetCachedCredentials( AbstractUserContext userContext );

        #endregion

        #region Resource Transfer

        /// <summary>
        /// GetClientRemovedResources returns ModuleResource[], the type that
        /// GetServerRemovedResources and RemoveFromClient both accept.
        /// </summary>
        [OperationContract]
        ResourceCheckinInfo[] GetServerRemovedResources( AbstractUserContext userContext, ModuleResource[] removedClientResources );

        [OperationContract]
        ModuleResource[] GetClientRemovedResources( AbstractUserContext userContext, String entityId , String typeName );

        [OperationContract]
        void RemoveFromClient( AbstractUserContext userContext, ModuleResource[] resources );
        #endregion
        #region Remove Module
        /// <summary>
        /// RemoveModule and RemoveModuleLocalOnly take the same moduleClientInfoId string, not a
        /// module name.
        /// </summary>
        [OperationContract]
        void RemoveModule( AbstractUserContext userContext, String moduleClientInfoId );

        [OperationContract]
        void RemoveModuleLocalOnly( AbstractUserContext userContext, String moduleClientInfoId );

        #endregion
    }
}
