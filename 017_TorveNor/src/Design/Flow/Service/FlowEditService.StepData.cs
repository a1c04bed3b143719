using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service
{
    public sealed partial class FlowEditService
    {
        /// <summary>
        /// The data readable at a step of a flow, as the flow's sub-elements (rules, sub-flows and
        /// behaviors whose id is "&lt;flow id&gt;.&lt;step id&gt;...") see it. The copy of the flow
        /// the current user has open in the designer is used when there is one, so unsaved steps
        /// count. <paramref name="steps"/> receives the step found, or an empty array when the
        /// flow or the step does not exist (then no data is returned).
        /// <para>
        /// The constant roots ("Flow Data", "System Constants") are left out unless
        /// <paramref name="includeConstants"/> is set; <paramref name="includeFlowControlData"/>
        /// keeps "Flow Data", which carries the running flow's own data, on its own.
        /// </para>
        /// </summary>
        public static DataDescription[] GetDataDescriptionForFlowAndStep(string flowId, string stepId, out FlowStep[] steps,
            bool includeConstants = false, bool includeFlowControlData = false)
        {
            steps = new FlowStep[0];
            if (string.IsNullOrEmpty(flowId) || string.IsNullOrEmpty(stepId))
                return new DataDescription[0];

            // The designer copy is looked up through the client session of the root user, which
            // background work does not have.
            Flow flow = TorveNor.ServiceLayer.Utilities.UserContextHolder.GetRootUserContext() != null ? GetFlowIAmEditing(flowId) : null;
            if (flow == null)
            {
                try
                {
                    flow = FlowEngine.GetFlow(flowId);
                }
                catch (System.Exception ex)
                {
                    // A sub-element may be asked for its inputs while its flow is being created
                    // or after it was deleted; it then simply has no step data.
                    new Log("Flow").Debug($"Flow {flowId} for step data could not be loaded: {ex.Message}");
                    return new DataDescription[0];
                }
            }

            FlowStep step = flow?.GetStepById(stepId);
            if (step == null)
                return new DataDescription[0];
            steps = new[] { step };

            DataDescription[] data = step.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true, true) ?? new DataDescription[0];
            return data.Where(dd => dd != null
                    && (includeConstants
                        || !Flow.IsConstantName(dd.Name)
                        || (includeFlowControlData && dd.Name == Flow.INPUT_FLOW_CONSTANTS_NAME)))
                .ToArray();
        }
    }
}
