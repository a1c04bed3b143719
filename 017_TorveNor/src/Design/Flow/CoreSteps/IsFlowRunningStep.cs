/*
 * Wait step that polls whether another flow, named by its tracking id input, has finished, and
 * hands the check to FlowEngineSteps.IsFlowComplete.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|flow.svg")]
    [AutoRegisterStep("Wait On Flow End", "Flow Management")]
    public class IsFlowRunningStep : BaseWaitStep
    {
        public override RunResult IsComplete(StepStartData data)
        {
            var flowTrackingId = data["flowTrackingId"] as string;
            // A missing, empty or non-string id ends the wait at once instead of blocking.
            if (string.IsNullOrEmpty(flowTrackingId))
            {
                return RunResult.Done;
            }
            return FlowEngineSteps.IsFlowComplete(flowTrackingId);
        }

        /// <summary>
        /// Declares the single string input that IsComplete reads.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(typeof(string), "flowTrackingId")
                };
            }
        }
    }
}
