namespace Welnotec.Components
{
    /// <summary>
    /// Where a label places its required-field asterisk.
    /// </summary>
    public enum AsteriskPosition
    {
    }
}
