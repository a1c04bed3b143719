namespace TorveNor.Utilities.FrameworkUnitTests
{
    /// <summary>
    /// The type of entity change that is occurring in the current Unit Test
    /// </summary>
    public enum UnitTestChangeType
    {
        /// <summary>
        /// The data is being saved.
        /// </summary>
        Save,
        /// <summary>
        /// The data is being deleted.
        /// </summary>
        Delete
    }
}
