namespace Welnotec.Components.Page.Activity
{
    /// <summary>
    /// The date a folder timeline orders its states and entities by: last modification, or creation.
    /// </summary>
    public enum FolderTimelineSortOrder
    {
        Modified,
        Create
    }
}
