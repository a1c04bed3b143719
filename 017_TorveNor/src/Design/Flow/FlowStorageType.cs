namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This enum defines when tracking data is stored
    /// </summary>
    public enum FlowStorageType
    {
        /// <summary>
        /// The system will try to figured out what kind of storage is needed based on the flow
        /// if the policy is not set explicitly
        /// </summary>
        Automatic,

        /// <summary>
        /// The system will store the flow state at important breaking points
        /// such as a form, a rule, or branching points
        /// </summary>
        Journal,

        /// <summary>
        /// The system will store the flow state whenever there is a step until the flow is completed
        /// </summary>
        Snapshot
    }
}
