/*
 * Integration tests that run raw SQL and ORM statements against external Microsoft SQL Server and
 * PostgreSQL databases through ExternalDatabaseServer, with connection strings read from
 * IntegrationSettings. Each test runs in the same order: check the connection string, build a
 * server from DatabaseDriversInfo.GetDriver, drop and recreate a one-column test table, open a
 * transaction, run queries, then commit. Setup failures are reported through AssertAlways, and any
 * other exception is logged and turned into a failing assertion. All tests share the table name
 * TestTable, so each one rebuilds it empty instead of relying on rows left by another.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Design.Integration;

namespace JaltaTec.UnitTests.Tests.Data.ExternalDatabase
{
    internal class ExternalDatabaseTest : IUnitTest
    {
        public static TorveNor.Log log = new TorveNor.Log("External Database Testing");

        /// <summary>
        /// Opens one MSSQL and one PostgreSQL connection, each with a ReadCommitted transaction
        /// around a select on a freshly created table, and keeps the MSSQL transaction open across
        /// the whole PostgreSQL part.
        /// </summary>
        public void ExternalConnectionTest()
        {
            var conStr = IntegrationSettings.GetSettings().MsSqlConnectionString;
            // An empty or missing setting is reported as a missing test instead of handing the
            // driver an empty connection string.
            if (string.IsNullOrEmpty(conStr))
                FrameworkUnitTestAssertion.AssertTestMissing("Please provide a connection string using IntegrationSettings.xml");

            var postgreSqlConnectionString = IntegrationSettings.GetSettings().PostgreConnectionString;
            if (string.IsNullOrEmpty(postgreSqlConnectionString))
                FrameworkUnitTestAssertion.AssertTestMissing("Please provide a connection string using IntegrationSettings.xml");

            try
            {
                log.Debug("Creating external connection with STR = {0}", conStr);
                var server = new ExternalDatabaseServer(DatabaseDriversInfo.GetDriver(DataBaseTypeEnum.MSSQL, conStr, null), conStr);
                try
                {
                    // Plain "drop table" fails when the table is absent, so the error is only
                    // logged and the create below still runs on a first run.
                    try
                    {
                        server.RunQuery("drop table TestTable ");
                    }
                    catch
                    {
                        log.Debug("Could not drop test table before creating it.  Likely it did not exist.");
                    }
                    server.RunQuery("create table TestTable (a int)");
                }
                catch (Exception ex)
                {
                    // A failure in the create is reported as a failed assertion carrying the full
                    // exception text.
                    FrameworkUnitTestAssertion.AssertAlways("Could not create test table for unit test. {0}", ex.ToString());
                }
                // Opened after the table exists, so the drop and create run outside the
                // transaction and only the select runs inside it.
                server.StartTransaction(IsolationLevel.ReadCommitted, null);
                
                server.RunQuery("select * from TestTable");


                var PostgreSqlServer = new ExternalDatabaseServer(DatabaseDriversInfo.GetDriver(DataBaseTypeEnum.POSTGRES, postgreSqlConnectionString, null), postgreSqlConnectionString);
                try
                {
                    try
                    {
                        // With IF EXISTS this drop succeeds even without the table; the catch
                        // still covers other failures such as a lost connection.
                        PostgreSqlServer.RunQuery("drop table IF EXISTS postgretesttable ");
                    }
                    catch
                    {
                        log.Debug("Could not drop test table before creating it.  Likely it did not exist.");
                    }
                    PostgreSqlServer.RunQuery("create table postgretesttable (a int)");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Could not create test table for unit test. {0}", ex.ToString());
                }
                PostgreSqlServer.StartTransaction(IsolationLevel.ReadCommitted, null);

                // The mixed-case name refers to postgretesttable, since PostgreSQL folds unquoted
                // identifiers to lower case.
                PostgreSqlServer.RunQuery("select * from PostgreTestTable");

                // Commits run in reverse order of opening: PostgreSQL first, then the MSSQL
                // transaction started earlier.
                PostgreSqlServer.Commit();

                server.Commit();
            }
            catch (Exception ex)
            {
                // Any exception outside the setup steps is logged with its details and turned into
                // a failing assertion instead of escaping the test.
                log.Error(ex, "Test connection stuff failed.");
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
        }

        /// <summary>
        /// Runs inserts, an update and two counts inside one ReadCommitted transaction on a single
        /// connection, checking that the transaction sees its own uncommitted changes.
        /// </summary>
        public void ExternalDBLongTransaction()
        {
            var conStr = IntegrationSettings.GetSettings().MsSqlConnectionString;
            if (string.IsNullOrEmpty(conStr))
                FrameworkUnitTestAssertion.AssertTestMissing("Please provide a connection string using IntegrationSettings.xml");
            try
            {
                log.Debug("Creating external connection with STR = {0}", conStr);
                var server = new ExternalDatabaseServer(DatabaseDriversInfo.GetDriver(DataBaseTypeEnum.MSSQL, conStr, null), conStr);
                try
                {
                    try
                    {
                        server.RunQuery("drop table TestTable ");
                    }
                    catch
                    {
                        log.Debug("Could not drop test table before creating it.  Likely it did not exist.");
                    }
                    server.RunQuery("create table TestTable (a int)");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Could not create test table for unit test. {0}", ex.ToString());
                }

                server.StartTransaction(IsolationLevel.ReadCommitted, null);
                server.RunQuery("select * from TestTable");

                // One InsertStatement is reused; clearing Values before each add leaves exactly
                // one field per insert, so the table ends with rows 1, 3 and 4.
                var insStatement = new InsertStatement("TestTable");
                insStatement.Values.Add(new FieldSetValue("a", 1));
                server.RunUpdateQuery(insStatement);

                insStatement.Values.Clear();
                insStatement.Values.Add(new FieldSetValue("a", 3));
                server.RunUpdateQuery(insStatement);

                insStatement.Values.Clear();
                insStatement.Values.Add(new FieldSetValue("a", 4));
                server.RunUpdateQuery(insStatement);

                // Rewrites every row where a = 1 to a = 2; with rows 1, 3, 4 this changes one row,
                // giving 2, 3, 4.
                var updStatement = new UpdateStatement("TestTable");
                updStatement.Values.Add(new FieldSetValue("a", 2));
                updStatement.WhereConditions.Add(new FieldWhereCondition("a", QueryMatchType.Equals, 1));
                server.RunUpdateQuery(updStatement);

                var selStatement = new SimpleSelectStatement("TestTable");
                selStatement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("a", QueryMatchType.Equals, 1)));
                // After the update no row holds 1, so the count is 0.
                long count1 = server.RunQueryForCount(selStatement);
                FrameworkUnitTestAssertion.Assert(count1 == 0, "TestTable must not have rows with a = 1");

                // Clearing WhereSets stops the old condition from being combined with the new one;
                // a = 1 and a = 2 together would match nothing.
                selStatement.WhereSets.Clear();
                selStatement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("a", QueryMatchType.Equals, 2)));
                long count2 = server.RunQueryForCount(selStatement);
                FrameworkUnitTestAssertion.Assert(count2 == 1, "TestTable must have only one row with a = 2");

                server.Commit();
            }
            catch (Exception ex)
            {
                log.Error(ex, "Test connection stuff failed.");
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
        }

        /// <summary>
        /// Checks dirty reads: a second connection under ReadUncommitted must see an update the
        /// first connection has made but not yet committed.
        /// </summary>
        public void ExternalReadUnCommittedTransactions()
        {
            var conStr = IntegrationSettings.GetSettings().MsSqlConnectionString;
            if (string.IsNullOrEmpty(conStr))
                FrameworkUnitTestAssertion.AssertTestMissing("Please provide a connection string using IntegrationSettings.xml");
            try
            {
                log.Debug("Creating external connection with STR = {0}", conStr);
                var server = new ExternalDatabaseServer(DatabaseDriversInfo.GetDriver(DataBaseTypeEnum.MSSQL, conStr, null), conStr);
                try
                {
                    try
                    {
                        server.RunQuery("drop table TestTable ");
                    }
                    catch
                    {
                        log.Debug("Could not drop test table before creating it.  Likely it did not exist.");
                    }
                    server.RunQuery("create table TestTable (a int)");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Could not create test table for unit test. {0}", ex.ToString());
                }
                // The select and the three inserts run before any transaction is started here, so
                // rows 1, 3 and 4 are in place before the second connection reads.
                server.RunQuery("select * from TestTable");

                var insStatement = new InsertStatement("TestTable");
                insStatement.Values.Add(new FieldSetValue("a", 1));
                server.RunUpdateQuery(insStatement);

                insStatement.Values.Clear();
                insStatement.Values.Add(new FieldSetValue("a", 3));
                server.RunUpdateQuery(insStatement);

                insStatement.Values.Clear();
                insStatement.Values.Add(new FieldSetValue("a", 4));
                server.RunUpdateQuery(insStatement);

                // A second server on the same connection string gives the separate connection
                // whose reads happen outside the first transaction.
                var server2 = new ExternalDatabaseServer(DatabaseDriversInfo.GetDriver(DataBaseTypeEnum.MSSQL, conStr, null), conStr);

                long count1 = 0;
                long count2 = 0;

                server.StartTransaction(IsolationLevel.ReadCommitted, "first thread");

                var updStatement = new UpdateStatement("TestTable");
                updStatement.Values.Add(new FieldSetValue("a", 2));
                updStatement.WhereConditions.Add(new FieldWhereCondition("a", QueryMatchType.Equals, 1));
                // The change of row 1 to 2 is still uncommitted at this point.
                server.RunUpdateQuery(updStatement);
                log.Error("after server.RunUpdateQuery(updStatement);");

                // ReadUncommitted lets this connection read the pending update instead of only the
                // committed rows 1, 3, 4.
                server2.StartTransaction(IsolationLevel.ReadUncommitted, "second thread");

                var selStatement = new SimpleSelectStatement("TestTable");
                selStatement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("a", QueryMatchType.Equals, 1)));
                // With the pending update visible no row holds 1, so 0 is expected; a read that
                // ignored the update would return 1.
                count1 = server2.RunQueryForCount(selStatement);
                log.Error("count1 = " + count1.ToString());

                selStatement.WhereSets.Clear();
                selStatement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("a", QueryMatchType.Equals, 2)));
                count2 = server2.RunQueryForCount(selStatement);
                log.Error("count2 = " + count2.ToString());

                // Both transactions are ended before the counts are checked.
                server.Commit("second thread");
                server2.Commit("first thread");

                // count2 is 1 only when the pending change from 1 to 2 was visible to the second
                // connection.
                FrameworkUnitTestAssertion.Assert(count2 == 1, "TestTable must have only one row with a = 2");
                FrameworkUnitTestAssertion.Assert(count1 == 0, "TestTable must not have rows with a = 1");
            }
            catch (Exception ex)
            {
                log.Error(ex, "Test connection stuff failed.");
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());

            }
        }
    }
}
