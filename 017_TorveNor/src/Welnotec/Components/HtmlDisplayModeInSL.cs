namespace Welnotec.Components
{
    /// <summary>
    /// How an HTML display shows its content in the designer portal.
    /// </summary>
    public enum HtmlDisplayModeInSL
    {
        Dialog,
        Inline
    }
}
