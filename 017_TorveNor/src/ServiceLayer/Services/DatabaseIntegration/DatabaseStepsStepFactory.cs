/*
 * Supplies the flow designer toolbox with database steps found under the path Integration,
 * Database. GetSubCategories builds the tree: the Database node lists each database folder the
 * current account may use, plus Advanced, and each database lists its tables and views. Every path
 * it lists is recorded in cachedFolderIds against a folder or definition id, which
 * GetStepsInformation then looks up, so a path must be listed before its steps are requested. Each
 * step id has the form prefix.id, which CreateStep splits to build the step. SearchSteps walks the
 * whole tree and filters the steps by label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps;

using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Utilities;
using System.Collections;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    public class DatabaseStepsStepFactory : BaseFlowEntityFactory
    {
        #region CONSTANTS
        /// <summary>
        /// Second element of every expandable path; lists and steps below the root require nodes[1]
        /// to equal it.
        /// </summary>
        private const string ROOT = "Database";

        private const string ADVANANCED = "Advanced";
        /// <summary>
        /// Maps a full toolbox path to the folder id of a database or the definition id of a table
        /// or view; this class only adds or overwrites entries.
        /// </summary>
        protected Dictionary<string[], string> cachedFolderIds;

        /// <summary>
        /// Node kinds are recognised by EndsWith on these suffixes; a database folder named Sales
        /// appears as "Sales (Database)".
        /// </summary>
        private const string DATABASE_SUFFIX = " (Database)";
        private const string TABLE_SUFFIX = " (Table)";
        private const string PROCEDURE_SUFFIX = " (Procedure)";
        private const string QUERY_SUFFIX = " (Query)";
        private const string VIEW_SUFFIX = " (View)";
        #endregion

        public DatabaseStepsStepFactory()
        {
            // Path keys are arrays, so they need a comparer by content; with reference equality, a
            // path rebuilt by the caller would never be found.
            cachedFolderIds = new Dictionary<string[], string>(new StringArrayComparer());
        }

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new[] { "Integration" };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null)
            {
                return new string[] { };
            }

            // Only paths starting with Integration, Database are expanded; any other first or
            // second element yields an empty list.
            if (nodes.Length == 1 && nodes[0] != "Integration")
            {
                return new string[] { };
            }

            if (nodes.Length >= 2 && nodes[1] != ROOT)
            {
                return new string[] { };
            }


            if (nodes.Length == 1)
            {
                return new[] { ROOT };
            }

            // Do not process when navigate through folders
            string node = nodes[nodes.Length - 1];
            // Table, view, procedure and query nodes are leaves and have no subcategories.
            if (nodes.Length > 1)
            {
                if (node.EndsWith(TABLE_SUFFIX)
                 || node.EndsWith(PROCEDURE_SUFFIX)
                 || node.EndsWith(QUERY_SUFFIX)
                 || node.EndsWith(VIEW_SUFFIX))
                {
                    return new string[] { };
                }
            }

            List<string> categories = new List<string>();

            // The Database node lists every database folder the current account can use, followed
            // by the fixed Advanced node.
            if (node.Equals(ROOT))
            {
                ORM<DatabaseData> ormDatabaseData = new ORM<DatabaseData>();

                ORM<Folder.Folder> ormFolder = new ORM<Folder.Folder>();
                // A null result from Fetch counts as no databases; a folder whose record can't be
                // fetched is skipped below.
                DatabaseData[] databasesArray = ormDatabaseData.Fetch(false, false) ?? new DatabaseData[0];
                Account account = UserContextHolder.GetCurrent().GetAccount();
                foreach (DatabaseData databaseData in databasesArray)
                {
                    if (TorveNor.Utilities.FolderPermissionHelper.VerifyAccountPermission(databaseData.EntityId, account, FolderPermission.CanUse))
                    {
                        Folder.Folder folder = ormFolder.Fetch(databaseData.EntityId);
                        if (folder != null)
                        {
                            string name = folder.EntityName + DATABASE_SUFFIX;
                            categories.Add(name);
                            // Records the child path, for example Integration, Database, Sales
                            // (Database), against the folder id so that later calls can resolve
                            // it.
                            AddCachedPath(nodes.Concat(new[] { name }).ToArray(), databaseData.EntityId);
                        }
                    }

                }
                categories.Add(ADVANANCED);

            }
            else if (node.EndsWith(DATABASE_SUFFIX))
            {
                SystemUserContext userContext = new SystemUserContext();
                // The dictionary indexer throws KeyNotFoundException unless this instance has
                // already listed the path from the Database node.
                string databaseId = cachedFolderIds[nodes];

                // Tables and views are read with a system user context, not the caller's, and each
                // is cached by definition id under the database path.
                Array.ForEach(DatabaseTableDefinitionService.Instance.GetTables(userContext, databaseId), t =>
                {
                    var name = t.EntityName + TABLE_SUFFIX;
                    categories.Add(name);
                    AddCachedPath(nodes.Concat(new[] { name }).ToArray(), t.DefinitionId);
                });
                Array.ForEach(DatabaseViewDefinitionService.Instance.GetViews(userContext, databaseId), v =>
                {
                    string name = v.EntityName + VIEW_SUFFIX;
                    categories.Add(name);
                    AddCachedPath(nodes.Concat(new[] { name }).ToArray(), v.DefinitionId);
                });
            }

            return categories.ToArray();
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // do not show unless below the database category
            if (nodes == null || nodes.Length < 3 || nodes[1]!=ROOT)
            {
                return new FlowStepToolboxInformation[] { };
            }

            List<FlowStepToolboxInformation> stepInfoList = new List<FlowStepToolboxInformation>();
            string lastNode = nodes[nodes.Length -1];
            
            if (lastNode.EndsWith(TABLE_SUFFIX))
            {
                // Needs the table path to have been listed from its database node first, or the
                // lookup throws.
                string tableId = cachedFolderIds[nodes];
                DatabaseTableDefinition table = DatabaseTableDefinitionService.Instance.GetByID(UserContextHolder.GetCurrent(), tableId);
                // Each enabled operation flag on the table adds one step; every id prefix used
                // here must match a prefix tested in CreateStep.
                if (table.Delete)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Delete from " + table.EntityName, nodes, "delete_from_table." + table.DefinitionId));
                }
                if (table.Count)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Count of " + table.EntityName, nodes, "count_of_table." + table.DefinitionId));
                }
                if (table.Exists)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Exists in " + table.EntityName, nodes, "is_exist." + table.DefinitionId));
                }
                if (table.Insert)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Insert to " + table.EntityName, nodes, "insert." + table.DefinitionId));
                    IORMDatabaseInterface driver = table.GetDriver();
                    // Bulk insert is offered only when the table's driver implements IBulkCopy and
                    // reports that bulk copy applies to this table with default options.
                    if (driver is IBulkCopy && (driver as IBulkCopy).CanApplyBulkCopy(table.ConnectionString, table.TableName, BulkCopyOptions.Default))
                    {
                        stepInfoList.Add(new FlowStepToolboxInformation("Bulk Insert to " + table.EntityName, nodes, "bulk_insert." + table.DefinitionId));
                    }
                }
                if (table.Update)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Update " + table.EntityName, nodes, "update." + table.DefinitionId));
                    stepInfoList.Add(new FlowStepToolboxInformation("Selective Update " + table.EntityName, nodes, "selectiveUpdate." + table.DefinitionId));
                    stepInfoList.Add(new FlowStepToolboxInformation("Update Values for List " + table.EntityName, nodes, "listUpdate." + table.DefinitionId));
                }
                if (table.InsertOrUpdate)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Insert or Update " + table.EntityName, nodes, "merge." + table.DefinitionId));
                }
                if (table.GetAll)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Get all from " + table.EntityName, nodes, "get_all." + table.DefinitionId));
                }
                if (table.GetById)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Get by Id from " + table.EntityName, nodes, "get_by_id." + table.DefinitionId));
                }
                // Access steps use a three-part id, access.definitionId.accessName, which
                // CreateStep splits back into both parts.
                foreach (DatabaseTableAccess access in table.GetAccesses())
                {
                    stepInfoList.Add(new FlowStepToolboxInformation(access.EntityName, nodes, "access." + table.DefinitionId + "." + access.EntityName));
                }
            }
            else if (lastNode.EndsWith(VIEW_SUFFIX ))
            {
                // Views offer only read steps, with their own prefixes, so CreateStep builds the
                // view forms of the generic steps.
                string tableId = cachedFolderIds[nodes];
                DatabaseViewDefinition table = DatabaseViewDefinitionService.Instance.GetByID(UserContextHolder.GetCurrent(), tableId);
                if (table.Count)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Count of " + table.EntityName, nodes, "count_of_view." + table.DefinitionId));
                }
                if (table.Exists)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Exists in " + table.EntityName, nodes, "is_exist_in_view." + table.DefinitionId));
                }
                if (table.GetAll)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Get all from " + table.EntityName, nodes, "get_all_in_view." + table.DefinitionId));
                }
                if (table.GetById)
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Get by Id from " + table.EntityName, nodes, "get_by_id_in_view." + table.DefinitionId));
                }
                foreach (DatabaseTableAccess access in table.GetAccesses())
                {
                    stepInfoList.Add(new FlowStepToolboxInformation(access.EntityName, nodes, "access_in_view." + table.DefinitionId + "." + access.EntityName));
                }
            }
            else if (lastNode.EndsWith(DATABASE_SUFFIX))
            {
                // Transaction, procedure and query steps are all found under the database node and
                // keyed by the database folder id or by their own definition ids.
                string currentFolderId = cachedFolderIds[nodes];
                stepInfoList.Add(new FlowStepToolboxInformation("Start Transaction", nodes, "startTransaction." + currentFolderId));
                stepInfoList.Add(new FlowStepToolboxInformation("Commit Transaction", nodes, "commitTransaction." + currentFolderId));
                stepInfoList.Add(new FlowStepToolboxInformation("Rollback Transaction", nodes, "rollbackTransaction." + currentFolderId));
                Array.ForEach(DatabaseStoredProcedureDefinitionService.Instance.GetProcedures(UserContextHolder.GetCurrent(), currentFolderId), (DatabaseStoredProcedureDefinition sp) =>
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Exec " + sp.EntityName, nodes, "exec." + sp.DefinitionId));
                });
                Array.ForEach(QueryDefinitionService.DirectInstance.GetQueries(new SystemUserContext(), currentFolderId), (DatabaseQueryDefinition q) =>
                {
                    stepInfoList.Add(new FlowStepToolboxInformation("Run query " + q.EntityName, nodes, "run." + q.DefinitionId));
                });
            }
            else if (lastNode.Equals(ADVANANCED))
            {
                // A new Guid on each call makes every offered raw SQL step id unique; CreateStep
                // only checks the prefix.
                stepInfoList.Add(new FlowStepToolboxInformation("RAW SQL Step", nodes, "RawSQLStep." + Guid.NewGuid().ToString()));
            }
            return stepInfoList.ToArray();
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // Checked before the split because the raw SQL step needs no definition id.
            if (stepId.StartsWith("RawSQLStep."))
            {
                return new RawSqlStep();
            }
            // Example: "access.T1.Orders" splits into access, T1 and Orders, giving id T1 and
            // access name Orders; an id without a dot returns null.
            string[] idParts = (stepId ?? string.Empty).Split('.');
            if (idParts.Length < 2)
            {
                return null;
            }

            string id = idParts[1];
            // The prefixes that end in a dot keep table ids apart from view ids:
            // "is_exist_in_view.V1" does not start with "is_exist.", so it falls through to the
            // view branch.
            if (stepId.StartsWith("delete_from_table"))
            {
                return new DeleteStep(id);
            }
            else if (stepId.StartsWith("count_of_table."))
            {
                return new CountStep<DatabaseTableDefinition>(id);
            }
                else if (stepId.StartsWith("count_of_view."))
                {
                    return new CountStep<DatabaseViewDefinition>(id);
                }
            else if (stepId.StartsWith("is_exist."))
            {
                return new ExistsStep<DatabaseTableDefinition>(id);
            }
            else if (stepId.StartsWith("is_exist_in_view."))
            {
                return new ExistsStep<DatabaseViewDefinition>(id);
            }
            else if (stepId.StartsWith("bulk_insert"))
            {
                return new BulkInsertStep(id);
            }
            else if (stepId.StartsWith("insert"))
            {
                return new InsertStep(id);
            }
            else if (stepId.StartsWith("update"))
            {
                return new UpdateStep(id);
            }
            else if (stepId.StartsWith("selectiveUpdate"))
            {
                return new SelectiveUpdateStep(id);
            }
            else if (stepId.StartsWith("listUpdate"))
            {
                return new UpdateValuesForListStep(id);
            }
            else if (stepId.StartsWith("merge"))
            {
                return new InsertOrUpdateStep(id);
            }
            else if (stepId.StartsWith("get_all."))
            {
                return new GetAllStep<DatabaseTableDefinition>(id);
            }
            else if (stepId.StartsWith("get_by_id."))
            {
                return new GetByIdStep<DatabaseTableDefinition>(id);
            }
            else if (stepId.StartsWith("get_all_in_view."))
            {
                return new GetAllStep<DatabaseViewDefinition>(id);
            }
            else if (stepId.StartsWith("get_by_id_in_view."))
            {
                return new GetByIdStep<DatabaseViewDefinition>(id);
            }
                 else if (stepId.StartsWith("access.") && idParts.Length >= 3)
            {
                string accessId = idParts[2];
                return new AccessPatternStep<DatabaseTableDefinition>(id, accessId);
            }
            else if (stepId.StartsWith("access_in_view.") && idParts.Length >= 3)
            {
                string accessId = idParts[2];
                return new AccessPatternStep<DatabaseViewDefinition>(id, accessId);
            }
            else if (stepId.StartsWith("exec"))
            {
                // Procedure and query ids go to builders rather than a direct constructor.
                return ProcStepBuilder.GetProcStep(id);
            }
            else if (stepId.StartsWith("run"))
            {
                return StepQueryBuilder.CreateQueryStep(id);
            }
            else if (stepId.StartsWith("startTransaction"))
            {
                return new StartTransactionStep(id);
            }
            else if (stepId.StartsWith("commitTransaction"))
            {
                // Commit and rollback take no id; only start transaction receives the database
                // folder id.
                return new CommitTransactionStep();
            }
            else if (stepId.StartsWith("rollbackTransaction"))
            {
                return new RollbackTransactionStep();
            }
            return null;
        }

        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            List<FlowStepToolboxInformation> matchingItems = new List<FlowStepToolboxInformation>();

            // Search starts from each root and passes null as the folder id.
            string[] roots = GetRootCategories(flowId, null);
            foreach (string root in roots)
            {
                matchingItems.AddRange(GetMatchingSteps(new[] { root }, flowId, searchString));
            }

            return matchingItems.ToArray();
        }

        /// <summary>
        /// Depth-first: for each child node, it collects matches from deeper levels and the steps
        /// of that node, then keeps labels that contain the search text, ignoring case; a null
        /// label counts as empty. The walk also fills cachedFolderIds, which GetStepsInformation
        /// needs.
        /// </summary>
        private IEnumerable<FlowStepToolboxInformation> GetMatchingSteps(string[] nodes, string flowId, string searchString)
        {
            List<FlowStepToolboxInformation> matchingItems = new List<FlowStepToolboxInformation>();
            foreach (string nextNode in GetSubCategories(nodes, flowId, null))
            {
                List<string> newNodes = new List<string>(nodes);
                newNodes = newNodes.Append(nextNode).ToList();

                matchingItems.AddRange(GetMatchingSteps(newNodes.ToArray(), flowId, searchString));
                matchingItems.AddRange(GetStepsInformation(newNodes.ToArray(), flowId, null));
            }

            return matchingItems.Where(o => (o.Label ?? "").ToLower().Contains(searchString.ToLower())).ToArray();
        }

        /// <summary>
        /// Overwrites any earlier id for an equal path, where equality follows StringArrayComparer.
        /// </summary>
        protected void AddCachedPath(string[] path, string folderId)
        {
            cachedFolderIds[path] = folderId;
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            // This factory offers no favourite steps.
            return new FlowStepToolboxInformation[] { };
        }
    }

    /// <summary>
    /// Compares paths element by element, ignoring case under the invariant culture, so "sales
    /// (database)" and "Sales (Database)" are the same key.
    /// </summary>
    public sealed class StringArrayComparer : IEqualityComparer<string[]>
    {
        public bool Equals(string[] x, string[] y)
        {
            // Two null arrays are equal; a single null array or a difference in length makes them
            // unequal.
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null || x.Length != y.Length)
            {
                return false;
            }

            for (int i = 0; i < x.Length; i++)
            {
                if (!string.Equals(x[i], y[i], StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        public int GetHashCode(string[] array)
        {
            // A null or empty array hashes to 0.
            if (array == null || array.Length == 0)
            {
                return 0;
            }

            // XOR of the element hashes: equal arrays always give equal hashes, and element order
            // doesn't change the result, so ["A","B"] and ["B","A"] share a hash and Equals tells
            // them apart; null or empty elements add 0.
            int hash = 0;
            for (int i = 0; i < array.Length; i++)
            {
                hash ^= string.IsNullOrEmpty(array[i]) ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(array[i]);
            }

            return hash;
        }
    }	
}
