/*
 * Static helpers for the query editor. They turn an open data reader into row arrays, list a
 * database's tables and views as Table objects with their columns, and build the message for
 * results that can no longer be found. GetTables and GetViews each resolve a driver from the
 * DBType and connection string, then hand that same driver to every Table so it can load its own
 * columns.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    public static class DBQueryUtils
    {
        internal const string LOG_CATEGORY = "Database Query Editor";

        /// <summary>
        /// Rows are produced lazily. Each enumeration step advances the reader, so the reader must
        /// stay open until the sequence is consumed, and the sequence can be read only once.
        /// </summary>
        public static IEnumerable<object[]> GetArraysFromQuery(IDataReader reader)
        {
            while (reader.Read())
            {
                var item = new object[reader.FieldCount];
                reader.GetValues(item);
                yield return item;
            }
        }

        public static IEnumerable<Table> GetTables(DatabaseData connectionString)
        {
            var driver = DatabaseDriversInfo.GetDriver(connectionString.DBType, new SingleConnectionStringHolder(connectionString.ConnectionString));
            // The projection is lazy, so each enumeration of the result builds the Table objects
            // again and queries column info again.
            return driver.GetTables(connectionString.ConnectionString).Select(table =>
                new Table(driver, table, connectionString.ConnectionString));
        }

        public static IEnumerable<Table> GetViews(DatabaseData connectionString)
        {
            var driver = DatabaseDriversInfo.GetDriver(connectionString.DBType, new SingleConnectionStringHolder(connectionString.ConnectionString));
            return driver.GetViews(connectionString.ConnectionString).Select(table =>
                new Table(driver, table, connectionString.ConnectionString));
        }

        internal static string GetQueryResultsNotFoundMessage(string queryId)
        {
            return
                $"Query {queryId} results not found. Usually it happens when trying to get results " +
                "in 10 minutes after query execution. Try re-run your query and get results again.";
        }
    }
}
