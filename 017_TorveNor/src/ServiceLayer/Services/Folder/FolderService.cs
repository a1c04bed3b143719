/*
 * Serves folder data to callers that hold a user context: folder lookups, root and child folders
 * for a tree view, a folder's child entities filtered by the account's permissions, and
 * descriptions of any platform entity found by type name. Most methods resolve the account from
 * the context and pass its id, with a folder id, to a stored procedure or field conditions run
 * through folderOrm or headerORM. Tree children are cached in childrenForId under a key made of
 * account id, folder id and portal, and ClearSubFoldersCache resets that entry for the current
 * context. Entity fetching goes through a per-type fetcher registry and can include deleted rows.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.RootNodes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace TorveNor.ServiceLayer.Services.Folder
{

    [LogAfterMethod]
    [AutoRegisterService("FolderService", typeof(IFolderService))]
    public partial class FolderService : BaseEntityService<TorveNor.ServiceLayer.Services.Folder.Folder>, IFolderService
    {
        /// <summary>
        /// Reads entity header rows; GetAllEntities queries it by parent folder and visibility
        /// flags to list a folder's children of any type.
        /// </summary>
        private TorveNor.Data.ORMapper.ORM<TorveNor.Data.ORMapper.EntityHeaderData> headerORM = new ORM<EntityHeaderData>();

        /// <summary>
        /// Stored procedure names passed by name to ExecuteStoredProcedureWithReturn through the
        /// ORM.
        /// </summary>
        public const string SP_GET_ALL_FOLDERS_FOR_ACCOUNT = "GetAllFoldersForAccount";
        public const string SP_GET_ROOT_FOLDERS_FOR_TREE = "GetRootFoldersForTree";
        public const string SP_GET_ROOT_FOLDERS_FOR_ACCOUNT = "GetRootFoldersForAccount";
        public const string SP_GET_SUB_FOLDERS_FOR_ACCOUNT = "GetSubFoldersForAccount";
        public const string SP_GET_SUB_FOLDERS_FOR_TREE = "GetSubFoldersForTree";
        public const string SP_GET_RECENT_FOLDERS = "GetRecentFolders";
        public const string SP_REBUILD_CROSS_REFERENCES = "RebuildCrossReference";
        public const string SP_REBUILD_CROSS_REFERENCES_FOR_FOLDER = "RebuildCrossReferenceForFolder";
        public const string SP_REBUILD_CROSS_REFERENCES_FOR_ACCOUNT = "RebuildCrossReferenceForUser";
        public const string SP_REBUILD_CROSS_REFERENCES_FOR_GROUP = "RebuildCrossReferenceForGroup";
        public const string SP_REBUILD_FOLDER_PARENT = "RebuildFolderParent";
        public const string SP_REBUILD_FOLDER_PARENT_FOR_NEW_FOLDER = "ReviseFolderParentForNewFolder";
        public const string SP_REBUILD_FOLDER_PARENT_FOR_MOVE_FOLDER = "ReviseFolderParentByMoveFolder";
        public const string SP_REBUILD_USE_IN_SECURITY = "RebuildUseInSecurity";
        public const string SP_REBUILD_ACR_FOR_SEC_CHILDREN = "RebuildACRForSecurityChildren";
        public const string SP_REBUILD_USE_IN_SECURITY_FOR_FOLDER = "RebuildUseInSecurityForFolder";
        public const string SP_SET_RECENT_FOLDER = "SetRecentFolder";
        public const string SP_GET_PARENTS_FOR_FOLDER = "GetParentFoldersForFolder";

        /// <summary>
        /// Parameter names for those procedures; subfolder lookups pass the account id as
        /// SP_PARAM_USER_ID_TO_FIND and the parent folder id as SP_PARAM_FOLDER_ID.
        /// </summary>
        public const string SP_PARAM_FOLDER_ID = "folder_id_to_find";
        public const string SP_PARAM_USER_ID = "user_id";
        public const string SP_PARAM_USER_ID_TO_FIND = "user_id_to_find";
        public const string SP_PARAM_GROUP_ID = "group_id";
        public const string SP_PARAM_MAX_ITEMS = "max_items";

        public const string VIEW_GETFOLDERPERMS = "vwGetFolderPerms";

        /// <summary>
        /// Backing value for MAX_SEARCH_RESULT; it stays 0 until set, so the getter falls back to
        /// 500.
        /// </summary>
        private static int maxResults = 0;

        /// <summary>
        /// Static, so one limit is shared by all instances. Values below 10 are ignored by the
        /// getter: setting 5, 0 or a negative number reads back as 500, while setting 25 reads back
        /// as 25.
        /// </summary>
        public static int MAX_SEARCH_RESULT
        {
            get
            {
                if(maxResults >= 10)
                {
                    return maxResults;
                }
                return 500;
            }
            set
            {
                maxResults = value;
            }
        }

        /// <summary>
        /// Matches folders on parent id and behavior type together. A null argument becomes an IS
        /// NULL match instead of an equality, so a null parentFolderId selects folders with no
        /// parent id. KeyFieldConverter is applied to the parent id field only.
        /// </summary>
        public Folder[] GetFoldersByBehaviorType(AbstractUserContext userContext, string parentFolderId, string folderBehaviorTypeName)
        {
            return folderOrm.Fetch(new WhereCondition[] {
                new TorveNor.Data.ORMapper.FieldWhereCondition("entity_folder_id", (parentFolderId == null ? QueryMatchType.IsNull : QueryMatchType.Equals), parentFolderId)
                {
                    FieldConverter = new KeyFieldConverter()
                },
                new TorveNor.Data.ORMapper.FieldWhereCondition("folder_behavior_type", (folderBehaviorTypeName == null ? QueryMatchType.IsNull : QueryMatchType.Equals), folderBehaviorTypeName)
            });
        }

        /// <summary>
        /// Same as GetFolderSummaryByVisibility with hidden entries excluded.
        /// </summary>
        public FolderSummary[] GetFolderSummary(AbstractUserContext userContext, string folderID)
        {
            return this.GetFolderSummaryByVisibility(userContext, folderID, false);
        }

        /// <summary>
        /// Same as GetFolderStateSummaryByVisibility with hidden entries excluded.
        /// </summary>
        public FolderStateSummary[] GetFolderStateSummary(AbstractUserContext userContext, string folderID)
        {
            return this.GetFolderStateSummaryByVisibility(userContext, folderID, false);
        }

        /// <summary>
        /// folderID is checked before userContext, so when both are null the exception names
        /// folderID. A folder that GetByID cannot return raises FolderNotFoundException carrying
        /// the requested id, and any failure inside the folder's own summary is rethrown as a
        /// LoggedException with the original as inner exception.
        /// </summary>
        public FolderSummary[] GetFolderSummaryByVisibility(AbstractUserContext userContext, string folderID, bool includeHidden)
        {
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            log.Debug("getting folder by id = '{0}'", folderID);
            Folder folder = this.GetByID(userContext, folderID);
            if (folder == null)
            {
                throw new FolderNotFoundException()
                {
                    FolderID = folderID
                };
            }


            log.Debug("getting folder '{0}' summary", folderID);
            try
            {
                return folder.GetSummary(includeHidden);
            }
            catch (Exception ex)
            {
                throw new LoggedException(
                    string.Format("error getting Summary from folder '{0}'", folderID),
                    ex);
            }
        }

        /// <summary>
        /// Follows the same checks and wrapping as GetFolderSummaryByVisibility, but asks the
        /// folder for its state summary.
        /// </summary>
        public FolderStateSummary[] GetFolderStateSummaryByVisibility(AbstractUserContext userContext, string folderID, bool includeHidden)
        {
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            log.Debug("getting folder by id = '{0}'", folderID);
            Folder folder = this.GetByID(userContext, folderID);
            if (folder == null)
            {
                throw new FolderNotFoundException()
                {
                    FolderID = folderID
                };
            }


            log.Debug("getting folder '{0}' state summary", folderID);
            try
            {
                return folder.GetStateSummary(includeHidden);
            }
            catch (Exception ex)
            {
                throw new LoggedException(
                    string.Format("error getting State Summary from folder '{0}'", folderID),
                    ex);
            }
        }

        /// <summary>
        /// Checks the account before delegating, so a null account surfaces here as a
        /// LoggedException rather than the ArgumentException GetMyRootFolders would throw.
        /// </summary>
        public Folder[] GetRootFolders(AbstractUserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            log.Debug("getting root folders for account '{0}'", account.AccountID);

            log.Debug("fetching root folders from database");

            return this.GetMyRootFolders(userContext);
        }

        public Folder[] GetMyRootFolders(AbstractUserContext userContext)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            Account account = userContext.GetAccount();

            if (account == null)
            {
                throw new ArgumentException("account is null");
            }

            log.Debug("getting my root folders for account '{0}'", account.AccountID);

            // The account id alone selects the root folders through GetRootFoldersForAccount.
            return GetRootFoldersForAccount(account.AccountID);

        }

        /// <summary>
        /// Gets the account's root folders and root nodes
        /// </summary>
        public FolderForTree[] GetMyRootFoldersForTree(AbstractUserContext userContext)
        {
            // Builds the top level of the tree in a fixed order: root nodes marked above, then
            // normal root folders and in-list root nodes sorted together, then root nodes marked
            // below.
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new ArgumentException("account is null");
            }

            log.Debug("getting account-folders xref for account '{0}'", account.AccountID);


            log.Debug("getting folders");

            //separates root nodes for account into 3 positions relative to root folders
            List<AbstractRootNode> rootNodesAbove = new List<AbstractRootNode>();
            List<AbstractRootNode> rootNodesInList = new List<AbstractRootNode>();
            List<AbstractRootNode> rootNodesBelow = new List<AbstractRootNode>();

            List<FolderForTree> nodes = new List<FolderForTree>();

            // Each enabled root node lands in one of the three lists by its FolderPosition; a node
            // with any other position value is not shown.
            RootNodeFolder[] rootNodes = GetAllEnabledRootNodeFolders(userContext);
            var resultAbove = rootNodes.Where(r => r.FolderPosition == FolderPosition.AboveNormalRootFolders);
            var resultInList = rootNodes.Where(r => r.FolderPosition == FolderPosition.InNormalRootFolders);
            var resultBelow = rootNodes.Where(r => r.FolderPosition == FolderPosition.BelowNormalRootFolders);

            rootNodesAbove.AddRange(resultAbove);
            rootNodesInList.AddRange(resultInList);
            rootNodesBelow.AddRange(resultBelow);

            Folder[] folders = GetRootFoldersForTree(account.AccountID);

            if (folders != null)
            {
                foreach (Folder f in folders.OrderBy(f => f.EntityName))
                {
                    // A folder that is also a root node, in any position, is skipped here so it
                    // appears once, in the root-node form with its override name.
                    if (rootNodes.Any(rn => rn.FolderID == f.FolderID)) { continue; }
                    nodes.Add(new FolderForTree(f));
                }
            }
            if (rootNodesInList.Any())
            {
                FolderForTree[] rootResults = this.GetFolderForTree(rootNodesInList.ToArray());
                if (rootResults != null)
                {
                    nodes.AddRange(rootResults);
                }
            }

            // Entries with a positive FolderOrder come first in ascending order; zero or negative
            // orders are mapped to Int32.MaxValue so they go last, with ties broken by name.
            // Example: A (order 0), B (order 2), C (order 1) becomes C, B, A.
            nodes = nodes.OrderBy(l => l.Folder.FolderOrder > 0 ? l.Folder.FolderOrder : Int32.MaxValue).ThenBy(l => l.Folder.EntityName).ToList();

            //insert or append root nodes for above and below folders
            if (rootNodesAbove.Any())
            {
                FolderForTree[] rootResults = this.GetFolderForTree(rootNodesAbove.ToArray());
                if (rootResults != null)
                {
                    // Above-nodes are inserted only after the sort, so FolderOrder never moves
                    // them; they keep the FolderIndex order GetFolderForTree gave them, and
                    // below-nodes likewise stay at the end.
                    nodes.InsertRange(0, rootResults);
                }
            }
            if (rootNodesBelow.Any())
            {
                FolderForTree[] rootResults = this.GetFolderForTree(rootNodesBelow.ToArray());
                if (rootResults != null)
                {
                    nodes.AddRange(rootResults);
                }
            }
            return nodes.ToArray();
        }

        /// <summary>
        /// Turns root nodes into tree entries in FolderIndex order. The shown name is OverrideName
        /// when non-empty, else EntityName; only a RootNodeFolder supplies a folder id, other node
        /// kinds keep an empty id. A node with no name is logged and dropped.
        /// </summary>
        private FolderForTree[] GetFolderForTree(AbstractRootNode[] rootNodes)
        {
            List<FolderForTree> l = new List<FolderForTree>();
            if (rootNodes != null)
                foreach (AbstractRootNode node in rootNodes.OrderBy(a => a.FolderIndex))
                {
                    string name = node.EntityName;
                    if (!string.IsNullOrEmpty(node.OverrideName))
                    {
                        name = node.OverrideName;
                    }
                    string folderId = string.Empty;

                    if (node is RootNodeFolder)
                    {
                        folderId = (node as RootNodeFolder).FolderID;
                    }
                    if (name == null)
                    {
                        log.Warn("no name on folder " + folderId);
                        continue;
                    }
                    // When the stored folder is found, its HasSubFolders and CanBeExpanded flags
                    // are copied onto the new entry; when the fetch returns null the entry is
                    // still added, with true passed as the second argument.
                    var folder = folderOrm.Fetch(folderId);
                    if (folder != null)
                    {
                        l.Add(new FolderForTree(new Folder(folderId, name, string.Empty), folder.HasSubFolders, folder.CanBeExpanded));
                    }
                    else
                    {
                        l.Add(new FolderForTree(new Folder(folderId, name, string.Empty), true));
                    }
                }
            return l.ToArray();
        }

        /// <summary>
        /// The ids "FavoritesFolder" and "RecentFolder" are handled before any existence or account
        /// check and return the favorites or recent lists. Any other id must exist or
        /// FolderNotFoundException is thrown; the children then come from the stored procedure for
        /// that account and folder.
        /// </summary>
        public Folder[] GetSubFolders(AbstractUserContext userContext, string id)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            if (id == "FavoritesFolder")
            {
                return GetMyFavorites(userContext);
            }
            else if (id == "RecentFolder")
            {
                return GetMyRecentFolders(userContext);
            }
            else if(!folderOrm.Exists(id))
            {
                throw new FolderNotFoundException()
                {
                    FolderID = id
                };
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            log.Debug("getting subfolders for folder '{0}' and account '{1}'", id, account.AccountID);

            return folderOrm.Fetch(new ExecuteStoredProcedureWithReturn(
                SP_GET_SUB_FOLDERS_FOR_ACCOUNT, new ProcedureParam[]
                {
                    new ProcedureParam(SP_PARAM_USER_ID_TO_FIND, account.AccountID),
                    new ProcedureParam(SP_PARAM_FOLDER_ID,id),
               }));
        }

        /// <summary>
        /// Projects GetSubFolders to id and name pairs, so the same special ids and exceptions
        /// apply.
        /// </summary>
        public SubFolderInfo[] GetSubFolderInfo(AbstractUserContext userContext, string folderId)
        {
            return GetSubFolders(userContext, folderId).Select(folder => new SubFolderInfo()
            {
                FolderId = folder.FolderID,
                EntityName = folder.EntityName
            }).ToArray();
        }

        /// <summary>
        /// The key must be built exactly as in GetSubFoldersForTree: account id, a comma, folder
        /// id, then the portal's string form with no separator, e.g. "a1,f9" followed by the portal
        /// text. Writing null makes the next lookup a miss; only the current context's account and
        /// portal entry is reset, other accounts keep their cached children.
        /// </summary>
        internal static void ClearSubFoldersCache(string folderId)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            Account account = userContext.GetAccount();
            childrenForId[account.AccountID + "," + folderId + userContext.StudioPortal.ToString()] = null;
        }

        /// <summary>
        /// Answers from the cache when an entry exists, before the special ids or the existence
        /// check are considered. Otherwise fetches children through the tree procedure, applies
        /// root-node override names, drops folders FolderUtilities rejects for the tree view, and
        /// either caches the list or replaces it with a single search folder when it is too long.
        /// </summary>
        public FolderForTree[] GetSubFoldersForTree(AbstractUserContext userContext, string id)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            // A null value counts as a miss, which is how ClearSubFoldersCache forces a refetch.
            FolderForTree[] cachedResult = childrenForId[account.AccountID + "," + id + userContext.StudioPortal.ToString()];
            if (cachedResult != null)
            {
                return cachedResult;
            }

            // Favorites and recent results return before the cache write below, so they are
            // rebuilt on every call.
            if (id == "FavoritesFolder")
            {
                return GetMyFavoritesForTree(userContext);
            }
            else if (id == "RecentFolder")
            {
                return GetMyRecentFoldersForTree(userContext);
            }
            else if(!folderOrm.Exists(id))
            {
                throw new FolderNotFoundException()
                {
                    FolderID = id
                };
            }

            Folder[] foldersLocal = folderOrm.Fetch(new ExecuteStoredProcedureWithReturn(
               FolderService.SP_GET_SUB_FOLDERS_FOR_TREE,
               new ProcedureParam[]
               {
                    new ProcedureParam(SP_PARAM_USER_ID_TO_FIND, account.AccountID),
                    new ProcedureParam(SP_PARAM_FOLDER_ID,id),
               }));

            RootNodeFolder[] rootNodes = GetAllEnabledRootNodeFolders(userContext);

            List<FolderForTree> results = new List<FolderForTree>();

            foreach (Folder folder in foldersLocal)
            {
                // The first matching root node's override name, when non-empty, replaces the
                // fetched folder's EntityName in place before the visibility check and the cache
                // write.
                if (rootNodes != null && rootNodes.Any(r => r.FolderID == folder.FolderID))
                {
                    string overrideName = rootNodes.Where(f => f.FolderID == folder.FolderID).Select(a => a.OverrideName).FirstOrDefault();
                    if(!String.IsNullOrEmpty(overrideName))
                    {
                        folder.EntityName = overrideName;
                    }
                }
                if (!FolderUtilities.IsVisibleInTreeView(folder)) continue;
                results.Add(new FolderForTree(folder, folder.HasSubFolders));
            }

            // When the visible children exceed the portal's SearchFolderThreshold, one search
            // folder entry is returned instead and nothing is cached; e.g. with a threshold of 50,
            // 51 children yield the search entry and the procedure runs again on the next call.
            if (results.Count > ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.GetSettings().SearchFolderThreshold)
            {
                Folder folder = SearchFoldersFolderBehavior.GetSearchFolder(id);
                FolderForTree tree = new FolderForTree(folder, false);
                FolderForTree[] searchTreeFolder = new FolderForTree[1];
                searchTreeFolder[0] = tree;
                return searchTreeFolder;
            }
            else
            {
                cachedResult = results.ToArray();
                childrenForId[account.AccountID + "," + id + userContext.StudioPortal.ToString()] = cachedResult;
                return cachedResult;
            }
        }

        /// <summary>
        /// A missing folder raises a LoggedException; otherwise the answer comes from
        /// FolderUtilities.ShowFolderInSession.
        /// </summary>
        public bool ShowFolderInSession(AbstractUserContext userContext, string folderId)
        {
            var folder = this.GetByID(userContext, folderId);
            if (folder == null) 
                throw new TorveNor.LoggedException("Folder Not Found");
            return FolderUtilities.ShowFolderInSession(folder);
        }

        /// <summary>
        /// Lists every direct child of the folder, of any type. The CanUse check runs before the
        /// account is read. Hidden and archived rows are filtered in the query unless the account
        /// holds CanSeeHidden or CanSeeArchived on this folder, and administrator-only rows unless
        /// the account is an administrator.
        /// </summary>
        public EntityHeaderData[] GetAllEntities(AbstractUserContext userContext, string id)
        {
            //- make sure the user has 'CanUse' permissions to the folder
            EnsureUserContextPermissions(userContext, id, FolderPermission.CanUse);

            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            log.Debug("fetching all child entities of folder '{0}'", id);
            EntityHeaderData[] result;

            List<WhereCondition> conditions = new List<WhereCondition>();
            conditions.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, id)
            {
                FieldConverter = new KeyFieldConverter()
            });
            if (!FolderPermissionHelper.VerifyAccountPermission(id, account, FolderPermission.CanSeeHidden))
            {
                conditions.Add(new FieldWhereCondition("hidden", QueryMatchType.Equals, false));
            }
            if (!FolderPermissionHelper.VerifyAccountPermission(id, account, FolderPermission.CanSeeArchived))
            {
                conditions.Add(new FieldWhereCondition("archived", QueryMatchType.Equals, false));
            }
            if (!account.IsAdministrator())
            {
                conditions.Add(new FieldWhereCondition("administrator_view_only", QueryMatchType.Equals, false));
            }

            try
            {
                result = this.headerORM.Fetch(conditions.ToArray());
            }
            catch (Exception ex)
            {
                throw new LoggedException(
                    string.Format("error fetching all child entities of folder '{0}'", id),
                    ex);
            }

            // Ids of the subfolders the stored procedure returns for this account; folder-typed
            // children are kept only when listed here.
            var visibleSubFoldersIds = new System.Collections.Generic.HashSet<string>();

            log.Debug("getting visible subfolders ids");
            Array.ForEach(folderOrm.Fetch(new ExecuteStoredProcedureWithReturn(
                SP_GET_SUB_FOLDERS_FOR_ACCOUNT, new ProcedureParam[]
                {
                    new ProcedureParam(SP_PARAM_USER_ID_TO_FIND, account.AccountID),
                    new ProcedureParam(SP_PARAM_FOLDER_ID,id),
                })), f => visibleSubFoldersIds.Add(f.FolderID));

            List<EntityHeaderData> filteredResult = new List<EntityHeaderData>();
            if (result != null)
            {
                // This account id keeps every fetched header without the subfolder filter, though
                // the procedure above has already run.
                if (account.AccountID == "SYSTEM ACCOUNT")
                {
                    filteredResult.AddRange(result);
                }
                else
                {
                    log.Debug("filtering child entities. Removing folders without 'CanView' permission");
                    // A child whose TypeName equals Folder's full name is kept only when its id is
                    // in the set; children of every other type pass unchanged. A null fetch result
                    // yields an empty array.
                    foreach (EntityHeaderData entity in result)
                    {
                        //- if this item is a subfolder
                        if (entity.TypeName == typeof(Folder).FullName)
                        {
                            if (visibleSubFoldersIds.Contains(entity.Id))
                            {
                                filteredResult.Add(entity);
                            }
                            else
                            {
                                log.Debug("user doesn't have 'CanView' permission for folder '{0}'",
                                    entity.Id);
                            }
                        }
                        else
                        {
                            filteredResult.Add(entity);
                        }
                    }
                }
            }

            return filteredResult.ToArray();
        }

        /// <summary>
        /// Resolves the type by full name; a lookup that throws is wrapped in LoggedException, and
        /// an unknown type raises one too. A known type that is not an IPlatformEntity returns null
        /// instead of throwing.
        /// </summary>
        public String GetDescriptionForAnyEntity(AbstractUserContext userContext, string typeName, string entityID)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }
            if (entityID == null)
            {
                throw new ArgumentNullException("entityID");
            }

            // parse the full type and name
            log.Debug(string.Format("looking for type '{0}'", typeName));
            Type targetType;
            try
            {
                targetType = TypeUtilities.FindTypeByFullName(typeName, false);
            }
            catch (Exception ex)
            {
                throw new LoggedException(
                    string.Format("error finding entity type '{0}'", typeName), ex);
            }
            if (targetType == null)
            {
                throw new LoggedException(
                    string.Format("entity type '{0}' was not found", typeName));
            }
            if (!typeof(IPlatformEntity).IsAssignableFrom(targetType))
            {
                return null;
            }

            //- fetch the entity
            object entity = null;
            try
            {
                // The third argument is includeDeleted on the Type overload, so deleted entities
                // are returned here too.
                entity = FetchPlatformEntity(entityID, targetType, true);
            }
            catch (Exception e)
            {
                // A fetch failure gives back a readable message string in place of a description,
                // while a null entity still throws EntityNotFoundException below.
                log.Warn(e, "Error seraching for entity");
                return "Could not fetch entity [" + typeName + "]  " + entityID;
            }

            if (entity == null)
            {
                throw new EntityNotFoundException()
                {
                    EntityID = entityID,
                    EntityTypeName = targetType.FullName
                };
            }
            if (!(entity is IPlatformEntity))
            {
                throw new LoggedException("this object is not an entity object");
            }
            IPlatformEntity platformEntity = (IPlatformEntity)entity;

            log.Debug("getting description of entity '{0}'", entityID);
            string description;
            try
            {
                description = platformEntity.GetEntityDescription();
            }
            catch (Exception ex)
            {
                throw new LoggedException(
                    string.Format("error getting description from entity '{0}'", entityID),
                    ex);
            }

            // The case-insensitive search means "Script" or "SCRIPT" also triggers encoding;
            // descriptions without that word are returned unchanged.
            if (!string.IsNullOrEmpty(description) && description.IndexOf("script", StringComparison.OrdinalIgnoreCase) > -1)
            {
                description = StringUtils.EncodeScriptTags(description);
            }

            return description;
        }

        /// <summary>
        /// Resolves the type like GetDescriptionForAnyEntity, then uses the Type overload. A null
        /// result, which includes a type that is not an IPlatformEntity, throws a LoggedException
        /// naming id and type when errorIfNotFound is true and is returned as null otherwise.
        /// </summary>
        public static IPlatformEntity FetchPlatformEntity(string entityId, string typeName, bool errorIfNotFound = true, bool includeDeleted = false)
        {
            // parse the full type and name
            log.Debug(string.Format("looking for type '{0}'", typeName));
            Type targetType;
            try
            {
                targetType = TypeUtilities.FindTypeByFullName(typeName, false);
            }
            catch (Exception ex)
            {
                throw new LoggedException(
                    string.Format("error finding entity type '{0}'", typeName), ex);
            }
            if (targetType == null)
            {
                throw new LoggedException(
                    string.Format("entity type '{0}' was not found", typeName));
            }

            IPlatformEntity entity = FetchPlatformEntity(entityId, targetType, includeDeleted);
            if (entity == null & errorIfNotFound) { throw new LoggedException("Error fetching entity by Id: '" + entityId + "' and type '" + typeName + "'"); }
            return entity;
        }

        /// <summary>
        /// Returns null for types outside IPlatformEntity, and throws when the registry has no
        /// fetcher for the type. With includeDeleted set and an ORM fetcher, a new
        /// ORMPlatformEntityFetcher with IncludeDeleted enabled is used for this call, leaving the
        /// registry's instance as it is; other fetcher kinds ignore includeDeleted here.
        /// </summary>
        public static IPlatformEntity FetchPlatformEntity(string entityID, Type t, bool includeDeleted = false)
        {
            if (!typeof(IPlatformEntity).IsAssignableFrom(t))
            {
                return null;
            }

            IPlatformEntityFetcher fetcher = PlatformEntityFetcher.Instance.GetObject(t);

            if (fetcher == null)
            {
                throw new LoggedException("Could not find entity fetcher for " + t.Name);
            }
            if(fetcher is ORMPlatformEntityFetcher)
            {
                if(includeDeleted)
                {
                    fetcher = new ORMPlatformEntityFetcher() { IncludeDeleted = true };
                }
            }
            return fetcher.GetPlatformEntity(entityID, t);
        }
    }

}
