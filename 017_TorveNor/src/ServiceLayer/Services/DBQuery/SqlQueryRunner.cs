using System;
using System.Collections.Concurrent;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    /// <summary>
    /// Runs the queries of the database query tool in the background on a connection of their
    /// own, and keeps each query (running or done) by its id until the server restarts, so its
    /// results can be paged, downloaded or the query cancelled.
    /// </summary>
    public static class SqlQueryRunner
    {
        private static Log log = new Log(DBQueryUtils.LOG_CATEGORY);

        private static readonly ConcurrentDictionary<string, Tuple<SqlQuery, Task<SqlQuery>>> queries = new ConcurrentDictionary<string, Tuple<SqlQuery, Task<SqlQuery>>>();

        public static RunQueryResults RunQuery(DatabaseData database, string queryText, CultureInfo culture, bool slow)
        {
            try
            {
                IORMDatabaseInterface driver = DatabaseDriversInfo.GetDriver(database.DBType, new SingleConnectionStringHolder(database.ConnectionString));
                IDbConnection connection = driver.CreateConnection(database.ConnectionString);
                connection.Open();
                SqlQuery query = new SqlQuery(connection, queryText);
                Task<SqlQuery> task = Task.Run(async () =>
                {
                    try
                    {
                        await query.Execute(culture, slow);
                    }
                    finally
                    {
                        connection.Close();
                    }
                    return query;
                });
                queries[query.Id] = Tuple.Create(query, task);
                return new RunQueryResults { Queries = new SqlQuery[] { query } };
            }
            catch (Exception e)
            {
                log.Error(e, "Could not start the query");
                return new RunQueryResults { Error = e.Message, Queries = new SqlQuery[0] };
            }
        }

        public static bool ContainsResult(string queryId)
        {
            return !string.IsNullOrEmpty(queryId) && queries.ContainsKey(queryId);
        }

        /// <summary>
        /// The task of the query, done when the query has finished, failed or been cancelled.
        /// </summary>
        public static Task<SqlQuery> GetQueryResult(string queryId)
        {
            return queries[queryId].Item2;
        }

        /// <summary>
        /// The query once it is no longer running; null while it runs or when there is none.
        /// </summary>
        public static SqlQuery GetFinishedSqlQueryResult(string queryId)
        {
            Tuple<SqlQuery, Task<SqlQuery>> entry;
            if (queryId != null && queries.TryGetValue(queryId, out entry) && entry.Item2.IsCompleted)
            {
                return entry.Item1;
            }
            return null;
        }

        public static bool IsQueryRunning(string queryId)
        {
            Tuple<SqlQuery, Task<SqlQuery>> entry;
            return queryId != null && queries.TryGetValue(queryId, out entry) && !entry.Item2.IsCompleted;
        }

        /// <summary>
        /// Asks the database to stop the query and marks it cancelled.
        /// </summary>
        public static SqlQuery CancelQuery(string queryId)
        {
            SqlQuery query = queries[queryId].Item1;
            try
            {
                query.Command.Cancel();
            }
            catch (Exception e)
            {
                log.Warn(e, "Could not cancel query " + queryId);
            }
            query.QueryStatus = Status.Cancelled;
            return query;
        }

        /// <summary>
        /// The columns and rows of a finished query as CSV; values holding a comma, quote or line
        /// break are quoted.
        /// </summary>
        public static string GetFinishedSqlQueryAsCsv(string queryId)
        {
            SqlQuery query = GetFinishedSqlQueryResult(queryId);
            if (query == null)
            {
                return string.Empty;
            }
            StringBuilder csv = new StringBuilder();
            csv.AppendLine(string.Join(",", (query.Columns ?? new string[0]).Select(EscapeCsv)));
            foreach (object[] row in query.Data ?? new object[0][])
            {
                csv.AppendLine(string.Join(",", row.Select(value => EscapeCsv(Convert.ToString(value, CultureInfo.InvariantCulture)))));
            }
            return csv.ToString();
        }

        private static string EscapeCsv(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
