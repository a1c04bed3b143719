namespace Welnotec.Components
{
    /// <summary>
    /// The form of the file a file upload control outputs. Default is an unset value, read as
    /// ByteArray.
    /// </summary>
    public enum FileOutputType
    {
        Default,
        ByteArray,
        FileData,
        FileReference
    }
}
