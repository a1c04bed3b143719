namespace Welnotec.Components
{
    /// <summary>
    /// How a label shows text longer than its width: wrapped onto more lines or cut with an
    /// ellipsis.
    /// </summary>
    public enum TextBehaviour
    {
        Wrap,
        Ellipsis
    }
}
