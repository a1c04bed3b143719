namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Describes the optional behavior of data on trigger links
    /// </summary>
    public enum FlowStepTriggerBehavior
    {
        /// <summary>
        /// No additional beavior is defined for trigger links.
        /// </summary>
        None,

        /// <summary>
        /// Trigger links will store their data in the buffer when users trigger this step.
        /// </summary>
        Store,

        /// <summary>
        /// Trigger links will run the flow in an asynchronous thread and the orginal thread will not wait for the run to finish
        /// </summary>
        RunFlow
    }
}
