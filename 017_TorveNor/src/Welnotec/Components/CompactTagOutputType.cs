namespace Welnotec.Components
{
    /// <summary>
    /// The type a compact tag control puts on its outputs: plain strings or TagData.
    /// </summary>
    public enum CompactTagOutputType
    {
        String,
        TagData
    }
}
