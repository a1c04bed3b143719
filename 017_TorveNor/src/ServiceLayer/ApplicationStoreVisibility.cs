namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Values are explicit; NotVisible is 0, so an unset or default field means the application is
    /// hidden.
    /// </summary>
    public enum ApplicationStoreVisibility
    {
        /// <summary>
        /// Don't display this application
        /// </summary>
        NotVisible = 0,
        /// <summary>
        /// Display at the root level
        /// </summary>
        Root = 1,
        /// <summary>
        /// Display in the "System Folder"
        /// </summary>
        SystemFolder = 2
    }
}
