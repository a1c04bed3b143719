namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Scope used when caching a landmark.
    /// </summary>
    public enum CachingType
    {
        /// <summary>
        /// Do not cache
        /// </summary>
        None,

        /// <summary>
        /// Cache landmark for all users
        /// </summary>
        Global,

        /// <summary>
        /// Cache landmark per user
        /// </summary>
        PerUser
    }
}
