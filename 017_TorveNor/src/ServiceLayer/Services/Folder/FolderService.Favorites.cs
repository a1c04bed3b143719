/*
 * Covers folder-service operations for favorites, recent folders, listing entities inside a
 * folder, and moving entities between folders. Most public methods first validate the user context
 * and its account. They then check folder rights through EnsureUserContextPermissions or
 * FolderPermissionHelper, and admins bypass the per-folder checks in the favorites paths.
 * Favorites are read through FavoritesManager and the Favorite entity cache and written with
 * folderOrm. Recent folders are kept in the recentFolders cache, keyed by account and portal.
 * MoveToFolder changes an entity's folder and attaches it to the target's export module when
 * configured. It also moves linked history and unit-test folders recursively, then sends a move
 * notification.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public partial class FolderService : BaseEntityService<Folder>, IFolderService
    {
        /// <summary>
        /// Returns the total count of matching, non-deleted entities in the folder plus up to
        /// desiredCount of their identifiers. The type filter is an OR of clauses built from the
        /// requested types.
        /// </summary>
        public EntitySearchReturn GetElementRegistrationEntitiesForFolder(AbstractUserContext userContext, string folderid, EntityTypeInfo[] types, ElementType[] elementTypes, int desiredCount)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (String.IsNullOrEmpty(folderid))
            {
                throw new ArgumentException("folderid cannot be null nor empty");
            }
            // Existence is checked before the types argument and before permissions, so a missing
            // folder raises FolderNotFoundException even when types is null.
            if (!folderOrm.Exists(typeof(Folder), folderid))
            {
                throw new FolderNotFoundException(String.Format("folder '{0}' does not exist", folderid));
            }
            if (types == null)
            {
                throw new ArgumentException("types cannot be null");
            }

            //check permission
            EnsureUserContextPermissions(userContext, folderid, FolderPermission.CanUse);
            EntitySearchReturn searchResult = new EntitySearchReturn();

            // Each requested type adds alternatives to this OR set. For example, types [plain type
            // "T" with no extension, ElementRegistration] with elementTypes [Page] gives:
            // entity_type_name = "T" OR (entity_type_name = ElementRegistration AND
            // entity_type_short_name contains "Page", ignoring case).
            OrWhereSet orWhereTypes = new OrWhereSet();

            if (types.Length > 0)
            {
                foreach (var t in types)
                {
                    // Types without an extension match on entity type name alone.
                    // ElementRegistration is excluded here because the next branch expands it per
                    // element type.
                    if (t.ExtensionTypeName == null && t.EntityTypeName != typeof(ElementRegistration).ToString())
                    {
                        orWhereTypes.WhereConditions.Add(new FieldWhereCondition("entity_type_name", QueryMatchType.Equals, t.EntityTypeName));
                    }
                    else if (t.EntityTypeName == typeof(ElementRegistration).ToString())
                    {
                        // if it is element_registration then add the element_type_short_names else use the extension type name
                        foreach (var element in elementTypes)
                        {
                            // One AND pair per element type. The element type name is matched as a
                            // case-insensitive substring of the short name.
                            AndWhereSet set = new AndWhereSet();

                            set.WhereConditions.Add(new FieldWhereCondition("entity_type_name", QueryMatchType.Equals, t.EntityTypeName));
                            set.WhereConditions.Add(new FieldWhereCondition("entity_type_short_name", QueryMatchType.ContainsWithoutCase, element.ToString()));

                            orWhereTypes.WhereConditions.Add(set);
                        }
                    }
                    else
                    {
                        // Extension types need both the entity type name and the extension type
                        // name to match exactly.
                        AndWhereSet set = new AndWhereSet();

                        set.WhereConditions.Add(new FieldWhereCondition("entity_type_name", QueryMatchType.Equals, t.EntityTypeName));
                        set.WhereConditions.Add(new FieldWhereCondition("extension_type_name", QueryMatchType.Equals, t.ExtensionTypeName));

                        orWhereTypes.WhereConditions.Add(set);
                    }
                }
            }

            SimpleSelectStatement sql = new SimpleSelectStatement("entity_header_data");

            // The folder filter and the type alternatives are ANDed into one where set. The
            // logical-delete filter is added as a second where set.
            sql.WhereSets.Add(
                    new AndWhereSet(
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderid)
                        {
                            FieldConverter = new KeyFieldConverter()
                        },
                        orWhereTypes
                        ));
            sql.WhereSets.Add(LogicalDeleteHelper.GetDeletedWhere());

            //set TotalCountAvailable for paging large number of entities
            log.Debug("running query to count all entities with folderid = '{0}'", folderid ?? "<null>");
            // The count runs before Top and the fields are set, so TotalCountAvailable reflects
            // every match, not only the rows returned.
            searchResult.TotalCountAvailable = folderOrm.RunQueryForCount(sql);

            //if desiredCount=0, return zero data points
            if (desiredCount > 0)
            {
                log.Debug("running query to get all entities with folderid = '{0}'", folderid ?? "<null>");
                // Top caps the returned rows. entity_name and id are the only columns selected for
                // EntityIdentifier.ParseDataSet.
                sql.Top = desiredCount;
                sql.Fields.Add("entity_name");
                sql.Fields.Add("id");
                var results = folderOrm.RunQuery(sql);
                if (results != null)
                {
                    searchResult.EntityIdentifiers = EntityIdentifier.ParseDataSet(results);
                }
                else
                {
                    searchResult.EntityIdentifiers = new EntityIdentifier[0];
                }
            }
            else
            {
                // A desiredCount of zero or less skips the row query but still reports the total.
                // Every path leaves EntityIdentifiers as a non-null array.
                searchResult.EntityIdentifiers = new EntityIdentifier[0];
            }

            return searchResult;
        }

        #region BaseEntityService overrides
        /// <summary>
        /// Always returns an EntityHeaderData object.  So, you're missing a lot of info on the entity you're fetching.  This is meant for situations where you need to list entities or do other generic things that don't require the full amount of data an entity has.
        /// </summary>
        public EntityHeaderData GetEntityByID(AbstractUserContext userContext, string entityID)
        {
            // Only null is rejected. The header is fetched directly from headerORM, and
            // userContext is not consulted.
            if (entityID == null)
            {
                throw new LoggedException(" entity Id cannot be null");
            }
            return headerORM.Fetch(entityID);
        }

        /// <summary>
        /// Returns all entities that are in the set of given IDs and the user has permission to access their containing folder.  Entities are returned as EntityHeaderData objects because more info would be wasted on something the user is simply searching.  Validates the current account/user has permission to view security.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">thrown if the userContext is null</exception>
        /// <exception cref="System.ArgumentException">thrown if the entityIDs is null</exception>
        public EntityHeaderData[] GetEntitiesEnsuringPermission(AbstractUserContext userContext, string[] entityID)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (entityID == null)
            {
                throw new ArgumentException("entityIDs cannot be null");
            }
            // An empty ID list returns an empty array without building or running the join.
            if (entityID.Length == 0)
            {
                return new EntityHeaderData[0];
            }

            //build a 2 table join query to return all entities with the matching IDs, also enforcing that the user will be able to see the results
            CompositeSelectStatement compSelectStatement = BuildSelectEntitiesAndFolderSecurity("entity_header_data", "entity", "id");

            // IDs are matched through an IN list on the entity alias, converted as keys.
            // BuildSelectEntitiesAndFolderSecurity supplies the folder-security side of the join.
            FieldInListCondition entityIdList = new FieldInListCondition("entity.id")
            {
                FieldConverter = new KeyFieldConverter()
            };

            entityIdList.Values.AddRange(entityID);

            compSelectStatement.WhereConditions.WhereConditions.Add(
                new AndWhereSet(entityIdList));

            // Distinct keeps each entity once even if the security join yields several rows for
            // it.
            compSelectStatement.Distinct = true;
            return (EntityHeaderData[])(object)folderOrm.Fetch(typeof(EntityHeaderData), compSelectStatement);
        }

        public IORMEntity[] GetTypeEntities(AbstractUserContext userContext, String typeName)
        {
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            DynamicORM orm = new DynamicORM();

            // Type.GetType needs an assembly-qualified name unless the type is in the calling
            // assembly or mscorlib.
            return orm.Fetch(
                System.Type.GetType(typeName));
        }

        public bool HasSubFoldersInTree(AbstractUserContext userContext, string folderId)
        {
            if (folderId == null)
                throw new ArgumentNullException("folderId");

            // Reads the folder's stored HasSubFolders flag instead of querying its children.
            // CalculateHasSubFoldersInTree below does the live count.
            Folder folder = folderOrm.Fetch(folderId);
            return folder.HasSubFolders;
        }
        public static bool CalculateHasSubFoldersInTree(string folderId)
        {
            DynamicORM orm = new DynamicORM();

            // True when at least one non-deleted entity_folder row has this folder as parent and
            // is marked show_in_tree. Subfolders hidden from the tree do not count.
            return orm.RunQueryForCount(
                new SimpleSelectStatement(
                    "entity_folder",
                    new AndWhereSet(
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
                        {
                            FieldConverter = new KeyFieldConverter()
                        },
                        new FieldWhereCondition("show_in_tree", QueryMatchType.Equals, true)
                    ),
                    LogicalDeleteHelper.GetDeletedWhere()
                )) > 0;
        }

        #endregion
        #region IFolderService members

        public BaseActionType GetActionByUniqueName(AbstractUserContext userContext, string actionUniqueName)
        {
            return ActionIdentifierHelper.GetActionByUniqueName(userContext, actionUniqueName);
        }

        public Folder[] GetMyRecentFolders(AbstractUserContext userContext)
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
            // The stored procedure receives the account ID. Its rows are mapped by folderOrm
            // straight into Folder objects.
            ExecuteStoredProcedureWithReturn procedure = new ExecuteStoredProcedureWithReturn(SP_GET_RECENT_FOLDERS, 
                new ProcedureParam[] { 
                    new ProcedureParam(SP_PARAM_USER_ID_TO_FIND, account.AccountID)
                }
            );

            return folderOrm.Fetch(procedure);
        }
        /// <summary>
        /// This function will check the face that the passed ID is an actual Folder and not an entity or anything.
        /// It will then see if that folder already exists. If not, It will add the folder to their favorites.
        /// </summary>
        /// <param name="userContext">The AbstractUserContext for the current request</param>
        /// <param name="folderId">The ID you'd like to check.</param>
        /// <exception cref="System.ArgumentNullException">thrown if the userContext is null</exception>
        /// <exception cref="System.ArgumentException">thrown if the folderId is an empty string</exception>
        /// <exception cref="TorveNor.ServiceLayer.Services.Folder.FolderNotFoundException">thrown if we cannot find the folder in question</exception>
        public void AddFolderToFavorites(AbstractUserContext userContext, string folderId)
        {
            if (userContext == null)
            {
                throw new ArgumentNullException("userContext");
            }
            if (String.IsNullOrEmpty(folderId))
            {
                throw new ArgumentException("folderId cannot be null nor empty", "folderId");
            }
            // Existence is checked before permissions, so an unknown ID raises
            // FolderNotFoundException carrying the ID rather than a permission error.
            if (!folderOrm.Exists(folderId))
            {
                throw new FolderNotFoundException(String.Format("folder '{0}' was not found", folderId))
                {
                    FolderID = folderId
                };
            }

            //check permission
            EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanView);
            // Only CanView is required to favorite a folder. The account is read afterwards to own
            // the new favorite.
            Account account = userContext.GetAccount();
            if (account == null)
            {
                throw new LoggedException("account cannot be null");
            }

            string userId = account.AccountID;

            // A matching favorite already in the Favorite cache ends the call, so repeating it
            // adds no duplicate row.
            var exists = EntityCache<Favorite>.GetCache().FindAll(f => f.ReferenceId == folderId && ((f.UserId == userId) || (String.IsNullOrEmpty(userId)))).FirstOrDefault();
            // Check if existing before add
            if (exists != null)
            {
                return;
            }

            // The new favorite is owned by the account ID resolved above and points at folderId.
            Favorite fav = new Favorite(userId, folderId);
            folderOrm.Store(fav);
        }
        /// <summary>
        /// Returns all favorites valid for the current user.
        /// </summary>
        public Folder[] GetMyFavorites(AbstractUserContext userContext)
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

            // Folder favorites come from FavoritesManager for the current user. Only their
            // referenced folder IDs are kept for the fetch below.
            string[] scriptIDs = FavoritesManager.GetFavoritesForCurrentUser(FavoriteReferenceType.Folder).Select(f => f.ReferenceId).ToArray();

            string userId = UserContextHolder.GetCurrent().GetAccount().AccountID;
            Folder[] resolution = folderOrm.Fetch(scriptIDs);

            // Non-admins keep only folders they can view that ShowFolderInSession also allows.
            // Admins skip the permission check but must still pass the folder behavior's IsVisible
            // test.
            if (!AccountService.IsAdmin(userId))
            {
                FolderPermission per = FolderPermission.CanView;
                return resolution.Where(f => FolderPermissionHelper.VerifyAccountPermission(f.FolderID, UserContextHolder.GetCurrent().GetAccount(), per) && FolderUtilities.ShowFolderInSession(f)).ToArray();
            }
            return resolution.Where(f => f.GetFolderBehavior().IsVisible(f)).ToArray();
        }
        /// <param name="types">The types to be returned. The types can be entity types, enhancement types or a special 'Folder' type.</param>
        /// <param name="filterNames"> List of short names of filters to exclude from search </param>
        public FavoriteReturn[] GetMyFavoriteEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames)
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

            List<FavoriteReturn> ret = new List<FavoriteReturn>();
            foreach (var type in types)
            {
                // Extension types are looked up under a composite name. For example, entity type
                // "A.B" with extension "C" becomes "A.B|C".
                string actualType = type.EntityTypeName;
                if (!string.IsNullOrEmpty(type.ExtensionTypeName))
                {
                    actualType = actualType + "|" + type.ExtensionTypeName;
                }

                // Only the bare Folder type, with no extension, is passed to FavoritesManager as a
                // folder lookup.
                bool isFolder = String.IsNullOrEmpty(type.ExtensionTypeName) && type.EntityTypeName == typeof(Folder).ToString();

                foreach (var entity in FavoritesManager.GetFavoritesForCurrentUser(FavoriteReferenceType.Entity, actualType, isFolder))
                {
                    try
                    {
                        // A favorite is kept only if FilterEntityById accepts it for filterNames
                        // and the user may reach its containing folder.
                        if (EntitySearchHelper.FilterEntityById(entity.ReferenceId, filterNames) && CheckUserHasPermission(userContext, entity.ReferenceId))
                        {
                            ret.Add(entity);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one favorite is logged at debug level and skipped, so the
                        // remaining favorites are still returned.
                        log.Debug(e);
                    }
                }
            }

            return ret.ToArray();
        }

        private bool CheckUserHasPermission(AbstractUserContext userContext, string entityId)
        {
            // Starts false, so non-admins are denied any entity that is missing or is not an
            // AbstractFolderEntity.
            bool result = false;

            // Admins are granted access without the entity being loaded.
            if (AccountService.IsAdmin(userContext.GetAccount().AccountID))
            {
                result = true;
            }
            else
            {
                AbstractFolderEntity abs = AbstractEntity.GetEntityById(entityId) as AbstractFolderEntity; 
                if (abs != null)
                {
                    // Either CanView or CanUse on the containing folder is enough.
                    if (FolderPermissionHelper.VerifyAccountPermission(abs.EntityFolderID, userContext.GetAccount(), FolderPermission.CanView, false) ||
                        FolderPermissionHelper.VerifyAccountPermission(abs.EntityFolderID, userContext.GetAccount(), FolderPermission.CanUse, false))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        public FolderForTree[] GetMyRecentFoldersForTree(AbstractUserContext userContext)
        {
            // The cache key joins account ID and portal. Account "42" on portal value P gives
            // "42_P", so each portal keeps its own recent list.
            string key = userContext.GetAccount().AccountID + "_" + userContext.StudioPortal.ToString();

            // A null entry here means nothing is cached, and control falls through to the
            // recalculation below.
            List<FolderForTree> originalList = recentFolders[key];

            // Found and not stale
            if (originalList != null)
            {
                // Reads under a lock on the cached list itself. Entries whose folder is missing or
                // has since been deleted are left out.
                lock (originalList)
                {
                    FolderForTree[] result = originalList.Where(item =>
                    {
                        return item.Folder != null && !item.Folder.Deleted;
                    }).ToArray();

                    // Lists are cached in stored-procedure order and reversed on every read, so
                    // the cached and recalculated paths return the same order.
                    Array.Reverse(result);

                    return result;
                }
            }

            // Not in cache or stale, recalculate
            List<FolderForTree> recalculatedResult = new List<FolderForTree>();
            Folder[] myRecentFolders = GetMyRecentFolders(userContext);

            if (myRecentFolders != null)
            {
                foreach (var folder in myRecentFolders)
                {
                    // Only folders their behavior reports as visible are cached. Each one carries
                    // its stored HasSubFolders flag.
                    if (folder.GetFolderBehavior().IsVisible(folder))
                    {
                        recalculatedResult.Add(new FolderForTree(folder, hasSubFolders: folder.HasSubFolders));
                    }
                }
            }

            // Save recalculated result to cache
            recentFolders[key] = recalculatedResult;

            // The cache keeps the unreversed list. The caller gets a reversed copy, so the cached
            // order is never changed.
            FolderForTree[] recalculatedArr = recalculatedResult.ToArray();

            Array.Reverse(recalculatedArr);

            return recalculatedArr.ToArray();
        }

        public void RemoveFolderFromFavorites(AbstractUserContext userContext, string folderId)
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
            string userId = account.AccountID;
            // Deletes every Favorite row for this user whose reference_id is the folder. No
            // existence or permission check is made first.
            folderOrm.Delete(typeof(Favorite),
                new FieldWhereCondition(SP_PARAM_USER_ID, QueryMatchType.Equals, userId),
                new FieldWhereCondition("reference_id", QueryMatchType.Equals, folderId));
        }
        public FolderForTree[] GetMyFavoritesForTree(AbstractUserContext userContext)
        {
            return GetFolderForTreeFromFavoriteReturn(FavoritesManager.GetFavoritesForCurrentUser(FavoriteReferenceType.Folder));
        }

        public FolderForTree[] GetFoldersForTreeForMobile(AbstractUserContext userContext)
        {
            // Mobile keeps only favorites flagged ShowOnMobile, then applies the same visibility
            // and permission filtering.
            return GetFolderForTreeFromFavoriteReturn(FavoritesManager.GetFavoritesForCurrentUser(FavoriteReferenceType.Folder).Where(t => t.ShowOnMobile).ToArray());
        }

        public FolderForTree GetFolderForTreeByIdForMobile(AbstractUserContext userContext, string folderId)
        {
            // Only folders already in the mobile favorites list can be returned by this ID lookup.
            FolderForTree result = GetFoldersForTreeForMobile(userContext).FirstOrDefault(t => t.FolderID == folderId);

            // If folder is not found use default (Inbox)
            if (result == null)
            {
                result = GetFolderForTreeById(userContext, "INBOX_FOLDER_ID");
            }

            return result;
        }

        private FolderForTree[] GetFolderForTreeFromFavoriteReturn(FavoriteReturn[] favoriteReturn)
        {
            List<FolderForTree> result = new List<FolderForTree>();
            // The account comes from the current context holder, since this helper receives no
            // user context.
            string account = UserContextHolder.GetCurrent().GetAccount().AccountID;
            foreach (var each in favoriteReturn)
            {
                // Each favorite costs one folder fetch. Favorites whose folder is not found are
                // skipped.
                Folder folder = folderOrm.Fetch(each.ReferenceId);
                if (folder != null && folder.GetFolderBehavior().IsVisible(folder) && folder != null)
                {
                    bool isVisible = false;
                    // Non-admins need CanView on the folder. Admins see every favorite folder that
                    // the behavior marks visible.
                    if (!AccountService.IsAdmin(account))
                    {
                        if (FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, UserContextHolder.GetCurrent().GetAccount(), FolderPermission.CanView))
                        {
                            isVisible = true;
                        }
                    }
                    else
                    {
                        isVisible = true;
                    }

                    if (!folder.GetFolderBehavior().IsVisible(folder))
                    {
                        isVisible = false;
                    }

                    if (isVisible)
                    {
                        FolderForTree toAdd = new FolderForTree(folder);
                        result.Add(toAdd);
                    }
                }
            }
            // Sorted by OrderNum, then by Alias, or FolderName when Alias is null. Two folders
            // with OrderNum 1, one with no alias named "Alpha" and one aliased "Beta", sort Alpha
            // then Beta.
            return result.OrderBy(x => x.OrderNum).ThenBy(x => x.Alias != null ? x.Alias : x.FolderName).ToArray();
        }
        public bool FolderInFavorites(AbstractUserContext userContext, string folderId)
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

            // A cached favorite with an empty UserId counts here as belonging to every user.
            var exists = EntityCache<Favorite>.GetCache().FindAll(f => f.ReferenceId == folderId && ((f.UserId == account.AccountID) || (String.IsNullOrEmpty(f.UserId)))).FirstOrDefault();
            return exists != null;
        }

        public bool RecentIsEmpty(AbstractUserContext userContext)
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
            string userId = account.AccountID;
            // True when the account has no rows in recent_item.
            return folderOrm.RunQueryForCount(new SimpleSelectStatement("recent_item", new AndWhereSet(new FieldWhereCondition(SP_PARAM_USER_ID, QueryMatchType.Equals, userId) { FieldConverter = new KeyFieldConverter() }))) == 0;
        }
        public bool FavoritesIsEmpty(AbstractUserContext userContext)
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
            string userId = account.AccountID;
            // True when the account has no rows in favorite_folder.
            return folderOrm.RunQueryForCount(new SimpleSelectStatement("favorite_folder", new AndWhereSet(new FieldWhereCondition(SP_PARAM_USER_ID, QueryMatchType.Equals, userId) { FieldConverter = new KeyFieldConverter() }))) == 0;
        }

        #endregion

        /// <summary>
        /// Moves an entity to the indicated folder.
        /// </summary>
        /// <exception cref="System.ArgumentException">thrown if entityTypeName is null or an empty string</exception>
        /// <exception cref="System.ArgumentException">thrown if entityId is null or an empty string</exception>
        /// <exception cref="TorveNor.Data.ORMapper.EntityTypeNotFoundException">thrown if the type cannot be found by any type loaders in the system</exception>
        /// <exception cref="System.ArgumentException">thrown if folderId cannot be empty if the entity is not a folder</exception>
        /// <exception cref="TorveNor.ServiceLayer.Services.Folder.FolderNotFoundException">If the folder is not found</exception>
        /// <exception cref="LoggedException">thrown if the entity type is not a subclass of AbstractFolderEntity and not a folder</exception>
        /// <exception cref="TorveNor.Data.ORMapper.EntityNotFoundException">thrown if we cannot find an entity by the ID in the indicated TypeName</exception>
        public void MoveToFolder(AbstractUserContext userContext, string entityTypeName, string entityId, string folderId)
        {
            if (String.IsNullOrEmpty(entityId))
            {
                throw new ArgumentException("entityId cannot be null nor empty", "entityId");
            }
            if (String.IsNullOrEmpty(entityTypeName))
            {
                throw new ArgumentException("entityTypeName cannot be null nor empty", "entityTypeName");
            }
            // The type name is resolved through TypeUtilities. An unknown name fails before any
            // folder is looked up.
            Type entityType = TypeUtilities.FindTypeByFullName(entityTypeName);
            if (entityType == null)
            {
                throw new EntityTypeNotFoundException(String.Format("entity type '{0}' was not found", entityTypeName))
                {
                    EntityTypeName = entityTypeName
                };
            }
            // Every other entity type must name an existing folder and derive from
            // AbstractFolderEntity, checked in that order.
            if (entityType == typeof(Folder))
            {
                //if we're moving a folder then we don't check here for folderId being empty since it's allowed in moving a folder to root.
                MoveFolderToFolder(userContext, entityId, folderId);
            }
            else
            {
                if (String.IsNullOrEmpty(folderId))
                {
                    throw new ArgumentException("folderId cannot be null nor empty", "folderId");
                }
                if (!folderOrm.Exists(folderId))
                {
                    throw new FolderNotFoundException(String.Format("folder '{0}' was not found", folderId))
                    {
                        FolderID = folderId
                    };
                }
                if (!typeof(AbstractFolderEntity).IsAssignableFrom(entityType))
                {
                    throw new LoggedException(String.Format("type '{0}' is not a subclass of AbstractFolderEntity", entityTypeName));
                }
                AbstractFolderEntity entity = folderOrm.Fetch(entityType, entityId) as AbstractFolderEntity;
                if (entity == null)
                {
                    throw new EntityNotFoundException(String.Format("entity '{0}' of type '{1}' was not found", entityId, entityTypeName))
                    {
                        EntityID = entityId,
                        EntityTypeName = entityTypeName
                    };
                }

                // Moving into the current folder does nothing: no store, no module change and no
                // notification.
                if (entity.EntityFolderID == folderId)
                {
                    return;
                }

                // Kept so the catch below can restore the in-memory entity, and so the
                // notification can report where the entity came from.
                string oldFolderId = entity.EntityFolderID;
                try
                {
                    DesignerSettings settings = null; //Don't try to call module settings if the environment isn't properly loaded.
                    // Module settings are read only once startup reports Initialized. Otherwise
                    // settings stays null and module handling is skipped.
                    if (TorveNor.ServiceLayer.Utilities.SystemFolders.StartupProgress == Utilities.SystemFolders.StartupProgressData.Initialized)
                        settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();

                    // The entity is attached to a module only when auto-add is on, the entity is
                    // in no export module yet, and the target folder belongs to one.
                    if (settings != null && settings.AutoAddEntitiesToParentFolderModule && String.IsNullOrEmpty(ImportExportSteps.GetExportModuleForEntity(entityId)) && !String.IsNullOrEmpty(folderId))
                    {
                        string moduleFolderName = ImportExportSteps.GetExportModuleForEntity(folderId);
                        if (!String.IsNullOrEmpty(moduleFolderName))
                        {
                            ImportExportSteps.AttachToModule(
                                new ExportModuleData(entity),
                                moduleFolderName);

                            // Dependencies found for that module are attached as well, except
                            // entries with no class name or of type AccountFolderAccessRight.
                            var dependencies = ImportExportSteps.GetDependenciesForEntity(entity, moduleFolderName, true);

                            if (dependencies != null)
                            {
                                foreach (ExportModuleData dependency in dependencies)
                                {
                                    if (!String.IsNullOrEmpty(dependency.ClassName) && !dependency.ClassName.Equals(typeof(AccountFolderAccessRight).FullName))
                                    {
                                        ImportExportSteps.AttachToModule(
                                            dependency,
                                            moduleFolderName);
                                    }
                                }
                            }
                        }
                    }
                    // The folder change is stored only after module attachment has finished, so a
                    // failure there leaves the stored entity unchanged.
                    entity.EntityFolderID = folderId;
                    log.Debug(@"moving entity '{0}'({1}) to folder '{2}'", entityId, entityTypeName, folderId);
                    folderOrm.Store(entity);

                    if (!String.IsNullOrEmpty(entity.HistoryFolderID))
                    {
                        // The history folder follows its entity through a recursive call with the
                        // Folder type, which takes the MoveFolderToFolder branch.
                        MoveToFolder(userContext, typeof(Folder).FullName, entity.HistoryFolderID, folderId);
                    }

                    if (entity.GetType().Equals(typeof(ElementRegistration)))
                    {
                        ORM<ElementRegistration> eleOrm = new ORM<ElementRegistration>();
                        // Fetched again as ElementRegistration to read IsFlow and IsRule.
                        ElementRegistration element = eleOrm.Fetch(entity.GetEntityId());

                        if (element != null)
                        {
                            if (element.IsFlow || element.IsRule)
                            {
                                // With createNew set to false, an empty result means no unit test
                                // folder is moved.
                                string unitTestFlowFolderId =
                                    Design.Flow.Service.Debugging.UnitTestHelper.GetUnitTestFolderId(element.GetEntityId(), createNew: false);

                                if (!String.IsNullOrEmpty(unitTestFlowFolderId))
                                {
                                    MoveToFolder(userContext, typeof(Folder).FullName, unitTestFlowFolderId, folderId);
                                }
                            }
                        }
                    }

                    log.Debug(@"send notification for moving entity '{0}'({1}) to the folder '{2}'", entityId, entityTypeName, folderId);
                    // Sent last, after the entity and its linked folders have moved, carrying both
                    // the old and the new folder IDs.
                    SendMovedToFolderNotification(userContext, entity, oldFolderId, folderId);
                }
                catch
                {
                    //there was a problem saving the new folder in the database (or some other issue did a rollback) so restore the old folderID to preserve the original object
                    entity.EntityFolderID = oldFolderId;
                    // Rethrows the original exception after the restore, so callers see the real
                    // failure.
                    throw;
                }
            }
        }
    }
}
