namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The running mode related to the debug session service.
    /// </summary>
    public enum FlowRunningMode
    {
        /// <summary>
        /// The tracking data is only stored on the disk and not in memory.
        /// </summary>
        InBackground,

        /// <summary>
        /// The tracking data is stored in memory.
        /// </summary>
        InSession
    }
}
