namespace Welnotec.Components
{
    /// <summary>
    /// The form of the files a multi file upload outputs.
    /// </summary>
    public enum MultiFileOutputType
    {
        FileReference,
        FileData
    }
}
