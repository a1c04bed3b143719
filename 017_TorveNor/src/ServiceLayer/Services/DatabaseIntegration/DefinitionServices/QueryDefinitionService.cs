/*
 * Manages stored database query definitions and runs SQL either on a local background thread or by
 * queuing an instruction for a remote agent. Most operations come in three parts. A Start method
 * registers an asynchronous request and returns its id. A Get...Result method reads the finished
 * value from AsyncRequestHolder under "_queryCount" or "_queryPreview". A Sync wrapper waits on
 * the id, turning Pending into a timeout error and Failed into a BusinessRuleException. With no
 * agent, the Sync wrappers instead call the driver directly on the caller's thread. Saving a
 * data-returning query also builds a dynamic data structure from its result columns and links it
 * to the definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Utilities.Profiler;
using DatabaseDrivers = TorveNor.Data.ORMapper.DatabaseDrivers;
using DynamicORM = TorveNor.Data.ORMapper.DynamicORM;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    /// <summary>
    /// Registered under IQueryDefinitionService and built on BaseEntityService for
    /// DatabaseQueryDefinition. The inherited Save, GetByFolderID and orm members persist the
    /// definitions. The request handling delegates to DatabaseDriversHelper, AgentService and
    /// AsyncRequestHolder.
    /// </summary>
    [AutoRegisterService("QueryDefinitionService", typeof(IQueryDefinitionService))]
    public class QueryDefinitionService : BaseEntityService<DatabaseQueryDefinition>, IQueryDefinitionService
    {
        /// <summary>
        /// Cache behind DirectInstance. Once it is set, every later access returns it without
        /// consulting ServicesHolder again.
        /// </summary>
        private static IQueryDefinitionService directInstance;
        /// <summary>
        /// Namespace in which GetDataStructure creates the dynamic types built from query result
        /// columns.
        /// </summary>
        internal const string DATA_TYPE_NAME_SPACE = "QueryDefinition.Types";

        #region Properties

        #region IQueryDefinitionService
        /// <summary>
        /// Looks the service up in ServicesHolder, registering a new QueryDefinitionService on
        /// first use when none is there. Callers receive whatever object the holder returns, which
        /// may be an IAspectWrapper rather than this class.
        /// </summary>
        public static IQueryDefinitionService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IQueryDefinitionService)))
                {
                    ServicesHolder.RegisterService(typeof(IQueryDefinitionService), new QueryDefinitionService());
                }
                return ServicesHolder.GetService<IQueryDefinitionService>();
            }
        }

        public static IQueryDefinitionService DirectInstance
        {
            get
            {
                if (directInstance != null) return directInstance;
                // When Instance is an IAspectWrapper, this takes the service object it wraps. The
                // as-cast yields null if that object does not implement IQueryDefinitionService.
                directInstance = (Instance as IAspectWrapper)?.ServiceInstance as IQueryDefinitionService;
                // Instance itself is cached only when it is not a wrapper. A wrapper whose inner
                // object is not the interface leaves the cache null, so the getter returns null
                // and repeats the lookup on the next access.
                if (directInstance == null && !(Instance is IAspectWrapper))
                {
                    directInstance = Instance;
                }
                return directInstance;
            }
        }
        #endregion

        #endregion // Properties

        /// <summary>
        /// Logger in the "Database" category. The worker threads below log each exception here
        /// before marking their request failed.
        /// </summary>
        readonly Log log = new Log("Database");
        #region IQueryDefinitionService
        
        /// <summary>
        /// Returns two groups, folder-owned queries first. The first group holds definitions stored
        /// in the database folder with an empty DatabaseName. The second holds definitions whose
        /// database_name column equals this database's entity name. When the folder or its
        /// DatabaseData is missing, only the first group comes back.
        /// </summary>
        [UserCheck]
        public DatabaseQueryDefinition[] GetQueries(AbstractUserContext context, string databaseId)
        {
            // validate parameters
            if (databaseId == null)
                throw new ArgumentNullException(nameof(databaseId));
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            // get all queries owned by this database
            List<DatabaseQueryDefinition> qs = new List<DatabaseQueryDefinition>(
                GetByFolderID(context, databaseId)
                    // filter for only those that aren't based on a system database type
                    .Where(t => string.IsNullOrEmpty(t.DatabaseName)).ToArray()
            );
            // get the database folder
            Folder.Folder f = FolderService.Instance.GetByID(context, databaseId);
            // get the database folder's extension data
            if (f == null)
                return qs.ToArray();
            // The extension data supplies the entity name that the database_name lookup matches.
            // Without it that lookup cannot be formed, so only the folder-owned list is returned.
            DatabaseData data = f.GetExtensionData<DatabaseData>();
            if (data == null)
                return qs.ToArray();

            // find all queries who's database is based on this
            qs.AddRange((DatabaseQueryDefinition[])this.orm.Fetch(new WhereCondition[] { new FieldWhereCondition("database_name", QueryMatchType.Equals, data.GetEntity().EntityName) }));

            return qs.ToArray();
        }


        /// <summary>
        /// Sets the folder, validates the entity name as a data type name and saves the definition.
        /// For a data-returning query it first builds the dynamic structure, which may execute the
        /// query, and adds it under a system user context. It then saves the query and stores a
        /// DatabaseDefinitionType row linking query.DefinitionId, read after Save, to the type's
        /// full name.
        /// </summary>
        [UserCheck]
        public void AddQuery(AbstractUserContext context, string folderId, DatabaseQueryDefinition query, QueryPreview preview)
        {
            // validate parameters
            if (folderId == null)
                throw new ArgumentNullException(nameof(folderId));
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (query == null)
                throw new ArgumentNullException(nameof(query));

            // save query to database
            query.EntityFolderID = folderId;

            // A null result means the name passed. Any message aborts before anything is saved or
            // any type is created, although EntityFolderID has already been set on the passed
            // object.
            string error = StringUtils.ValidateDataTypeName(query.EntityName);
            if (error != null) throw new BusinessRuleException("Error saving Query Definition : " + error);

            // A query that returns no result set needs no dynamic type, so only the definition
            // itself is stored.
            if (!query.ReturnsData)
            {
                this.Save(context, query);
                return;
            }

            // Runs before Save, so a failing or timed-out preview query throws before the
            // definition is stored.
            DefinedDataStructure ds = GetDataStructure(query, preview);
            DataStructureService.Instance.AddDataStructure(new SystemUserContext(), ds);
            this.Save(context, query);

            DatabaseDefinitionType type = new DatabaseDefinitionType
            {
                DefinitionId = query.DefinitionId,
                DefinitionTypeFullName = ds.DataTypeFullName
            };
            // Link row mapping the definition id to the generated type. UpdateQuery adds such a
            // row only when it has to create the type.
            new ORM<DatabaseDefinitionType>().Store(type);
        }

        /// <summary>
        /// Unlike AddQuery, this neither validates the name nor sets the folder. For data-returning
        /// queries the type is rebuilt from the current preview. It is updated when one already
        /// exists for DefinitionId, otherwise added and linked as in AddQuery. The definition is
        /// saved last, so a preview failure leaves the stored definition untouched.
        /// </summary>
        [UserCheck]
        public void UpdateQuery(AbstractUserContext context, DatabaseQueryDefinition query, QueryPreview preview)
        {
            // validate parameters
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (query == null)
                throw new ArgumentNullException(nameof(query));

            // save query to database
            if (!query.ReturnsData)
            {
                this.Save(context, query);
                return;
            }

            // update query's dynamic type
            DefinedDataStructure ds = GetDataStructure(query, preview);

            // GetDataStructure uses the same check to decide whether to create a new structure, so
            // the add branch here pairs with a freshly created one.
            if (DatabaseDefinitionsHelper.IsDynamicTypeExist(query.DefinitionId))
            {
                DataStructureService.Instance.UpdateDataStructure(new SystemUserContext(), ds);
            }
            else
            {
                DataStructureService.Instance.AddDataStructure(new SystemUserContext(), ds);

                DatabaseDefinitionType type = new DatabaseDefinitionType
                {
                    DefinitionId = query.DefinitionId,
                    DefinitionTypeFullName = ds.DataTypeFullName
                };
                new ORM<DatabaseDefinitionType>().Store(type);
            }

            this.Save(context, query);
        }

        /// <summary>
        /// Get the status of the request
        /// </summary>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public RequestStatus GetRequestStatus(AbstractUserContext context, string requestId)
        {
            // Fixed 45-second wait, passed as maxTime to AsyncRequestHolder.GetRequestStatus.
            return GetRequestStatusWithTimeout(context, requestId, TimeSpan.FromSeconds(45));
        }

        public RequestStatus GetRequestStatusWithTimeout(AbstractUserContext context, string requestId, TimeSpan maxTime)
        {
            return AsyncRequestHolder.GetRequestStatus(context, requestId, maxTime);
        }

        /// <summary>
        /// Returns the message recorded by SetRequestFailed; for the local worker threads here,
        /// that is ex.Message.
        /// </summary>
        public string GetRequestError(AbstractUserContext context, string requestId)
        {
            return AsyncRequestHolder.GetRequestError(context, requestId);
        }

        /// <summary>
        /// With an empty agentId the statement runs on the calling thread and its count is returned
        /// with no request id. Otherwise it starts a request through DirectInstance and polls with
        /// the standard period and check count. Complete reads "_queryCount". Pending means the
        /// polls ran out and becomes a timeout BusinessRuleException. Failed carries the stored
        /// error. Any other status returns 0.
        /// </summary>
        public long RunQuerySync(AbstractUserContext context, DataBaseTypeEnum dbType, string connectionString, string query, DataPair[] parameters, string agentId, string databaseFolderId)
        {
            if (String.IsNullOrEmpty(agentId))
            {
                return DatabaseDrivers.DatabaseDriversHelper.ExecuteNonQuery(dbType, connectionString, query, parameters, databaseFolderId);
            }

            string requestId = DirectInstance.StartRunQuery(context, dbType, connectionString, query, parameters, agentId, databaseFolderId);

            RequestStatus status = AsyncRequestHolder.WaitForRequest(requestId, AsyncRequest.CHECK_STATUS_PERIOD, AsyncRequest.MAX_NUMBER_CHECK_STATUS);

            switch (status)
            {
                case RequestStatus.Complete:
                    return DirectInstance.GetRunQueryResult(context, requestId);
                case RequestStatus.Pending:
                    throw new BusinessRuleException(String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId));
                case RequestStatus.Failed:
                    string error = AsyncRequestHolder.GetRequestError(context, requestId);
                    throw new BusinessRuleException(String.Format("Failed to run query due to an error: {0}", error));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Validates the connection string and query text. Then it either runs ExecuteNonQuery on a
        /// new background thread or queues an agent instruction. Both paths return at once with an
        /// id usable with the AsyncRequestHolder status, error and result methods.
        /// </summary>
        public string StartRunQuery(AbstractUserContext userContext, DataBaseTypeEnum dbType, string connectionString, string query, DataPair[] parameters, string agentId, string databaseFolderId)
        {
            // capture profile context (see if reported profiler then takes it for itself)
            var pcontext = ProfilerService.ProfileContext;

            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            if (String.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("query");
            }

            if (String.IsNullOrEmpty(agentId))
            {
                // Registered before the thread starts, so the id is known to the holder even if
                // the worker finishes first.
                AsyncRequest request = AsyncRequestHolder.RegisterNew();
                
                (new Thread(new ThreadStart(() =>
                {
                    // The profiler scope covers the worker's whole run under the name "Run Query
                    // Async".
                    using (ProfilerService.StartProfile(ProfilerType.Method, "Run Query Async", "", 0))
                    {
                        // Installs on this worker the profile context captured from the caller's
                        // thread; the matching reset to null follows the try/catch.
                        ProfilerService.ProfileContext = pcontext;
                        try
                        {
                            // On success the driver's returned count becomes the request result,
                            // read back later by GetRunQueryResult.
                            AsyncRequestHolder.SetRequestComplete(request.Id, DatabaseDrivers.DatabaseDriversHelper.ExecuteNonQuery(dbType, connectionString, query, parameters, databaseFolderId));
                        }
                        catch (Exception ex)
                        {
                            // Nothing is rethrown from the thread. The exception is logged and
                            // only its Message is kept as the request error.
                            log.Warn(ex, "Run Query");
                            AsyncRequestHolder.SetRequestFailed(request.Id, ex.Message);
                        }
                        ProfilerService.ProfileContext = null;
                    }
                })) { IsBackground = true }).Start();

                return request.Id;
            }

            // The instruction's new GUID doubles as the returned request id, so status and result
            // lookups for agent work use that GUID. The handler type string selects the agent-side
            // handler. Data carries the connection string, database type, query text, parameters
            // and ConnectionUtilities' connection timeout.
            AgentInstructions instructions = new AgentInstructions
            {
                Id = Guid.NewGuid().ToString(),
                EntityName = "Database ExecuteNonQuery",
                MustBeCompletedBy = DateUtilities.Now(), // just say now :) - we don't want to just stick it off onto the long-term scheduler
                Priority = 4, // Super high!!!
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.DatabaseIntegration.ExecuteNonQueryHandler",
                Data = new DataPair[]
                    {
                        new DataPair("_connection_string", connectionString),
                        new DataPair("_database_type", dbType),
                        new DataPair("_query", query),
                        new DataPair("_parameters", parameters),
                        new DataPair("_dbtimeout", ConnectionUtilities.GetConnectionTimeout())
                    }
            };

            // This only queues the instruction; the method returns without waiting, and callers
            // poll with the returned id.
            AgentService.Instance.InstructAgent(userContext, agentId, instructions);

            return instructions.Id;
        }

        /// <summary>
        /// Reads the long stored under "_queryCount". Both RunQuerySync and RunQueryForCountSync
        /// read their result through this method.
        /// </summary>
        public long GetRunQueryResult(AbstractUserContext context, string requestId)
        {
            return AsyncRequestHolder.GetRequestResult<long>(context, requestId, "_queryCount");
        }

        /// <summary>
        /// Same structure as RunQuerySync but calls GetQueryCount. On Complete it reads through
        /// GetRunQueryResult, which uses the same "_queryCount" key as GetRunQueryForCountResult.
        /// </summary>
        public long RunQueryForCountSync(AbstractUserContext context, DataBaseTypeEnum dbType, string connectionString, string query, DataPair[] parameters, string agentId, string databaseFolderId)
        {
            if (String.IsNullOrEmpty(agentId))
            {
                return DatabaseDrivers.DatabaseDriversHelper.GetQueryCount(dbType, connectionString, query, parameters, databaseFolderId);
            }

            string requestId = DirectInstance.StartRunQueryForCount(context, dbType, connectionString, query, parameters, agentId, databaseFolderId);

            RequestStatus status = AsyncRequestHolder.WaitForRequest(requestId, AsyncRequest.CHECK_STATUS_PERIOD, AsyncRequest.MAX_NUMBER_CHECK_STATUS);

            switch (status)
            {
                case RequestStatus.Complete:
                    return DirectInstance.GetRunQueryResult(context, requestId);
                case RequestStatus.Pending:
                    throw new BusinessRuleException(String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId));
                case RequestStatus.Failed:
                    string error = AsyncRequestHolder.GetRequestError(context, requestId);
                    throw new BusinessRuleException(String.Format("Failed to run query for count due to an error: {0}", error));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same flow as StartRunQuery, using GetQueryCount locally and the ExecuteForCountHandler
        /// for agents.
        /// </summary>
        public string StartRunQueryForCount(AbstractUserContext userContext, DataBaseTypeEnum dbType, string connectionString, string query, DataPair[] parameters, string agentId, string databaseFolderId)
        {
            // capture profile context (see if reported profiler then takes it for itself)
            var pcontext = ProfilerService.ProfileContext;

            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            if (String.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("query");
            }

            if (String.IsNullOrEmpty(agentId))
            {
                AsyncRequest request = AsyncRequestHolder.RegisterNew();

                (new Thread(new ThreadStart(() =>
                {
                    // This worker opens no profiler scope, unlike the other local workers in this
                    // class; it only installs and later clears the captured profile context.
                    ProfilerService.ProfileContext = pcontext;
                    try
                    {
                        AsyncRequestHolder.SetRequestComplete(request.Id, DatabaseDrivers.DatabaseDriversHelper.GetQueryCount(dbType, connectionString, query, parameters, databaseFolderId));
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex, "Run Query For Count");
                        AsyncRequestHolder.SetRequestFailed(request.Id, ex.Message);
                    }
                    ProfilerService.ProfileContext = null;
                })) { IsBackground = true }).Start();


                return request.Id;

            }

            AgentInstructions instructions = new AgentInstructions
            {
                Id = Guid.NewGuid().ToString(),
                EntityName = "Database GetQueryCount",
                MustBeCompletedBy = DateUtilities.Now(), // just say now :) - we don't want to just stick it off onto the long-term scheduler
                Priority = 4, // Super high!!!
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.DatabaseIntegration.ExecuteForCountHandler",
                Data = new DataPair[]
                    {
                        new DataPair("_connection_string", connectionString),
                        new DataPair("_database_type", dbType),
                        new DataPair("_query", query),
                        new DataPair("_parameters", parameters),
                         new DataPair("_dbtimeout", ConnectionUtilities.GetConnectionTimeout())
                    }
            };

            AgentService.Instance.InstructAgent(userContext, agentId, instructions);

            return instructions.Id;
        }

        public long GetRunQueryForCountResult(AbstractUserContext context, string requestId)
        {
            return AsyncRequestHolder.GetRequestResult<long>(context, requestId, "_queryCount");
        }

        /// <summary>
        /// Returns result rows as a QueryPreview, with limit passed to the driver locally or as
        /// "_limit" to the agent. On Complete the result is read with
        /// UserContextHolder.GetCurrent() rather than the passed context. Any other status yields
        /// null.
        /// </summary>
        public QueryPreview RunQueryForResultsSync(AbstractUserContext context, DataBaseTypeEnum dbType, string connectionString, string query, DataPair[] parameters, int? limit, string agentId, string databaseFolderId)
        {
            if (String.IsNullOrEmpty(agentId))
            {
                return DatabaseDrivers.DatabaseDriversHelper.ExecuteWithResults(dbType, connectionString, query, parameters, limit, databaseFolderId);
            }

            string requestId = DirectInstance.StartRunQueryForResults(context, dbType, connectionString, query, parameters, limit, agentId, databaseFolderId);

            RequestStatus status = AsyncRequestHolder.WaitForRequest(requestId, AsyncRequest.CHECK_STATUS_PERIOD, AsyncRequest.MAX_NUMBER_CHECK_STATUS);

            switch (status)
            {
                case RequestStatus.Complete:
                    return DirectInstance.GetRunQueryForResultsResult(UserContextHolder.GetCurrent(), requestId);
                case RequestStatus.Pending:
                    throw new BusinessRuleException(String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId));
                case RequestStatus.Failed:
                    string error = AsyncRequestHolder.GetRequestError(context, requestId);
                    throw new BusinessRuleException(String.Format("Failed to run query for results due to an error: {0}", error));
                default:
                    return null;
            }
        }

        /// <summary>
        /// The only Start method in this class marked [UserCheck]. GetDataStructure calls it
        /// directly on this instance.
        /// </summary>
        [UserCheck]
        public string StartRunQueryForResults(AbstractUserContext userContext, DataBaseTypeEnum dbType, string connectionString, string query, DataPair[] parameters, int? limit, string agentId, string databaseFolderId)
        {
            // capture profile context (see if reported profiler then takes it for itself)
            var pcontext = ProfilerService.ProfileContext;

            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            if (String.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("query");
            }

            if (String.IsNullOrEmpty(agentId))
            {
                AsyncRequest request = AsyncRequestHolder.RegisterNew();
                
                (new Thread(new ThreadStart(() =>
                {
                    using (ProfilerService.StartProfile(ProfilerType.Method, "Run Query Async", "", 0))
                    {
                        ProfilerService.ProfileContext = pcontext;
                        try
                        {
                            // The QueryPreview object itself becomes the request result, read back
                            // under "_queryPreview".
                            AsyncRequestHolder.SetRequestComplete(request.Id, DatabaseDrivers.DatabaseDriversHelper.ExecuteWithResults(dbType, connectionString, query, parameters, limit, databaseFolderId));
                        }
                        catch (Exception ex)
                        {
                            log.Warn(ex, "Run Query for Results");
                            AsyncRequestHolder.SetRequestFailed(request.Id, ex.Message);
                        }
                        ProfilerService.ProfileContext = null;
                    }
                })) { IsBackground = true }).Start();


                return request.Id;
            }

            AgentInstructions instructions = new AgentInstructions
            {
                Id = Guid.NewGuid().ToString(),
                EntityName = "Database ExecuteWithResults",
                MustBeCompletedBy = DateUtilities.Now(), // just say now :) - we don't want to just stick it off onto the long-term scheduler
                Priority = 4, // Super high!!!
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.DatabaseIntegration.ExecuteWithResultsHandler",
                Data = new DataPair[]
                    {
                        new DataPair("_connection_string", connectionString),
                        new DataPair("_database_type", dbType),
                        new DataPair("_query", query),
                        new DataPair("_parameters", parameters),
                        new DataPair("_limit", limit),
                         new DataPair("_dbtimeout", ConnectionUtilities.GetConnectionTimeout())
                    }
            };

            AgentService.Instance.InstructAgent(userContext, agentId, instructions);

            return instructions.Id;
        }

        public QueryPreview GetRunQueryForResultsResult(AbstractUserContext context, string requestId)
        {
            return AsyncRequestHolder.GetRequestResult<QueryPreview>(context, requestId, "_queryPreview");
        }

        /// <summary>
        /// Local runs return directly. For agent runs the wait value is derived from the
        /// statement's own timeout rather than the standard period, and the result is read from
        /// "_queryCount".
        /// </summary>
        public long RunNoReturnSqlStatementSync(AbstractUserContext context, DataBaseTypeEnum dbType, string connectionString, NoReturnSqlStatement statement, string agentId, string databaseFolderId)
        {
            if (String.IsNullOrEmpty(agentId))
            {
                return DatabaseDrivers.DatabaseDriversHelper.RunNoReturnSqlStatement(dbType, connectionString, statement, databaseFolderId);
            }

            string requestId = DirectInstance.StartRunNoReturnSqlStatement(context, dbType, connectionString, statement, agentId, databaseFolderId);

            // 30000 applies when the statement is not a BaseNoReturnSql or has no CommandTimeout.
            // Otherwise seconds become milliseconds; for example, CommandTimeout 120 gives 120000.
            // The value goes where other waits pass CHECK_STATUS_PERIOD, with the same
            // MAX_NUMBER_CHECK_STATUS.
            int timeout = 30000; // default timeout in the function
            if (statement is BaseNoReturnSql)
            {
                if ((statement as BaseNoReturnSql).CommandTimeout != null)
                {
                    timeout = (statement as BaseNoReturnSql).CommandTimeout.Value * 1000;
                }
            }

            RequestStatus status = AsyncRequestHolder.WaitForRequest(requestId, timeout, AsyncRequest.MAX_NUMBER_CHECK_STATUS);

            switch (status)
            {
                case RequestStatus.Complete:
                    return DirectInstance.GetRunNoReturnSqlStatementResult(context, requestId);
                case RequestStatus.Pending:
                    throw new BusinessRuleException(String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId));
                case RequestStatus.Failed:
                    string error = AsyncRequestHolder.GetRequestError(context, requestId);
                    throw new BusinessRuleException(String.Format("Failed to run sql statement due to an error: {0}", error));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Runs an insert and returns the identity from getLastId, with no direct synchronous path:
        /// both branches create a request and the method then waits on it. Locally,
        /// InsertAndReturnIdentity gets both statements on a background thread. For an agent, only
        /// the rendered insert SQL and its parameters go to the no-return handler, and getLastId is
        /// not sent. The value comes from "_queryCount" via GetRunQueryForCountResult with
        /// UserContextHolder.GetCurrent().
        /// </summary>
        public long RunInsertAndGetLastId(AbstractUserContext context, DataBaseTypeEnum dbType, string connectionString, NoReturnSqlStatement insertStatement, SqlStatementCommand getLastId, string agentId, string databaseFolderId)
        {
            // capture profile context (see if reported profiler then takes it for itself)
            var pcontext = ProfilerService.ProfileContext;

            // Set by whichever branch runs; the wait below then uses it for both.
            string requestId = null;

            if (String.IsNullOrEmpty(agentId))
            {
                AsyncRequest request = AsyncRequestHolder.RegisterNew();
                
                (new Thread(new ThreadStart(() =>
                {
                    using (ProfilerService.StartProfile(ProfilerType.Method, "Run Insert and Get ID Async", "", 0))
                    {
                        ProfilerService.ProfileContext = pcontext;
                        try
                        {
                            AsyncRequestHolder.SetRequestComplete(request.Id, DatabaseDrivers.DatabaseDriversHelper.InsertAndReturnIdentity(dbType, connectionString, insertStatement, getLastId, databaseFolderId));
                        }
                        catch (Exception ex)
                        {
                            log.Warn(ex, "Insert and get last id");
                            AsyncRequestHolder.SetRequestFailed(request.Id, ex.Message);
                        }
                        ProfilerService.ProfileContext = null;
                    }
                })) { IsBackground = true }).Start();

                requestId = request.Id;
            }
            else
            {
                // The driver renders the statement to SQL text on this side, so the agent receives
                // plain SQL and parameter pairs rather than the statement object.
                var driver = DatabaseDrivers.DatabaseDriversHelper.GetDriver(dbType, connectionString, databaseFolderId);
                var realInsertQry = insertStatement.GetSql(driver);

                DataPair[] parameters = null;
                // Only statements implementing IStatementHasParameters supply parameters; any
                // other statement sends "_parameters" as null.
                if (typeof(IStatementHasParameters).IsAssignableFrom(insertStatement.GetType()))
                {
                    parameters = ((IStatementHasParameters)insertStatement).GetParametersAsPairs(driver);
                }

                AgentInstructions instructions = new AgentInstructions
                {
                    Id = Guid.NewGuid().ToString(),
                    EntityName = "Database SQL Statement",
                    MustBeCompletedBy = DateUtilities.Now(), // just say now :) - we don't want to just stick it off onto the long-term scheduler
                    Priority = 4, // Super high!!!
                    AgentInstructionHanlderType = "Decisions.Agent.Handlers.DatabaseIntegration.RunNoReturnSQLStatementHandler",
                    Data = new DataPair[]
                        {
                            new DataPair("_connection_string", connectionString),
                            new DataPair("_database_type", dbType),
                            new DataPair("_statement", realInsertQry),
                            new DataPair("_parameters", parameters),
                             new DataPair("_dbtimeout", ConnectionUtilities.GetConnectionTimeout())
                        }
                };

                AgentService.Instance.InstructAgent(context, agentId, instructions);

                requestId = instructions.Id;
            }

            // Waits with the standard period and check count regardless of the insert statement's
            // CommandTimeout.
            RequestStatus status = AsyncRequestHolder.WaitForRequest(requestId, AsyncRequest.CHECK_STATUS_PERIOD, AsyncRequest.MAX_NUMBER_CHECK_STATUS);

            switch (status)
            {
                case RequestStatus.Complete:
                    return DirectInstance.GetRunQueryForCountResult(UserContextHolder.GetCurrent(), requestId);
                case RequestStatus.Pending:
                    throw new BusinessRuleException(String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId));
                case RequestStatus.Failed:
                    string error = AsyncRequestHolder.GetRequestError(context, requestId);
                    throw new BusinessRuleException(String.Format("Failed to run sql statement due to an error: {0}", error));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Checks the connection string and statement, not any query text. Locally it runs
        /// RunNoReturnSqlStatement on a background thread. For an agent it renders SQL and
        /// parameters with the driver for dbType and queues them for the no-return handler.
        /// </summary>
        public string StartRunNoReturnSqlStatement(AbstractUserContext userContext, DataBaseTypeEnum dbType, string connectionString, NoReturnSqlStatement statement, string agentId, string databaseFolderId)
        {
            // capture profile context (see if reported profiler then takes it for itself)
            var pcontext = ProfilerService.ProfileContext;

            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            if (statement == null)
            {
                throw new ArgumentNullException("statement");
            }

            if (String.IsNullOrEmpty(agentId))
            {
                AsyncRequest request = AsyncRequestHolder.RegisterNew();

                (new Thread(new ThreadStart(() =>
                {
                    using (ProfilerService.StartProfile(ProfilerType.Method, "Run No Return Sql Async", "", 0))
                    {
                        ProfilerService.ProfileContext = pcontext;
                        try
                        {
                            AsyncRequestHolder.SetRequestComplete(request.Id, DatabaseDrivers.DatabaseDriversHelper.RunNoReturnSqlStatement(dbType, connectionString, statement, databaseFolderId));
                        }
                        catch (Exception ex)
                        {
                            log.Warn(ex, "Run no return sql statement");
                            AsyncRequestHolder.SetRequestFailed(request.Id, ex.Message);
                        }
                        ProfilerService.ProfileContext = null;
                    }
                })) { IsBackground = true }).Start();

                return request.Id;

            }

            // The driver is fetched only on the agent path, because the local helper call takes
            // the statement object itself.
            var driver = DatabaseDrivers.DatabaseDriversHelper.GetDriver(dbType, connectionString, databaseFolderId);
            var realInsertQry = statement.GetSql(driver);

            DataPair[] parameters = null;
            if (typeof(IStatementHasParameters).IsAssignableFrom(statement.GetType()))
            {
                parameters = ((IStatementHasParameters)statement).GetParametersAsPairs(driver);
            }

            AgentInstructions instructions = new AgentInstructions
            {
                Id = Guid.NewGuid().ToString(),
                EntityName = "Database SQL Statement",
                MustBeCompletedBy = DateUtilities.Now(), // just say now :) - we don't want to just stick it off onto the long-term scheduler
                Priority = 4, // Super high!!!
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.DatabaseIntegration.RunNoReturnSQLStatementHandler",
                Data = new DataPair[]
                    {
                        new DataPair("_connection_string", connectionString),
                        new DataPair("_database_type", dbType),
                        new DataPair("_statement", realInsertQry),
                        new DataPair("_parameters", parameters),
                        new DataPair("_dbtimeout", ConnectionUtilities.GetConnectionTimeout())
                    }
            };

            AgentService.Instance.InstructAgent(userContext, agentId, instructions);

            return instructions.Id;
        }

        /// <summary>
        /// A no-return statement's result shares the "_queryCount" key with the count queries.
        /// </summary>
        public long GetRunNoReturnSqlStatementResult(AbstractUserContext context, string requestId)
        {
            return AsyncRequestHolder.GetRequestResult<long>(context, requestId, "_queryCount");
        }

        /// <summary>
        /// Runs a statement that returns a result set. Locally the preview is returned directly.
        /// For agents the wait uses CommandTimeout in milliseconds or 30000; for example, 45
        /// seconds gives 45000. The preview is read with UserContextHolder.GetCurrent(), and an
        /// unexpected status returns null.
        /// </summary>
        public QueryPreview RunReturnSetSQLStatementSync(AbstractUserContext context, DataBaseTypeEnum dbType, string connectionString, ReturnSetSQLStatement statement, string agentId, string databaseFolderId)
        {
            if (String.IsNullOrEmpty(agentId))
            {
                return DatabaseDrivers.DatabaseDriversHelper.RunReturnSetSQLStatement(dbType, connectionString, statement, databaseFolderId);
            }

            string requestId = DirectInstance.StartRunReturnSetSQLStatement(context, dbType, connectionString, statement, agentId, databaseFolderId);

            int timeout = 30000; // default timeout in the function
            if (statement.CommandTimeout != null)
            {
                timeout = statement.CommandTimeout.Value * 1000;
            }

            // this allows the agent a long time to execute the statement
            RequestStatus status = AsyncRequestHolder.WaitForRequest(requestId, timeout, AsyncRequest.MAX_NUMBER_CHECK_STATUS);

            switch (status)
            {
                case RequestStatus.Complete:
                    return DirectInstance.GetRunReturnSetSQLStatementResult(UserContextHolder.GetCurrent(), requestId);
                case RequestStatus.Pending:
                    throw new BusinessRuleException(String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId));
                case RequestStatus.Failed:
                    string error = AsyncRequestHolder.GetRequestError(context, requestId);
                    throw new BusinessRuleException(String.Format("Failed to run a statement due to an error: {0}", error));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same shape as StartRunNoReturnSqlStatement, using RunReturnSetSQLStatement locally and
        /// the return-set handler for agents. The finished value is a QueryPreview read from
        /// "_queryPreview".
        /// </summary>
        public string StartRunReturnSetSQLStatement(AbstractUserContext userContext, DataBaseTypeEnum dbType, string connectionString, ReturnSetSQLStatement statement, string agentId, string databaseFolderId)
        {
            // capture profile context (see if reported profiler then takes it for itself)
            var pcontext = ProfilerService.ProfileContext;

            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            if (statement == null)
            {
                throw new ArgumentNullException("statement");
            }

            if (String.IsNullOrEmpty(agentId))
            {
                AsyncRequest request = AsyncRequestHolder.RegisterNew();
                 
                (new Thread(new ThreadStart(() =>
                {
                    using (ProfilerService.StartProfile(ProfilerType.Method, "Run Return Sql Async", "", 0))
                    {
                        ProfilerService.ProfileContext = pcontext;
                        try
                        {
                            AsyncRequestHolder.SetRequestComplete(request.Id, DatabaseDrivers.DatabaseDriversHelper.RunReturnSetSQLStatement(dbType, connectionString, statement, databaseFolderId));
                        }
                        catch (Exception ex)
                        {
                            log.Warn(ex, "Run return set sql");
                            AsyncRequestHolder.SetRequestFailed(request.Id, ex.Message);
                        }
                        ProfilerService.ProfileContext = null;
                    }
                })) { IsBackground = true }).Start();

                return request.Id;
                
            }

            var driver = DatabaseDrivers.DatabaseDriversHelper.GetDriver(dbType, connectionString, databaseFolderId);
            var realInsertQry = statement.GetSql(driver);

            DataPair[] parameters = null;
            if (typeof(IStatementHasParameters).IsAssignableFrom(statement.GetType()))
            {
                parameters = ((IStatementHasParameters)statement).GetParametersAsPairs(driver);
            }

            AgentInstructions instructions = new AgentInstructions
            {
                Id = Guid.NewGuid().ToString(),
                EntityName = "Database SQL Statement Return Results",
                MustBeCompletedBy = DateUtilities.Now(), // just say now :) - we don't want to just stick it off onto the long-term scheduler
                Priority = 4, // Super high!!!
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.DatabaseIntegration.RunReturnSetSQLStatementHandler",
                Data = new DataPair[]
                    {
                        new DataPair("_connection_string", connectionString),
                        new DataPair("_database_type", dbType),
                        new DataPair("_statement", realInsertQry),
                        new DataPair("_parameters", parameters),
                        new DataPair("_dbtimeout", ConnectionUtilities.GetConnectionTimeout())
                    }
            };

            AgentService.Instance.InstructAgent(userContext, agentId, instructions);

            return instructions.Id;
        }

        public QueryPreview GetRunReturnSetSQLStatementResult(AbstractUserContext context, string requestId)
        {
            return AsyncRequestHolder.GetRequestResult<QueryPreview>(context, requestId, "_queryPreview");
        }

        /// <summary>
        /// Runs a ReturnSetSQLStatement through the count variants of the driver call and agent
        /// handler and returns a long. It uses the same CommandTimeout-to-milliseconds wait as
        /// RunReturnSetSQLStatementSync, but reads the result with the passed context.
        /// </summary>
        public long RunReturnCountSQLStatementSync(AbstractUserContext context, DataBaseTypeEnum dbType, string connectionString, ReturnSetSQLStatement statement, string agentId, string databaseFolderId)
        {
            if (String.IsNullOrEmpty(agentId))
            {
                return DatabaseDrivers.DatabaseDriversHelper.RunReturnCountSQLStatement(dbType, connectionString, statement, databaseFolderId);
            }

            string requestId = DirectInstance.StartRunReturnCountSQLStatement(context, dbType, connectionString, statement, agentId, databaseFolderId);

            int timeout = 30000; // default timeout in the function
            if (statement.CommandTimeout != null)
            {
                timeout = statement.CommandTimeout.Value * 1000;
            }

            // this allows the agent a long time to execute the statement
            RequestStatus status = AsyncRequestHolder.WaitForRequest(requestId, timeout, AsyncRequest.MAX_NUMBER_CHECK_STATUS);

            switch (status)
            {
                case RequestStatus.Complete:
                    return DirectInstance.GetRunReturnCountSQLStatementResult(context, requestId);
                case RequestStatus.Pending:
                    throw new BusinessRuleException(String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId));
                case RequestStatus.Failed:
                    string error = AsyncRequestHolder.GetRequestError(context, requestId);
                    throw new BusinessRuleException(String.Format("Failed to run a statement due to an error: {0}", error));
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Start counterpart for the count variant: RunReturnCountSQLStatement on a background
        /// thread, or the RunReturnCountSQLStatementHandler on an agent; the result lands under
        /// "_queryCount".
        /// </summary>
        public string StartRunReturnCountSQLStatement(AbstractUserContext userContext, DataBaseTypeEnum dbType, string connectionString, ReturnSetSQLStatement statement, string agentId, string databaseFolderId)
        {
            // capture profile context (see if reported profiler then takes it for itself)
            var pcontext = ProfilerService.ProfileContext;

            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }

            if (statement == null)
            {
                throw new ArgumentNullException("statement");
            }

            if (String.IsNullOrEmpty(agentId))
            {
                AsyncRequest request = AsyncRequestHolder.RegisterNew();

                (new Thread(new ThreadStart(() =>
                {
                    using (ProfilerService.StartProfile(ProfilerType.Method, "Run Return Count Async", "", 0))
                    {
                        ProfilerService.ProfileContext = pcontext;
                        try
                        {
                            AsyncRequestHolder.SetRequestComplete(request.Id, DatabaseDrivers.DatabaseDriversHelper.RunReturnCountSQLStatement(dbType, connectionString, statement, databaseFolderId));
                        }
                        catch (Exception ex)
                        {
                            log.Warn(ex, "Run sql for count");
                            AsyncRequestHolder.SetRequestFailed(request.Id, ex.Message);
                        }
                        ProfilerService.ProfileContext = null;
                    }
                })) { IsBackground = true }).Start();


                return request.Id;

            }

            var driver = DatabaseDrivers.DatabaseDriversHelper.GetDriver(dbType, connectionString, databaseFolderId);
            var realInsertQry = statement.GetSql(driver);

            DataPair[] parameters = null;
            if (typeof(IStatementHasParameters).IsAssignableFrom(statement.GetType()))
            {
                parameters = ((IStatementHasParameters)statement).GetParametersAsPairs(driver);
            }

            AgentInstructions instructions = new AgentInstructions
            {
                Id = Guid.NewGuid().ToString(),
                EntityName = "Database SQL Statement Return Count",
                MustBeCompletedBy = DateUtilities.Now(), // just say now :) - we don't want to just stick it off onto the long-term scheduler
                Priority = 4, // Super high!!!
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.DatabaseIntegration.RunReturnCountSQLStatementHandler",
                Data = new DataPair[]
                    {
                        new DataPair("_connection_string", connectionString),
                        new DataPair("_database_type", dbType),
                        new DataPair("_statement", realInsertQry),
                        new DataPair("_parameters", parameters),
                        new DataPair("_dbtimeout", ConnectionUtilities.GetConnectionTimeout())
                    }
            };

            AgentService.Instance.InstructAgent(userContext, agentId, instructions);

            return instructions.Id;
        }

        /// <summary>
        /// returns a count from the results of a query.
        /// </summary>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public long GetRunReturnCountSQLStatementResult(AbstractUserContext context, string requestId)
        {
            return AsyncRequestHolder.GetRequestResult<long>(context, requestId, "_queryCount");
        }

        #region Query Definition Types

        /// <summary>
        /// Reuses the stored structure for DefinitionId when one exists, otherwise creates a new
        /// one. It takes the column list from preview, or from a one-row run of the query when
        /// preview is null. Each column becomes a non-list integrated member. The new member array
        /// replaces ds.Children entirely, so columns no longer returned by the query drop out of
        /// the type.
        /// </summary>
        private DefinedDataStructure GetDataStructure(DatabaseQueryDefinition query, QueryPreview preview = null)
        {
            // The system user context is used so that changes to datastructures which are not owned by the current user can still be saved
            DefinedDataStructure ds = null;
            // The same system context also runs and reads the preview query below.
            AbstractUserContext context = new SystemUserContext();

            // if is not a new entity
            if (!string.IsNullOrEmpty(query.DefinitionId))
            {
                // get dynamic type
                ds = DatabaseDefinitionsHelper.GetDefinedDataStructureById(query.DefinitionId);
            }

            // A fresh type is made when the definition is new, when no stored structure was found,
            // or when IsDynamicTypeExist reports none for the id.
            if (ds == null || string.IsNullOrEmpty(query.DefinitionId) || !DatabaseDefinitionsHelper.IsDynamicTypeExist(query.DefinitionId))
            {
                // create a new dynamic type
                string newTypeName = string.Format("{0}_Query_{1}", StringUtils.StripInvalidCharactersFromLanguageName(query.DatabaseName), query.EntityName);

                // The name is "{database}_Query_{entity}"; for example, DatabaseName "Sales" and
                // EntityName "Orders" give "Sales_Query_Orders" when stripping leaves "Sales" as
                // it is. Only the database part is stripped here.
                ds = DatabaseDefinitionsHelper.CreateDefinedDataStructure(QueryDefinitionService.DATA_TYPE_NAME_SPACE, newTypeName, DatabaseDefinitionsHelper.GetQueryDefinitionTypesFolder().FolderID);
            }

            // get query preview
            QueryPreview qp = preview;
            // Without a caller-supplied preview, the query runs once with its keys' default values
            // as parameters and a limit of 1, since only the column list is used. A key with no
            // default sends null, and a query with no keys sends an empty array.
            if (preview == null)
            {
                DataPair[] queryParams = query.Keys != null && query.Keys.Length > 0 ? query.Keys.Select(k => new DataPair(k.Name, k.DefaultValue != null ? k.DefaultValue.OutputValue : null)).ToArray() : new DataPair[0];

                DatabaseData dbData = query.GetDatabaseData();

                // Uses the database's own type, connection string, agent id and entity id from
                // GetDatabaseData, and then waits on the request the same way the Sync methods do.
                string requestId = this.StartRunQueryForResults(context, dbData.DBType, dbData.ConnectionString, query.Query, queryParams, 1, dbData.AgentId, dbData.EntityId);

                // wait until the request is handled
                RequestStatus status = AsyncRequestHolder.WaitForRequest(requestId, AsyncRequest.CHECK_STATUS_PERIOD, AsyncRequest.MAX_NUMBER_CHECK_STATUS);

                switch (status)
                {
                    case RequestStatus.Complete:
                        qp = AsyncRequestHolder.GetRequestResult<QueryPreview>(context, requestId, "_queryPreview");
                        break;
                    case RequestStatus.Pending:
                        throw new BusinessRuleException(String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId));
                    case RequestStatus.Failed:
                        string error = AsyncRequestHolder.GetRequestError(context, requestId);
                        throw new BusinessRuleException(String.Format("Error executing query with results: {0}", error));
                    // Any other status leaves qp as it was.
                    default:

                        break;
                }
            }

            // find data members including lists

            List<DefinedDataTypeDataMember> dataMembers = new List<DefinedDataTypeDataMember>();

            // Each column's type is resolved by full name with nullable wrappers removed:
            // System.Nullable`1[System.Int32] becomes System.Int32, and nullability is carried
            // separately by AllowNull.
            foreach (ColumnInfo ci in qp.Columns)
            {
                Type typeInfo = TypeUtilities.FindTypeByFullName(ci.FullTypeName, true);
                if (typeInfo.IsGenericType && typeInfo.GetGenericTypeDefinition() == typeof(Nullable<>))
                    typeInfo = Nullable.GetUnderlyingType(typeInfo);

                // The property name comes from the column name. When it is longer than the
                // driver's maximum identifier length, a generated "field_" plus the next ORM
                // sequence number is used instead, for example "field_42".
                var fieldName = StringUtils.GetPropertyNameFromDataBaseFieldName(ci.ColumnName).Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier ? "field_" + ORMHelper.GetNextSequence().ToString() : StringUtils.GetPropertyNameFromDataBaseFieldName(ci.ColumnName);

                // When the property name differs from the column name, which always holds for a
                // "field_N" substitute, the original column name is kept as an override so the
                // member still maps to that column.
                dataMembers.Add(new DefinedDataTypeDataMember
                {
                    RelationshipName = fieldName,
                    IsList = false,
                    RelatedToDataType = typeInfo.FullName,
                    AllowNull = ci.AllowNull,
                    DatabaseFieldNameOverride = ci.ColumnName.Equals(fieldName) ? null : ci.ColumnName,
                    IsOverrideDatabaseFieldName = !ci.ColumnName.Equals(fieldName),
                    IsIntegratedField = true
                });
            }

            // set dynamic type members

            ds.Children = dataMembers.ToArray();

            return ds;
        }
        #endregion

        /// <summary>
        /// Looks up the driver for this database through DatabaseDataService and returns its
        /// parameter prefix, so callers can write placeholders in that driver's style.
        /// </summary>
        [UserCheck]
        public string GetPrefixVariable(AbstractUserContext context, string databaseId)
        {
            // validate input parameters
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (databaseId == null)
                throw new ArgumentNullException(nameof(databaseId));

            // return parameter prefix variable
            DatabaseDataService dbServ = DatabaseDataService.Instance;
            var driver = dbServ.GetDriver(context, databaseId);
            return driver.ParameterPrefix;
        }

        /// <summary>
        /// ReturnData selects the return-set statement with the limit. Otherwise OutputCount false
        /// selects the plain command, and OutputCount true selects the count statement without a
        /// limit. For example, ReturnData false with OutputCount true runs the count.
        /// </summary>
        private string StartExecuteByContextId(AbstractUserContext context, QueryContextInfo query, int? limit = null)
        {
            if (query.ReturnData)
                return this.StartRunReturnSetSQLStatement(context, query.Connection.DBType, query.Connection.ConnectionString, GetQueryStatement(query, limit), query.Connection.AgentId, query.Connection.EntityId);
            if (!query.OutputCount)
                return this.StartRunNoReturnSqlStatement(context, query.Connection.DBType, query.Connection.ConnectionString, GetCommandStatement(query), query.Connection.AgentId, query.Connection.EntityId);

            return this.StartRunReturnCountSQLStatement(context, query.Connection.DBType, query.Connection.ConnectionString, GetQueryStatement(query), query.Connection.AgentId, query.Connection.EntityId);
        }

        /// <summary>
        /// Runs the query held by a registered context and packages a message, columns and CSV
        /// data. Unlike the Sync methods, timeouts and failures do not throw. They become an "Error
        /// : ..." message with empty columns and an empty temp.csv, and the context's preview is
        /// cleared.
        /// </summary>
        [UserCheck]
        public QueryResultsForPreview ExecuteQueryByContextId(AbstractUserContext context, string contextId, double limit)
        {
            //get the ReflectionContext with the given ID
            var container = ContextProviderRegistration.Get(contextId, true, true, false) as ReflectionContextProvider;

            // A missing provider, or one that is not a ReflectionContextProvider, throws a
            // LoggedException.
            if (container == null)
            {
                throw new LoggedException("Reflection Context provider not found with Id: " + contextId);
            }

            

            QueryContextInfo query = (container.Target as QueryContextInfo);

            // A missing QueryContextInfo or empty query text returns an error message without
            // starting any request.
            if (query == null || string.IsNullOrEmpty(query.Query))
                return new QueryResultsForPreview() { Message = "Error : Query is empty ", Columns = new ColumnInfo[] { }, Data = new FileData("temp.csv", new byte[] { }) };

            // Convert.ToInt32 rounds to the nearest integer, halves to even: 150.6 gives 151 and
            // 2.5 gives 2. A result of 0, including 0.4, becomes 100. A negative value passes on,
            // and GetQueryStatement then sets no MaxResultSetSize. The limit affects only the
            // return-set path.
            int queryLimit = Convert.ToInt32(limit);
            if (queryLimit == 0)
                queryLimit = 100;

            string requestId = this.StartExecuteByContextId(context, query, queryLimit);
            int timeout = 30000; // default timeout in the function

            // Seconds become milliseconds, for example 60 gives 60000; without a Timeout the wait
            // value stays 30000.
            if(query.Timeout != null && query.Timeout.HasValue)
            {
                timeout = query.Timeout.Value * 1000;
            }

            // wait until the request is handled
            RequestStatus status = AsyncRequestHolder.WaitForRequest(requestId, timeout, AsyncRequest.MAX_NUMBER_CHECK_STATUS);
            QueryResultsForPreview results = new QueryResultsForPreview();
            switch (status)
            {
                case RequestStatus.Complete:
                    QueryPreview preview = null;
                    if (query.ReturnData)
                    {
                        object result = AsyncRequestHolder.GetRequestResult<QueryPreview>(context, requestId, "_queryPreview");
                        preview = result as QueryPreview;
                        // The row count is the preview's row count, or 0 when no preview came
                        // back.
                        results.Message = $"Request completed successfully. Row count = {(preview?.Rows.Count() ?? 0)} ";

                        results.Columns = preview?.Columns ?? new ColumnInfo[] { };
                        results.Data = TorveNor.Design.Flow.CoreSteps.ReturnStepHelper.GetCSVFileData(preview, true, TorveNor.Design.Flow.CoreSteps.CSV.CSVSeparator.Comma);
                    }
                    else
                    {
                        // Commands and count queries both read their result from "_queryCount".
                        object result = AsyncRequestHolder.GetRequestResult<long>(context, requestId, "_queryCount");
                        results.Message = $"Request completed successfully. Row count = {result} ";

                        results.Columns = new ColumnInfo[] { };
                        results.Data = new FileData("temp.csv", new byte[] { });
                    }
                    // On the non-data path preview is still null, so the context holds no preview
                    // afterwards.
                    query.SetPreview(preview);
                    break;
                case RequestStatus.Pending:
                    // The exception is built only to log and to format the message; it is not
                    // thrown.
                    BusinessRuleException bre = new BusinessRuleException($"Timeout exceeded waiting for the request {requestId} to be completed.");
                    log.Warn(bre, "Execute by context");
                    results.Message = $"Error : {bre.Message} ";

                    results.Columns = new ColumnInfo[] { };
                    results.Data = new FileData("temp.csv", new byte[] { });
                    query.SetPreview(null);
                    break;
                case RequestStatus.Failed:
                    string error = AsyncRequestHolder.GetRequestError(context, requestId);
                    // The stored error is logged and wrapped into the message; no exception
                    // escapes.
                    log.Warn(error);
                    BusinessRuleException bre2 = new BusinessRuleException($"Error executing query with results: {error}");
                    results.Message = $"Error : {bre2.Message} ";

                    results.Columns = new ColumnInfo[] { };
                    results.Data = new FileData("temp.csv", new byte[] { });
                    query.SetPreview(null);
                    break;
                // Any other status leaves Message, Columns and Data unset and the context's
                // preview untouched.
                default:
                    break;
            }
            return results;
        }

        /// <summary>
        /// Creates a context id from a new GUID, removes any provider already registered under it,
        /// and registers a ReflectionContextProvider wrapping a new QueryContextInfo for the
        /// database. ExecuteQueryByContextId later finds the query by this id. The method returns
        /// whatever RegisterContext returns.
        /// </summary>
        public string GetQueryContextId(AbstractUserContext userContext, string databaseId)
        {
            // create a new context id for future browsing
            string contextId = Guid.NewGuid().ToString();
            if (ContextProviderRegistration.IsRegistered(contextId))
            {
                ContextProviderRegistration.UnregisterProvider(contextId);
            }

            var container = new ReflectionContextProvider(new QueryContextInfo(databaseId));
            return ContextProviderRegistration.RegisterContext(contextId, container);
        }

        /// <summary>
        /// Builds a parameterized query from the context. Each parameter's type name comes from its
        /// default value's runtime type: 5 gives "System.Int32", and a null default gives
        /// "System.String" with a null value. CommandTimeout is copied from query.Timeout, and the
        /// row cap is applied only for a limit above zero.
        /// </summary>
        private SqlQueryWithParams GetQueryStatement(QueryContextInfo query, int? limit = null)
        {
            var driver = DatabaseDrivers.DatabaseDriversHelper.GetDriver(query.Connection.DBType, query.Connection.ConnectionString, query.Connection.EntityId);

            CommandParam[] parameters = new CommandParam[0];
            if (query.Parameters != null && query.Parameters.Length > 0)
            {
                parameters = query.Parameters.Select(p => DatabaseDrivers.DatabaseDriversHelper.CreateParameter(driver, p.Name, p.DefaultValue != null ? p.DefaultValue.GetType().FullName : typeof(string).FullName, p.DefaultValue)).ToArray();
            }

            SqlQueryWithParams sqlQueryWithParams = new SqlQueryWithParams(query.Query, parameters) { CommandTimeout = query.Timeout };

            if (limit != null && limit.Value > 0)
                sqlQueryWithParams.MaxResultSetSize = limit.Value;

            return sqlQueryWithParams;
        }

        /// <summary>
        /// Same parameter building as GetQueryStatement, but produces a command with no result-size
        /// limit.
        /// </summary>
        private SqlCommandWithParams GetCommandStatement(QueryContextInfo query)
        {
            var driver = DatabaseDrivers.DatabaseDriversHelper.GetDriver(query.Connection.DBType, query.Connection.ConnectionString, query.Connection.EntityId);

            CommandParam[] parameters = new CommandParam[0];
            if (query.Parameters != null && query.Parameters.Length > 0)
            {
                parameters = query.Parameters.Select(p => DatabaseDrivers.DatabaseDriversHelper.CreateParameter(driver, p.Name, p.DefaultValue != null ? p.DefaultValue.GetType().FullName : typeof(string).FullName, p.DefaultValue)).ToArray();
            }

            return new SqlCommandWithParams(query.Query, parameters) { CommandTimeout = query.Timeout };
        }
        #endregion // IQueryDefinitionService
    }
}
