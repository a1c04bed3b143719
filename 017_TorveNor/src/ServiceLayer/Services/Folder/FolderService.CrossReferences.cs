/*
 * Runs folder-related database maintenance and queries: stored procedures that rebuild account and
 * group cross references and child folder paths, fetches of root folders for an account or a tree
 * view, a count-then-fetch listing of the entities in one folder, permission cross-reference
 * lookups, and service initialization. The two cross-reference rebuilds empty the shared
 * AccountFolderXRefCache after their stored procedure runs. GetAccountFolderXRef fills that same
 * cache, so it recalculates permissions the next time an account asks. GetEntitiesForFolder checks
 * its arguments, folder existence and CanUse permission before it builds one select that serves
 * both the count and the limited fetch. Initialize is guarded by the isInit flag, so only a call
 * made while the flag is unset does the registrations and root node checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;

using TorveNor.Data;
using static TorveNor.Data.Caching.LocalCaches;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.RootNodes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Data.Utilities;

using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.DataForm;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Service.StepFactories;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>The main service for folders.</summary>
    public partial class FolderService : BaseEntityService<Folder>, IFolderService
    {
        #region Public methods

        #region RebuildCrossReferencesForAccount

        /// <summary>
        /// Rebuilds the cross references for the given account/user/group
        /// </summary>
        /// <param name="accountId">The account id to rebuild</param>
        public static void RebuildCrossReferencesForAccount(string accountId)
        {
            // Only null is rejected here; an empty string is passed on to the stored procedure
            // unchanged.
            if (accountId == null)
            {
                throw new ArgumentNullException("accountId");
            }
            log.Debug("rebuild cross references for account '{0}'", accountId);
            // A new DynamicORM is created for each call, and the procedure is run as an update
            // with no result set.
            DynamicORM d = new DynamicORM();
            d.RunUpdateQuery(new ExecuteStoredProcedureNoReturn(SP_REBUILD_CROSS_REFERENCES_FOR_ACCOUNT, new ProcedureParam(SP_PARAM_USER_ID, accountId, typeof(string))));
            // The whole cache is dropped, not just this account's entries. Clearing after the
            // procedure, not before, also discards any entry cached while the rebuild was running.
            AccountFolderXRefCache.RemoveAll();
        }
        #endregion

        #region RebuildCrossReferencesForGroup
        /// <summary>
        /// Rebuilds the XRefs for the given group.  Any users in that group will recalculate their security for the folder when they next access it.
        /// </summary>
        /// <param name="groupId">The ID of the group to rebuild</param>
        public static void RebuildCrossReferencesForGroup(string groupId)
        {
            if (groupId == null)
            {
                throw new ArgumentNullException("groupId");
            }
            log.Debug("rebuild cross references for group '{0}'", groupId);
            DynamicORM d = new DynamicORM();
            d.RunUpdateQuery(new ExecuteStoredProcedureNoReturn(SP_REBUILD_CROSS_REFERENCES_FOR_GROUP, new ProcedureParam(SP_PARAM_GROUP_ID, groupId, typeof(string))));
            // Cache keys are built from an account id and a security folder id, never a group id,
            // so a group's members cannot be picked out. The entire cache is emptied so every
            // member recalculates on its next lookup.
            AccountFolderXRefCache.RemoveAll();
        }
        #endregion

        #region RebuildFullPathAndNestingLevelForChildren
        /// <summary>
        /// Rebuilds the full path to the FullPath column in the database
        /// </summary>
        /// <param name="folderId">All folders below this node will have their full path rebuilt</param>
        public static void RebuildFullPathAndNestingLevelForChildren(string folderId)
        {
            if (folderId == null)
            {
                throw new ArgumentNullException("folderId");
            }
            log.Debug("rebuild nesting level for children of folder '{0}'", folderId);
            DynamicORM d = new DynamicORM();
            // The procedure name is a literal here, not a constant. Unlike the two cross-reference
            // rebuilds, neither this method nor RebuildFullPathForChildren clears
            // AccountFolderXRefCache.
            d.RunUpdateQuery(new ExecuteStoredProcedureNoReturn("ReviseChildrenPathAndLevel", new ProcedureParam(SP_PARAM_FOLDER_ID, folderId, typeof(string))));
        }
        #endregion

        #region RebuildFullPathForChildren
        /// <summary>
        /// Rebuilds the full path to the FullPath column in the database
        /// </summary>
        /// <param name="folderId">All folders below this node will have their full path rebuilt</param>
        public static void RebuildFullPathForChildren(string folderId)
        {
            if (folderId == null)
            {
                throw new ArgumentNullException("folderId");
            }
            log.Debug("rebuild full path for children of folder '{0}'", folderId);
            DynamicORM d = new DynamicORM();
            // This follows the same pattern as RebuildFullPathAndNestingLevelForChildren and calls
            // a procedure of the same name as the method.
            d.RunUpdateQuery(new ExecuteStoredProcedureNoReturn("RebuildFullPathForChildren", new ProcedureParam(SP_PARAM_FOLDER_ID, folderId, typeof(string))));
        }
        #endregion

        #region GetRootFoldersForAccount
        /// <summary>
        /// Gets all the top level folders for an account/user/group
        /// </summary>
        /// <param name="accountId">The id of the account whose folders are returned</param>
        /// <returns>an array of all the top level folders for the specified account/user/groupID</returns>
        public static Folder[] GetRootFoldersForAccount(string accountId)
        {
            // There is no null check on accountId here, unlike the rebuild methods, and the value
            // is passed straight through as the procedure parameter.
            return folderOrm.Fetch(new ExecuteStoredProcedureWithReturn(SP_GET_ROOT_FOLDERS_FOR_ACCOUNT, new ProcedureParam(SP_PARAM_USER_ID_TO_FIND, accountId)));
        }
        #endregion

        #region GetRootFoldersForTree
        /// <summary>
        /// Gets the root level folders for a  tree view.  Only gets a list of the folders ignoring entities.
        /// </summary>
        /// <param name="accountId">The account id</param>
        /// <returns>array of all the root folders for the account</returns>
        public static Folder[] GetRootFoldersForTree(string accountId)
        {
            // is_user_portal is the inverse of the current user's StudioPortal flag, so a studio
            // session passes false. This line needs UserContextHolder to have a current context.
            Folder[] returnFolders = folderOrm.Fetch(new ExecuteStoredProcedureWithReturn(SP_GET_ROOT_FOLDERS_FOR_TREE, new ProcedureParam(SP_PARAM_USER_ID_TO_FIND, accountId), new ProcedureParam("is_user_portal", !UserContextHolder.GetCurrent().StudioPortal)));
            // The predicates drop, in order: folders whose behavior type or extension type name is
            // set but cannot be resolved to a type (empty names pass); folders whose behavior
            // returns false from ShowInTreeView (null counts as show); and folders FolderUtilities
            // hides for the session. The sequence is deferred, so these predicates run again for
            // each enumeration below.
            IEnumerable<Folder> filteredFolders = returnFolders
                    .Where(f => string.IsNullOrEmpty(f.FolderBehaviorType) || TypeUtilities.FindTypeByFullName(f.FolderBehaviorType, true) != null)
                    .Where(f => string.IsNullOrEmpty(f.extensionData.MyType) || TypeUtilities.FindTypeByFullName(f.extensionData.MyType, true) != null)
                    .Where(f => !f.GetFolderBehavior().ShowInTreeView().HasValue || f.GetFolderBehavior().ShowInTreeView().Value)
                    .Where(f => FolderUtilities.ShowFolderInSession(f));
            // The surviving IDs are used to drop any folder whose parent also survived, leaving
            // only the top-most ones. Example: A with no parent and B with EntityFolderID A gives
            // just A. C whose parent D was filtered out is kept and becomes a root.
            HashSet<string> folderIdsHash = new HashSet<string>(filteredFolders.Select(f => f.FolderID));
            return filteredFolders
                    .Where(f => string.IsNullOrEmpty(f.EntityFolderID) || !folderIdsHash.Contains(f.EntityFolderID))
                    .ToArray();
        }
        #endregion

        #region GetFolderUrl

        /// <summary>
        /// Gets the full URL to the given folder id.
        /// </summary>
        public string GetFolderUrl(AbstractUserContext userContext, string folderId)
        {
            // The base URL setting is checked before folderId. The userContext parameter is not
            // read anywhere in this method.
            if (string.IsNullOrEmpty(Settings.GetSettings().PortalBaseUrl))
                throw new LoggedException("PortalBaseUrl setting is not set");

            if (string.IsNullOrEmpty(folderId))
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");

            // Leading slashes are trimmed from the relative folder URL before it is passed to
            // PortalHelper.MakePortalUrl.
            return PortalHelper.MakePortalUrl(GetFolderRelativeUrl(folderId).TrimStart('/'), false);
        }
        #endregion

        #region EntitiesForFolder

        /// <summary>
        /// Gets the IDs of the entities directly in a given folder.
        /// </summary>
        /// <param name="userContext">The user context, used for the folder permission check.</param>
        /// <param name="folderid">The id of the folder</param>
        /// <param name="types">A list of <see cref="EntityTypeInfo"/> which indicate which entities are to be returned</param>
        /// <param name="desiredCount">the number of entities to return. 0 or less returns only the count</param>
        /// <returns>list of all the entities returned from the query</returns>
        public EntitySearchReturn GetEntitiesForFolder(AbstractUserContext userContext, string folderid, EntityTypeInfo[] types, int desiredCount)
        {
            // The checks run in this order: context, id, pseudo-folders, existence, types,
            // permission. That order decides which exception a caller sees when more than one
            // argument is bad.
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            if (string.IsNullOrEmpty(folderid))
                throw new ArgumentException("folderid cannot be null nor empty");

            // These two pseudo IDs return before the existence check, so they never raise
            // FolderNotFoundException. They return an EntitySearchReturn left with its defaults.
            if (folderid == "FavoritesFolder" ||
                folderid == "RecentFolder")
            {
                // Can't query this type
                return new EntitySearchReturn();
            }

            // Because existence is checked before types, a missing folder is reported even when
            // types is null.
            if (!folderOrm.Exists(typeof(Folder), folderid, false, false))
            {
                throw new FolderNotFoundException(string.Format("folder '{0}' does not exist", folderid));
            }

            if (types == null)
                throw new ArgumentException("types cannot be null");

            // Do folder permission check
            EnsureUserContextPermissions(userContext, folderid, FolderPermission.CanUse);

            // One select is built here and reused: first for the count, then, with Top and Fields
            // added, for the fetch.
            EntitySearchReturn returnValue = new EntitySearchReturn();

            // All entities are in the entity_header_data view, as well as the extension data for the types
            SimpleSelectStatement select = new SimpleSelectStatement("entity_header_data");
            // The or-set is ANDed with the folder condition. It starts empty and receives one
            // entry per element of types; an empty array adds nothing to it.
            OrWhereSet orWhereSet = new OrWhereSet();
            select.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderid) { FieldConverter = new KeyFieldConverter() }, orWhereSet));

            if (types.Length > 0)
            {
                foreach (EntityTypeInfo typeInfo in types)
                {
                    // A null extension name matches the entity type with any extension; otherwise
                    // both must match. Example: {Form, null} and {Flow, "X"} give entity_folder_id
                    // = id AND (entity_type_name = Form OR (entity_type_name = Flow AND
                    // extension_type_name = X)).
                    if (typeInfo.ExtensionTypeName == null)
                    {
                        orWhereSet.WhereConditions.Add(new FieldWhereCondition("entity_type_name", QueryMatchType.Equals, typeInfo.EntityTypeName));
                    }
                    else
                    {
                        AndWhereSet typeWhereSet = new AndWhereSet();
                        typeWhereSet.WhereConditions.Add(new FieldWhereCondition("entity_type_name", QueryMatchType.Equals, typeInfo.EntityTypeName));
                        typeWhereSet.WhereConditions.Add(new FieldWhereCondition("extension_type_name", QueryMatchType.Equals, typeInfo.ExtensionTypeName));
                        orWhereSet.WhereConditions.Add(typeWhereSet);
                    }
                }
            }

            // This is added before either query runs, so the deleted-row filter from
            // LogicalDeleteHelper applies to both the count and the fetch.
            select.WhereSets.Add(LogicalDeleteHelper.GetDeletedWhere(null));

            // Count the rows first
            log.Debug(
                "running query to count all entities with folderid = '{0}'",
                folderid == null ? "<null>" : folderid
                );
            // The count runs before Top and Fields are set, so it reflects every match rather than
            // the page size.
            returnValue.TotalCountAvailable = folderOrm.RunQueryForCount(select);

            // Fetch the objects to return
            if (desiredCount > 0)
            {
                // Pull limited data
                log.Debug("running query to get all entities with folderid = '{0}'", folderid == null ? "<null>" : folderid);
                // Top caps the rows returned. Example: with 250 matches and desiredCount 10,
                // TotalCountAvailable is 250 and at most 10 identifiers come back. Only
                // entity_name and id are selected for parsing.
                select.Top = desiredCount;
                select.Fields.Add("entity_name");
                select.Fields.Add("id");
                System.Data.DataSet ds = folderOrm.RunQuery(select);
                // A null DataSet becomes an empty array, so EntityIdentifiers is never null on
                // this path.
                if (ds != null)
                {
                    returnValue.EntityIdentifiers = EntityIdentifier.ParseDataSet(ds);
                }
                else
                {
                    returnValue.EntityIdentifiers = new EntityIdentifier[] { }; // no results!
                }
            }
            else
            {
                // When desiredCount is zero or negative, the result carries only the count, with
                // an empty identifier array.
                returnValue.EntityIdentifiers = new EntityIdentifier[] { };
            }

            return returnValue;
        }
        #endregion

        #region Raw Query Methods
        /// <summary>
        /// We must use an oc_view instead of the table_prefix_account_folder table because that table may contain XRefs that are inherited explicitly rather than having
        /// inherit set to true.  
        /// </summary>
        /// <param name="folderId">The folder Id to fetch</param>
        /// <returns>All xref records for the given folder id</returns>
        public static AccountFolderXRef[] GetAccountFolderXRefsForFolder(string folderId)
        {
            // All columns come from the permissions view, and the folder table is joined only to
            // filter. The join keeps view rows whose folder_id equals the security_folder_id of
            // the folder with the requested id. The returned rows therefore belong to the security
            // folder, not necessarily to folderId itself.
            CompositeSelectStatement.TableDefinition viewTableDef = new CompositeSelectStatement.TableDefinition(VIEW_GETFOLDERPERMS);
            viewTableDef.AllFields = true;

            CompositeSelectStatement.TableDefinition tableTableDef = new CompositeSelectStatement.TableDefinition(
                ORMEntityAttribute.Of(typeof(Folder)).GetTableName(typeof(Folder))
                );
            // With AllFields false, the folder table adds no columns to the result.
            tableTableDef.AllFields = false;

            CompositeSelectStatement select = new CompositeSelectStatement(viewTableDef);
            select.JoinList.Add(
                new CompositeSelectStatement.JoinDefinition(
                    CompositeSelectStatement.JoinType.InnerJoin,
                    tableTableDef,
                    new AndWhereSet(
                        new FieldToFieldWhereCondition(
                            tableTableDef.AliasName + ".security_folder_id",
                            viewTableDef.AliasName + ".folder_id",
                            QueryMatchType.Equals
                            ),
                        new FieldWhereCondition(
                            tableTableDef.AliasName + ".folder_id",
                            QueryMatchType.Equals,
                            folderId
                            ) { FieldConverter = new KeyFieldConverter() }
                        )
                    )
                );
            DynamicORM dorm = new DynamicORM();

            // If parsing yields null, an empty array is returned instead.
            return AccountFolderXRef.ParseDataSet(dorm.RunQuery(select)) ?? new AccountFolderXRef[] { };
        }

        /// <summary>
        /// Fetches xrefs from the database according to the given where conditions
        /// </summary>
        /// <param name="conditions">The conditions to filter by</param>
        /// <returns>All xref entries which meet the specified conditions</returns>
        public static AccountFolderXRef[] GetAccountFolderXRefs(WhereCondition[] conditions)
        {
            List<WhereCondition> conditionList = new List<WhereCondition>();
            conditionList.AddRange(conditions ?? (new WhereCondition[] { }));

            DynamicORM dorm = new DynamicORM();
            // The conditions are ANDed together against the permissions view, with an empty field
            // list passed to the statement.
            return AccountFolderXRef.ParseDataSet(dorm.RunQuery(
                new SimpleSelectStatement(
                    VIEW_GETFOLDERPERMS,
                    new AbstractWhereSet[] { new AndWhereSet(conditions) }, new List<string>()
                    )
                    )
                ) ?? new AccountFolderXRef[] { };
        }
        /// <summary>
        /// Get a single xref
        /// </summary>
        /// <param name="accountId">The account to get the xref for</param>
        /// <param name="folder">The folder to get the xref for</param>
        /// <returns>The generated XRef object</returns>
        public static AccountFolderXRef GetAccountFolderXRef(string accountId, Folder folder)
        {
            // The key joins the account id with the folder's SecurityFolderId, so folders sharing
            // a security folder share one entry. Example: F1 and F2 both secured by S; account A
            // caches "A|S" when F1 is asked first. A later request for F2 returns that same
            // object, whose FolderID is F1. A null folder throws when SecurityFolderId is read.
            string key = accountId + "|" + folder.SecurityFolderId;

            AccountFolderXRef era = AccountFolderXRefCache.Get(key);
            if (era != null)
                return era;

            // Permissions are calculated from folder.FolderID, while the cache key uses
            // SecurityFolderId.
            FolderPermission fp = FolderPermissionHelper.DoFolderPermissionCalculation(accountId, folder.FolderID);
            // Each flag is true only when all of its bits are set in fp; for a single-bit flag,
            // that just means it is present.
            AccountFolderXRef retval = new AccountFolderXRef()
            {
                AccountID = accountId,
                FolderID = folder.FolderID,
                CanAdd = (fp & FolderPermission.CanAdd) == FolderPermission.CanAdd,
                CanAdministrate = (fp & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate,
                CanDelete = (fp & FolderPermission.CanDelete) == FolderPermission.CanDelete,
                CanEdit = (fp & FolderPermission.CanEdit) == FolderPermission.CanEdit,
                CanSeeArchived = (fp & FolderPermission.CanSeeArchived) == FolderPermission.CanSeeArchived,
                CanSeeHidden = (fp & FolderPermission.CanSeeHidden) == FolderPermission.CanSeeHidden,
                CanView = (fp & FolderPermission.CanView) == FolderPermission.CanView,
                CanViewBrowsePage = (fp & FolderPermission.CanViewBrowsePage) == FolderPermission.CanViewBrowsePage,
                CanOpen = (fp & FolderPermission.CanOpen) == FolderPermission.CanOpen,
                CanUse = (fp & FolderPermission.CanUse) == FolderPermission.CanUse,
                CustomPermission1 = (fp & FolderPermission.CustomPermission1) == FolderPermission.CustomPermission1,
                CustomPermission2 = (fp & FolderPermission.CustomPermission2) == FolderPermission.CustomPermission2,
                CustomPermission3 = (fp & FolderPermission.CustomPermission3) == FolderPermission.CustomPermission3,
                CustomPermission4 = (fp & FolderPermission.CustomPermission4) == FolderPermission.CustomPermission4,
                CustomPermission5 = (fp & FolderPermission.CustomPermission5) == FolderPermission.CustomPermission5,
                CustomPermission6 = (fp & FolderPermission.CustomPermission6) == FolderPermission.CustomPermission6,
                CustomPermission7 = (fp & FolderPermission.CustomPermission7) == FolderPermission.CustomPermission7,
                CustomPermission8 = (fp & FolderPermission.CustomPermission8) == FolderPermission.CustomPermission8,
                CustomPermission9 = (fp & FolderPermission.CustomPermission9) == FolderPermission.CustomPermission9,
                CustomPermission10 = (fp & FolderPermission.CustomPermission10) == FolderPermission.CustomPermission10,
                CustomPermission11 = (fp & FolderPermission.CustomPermission11) == FolderPermission.CustomPermission11,
                CustomPermission12 = (fp & FolderPermission.CustomPermission12) == FolderPermission.CustomPermission12,
                CustomPermission13 = (fp & FolderPermission.CustomPermission13) == FolderPermission.CustomPermission13,
                CustomPermission14 = (fp & FolderPermission.CustomPermission14) == FolderPermission.CustomPermission14,
                CustomPermission15 = (fp & FolderPermission.CustomPermission15) == FolderPermission.CustomPermission15,
                CustomPermission16 = (fp & FolderPermission.CustomPermission16) == FolderPermission.CustomPermission16,
                CustomPermission17 = (fp & FolderPermission.CustomPermission17) == FolderPermission.CustomPermission17,
                CustomPermission18 = (fp & FolderPermission.CustomPermission18) == FolderPermission.CustomPermission18,
                CustomPermission19 = (fp & FolderPermission.CustomPermission19) == FolderPermission.CustomPermission19,
                CustomPermission20 = (fp & FolderPermission.CustomPermission20) == FolderPermission.CustomPermission20,
            };
            // The entry stays until something empties the cache. Both RebuildCrossReferences
            // methods above do so with RemoveAll.
            AccountFolderXRefCache.Put(key, retval);
            return retval;
        }
        #endregion

        #endregion

        #region Internal methods

        /// <summary>
        /// Initializes the service.
        /// </summary>
        virtual public void Initialize()
        {
            // The flag is set before any work runs. If a later step throws, subsequent calls still
            // return here without retrying.
            if (isInit)
                return;
            isInit = true;
            // The results of these two Exists calls are ignored.
            folderOrm.Exists(typeof(RecentItem), "0", false, false);
            folderOrm.Exists(typeof(Favorite), "0", false, false);

            // register folder and entity actions
            TorveNor.ServiceLayer.Actions.GlobalActions.GetInstance().RegisterActionFactory(new TorveNor.ServiceLayer.Services.GlobalActions.DefaultGlobalActionsFactory());
            // Folder gets two factories registered under the same type: DefaultFolderActionFactory
            // first, then DataFormActionFactory.
            EntityActionFactoriesHolder.GetInstance().RegisterObjectForType(typeof(AbstractFolderEntity), new DefaultAbstractFolderEntityActionFactory());
            EntityActionFactoriesHolder.GetInstance().RegisterObjectForType(typeof(Folder), new DefaultFolderActionFactory());
            EntityActionFactoriesHolder.GetInstance().RegisterObjectForType(typeof(Folder), new DataFormActionFactory());

            // Delete/Reset any special nodes
            if (ZenriVia.UPGRADE_FULL_VERSION < new Version("3.0.0.18224"))
            {
                // The delete has no where set, so it targets every row of
                // special_root_node_folder. This happens only when the upgrade version is below
                // the one compared above.
                ORM<SpecialRootNodeFolder> sRNFType = new ORM<SpecialRootNodeFolder>();
                DeleteStatement ds = new DeleteStatement()
                {
                    TableName = "special_root_node_folder"
                };
                sRNFType.RunUpdateQuery(ds);
            }

            // Get the portal settings
            PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();

            //Create a ORM for generic RootNodes since we don't want to start INCLUDING the ServiceCatalogNode
            ORM<RootNodeFolder> rootNodeTypeORM = new ORM<RootNodeFolder>();

            // Verify ServiceCatalogNode exists
            RootNodeFolder[] rootFolders = rootNodeTypeORM.Fetch(
                new SimpleSelectStatement(
                    "root_node_folder",
                    new AbstractWhereSet[] {
                        new AndWhereSet(
                            new FieldWhereCondition("folder_id", QueryMatchType.Equals, "SERVICE CATALOG FOLDER") { FieldConverter = new KeyFieldConverter() }
                        )
                    },
                    null
                )
            );
            // If the service catalog row is missing, it is created disabled. If it exists, its
            // names are reset and it is disabled, so either way it ends up disabled.
            if (rootFolders.Any() == false)
            {
                rootNodeTypeORM.Store(new RootNodeFolder()
                {
                    FolderID = "SERVICE CATALOG FOLDER",
                    IsEnabled = false,
                    EntityName = "Workflow Catalog",
                    EntityFolderID = Constants.ROOT_NODE_FOLDER_ID,
                    FolderIndex = 3,
                    FolderPosition = FolderPosition.AboveNormalRootFolders,
                });
            }
            // Insure name
            else
            {
                // Each FirstOrDefault call returns the same first array element, so these four
                // lines change and store one object. Any further rows that matched are left
                // untouched.
                rootFolders.FirstOrDefault().EntityName = "Workflow Catalog";
                rootFolders.FirstOrDefault().OverrideName = "Workflow Catalog";
                rootFolders.FirstOrDefault().IsEnabled = false; // we don't want this node to exist anymore
                rootFolders.FirstOrDefault().Store();
            }

            // Verify Dashboards exists
            rootFolders = rootNodeTypeORM.Fetch(
                new SimpleSelectStatement(
                    "root_node_folder",
                    new AbstractWhereSet[] {
                        new AndWhereSet(
                            new FieldWhereCondition("folder_id", QueryMatchType.Equals, "DASHBOARDS SYSTEM FOLDER") { FieldConverter = new KeyFieldConverter() }
                        )
                    },
                    null
                )
            );
            // When the Dashboards row is missing, it is created with IsEnabled taken from portal
            // settings. An existing row is only renamed if its name is "DashBoard" in any letter
            // case; its IsEnabled is never changed here.
            if (rootFolders.Any() == false)
            {
                rootNodeTypeORM.Store(new RootNodeFolder()
                {
                    FolderID = "DASHBOARDS SYSTEM FOLDER",
                    IsEnabled = portalSettings.ShowDashboardsNode,
                    EntityName = "Dashboards",
                    EntityFolderID = Constants.ROOT_NODE_FOLDER_ID,
                    FolderIndex = 5,
                    FolderPosition = FolderPosition.InNormalRootFolders,
                });
            }
            // Insure name
            else if (rootFolders[0] != null && rootFolders[0].EntityName.Equals("DashBoard", StringComparison.OrdinalIgnoreCase))
            {
                rootFolders[0].EntityName = "Dashboards";
                rootNodeTypeORM.Store(rootFolders[0]);
            }

            // Five header types each get their fetcher, whenever Initialize gets past the guard.
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ActionsForActionHeader), new ActionsForActionHeaderFetcher());
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ActionsForEntityPickerHeader), new ActionsForEntityPickerFetcher());
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ActionsForFlowToolboxHeader), new ActionsForFlowToolboxFetcher());
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ActionsForFormToolboxHeader), new ActionsForFormToolboxFetcher());
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ActionsForPageToolboxHeader), new ActionsForPageToolboxFetcher());
            // This is the final step, run after both root nodes have been checked or created.
            LookAndFeelHelper.ConvertFromDesignerFolderExtension();
        }

        #endregion
    }
}
