/*
 * Exercises the ORM lease operations against the TestLeasedEntity table. GetLeasedEntity picks and
 * leases any free row matching optional where conditions, LeaseEntity leases one row by id, and
 * ReleaseLease clears a lease by its reference id. Most tests first empty the table with
 * orm.Delete(), store their own rows and call a lease method. They then check the lease columns
 * against values computed on this machine, comparing timestamps through Round at whole seconds. A
 * multi-threaded test has twenty threads lease rows in parallel, collecting errors in the shared
 * static failedTestMessages list, and then checks that no row was leased twice.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;

namespace JaltaTec.UnitTests.Tests.Data.ORM
{
    /// <summary>
    /// The test methods are public and parameterless, and most of them clear and refill the same
    /// table, so they depend on running one at a time.
    /// </summary>
    public class LeaseEntityTest : IUnitTest
    {
        /***AS A USER I want to get leased entity using the framework*/
        internal class UTLeasedEntity
        {
            /// <summary>
            /// Names of the entities leased by one thread, in the order received; a name appearing
            /// twice means that thread got the same row twice.
            /// </summary>
            public string[] Ids;
            /// <summary>
            /// Label of the form "thread_N", used to tell threads apart when checking for
            /// duplicates across threads.
            /// </summary>
            public string ThreadName;
        }
        /// <summary>
        /// Shared by every worker thread of GetLeasedEntityMultiThreads; each write takes a lock on
        /// the list itself.
        /// </summary>
        static List<string> failedTestMessages = new List<string>();

        public void GetLeasedEntityTestEmptyTable()
        {
            //if there are no entities no leased entity exists
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            // Deleting with no arguments is relied on to leave the table empty, so the lease call
            // below has nothing to pick.
            orm.Delete();

            // An empty where-condition array means no filter, and the lease end passed is the
            // current time.
            ILeasedEntity leasedEntity = orm.GetLeasedEntity(typeof(TestLeasedEntity), Guid.NewGuid().ToString(), "process name", new WhereCondition[0], DateTime.Now);

            FrameworkUnitTestAssertion.Assert(leasedEntity == null, "There is no entity to lease");
        }
        public void GetLeasedEntityTestEquilsEntities()
        {
            //no where condition but there are entities to lease
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            // Two free rows are stored and no filter is given, so one of them must be leased.
            orm.Delete();
            TestLeasedEntity testLeasedEntity1 = new TestLeasedEntity();
            testLeasedEntity1.Name = "test1"; 
            testLeasedEntity1.Store();
            TestLeasedEntity testLeasedEntity2 = new TestLeasedEntity();
            testLeasedEntity2.Name = "test2";
            testLeasedEntity2.Store();

            string leaseReferenceId = Guid.NewGuid().ToString();
            string expectedMachineName = Environment.MachineName;
            // The expected IP is the string of the first address IPVerifier reports, or null when
            // it reports none; the lease is expected to record the same value.
            string expectedIp = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null : IPVerifier.GetCurrentIps().FirstOrDefault().ToString();
            ILeasedEntity leasedEntity = orm.GetLeasedEntity(typeof(TestLeasedEntity),leaseReferenceId, "process name", new WhereCondition[0], DateTime.Now);

            FrameworkUnitTestAssertion.Assert(leasedEntity != null, "There is one entity to lease");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeaseReferenceId == leaseReferenceId, "LeaseReferenceId is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedByMachine == expectedMachineName, "LeasedByMachine is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedByIp == expectedIp, "LeasedByIp is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedByProcessName == "process name", "LeasedByProcessName is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedUntil.HasValue, "LeasedUntil is null " );
            // Leasing until DateTime.Now means LeasedUntil is compared with DateUtilities.Now() at
            // whole seconds, so the check expects both to fall in the same second.
            FrameworkUnitTestAssertion.Assert(Round(leasedEntity.LeasedUntil.Value) == Round(DateUtilities.Now()), "LeasedUntil is not correct");
            // A fresh lease has no renewal time yet.
            FrameworkUnitTestAssertion.Assert(!leasedEntity.LastLeaseRenewal.HasValue, "LastLeaseRenewal is not correct");
        }
        public void GetLeasedEntityTestWithWhere()
        {
            //one entity stored and one deleted
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            TestLeasedEntity testLeasedEntity1 = new TestLeasedEntity(); testLeasedEntity1.Name = "testNew"; testLeasedEntity1.Store();
            // The second row is stored and then deleted, so only "testNew" is left; the name
            // assertion below expects deleted rows not to be offered.
            TestLeasedEntity testLeasedEntity2 = new TestLeasedEntity(); testLeasedEntity2.Name = "testDeleted"; testLeasedEntity2.Store(); testLeasedEntity2.Delete();
            string leaseReferenceId = Guid.NewGuid().ToString();
            string expectedMachineName = Environment.MachineName;
            string expectedIp = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null : IPVerifier.GetCurrentIps().FirstOrDefault().ToString();
            // No where condition is passed; only the deletion narrows which row can be picked.
            ILeasedEntity leasedEntity = orm.GetLeasedEntity(typeof(TestLeasedEntity),leaseReferenceId, "process name", new WhereCondition[0], DateTime.Now);

            FrameworkUnitTestAssertion.Assert(leasedEntity != null, "There is one entity to lease");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeaseReferenceId == leaseReferenceId, "LeaseReferenceId is not correct");
            FrameworkUnitTestAssertion.Assert((leasedEntity as TestLeasedEntity).Name == "testNew", "Name of leased entity is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedByMachine == expectedMachineName, "LeasedByMachine is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedByIp == expectedIp, "LeasedByIp is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedByProcessName == "process name", "LeasedByProcessName is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedUntil.HasValue, "LeasedUntil is null " );
            FrameworkUnitTestAssertion.Assert(Round(leasedEntity.LeasedUntil.Value) == Round(DateUtilities.Now()), "LeasedUntil is not correct");
            FrameworkUnitTestAssertion.Assert(!leasedEntity.LastLeaseRenewal.HasValue, "LastLeaseRenewal is not correct");
        }

        public void GetLeasedEntityAllLeased()
        {
            //there are entities but all leased
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            TestLeasedEntity testLeasedEntity1 = new TestLeasedEntity();
            testLeasedEntity1.Name = "test1";
            testLeasedEntity1.Store();
            TestLeasedEntity testLeasedEntity2 = new TestLeasedEntity();
            testLeasedEntity2.Name = "test2";
            testLeasedEntity2.Store();

            string leaseReferenceId = Guid.NewGuid().ToString();
            // Each of these two calls leases one of the two rows, until tomorrow and the day
            // after, so both rows are still under lease when the third call runs.
            orm.GetLeasedEntity(typeof(TestLeasedEntity),leaseReferenceId, "process name", new WhereCondition[0], DateTime.Now.AddDays(1));

            string leaseReferenceId2 = Guid.NewGuid().ToString();
            orm.GetLeasedEntity(typeof(TestLeasedEntity),leaseReferenceId2, "process name", new WhereCondition[0], DateTime.Now.AddDays(2));

            string leaseReferenceId3 = Guid.NewGuid().ToString();
            ILeasedEntity leasedEntity3 = orm.GetLeasedEntity(typeof(TestLeasedEntity),leaseReferenceId3, "process name", new WhereCondition[0], DateTime.Now);

            // With both rows leased into the future, the third call must get null rather than take
            // over a live lease.
            FrameworkUnitTestAssertion.Assert(leasedEntity3 == null, "There is no entity to lease");
        }
        public void GetLeasedEntityWithWhere()
        {
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            TestLeasedEntity testLeasedEntity1 = new TestLeasedEntity();
            testLeasedEntity1.Name = "a";
            testLeasedEntity1.Store();
            TestLeasedEntity testLeasedEntity2 = new TestLeasedEntity();
            testLeasedEntity2.Name = "aa";
            testLeasedEntity2.Store();
            TestLeasedEntity testLeasedEntity3 = new TestLeasedEntity();
            testLeasedEntity3.Name = "ba";
            testLeasedEntity3.Store();

            var leaseReferenceId = Guid.NewGuid().ToString();
            DateTime leasedUntil = DateTime.Now.AddDays(1);
            // StartsWith "b" on the name column matches only "ba" among "a", "aa" and "ba", so
            // that row must be the one leased.
            ILeasedEntity leasedEntity3 = orm.GetLeasedEntity(typeof(TestLeasedEntity),leaseReferenceId, "process name", 
                new[] { new FieldWhereCondition("name", QueryMatchType.StartsWith, "b") }, leasedUntil);

            var expectedMachineName = Environment.MachineName;
            var expectedIp = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null : IPVerifier.GetCurrentIps().FirstOrDefault().ToString();
            FrameworkUnitTestAssertion.Assert(leasedEntity3 != null, "There is one entity to lease");
            FrameworkUnitTestAssertion.Assert(leasedEntity3.LeaseReferenceId == leaseReferenceId, "LeaseReferenceId is not correct");
            FrameworkUnitTestAssertion.Assert((leasedEntity3 as TestLeasedEntity).Name == "ba", "Name of leased entity is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity3.LeasedByMachine == expectedMachineName, "LeasedByMachine is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity3.LeasedByIp == expectedIp, "LeasedByIp is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity3.LeasedByProcessName == "process name", "LeasedByProcessName is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity3.LeasedUntil.HasValue, "LeasedUntil is null " );
            // The lease end is a day ahead, so both sides are rounded from the same requested
            // value rather than from the clock.
            FrameworkUnitTestAssertion.Assert(Round(leasedEntity3.LeasedUntil.Value) == Round(leasedUntil), "LeasedUntil is not correct");
            FrameworkUnitTestAssertion.Assert(!leasedEntity3.LastLeaseRenewal.HasValue, "LastLeaseRenewal is not correct");
        }
        public void GetLeasedEntityMultiThreads()
        {
            var orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            // Clearing at the start keeps messages from earlier runs out of this test's fail-fast
            // check.
            failedTestMessages.Clear();
            try
            {
                // The rows are named "a_0" to "a_59999" and every name is unique, so a repeated
                // name in the results means one row was leased twice.
                int entityCount = 60000;
                for (int entityId = 0; entityId < entityCount; entityId++)
                {
                    var testLeasedEntity = new TestLeasedEntity();
                    testLeasedEntity.Name = "a_"+entityId.ToString();
                    testLeasedEntity.Store();
                }


                List<UTLeasedEntity> finalIds = new List<UTLeasedEntity>();
                // Twenty threads each make at most ten lease calls, at most 200 leases in all, far
                // fewer than the rows stored. Every call should therefore find a free row, and a
                // null result is recorded as a failure.
                var numberOfThread = 20;
                for (int th = 0; th < numberOfThread; th++)
                {
                    // threadName is declared inside the loop, so each lambda captures its own
                    // value rather than the shared loop variable th.
                    string threadName = "thread_" + th.ToString();
                    new Thread(() =>
                    {
                        List<string> ids = new List<string>();
                        bool leaseNext = true;
                        int i = 0;
                        // The counter i caps each thread at ten attempts.
                        while (leaseNext && i < 10)
                        {
                            i++;
                            var leaseReferenceId = Guid.NewGuid().ToString();
                            // 360000 ms is six minutes, longer than the three-minute wait below,
                            // so no lease expires and frees its row again while the test runs.
                            DateTime leasedUntil = DateTime.Now.AddMilliseconds(360000);
                            try
                            {
                                // A null where argument is passed here instead of an empty array,
                                // and any free row may be picked.
                                var leasedEntity = orm.GetLeasedEntity(typeof(TestLeasedEntity), leaseReferenceId, "process name", null, leasedUntil) as TestLeasedEntity;
                                if (leasedEntity != null)
                                    ids.Add(leasedEntity.Name);
                                else
                                {
                                    // Both the null case and exceptions are logged rather than
                                    // thrown, so one failing thread still adds its results to
                                    // finalIds.
                                    lock (failedTestMessages)
                                    {
                                        failedTestMessages.Add("Leased entity null in multi threaded leased entity test.");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                lock (failedTestMessages)
                                {
                                    failedTestMessages.Add(ex.ToString());
                                }
                            }

                        }
                        // Each thread adds its result once, at the end, under a lock on finalIds
                        // because List<T> does not support concurrent writes.
                        lock (finalIds)
                        {
                            finalIds.Add(new UTLeasedEntity() { ThreadName = threadName, Ids = ids.ToArray() });
                        }
                    }).Start();
                }
                // The test waits a fixed 180000 ms (three minutes) instead of joining the threads;
                // finalIds then holds the threads that have finished by that time.
                Thread.Sleep(180000);
                if (failedTestMessages.Count > 0) //fail fast
                {
                    // All collected messages are joined with commas into one failure.
                    FrameworkUnitTestAssertion.AssertAlways(string.Join(',',failedTestMessages));
                }
                foreach (var item in finalIds)
                {
                    // Counts how often each name appears in one thread's list; a count above one
                    // means that thread leased the same row twice.
                    Dictionary<string, int> dic = new Dictionary<string, int>();
                    foreach (var id in item.Ids)
                    {
                        if (dic.ContainsKey(id))
                        {
                            dic[id] = dic[id] + 1;
                        }
                        else
                        {
                            dic[id] = 1;
                        }
                    }

                    foreach (var k in dic.Keys)
                    {
                        if (dic[k] > 1)
                        {
                            FrameworkUnitTestAssertion.AssertAlways("Found duplicate in one thread.");
                        }
                    }
                }

                // Maps each leased name to the distinct threads that got it. For example, if
                // thread_3 and thread_7 both leased "a_42", its list has two entries and the check
                // below fails.
                Dictionary<string, List<string>> distinctIds = new Dictionary<string, List<string>>();
                foreach (var item in finalIds)
                {
                    foreach (var id in item.Ids)
                    {
                        if (!distinctIds.ContainsKey(id))
                        {
                            distinctIds[id] = new List<string>() { item.ThreadName };
                        }
                        else
                        {
                            if (!distinctIds[id].Contains(item.ThreadName))
                                distinctIds[id].Add(item.ThreadName);
                        }
                    }
                }
                foreach (var k in distinctIds.Keys)
                {
                    if (distinctIds[k].Count > 1)
                    {
                        FrameworkUnitTestAssertion.AssertAlways("Found duplicate in different thread.");
                    }
                }
            }
            finally
            {
                //cleanup

                var entites = orm.Fetch();
                // The finally block runs even when an assertion throws, and deletes each remaining
                // row one by one through Delete(entity, true).
                foreach (var entity in entites)
                {
                    orm.Delete(entity, true);
                }
            }
        }

        public void LeaseEntityStepTest()
        {
            // The first run is expected to take the "No Entity To Lease" outcome, recorded as a
            // token that UnitTestController.HasToken reads.
            FlowEngine.StartSyncFlow("b3fda83e-9ad6-11ea-8430-00155d086400", null);
            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("No Entity To Lease"), "'No Entity to Lease' outcome path is not used used when Lease count is set to greater than '1'");
            
            // The second flow runs before the first flow is run again. The assertions below expect
            // that rerun to return a leased row, so this flow is relied on to make a matching row
            // available.
            FlowEngine.StartSyncFlow("97e16874-9b73-11ea-8430-00155d086400", null);
            FlowCompletedInstruction result = FlowEngine.StartSyncFlow("b3fda83e-9ad6-11ea-8430-00155d086400", null);
            // The leased entity is read from the first result item; if ResultData is empty,
            // FirstOrDefault gives null and reading OutputValue throws before the not-null check.
            ILeasedEntity resultEntity = result.ResultData.FirstOrDefault().OutputValue as ILeasedEntity;
            FrameworkUnitTestAssertion.AssertNotNull(resultEntity, "Leased Entity step not respecting fetch criteria");
            var expectedMachineName = Environment.MachineName;
            var expectedIp = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null : IPVerifier.GetCurrentIps().FirstOrDefault().ToString();
            // Name is read through DataUtilities.GetValue because the result is typed only as
            // ILeasedEntity.
            FrameworkUnitTestAssertion.Assert((string)DataUtilities.GetValue(resultEntity, "Name") == "Jordan", "Name of leased entity is not correct");
            FrameworkUnitTestAssertion.Assert(resultEntity.LeasedByMachine == expectedMachineName, "LeasedByMachine is not correct");
            FrameworkUnitTestAssertion.Assert(resultEntity.LeasedByIp == expectedIp, "LeasedByIp is not correct");
            // The recorded process name is the one the flow supplies, not the "process name"
            // string used by the other tests.
            FrameworkUnitTestAssertion.Assert(resultEntity.LeasedByProcessName == "Leased Entity No leased entity outcome testing", "LeasedByProcessName is not correct");
            
        }
        #region lease entity tests

        public void LeaseEntityTestEmptyTable()
        {
            //if there are no entities no leased entity exists
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            // Both ids are fresh GUIDs, so with an empty table LeaseEntity returns false.
            var leasedEntity = orm.LeaseEntity(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "process name", DateTime.Now);
            FrameworkUnitTestAssertion.Assert(!leasedEntity, "There is no entity to lease");
        }
        public void LeaseEntityTestEntityDoesNotExist()
        {
            //if the requested id does not exist no entity is leased
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            TestLeasedEntity testLeasedEntity = new TestLeasedEntity();
            testLeasedEntity.Name = "test1";
            testLeasedEntity.Store();
            // The entity id is a fresh GUID that matches no stored row, so the lease fails even
            // though a row exists.
            var leasedEntity = orm.LeaseEntity(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "process name", DateTime.Now);
            FrameworkUnitTestAssertion.Assert(!leasedEntity, "There is no entity to lease");
        }
        public void LeaseEntityTestEntityUnleasedEntity()
        {
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            TestLeasedEntity testLeasedEntity = new TestLeasedEntity();
            testLeasedEntity.Name = "test1";
            testLeasedEntity.Store();

            var leaseReferenceId = Guid.NewGuid().ToString();
            var leasedUntil = DateTime.Now.AddDays(20);
            // LeaseEntity returns only a bool, so the test refetches the entity to read the lease
            // columns it wrote.
            var leasedEntity = orm.LeaseEntity(testLeasedEntity.Id, leaseReferenceId, "process name", leasedUntil);
            FrameworkUnitTestAssertion.Assert(leasedEntity, "There is one entity to lease");
            orm.Refetch(testLeasedEntity);


            var expectedMachineName = Environment.MachineName;
            var expectedIp = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null : IPVerifier.GetCurrentIps().FirstOrDefault().ToString();
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeaseReferenceId == leaseReferenceId, "LeaseReferenceId is not correct");
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeasedByMachine == expectedMachineName, "LeasedByMachine is not correct");
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeasedByIp == expectedIp, "LeasedByIp is not correct");
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeasedByProcessName == "process name", "LeasedByProcessName is not correct");
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeasedUntil.HasValue, "LeasedUntil is null " );
            FrameworkUnitTestAssertion.Assert(Round(testLeasedEntity.LeasedUntil.Value) == Round(leasedUntil), "LeasedUntil is not correct");
        }
        public void LeaseEntityTestEntityLeasedNotByMe()
        {
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            TestLeasedEntity testLeasedEntity = new TestLeasedEntity();
            testLeasedEntity.Name = "test1";
            testLeasedEntity.Store();

            var leaseReferenceId = Guid.NewGuid().ToString();
            // TimeSpan(0, 1, 2, 3) is zero days, one hour, two minutes and three seconds ahead.
            var leasedEntity = orm.LeaseEntity(testLeasedEntity.Id, leaseReferenceId, "process name", DateTime.Now.Add(new TimeSpan(0, 1, 2, 3)));
            FrameworkUnitTestAssertion.Assert(leasedEntity, "There is one entity to lease");
            orm.Refetch(testLeasedEntity);
            // Appending " test" to the stored IP and machine makes the row look leased by another
            // host while keeping the same reference id.
            testLeasedEntity.LeasedByIp = testLeasedEntity.LeasedByIp + " test";
            testLeasedEntity.LeasedByMachine = testLeasedEntity.LeasedByMachine + " test";
            testLeasedEntity.Store();
            leasedEntity = orm.LeaseEntity(testLeasedEntity.Id, leaseReferenceId, "process name", DateTime.Now.Add(new TimeSpan(0, 1, 2, 5)));
            // The second call uses the same reference id yet must fail, so ownership is expected
            // to depend on the recorded machine and IP as well, both of which were changed.
            FrameworkUnitTestAssertion.Assert(!leasedEntity, "This entity is already leased by other machine");


        }
        public void LeaseEntityTestEntityLeasedByMe()
        {
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            TestLeasedEntity testLeasedEntity = new TestLeasedEntity();
            testLeasedEntity.Name = "test1";
            testLeasedEntity.Store();

            var leaseReferenceId = Guid.NewGuid().ToString();
            var leasedEntity = orm.LeaseEntity(testLeasedEntity.Id, leaseReferenceId, "process name", DateTime.Now.Add(new TimeSpan(0, 1, 2, 3)));
            FrameworkUnitTestAssertion.Assert(leasedEntity, "There is one entity to lease");

            var leasedUntil = DateTime.Now.Add(new TimeSpan(0, 1, 2, 5));
            // The same reference id from the same machine renews the lease: the call succeeds and
            // LeasedUntil moves to the new end, two seconds after the first.
            leasedEntity = orm.LeaseEntity(testLeasedEntity.Id, leaseReferenceId, "process name", leasedUntil);
            FrameworkUnitTestAssertion.Assert(leasedEntity, "This entity is already leased by me");
            orm.Refetch(testLeasedEntity);


            var expectedMachineName = Environment.MachineName;
            var expectedIp = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null : IPVerifier.GetCurrentIps().FirstOrDefault().ToString();
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeaseReferenceId == leaseReferenceId, "LeaseReferenceId is not correct");
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeasedByMachine == expectedMachineName, "LeasedByMachine is not correct");
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeasedByIp == expectedIp, "LeasedByIp is not correct");
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeasedByProcessName == "process name", "LeasedByProcessName is not correct");
            FrameworkUnitTestAssertion.Assert(testLeasedEntity.LeasedUntil.HasValue, "LeasedUntil is null " );
            FrameworkUnitTestAssertion.Assert(Round(testLeasedEntity.LeasedUntil.Value) == Round(leasedUntil), "LeasedUntil is not correct");
        }
        #endregion

        #region ReleaseLease tests
        public void ReleaseLeaseTest()
        {
            ORM<TestLeasedEntity> orm = new ORM<TestLeasedEntity>();
            orm.Delete();
            TestLeasedEntity testLeasedEntity1 = new TestLeasedEntity();
            testLeasedEntity1.Name = "test1";
            testLeasedEntity1.Store();
            TestLeasedEntity testLeasedEntity2 = new TestLeasedEntity();
            testLeasedEntity2.Name = "test2";
            testLeasedEntity2.Store();

            var leaseReferenceId = Guid.NewGuid().ToString();
            var expectedMachineName = Environment.MachineName;
            var expectedIp = IPVerifier.GetCurrentIps().FirstOrDefault() == null ? null : IPVerifier.GetCurrentIps().FirstOrDefault().ToString();
            // One of the two rows is leased until the current time.
            ILeasedEntity leasedEntity = orm.GetLeasedEntity(typeof(TestLeasedEntity),leaseReferenceId, "process name", new WhereCondition[0], DateTime.Now);

            FrameworkUnitTestAssertion.Assert(leasedEntity != null, "There is one entity to lease");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeaseReferenceId == leaseReferenceId, "LeaseReferenceId is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedByMachine == expectedMachineName, "LeasedByMachine is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedByIp == expectedIp, "LeasedByIp is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedByProcessName == "process name", "LeasedByProcessName is not correct");
            FrameworkUnitTestAssertion.Assert(leasedEntity.LeasedUntil.HasValue, "LeasedUntil is null " );
            FrameworkUnitTestAssertion.Assert(Round(leasedEntity.LeasedUntil.Value) == Round(DateUtilities.Now()), "LeasedUntil is not correct");
            FrameworkUnitTestAssertion.Assert(!leasedEntity.LastLeaseRenewal.HasValue, "LastLeaseRenewal is not correct");


            // UnLease releases by reference id and process name rather than by entity id.
            orm.ReleaseLease(leaseReferenceId, "process name", ReleaseLeaseBehavior.UnLease);
            // testLeasedEntity1 was stored before any lease, so it is reloaded from the table to
            // read the state after the release.
            orm.Refetch(testLeasedEntity1);

            // After the release, LeasedUntil on the reloaded row is expected to be cleared.
            FrameworkUnitTestAssertion.Assert(!testLeasedEntity1.LeasedUntil.HasValue, "LeasedUntil should be null after calling ReleaseLease ");
        }
        #endregion
        #region helper methods

        /// <summary>
        /// Truncates to whole seconds by rebuilding the value from its parts, so 10:15:30.789
        /// becomes 10:15:30. Kind is not carried over, but DateTime equality compares ticks only,
        /// so the comparisons still work.
        /// </summary>
        static DateTime Round(DateTime scheduledStart)
        {
            return new DateTime(scheduledStart.Year, scheduledStart.Month, scheduledStart.Day,
                scheduledStart.Hour, scheduledStart.Minute, scheduledStart.Second);//Casting to datetime loses the nanoseconds hence we need to round it off
        }
        #endregion
    }
}
