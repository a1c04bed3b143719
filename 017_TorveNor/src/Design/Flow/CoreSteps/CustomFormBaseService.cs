using System;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Serves the custom (externally built) forms of a running flow: reads the data a form step
    /// started with and completes the step along the outcome the form posts.
    /// </summary>
    [AutoRegisterService("CustomFormBaseService", typeof(ICustomFormBaseService))]
    public class CustomFormBaseService : AuthenticatedService, ICustomFormBaseService
    {
        public DataPair[] GetStepData(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId)
        {
            return FlowEngine.GetFlowTrackingData(flowTrackingId).GetFlowStepRunData(stepTrackingId).StepStartData;
        }

        public void CancelFlow(AbstractUserContext userContext, string flowTrackingId)
        {
            FlowEngine.CancelFlowExecution(flowTrackingId);
        }

        /// <summary>
        /// The form's data becomes the step's result on the outcome path; the returned instruction
        /// is what the flow shows the current user next. It is read from the engine that ran the
        /// step, which keeps its tracking data after a flow that ends is cleared from the store.
        /// </summary>
        public FlowExecutionStateInstruction CompleteStep(AbstractUserContext userContext, String flowTrackingId, String stepTrackingId, String outcomePath, DataPair[] resultData)
        {
            FlowEngine engine = FlowEngine.GetEngine(flowTrackingId, true);
            engine.Done(flowTrackingId, stepTrackingId, new ResultData(outcomePath, resultData ?? new DataPair[0]));
            // the completed step's own instruction is no longer waiting (as FormService.ProcessForm drops it)
            InstructionStack.RemoveInstructionById(flowTrackingId, stepTrackingId);
            return engine.GetTopFlowTrackingData().GetInstructionForCurrentUser();
        }
    }
}
