/*
 * Shared helpers for the query tests. RunQuery builds RunQueryParams for the default connection
 * with Slow set to false and sends the text to the query service. RunSingleQuery takes the first
 * query of that run and, if it has not finished, fetches its results once more by id.
 */
using TorveNor.ServiceLayer.Services.DBQuery;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Services {
    public static class DBQueryTestUtilities {
        public const string TEST_TABLE = "dbquery_test_table";
        public const string TEST_VIEW = "dbquery_test_view";

        /// <summary>
        /// Only Queries[0] is used; any further statements in the text are ignored. A query that is
        /// not Finished gets one GetQueryResults call, with no retry loop.
        /// </summary>
        public static SqlQueryDto RunSingleQuery(string queryText) {
            var queryRunResult = RunQuery(queryText);
            var query = queryRunResult.Queries[0];

            if (queryRunResult.Queries[0].QueryStatus != Status.Finished) {
                query = DBQueryService.Instance.GetQueryResults(UserContextHolder.GetCurrent(), query.Id);
            }

            return query;
        }

        public static RunQueryResultsDto RunQuery(string queryText) {
            var connection = GetDefaultConnection();

            var queryParams = new TorveNor.ServiceLayer.Services.DBQuery.RunQueryParams() {
                ConnectionStringId = connection.EntityId,
                QueryText = queryText,
                Slow = false
            };
            var queryRunResult = DBQueryService.Instance.RunQuery(UserContextHolder.GetCurrent(), queryParams);

            return queryRunResult;
        }

        /// <summary>
        /// First throws InvalidOperationException when no connection string is marked default; if
        /// several are, the first one wins. The full connection data is then looked up by its id.
        /// </summary>
        public static DatabaseData GetDefaultConnection() {
            ConnectionString connectionString = DBQueryService.Instance
                .GetConnectionStrings(UserContextHolder.GetCurrent())
                .First(item => item.IsDefault);
            return ConnectionStringsProvider.GetById(connectionString.Id);
        }
    }
}
