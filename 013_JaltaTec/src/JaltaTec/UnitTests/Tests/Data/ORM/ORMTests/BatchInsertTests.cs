/*
 * Tests the ORM's batch insert calls against three test tables by checking stored row counts after
 * each call. Each test empties its tables with truncate statements, builds entities named
 * "entity_0", "entity_1" and so on, runs one batch call and reads the totals back with
 * GetTotalCount. The staging tests also expect the staging table to be empty afterwards. When the
 * same entities are sent a second time with one renamed, they expect the row count to stay the
 * same while the stored name changes. The larger tests time the call and write the elapsed time to
 * the log, and setup and teardown raise and then restore the default query timeout around the
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    class BatchInsertTests : IUnitTest
    {
        [UnitTestSetupMethod]
        public void SetupTimeout()
        {
            // Saved so ResetTimeout can restore it; the raised 120-second limit gives the large
            // inserts room to finish.
            this.defaultDBTimeOutInSeconds = Settings.GetSettings().DefaultDatabaseQueryTimeout;
            Settings.GetSettings().DefaultDatabaseQueryTimeout = 120;
        }

        [UnitTestTeardownMethod]
        public void ResetTimeout()
        {
            // Restores the value saved in SetupTimeout; if setup never ran, the field's initial 60
            // is written instead.
            Settings.GetSettings().DefaultDatabaseQueryTimeout = this.defaultDBTimeOutInSeconds;
        }
        
        public void BatchInsertStaging()
        {
            DynamicORM dOrm = new DynamicORM();
            // Both tables are emptied so the counts below reflect only this test's rows.
            dOrm.RunCommand(new SqlStatementQuery("truncate table test_loading", false));
            dOrm.RunCommand(new SqlStatementQuery("truncate table Test_Loading_Staging", false));
            int recordsCount = 10;
            List<TestLoading> list = new List<TestLoading>();
            for (int i = 0; i < recordsCount; i++)
            {
                list.Add(new TestLoading() { Name = "entity_" + i });
            }
            // After this call the test expects ten rows in test_loading and none left in the
            // staging table.
            dOrm.BatchInsert(list.ToArray(), true);
            long count = dOrm.GetTotalCount(typeof(TestLoading));
            long countStaging = dOrm.GetTotalCount(typeof(TestLoadingStaging));
            FrameworkUnitTestAssertion.Assert(count == 10, "The count of batch is 10");
            FrameworkUnitTestAssertion.Assert(countStaging == 0, "Staging rows should be deleted");
            // Id is read after the first insert and reused as the key for the second batch and the
            // final Fetch. The second call sends the same ten objects with one renamed, so a count
            // of 10 means existing rows were updated rather than added again.
            var id = list[0].Id;
            list[0].Name = "New name";
            dOrm.BatchInsert(list.ToArray(), true);
            count = dOrm.GetTotalCount(typeof(TestLoading));
            countStaging = dOrm.GetTotalCount(typeof(TestLoadingStaging));

            FrameworkUnitTestAssertion.Assert(count == 10, "The count of batch is 10");
            FrameworkUnitTestAssertion.Assert(countStaging == 0, "Staging rows should be deleted");

            // Reads the row back to confirm that the rename reached the stored row.
            var e = new ORM<TestLoading>().Fetch(id);
            
            FrameworkUnitTestAssertion.Assert(e.Name == "New name", "The field is not updated after merge");
        }

        public void BatchStagingDuplicate()
        {
            DynamicORM dOrm = new DynamicORM();
            dOrm.RunCommand(new SqlStatementQuery("truncate table test_loading", false));
            dOrm.RunCommand(new SqlStatementQuery("truncate table Test_Loading_Staging", false));
            int recordsCount = 10;
            List<TestLoading> list = new List<TestLoading>();
            for (int i = 0; i < recordsCount; i++)
            {
                list.Add(new TestLoading() { Name = "entity_" + i });
            }

            // toInsertList holds the same ten object references twice, 20 entries in all. The
            // assertion of 10 rows expects the duplicates within one batch to collapse to one row
            // each.
            var toInsertList = new List<TestLoading>(list.ToArray());
            toInsertList.AddRange(list);
            dOrm.BatchInsert(toInsertList.ToArray(), true);
            long count = dOrm.GetTotalCount(typeof(TestLoading));
            long countStaging = dOrm.GetTotalCount(typeof(TestLoadingStaging));
            FrameworkUnitTestAssertion.Assert(count == 10, "The count of batch is 10");
            FrameworkUnitTestAssertion.Assert(countStaging == 0, "Staging rows should be deleted");
            
            var id = list[0].Id;

            // Both matching entries are the same object, so the rename is applied twice to one
            // instance; ToArray makes the loop iterate over a snapshot of the list.
            foreach (var l in toInsertList.ToArray().Where(l => l.Id == id))
            {
                l.Name = "New name";
            }

            dOrm.BatchInsert(toInsertList.ToArray(), true);
            count = dOrm.GetTotalCount(typeof(TestLoading));
            countStaging = dOrm.GetTotalCount(typeof(TestLoadingStaging));

            FrameworkUnitTestAssertion.Assert(count == 10, "The count of batch is 10");
            FrameworkUnitTestAssertion.Assert(countStaging == 0, "Staging rows should be deleted");
            
            var e = new ORM<TestLoading>().Fetch(id);
            
            FrameworkUnitTestAssertion.Assert(e.Name == "New name", "The field is not updated after merge");
        }

        public void BatchInsertStaging1M()
        {
            DynamicORM dOrm = new DynamicORM();
            dOrm.RunCommand(new SqlStatementQuery("truncate table test_loading", false));
            dOrm.RunCommand(new SqlStatementQuery("truncate table Test_Loading_Staging", false));
            // 10_000 entities go through BatchInsertUsingStaging, which is given the target and
            // the staging entity types explicitly.
            int recordsCount = 10_000;
            List<TestLoading> list = new List<TestLoading>();
            for (int i = 0; i < recordsCount; i++)
            {
                list.Add(new TestLoading() { Name = "entity_" + i });
            }

            long l = 0;
            DateTime dt = DateTime.Now;
            dOrm.BatchInsertUsingStaging(list.ToArray(),typeof(TestLoading), typeof(TestLoadingStaging));
            // Elapsed wall-clock time in milliseconds, truncated to a whole number by the cast;
            // for example, 1234.9 ms becomes 1234.
            l += (long)DateTime.Now.Subtract(dt).TotalMilliseconds;
            var log = new Log("BatchInsertTests");
            // The timing is written at Error level as the text followed by TimeSpan's default
            // format; for example, 1234 ms appears as 00:00:01.2340000.
            log.Error("to batch with staging 1 000 rows" + TimeSpan.FromMilliseconds(l));

            long count = dOrm.GetTotalCount(typeof(TestLoading));
            long countStaging = dOrm.GetTotalCount(typeof(TestLoadingStaging));
            FrameworkUnitTestAssertion.Assert(count == 10_000, "The couunt of batch is 10000");
            FrameworkUnitTestAssertion.Assert(countStaging == 0, "Staging rows should be deleted");
        }

        public void BatchInsertStaging100M()
        {
            DynamicORM dOrm = new DynamicORM();
            dOrm.RunCommand(new SqlStatementQuery("truncate table test_loading", false));
            dOrm.RunCommand(new SqlStatementQuery("truncate table Test_Loading_Staging", false));
            // Same flow as the 10_000-row staging test but with 100_000 rows; the count assertion
            // compares against recordsCount directly.
            int recordsCount = 100_000;
            List<TestLoading> list = new List<TestLoading>();
            for (int i = 0; i < recordsCount; i++)
            {
                list.Add(new TestLoading() { Name = "entity_" + i });
            }

            long l = 0;
            DateTime dt = DateTime.Now;
            dOrm.BatchInsertUsingStaging(list.ToArray(), typeof(TestLoading), typeof(TestLoadingStaging));
            l += (long)DateTime.Now.Subtract(dt).TotalMilliseconds;
            var log = new Log("BatchInsertTests");
            log.Error("to batch with staging 100 000 rows" + TimeSpan.FromMilliseconds(l));

            long count = dOrm.GetTotalCount(typeof(TestLoading));
            long countStaging = dOrm.GetTotalCount(typeof(TestLoadingStaging));
            FrameworkUnitTestAssertion.Assert(count == recordsCount, "The count of batch is 100000");
            FrameworkUnitTestAssertion.Assert(countStaging == 0, "Staging rows should be deleted");
        }

        public void BatchInsert1MM()
        {
            DynamicORM dOrm = new DynamicORM();
            // Only Test_Bulk_Insert is truncated because this test counts only that table.
            dOrm.RunCommand(new SqlStatementQuery("truncate table Test_Bulk_Insert", false));
            int recordsCount = 1_000_000;
            List<TestBulkInsert> list = new List<TestBulkInsert>();
            for (int i = 0; i < recordsCount; i++)
            {
                list.Add(new TestBulkInsert() { Name = "entity_" + i });
            }

            long l = 0;
            DateTime dt = DateTime.Now;
            // Passes false, as the other Test_Bulk_Insert size tests do; the million entities are
            // built in memory first, and the call runs under the 120-second timeout set in
            // SetupTimeout.
            dOrm.BatchInsert(list.ToArray(), false);
            l += (long)DateTime.Now.Subtract(dt).TotalMilliseconds;
            var log = new Log("BatchInsertTests");
            log.Error("to batch 1 000 000 rows" + TimeSpan.FromMilliseconds(l));

            long count = dOrm.GetTotalCount(typeof(TestBulkInsert));
            FrameworkUnitTestAssertion.Assert(count == 1_000_000, "The count of batch is 1000000");
        }

        public void BatchInsert1M()
        {
            DynamicORM dOrm = new DynamicORM();
            dOrm.RunCommand(new SqlStatementQuery("truncate table Test_Bulk_Insert", false));
            // Smallest of the three plain batch sizes: 1_000, 100_000 and 1_000_000 rows.
            int recordsCount = 1_000;
            List<TestBulkInsert> list = new List<TestBulkInsert>();
            for (int i = 0; i < recordsCount; i++)
            {
                list.Add(new TestBulkInsert() { Name = "entity_" + i });
            }

            long l = 0;
            DateTime dt = DateTime.Now;
            dOrm.BatchInsert(list.ToArray(), false);
            l += (long)DateTime.Now.Subtract(dt).TotalMilliseconds;
            var log = new Log("BatchInsertTests");
            log.Error("to batch 1000 rows " + TimeSpan.FromMilliseconds(l));

            long count = dOrm.GetTotalCount(typeof(TestBulkInsert));
            FrameworkUnitTestAssertion.Assert(count == 1_000, "The count of batch is 1000");
        }

        public void BatchInsert100M()
        {
            DynamicORM dOrm = new DynamicORM();
            dOrm.RunCommand(new SqlStatementQuery("truncate table Test_Bulk_Insert", false));
            int recordsCount = 100_000;
            List<TestBulkInsert> list = new List<TestBulkInsert>();
            for (int i = 0; i < recordsCount; i++)
            {
                list.Add(new TestBulkInsert() { Name = "entity_" + i });
            }

            long l = 0;
            DateTime dt = DateTime.Now;
            dOrm.BatchInsert(list.ToArray(), false);
            l += (long)DateTime.Now.Subtract(dt).TotalMilliseconds;
            var log = new Log("BatchInsertTests");
            log.Error("to batch 100 000 rows" + TimeSpan.FromMilliseconds(l));

            long count = dOrm.GetTotalCount(typeof(TestBulkInsert));
            FrameworkUnitTestAssertion.Assert(count == 100_000, "The count of batch is 100000");
        }

        public void BatchInsertDuplicate()
        {
            DynamicORM dOrm = new DynamicORM();
            dOrm.RunCommand(new SqlStatementQuery("truncate table Test_Bulk_Insert", false));
            int recordsCount = 10;
            List<TestBulkInsert> list = new List<TestBulkInsert>();
            for (int i = 0; i < recordsCount; i++)
            {
                list.Add(new TestBulkInsert() { Name = "entity_" + i });
            }
            var toInsertList = new List<TestBulkInsert>(list.ToArray());
            toInsertList.AddRange(list);
            
            // Unlike the other Test_Bulk_Insert tests, this one passes true; the 20 entries, each
            // object twice, are expected to produce 10 rows.
            dOrm.BatchInsert(toInsertList.ToArray(), true);

            long count = dOrm.GetTotalCount(typeof(TestBulkInsert));
            FrameworkUnitTestAssertion.Assert(count == 10, "The count of batch is 10");
        }


        /// <summary>
        /// These ORM instances are created with each test-class instance, while the tests above use
        /// DynamicORM and a fresh ORM&lt;TestLoading&gt; instead.
        /// </summary>
        ORM<TestLoading> orm1 = new ORM<TestLoading>();
        ORM<TestLoadingStaging> orm2 = new ORM<TestLoadingStaging>();
        ORM<TestBulkInsert> orm3 = new ORM<TestBulkInsert>();
        /// <summary>
        /// Fallback value that SetupTimeout overwrites with the timeout in force before the tests.
        /// </summary>
        private int defaultDBTimeOutInSeconds = 60;
    }
}
