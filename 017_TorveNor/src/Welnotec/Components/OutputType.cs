namespace Welnotec.Components
{
    /// <summary>
    /// The form in which a file download control takes its file: file data or a file reference.
    /// </summary>
    public enum OutputType
    {
        FileData,
        FileReference
    }
}
