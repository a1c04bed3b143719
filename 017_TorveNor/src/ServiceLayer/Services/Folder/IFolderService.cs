/*
 * Declares the folder service as a WCF contract: an interface marked with ServiceContractAttribute
 * that extends the shared IBaseEntityService<Folder> contract and adds folder-specific operations.
 * Every member takes an AbstractUserContext as its first argument, so each call carries the
 * caller's context together with folder IDs, paths, account or group IDs, or entity type-and-ID
 * pairs. The operations cover navigation and lookup, permission queries and changes, entity search
 * and actions, recent and favorite folders, default and history folders, and folder deletion and
 * moves. The interface holds no state and enforces no call order; both belong to the class that
 * implements it.
 */
using System;
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.RootNodes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// ServiceContractAttribute makes this interface a WCF contract. A member becomes a callable
    /// remote operation only if it also carries OperationContract. A member without that attribute
    /// still has to be implemented, but it is not part of what a WCF client can invoke.
    /// </summary>
    [ServiceContractAttribute]
    public interface IFolderService : IBaseEntityService<Folder>
    {
        /// <summary>
        /// The plain summary operations take only a folder ID. The ByVisibility variants further
        /// down take the same ID plus an explicit includeHidden flag. Each pair returns the same
        /// element type, so callers choose between them by whether they need to control visibility.
        /// </summary>
        [OperationContract]
        FolderSummary[] GetFolderSummary(AbstractUserContext userContext, string folderID);

        [OperationContract]
        FolderStateSummary[] GetFolderStateSummary(AbstractUserContext userContext, string folderID);

        [OperationContract]
        FolderSummary[] GetFolderSummaryByVisibility(AbstractUserContext userContext, string folderID, bool includeHidden);

        [OperationContract]
        FolderStateSummary[] GetFolderStateSummaryByVisibility(AbstractUserContext userContext, string folderID, bool includeHidden);

        /// <summary>
        /// MethodCompressReply is attached per member alongside OperationContract and appears on
        /// only some operations. When adding an operation, decide on it separately rather than
        /// copying a neighbour's attributes without checking.
        /// </summary>
        [OperationContract, MethodCompressReply]
        Folder[] GetAllMyFolders(AbstractUserContext userContext);

        /// <summary>
        /// GetAllMyFolders has no account parameter, so the account it concerns can only come from
        /// userContext or from service-side data. This overload takes the account ID explicitly
        /// instead.
        /// </summary>
        [OperationContract, MethodCompressReply]
        Folder[] GetAllFoldersByAccountId(AbstractUserContext userContext, string accountId);

        [OperationContract, MethodCompressReply]
        Folder[] GetRootFolders(AbstractUserContext userContext);

        [OperationContract, MethodCompressReply]
        Folder[] GetMyRootFolders(AbstractUserContext userContext);

        /// <summary>
        /// The ForTree variants return FolderForTree rather than Folder. The tree and non-tree
        /// forms of an operation therefore differ in result type, not in their parameters.
        /// </summary>
        [OperationContract, MethodCompressReply]
        FolderForTree[] GetMyRootFoldersForTree(AbstractUserContext userContext);

        [OperationContract, MethodCompressReply]
        Folder[] GetSubFolders(AbstractUserContext userContext, string id);

        /// <summary>
        /// The match is controlled by QueryMatchType, and the search is scoped by rootfolderId.
        /// SearchForSameFolderBehaviorType takes the same text and match type but scopes by a
        /// behavior type name instead of a root folder.
        /// </summary>
        [OperationContract, MethodCompressReply]
        Folder[] SearchSubFolders(AbstractUserContext userContext, string searchFor, string rootfolderId, QueryMatchType matchType);

        [OperationContract, MethodCompressReply]
        Folder[] SearchForSameFolderBehaviorType(AbstractUserContext userContext, string searchFor, string folderBehaviorType, QueryMatchType matchType);

        [OperationContract, MethodCompressReply]
        FolderForTree[] GetSubFoldersForTree(AbstractUserContext userContext, string id);

        /// <summary>
        /// Parent folders are returned as ParentFolderData records rather than full Folder objects,
        /// keyed only by the starting folder ID.
        /// </summary>
        [OperationContract, MethodCompressReply]
        ParentFolderData[] GetParentFolders(AbstractUserContext userContext, string id);

        [OperationContract, MethodCompressReply]
        EntityHeaderData[] GetAllEntities(AbstractUserContext userContext, string id);

        /// <summary>
        /// The AnyEntity operations identify an entity by a type name string plus an entity ID
        /// string, not by a typed reference. The two strings have to belong together for a lookup
        /// to refer to one entity.
        /// </summary>
        [OperationContract]
        string GetDescriptionForAnyEntity(AbstractUserContext userContext,string typeName, string entityID);

        [OperationContract]
        ImageInfo GetImageForAnyEntity(AbstractUserContext userContext, string typeName, string entityID, EntityImageType imageType);

        /// <summary>
        /// Action queries take an EntityActionType array next to the entity identity. The same
        /// array shape recurs in the global, group and search action operations below, so callers
        /// pass a consistent set across these calls.
        /// </summary>
        [OperationContract, MethodCompressReply]
        BaseActionType[] GetActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string typeName, string entityID);
     
        /// <summary>
        /// Works like GetActionsForAnyEntity but adds clientActionId and returns a single
        /// BaseActionType instead of an array.
        /// </summary>
        [OperationContract, MethodCompressReply]
        BaseActionType GetActionByClientActionId(AbstractUserContext userContext, EntityActionType[] actionTypes, string typeName, string entityID, string clientActionId);

        /// <summary>
        /// Group actions are requested for several entities at once, each given as an
        /// EntityTypeAndId, and the result is one GroupAction array for the whole set.
        /// </summary>
        [OperationContract, MethodCompressReply]
        GroupAction[] GetGroupActionsForEntities(AbstractUserContext userContext, EntityActionType[] actionTypes, EntityTypeAndId[] entities);

        [OperationContract, MethodCompressReply]
        BaseActionType[] GetGlobalActions(AbstractUserContext userContext, EntityActionType[] actionTypes);

        [OperationContract, MethodCompressReply]
        ActionHeader[] GetGlobalActionHeaders(AbstractUserContext userContext, EntityActionType[] actionTypes);

        /// <summary>
        /// AddSubFolder links two folders that are both named by existing IDs. CreateSubFolder, by
        /// contrast, takes a name and a behavior type and returns a string.
        /// </summary>
        [OperationContract]
        void AddSubFolder(AbstractUserContext userContext, string parentFolderId, string subFolderId);

        [OperationContract]
        Folder GetFolderByParentIDAndName(AbstractUserContext userContext, string parentFolderId, string folderName);

        /// <summary>
        /// The Exists form answers with a bool for the same parent-and-name pair that
        /// GetFolderByParentIDAndName resolves to a Folder.
        /// </summary>
        [OperationContract]
        bool ExistsFolderByParentIDAndName(AbstractUserContext userContext, string parentFolderId, string folderName);

        [OperationContract]
        Folder GetRootFolderByName(AbstractUserContext userContext, string folderName);

        /// <summary>
        /// Path-based lookups take one folderPath string. The IfHaveAccess and
        /// VerifyFolderPathExistsAndHaveAccess forms fold an access check into the same call,
        /// returning a Folder or a bool respectively.
        /// </summary>
        [OperationContract]
        Folder GetFolderByPath(AbstractUserContext userContext, string folderPath);

        [OperationContract]
        FolderForTree GetFolderForTreeByPath(AbstractUserContext userContext, string folderPath);

        [OperationContract]
        FolderForTree GetFolderForTreeById(AbstractUserContext userContext, string folderId);

        [OperationContract]
        Folder GetFolderByPathIfHaveAccess(AbstractUserContext userContext, string folderPath);

        [OperationContract]
        bool VerifyFolderPathExistsAndHaveAccess(AbstractUserContext userContext, string folderPath);

        /// <summary>
        /// Checks one FolderPermission value for the caller on a folder given by ID. There is no
        /// account parameter, so the caller is taken from userContext.
        /// </summary>
        [OperationContract]
        bool VerifyIHavePermissionToFolder(AbstractUserContext userContext, string folderId, FolderPermission permission);

        /// <summary>
        /// Returns SubFolderData records for a path string, unlike GetFolderByPath, which returns a
        /// single Folder.
        /// </summary>
        [OperationContract, MethodCompressReply]
        SubFolderData[] GetFoldersByPath(AbstractUserContext userContext, string path);

        /// <summary>
        /// Both create operations take a caller-supplied folderId and a behavior type name and
        /// return a string. The sub-folder form adds a parentFolderId.
        /// </summary>
        [OperationContract]
        string CreateRootFolder(AbstractUserContext userContext, string folderId, string name, string folderBehaviorType);

        [OperationContract]
        string CreateSubFolder(AbstractUserContext userContext, string folderId, string name, string folderBehaviorType, string parentFolderId);

        /// <summary>
        /// Permission changes come in Add, Revoke and Set forms, each with an account and a group
        /// version. Add and Set take a FolderPermission value, while Revoke takes only the folder
        /// and the principal.
        /// </summary>
        [OperationContract]
        void AddAccountPermission(AbstractUserContext userContext, string folderId, string accountId, FolderPermission permissionType);

        [OperationContract]
        void AddGroupPermission(AbstractUserContext userContext, string folderId, string groupId, FolderPermission permissionType);

        [OperationContract]
        void RevokeAccountPermission(AbstractUserContext userContext, string folderId, string accountId);

        [OperationContract]
        void RevokeGroupPermission(AbstractUserContext userContext, string folderId, string groupId);

        [OperationContract]
        void SetAccountPermission(AbstractUserContext userContext, string folderId, string accountId, FolderPermission permissionType);

        [OperationContract]
        void SetGroupPermission(AbstractUserContext userContext, string folderId, string groupId, FolderPermission permissionType);

        /// <summary>
        /// Permission reads come in direct and Effective forms for accounts and groups. The My form
        /// omits the account ID and relies on userContext.
        /// </summary>
        [OperationContract]
        FolderPermission GetAccountPermission(AbstractUserContext userContext, string folderId, string accountId);

        [OperationContract]
        FolderPermission GetAccountEffectivePermission(AbstractUserContext userContext, string folderId, string accountId);

        [OperationContract]
        FolderPermission GetMyAccountEffectivePermission(AbstractUserContext userContext, string folderId);

        [OperationContract]
        FolderPermission GetGroupPermission(AbstractUserContext userContext, string folderId, string groupId);

        [OperationContract]
        FolderPermission GetGroupEffectivePermission(AbstractUserContext userContext, string folderId, string groupId);

        /// <summary>
        /// User and group listings come in pairs: one returns full Account or Group objects and the
        /// other returns only their ID strings. Some forms filter by a FolderPermission value and
        /// some do not, and the Effective forms are distinct operations from the plain ones.
        /// </summary>
        [OperationContract]
        Account[] GetAllUsersWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission);


        [OperationContract]
        string[] GetAllUsersIDsWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission);

        [OperationContract]
        Account[] GetAllEffectiveUsersWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission);

        [OperationContract]
        string[] GetAllEffectiveUsersIDsWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission);

        [OperationContract]
        Account[] GetAllEffectiveUsers(AbstractUserContext userContext, string folderId);

        [OperationContract]
        string[] GetAllEffectiveUsersIDs(AbstractUserContext userContext, string folderId);

        [OperationContract]
        Group[] GetAllGroupsWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission);


        [OperationContract]
        string[] GetAllGroupsIDsWithAccess(AbstractUserContext userContext, string folderId, FolderPermission permission);

        [OperationContract]
        Group[] GetAllGroups(AbstractUserContext userContext, string folderId);


        [OperationContract]
        string[] GetAllGroupsIDs(AbstractUserContext userContext, string folderId);


        [OperationContract]
        Account[] GetAllUsers(AbstractUserContext userContext, string folderId);


        [OperationContract]
        string[] GetAllUsersIDs(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Takes only userContext and returns DataPair entries from the ContextData namespace. The
        /// type is fully qualified here rather than imported with a using directive.
        /// </summary>
        [OperationContract]
        TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetAllFolderPermissions(AbstractUserContext userContext);
            

        /// <summary>
        /// From here to GetAllUsersIDsByPath the operations mirror the ID-based permission reads
        /// and listings, but address the folder by a path string. A change to one family's
        /// signature has a matching member in the other.
        /// </summary>
        [OperationContract]
        FolderPermission GetAccountPermissionByPath(AbstractUserContext userContext, string path, string accountId);

        [OperationContract]
        FolderPermission GetAccountEffectivePermissionByPath(AbstractUserContext userContext, string path, string accountId);
       
        [OperationContract]
        FolderPermission GetGroupPermissionByPath(AbstractUserContext userContext, string path, string groupId);

        [OperationContract]
        FolderPermission GetGroupEffectivePermissionByPath(AbstractUserContext userContext, string path, string groupId);
   
        [OperationContract]
        Account[] GetAllUsersWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission);

        [OperationContract]
        string[] GetAllUsersIDsWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission);

        [OperationContract]
        Account[] GetAllEffectiveUsersWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission);

        [OperationContract]
        string[] GetAllEffectiveUsersIDsWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission);

        [OperationContract]
        Account[] GetAllEffectiveUsersByPath(AbstractUserContext userContext, string path);

        [OperationContract]
        string[] GetAllEffectiveUsersIDsByPath(AbstractUserContext userContext, string path);

        [OperationContract]
        Group[] GetAllGroupsWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission);

        [OperationContract]
        string[] GetAllGroupsIDsWithAccessByPath(AbstractUserContext userContext, string path, FolderPermission permission);
        
        [OperationContract]
        Group[] GetAllGroupsByPath(AbstractUserContext userContext, string path);

        [OperationContract]
        string[] GetAllGroupsIDsByPath(AbstractUserContext userContext, string path);

        [OperationContract]
        Account[] GetAllUsersByPath(AbstractUserContext userContext, string path);

        [OperationContract]
        string[] GetAllUsersIDsByPath(AbstractUserContext userContext, string path);

        /// <summary>
        /// SearchEntities combines free text, entity types, visibility and description flags,
        /// creation and update date bounds, ownership flags, tags, a root folder and a folder
        /// search type. The nullable DateTime and FolderSearchType parameters let a caller leave
        /// those criteria unset without choosing a sentinel value.
        /// </summary>
        [OperationContract, MethodCompressReply]
        EntityHeaderData[] SearchEntities(AbstractUserContext userContext, String textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType);

        /// <summary>
        /// Takes the same criteria as SearchEntities, in the same order, plus two trailing int
        /// parameters, desiredResultCount and startFrom. It returns PlatformEntityData instead of
        /// EntityHeaderData.
        /// </summary>
        [OperationContract, MethodCompressReply]
        PlatformEntityData[] SearchPlatformEntity(AbstractUserContext userContext, String textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType, int desiredResultCount, int startFrom);
        
        /// <summary>
        /// Maps a SystemFolder value to a folder ID string.
        /// </summary>
        [OperationContract]
        string GetSystemFolderID(AbstractUserContext userContext, SystemFolder systemFolder);

        /// <summary>
        /// Returns a single aggregated FolderViewData for a folder, using the same EntityActionType
        /// array as the action queries.
        /// </summary>
        [OperationContract, MethodCompressReply]
        FolderViewData GetFolderViewData(AbstractUserContext userContext, string folderID, EntityActionType[] actionTypes);

        /// <summary>
        /// SetDefaultPage has no OperationContract, so WCF does not expose it to remote clients,
        /// though implementers must still provide it.
        /// </summary>
        void SetDefaultPage(AbstractUserContext userContext, string folderId, string pageName);

        /// <summary>
        /// Like SetDefaultPage, SetFolderBehavior lacks OperationContract and is therefore outside
        /// the remotely callable contract.
        /// </summary>
        void SetFolderBehavior(AbstractUserContext userContext, string folderId, string folderBehaviorTypeName);

        [OperationContract]
        EntityHeaderData GetEntityByID(AbstractUserContext userContext, string entityID);

        /// <summary>
        /// Accepts an array of entity IDs in one call, unlike GetEntityByID, which takes a single
        /// ID.
        /// </summary>
        [OperationContract, MethodCompressReply]
        EntityHeaderData[] GetEntitiesEnsuringPermission(AbstractUserContext userContext, string[] entityID);

        /// <summary>
        /// Both folder entity queries take a desiredCount int and return an EntitySearchReturn. The
        /// element registration form adds an ElementType array.
        /// </summary>
        [OperationContract, MethodCompressReply]
        EntitySearchReturn GetEntitiesForFolder(AbstractUserContext userContext, string folderid, EntityTypeInfo[] typeNames, int desiredCount);

        [OperationContract, MethodCompressReply]
        EntitySearchReturn GetElementRegistrationEntitiesForFolder(AbstractUserContext userContext, string folderid, EntityTypeInfo[] types, ElementType[] elementTypes, int desiredCount);

        /// <summary>
        /// Returns entities typed as the IORMEntity interface from the ORMapper namespace, selected
        /// by a type name string.
        /// </summary>
        [OperationContract]
        IORMEntity[] GetTypeEntities(AbstractUserContext userContext, string typeName);

        [OperationContract]
        bool HasSubFoldersInTree(AbstractUserContext userContext, string folderId);

        [OperationContract]
        BaseActionType GetActionByUniqueName(AbstractUserContext userContext, string actionUniqueName);
        
        /// <summary>
        /// Recent and favorite folders are read without a folder or account argument, so they
        /// depend only on userContext. Each comes in a Folder form and a FolderForTree form.
        /// </summary>
        [OperationContract, MethodCompressReply]
        Folder[] GetMyRecentFolders(AbstractUserContext userContext);

        [OperationContract, MethodCompressReply]
        FolderForTree[] GetMyRecentFoldersForTree(AbstractUserContext userContext);

        /// <summary>
        /// Favorites are changed one folder ID at a time. FolderInFavorites reports membership for
        /// a single ID.
        /// </summary>
        [OperationContract]
        void AddFolderToFavorites(AbstractUserContext userContext, string folderId);

        [OperationContract]
        void RemoveFolderFromFavorites(AbstractUserContext userContext, string folderId);

        [OperationContract]
        bool FolderInFavorites(AbstractUserContext userContext, string folderId);

        [OperationContract, MethodCompressReply]
        Folder[] GetMyFavorites(AbstractUserContext userContext);

        [OperationContract, MethodCompressReply]
        FolderForTree[] GetMyFavoritesForTree(AbstractUserContext userContext);

        [OperationContract, MethodCompressReply]
        FolderForTree[] GetFoldersForTreeForMobile(AbstractUserContext userContext);

        /// <summary>
        /// Favorite entities are narrowed by an EntityTypeInfo array and a filterNames string
        /// array.
        /// </summary>
        [OperationContract, MethodCompressReply]
        FavoriteReturn[] GetMyFavoriteEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames);

        /// <summary>
        /// These two operations return only a bool, so callers can test for emptiness without
        /// fetching the lists themselves.
        /// </summary>
        [OperationContract]
        bool RecentIsEmpty(AbstractUserContext userContext);

        [OperationContract]
        bool FavoritesIsEmpty(AbstractUserContext userContext);

        /// <summary>
        /// Moves an entity given by type name and ID into a folder, the same type-and-ID identity
        /// the AnyEntity operations use.
        /// </summary>
        [OperationContract]
        void MoveToFolder(AbstractUserContext userContext, string entityTypeName, string entityId, string folderId);

        /// <summary>
        /// Permission inheritance is switched per folder by two separate operations rather than one
        /// operation with a flag.
        /// </summary>
        [OperationContract]
        void EnablePermissionInheritance(AbstractUserContext userContext, string folderId);

        [OperationContract]
        void DisablePermissionInheritance(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Default folder view data is available for a named account or, through the My form, for
        /// the caller. Both take the EntityActionType array used elsewhere.
        /// </summary>
        [OperationContract]
        FolderViewData GetDefaultFolderViewDataForAccount(AbstractUserContext userContext, string accountId, EntityActionType[] actionTypes);
        [OperationContract]
        FolderViewData GetMyDefaultFolderViewData(AbstractUserContext userContext, EntityActionType[] actionTypes);

        /// <summary>
        /// Default folder IDs and home folder IDs are separate lookups, each with an account form
        /// and a caller form.
        /// </summary>
        [OperationContract]
        string GetDefaultFolderIDForAccount(AbstractUserContext userContext, string accountId);
        [OperationContract]
        string GetMyDefaultFolderID(AbstractUserContext userContext);

        [OperationContract]
        string GetHomeFolderIDForAccount(AbstractUserContext userContext, string accountId);
        [OperationContract]
        string GetMyHomeFolderID(AbstractUserContext userContext);

        /// <summary>
        /// Default folders can be set for the caller, an account, a group or the portal. The clear
        /// operations below cover the caller, a group and an account.
        /// </summary>
        [OperationContract]
        void SetMyDefaultFolder(AbstractUserContext userContext, string folderId);

        [OperationContract]
        void SetAccountDefaultFolder(AbstractUserContext userContext, string accountId, string folderId);
        [OperationContract]
        void SetGroupDefaultFolder(AbstractUserContext userContext, string groupId, string folderId);
        [OperationContract]
        void SetPortalDefaultFolder(AbstractUserContext userContext, string folderId);

        [OperationContract]
        void ClearMyDefaultFolder(AbstractUserContext userContext);

        [OperationContract]
        void ClearGroupDefaultFolder(AbstractUserContext userContext, string groupId);

        [OperationContract]
        void ClearAccountDefaultFolder(AbstractUserContext userContext, string accountId);

        /// <summary>
        /// Updates name and description together in one call.
        /// </summary>
        [OperationContract]
        void SetNameAndDescription(AbstractUserContext userContext, string folderId, string name, string description);

        /// <summary>
        /// Action search takes an array of search strings and an ActionSearchType alongside the
        /// entity type name, ID and action types.
        /// </summary>
        [OperationContract, MethodCompressReply]
        BaseActionType[] SearchForActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string typeName, string entityID, string[] searchActionText, ActionSearchType searchType);

        /// <summary>
        /// Returns description and actions in one EntityDescriptionAndActions result. It combines
        /// GetDescriptionForAnyEntity and GetActionsForAnyEntity for the same type name and ID.
        /// </summary>
        [OperationContract, MethodCompressReply]
        EntityDescriptionAndActions GetDescriptionAndActionsForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string typeName, string entityID);

        [OperationContract]
        string GetFolderUrl(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// History folders are keyed by entity ID plus type name. HasHistoryFolder tests for one,
        /// and the Create forms return a string.
        /// </summary>
        [OperationContract]
        string GetHistoryFolderId(AbstractUserContext userContext, string entityId, string entityTypeName);

        [OperationContract]
        bool HasHistoryFolder(AbstractUserContext userContext, string entityId, string entityTypeName);

        [OperationContract]
        string CreateHistoryFolder(AbstractUserContext userContext, string entityId, string entityTypeName, string folderBehaviorType);

        [OperationContract]
        string CreateDefaultHistoryFolder(AbstractUserContext userContext, string entityId, string entityTypeName);

        /// <summary>
        /// Unlike CreateHistoryFolder, this form also receives the history folder ID from the
        /// caller.
        /// </summary>
        [OperationContract]
        string CreateHistoryFolderWithId(AbstractUserContext userContext, string entityId, string historyFolderId, string entityTypeName, string folderBehaviorType);

        /// <summary>
        /// Lists folders of one behavior type name under a given parent folder.
        /// </summary>
        [OperationContract, MethodCompressReply]
        Folder[] GetFoldersByBehaviorType(AbstractUserContext userContext, string parentFolderId, string folderBehaviorTypeName);

        /// <summary>
        /// Create-folder actions exist for the root level and for a given folder. Both take the
        /// EntityActionType array.
        /// </summary>
        [OperationContract]
        BaseActionType[] GetCreateRootFolderActions(AbstractUserContext userContext, EntityActionType[] actionTypes);

        [OperationContract]
        BaseActionType[] GetCreateSubFolderActions(AbstractUserContext userContext, EntityActionType[] actionTypes, string folderId);

        /// <summary>
        /// Commits DataPair entries for one folder, the same DataPair type GetAllFolderPermissions
        /// returns.
        /// </summary>
        [OperationContract]
        void CommitAdditionalFolderData(AbstractUserContext userContext, string folderId, ContextData.DataPair[] data);

        /// <summary>
        /// GetTaggedEntities takes a tag name, while SearchTaggedEntities takes a tag search
        /// string.
        /// </summary>
        [OperationContract, MethodCompressReply]
        EntityHeaderData[] GetTaggedEntities(AbstractUserContext userContext, string tagName);

        [OperationContract, MethodCompressReply]
        EntityHeaderData[] SearchTaggedEntities(AbstractUserContext userContext, string tagToSearch);

        /// <summary>
        /// Deletion comes in four forms: with a preserveSubFolders flag, with content, content
        /// only, and with child folders moved to another parent.
        /// </summary>
        [OperationContract]
        void DeleteFolder(AbstractUserContext userContext, string folderID, bool preserveSubFolders);

        [OperationContract]
        void DeleteFolderWithContent(AbstractUserContext userContext, string folderID);

        [OperationContract]
        void DeleteFolderContent(AbstractUserContext userContext, string folderID);

        [OperationContract]
        void DeleteFolderMoveChildFoldersToNewFolder(AbstractUserContext userContext, string folderID, string newParentFolderID );

        /// <summary>
        /// Returns a bool for a name under a parent, with isRootFolder passed in alongside the
        /// parent ID.
        /// </summary>
        [OperationContract]
        bool EnsureFolderName(AbstractUserContext userContext, string parentFolderId, string name, bool isRootFolder);

        [OperationContract]
        void MoveAsRootFolder(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Folder state is set as a string per folder and read as a string by process ID.
        /// </summary>
        [OperationContract]
        void SetFolderState(AbstractUserContext userContext, string folderId, string state);

        [OperationContract]
        string GetFolderStateByProcessId(AbstractUserContext userContext, string processId);

        [OperationContract]
        FolderEntitySummaryData[] GetFolderEntitySummaries(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Root node folders can be added from a folder ID and an enabled flag or from a whole
        /// RootNodeFolder object. They are read back one at a time by folder ID or all at once as
        /// the enabled set.
        /// </summary>
        [OperationContract]
        void AddRootNodeFolder(AbstractUserContext userContext, string folderID, bool isEnabled);

        [OperationContract]
        void AddRootNodeFolderObject(AbstractUserContext userContext, RootNodeFolder rootNodeFolder);

        [OperationContract]
        RootNodeFolder GetRootNodeByFolderId(AbstractUserContext userContext, string folderID);
        [OperationContract, MethodCompressReply]
        RootNodeFolder[] GetAllEnabledRootNodeFolders(AbstractUserContext userContext);

        /// <summary>
        /// Returns SubFolderInfo records, a different shape from the Folder and FolderForTree
        /// sub-folder results above.
        /// </summary>
        [OperationContract, MethodCompressReply]
        SubFolderInfo[] GetSubFolderInfo(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Resolves a folder ID to a path string, the inverse direction of the ByPath lookups.
        /// </summary>
        [OperationContract]
        string GetFolderPath(AbstractUserContext userContext, string folderId);

        [OperationContract]
        string GetFolderBehaviorEntityDescription(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// The filter operations take a filterNames string array. They return EntityHeaderData for
        /// entities and FolderForTree for root folders and sub-folders.
        /// </summary>
        [OperationContract]
        EntityHeaderData[] SearchEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string textToSearch, string[] filterNames);

        [OperationContract]
        EntityHeaderData[] GetEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filterNames);

        [OperationContract]
        FolderForTree[] GetRootFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames);

        [OperationContract]
        FolderForTree[] GetSubFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filterNames);

        /// <summary>
        /// Tests one entity ID against the named filters and returns a bool.
        /// </summary>
        [OperationContract]
        bool FilterEntity(AbstractUserContext userContext, string entityId, string[] filterNames);

        /// <summary>
        /// Resolves one GroupAction for a set of entities from a SpecifiedGroupAction value, in
        /// contrast to GetGroupActionsForEntities, which returns an array.
        /// </summary>
        [OperationContract]
        GroupAction GetActionBySpecifiedGroupAction(AbstractUserContext userContext, EntityActionType[] actionTypes, EntityTypeAndId[] entities, SpecifiedGroupAction specifiedGroupAction);

        [OperationContract]
        FolderState[] GetFolderStates(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Returns a bool per folder ID based on userContext.
        /// </summary>
        [OperationContract]
        bool ShowFolderInSession(AbstractUserContext userContext, string folderId);

        [OperationContract]
        FolderLookAndFeelContext GetLookAndFeel(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// A mobile counterpart of GetFolderForTreeById with the same parameters and result type.
        /// </summary>
        [OperationContract]
        FolderForTree GetFolderForTreeByIdForMobile(AbstractUserContext userContext, string folderId);
    }
}
