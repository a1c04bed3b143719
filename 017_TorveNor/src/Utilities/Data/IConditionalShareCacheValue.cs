namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This interface allows a IShareCacheValue (specifically Share Append) to provide differing behavior based on the current (host, (managed?, unmanaged?)) instance (Depending on if the instance supports clustering).
    /// </summary>
    public interface IConditionalShareCacheValue
    {
        /// <summary>
        /// Lets an instance tell whether its peer caches should be updated.
        /// </summary>
        bool ShouldUpdatePeerCache();
    }
}
