/*
 * An asynchronous unit-test flow step. Start records a STARTED token and returns without producing
 * a result, and OnComplete records a COMPLETED token. A test can therefore check for COMPLETED to
 * learn whether the step was ever completed.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.TestSteps
{
    [AutoRegisterStep("Start But Do Not Stop", "Unit Testing")]
    public class StartButDoNotStop : IAsyncStep
    {
        public OutcomeScenarioData[] OutcomeScenarios => new[] { new OutcomeScenarioData("done") };

        public void Start(StepStartData data)
        {
            UnitTestController.AddToken("STARTED", "STARTED");
        }

        public void OnComplete(RunningStepData runningStepData, params ResultData[] resultData)
        {
            UnitTestController.AddToken("COMPLETED", "COMPLETED");
        }
    }
}
