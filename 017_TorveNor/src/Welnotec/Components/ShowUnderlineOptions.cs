namespace Welnotec.Components
{
    /// <summary>
    /// When the text of a link is shown underlined.
    /// </summary>
    public enum ShowUnderlineOptions
    {
        Always,
        OnHover,
        Never
    }
}
