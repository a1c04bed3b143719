namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Journal and Snapshot trade storage size against read and write time.
    /// </summary>
    public enum FlowStorageType
    {
        /// <summary>
        /// Don't set it, this value will be evaluated automatically based on the first step. 
        /// </summary>
        Automatic,

        /// <summary>
        /// Calculated when requested, but takes up more space to store. 
        /// </summary>
        Journal,

        /// <summary>
        /// Calculated at read/write time, but takes up less space to store - expect SLOWER read/write time
        /// </summary>
        Snapshot
    }
}
