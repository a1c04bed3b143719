namespace Welnotec.Components
{
    /// <summary>
    /// How a file download control is shown.
    /// </summary>
    public enum FileDownloadButtonType
    {
        Default,
        Button,
        Link
    }
}
