/*
 * Background job that performs one unit-test run with the options captured at construction. Run
 * raises the service's running flag and hands every option to UnitTestController.RunUnitTests. Any
 * exception is logged as a warning instead of escaping, and the flag is cleared in a finally
 * block, so it drops even when the run fails.
 */
using System;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class RunUnitTestsJob : IThreadJob
    {
        #region Fields

        /// <summary>
        /// Shared by all jobs; warnings are written under the "Unit Tests" log name.
        /// </summary>
        static Log LOG = new Log("Unit Tests");

        private string id;
        private string connectionStringForStatusReporting;
        private int testRunId;
        private bool runBackEndTests;
        private bool runFrontEndTests;
        private string testingEnvironmentName;
        private readonly string[] _categories;

        #endregion

        #region Constructors

        public RunUnitTestsJob()
            : this(false, null, 0, true, false, null, null) { }

        public RunUnitTestsJob(bool onlyRunNonDataChange,
                            string connectionStringForStatusReporting,
                            int testRunId,
                            bool runBackEndTests,
                            bool runUITests,
                            string testingEnvName,
                            string[] categories)
        {
            OnlyRunNonDataChange = onlyRunNonDataChange;
            // Each job gets a fresh sequential GUID, which Id returns.
            this.id = SequentialGuid.NewGuid().ToString();
            this.connectionStringForStatusReporting = connectionStringForStatusReporting;
            this.testRunId = testRunId;
            this.runBackEndTests = runBackEndTests;
            // The UI-tests flag is stored as runFrontEndTests.
            this.runFrontEndTests = runUITests;
            this.testingEnvironmentName = testingEnvName;
            _categories = categories;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Settable after construction, unlike the other options, which are fixed once the job is
        /// built.
        /// </summary>
        public bool OnlyRunNonDataChange { get; set; }

        #endregion
        #region IThreadJob Members

        public string Id
        {
            get
            {
                return id;
            }
        }

        public void Run()
        {
            FrameworkUnitTestService.SetUnitTestsRunning(true);
            try
            {
                UnitTestController.RunUnitTests(OnlyRunNonDataChange,
                                                connectionStringForStatusReporting,
                                                testRunId,
                                                runBackEndTests,
                                                runFrontEndTests,
                                                testingEnvironmentName,
                                                _categories);
            }
            catch (Exception e)
            {
                LOG.Warn("Exception running unit tests.", e);
            }
            finally
            {
                FrameworkUnitTestService.SetUnitTestsRunning(false);
            }

        }
        #endregion

    }
}
