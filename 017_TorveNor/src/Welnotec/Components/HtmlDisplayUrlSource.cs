namespace Welnotec.Components
{
    /// <summary>
    /// Where an HTML display takes its URL from: set on the control or from form data.
    /// </summary>
    public enum HtmlDisplayUrlSource
    {
        Static,
        Data
    }
}
