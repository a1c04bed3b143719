/*
 * Tests automatic restart of stored flows. RestartTest starts a flow, checks it has one current
 * step and nothing queued, adds the "RestartStep" token, backdates the stored restart and activity
 * times, clears the engine and runs AutoRestartSavedFlows, expecting a "FlowRan" token.
 * StorageTestAsyncStep reads the same token: it finishes with "Done" only when the token exists.
 * RestartTestWithError expects a flow start to throw, then checks the stored state is marked for
 * auto restore, failed, and holds exception text containing "CUSTOM_ERROR".
 */
using System;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    [FrameworkUnitTestCategory("Flows (No Leasing)", "Flows")]
    public class FlowAutoRestart : IUnitTest
    {
        public void RestartDoesNotTriggerErrorOnSecondSave()
        {
            FrameworkUnitTestAssertion.AssertTestMissing(null);
        }

        public void RestartDoesNotTriggerOnForm()
        {
            FrameworkUnitTestAssertion.AssertTestMissing(null);
        }

        public void RestartWorksProperlyOnError()
        {
            FrameworkUnitTestAssertion.AssertTestMissing(null);
        }

        public void RestartTest()
        {
            string flowId = "93b7215d-4361-11e4-bee5-902b3460db21";
            
            // The returned tracking id is the key for both the tracking data and the stored state
            // fetched below.
            string id = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData());

            PrimaryFlowTrackingData flowData = FlowEngine.GetTopFlowTrackingData(id);
            FrameworkUnitTestAssertion.Assert(flowData.GetCurrentSteps().Length == 1, "Should be 1 steps");
            FrameworkUnitTestAssertion.Assert(flowData.GetAllQueuedSteps().Length == 0, "should be no queued steps");

            // The token is added only after the first start, so a StorageTestAsyncStep started
            // before this stays pending, while one started by the restart completes.
            UnitTestController.AddToken("RestartStep", null);

            // reset last active too
            ORM<FlowStateStorageData> orm = new ORM<FlowStateStorageData>();
            FlowStateStorageData flowStateStorageData = orm.Fetch(id, false);
            // Both times are put in the past relative to the restart run, e.g. at 12:00 the
            // restart time becomes 11:59 and last activity 10:20.
            flowStateStorageData.AutoRestartDateTime = DateTime.Now.Subtract(TimeSpan.FromMinutes(1));
            flowStateStorageData.LastActiveDateTime = DateTime.Now.Subtract(TimeSpan.FromMinutes(100));
            flowStateStorageData.Store();

            // Clearing the engine drops the in-memory run, so the restart has to rebuild the flow
            // from stored state.
            FlowEngine.ClearEngine(id);

            new AutoRestartSavedFlows().Run();

            FrameworkUnitTestAssertion.Assert(UnitTestController.HasToken("FlowRan"), "Flow ran on second execution");
        }

        public void RestartTestWithError()
        {
            string flowId = "a9418e07-b59c-4ce9-bd49-ab1d0cbc87b0";
            // A fresh id is passed in so the stored state can be fetched afterwards even though
            // Start throws.
            string id = Guid.NewGuid().ToString();
            try
            {
                FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData(), false, id);
                FrameworkUnitTestAssertion.Assert(false, "Flow should have throw error");
            }
            catch (Exception e)
            {
                // If Start returns normally, the assertion above throws a FrameworkAssertion,
                // which is rethrown; any other exception is the expected flow error and is
                // swallowed.
                if (e is FrameworkAssertion)
                    throw;
            }

            FlowEngine.ClearEngine(id);
            ORM<FlowStateStorageData> orm = new ORM<FlowStateStorageData>();
            FlowStateStorageData flowStateStorageData = orm.Fetch(id, false);
            FrameworkUnitTestAssertion.Assert(flowStateStorageData.AutoRestoreFlow, "Flow should be in auto restore");
            FrameworkUnitTestAssertion.Assert(flowStateStorageData.AutoRestoreFailed, "Flow should be in auto restore error state");
            FrameworkUnitTestAssertion.Assert(!String.IsNullOrEmpty(flowStateStorageData.ExceptionDetails), "Flow should have exception");
            FrameworkUnitTestAssertion.Assert(flowStateStorageData.ExceptionDetails.Contains("CUSTOM_ERROR"), "Flow should custom exception message");
        }
    }

    [AutoRegisterStep("Storage Test Async Step", new [] {"Unit Testing", "Storage"})]
    [Writable]
    public class StorageTestAsyncStep : IAsyncStep
    {
        // A new array is built on each read; its single "Done" outcome matches the name passed to
        // Done in Start.
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done"), 
                };
            }
        }

        public void Start(StepStartData data)
        {
            // Without the token Start returns without reporting a result, so the step stays
            // current and the flow waits.
            if (UnitTestController.HasToken("RestartStep"))
            {
                FlowEngine.CurrentEngine.Done(data.FlowTrackingID, data.StepTrackingID, new ResultData("Done"));
            }
        }
    }
}
