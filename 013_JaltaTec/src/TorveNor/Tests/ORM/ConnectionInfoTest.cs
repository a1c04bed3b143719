/*
 * Runs integration tests of the ORM's connection and transaction handling against a SQL Server
 * database. Each test first rebuilds its data, either by dropping and recreating TestTable with
 * one int column or by deleting all stored entities. It then drives DynamicORM,
 * ExternalDatabaseServer or ORM<T> through transactions and checks the resulting rows. Two tests
 * read from a second thread while the main thread still holds an uncommitted update, so the Join
 * before Commit fixes the order that matters. Failures go through FrameworkUnitTestAssertion, and
 * unexpected exceptions are logged before AssertAlways is called.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.FrameworkUnitTests;

namespace TorveNor.Tests.ORM
{
    /// <summary>
    /// Holds no state besides the shared log; every test method creates its own ORM instances, so
    /// only database contents carry over between methods.
    /// </summary>
    public class ConnectionInfoTest : IUnitTest
    {
        /// <summary>
        /// Static, so all test methods and the worker threads they start write to the same log.
        /// </summary>
        public static Log log = new Log("Connection Info Testing.");

        /// <summary>
        /// Uses raw ADO.NET, then DynamicORM, then ExternalDatabaseServer against the configured
        /// server; the DynamicORM section between them is not wrapped in a try, so its exceptions
        /// propagate to the caller.
        /// </summary>
        public void TestConnectionStuff()
        {
            string strConnectionString = ServiceLayer.Settings.InstanceSettings.DatabaseConnectString;
            string strConnectionStringMaster = null;
            // The lazy group stops at the first semicolon after the catalog name, so only that
            // value is swapped. Example: "Data Source=s;Initial Catalog=app;User ID=u" becomes
            // "Data Source=s;Initial Catalog=tempdb;User ID=u". A catalog at the very end with no
            // trailing semicolon does not match and is left as is.
            Regex r = new Regex(";Initial Catalog=(.*?);");
            // When the configured string is null or empty the rewrite is skipped and
            // strConnectionStringMaster stays null for the SqlConnection below.
            if (!string.IsNullOrEmpty(strConnectionString))
            {
                strConnectionStringMaster = r.Replace(strConnectionString, ";Initial Catalog=tempdb;");
            }

            SqlConnection con;
            using (con = new SqlConnection(strConnectionStringMaster))
            {
                con.Open();
                SqlCommand cmd = con.CreateCommand();
                //remove test1 database first
                try
                {
                    // The drop has its own try so a missing table only logs at debug level instead
                    // of aborting setup.
                    try
                    {
                        cmd.CommandText = "drop table TestTable";
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        log.Debug("Could not drop test table before creating it.  Likely it did not exist.");
                    }

                    // Only a failure of this create reaches the outer catch and its AssertAlways.
                    cmd.CommandText = "create table TestTable (a int)";
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Could not create test table for unit test. {0}", ex.ToString());
                }

                // try the ORM

                DynamicORM orm = new DynamicORM();
                // The transaction is opened and committed through the returned ConnectionInfo with
                // the same "test" label on both calls; the query inside it reads entity_account,
                // not TestTable.
                ConnectionInfo info = orm.StartTransaction(IsolationLevel.ReadCommitted, "test");
                SimpleSelectStatement selectStat = new SimpleSelectStatement("entity_account");
                orm.RunQuery(selectStat);
                info.Commit("test");

                // Test external connection info.
                try
                {
                    log.Debug("Creating external connection with STR = {0}", strConnectionStringMaster);
                    // Built from the same tempdb string as the raw connection, so its select
                    // targets the database where TestTable was just created.
                    var external = new ExternalDatabaseServer(TorveNor.Data.ORMapper.DatabaseDrivers.DatabaseDriversInfo.GetDriver(TorveNor.ServiceLayer.DataBaseTypeEnum.MSSQL, strConnectionStringMaster, null), strConnectionStringMaster);
                    external.StartTransaction(IsolationLevel.ReadCommitted, null);
                    external.RunQuery("select * from TestTable");
                    external.Commit(null);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Test connection stuff failed.");
                    FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
                }
                // Closes explicitly; the using block still disposes the connection if anything
                // above throws.
                con.Close();
            }
        }

        /// <summary>
        /// Checks a dirty read: a ReadUncommitted reader on another thread must see an update the
        /// main ORM has not committed yet.
        /// </summary>
        public void DynamicORMReadUnCommittedTransactions()
        {
            try
            {
                DynamicORM orm = new DynamicORM();
                try
                {
                    try
                    {
                        orm.RunQuery("drop table TestTable ");
                    }
                    catch
                    {
                        log.Debug("Could not drop test table before creating it.  Likely it did not exist.");
                    }

                    orm.RunQuery("create table TestTable (a int)");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Could not create test table for unit test. {0}", ex.ToString());
                }

                // The same InsertStatement is reused, and Values is cleared between runs so each
                // insert sets one value, leaving rows 1, 3 and 4.
                InsertStatement insert = new InsertStatement("TestTable");
                insert.Values.Add(new FieldSetValue("a", 1));
                orm.RunUpdateQuery(insert);
                insert.Values.Clear();
                insert.Values.Add(new FieldSetValue("a", 3));
                orm.RunUpdateQuery(insert);
                insert.Values.Clear();
                insert.Values.Add(new FieldSetValue("a", 4));
                orm.RunUpdateQuery(insert);

                // The update of 1 to 2 stays uncommitted until after the worker thread finishes.
                orm.StartTransaction(IsolationLevel.ReadCommitted, null);
                UpdateStatement update = new UpdateStatement("TestTable");
                update.Values.Add(new FieldSetValue("a", 2));
                update.WhereConditions.Add(new FieldWhereCondition("a", QueryMatchType.Equals, 1));
                orm.RunUpdateQuery(update);

                // check if changes can be seen from other database connection
                long count1 = 0;
                // Captured by the delegate; Join below ensures the worker has written them before
                // the asserts read them.
                long count2 = 0;
                // The worker uses its own DynamicORM and transaction label. Expected trace: with
                // the pending update visible the rows read as 2, 3 and 4, so the count for a = 1
                // is 0 and for a = 2 is 1.
                Thread thread = new Thread(delegate()
                {
                    DynamicORM orm1 = new DynamicORM();
                    orm1.StartTransaction(IsolationLevel.ReadUncommitted, "second thread");
                    SimpleSelectStatement statement = new SimpleSelectStatement("TestTable");
                    statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("a", QueryMatchType.Equals, 1)));
                    count1 = orm1.RunQueryForCount(statement);
                    // Cleared so the second count filters on a = 2 alone rather than on both where
                    // sets.
                    statement.WhereSets.Clear();
                    statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("a", QueryMatchType.Equals, 2)));
                    count2 = orm1.RunQueryForCount(statement);
                    orm1.Commit("second thread");
                });
                thread.Start();
                // Join before Commit keeps both reads inside the window where the update is still
                // uncommitted; committing first would turn this into an ordinary committed read.
                thread.Join();
                orm.Commit(null);

                FrameworkUnitTestAssertion.Assert(count2 == 1, "TestTable must have only one row with a = 2");
                FrameworkUnitTestAssertion.Assert(count1 == 0, "TestTable must not have rows with a = 1");
            }
            catch (Exception ex)
            {
                log.Error(ex, "Test connection stuff failed.");
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
        }

        /// <summary>
        /// Same scenario as the dirty-read test, but the reader opens no transaction and relies on
        /// NoLock on the select to see the pending update.
        /// </summary>
        public void UnlockTableHintTest()
        {
            try
            {
                DynamicORM orm = new DynamicORM();
                try
                {
                    try
                    {
                        orm.RunQuery("drop table TestTable ");
                    }
                    catch
                    {
                        log.Debug("Could not drop test table before creating it.  Likely it did not exist.");
                    }

                    orm.RunQuery("create table TestTable (a int)");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Could not create test table for unit test. {0}", ex.ToString());
                }

                InsertStatement insert = new InsertStatement("TestTable");
                insert.Values.Add(new FieldSetValue("a", 1));
                orm.RunUpdateQuery(insert);
                insert.Values.Clear();
                insert.Values.Add(new FieldSetValue("a", 3));
                orm.RunUpdateQuery(insert);
                insert.Values.Clear();
                insert.Values.Add(new FieldSetValue("a", 4));
                orm.RunUpdateQuery(insert);

                orm.StartTransaction(IsolationLevel.ReadCommitted, null);
                UpdateStatement update = new UpdateStatement("TestTable");
                update.Values.Add(new FieldSetValue("a", 2));
                update.WhereConditions.Add(new FieldWhereCondition("a", QueryMatchType.Equals, 1));
                orm.RunUpdateQuery(update);

                // check if changes can be seen from other database connection
                long count1 = 0;
                long count2 = 0;
                Thread thread = new Thread(delegate()
                {
                    DynamicORM orm1 = new DynamicORM();
                    SimpleSelectStatement statement = new SimpleSelectStatement("TestTable");
                    statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("a", QueryMatchType.Equals, 1)));
                    // Set once; clearing WhereSets below leaves NoLock in place for the second
                    // count.
                    statement.NoLock = true;
                    count1 = orm1.RunQueryForCount(statement);
                    statement.WhereSets.Clear();
                    statement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("a", QueryMatchType.Equals, 2)));
                    count2 = orm1.RunQueryForCount(statement);
                });
                thread.Start();
                thread.Join();
                orm.Commit(null);

                FrameworkUnitTestAssertion.Assert(count2 == 1, "TestTable must have only one row with a = 2");
                FrameworkUnitTestAssertion.Assert(count1 == 0, "TestTable must not have rows with a = 1");
            }
            catch (Exception ex)
            {
                log.Error(ex, "Test connection stuff failed.");
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
        }

        /// <summary>
        /// Checks that rolling back an inner StartTransaction also undoes the outer one, so the
        /// single row keeps a = 1.
        /// </summary>
        public void CascadingRollbackTest()
        {
            try
            {
                DynamicORM orm = new DynamicORM();
                try
                {
                    try
                    {
                        orm.RunQuery("drop table TestTable ");
                    }
                    catch
                    {
                        log.Debug("Could not drop test table before creating it.  Likely it did not exist.");
                    }

                    orm.RunQuery("create table TestTable (a int)");
                }
                catch (Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Could not create test table for unit test. {0}", ex.ToString());
                }

                // 1) insert row
                InsertStatement insert = new InsertStatement("TestTable");
                insert.Values.Add(new FieldSetValue("a", 1));
                orm.RunUpdateQuery(insert);

                try
                {
                    // 2) start transaction and change value to 2
                    orm.StartTransaction(IsolationLevel.ReadCommitted, null);
                    UpdateStatement update = new UpdateStatement("TestTable");
                    update.Values.Add(new FieldSetValue("a", 2));
                    update.WhereConditions.Add(new FieldWhereCondition("a", QueryMatchType.Equals, 1));
                    orm.RunUpdateQuery(update);

                    // 3) start cascaded transaction and change value to 3
                    orm.StartTransaction(IsolationLevel.ReadCommitted, null);
                    UpdateStatement update1 = new UpdateStatement("TestTable");
                    update1.Values.Add(new FieldSetValue("a", 3));
                    update1.WhereConditions.Add(new FieldWhereCondition("a", QueryMatchType.Equals, 2));
                    // The inner update matches a = 2, so it only finds a row because the outer
                    // transaction's update is visible here.
                    orm.RunUpdateQuery(update1);

                    // 4) rollback #3
                    orm.Rollback(null);

                    // 5) commit #2
                    orm.Commit(null);
                }
                catch (Exception ex)
                {
                    // Reached when Commit throws because the rollback left no open transaction;
                    // any other exception message fails this assert. If nothing throws, this catch
                    // is skipped and only the row check below decides the result.
                    FrameworkUnitTestAssertion.Assert(ex.Message == "cannot commit transaction because we are not in one currently", "Commit should throw exception");
                }

                // check result
                SimpleSelectStatement selectStat = new SimpleSelectStatement("TestTable");
                // Trace: insert 1, update to 2, nested update to 3, rollback of everything,
                // leaving one row whose a is 1. The int cast holds because the column was created
                // as int.
                DataSet result = orm.RunQuery(selectStat);
                FrameworkUnitTestAssertion.Assert(result.Tables[0].Rows.Count == 1, "TestTable must have only one row");
                FrameworkUnitTestAssertion.Assert((int)result.Tables[0].Rows[0]["a"] == 1, "TestTable must not have rows with a = 1");
            }
            catch (Exception ex)
            {
                log.Error(ex, "Test connection stuff failed.");
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
        }

        /// <summary>
        /// A Store that fails inside a transaction must discard earlier stores in that transaction,
        /// while a store made before the transaction survives.
        /// </summary>
        public void CascadingORMRollbackTest()
        {
            ORM<SimpleTestORMEntity> orm = new ORM<SimpleTestORMEntity>();

            // Deletes every existing entity so the row counts below start from zero.
            foreach (SimpleTestORMEntity item in orm.Fetch(false, false))
            {
                item.Delete();
            }

            SimpleTestORMEntity entity = new SimpleTestORMEntity { Name = "row1", UniqueField = "value1" };
            // Stored before StartTransaction, so it lies outside the transaction that is later
            // rolled back.
            entity.Store();

            try
            {
                orm.StartTransaction(IsolationLevel.ReadCommitted, null);
                SimpleTestORMEntity entity1 = new SimpleTestORMEntity { Name = "row2", UniqueField = "value2" };
                entity1.Store();

                // Fetch on the same orm sees row2 inside the open transaction, giving 2 rows.
                SimpleTestORMEntity[] result1 = orm.Fetch(false, false);
                FrameworkUnitTestAssertion.Assert(result1.Count() == 2, "SimpleTestORMEntity must have 2 rows");

                // Change row value that will break Store, so whole transaction
                // will be rolled back.
                entity.UniqueField = "value2";

                try
                {
                    // Commit is reached only if this Store succeeds; the exception is swallowed so
                    // the count below decides the test.
                    entity.Store();
                    orm.Commit(null);
                }
                catch (Exception)
                {
                }

                // Expected trace: row2 is rolled back with the transaction and row1 is kept, so 1
                // row remains.
                SimpleTestORMEntity[] result2 = orm.Fetch(false, false);
                FrameworkUnitTestAssertion.Assert(result2.Count() == 1, "SimpleTestORMEntity must have only one row");
            }
            catch (Exception ex)
            {
                log.Error(ex, "Test connection stuff failed.");
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
            finally
            {
                // Runs whether or not the asserts pass, leaving the entity table empty for later
                // runs.
                foreach (SimpleTestORMEntity test in orm.Fetch(false, false))
                {
                    test.Delete();
                }
            }
        }
    }
}
