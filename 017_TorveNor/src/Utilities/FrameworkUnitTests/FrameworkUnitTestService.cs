/*
 * Service endpoint for the unit-test module: it starts test runs, reports whether a run is in
 * progress, lists categories and results, and manages test-context tokens. Every run request,
 * whichever overload it enters through, ends in RunTestsWithStatusDBForCategories. That method
 * queues a RunUnitTestsJob instead of running tests on the caller's thread. The static
 * UnitTestsRunning flag is shared by all instances: it is raised when a run is queued, then set
 * and cleared by the job itself through SetUnitTestsRunning. Queries for categories, results and
 * the current context are delegated to UnitTestController.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    [RegisterUser]
    [AutoRegisterService("FrameworkUnitTestService",
        typeof(IFrameworkUnitTestService))]
    public class FrameworkUnitTestService : IFrameworkUnitTestService
    {
        /// <summary>
        /// Static, so the flag written by the job is the same one every service instance reads.
        /// </summary>
        private static bool UnitTestsRunning;

        #region Service Methods

        public void AddToken(AbstractUserContext context, String contextId, String name, String value)
        {
            // Reuses the context with this id if one exists; otherwise it creates one that carries
            // just the id. That context becomes the current context before the token is added.
            UnitTestController.TestContext test = UnitTestController.GetContextById(contextId) ?? new UnitTestController.TestContext { Id = contextId };
            UnitTestController.SetTestContext(test);
            UnitTestController.AddToken(contextId, name, value);
        }

        public string GetCurrentContextId(AbstractUserContext userContext)
        {
            // Returns null when no test context has been set.
            if (UnitTestController.Context != null)
            {
                return UnitTestController.Context.Id;
            }
            return null;
        }

        public String[] GetUnitTestCategories(AbstractUserContext context)
        {
            return UnitTestController.GetUnitTestCategories();
        }

        public void RunAllTestsForCategories(AbstractUserContext context, bool onlyRunNonDataChange, string[] categories)
        {
            // Runs with no reporting connection and a run id of 0, covering both back-end and UI
            // tests, in the "Internal Testing" environment.
            RunTestsWithStatusDBForCategories(context, onlyRunNonDataChange, null, 0, true, true, "Internal Testing", categories);
        }

        public void RunTestsWithStatusDBForCategories(AbstractUserContext context,
                                                      bool onlyRunNonDataChange,
                                                      String reportingDBConnection,
                                                      int testRunId,
                                                      bool runBackEndTests,
                                                      bool runFrontEndTests,
                                                      String testEnvironmentName,
                                                      String[] categories)
        {
            // The flag is set before queuing, so a status query made while the job is still
            // waiting already reports a run.
            UnitTestsRunning = true;
            ThreadJobService.AddToQueue(DateUtilities.Now(),
                                    new RunUnitTestsJob(onlyRunNonDataChange, reportingDBConnection, testRunId, runBackEndTests, runFrontEndTests, testEnvironmentName, categories));
        }

        public void RunBackEndTestsWithStatusDBForCategories(AbstractUserContext context,
                                                             bool onlyRunNonDataChange,
                                                             String reportingDBConnection,
                                                             int testRunId,
                                                            String testEnvironmentName,
                                                             String[] categories)
        {
            // Back-end only: runBackEndTests is true and runFrontEndTests is false.
            RunTestsWithStatusDBForCategories(context, onlyRunNonDataChange, reportingDBConnection, testRunId, true, false, testEnvironmentName, categories);
        }

        public void RunUITestsWithStatusDBForCategories(AbstractUserContext context,
                                                        bool onlyRunNonDataChange,
                                                        String reportingDBConnection,
                                                        int testRunId,
                                                        string testEnvironmentName,
                                                        String[] categories)
        {
            // UI only: runBackEndTests is false and runFrontEndTests is true.
            RunTestsWithStatusDBForCategories(context, onlyRunNonDataChange, reportingDBConnection, testRunId, false, true, testEnvironmentName, categories);
        }


        public void RunBackEndTestsWithStatusDB(AbstractUserContext userContext, bool onlyRunNonDataChange, String connectionStringToReportingDB, int testRunId, string testEnvironmentName)
        {
            RunTestsWithStatusDB(userContext, onlyRunNonDataChange, connectionStringToReportingDB, testRunId, true, false, testEnvironmentName);
        }

        public void RunUITestsWithStatusDB(AbstractUserContext userContext, bool onlyRunNonDataChange, String connectionStringToReportingDB, int testRunId, string testEnvironmentName)
        {
            RunTestsWithStatusDB(userContext, onlyRunNonDataChange, connectionStringToReportingDB, testRunId, false, true, testEnvironmentName);
        }

        public void RunTestsWithStatusDB(AbstractUserContext userContext, bool onlyRunNonDataChange, String connectionStringToReportingDB, int testRunId, bool runBackEndTests, bool runUITests, String testEnvironmentName)
        {
            // Null categories pass straight through to the job.
            RunTestsWithStatusDBForCategories(userContext, onlyRunNonDataChange, connectionStringToReportingDB, testRunId, runBackEndTests, runUITests, testEnvironmentName, null);
        }


        public void RunAllTests(AbstractUserContext userContext, bool onlyRunNonDataChange)
        {
            // Like RunAllTestsForCategories, but with null categories.
            RunTestsWithStatusDB(userContext, onlyRunNonDataChange, null, 0, true, true, "Internal Testing");
        }

        public RunningTestsInfo AreUnitTestsRunning(AbstractUserContext userContext)
        {
            // Reports the shared flag as it stands at the moment of the call.
            RunningTestsInfo runningTestsInfo = new RunningTestsInfo { UnitTestsAreStillRunning = UnitTestsRunning };
            List<RunningTestInfo> _testRuns = new List<RunningTestInfo>();
            runningTestsInfo.RecentlyRunTests = _testRuns.ToArray();

            return runningTestsInfo;
        }

        public FrameworkUnitTestResult[] GetAllTestResults(AbstractUserContext userContext)
        {
            return UnitTestController.GetAllTestResults();
        }

        internal static void SetUnitTestsRunning(bool areUnitTestsRunning)
        {
            // Called by RunUnitTestsJob when it starts and again in its finally block.
            UnitTestsRunning = areUnitTestsRunning;
        }

        internal static void ReportEnding(string testClassName)
        {
        }

        internal static void ReportStarting(string testClassName, int methodCount)
        {
        }

        #endregion
    }
}
