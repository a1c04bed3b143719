/*
 * Runs every stored unit test in one background pass and then schedules itself again on a daily
 * timer. The constructor queues the job for a given time. Run switches the flow engine into
 * unit-testing mode, runs each valid test and starts a follow-up flow. Its finally block then
 * leaves testing mode and queues the next daily run. Initialize queues that daily run at startup.
 */
using System;
using TorveNor.Utilities;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.UnitTesting
{
    public class RunAllTestsJob : IThreadJob, IInitializable
    {
        string runWhy;
        Log log = new Log("RunAllTestsJob");
        /// <summary>
        /// Queuing happens in the constructor, so creating the object is enough to schedule a run
        /// at runWhen.
        /// </summary>
        public RunAllTestsJob(DateTime runWhen, string runWhy)
        {
            this.runWhy = runWhy;
            ThreadJobService.AddToQueue(runWhen, this);
        }

        public string Id => "AllUnitTestRunner";

        public void Run()
        {
            // Enable Unit Testing settings
            FlowEngine.StartUnitTesting();
            try
            {

            UnitTest[] tests = new ORM<UnitTest>().Fetch(false, false);
            // Returning here still passes through the finally block, so testing mode ends and the
            // next daily run is queued even when there are no tests.
            if (tests == null || tests.Length == 0)
            {
                return;
            }
            foreach (UnitTest test in tests)
            {
                // Each test has its own try, so a failing test is logged at debug level and the
                // remaining tests still run.
                try
                {
                    if (test.Invalid)
                    {
                        continue;
                    }
                    (test.UnitTestData as AbstractUnitTestData).RunTest();
                }
                catch (Exception ex)
                {
                    log.Debug(ex, "Error running Unit Test " + test.EntityName + " in RunAllTestsJob");
                }
            }

            // Run system setting flow
            try 
            {
                // When no follow-up flow is configured, this fixed id is started instead.
                string flowId = DesignerSettings.GetSettings().FlowToRunAfterTestCompletedId
                        ?? "8ab58da0-c5ba-11ea-81a9-00155d38bdf0";
                log.Debug("Running After Unit Test Execution flow with Id '{0}' in background", new object[]{flowId});
                FlowExecutionService.Instance.StartFlowWithData(UserContextHolder.GetCurrent(), flowId, null);

            }
            catch(Exception e) {
                log.Error(e, "Error Running After Unit Test Execution flow");
            }
            }
            finally
            {
            // Disable Unit Testing settings
            FlowEngine.EndUnitTesting();


            QueueJob();
            }
        }

        /// <summary>
        /// Queues again only when TestDaily is set. It builds today's date at TestHour:00:00; if
        /// that moment has passed, the job goes to the same hour tomorrow. Example: with TestHour
        /// 2, a run finishing at 10:00 queues tomorrow 02:00, and one at 01:00 queues today 02:00.
        /// </summary>
        private void QueueJob()
        {
            var designerSettings = DesignerSettings.GetSettings();
            if (designerSettings.TestDaily)
            {
                DateTime startDate = new DateTime(DateUtilities.Now().Year, DateUtilities.Now().Month, DateUtilities.Now().Day, designerSettings.TestHour, 00, 00);
                if (DateUtilities.Now() > startDate)
                {
                    runWhy = "Daily Schedule";
                    ThreadJobService.AddToQueue(startDate.AddDays(1), this);
                }
                else
                {
                    runWhy = "Daily Schedule";
                    ThreadJobService.AddToQueue(startDate, this);
                }
            }
        }

        public void Initialize()
        {
            QueueJob();
        }
    }
}
