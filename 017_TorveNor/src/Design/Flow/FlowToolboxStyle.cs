namespace TorveNor.Design.Flow
{
    /// <summary>
    /// The style of flow toolbox to use.
    /// </summary>
    public enum FlowToolboxStyle
    {
        /// <summary>
        /// The toolbox presents items in a tree structured way - with categories.
        /// </summary>
        Tree,
        /// <summary>
        /// The toolbox presents all toolbox items with images at once in a gallery fashion.
        /// </summary>
        Gallery,
    }
}
