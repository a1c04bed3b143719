namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Data category for picking the data type
    /// </summary>
    public enum TypeCategory
    {
        /// <summary>
        /// All data type shows in picker
        /// </summary>
        AllType,
        /// <summary>
        /// entity category shows in picker
        /// </summary>
        EntityType,
        /// <summary>
        /// Category for enumeration
        /// </summary>
        EnumType
    }
}
