namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Specifies what should happen to un-storable abandoned data
    /// </summary>
    public enum AbandonedStoragePolicy
    {
        /// <summary>
        /// If the data is abandoned it will be discarded
        /// </summary>
        Discard,
        /// <summary>
        /// If the data is abandoned it will be stored
        /// </summary>
        Save
    }
}
