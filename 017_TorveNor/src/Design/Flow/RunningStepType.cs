namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Describes how a RunningFlowStep is related to the current execution of the flow:
    /// 
    /// If the step is the last to complete the execution of the flow, running step type will be set to "Current".
    /// If the step is running and has allow flow execution has to return then it should be set to pending.
    /// All other steps are historical.
    /// </summary>
    public enum RunningStepType
    {
        /// <summary>
        /// This is a step in the flow that was run and has completed and is not sitting in a pending state waiting for a wake up event.
        /// </summary>
        Historical,

        /// <summary>
        /// If the flow ended after the step completes this should be set to Current but only if the flow ends.
        /// This is the last running step in the flow.
        /// </summary>
        Current,

        /// <summary>
        /// The flow has a pending state, therefore pending has to be true, and it is still waiting for a state change, async or pooling, or things like forms
        /// </summary>
        Pending,
    }
}
