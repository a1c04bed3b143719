namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The style of flow design.
    /// </summary>
    public enum FlowDesignStyle
    {
        /// <summary>
        /// The flexible design style.
        /// </summary>
        Flexible,
        /// <summary>
        /// The constrained design style.
        /// </summary>
        Constrained
    }
}
