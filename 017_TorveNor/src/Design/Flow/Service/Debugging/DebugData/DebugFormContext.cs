using System;
using System.Linq;

using TorveNor.Design.Flow.Service.Debugging.DebugData;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// this class is used to set up the debug context for a form that is running as a sub-flow
    /// it should be instantiated within a using statement
    /// it will attempt to look up an existing context for the flowTrackingId and stepTrackingId
    /// and debug in the context of the form if it finds one
    /// </summary>
    public class DebugFormContext : IDisposable
    {
        string debuggingId;
        bool? initialFlowDebugFlag; // handle nesting of these things
        DebugParameters initialFlowDebugParams;

        /// <summary>
        /// Needs a debugging top-level flow; the step tracking id is only checked later, in the
        /// constructor.
        /// </summary>
        public static DebugFormContext CreateDebugContext(string flowTrackingId, string flowStepTrackingId)
        {
            if (string.IsNullOrEmpty(flowTrackingId))
            {
                return null;
            }
            var parentFlow = FlowEngine.GetTopFlowTrackingData(flowTrackingId);
            if (parentFlow?.DebuggingId != null)
            {
                return new DebugFormContext(flowTrackingId, flowStepTrackingId);
            }
            return null;
        }

        private DebugFormContext(string flowTrackingId, string flowStepTrackingId)
        {
            // we shouldn't assume that whatever called the FlowDebugService is debugging, just because we are.
            // so save the state.

            string _debuggingId;

            // The form is found as a direct child of the flow's debug data with a matching step
            // tracking id; any failed check leaves debuggingId null.
            if (!string.IsNullOrWhiteSpace(flowTrackingId) && !string.IsNullOrWhiteSpace(flowStepTrackingId) && DebugDataStorage.IsTrackingIdRegistered(flowTrackingId, out _debuggingId) && DebugDataStorage.Retrieve(_debuggingId, false) is FlowDebugData flowData)
            {
                // First match wins if several children share the step tracking id.
                var form = flowData.Children.OfType<FormDebugData>().FirstOrDefault(c => c.StepTrackingId == flowStepTrackingId);
                if (form != null)
                {
                    debuggingId = form.Id;
                }
            }

            // DebuggingId must be null to have the debugger know that our parent is the
            // Subflow and Not from the parent flow (like labeled loaded forms and plugged forms are
            // reported as in the parent flow)
            if (!string.IsNullOrWhiteSpace(debuggingId))
            {

                DebugDataStorage.PushDebuggingId(debuggingId);

                initialFlowDebugFlag = FlowDebugService.DebuggingOnThread;
                initialFlowDebugParams = FlowDebugService.DebuggingParameters;
                FlowDebugService.DebuggingOnThread = true;
                FlowDebugService.DebuggingParameters = null;

                return;
            }

            // No matching form: flow debugging is switched off for the scope, and an empty id is
            // pushed.
            DebugDataStorage.PushDebuggingId(string.Empty);
            initialFlowDebugFlag = FlowDebugService.DebuggingOnThread;
            initialFlowDebugParams = FlowDebugService.DebuggingParameters;
            FlowDebugService.DebuggingOnThread = false;
            FlowDebugService.DebuggingParameters = null;
        }

        public void Dispose()
        {
            // Only a pushed form id is popped by that id.
            if (!string.IsNullOrWhiteSpace(debuggingId))
            {
                DebugDataStorage.PopDebuggingId(debuggingId);
                debuggingId = null;
            }
            else if (string.IsNullOrEmpty(DebugDataStorage.PeekDebuggingId()))
            {
                DebugDataStorage.PopDebuggingId(string.Empty);
            }


            if (initialFlowDebugFlag != null)
            {
                FlowDebugService.DebuggingOnThread = (bool)initialFlowDebugFlag;

                initialFlowDebugFlag = null;
            }
            if (initialFlowDebugParams != null)
            {
                FlowDebugService.DebuggingParameters = initialFlowDebugParams;
                initialFlowDebugParams = null;
            }
        }
    }
}
