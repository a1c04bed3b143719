namespace Welnotec.Components.Page
{
    /// <summary>
    /// How a folder button is shown.
    /// </summary>
    public enum FolderButtonType
    {
        Primary
    }
}
