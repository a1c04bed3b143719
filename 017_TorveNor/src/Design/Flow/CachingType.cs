namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This enum describes the types of possible caching for flow
    /// </summary>
    public enum CachingType
    {
        /// <summary>
        /// Will not cache data
        /// </summary>
        None,
        /// <summary>
        /// Caches flow data globally on the server for anyone
        /// to use
        /// </summary>
        Global,
        /// <summary>
        /// Caches flow data for the specific user only
        /// </summary>
        PerUser
    }
}
