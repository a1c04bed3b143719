namespace Welnotec.Components
{
    /// <summary>
    /// How a file reference is handed to the client for download.
    /// </summary>
    public enum FileReferenceOutputType
    {
        Selectable,
        Original,
        InlineBase64
    }
}
