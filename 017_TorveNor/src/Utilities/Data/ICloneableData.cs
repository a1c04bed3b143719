namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This interface is used to specify that the cached data contains a shared object, but a copy needs to be kept for each instance that uses that value.
    /// A common case where this is useful is when a Form is cached, but needs to have it's Data replaced for a per-request basis (otherwise, other clients will get the wrong data).
    /// </summary>
    public interface ICloneableData
    {
        /// <summary>
        /// Returns a copy for each user, so the cached original is never handed out.
        /// </summary>
        object CloneData();
    }
}
