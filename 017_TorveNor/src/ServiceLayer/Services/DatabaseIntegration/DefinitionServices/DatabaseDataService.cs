using System;
using System.Linq;
using System.Threading;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    /// <summary>
    /// The database connections: folders under "DATABASES FOLDER" whose extension data is a
    /// DatabaseData. Slow work (testing a connection) follows the start and fetch pattern of the
    /// other database services: a Start method returns a request id to poll.
    /// </summary>
    public class DatabaseDataService : BaseExtensibleFolderService<DatabaseData, DatabaseFolderBehavior>
    {
        private const string DATABASES_FOLDER_ID = "DATABASES FOLDER";

        private static readonly Log log = new Log("Database");

        public static DatabaseDataService Instance
        {
            get { return ServicesHolder.GetService<DatabaseDataService>(() => new DatabaseDataService()); }
        }

        /// <summary>
        /// Opens and closes a connection, directly or through the agent; the request completes
        /// when the connection opened and fails with the error otherwise.
        /// </summary>
        public string StartTestConnection(AbstractUserContext context, DataBaseTypeEnum type, string connectionString, string agentId, bool useCurrentDatabase)
        {
            string connection = useCurrentDatabase ? DatabaseData.GetCurrentConnectionString() : connectionString;
            if (String.IsNullOrEmpty(connection))
            {
                throw new ArgumentNullException("connectionString");
            }

            if (String.IsNullOrEmpty(agentId))
            {
                AsyncRequest request = AsyncRequestHolder.RegisterNew();
                (new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        DatabaseDriversHelper.TestConnection(type, connection);
                        AsyncRequestHolder.SetRequestComplete(request.Id);
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex, "Test Connection");
                        AsyncRequestHolder.SetRequestFailed(request.Id, ex.Message);
                    }
                })) { IsBackground = true }).Start();

                return request.Id;
            }

            AgentInstructions instructions = new AgentInstructions
            {
                Id = Guid.NewGuid().ToString(),
                EntityName = "Database TestConnection",
                MustBeCompletedBy = DateUtilities.Now(),
                Priority = 4,
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.DatabaseIntegration.TestConnectionHandler",
                Data = new DataPair[]
                    {
                        new DataPair("_connection_string", connection),
                        new DataPair("_database_type", type)
                    }
            };

            AgentService.Instance.InstructAgent(context, agentId, instructions);

            return instructions.Id;
        }

        public RequestStatus GetRequestStatusWithTimeout(AbstractUserContext context, string requestId, TimeSpan maxTime)
        {
            return AsyncRequestHolder.GetRequestStatus(context, requestId, maxTime);
        }

        public string GetRequestError(AbstractUserContext context, string requestId)
        {
            return AsyncRequestHolder.GetRequestError(context, requestId);
        }

        /// <summary>
        /// Saves a new connection folder under the databases folder and returns its id.
        /// </summary>
        public string CreateDatabaseData(AbstractUserContext context, DataBaseTypeEnum dbType, string connectionString, string dbName, string agentId, bool useCurrentDatabase, string flowId)
        {
            return Create(context, dbName, null, DATABASES_FOLDER_ID, new DatabaseData(dbType, connectionString, agentId, useCurrentDatabase, flowId));
        }

        public DatabaseData GetDataBaseData(AbstractUserContext context, string databaseId)
        {
            return FetchData(context, databaseId);
        }

        public bool ExistsDatabaseByName(AbstractUserContext context, string databaseName)
        {
            return EntityCache<DatabaseData>.GetCache().AllEntities.Any(d => d.GetEntity() != null && d.GetEntity().EntityName == databaseName);
        }

        /// <summary>
        /// Builds a connection string for the database type from name and value pairs.
        /// </summary>
        public string CreateConnectionString(DataBaseTypeEnum type, DataPair[] parameters)
        {
            return DatabaseDriversInfo.GetDriver(type, null).CreateConnectionString((parameters ?? new DataPair[0]).ToDictionary(p => p.Name, p => p.OutputValue));
        }

        public IORMDatabaseInterface GetDriver(AbstractUserContext context, string databaseId)
        {
            DatabaseData data = GetDataBaseData(context, databaseId);
            if (data == null)
            {
                throw new LoggedException(string.Format("Database {0} does not exist", databaseId));
            }
            return DatabaseDriversInfo.GetDriver(data.DBType, data.ConnectionString, databaseId);
        }

        /// <summary>
        /// Full name of the type generated for a table, view, procedure or query definition; null
        /// while none is generated.
        /// </summary>
        public string GetDynamicTypeName(AbstractUserContext context, string definitionId)
        {
            DatabaseDefinitionType definitionType = DatabaseDefinitionsHelper.GetDefitionType(definitionId);
            return definitionType == null ? null : definitionType.DefinitionTypeFullName;
        }
    }
}
