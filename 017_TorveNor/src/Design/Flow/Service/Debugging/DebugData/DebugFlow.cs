using TorveNor.Design.ConfigurationStorage.Attributes;
using System;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// The copy of a flow that the debugger shows for one run. Its steps can be recolored and
    /// renamed to show the run without changing the flow itself.
    /// </summary>
    public sealed class DebugFlow
    {
        private readonly Flow flow;

        public DebugFlow(Flow original)
        {
            this.flow = WritableHelper.Clone(original, false);
        }

        public Flow Flow
        {
            get { return flow; }
        }

        public FlowStep GetStepById(string stepId)
        {
            return flow.GetStepById(stepId);
        }

        public FlowStep[] GetStepsOfType(Type wrappedStepType)
        {
            return flow.GetStepsOfType(wrappedStepType);
        }
    }
}
