namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Whether flow should clear data and the offending step on an exception
    /// </summary>
    public enum ClearDataOnException
    {
        /// <summary>
        /// Use the default settings for the flow
        /// </summary>
        UseDefault,

        /// <summary>
        /// Yes, clear the flow data on an exception
        /// </summary>
        Yes,

        /// <summary>
        /// No, do not clear the flow data on an exception
        /// </summary>
        No
    }
}
