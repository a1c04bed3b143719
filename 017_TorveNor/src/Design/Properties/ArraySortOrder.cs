namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Defines the order in which arrays are sorted. 
    /// </summary>
    public enum ArraySortOrder
    {
        /// <summary>
        /// None is the zero value, so a default-initialized ArraySortOrder is None.
        /// </summary>
        None,
        Ascending,
        Descending,
    }
}
