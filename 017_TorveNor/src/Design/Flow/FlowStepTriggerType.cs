namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Describes the types of trigger links
    /// </summary>
    public enum FlowStepTriggerType
    {
        /// <summary>
        /// Triggers that capture data "in" to the workflow as a form of input
        /// event, such as capturing a mouse click.
        /// </summary>
        Input,

        /// <summary>
        /// Triggers that return data back to the workflow via an output event,
        /// such as a publishing some data out to an external resource.
        /// </summary>
        Output,

        /// <summary>
        /// Triggers that are the direct result of an error.  You cannot execute
        /// these triggers manually, they can only be used in exception handling.
        /// </summary>
        Error
    }
}
