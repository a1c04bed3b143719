namespace TorveNor.Utilities
{
    /// <summary>
    /// MovedAndModified is its own value, 4, not a combination of flags. Checks for Moved or
    /// Modified must test it separately.
    /// </summary>
    public enum DifferenceType
    {
        /// <summary>
        /// New item that didn't exist in the original.
        /// </summary>
        Added,
        
        /// <summary>
        /// The subsequent instance has been modified.
        /// </summary>
        Modified,

        /// <summary>
        /// Missing and removed item that existed in the original.
        /// </summary>
        Removed,

        /// <summary>
        /// Item was moved
        /// </summary>
        Moved,

        /// <summary>
        /// Item was both modified and moved
        /// </summary>
        MovedAndModified
    }
}
