namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The names of the statuses defined for a flow run.
    /// </summary>
    internal static class FlowDefinedStatus
    {
        /// <summary>
        /// Status names recorded on a flow run; code matching these strings must keep them as
        /// spelled.
        /// </summary>
        public const string EXCEPTION_STATUS_NAME = "Exception";
        public const string STARTED_STATUS_NAME = "Started";
        public const string COMPLETED_STATUS_NAME = "Completed";
    }
}
