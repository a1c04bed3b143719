namespace TorveNor.Design.Flow.Interface
{
    /// <summary>
    /// Steps that do actions that could possibly fail
    /// should implement this interface if they want to
    /// preserve the OverallFlowData for a transition that
    /// pauses execution waiting for input.
    /// </summary>
    public interface IKeepStartData
    {
        /// <summary>
        /// KeepData decides per flow, step and start data, but CanRemember takes no arguments.
        /// </summary>
        bool KeepData( Flow f, FlowStep s, StepStartData data );
        bool CanRemember();
	}
}
