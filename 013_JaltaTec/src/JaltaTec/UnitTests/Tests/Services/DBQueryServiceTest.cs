/*
 * Tests of the database query service that run SQL text through DBQueryTestUtilities on the
 * default connection. They check error reporting, saving to recents, the "Selected Rows", "Deleted
 * Rows" and "Updated Rows" statistics, the table and view listings, and time formatting in result
 * pages. Tests that insert rows remove them in finally blocks by their marker first names, and the
 * time test creates and drops its own table. Inside try blocks, exceptions are turned into failing
 * assertions that carry the message and stack trace.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DBQuery;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Services {

    public class DBQueryServiceTest : IUnitTest {
        /// <summary>
        /// Runs a select, then searches the current user's recents for an entry whose Script equals
        /// the exact query text.
        /// </summary>
        public void ShouldSaveQueryToRecents() {
            string selectQuery = $"SELECT * FROM {DBQueryTestUtilities.TEST_TABLE}";
            var result = DBQueryTestUtilities.RunSingleQuery(selectQuery);

            // The Error text doubles as the failure message, so a failing query shows its own
            // error.
            FrameworkUnitTestAssertion.AssertIsNull(result.Error, result.Error);
            var recents = DBQueryService.Instance.GetRecents(UserContextHolder.GetCurrent());
            DatabaseQueryDto query = recents.FirstOrDefault(item => item.Script == selectQuery);
            FrameworkUnitTestAssertion.AssertNotNull(query, "Should save query to recents");
        }

        /// <summary>
        /// The column list names four columns but supplies only three values, so the statement must
        /// fail. The test passes when Error is non-empty.
        /// </summary>
        public void ReturnsError() {
            string errorQuery = @"INSERT INTO dbquery_test_table (id, first_name, last_name, country) VALUES 
                                    (""TEST_FIRST_NAME_1"", ""TEST_LAST_NAME_1"", ""TEST_COUNTRY_1"")";
            var result = DBQueryTestUtilities.RunSingleQuery(errorQuery);

            FrameworkUnitTestAssertion.AssertStringNotEmpty(result.Error, "Should contains error due to insert query is incorrect");
        }

        public void ShouldHaveSelectedRowsInStatistics() {
            try {
                string insertQuery = $@"INSERT INTO {DBQueryTestUtilities.TEST_TABLE} (first_name, last_name, country) VALUES 
                                    (""TEST_FIRST_NAME_1"", ""TEST_LAST_NAME_1"", ""TEST_COUNTRY_1""), 
                                    (""TEST_FIRST_NAME_2"", ""TEST_LAST_NAME_2"", ""TEST_COUNTRY_2"")";
                // Adds two marker rows so the select that follows has data to count.
                var resultOfInsertQuery = DBQueryTestUtilities.RunSingleQuery(insertQuery);
                FrameworkUnitTestAssertion.AssertIsNull(resultOfInsertQuery.Error, resultOfInsertQuery.Error);

                string selectQuery = $"SELECT TOP (1000) id, first_name, last_name, country FROM {DBQueryTestUtilities.TEST_TABLE}";
                var resultSelectQuery = DBQueryTestUtilities.RunSingleQuery(selectQuery);
                // Statistics are found by display name. A missing entry gives null, which the
                // assertions below report.
                DataPair selectedRowsStat = resultSelectQuery.Stats.FirstOrDefault(item => item.Name == "Selected Rows");
                // Fetches the full result by query id and counts the rows of its jagged array. The
                // statistic must equal this count, and TOP (1000) caps the rows returned.
                var queryResult = SqlQueryRunner.GetQueryResult(resultSelectQuery.Id);
                int rowsCount = ((object[][])queryResult.Result.Data).Length;

                FrameworkUnitTestAssertion.AssertIsNull(resultOfInsertQuery.Error, resultOfInsertQuery.Error);
                FrameworkUnitTestAssertion.AssertNotNull(selectedRowsStat, "Should have 'Selected Rows' in statistics");
                // OutputValue is unboxed as long, so it must hold a boxed long. Any other boxed
                // type throws InvalidCastException, which the catch turns into a failure.
                FrameworkUnitTestAssertion.AssertEqual((long)selectedRowsStat.OutputValue, rowsCount);
            }
            catch (System.Exception e) {
                FrameworkUnitTestAssertion.AssertAlways($"Message: {e.Message}. StackTrace: {e.StackTrace}.");
            }
            finally {
                // Removes both marker rows whether the test passed or failed.
                DBQueryTestUtilities.RunSingleQuery($@"DELETE FROM {DBQueryTestUtilities.TEST_TABLE} WHERE (first_name = ""TEST_FIRST_NAME_1"") OR (first_name = ""TEST_FIRST_NAME_2"")");
            }
        }

        /// <summary>
        /// The delete under test also serves as cleanup. Exactly one deleted row is expected, so a
        /// leftover row with the same first name would make the count 2.
        /// </summary>
        public void ShouldHaveDeletedRowsInStatistics() {
            string insertQuery = $@"INSERT INTO {DBQueryTestUtilities.TEST_TABLE} (first_name, last_name, country) VALUES 
                                 (""TEST_FIRST_NAME"", ""TEST_LAST_NAME"", ""TEST_COUNTRY"")";
            var resultOfInsertQuery = DBQueryTestUtilities.RunSingleQuery(insertQuery);
            FrameworkUnitTestAssertion.AssertIsNull(resultOfInsertQuery.Error, resultOfInsertQuery.Error);


            string deleteQuery = $@"DELETE FROM {DBQueryTestUtilities.TEST_TABLE} WHERE  first_name = ""TEST_FIRST_NAME""";
            var result = DBQueryTestUtilities.RunSingleQuery(deleteQuery);
            FrameworkUnitTestAssertion.AssertIsNull(result.Error, result.Error);

            DataPair deletedRowsStat = result.Stats.FirstOrDefault(item => item.Name == "Deleted Rows");

            FrameworkUnitTestAssertion.AssertNotNull(deletedRowsStat, "Should have 'Deleted Rows' in statistics");
            FrameworkUnitTestAssertion.AssertEqual((long)deletedRowsStat.OutputValue, 1);
        }

        public void ShouldHaveUpdatedRowsInStatistics() {
            try {
                string insertQuery = $@"INSERT INTO {DBQueryTestUtilities.TEST_TABLE} (first_name, last_name, country) VALUES (""TEST_FIRST_NAME"", ""TEST_LAST_NAME"", ""TEST_COUNTRY"")";
                var resultOfInsertQuery = DBQueryTestUtilities.RunSingleQuery(insertQuery);
                FrameworkUnitTestAssertion.AssertIsNull(resultOfInsertQuery.Error, resultOfInsertQuery.Error);

                // Renames the inserted row, and the statistic must report exactly one updated row.
                // Cleanup deletes by the new name.
                string changeQuery = $@"UPDATE {DBQueryTestUtilities.TEST_TABLE} SET first_name = ""CHANGED_FIRST_NAME"" WHERE first_name = ""TEST_FIRST_NAME""";

                var result = DBQueryTestUtilities.RunSingleQuery(changeQuery);

                DataPair updatedRowsStat = result.Stats.FirstOrDefault(item => item.Name == "Updated Rows");

                FrameworkUnitTestAssertion.AssertNotNull(updatedRowsStat, "Should have 'Updated Rows' in statistics");
                FrameworkUnitTestAssertion.AssertEqual((long)updatedRowsStat.OutputValue, 1);
            }
            catch (System.Exception e) {
                FrameworkUnitTestAssertion.AssertAlways($"Message: {e.Message}. StackTrace: {e.StackTrace}.");
            }
            finally {
                DBQueryTestUtilities.RunSingleQuery($@"DELETE FROM {DBQueryTestUtilities.TEST_TABLE} WHERE  first_name = ""CHANGED_FIRST_NAME""");
            }
        }

        /// <summary>
        /// Lists the tables of the default connection by its EntityId and requires TEST_TABLE among
        /// them by exact name.
        /// </summary>
        public void GetTablesReturnsTestDb() {
            var connection = DBQueryTestUtilities.GetDefaultConnection();
            Table[] tables = DBQueryService.Instance.GetTables(UserContextHolder.GetCurrent(), connection.EntityId);

            Table table = tables.FirstOrDefault(table => table.Name == DBQueryTestUtilities.TEST_TABLE);

            FrameworkUnitTestAssertion.AssertNotNull(table, $"DB must has database: '{DBQueryTestUtilities.TEST_TABLE}'");
        }

        /// <summary>
        /// Same check as for tables, this time against the view listing and TEST_VIEW.
        /// </summary>
        public void GetViewsReturnsTestView() {
            var connection = DBQueryTestUtilities.GetDefaultConnection();
            Table[] tables = DBQueryService.Instance.GetViews(UserContextHolder.GetCurrent(), connection.EntityId);

            Table table = tables.FirstOrDefault(table => table.Name == DBQueryTestUtilities.TEST_VIEW);

            FrameworkUnitTestAssertion.AssertNotNull(table, $"DB must has view: '{DBQueryTestUtilities.TEST_VIEW}'");
        }

        public void ShowsTimeResult() {
            // The table is created before the try, so the finally drop only runs once the create
            // step has passed its assertion.
            string createTestTableQuery = "CREATE TABLE [dbo].[TestTime]([StartTime] [time](7) NULL)";
            var queryResult = DBQueryTestUtilities.RunSingleQuery(createTestTableQuery);
            FrameworkUnitTestAssertion.AssertIsNull(queryResult.Error, queryResult.Error);

            try {
                // 11 hours, 14 minutes, 4 seconds; ToString() gives "11:14:04", which is inserted
                // as a string literal.
                var insertTime = new System.TimeSpan(0, 11, 14, 4);
                var insertQuery = $"INSERT INTO [dbo].[TestTime] ([StartTime]) VALUES ('{insertTime.ToString()}')";
                var insertQueryResult = DBQueryTestUtilities.RunSingleQuery(insertQuery);
                FrameworkUnitTestAssertion.AssertIsNull(insertQueryResult.Error, insertQueryResult.Error);

                var selectQuery = "SELECT * FROM [dbo].[TestTime]";
                var selectQueryResult = DBQueryTestUtilities.RunSingleQuery(selectQuery);
                // A missing "Selected Rows" entry throws NullReferenceException here, which the
                // catch below reports.
                long rowsCount = (long)
                    selectQueryResult.Stats.FirstOrDefault(item => item.Name == "Selected Rows").OutputValue;
                FrameworkUnitTestAssertion.AssertEqual(rowsCount, 1);

                // Requests page 1 with 20 rows per page. The first cell is compared with
                // TimeSpan's "g" format in the user's culture, for example "11:14:04" when the
                // culture uses colon separators.
                var resultsPage = DBQueryService.Instance.GetResultsPage(UserContextHolder.GetCurrent(), selectQueryResult.Id, 1, 20);
                FrameworkUnitTestAssertion.AssertEqual(
                    ((object[][])resultsPage.Items)[0][0],
                    insertTime.ToString("g", UserContextHolder.GetCurrent().GetUserCulture())
                );
            }
            catch (System.Exception e) {
                FrameworkUnitTestAssertion.AssertAlways($"Message: {e.Message}. StackTrace: {e.StackTrace}.");
            }
            finally {
                DBQueryTestUtilities.RunSingleQuery("DROP TABLE [dbo].[TestTime]");
            }
        }
    }
}
