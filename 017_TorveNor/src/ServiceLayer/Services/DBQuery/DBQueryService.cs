/*
 * Service behind the database query editor. It lists connections and their tables and views, and
 * it runs SQL through SqlQueryRunner, which keeps results by query id so later calls can fetch
 * them whole, page them, cancel them or download them as CSV. Saved queries are DatabaseQuery
 * entities stored through the inherited orm. A separate "recent" list lives in a fixed folder:
 * each successful run is pushed onto it, and the list is trimmed to MAX_RECENT_COUNT entries.
 * Every public method except DownloadAsCsv takes a user context, but only RunQuery reads it, for
 * the user's culture.
 */
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;
using System.Net.Mime;
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using Microsoft.AspNetCore.Http;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [LogBeforeMethod]
    [LogAfterMethod]
    [AutoRegisterService("DBQueryService", typeof(IDBQueryService))]
    public class DBQueryService : BaseEntityService<DatabaseQuery>, IDBQueryService
    {
        /// <summary>
        /// Upper bound on how many recent queries AddQueryToRecents keeps in the recents folder.
        /// Older entries beyond this count are deleted after each successful run.
        /// </summary>
        private const int MAX_RECENT_COUNT = 20;
        private readonly Log log = new Log("Database Query Editor");

        /// <summary>
        /// Resolves the service through ServicesHolder, passing a factory that builds a new
        /// DBQueryService.
        /// </summary>
        public static IDBQueryService Instance =>
            ServicesHolder.GetService(() => new DBQueryService());

        public ConnectionString[] GetConnectionStrings(AbstractUserContext userContext)
        {
            try
            {
                return ConnectionStringsProvider.GetAll();
            }
            catch (Exception e)
            {
                throw new LoggedException("Error getting connection strings", e);
            }
        }

        public DatabaseQueryDto GetByID(AbstractUserContext userContext, string id)
        {
            // Returns null rather than throwing when the id is unknown, which the null check below
            // turns into a LoggedException carrying the id.
            var result = orm.Fetch(id.ToString(), false, false);
            if (result != null)
            {
                return new DatabaseQueryDto(result);
            }

            throw new LoggedException("Query " + id + " not found");
        }

        public bool ContainsResult(AbstractUserContext userContext, string queryId)
        {
            return SqlQueryRunner.ContainsResult(queryId);
        }

        /// <summary>
        /// Fetches every stored DatabaseQuery, including recents, since both live in the same
        /// entity type, and maps each to a DTO.
        /// </summary>
        public DatabaseQueryDto[] GetSavedQueryList(AbstractUserContext userContext)
        {
            try
            {
                return orm.Fetch(false, false).Select(query => new DatabaseQueryDto(query)).ToArray();
            }
            catch (Exception e)
            {
                throw new LoggedException("An error occured during getting saved query list", e);
            }
        }

        /// <summary>
        /// Rejects null DTOs and DTOs without an id, so this path only overwrites existing records
        /// and never creates one.
        /// </summary>
        public void UpdateQuery(AbstractUserContext userContext, DatabaseQueryDto query)
        {
            if (query == null)
            {
                throw new LoggedException("DBQuery entity cannot be equal to null");
            }

            if (string.IsNullOrEmpty(query.Id))
            {
                throw new LoggedException("DBQuery entity does not have Id");
            }

            orm.Store(query.ToDbEntity());
        }

        /// <summary>
        /// Always assigns a fresh GUID, overwriting any id the caller sent, so repeated calls with
        /// the same DTO create separate records; the returned DTO carries the new id.
        /// </summary>
        public DatabaseQueryDto AddNewQuery(AbstractUserContext userContext, DatabaseQueryDto query)
        {
            query.Id = Guid.NewGuid().ToString();
            orm.Store(query.ToDbEntity());
            return query;
        }

        public DatabaseQueryDto[] GetRecents(AbstractUserContext userContext)
        {
            // Returns recents newest first by CreatedOnDate. Trimming in AddQueryToRecents orders
            // by ModifiedDate instead.
            return GetRecents().OrderByDescending(item => item.CreatedOnDate).Select(item => new DatabaseQueryDto(item)).ToArray();
        }

        /// <summary>
        /// Validates the id, resolves the connection record and reads its tables through
        /// DBQueryUtils. Any failure, including the argument and not-found exceptions thrown here,
        /// is wrapped in a LoggedException.
        /// </summary>
        public Table[] GetTables(AbstractUserContext userContext, string connectionStringId)
        {
            try
            {
                if (string.IsNullOrEmpty(connectionStringId))
                {
                    throw new ArgumentException("connectionStringId should be provided", nameof(connectionStringId));
                }

                // GetById throws when the id is unknown, so that case reaches the catch block as
                // an InvalidOperationException rather than as the EntityNotFoundException below.
                var connectionStringById = ConnectionStringsProvider.GetById(connectionStringId);
                if (connectionStringById == null)
                {
                    throw new EntityNotFoundException("Connection string is not found")
                    {
                        EntityTypeName = typeof(ConnectionString).FullName,
                        EntityID = connectionStringId
                    };
                }

                DatabaseDriversInfo.GetDriver(connectionStringById.DBType, new SingleConnectionStringHolder(connectionStringById.ConnectionString));
                var tables = DBQueryUtils.GetTables(connectionStringById).ToArray();

                return tables;
            }
            catch (Exception e)
            {
                throw new LoggedException("Error getting tables", e);
            }
        }

        /// <summary>
        /// Same flow as GetTables, but the schema read is DBQueryUtils.GetViews; the wrapped error
        /// message is shared with GetTables.
        /// </summary>
        public Table[] GetViews(AbstractUserContext userContext, string connectionStringId)
        {
            try
            {
                if (string.IsNullOrEmpty(connectionStringId))
                {
                    throw new ArgumentException("connectionStringId should be provided", nameof(connectionStringId));
                }

                var connectionStringById = ConnectionStringsProvider.GetById(connectionStringId);
                if (connectionStringById == null)
                {
                    throw new EntityNotFoundException("Connection string is not found")
                    {
                        EntityTypeName = typeof(ConnectionString).FullName,
                        EntityID = connectionStringId
                    };
                }

                DatabaseDriversInfo.GetDriver(connectionStringById.DBType, new SingleConnectionStringHolder(connectionStringById.ConnectionString));
                var tables = DBQueryUtils.GetViews(connectionStringById).ToArray();

                return tables;
            }
            catch (Exception e)
            {
                throw new LoggedException("Error getting tables", e);
            }
        }

        /// <summary>
        /// Runs the SQL against the chosen connection using the caller's culture and the Slow flag.
        /// An unknown ConnectionStringId throws from GetById before anything runs.
        /// </summary>
        public RunQueryResultsDto RunQuery(AbstractUserContext userContext, RunQueryParams param)
        {
            var results = SqlQueryRunner.RunQuery(ConnectionStringsProvider.GetById(param.ConnectionStringId), param.QueryText, userContext.GetUserCulture(), param.Slow);

            // Only runs that report no error are recorded as recents, so failing scripts never
            // enter the recent list.
            if (string.IsNullOrEmpty(results.Error))
            {
                AddQueryToRecents(param);
            }

            return new RunQueryResultsDto(results);
        }

        /// <summary>
        /// Throws when the runner holds no result for this id. GetResultsPage returns null for the
        /// same case.
        /// </summary>
        public SqlQueryDto GetQueryResults(AbstractUserContext userContext, string queryId)
        {
            if (SqlQueryRunner.ContainsResult(queryId))
            {
                var queryResult = SqlQueryRunner.GetQueryResult(queryId).Result;
                var results = new SqlQueryDto(queryResult);
                log.Info($"Results for {queryResult} was successfully retrieved.");
                return results;
            }

            throw new LoggedException(DBQueryUtils.GetQueryResultsNotFoundMessage(queryId));
        }

        public Page GetResultsPage(AbstractUserContext userContext, string queryId, int pageNumber, int pageSize)
        {
            // GetFinishedSqlQueryResult yields null when there is no finished result for the id,
            // which leads to the logged message and the null return below.
            var sqlQueryResult = SqlQueryRunner.GetFinishedSqlQueryResult(queryId);
            if (sqlQueryResult != null)
            {
                // Page slices the finished result by pageNumber and pageSize; the log line reports
                // how many items were actually sent, which may be fewer than pageSize on the last
                // page.
                var page = new Page(sqlQueryResult, pageNumber, pageSize);
                log.Info($"Query {sqlQueryResult}: User requested page number = {pageNumber}, page size = {pageSize}. Items sent: {page.Items.Length}");
                return page;
            }

            log.Info(DBQueryUtils.GetQueryResultsNotFoundMessage(queryId));
            return null;
        }

        public SqlQueryDto CancelQuery(AbstractUserContext userContext, string queryId)
        {
            // Only a query the runner reports as still running can be cancelled; finished or
            // unknown ids throw.
            if (SqlQueryRunner.IsQueryRunning(queryId))
            {
                return new SqlQueryDto(SqlQueryRunner.CancelQuery(queryId));
            }

            throw new LoggedException("Running query " + queryId + " is not found");
        }

        /// <summary>
        /// Builds the CSV text for a stored result and returns it as a UTF-8 MemoryStream.
        /// </summary>
        public System.IO.Stream DownloadAsCsv(string queryId, string name)
        {
            if (SqlQueryRunner.ContainsResult(queryId))
            {
                string csvString = SqlQueryRunner.GetFinishedSqlQueryAsCsv(queryId);

                // The HTTP context may be absent, for example outside a request; then no headers
                // are set, but the stream is still returned.
                HttpContext context = TorveNor.CoreUtilities.HttpContextProxy.Proxy?.Context;
                if (context?.Response != null)
                {
                    // Marks the response as a file download named after the caller's name with a
                    // ".csv" suffix, e.g. name "report" gives "report.csv".
                    ContentDisposition cd = new ContentDisposition { FileName = name + ".csv", DispositionType = "attachment" };
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.Headers.Add("Content-Disposition", cd.ToString());
                }

                return new System.IO.MemoryStream((Encoding.UTF8.GetBytes(csvString)));
            }

            throw new LoggedException(DBQueryUtils.GetQueryResultsNotFoundMessage(queryId));
        }

        /// <summary>
        /// Pushes a successfully run script onto the recents folder: an earlier entry with
        /// identical text is removed first, a new entry is stored, and the oldest entries beyond
        /// MAX_RECENT_COUNT are deleted.
        /// </summary>
        private void AddQueryToRecents(RunQueryParams param)
        {
            // Only the first entry with exactly the same script text is found and deleted.
            // Re-running a script therefore moves it to the top instead of leaving a duplicate,
            // but whitespace or case differences count as distinct scripts.
            var equalToQueryText = GetRecents().FirstOrDefault(item => item.Script == param.QueryText);
            if (equalToQueryText != null)
            {
                orm.Delete(equalToQueryText.Id);
                log.Info($"Query has been removed as it is equal new one which is supposed to be added. {equalToQueryText}");
            }

            // The new recent is named after the current local time and placed in the same fixed
            // folder that GetRecents reads.
            var dto = new DatabaseQueryDto
            {
                Id = Guid.NewGuid().ToString(),
                EntityName = $"Query {DateTime.Now}",
                EntityFolderID = "DATABASE QUERIES FOLDER ID",
                Script = param.QueryText,
                ConnectionStringId = param.ConnectionStringId
            }.ToDbEntity();

            orm.Store(dto);
            log.Info($"Query has been added to the recents. {dto}");

            // OrderByDescending is deferred, so Count() and the Skip below each re-read the folder
            // through GetRecents, and both see the entry just stored.
            var orderedDescRecents = GetRecents().OrderByDescending(entity => entity.ModifiedDate);
            if (orderedDescRecents.Count() > MAX_RECENT_COUNT)
            {
                // Keeps the newest MAX_RECENT_COUNT entries by ModifiedDate and deletes the rest.
                // For example, with 21 entries, Skip(20) leaves only the single oldest one to
                // delete.
                orderedDescRecents.Skip(MAX_RECENT_COUNT).ToList().ForEach(q =>
                {
                    orm.Delete(q.Id);
                    log.Info($"Query has been removed from the recents as we store just last {MAX_RECENT_COUNT} queries. {q}");
                });
            }
        }

        /// <summary>
        /// Recents are defined purely by folder membership, so any DatabaseQuery placed in this
        /// folder id counts as a recent.
        /// </summary>
        private System.Collections.Generic.IEnumerable<DatabaseQuery> GetRecents()
        {
            return Folder.Folder.GetEntitiesInFolder<DatabaseQuery>("DATABASE QUERIES FOLDER ID");
        }
    }
}
