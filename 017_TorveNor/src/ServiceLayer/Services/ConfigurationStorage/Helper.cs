/*
 * Matches a flow's data descriptions against query definitions and runs element registration
 * queries, optionally restricted to a folder and to what the current account may use. RunQuery
 * first flattens intersect filters with NormalizeFilter, then either reads the folder's entity
 * list or builds a composite select with permission joins and the filter's own conditions. Either
 * way, the fetched array is passed through filter.Search before it is returned.
 * MatchDataDeclarationQuery pairs each query definition with one unused description through
 * TypesEquals.
 */
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    internal static class Helper
    {
        private static readonly Log log = new Log("Configuration Storage");

        /// <summary>
        /// Returns true when the flow has all the inputs required by the VFS
        /// </summary>
        /// <param name="dataDescriptions"></param>
        /// <param name="queryData"></param>
        public static bool MatchDataDeclarationQuery(DataDescription[] dataDescriptions, ElementDataQueryDefinition[] queryData)
        {
            // If exactly one side is null the match fails; if both are null they become empty
            // arrays below, and the result is true.
            if (dataDescriptions == null ^ queryData == null)
            {
                return false;
            }
            dataDescriptions = dataDescriptions ?? new DataDescription[0];
            queryData = queryData ?? new ElementDataQueryDefinition[0];

            // A working copy is used so each matched description is removed and cannot satisfy a
            // second query definition. For example, descriptions [int, int, string] with queries
            // [int, string] leave one int unmatched, so the result is false.
            List<DataDescription> listDataDescriptions = new List<DataDescription>(dataDescriptions);
            foreach (var queryDefinition in queryData)
            {
                // FindIndex returns the first description that fits this query, and that one is
                // consumed.
                int indexOfLast = listDataDescriptions.FindIndex(data => TypesEquals(data, queryDefinition));
                if (indexOfLast == -1)
                {
                    return false;
                }
                listDataDescriptions.RemoveAt(indexOfLast);
            }
            // Every description must be used up, so a flow with more inputs than the query asks
            // for does not match.
            return listDataDescriptions.Count == 0;
        }

        /// <summary>
        /// Runs the query for every account alike, with no folder permission joins.
        /// </summary>
        public static IEnumerable<ElementRegistration> RunQuery(BaseElementRegistrationFilter filter, String folderId = null, bool withSubFolders = false)
        {
            return RunQuery(filter, false, folderId, withSubFolders);
        }

        /// <summary>
        /// Adds the folder permission joins unless the current account is an administrator.
        /// </summary>
        public static IEnumerable<ElementRegistration> RunQueryWithPermissions(BaseElementRegistrationFilter filter, String folderId = null, bool withSubFolders = false)
        {
            return RunQuery(filter, true, folderId, withSubFolders);
        }

        /// <summary>
        /// Returns the subset of entities for the provided config type.
        /// </summary>
        /// <param name="filter">The filter to use. Must not be null.</param>
        /// <param name="respectPermissions">If you're a user without administrator privilege, permission checking can be skipped. You still need the Configuration Storage Use permissions.</param>
        /// <param name="folderId">If set, only look at config in that folder, but don't recurse into subfolders</param>
        /// <param name="withSubFolders">If true, also get config in the whole folder hiearchy after the specified folder</param>
        /// <returns>The config registrations that fit the criteria</returns>
        private static IEnumerable<ElementRegistration> RunQuery(BaseElementRegistrationFilter filter, bool respectPermissions, String folderId = null, bool withSubFolders = false)
        {
            if (filter == null)
                throw new ArgumentNullException("filter");

            log.Debug("normalizing filter {0}", filter);
            // An intersect filter with no sub-filters normalizes to null, which ends the query
            // early with an empty result.
            filter = NormalizeFilter(filter);
            if (filter == null) // empty filter
            {
                log.Debug("empty filter");
                return new ElementRegistration[0];
            }
            ElementRegistration[] elements = null;
            // A single folder without subfolders is read through the folder's own entity list when
            // no permission check is needed; otherwise the joins below apply with a folder condition.
            if (folderId != null && !withSubFolders && !(respectPermissions && !UserContextHolder.GetCurrent().GetAccount().IsAdministrator()))
            {
                var folderOrm = new ORM<Folder.Folder>();
                // A folder that does not exist gives an empty result rather than an error.
                if (!folderOrm.Exists(folderId, false, false))
                {
                    return new ElementRegistration[0];
                }
                elements = Folder.Folder.GetEntitiesInFolder<ElementRegistration>(folderId);
            }
            else
            {
                ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

                // Base table for the query; the joins and conditions below narrow it.
                CompositeSelectStatement select = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition("element_registration") { AllFields = true });

                Account account = UserContextHolder.GetCurrent().GetAccount();

                // The inner joins keep only registrations whose folder has a permissions row for
                // this account with can_use set; administrators skip them.
                if (respectPermissions && !account.IsAdministrator())
                {
                    // Also, check the view security permissions
                    select.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin,
                        new CompositeSelectStatement.TableDefinition("vwGetFolderPerms", "perms") { AllFields = false },
                        new AndWhereSet(new WhereCondition[] { 
                              new FieldWhereCondition(DatabaseDriver.GetSafeFieldName("perms", "account_id", true, true), QueryMatchType.Equals, account.AccountID) { FieldConverter = new KeyFieldConverter() },
                              new FieldWhereCondition(DatabaseDriver.GetSafeFieldName("perms", "can_use", true, true), QueryMatchType.Equals, true)
                          })));

                    // Links the registration's entity folder to its security folder, and that
                    // security folder to the folder_id of the permissions row joined above.
                    select.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin,
                        new CompositeSelectStatement.TableDefinition("entity_folder", "ef") { AllFields = false },
                        new AndWhereSet(new WhereCondition[] { 
                              new FieldWhereCondition(DatabaseDriver.GetSafeFieldName("ef", "security_folder_id", true, true), QueryMatchType.EqualsToOtherField, "perms.folder_id") { FieldConverter = new KeyFieldConverter() },
                              new FieldWhereCondition(DatabaseDriver.GetSafeFieldName("element_registration", "entity_folder_id", true, true), QueryMatchType.EqualsToOtherField, "ef.folder_id") { FieldConverter = new KeyFieldConverter() },
                        })));

                    // A single folder without subfolders reaches this branch only for a
                    // non-administrator, so the folder limit has to be added here as an SQL
                    // condition.
                    if (folderId != null && !withSubFolders)
                        select.WhereConditions.WhereConditions.Add(new FieldWhereCondition(DatabaseDriver.GetSafeFieldName("element_registration", "entity_folder_id", true, true), QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() });

                }

                if (filter != null)
                {
                    log.Debug("building select query for filter {0}", filter);
                    // The filter adds its own SQL conditions to the select; it may return null to
                    // add none.
                    IEnumerable <WhereCondition> extraConditions = filter.GetConditions(select);

                    if (extraConditions != null)
                        select.WhereConditions.WhereConditions.AddRange(extraConditions);
                }

                log.Debug("fetching elements for filter {0}", filter);
                // All fetched rows, including those from the folder branch, still go through
                // filter.Search below.
                elements = orm.Fetch(select, false, false);
            }

            log.Debug("filtering result, filter = {0}",  filter);
            // Search is applied to the fetched array as a final in-memory pass over the same
            // filter.
            if (filter != null)
                return filter.Search(elements);
            return elements;
        }

        public static ElementDataQueryDefinition[] GetQueriesDefinitions(DataDescription[] dataDescriptions)
        {
            // A null input gives an empty array; each description becomes a definition with the
            // same type and list flag, and AllowCompatibleType keeps its default.
            return (dataDescriptions ?? new DataDescription[0]).Select(data =>
            {
                return new ElementDataQueryDefinition
                {
                    DataType = data.Type,
                    IsArray = data.IsList
                };
            }).ToArray();
        }

        /// <summary>
        /// Flattens nested intersect filters into one level and drops empty ones. For example,
        /// Intersect(A, Intersect(B, C), Intersect()) becomes Intersect(A, B, C). Other filter
        /// types are returned unchanged.
        /// </summary>
        private static BaseElementRegistrationFilter NormalizeFilter(BaseElementRegistrationFilter filter)
        {
            if (filter is IntersectFilter)
            {
                IntersectFilter intersectFilter = (IntersectFilter) filter;
                if (ArrayUtilities.IsEmpty(intersectFilter.FilterList))
                {
                    // Callers treat null as an empty filter.
                    return null;
                }
                List<BaseElementRegistrationFilter> filterList = new List<BaseElementRegistrationFilter>();
                foreach (BaseElementRegistrationFilter subFilter in intersectFilter.FilterList)
                {
                    BaseElementRegistrationFilter normalizeSubFilter = NormalizeFilter(subFilter);
                    if (normalizeSubFilter != null)
                    {
                        if (normalizeSubFilter is IntersectFilter)
                        {
                            // The nested filter was already normalized, so its list holds no
                            // further intersects and can be merged directly.
                            filterList.AddRange(((IntersectFilter) normalizeSubFilter).FilterList);
                        }
                        else
                        {
                            filterList.Add(normalizeSubFilter);
                        }
                    }
                }
                // If every sub-filter normalized to null, this is an intersect with an empty list,
                // not null.
                return new IntersectFilter(filterList.ToArray());
            }
            return filter;
        }

        private static bool TypesEquals(DataDescription data, ElementDataQueryDefinition query)
        {
            // A list description never matches a non-array query, and the reverse also holds.
            if (data.IsList != query.IsArray)
            {
                return false;
            }
            if (!data.IsList && query.AllowCompatibleType)
            {
                // Only single values may use the compatible-type check; query.DataType is passed
                // first and data.Type second.
                return SelveNo.IsAssignableFrom(query.DataType, data.Type);
            }
            else
            {
                // Lists, and queries that do not allow compatible types, need exactly the same
                // type.
                return Object.Equals(data.Type, query.DataType);
            }
        }
    }
}
