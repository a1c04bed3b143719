/*
 * Works out a flow's status by checking three sources in turn: the live FlowEngine, then running
 * thread jobs, then persisted FlowStateStorageData. The first source that knows the flow decides
 * the answer.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterMethodsOnClass(true, "Flow Management")]
    [ShapeImageAndColorProvider(null, "flow step images|is_flow_complete.svg")]
    public static class FlowEngineSteps
    {
        /// <summary>
        /// Shared static mapper, used only by the persisted-state fallback.
        /// </summary>
        static ORM<FlowStateStorageData> orm = new ORM<FlowStateStorageData>();

        public static RunResult IsFlowComplete(string flowTrackingId)
        {
            FlowEngine engine = FlowEngine.GetFlowEngineWithoutCreate(flowTrackingId, true);
            if (engine != null)
            { //didn't get shut down, let's see what we need to do
                // A non-null Result on the top tracking data means the flow has ended, and an
                // ExceptionResult there means it failed.
                if (engine.GetTopFlowTrackingData().Result != null)
                {
                    if (engine.GetTopFlowTrackingData().Result is ExceptionResult)
                    {
                        return RunResult.Error;
                    }
                    else
                    {
                        return RunResult.Done;
                    }
                }
                return RunResult.InProgress;
            }
            // With no live engine, a job with this id means the flow is still underway.
            if (ThreadJobService.AllJobs.FirstOrDefault(j => j.JobId == flowTrackingId) != null)
            {
                return RunResult.InProgress;
            }
            var flowData = orm.Fetch(flowTrackingId, false, false);
            // A flow found nowhere counts as finished, not as unknown.
            if (flowData == null)
            {
                return RunResult.Done;
            }
            else if (flowData.EndedInException)
            {
                return RunResult.Error;
            }
            else
            {
                // A stored record that did not end in an exception still counts as in progress.
                return RunResult.InProgress;
            }
        }
    }
}
